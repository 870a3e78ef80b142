/*
 * Paints a line or step series one point per Paint call. Each call draws the segment from the
 * stored previous position (x, y) to the current marker position, paints the previous point's
 * marker and label, and stores the current position if the point is not hidden. m_hasFirstPoint is
 * cleared at each series' first point, so no segment joins two series. Pareto also calls
 * DrawSegmentFace and PaintPointMarker.
 */
namespace DravoTec.WinForms.Galleries
{
	using System.Drawing;
	using System.Drawing.Drawing2D;
	using DravoTec.WinForms.Internal;

	public sealed class Line:IGalleryType
	{
		/// <summary>
		/// Pixel position of the last point that was not hidden; it is the start of the next
		/// segment.
		/// </summary>
		int x, y;
		string m_DesignString = null;
		/// <summary>
		/// False until a visible point has been stored for the current series; DrawSegment draws
		/// nothing while it is false.
		/// </summary>
		bool m_hasFirstPoint = false;

		#region IGalleryType Members

		void IGalleryType.Reset()
		{
		}

		int IGalleryType.GetNumSeries(int gallerySubType)
		{
			return 1;
		}

		GalleryProp IGalleryType.GetProperties(int gallerySubType)
		{
			switch(gallerySubType)
			{
				// Subtype 8 adds ClipStraight to the flags that every other subtype returns.
				case 8:
					return GalleryProp.NeedPen|GalleryProp.Connected|GalleryProp.Horz|GalleryProp.Marker|GalleryProp.XY|GalleryProp.Centered|GalleryProp.Axis|GalleryProp.ClipStraight;

				case 1:
					return GalleryProp.NeedPen|GalleryProp.Connected|GalleryProp.Horz|GalleryProp.Marker|GalleryProp.XY|GalleryProp.Centered|GalleryProp.Axis;

				default:
					return GalleryProp.NeedPen|GalleryProp.Connected|GalleryProp.Horz|GalleryProp.Marker|GalleryProp.XY|GalleryProp.Centered|GalleryProp.Axis;
			}
		}

		object IGalleryType.GetAttr(int gallerySubType,GalleryAttribute attribute,object defaultValue,PaintMarkBase pmb)
		{
			switch(attribute)
			{
				case GalleryAttribute.Highlight:
					return Chart.ResolvePointAttributes(Gallery.Lines,defaultValue);

				case GalleryAttribute.NumSeriesPaint:
					return null;

				case GalleryAttribute.DesignString:
					// Acts as a setter: a string default becomes what ToString returns, and any
					// non-string value clears it to null.
					m_DesignString = defaultValue as string;
					return null;
			}
			return null;
		}

		void IGalleryType.Paint(int gallerySubType,PaintMarkBase pmb,out int firstSeries,out int seriesDepth)
		{
			int px = pmb.m_p3DMarker.x;
			int py = pmb.m_p3DMarker.y;
			if(pmb.m_currentPoint == pmb.m_firstPoint)
				m_hasFirstPoint = false;
			if(pmb.m_bPaint)
			{
				// Unclipped points get a segment. For galleries other than Lines the segment is
				// attempted even when the point is clipped, because the Step path checks the clip
				// flags for each piece.
				if(pmb.m_clippedFlags == 0 || pmb.m_attributesThis.gallery != Gallery.Lines)
					DrawSegment(pmb,px,py,x,y);
			}
			PaintPointMarker(pmb,x,y,px,py,!pmb.IsFlag(AttributesFlags.Show3D));
			// Hidden points leave x and y unchanged, so the next visible point connects back
			// across the gap.
			if(!pmb.m_hidden)
			{
				x = px;
				y = py;
				m_hasFirstPoint = true;
			}
			firstSeries = 0;
			seriesDepth = 1;
		}
		private void DrawSegment(PaintMarkBase pmb,int x1,int y1,int x0,int y0)
		{
			if(!m_hasFirstPoint)
				return;
			if(pmb.m_attributesThis.gallery != Gallery.Step)
			{
				DrawSegmentFace(pmb,x1,y1,x0,y0);
				return;
			}
			// Step draws two axis-aligned pieces, with the corner at (x0, y1) when moving left and
			// at (x1, y0) otherwise. Example: previous (10, 50) and current (30, 20) take the else
			// branch and draw (10,50)-(30,50), then (30,50)-(30,20). A piece is skipped if it has
			// zero length or its end is flagged outside.
			if(x1 < x0)
			{
				if(y0 != y1 && (pmb.m_clippedFlagsLast & Outside.Right) == 0)
					DrawSegmentFace(pmb,x0,y1,x0,y0);
				if(x0 != x1 && (pmb.m_clippedFlags & Outside.Vertical) == 0)
					DrawSegmentFace(pmb,x1,y1,x0,y1);
			}
			else
			{
				if(x0 != x1 && (pmb.m_clippedFlagsLast & Outside.Vertical) == 0)
					DrawSegmentFace(pmb,x1,y0,x0,y0);
				if(y0 != y1 && (pmb.m_clippedFlags & Outside.Right) == 0)
					DrawSegmentFace(pmb,x1,y1,x1,y0);
			}
		}
		internal static void DrawSegmentFace(PaintMarkBase pmb,int x1,int y1,int x2,int y2)
		{
			if(pmb.IsFlag(AttributesFlags.Show3D))
			{
				// Orders the ends so that x1 >= x2, then builds a quad from the front z to z +
				// m_zWidth, which gives the segment depth as a ribbon.
				if(x2 > x1)
				{
					ChartUtils.Swap(ref x2, ref x1);
					ChartUtils.Swap(ref y2, ref y1);
				}
				Point3D[] aFace = new Point3D[4];
				aFace[3].z = aFace[0].z = pmb.m_p3DMarker.z;
				aFace[1].z = aFace[2].z = pmb.m_p3DMarker.z+pmb.m_zWidth;
				aFace[2].x = aFace[3].x = x1;
				aFace[2].y = aFace[3].y = y1;
				aFace[0].x = aFace[1].x = x2;
				aFace[0].y = aFace[1].y = y2;
				Pen aPen=null;
				if(pmb.m_bBorders)
					aPen=pmb.m_penMarker;
				pmb.m_engine3D.Plane(pmb.m_gx,aFace,4,pmb.m_brushFill,aPen);
			}
			else
			{
				if (x1 == x2 && y1 == y2)
					return;
				pmb.m_gx.DrawLine(pmb.m_penBorder,x2,y2,x1,y1);
			}
		}
		internal static void PaintPointMarker(PaintMarkBase pmb,int previousX,int previousY,int x,int y,bool is3D)
		{
			// Nothing is painted while m_bDetecting is set.
			if(pmb.m_bDetecting)
				return;
			// Markers and labels trail one call behind: this call paints the previous point (previousX,
			// previousY), after its segment is drawn.
			if(pmb.m_currentPoint != pmb.m_firstPoint)
			{
				// When highlighting, the previous point is reselected, and GDI objects are rebuilt
				// if SelectPoint returns true.
				if((pmb.m_flags&(PaintMarkFlags.HighlightPoint | PaintMarkFlags.HighlightMarker))!= 0)
				{
					if(pmb.SelectPoint(pmb.m_currentSeries,pmb.m_previousPoint,false))
						pmb.CreateGDIObjects(false);
				}
				if(!pmb.m_hiddenLast && pmb.m_clippedFlagsLast == 0)
				{
					if(is3D && pmb.m_nOriginalMarkerShape != MarkerShape.None)
						pmb.DrawMarker(previousX,previousY,pmb.m_p3DMarker.z);
					Point3D aPoint3D=new Point3D();
					aPoint3D.x = previousX;
					aPoint3D.y = previousY;
					aPoint3D.z = pmb.m_p3DMarker.z;
					Point aPoint=pmb.m_engine3D.Project(ref aPoint3D);
					pmb.PaintCurrentPointLabel(aPoint,true);
				}
			}
			if(pmb.m_currentPoint == pmb.m_lastPoint)
			{
				// The last point has no later call, so it is painted here at (x, y) with the
				// original marker shape.
				pmb.m_attributesThis.markerShape = pmb.m_nOriginalMarkerShape;
				if(pmb.SelectPoint(pmb.m_currentSeries,pmb.m_currentPoint,false))
					pmb.CreateGDIObjects(true);
				if(!pmb.m_hidden && pmb.m_clippedFlags == 0)
				{
					if(is3D && pmb.m_attributesThis.markerShape != MarkerShape.None)
						pmb.DrawMarker(x,y,pmb.m_p3DMarker.z);
					Point aPoint = pmb.m_engine3D.Project(ref pmb.m_p3DMarker);
					pmb.PaintCurrentPointLabel(aPoint,false);
				}
			}
		}
		public override string ToString()
		{
			if(m_DesignString != null)
				return m_DesignString;
			return "Line";
		}

		#endregion
	}

}
