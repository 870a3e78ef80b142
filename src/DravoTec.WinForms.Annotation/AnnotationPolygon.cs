/*
 * Keeps a polygon or polyline annotation as an array of points, where vertexCount counts the slots
 * in use and capacity is the array length. Drawing a new shape goes through HitTestOffset, which
 * appends a vertex at the click and makes it active, and then ResizeBy, which drags that vertex
 * and, on commit, drops the trailing point and trims the array. Editing works the same way on one
 * vertex picked by HitTestHandles. Moving, rotating, flipping and scaling rewrite the vertices in
 * place, and ObjectRect is derived from them by RecalcExtremities.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;

using DravoTec.WinForms.Internal;

namespace DravoTec.WinForms.Annotation
{
	/// <summary>
	///  Describes <b>AnnotationPolygon</b> annotation.
	///  The array of <b>Vertices</b> determines all segments and therefore the shape of the polygon. This gives you an ability to define the "body" of the annotation.
	/// </summary>
	public sealed class AnnotationPolygon : AnnotationObject
	{
		/// <summary>
		/// A handle for a vertex at (10,10) covers 8 to 11 on both axes.
		/// </summary>
		const int HandleSize = 4;

		/// <summary>
		/// Slots from vertexCount up to capacity in the vertices array are spare.
		/// </summary>
		int vertexCount;
		/// <summary>
		/// -1 means no vertex is chosen, and ResizeBy then does nothing.
		/// </summary>
		int activeVertex;
		/// <summary>
		/// Position of the active vertex when the drag began, so the offsets in ResizeBy are totals
		/// since then.
		/// </summary>
		System.Drawing.Point activeVertexOrigin;
		/// <summary>
		/// While true, painting shows only the segment that ends at the active vertex.
		/// </summary>
		bool creating = false;
		int capacity;
		bool closed = true;
		System.Drawing.Point[] vertices;
		/// <summary>
		/// Copy taken by ApplyScale and put back by RestoreBounds.
		/// </summary>
		System.Drawing.Point[] savedVertices;

		/// <summary>
		/// Creates an instance of the <b>AnnotationPolygon</b> class.
		/// </summary>
		public AnnotationPolygon()
		{
			activeVertex = -1;
			vertexCount = 0;
			vertices = null;
			capacity = 0;
			closed = true;
		}

		/// <summary>
		/// Creates an instance of the <b>AnnotationPolygon</b> class and
		/// initializes <see cref="AnnotationPolygon.Vertices"/> collection with <b>points</b> array.
		/// </summary>
		/// <param name="points">An array of <see cref="Point"/> structures that represent the location of each vertex in the polygon.</param>
		public AnnotationPolygon(Point[] points)
			: this()
		{
			Vertices = points;
		}

		/// <summary>
		/// Records the first vertex whose handle contains P as active, together with its start
		/// position. It reports HitVertex0 for any vertex, so the index, not the flag, tells which
		/// one was hit.
		/// </summary>
		internal override HitFlag HitTestHandles(System.Drawing.Point P)
		{
			int numVertex;
			Rectangle r;

			if (!IsVisible)
				return HitFlag.NoHit;

			if (!Selected)
				return HitFlag.NoHit;

			if ((Permissions & AnnotationPermissions.Resize) != AnnotationPermissions.Resize)
				return HitFlag.NoHit;

			for (numVertex = 0; numVertex < vertexCount; ++numVertex)
			{
				r = new Rectangle(vertices[numVertex].X - HandleSize / 2, vertices[numVertex].Y - HandleSize / 2, HandleSize, HandleSize);

				if (r.Contains(P))
				{
					activeVertex = numVertex;
					activeVertexOrigin = vertices[numVertex];

					return HitFlag.HitVertex0;
				}
			}

			return HitFlag.NoHit;
		}

		/// <summary>
		/// Handles are hidden while the shape is still being drawn.
		/// </summary>
		internal override void DrawSelection(IGraphicsEx g)
		{
			int i;

			if (!creating)
			{
				Rectangle r;

				for (i = 0; i < vertexCount; ++i)
				{
					r = new Rectangle(vertices[i].X - HandleSize / 2, vertices[i].Y - HandleSize / 2, HandleSize, HandleSize);
					g.FillRectangle(Brushes.Black, r);
				}
			}
		}

		internal override void MoveBy(int dx, int dy, bool commit, bool reAttach)
		{
			int eox;
			int eoy;
			Rectangle bounds, o_bounds;

			bounds = ObjectRect;
			o_bounds = StoredBounds;

			// This is how far ObjectRect already sits from StoredBounds. With bounds already 3
			// right and dx of 5, each vertex shifts by 2.
			eox = bounds.Left - o_bounds.Left;
			eoy = bounds.Top - o_bounds.Top;

			if (vertices != null)
			{
				for (int i = 0; i < vertexCount; ++i)
				{
					vertices[i].X += dx - eox;
					vertices[i].Y += dy - eoy;
				}
			}

			base.MoveBy(dx, dy, commit, reAttach);
		}

		internal override HitFlag HitTestOffset(int x, int y)
		{
			activeVertexOrigin.X = x;
			activeVertexOrigin.Y = y;

			SetVertex(vertexCount, x, y);

			// On the first click a second copy is appended, so vertex 0 anchors and vertex 1
			// moves, giving painting a segment from activeVertex - 1.
			if (vertexCount == 1)
			{
				SetVertex(vertexCount, x, y);
			}

			this.activeVertex = vertexCount - 1;
			RecalcBounds();

			return HitFlag.Capture;
		}

		internal override void ResizeBy(int dx, int dy, bool commit, HitFlag hitFlag, bool reAttach)
		{
			Point[] values;

			// Creation mode is switched on only when this runs with no vertices.
			if (vertexCount == 0)
				creating = true;

			if (activeVertex < 0)
				return;

			// Starting from the saved origin on every call makes the offsets absolute. With origin
			// (10,10) and dx = -4 on a left drag, x becomes 6 whatever earlier calls did.
			vertices[activeVertex] = activeVertexOrigin;

			// Opposite flags add the same offset, so only the sign of dx or dy sets the direction.
			if ((hitFlag & HitFlag.SizeUp) == HitFlag.SizeUp)
				vertices[activeVertex].Y += dy;

			if ((hitFlag & HitFlag.SizeDown) == HitFlag.SizeDown)
				vertices[activeVertex].Y += dy;

			if ((hitFlag & HitFlag.SizeLeft) == HitFlag.SizeLeft)
				vertices[activeVertex].X += dx;

			if ((hitFlag & HitFlag.SizeRight) == HitFlag.SizeRight)
				vertices[activeVertex].X += dx;

			// Without commit only the vertex moves; extremities and bounds are left until a
			// later call commits them.
			if (!commit)
				return;

			// A committed creation drops the trailing point added by HitTestOffset and shrinks the
			// array to exactly vertexCount.
			if (creating)
			{
				creating = false;
				--vertexCount;
				capacity = vertexCount;
				values = new Point[capacity];
				Array.Copy(vertices, 0, values, 0, vertexCount);
				vertices = values;
			}

			RecalcExtremities();
			CommitBounds(reAttach);
		}

		internal override void RotateRect(bool clockwise, System.Drawing.Point center)
		{
			Rectangle bounds;
			Point op;

			// An empty center means the middle of ObjectRect rounded up: left 0 and right 5 give
			// 3.
			if (center.IsEmpty)
			{
				bounds = ObjectRect;
				center.X = (bounds.Left + bounds.Right + 1) / 2;
				center.Y = (bounds.Top + bounds.Bottom + 1) / 2;
			}

			// Turning clockwise about (0,0) sends (1,0) to (0,1) and (0,1) to (-1,0), which is
			// right to down on a screen where y grows downward.
			for (int i = 0; i < vertexCount; ++i)
			{
				op = vertices[i];

				// This is a quarter turn about center, with the sign chosen by clockwise: (cx+dy,
				// cy-dx) or (cx-dy, cy+dx).
				this.vertices[i].X = center.X + (clockwise ? -(op.Y - center.Y) : (op.Y - center.Y));
				this.vertices[i].Y = center.Y - (clockwise ? -(op.X - center.X) : (op.X - center.X));
			}

			RefreshBounds();
		}

		internal override void FlipRect(bool isVertical, int axis)
		{
			Point center = Point.Empty;
			Rectangle bounds;

			base.FlipRect(isVertical, axis);

			// Without an axis the mirror line is half the width and height, which is measured from
			// the rect origin.
			if (axis < 0)
			{
				bounds = ObjectRect;
				center.X = bounds.Left + bounds.Width / 2;
				center.Y = bounds.Top + bounds.Height / 2;
			}
			else
			{
				// A given axis is used for both coordinates, but only the one that matches
				// isVertical is applied.
				center = new Point(axis, axis);
			}

			for (int i = 0; i < vertexCount; i++)
			{
				if (isVertical)
				{
					// Mirroring gives 2c - v: with the center at 5, y = 2 becomes 8.
					vertices[i].Y = center.Y - (vertices[i].Y - center.Y);
				}
				else
				{
					vertices[i].X = center.X - (vertices[i].X - center.X);
				}
			}
		}

		#region Rendering and visualization

		protected override void IntPaint(IGraphicsEx gx, bool hitTest, Rectangle r)
		{
			if (NumVertex > 1)
			{
				if (creating)
				{
					// Needs activeVertex to be at least 1, which the doubled first vertex
					// provides.
					gx.DrawLine(OutlinePen, vertices[activeVertex - 1].X, vertices[activeVertex - 1].Y, vertices[activeVertex].X, vertices[activeVertex].Y);
				}
				else if (Closed && NumVertex > 2)
				{
					gx.FillPolygon(FillBrush, vertices);
					gx.DrawPolygon(OutlinePen, vertices);
				}
				else
				{
					int numLines;
					int lineNum;

					// An open shape with n vertices has n - 1 segments and no edge back to the
					// start.
					numLines = NumVertex - 1;
					lineNum = 0;

					while (lineNum < numLines)
					{
						gx.DrawLine(OutlinePen, vertices[lineNum].X, vertices[lineNum].Y, vertices[lineNum + 1].X, vertices[lineNum + 1].Y);
						++lineNum;
					}
				}
			}
		}

		/// <summary>
		/// Reversible lines invert pixels, so drawing the same feedback twice erases it. Each
		/// segment is clipped to the window's client area in screen coordinates and skipped if
		/// nothing of it is left.
		/// </summary>
		internal override void DrawDragFeedback(IGraphicsEx gx)
		{
			Point basePoint, curPoint;
			Control window;
			Rectangle screenRect;
			Color backColor;
			int i, cnt;

			cnt = NumVertex - 1;
			window = (Control)Container.Window;
			screenRect = window.RectangleToScreen(window.ClientRectangle);
			backColor = window.BackColor;

			i = 0;

			while (i < cnt)
			{
				basePoint = window.PointToScreen(vertices[i]);
				curPoint = window.PointToScreen(vertices[i + 1]);
				if (GeometryUtil.ClipLine(ref basePoint, ref curPoint, ref screenRect))
					ControlPaint.DrawReversibleLine(basePoint, curPoint, backColor);
				++i;
			}

			// The closing edge is left out while creating and for open or two-point shapes.
			if (Closed && NumVertex > 2 && !creating)
			{
				basePoint = window.PointToScreen(vertices[cnt]);
				curPoint = window.PointToScreen(vertices[0]);
				if (GeometryUtil.ClipLine(ref basePoint, ref curPoint, ref screenRect))
					ControlPaint.DrawReversibleLine(basePoint, curPoint, backColor);
			}

		}

		#endregion

		internal override bool ApplyScale(Point numerator, Point denominator)
		{
			Rectangle before;
			bool result;
			int pointIndex;

			before = ObjectRect;
			result = base.ApplyScale(numerator, denominator);

			if (vertices != null)
			{
				if (result)
				{
					savedVertices = new Point[vertices.Length];
					vertices.CopyTo(savedVertices, 0);

					for (pointIndex = 0; pointIndex < vertexCount; ++pointIndex)
					{
						// Multiplies first and then truncates: x = 5 with numerator 3 and
						// denominator 2 gives 7.
						vertices[pointIndex].X = vertices[pointIndex].X * numerator.X / denominator.X;
						vertices[pointIndex].Y = vertices[pointIndex].Y * numerator.Y / denominator.Y;
					}
				}
				else if (AttachState != 0)
				{
					// When the object is attached but not scaled, the vertices follow the shift
					// the base gave ObjectRect's origin; a move from x 10 to 14 adds 4 to each x.
					for (pointIndex = 0; pointIndex < vertexCount; ++pointIndex)
					{
						vertices[pointIndex].X = vertices[pointIndex].X - before.X + ObjectRect.X;
						vertices[pointIndex].Y = vertices[pointIndex].Y - before.Y + ObjectRect.Y;
					}
				}
			}

			return result;
		}

		/// <summary>
		/// If no scaled copy exists, the shape is moved, with commit, by the gap between
		/// SavedBounds and DisplayBounds. Either way the copy is then dropped.
		/// </summary>
		internal override void RestoreBounds()
		{
			if (savedVertices != null)
			{
				base.RestoreBounds();
				vertices = savedVertices;
			}
			else
			{
				Rectangle saved = SavedBounds;
				Rectangle now = DisplayBounds;

				MoveBy(saved.X - now.X, saved.Y - now.Y, true, false);
			}

			savedVertices = null;
		}

		/// <summary>
		/// An index past the end grows vertexCount to index + 1, and any skipped slots stay at
		/// (0,0).
		/// </summary>
		internal void SetVertex(int index, int x, int y)
		{
			int pointIndex;

			if (index >= vertexCount)
			{
				vertexCount = index + 1;

				if (vertexCount > capacity)
				{
					pointIndex = capacity;

					// Rounds up to a multiple of four, so a fifth vertex gives a capacity of 8.
					capacity = (vertexCount + 4 - 1) / 4 * 4;

					if (vertices == null)
						vertices = new Point[capacity];
					else
					{
						Point[] newArray;

						newArray = new Point[capacity];
						Array.Copy(vertices, 0, newArray, 0, pointIndex); // here we cannot use vertexCount, since vertexCount already updated
						vertices = newArray;
					}
				}
			}

			if (vertices == null)
				return;

			vertices[index].X = x;
			vertices[index].Y = y;
		}

		void RecalcExtremities()
		{
			int minX;
			int maxX;
			int minY;
			int maxY;
			int numVertices;

			// At least one vertex is needed here. With (2,3) and (8,1), FromLTRB gives left 2, top
			// 1, width 6 and height 2.
			minX = maxX = vertices[0].X;
			minY = maxY = vertices[0].Y;

			for (numVertices = 1; numVertices < vertexCount; ++numVertices)
			{
				minX = Math.Min(minX, vertices[numVertices].X);
				maxX = Math.Max(maxX, vertices[numVertices].X);
				minY = Math.Min(minY, vertices[numVertices].Y);
				maxY = Math.Max(maxY, vertices[numVertices].Y);
			}

			ObjectRect = Rectangle.FromLTRB(minX, minY, maxX, maxY);
		}

		/// <summary>
		/// Gets the number of vertices in this polygon.
		/// </summary>
		public int NumVertex
		{
			get
			{
				return vertexCount;
			}
		}

		/// <summary>
		/// Gets or sets the collection of vertices points.
		/// </summary>
		public ICollection Vertices
		{
			get
			{
				// Returns the internal array itself, which can be longer than NumVertex.
				return vertices;
			}
			set
			{
				// The elements must be Point values, and at least one is needed because
				// RecalcBounds reads the first vertex.
				vertices = new Point[value.Count];
				value.CopyTo(vertices, 0);

				capacity = vertexCount = vertices.Length;

				RecalcBounds();
			}
		}

		/// <summary>
		/// Recalculates bounds of the polygon.
		/// </summary>
		public void RecalcBounds()
		{
			RecalcExtremities();
			RefreshBounds();
		}

		/// <summary>
		/// Gets or sets whether the polyline should imitate closed yet unfilled polygon.
		/// </summary>
		public bool Closed
		{
			get
			{
				return closed;
			}

			// Takes effect only with more than two vertices.
			set
			{
				closed = value;
			}
		}

		protected override void Serialize(bool saving, IPersistBase pers)
		{
			pers.Serialize("Closed", ref closed, true);

			if (!saving)
				vertices = new Point[0]; // "Vertices" can be absent in the chart item if it was created by any previous version of DravoTec

			vertices = (Point[])pers.Serialize("Vertices", vertices, null, ObjFlags.Array);

			// A loaded array is exact, so count and capacity both equal its length.
			if (!saving)
				capacity = vertexCount = vertices.Length;

			base.Serialize(saving, pers);
		}
	}
}
