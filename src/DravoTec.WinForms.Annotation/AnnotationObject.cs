using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Design;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using DravoTec.WinForms.Internal;

namespace DravoTec.WinForms.Annotation
{
	public abstract class AnnotationObject: MarshalByRefObject, IPersistable, IDisposable, IUIObject
	{
		protected const int HandleSize = 3;
		internal Rectangle ObjectRect, DisplayBounds, StoredBounds, SavedBounds;
		internal bool Selected, IsVisible;
		internal Annotations Owner;
		internal IContainerX Container;
		internal object TagValue;
		internal Link LinkInfo;
		internal AnnotationPermissions Permissions;
		internal Color FillColor;
		internal Pen OutlinePen;
		internal Brush FillBrush;
		internal Line BorderLine;
		internal int PatternValue;
		internal double[] AttachValues;
		internal AttachMode AttachState;
		internal StringAlignment HorizontalAlignment, VerticalAlignment;
		internal bool PaintBeforeFlag, PlotAreaOnlyFlag;
		internal AnchorStyles AnchorValue;
		private IUIObject externalUIObject;
		private string indexText;
		private bool refreshing;

		protected abstract void IntPaint(IGraphicsEx gx, bool hitTest, Rectangle r);

		#region Construction

		protected AnnotationObject()
		{
			Selected = false;
            AttachValues = null;
			Permissions = AnnotationPermissions.d;
			FillColor = Color.Transparent;
			BorderLine = new Line(ElementColor.Line);
			BorderLine.Color = Color.Black;
			AttachState = AttachMode.None;
			IsVisible = true;
			PatternValue = -1;
			AnchorValue = AnchorStyles.Top | AnchorStyles.Left;
			VerticalAlignment = HorizontalAlignment = StringAlignment.Center;
		}
		protected AnnotationObject(Rectangle rc): this()
		{
			ObjectRect = rc;
			RefreshBounds();
		}

		#endregion

		#region AnnotationObject unique (non-inherited) properties
		
		/// <summary> Accesses the objec's border line style </summary>
		public virtual Line Border
		{
			get{return BorderLine;}
			set{BorderLine = value;}
		}
		/// <summary> Accesses the object's (background) color </summary>
		public virtual Color Color
		{
			get{return FillColor;}
			set{FillColor = value;}
		}
		/// <summary> Sets or retrieves the left screen edge of the object bounding rectangle</summary>
		public int Left
		{
			get{return DisplayBounds.Left;}
			// Property setters commit without re-resolving attachment.
			set{MoveBy(value - DisplayBounds.Left, 0, true, false);}
		}
		/// <summary> Sets or retrieves the top screen edge of the object bounding rectangle</summary>
		public int Top
		{
			get{return DisplayBounds.Top;}
			set{MoveBy(0, value - DisplayBounds.Top, true, false);}
		}
		/// <summary> Sets or retrieves the width of the object </summary>
		public int Width
		{
			get{return DisplayBounds.Width;}
			set{ResizeBy(value - DisplayBounds.Width, 0, true, HitFlag.SizeRight, false);}
		}
		/// <summary> Returns or sets the object's height </summary>
		public int Height
		{
			get{return DisplayBounds.Height;}
			set{ResizeBy(0, value - DisplayBounds.Height, true, HitFlag.SizeDown, false);}
		}
		/// <summary> Sets or retrieves the object's tag data </summary>
		public object Tag
		{
			get{return TagValue;}
			set{TagValue = value;}
		}
		/// <summary> Returns or sets whether the end user is allowed to move the object using mouse </summary>
		public bool AllowMove
		{
			get{return (Permissions & AnnotationPermissions.Move) == AnnotationPermissions.Move;}
			set{Permissions = GeometryUtil.CombineFlags(Permissions, AnnotationPermissions.Move, value);}
		}
		/// <summary> Returns or sets whether the end user is allowed to modify the object using mouse </summary>
		public bool AllowModify
		{
			get{return (Permissions & AnnotationPermissions.Modify) == AnnotationPermissions.Modify;}
			set{Permissions = GeometryUtil.CombineFlags(Permissions, AnnotationPermissions.Modify, value);}
		}
		/// <summary> Enables the use of hatch brushes </summary>
		public virtual HatchStyle Pattern
		{
			get{return (HatchStyle)PatternValue;}
			set{PatternValue = (int)value;}
		}
		/// <summary> Enabled or disables object visibility </summary>
		public virtual bool Visible
		{
			get{return IsVisible;}
			set{IsVisible = value;}
		}
		/// <summary> Rotates the object once 90 degrees clockwise or counter-clockwise </summary>
		public void Rotate(bool clockWise)
		{
			RotateRect(clockWise, new Point(0, 0));
		}
		/// <summary> Flips the object by swapping either its top and bottom edges or its left and right edges </summary>
		public void Flip(bool horizontal)
		{
			FlipRect(horizontal, -1);
		}
		/// <summary> Controls the response of the object to a mouse click (opening a web page or script)</summary>
		public virtual Link Link
		{
			get{if(LinkInfo == null) {LinkInfo = new Link(); LinkInfo.Init(this, Container as ILinkHost);} return LinkInfo;}
		}
		/// <summary> Specifies whether the object is restricted to the plotting area </summary>
		public bool PlotAreaOnly
		{
			get{return PlotAreaOnlyFlag;}
			set{PlotAreaOnlyFlag = value;}
		}
		/// <summary> Provides method to declare the object stationary and relative to a corner </summary>
		public AnchorStyles Anchor
		{
			get{return AnchorValue;}
			// Setting an anchor always detaches the shape from chart coordinates.
			set{AnchorValue = value; Detach();}
		}
		/// <summary> Allows the embedded object tyo override default object behaviours </summary>
		[EditorBrowsable(EditorBrowsableState.Never), Browsable(false)]
		public virtual IUIObject ExternalUIObject
		{
			get{return externalUIObject;}
			set{externalUIObject = value;}
		}
		/// <summary> Resets the attachment mode to the default setting </summary>
		public void Detach()
		{
			SetAttach(AttachMode.None, null);
		}
		/// <summary> Invokes one of the attachment modes to relative position on the screen </summary>
		public void Attach(StringAlignment horizontalAlignment, double dx, StringAlignment verticalAlignment, double dy)
		{
			HorizontalAlignment = horizontalAlignment;
			VerticalAlignment = verticalAlignment;
			SetAttach(AttachMode.Point, new double[2]{dx, dy});
		}
		/// <summary> Invokes one of the attachment modes to absolute coordinates </summary>
		public void Attach(double dx, double dy)
		{
			VerticalAlignment = HorizontalAlignment = StringAlignment.Center;
			SetAttach(AttachMode.Point, new double[2]{dx, dy});
		}
		/// <summary> Invokes one of the attachment modes to absolute coordinates </summary>
		public void Attach(double dxLeft, double dyTop, double dxRight, double dyBottom)
		{
			SetAttach(AttachMode.Elastic, new double[4]{dxLeft, dyTop, dxRight, dyBottom});
		}
		/// <summary> Refreshes the object's position and bounding rectangle </summary>
		public void Refresh()
		{
			// Only attached shapes need their position recomputed from chart values.
			if(AttachState != AttachMode.None) ApplyScale(new Point(0, 0), new Point(0, 0));
			InvalidateObject();
		}
		#endregion

		#region Implementation helpers (non-virtual)
		// returns current size
		internal Size Size
		{
			get{return new Size(DisplayBounds.Right - DisplayBounds.Left, DisplayBounds.Bottom - DisplayBounds.Top);}
		}
		// returns current location
		internal Point Position
		{
			get{return new Point(DisplayBounds.Left, DisplayBounds.Top);}
		}
		// converts the object rectangle into the attachment values
		internal void ResolveAttachment()
		{
			int ax = 0, ay = 0;
			switch(AttachState)
			{
				case AttachMode.Point:
					switch(HorizontalAlignment)
					{
						case StringAlignment.Near: ax = ObjectRect.X; break;
						// Centre alignment anchors on the midpoint, for example X 10 to Right 30
						// gives 20; ComputeAttachedRect reverses this by subtracting half the
						// width.
						case StringAlignment.Center: ax = (ObjectRect.X + ObjectRect.Right)/2; break;
						case StringAlignment.Far: ax = ObjectRect.Right; break;
					}
					switch(VerticalAlignment)
					{
						case StringAlignment.Near: ay = ObjectRect.Y; break;
						case StringAlignment.Center: ay = (ObjectRect.Y + ObjectRect.Bottom)/2; break;
						case StringAlignment.Far: ay = ObjectRect.Bottom; break;
					}
					// If the container cannot map the anchor back to chart values, the shape
					// silently reverts to unattached.
					if(!Container.SolveAttach(AttachOperation.Reverse, ref ax, ref ay, ref AttachValues[0], ref AttachValues[1])) AttachState = AttachMode.None;
					break;
				case AttachMode.Elastic:
					ax = ObjectRect.Left;
					ay = ObjectRect.Top;
					// The early return keeps the second corner from being solved once attachment
					// has been dropped.
					if(!Container.SolveAttach(AttachOperation.Reverse, ref ax, ref ay, ref AttachValues[0], ref AttachValues[1])) {AttachState = AttachMode.None; return;}
					ax = ObjectRect.Right;
					ay = ObjectRect.Bottom;
					if(!Container.SolveAttach(AttachOperation.Reverse, ref ax, ref ay, ref AttachValues[2], ref AttachValues[3])) AttachState = AttachMode.None;
					break;
			}
		}
		// computes the screen rectangle from the attachment values
		internal Rectangle ComputeAttachedRect(Rectangle bounds)
		{
			int ax = 0, ay = 0, cx = 0, cy = 0;
			Rectangle rect = bounds;
			switch(AttachState)
			{
				case AttachMode.Point:
					// When the forward solve fails, the rectangle comes back unchanged.
					if(!Container.SolveAttach(AttachOperation.Forward, ref ax, ref ay, ref AttachValues[0], ref AttachValues[1])) break;
					switch(HorizontalAlignment)
					{
						case StringAlignment.Near: rect.X = ax; break;
						case StringAlignment.Center: rect.X = ax - rect.Width/2; break;
						case StringAlignment.Far: rect.X = ax - rect.Width; break;
					}
					switch(VerticalAlignment)
					{
						case StringAlignment.Near: rect.Y = ay; break;
						case StringAlignment.Center: rect.Y = ay - rect.Height/2; break;
						case StringAlignment.Far: rect.Y = ay - rect.Height; break;
					}
					break;
				case AttachMode.Elastic:
					if(!Container.SolveAttach(AttachOperation.Forward, ref ax, ref ay, ref AttachValues[0], ref AttachValues[1])) break;
					if(!Container.SolveAttach(AttachOperation.Forward, ref cx, ref cy, ref AttachValues[2], ref AttachValues[3])) break;
					// Width and height are corner differences and may come out negative if the
					// chart axis is inverted.
					rect.X = ax; rect.Y = ay; rect.Width = cx - ax; rect.Height = cy - ay;
					break;
			}
			return rect;
		}
		// swaps two values
		internal void SwapValues(ref int first, ref int second)
		{
			int temp = second;
			second = first;
			first = temp;
		}
		// paints the handles around the given rectangle
		internal void DrawHandles(IGraphicsEx gx, Rectangle rect)
		{
			DrawHandles(gx, rect, HandleSize);
		}
		internal void DrawHandles(IGraphicsEx gx, Rectangle rect, int size)
		{
			// With an odd width the right half is one pixel larger. For example, width 11 gives hw
			// 5 and rw 6, so the handles land at 0, 5 and 11 and the last one sits exactly on the
			// right edge.
			int hw = rect.Width / 2, hh = rect.Height / 2, rw = hw + rect.Width % 2, rh = hh + rect.Height % 2;
			// Each handle is a square of 2*size pixels centred on its anchor point; the rectangle
			// is reused and offset clockwise around the shape.
			rect.Y = rect.Top - size; rect.X = rect.Left - size; rect.Width = 2*size; rect.Height = 2*size;
			gx.FillRectangle(Brushes.Black, rect);
			rect.Offset(hw, 0); gx.FillRectangle(Brushes.Black, rect);
			rect.Offset(rw, 0); gx.FillRectangle(Brushes.Black, rect);
			rect.Offset(0, hh); gx.FillRectangle(Brushes.Black, rect);
			rect.Offset(0, rh); gx.FillRectangle(Brushes.Black, rect);
			rect.Offset(-rw, 0); gx.FillRectangle(Brushes.Black, rect);
			rect.Offset(-hw, 0); gx.FillRectangle(Brushes.Black, rect);
			rect.Offset(0, -rh); gx.FillRectangle(Brushes.Black, rect);
		}
		// regenerates the stored and display bounds from the object rectangle
		internal void RefreshBounds()
		{
			CommitBounds(true);
		}
		// commits the object rectangle to the stored and display bounds
		protected virtual void CommitBounds(bool reAttach)
		{
			// Attachment values are recomputed from the screen rectangle only when asked, so moves
			// from mouse drags carry the pinned chart coordinates along.
			if(reAttach && Container != null && AttachState != AttachMode.None) ResolveAttachment();
            StoredBounds = ObjectRect;
            // StoredBounds keeps the raw, possibly negative-sized rectangle that records flips;
            // DisplayBounds is the positive-size version used for layout and invalidation.
            DisplayBounds = NormalizeRect(ObjectRect);
		}
		// returns the same rectangle as passed in except it's width and eight are non-negative
		internal Rectangle NormalizeRect(Rectangle rect)
		{
			if(rect.Width < 0) {int rw = rect.Width; rect.Width = -rw; rect.X += rw;}
			if(rect.Height < 0) {int rh = rect.Height; rect.Height = -rh; rect.Y += rh;}
			return rect;
		}
		// returns the brush used to paint the opaque area
		internal Brush CreateFillBrush()
		{
			Color color = Color.Empty;
			// A transparent fill becomes Color.Empty for the solid brush.
			if(FillColor != Color.Transparent) {color = FillColor;}
			// A hatch draws in the border colour over FillColor; PatternValue -1 means no pattern
			// and a solid brush.
			if(PatternValue != -1) return new HatchBrush((HatchStyle)PatternValue, BorderLine.Color, FillColor);
			return new SolidBrush(color);
		}
		// returns the pen used to draw the border
		internal Pen CreateBorderPen()
		{
			// A transparent border skips the Line pen settings entirely.
			if(BorderLine.Color == Color.Transparent) return new Pen(Color.Transparent);
			Pen p = BorderLine.CreatePen(Color.Empty);
			// Inset keeps wide borders inside the bounds, so invalidating Bounds plus the width
			// covers them.
			p.Alignment = PenAlignment.Inset;
			return p;
		}
		#endregion

		#region AnchorPoint implementation
		// updates the attachment mode and values
		internal void SetAttach(AttachMode mode, double[] values)
		{
			bool reAttach = false;
			// Detaching drops the values. A mode given without values gets zeroed arrays (2 for
			// Point, 4 for Elastic) that must be filled in from the current rectangle, which is
			// why only that case re-resolves.
			if(mode == AttachMode.None)
				values = null;
			else if(values == null)
			{
				if(mode == AttachMode.Point)
				{
					values = new double[2];
				}
				else if(mode == AttachMode.Elastic)
				{
					values = new double[4];
				}
				reAttach = true;
			}
			AttachValues = values;
			AttachState = mode;
			CommitBounds(reAttach);
		}
		#endregion

		#region AnchorPoint protected properties
		/// <summary> Rectangle containing coordinates for the source object </summary>
		public Rectangle ObjectBounds
		{
			get
			{
				return ObjectRect;
			}
			set
			{
				ObjectRect = value;
				RefreshBounds();
			}
		}
		/// <summary> Draw the object before or after the plot area </summary>
		public bool PaintBefore
		{
			get{return PaintBeforeFlag;}
			set{PaintBeforeFlag = value;}
		}
		/// <summary> Returns the value of the internal attachment type flag </summary>
		protected virtual AttachMode ObjectAttachMode
		{
			 get{return AttachState;}
		}
		/// <summary> Returns a double[] array of the data describing the object's location and size </summary>
		protected virtual double[] GetObjectAttachInfo()
		{
			 return AttachValues;
		}
		#endregion

		#region Standard attribute support

		/// <summary> Returns the specified standardized attribute </summary>
		internal virtual object GetAttribute(StdAttr attr, int index)
		{
			switch (attr)
			{
				case StdAttr.Visible: return IsVisible;
				case StdAttr.Link: return LinkInfo;
				case StdAttr.Color: return FillColor;
				case StdAttr.Border: return BorderLine;
				case StdAttr.Pattern: return PatternValue;
				case StdAttr.Enable: return Permissions;
			}
			return null;
		}
		/// <summary> Sets the specified standardized attribute </summary>
		internal virtual void SetAttribute(StdAttr attr, int index, object value)
		{
			switch (attr)
			{
				case StdAttr.Visible: IsVisible = (bool)value; break;
				case StdAttr.Link: LinkInfo = (Link)value; break;
				case StdAttr.Color: FillColor = (Color)value; break;
				case StdAttr.Border: BorderLine = (Line)value; break;
				case StdAttr.BorderColor: BorderLine.Color = (Color)value; break;
				case StdAttr.BorderWidth: BorderLine.Width = (int)value; break;
				case StdAttr.BorderStyle: BorderLine.Style = (DashStyle)value; break;
				case StdAttr.Pattern: PatternValue = (int)value; break;
				case StdAttr.Enable: Permissions = (AnnotationPermissions)value; break;
			}
		}

		#endregion

		#region Hit-testing and painting support

		/// <summary> Returns the test code of what part of the object is being selected at the coordinates provided </summary>
		internal virtual HitFlag HitTest(Point point)
		{
			Rectangle rct = Bounds;
			if(!IsVisible || !rct.Contains(point)) return HitFlag.NoHit;
			// Hit-testing renders the shape into a one-pixel white bitmap shifted so the probe
			// point lands on pixel (0,0); any non-white result means the shape covers that point.
			Bitmap bm = new Bitmap(1, 1);
			bm.SetPixel(0, 0, Color.White);
            Graphics gr = Graphics.FromImage(bm);
            gr.TranslateTransform(-point.X, -point.Y);
            IGraphicsEx bm2 = new GraphicsEx(gr);
			int wd;
			// Shapes without a fill are hit only on their outline, so the pen is widened to at
			// least 5 pixels to make a thin border easy to grab; filled shapes paint solid black.
			if(FillColor != Color.Transparent) {wd = BorderLine.Width; FillBrush = new SolidBrush(Color.Black);}
			else {wd = Math.Max(BorderLine.Width, 5); FillBrush = new SolidBrush(Color.Transparent);}
			OutlinePen = new Pen(Color.Black, wd);
			// IntPaint is given StoredBounds, not ObjectRect, so a test taken mid-drag still
			// matches the committed shape.
			IntPaint(bm2, true, StoredBounds);
			Color pixel = bm.GetPixel(0, 0);
            bool covered = pixel.R != 255 || pixel.G != 255 || pixel.B != 255;
            // Brush and pen are scratch objects for this test only and are cleared afterwards, so
            // Paint and Dispose never see them.
            FillBrush.Dispose();
            FillBrush = null;
            OutlinePen.Dispose();
            OutlinePen = null;
            bm.Dispose();
			((IDisposable)bm2).Dispose();
			if(!covered) return HitFlag.NoHit;
			HitFlag flags = HitFlag.Hit;
			// Permission Move adds MoveAll and Modify adds InArea; with neither set the result is a bare
			// Hit.
			if((Permissions & AnnotationPermissions.Move) == AnnotationPermissions.Move) flags |= HitFlag.MoveAll;
			if((Permissions & AnnotationPermissions.Modify) == AnnotationPermissions.Modify) flags |= HitFlag.InArea;
			return flags;
		}
		// returns the handle of the selected object found at the given point
		internal virtual HitFlag HitTestHandles(Point point)
		{
			if(!IsVisible || !Selected) return HitFlag.NoHit;
			// Resize handles answer only when permission Modify is set.
			if((Permissions & AnnotationPermissions.Modify) != AnnotationPermissions.Modify) return HitFlag.NoHit;
			int dx = 4, dy = 5, horz = 2, vert = 3, hh, hw;
			Rectangle rect = Rectangle.Empty;
			// The half sizes come from the raw ObjectRect and may be negative, so on a flipped
			// shape the walk goes left or up and still lands on the drawn handles.
			hw = (ObjectRect.Right - ObjectRect.Left)/2; hh = (ObjectRect.Bottom - ObjectRect.Top)/2;
			// When exactly one of width or height is negative the shape is mirrored, so the two
			// diagonal cursor codes swap to keep each corner's cursor on the right diagonal.
			if((hw < 0 && hh > 0) || (hw > 0 && hh < 0)) SwapValues(ref dx, ref dy);
			rect.Y = ObjectRect.Top - HandleSize; rect.X = ObjectRect.Left - HandleSize; rect.Width = 2*HandleSize; rect.Height = 2*HandleSize;
			// Handles are checked clockwise from top-left: top-middle, top-right, right-middle,
			// bottom-right, bottom-middle, bottom-left, left-middle. This is the same walk
			// DrawHandles uses, so each flag matches the handle drawn at that place.
			if(rect.Contains(point)) return HitFlag.SizeLeft | HitFlag.SizeUp | HitFlag.Handle | (HitFlag)dx;
			rect.Offset(hw, 0);
			if(rect.Contains(point)) return HitFlag.SizeUp | HitFlag.Handle | (HitFlag)vert;
			rect.Offset(hw, 0);
			if(rect.Contains(point)) return HitFlag.SizeRight | HitFlag.SizeUp | HitFlag.Handle | (HitFlag)dy;
			rect.Offset(0, hh);
			if(rect.Contains(point)) return HitFlag.SizeRight | HitFlag.Handle | (HitFlag)horz;
			rect.Offset(0, hh);
			if(rect.Contains(point)) return HitFlag.SizeRight | HitFlag.SizeDown | HitFlag.Handle | (HitFlag)dx;
			rect.Offset(-hw, 0);
			if(rect.Contains(point)) return HitFlag.SizeDown | HitFlag.Handle | (HitFlag)vert;
			rect.Offset(-hw, 0);
			if(rect.Contains(point)) return HitFlag.SizeLeft | HitFlag.SizeDown | HitFlag.Handle | (HitFlag)dy;
			rect.Offset(0, -hh);
			if(rect.Contains(point)) return HitFlag.SizeLeft | HitFlag.Handle | (HitFlag)horz;
			return HitFlag.NoHit;
		}
		// returns the display rectangle, enlarged while the object is selected
		internal virtual Rectangle Bounds
		{
			get {Rectangle rect = DisplayBounds; if(this.Selected) rect.Inflate(4, 4); return rect;}
		}
		// paints the object in its current state
		internal virtual void Paint(IGraphicsEx gx)
		{
			object previousObject = null;
			bool swapped = false;
			if(!this.IsVisible) return;
			// The current UI object is switched only when clicks, links or an external object need
			// routing, and it is restored after painting.
			if(LinkInfo != null || externalUIObject != null || Owner.HasEvent)
			{
				indexText = Owner.GetCurrentObjectIndexText();
				previousObject = gx.CurrentObject;
				gx.CurrentObject = (externalUIObject != null)? externalUIObject: this;
				swapped = true;
			}
			FillBrush = CreateFillBrush();
			OutlinePen = CreateBorderPen();
			IntPaint(gx, false, StoredBounds);
			FillBrush.Dispose(); FillBrush = null;
			OutlinePen.Dispose(); OutlinePen = null;
			// A difference between ObjectRect and StoredBounds means a drag is under way, so the
			// outline feedback is drawn on top.
			if(!ObjectRect.Equals(StoredBounds))
				DrawDragFeedback(gx);
			if(swapped) gx.CurrentObject = previousObject;
		}
		// draws the outline of the object while it is being dragged
		internal virtual void DrawDragFeedback(IGraphicsEx gx)
		{
			if(!this.IsVisible) return;
			Rectangle rct2 = NormalizeRect(ObjectRect);
			Control ctl = (Control)Container.Window;
			Color bg = ctl.BackColor;
            Rectangle bounds = new Rectangle(0, 0, ctl.Bounds.Width, ctl.Bounds.Height);
			Rectangle window = Rectangle.Intersect(rct2, bounds);
			if(GeometryUtil.IsDegenerate(window)) return;
			// On OS major version 6 and later the control is repainted and a plain rectangle is
			// drawn (the repaint paints this object again, which then only draws the rectangle).
			// Older systems use reversible XOR lines in screen coordinates, and an edge is drawn
			// only when it lies inside the control.
			if(Environment.OSVersion.Version.Major >= 6)
			{
				if(!refreshing)
				{
					refreshing = true;
					try { ctl.Refresh(); } finally { refreshing = false; }
				}
				gx.DrawRectangle(Pens.Black, rct2);
				return;
			}
			window = ctl.RectangleToScreen(window);
			if(rct2.X >= bounds.X)
				ControlPaint.DrawReversibleLine(new Point(window.X, window.Top), new Point(window.X, window.Bottom), bg);
			if(rct2.Right <= bounds.Right)
				ControlPaint.DrawReversibleLine(new Point(window.Right, window.Top), new Point(window.Right, window.Bottom), bg);
			if(rct2.Y >= bounds.Y)
				ControlPaint.DrawReversibleLine(new Point(window.Left, window.Y), new Point(window.Right, window.Y), bg);
			if(rct2.Bottom <= bounds.Bottom)
				ControlPaint.DrawReversibleLine(new Point(window.Left, window.Bottom), new Point(window.Right, window.Bottom), bg);
		}
		// paints the selection handles
		internal virtual void DrawSelection(IGraphicsEx gx)
		{
			DrawHandles(gx, DisplayBounds);
		}
		internal virtual void OnStateChanged(bool active)
		{
		}
		// returns true if the object has been selected (supports the container routine)
		internal virtual bool IsSelected()
		{
			return this.Selected;
		}
		// sets the selection state to the object (supports the container routine)
		internal virtual void SetSelected(bool value)
		{
			if(value == this.Selected) return;
			// Invalidation happens before deselecting and after selecting, because Bounds grows by
			// 4 pixels while selected and the larger area has to be repainted both times.
			if(this.Selected) InvalidateObject();
			this.Selected = value;
			if(value) InvalidateObject();
		}
		// returns true if the object is in the modify (preselect) mode
		internal virtual bool CanResize()
		{
			return false;
		}

		#endregion

		#region Protected (modification) workers

		// moves the object using an offset
		internal void Move(int dx, int dy, bool commit)
		{
			MoveBy(dx, dy, commit, true);
		}
		// moves the object using an offset
		internal virtual void MoveBy(int dx, int dy, bool commit, bool reAttach)
		{
			// Moves and resizes always start from StoredBounds, so offsets are measured from the
			// drag origin and do not pile up.
			ObjectRect = StoredBounds;
			ObjectRect.Offset(dx, dy);
			if(commit)
			{
				CommitBounds(reAttach);
			}
		}
		// resizes the object using an offset and a hit flag combination
		internal void ResizeBy(int dx, int dy, bool commit, HitFlag handle)
		{
			this.ResizeBy(dx, dy, commit, handle, true);
		}
		// resizes the object using an offset and a hit flag combination
		internal virtual void ResizeBy(int dx, int dy, bool commit, HitFlag handle, bool reAttach)
		{
			ObjectRect = StoredBounds;
			if((handle & HitFlag.SizeRight) == HitFlag.SizeRight)
			{
				ObjectRect.Width += dx;
			}
			if((handle & HitFlag.SizeLeft) == HitFlag.SizeLeft)
			{
				// Moving the left or top edge shifts the origin and shrinks the size by the same
				// delta, which keeps the opposite edge fixed.
				ObjectRect.X += dx;
				ObjectRect.Width -= dx;
			}
			if((handle & HitFlag.SizeUp) == HitFlag.SizeUp)
			{
				ObjectRect.Y += dy;
				ObjectRect.Height -= dy;
			}
			if((handle & HitFlag.SizeDown) == HitFlag.SizeDown)
			{
				ObjectRect.Height += dy;
			}
			if(commit)
			{
				CommitBounds(reAttach);
			}
		}
		// flips the object
		internal virtual void FlipRect(bool vertical, int axis)
		{
			Rectangle rct = ObjectRect;
			if(vertical)
			{
				switch(axis)
				{
					// A flip swaps the edges instead of mirroring the position, so the rectangle
					// ends up with negative height or width; axis other than -1 mirrors about that
					// axis value.
					case -1: ObjectRect = Rectangle.FromLTRB(rct.Left, rct.Bottom, rct.Right, rct.Top); break;
					default: ObjectRect = Rectangle.FromLTRB(rct.Left, axis - rct.Bottom, rct.Right, axis - rct.Top); break;
				}
			}
			else
			{
				switch(axis)
				{
					case -1: ObjectRect = Rectangle.FromLTRB(rct.Right, rct.Top, rct.Left, rct.Bottom); break;
					default: ObjectRect = Rectangle.FromLTRB(axis - rct.Right, rct.Top, axis - rct.Left, rct.Bottom); break;
				}
			}
			RefreshBounds();
		}
		// rotates the object 90 degrees around a point
		internal virtual void RotateRect(bool clockwise, Point center)
		{
			// A Point.Empty centre means the shape's own centre; the +1 rounds half-pixels up.
			if(center.IsEmpty)
			{
				center.X = (ObjectRect.Left + ObjectRect.Right + 1)/2;
				center.Y = (ObjectRect.Top + ObjectRect.Bottom + 1)/2;
			}
			ObjectRect.Offset(-center.X, -center.Y);
			// The rectangle is moved so the pivot sits at the origin, its corners are rotated 90
			// degrees, and it is moved back; the corner order keeps the orientation.
			if(clockwise) {ObjectRect = Rectangle.FromLTRB(-ObjectRect.Top, ObjectRect.Left, -ObjectRect.Bottom, ObjectRect.Right);}
			else {ObjectRect = Rectangle.FromLTRB(ObjectRect.Top, -ObjectRect.Left, ObjectRect.Bottom, -ObjectRect.Right);}
			ObjectRect.Offset(center.X, center.Y);
			RefreshBounds();
		}
		// changes geometry of the object to the indicated one
		internal virtual void SetObjectBounds(Rectangle rect, bool commit)
		{
			ObjectRect = rect;
			if(commit) RefreshBounds();
		}
		// returns the original bounding rectangle of the object
		internal virtual Rectangle Rectangle
		{
			get {return StoredBounds;}
		}
		// invalidates the associated bounding rectangle
		internal virtual void InvalidateObject()
		{
			Rectangle window = Bounds;
			window.Inflate(BorderLine.Width, BorderLine.Width);
			if(Container != null) Container.Invalidate(window);
		}
		// recomputes the object rectangle after a change of scale or attachment
		internal virtual bool ApplyScale(Point numerator, Point denominator)
		{
			// This snapshot is what RestoreBounds puts back.
			SavedBounds = ObjectRect;
			bool changed = numerator.X != denominator.X || numerator.Y != denominator.Y;
			// While a drag is pending (ObjectRect differs from StoredBounds), rescaling is skipped
			// so the drag in progress is not overwritten; only the change flag is returned.
			if(!ObjectRect.Equals(StoredBounds)) return changed;
			if(AttachState == AttachMode.None)
			{
				if(changed)
				{
					GeometryUtil.ScaleRect(ref ObjectRect, numerator, denominator);
					CommitBounds(false);
				}
				return changed;
			}
			// Elastic shapes take both corners from the container, so they skip the centre rescale
			// below.
			ObjectRect = ComputeAttachedRect(ObjectRect);
			if(changed && AttachState != AttachMode.Elastic)
			{
				// Point-attached shapes keep their centre and rescale both sides by the X ratio
				// only. For example, a 40x20 rectangle with a delta of 3/2 becomes 60x30. denominator.X
				// must not be zero when the points differ.
				int w = ObjectRect.Width*numerator.X/denominator.X, h = ObjectRect.Height*numerator.X/denominator.X;
				int tx = (ObjectRect.Right + ObjectRect.Left)/2, ty = (ObjectRect.Bottom + ObjectRect.Top)/2;
				ObjectRect.X = tx - w/2; ObjectRect.Width = w; ObjectRect.Y = ty - h/2; ObjectRect.Height = h;
			}
			CommitBounds(false);
			return changed;
		}

		/// <summary> Reverts to the shape the object had before the last ApplyScale. </summary>
		internal virtual void RestoreBounds()
		{
			StoredBounds = ObjectRect = SavedBounds;
			DisplayBounds = NormalizeRect(ObjectRect);
		}

		/// <summary> Returns the current attachment mode of the object. </summary>
		internal virtual AttachMode AttachedPosition
		{
			get {return AttachState;}
		}

		// connects the object to its owning collection and container
		internal virtual void SetOwner(Annotations owner)
		{
			Owner = owner;
			if(owner != null)
				Container = owner.Container;
			else
				Container = null;
            // The link's host is rebound whenever the container changes.
            if(LinkInfo != null) LinkInfo.Init(this, Container as ILinkHost);
		}
		#endregion

		#region Protected (hit-testing) workers

		// returns the hit flag at the indicated offset
		internal virtual HitFlag HitTestOffset(int x, int y)
		{
			return HitFlag.NoHit;
		}

		#endregion

		#region Protected (miscellaneous) workers

		// handles the custom commands from a custom class
		internal virtual int HandleCustomCommand(object sender, object e, AnnObjCustCmd command)
		{
			return -1;
		}

		#endregion

		#region IPersistable Members

		/// <summary>
		/// Load or save the properties of this object.
		/// </summary>
		/// <param name="saving">True if saving, false if loading.</param>
		void IPersistable.Serialize(bool saving, IPersistBase pers)
		{
            Serialize(saving, pers);
        }

        /// <summary>
        /// Load or save the properties of this object.
        /// </summary>
        /// <param name="saving">True if saving, false if loading.</param>
        protected virtual void Serialize(bool saving, IPersistBase pers)
        {
            GeometryUtil.SerializeBounds(saving, pers, string.Empty, ref ObjectRect);
            AttachState = (AttachMode)pers.Serialize("Attached", AttachState, AttachMode.None);
            if(AttachState == AttachMode.None) AttachValues = null; else
            {
                // On load an empty array is handed over as a typed template, and the stored values
                // replace it.
                if(!saving)
                    AttachValues = new double[0];
                AttachValues = (double[])pers.Serialize("LogicalPosition", AttachValues, null, ObjFlags.Fixed);
            }
            pers.Serialize("BackColor", ref FillColor);
            BorderLine = (Line)pers.Serialize("Border", BorderLine, null, ObjFlags.None);
            Permissions = (AnnotationPermissions)pers.Serialize("Enable", Permissions, AnnotationPermissions.d);
            LinkInfo = (Link)pers.Serialize("Link", LinkInfo, null, ObjFlags.None);
            pers.Serialize("Visible", ref IsVisible, true);
            pers.Serialize("PaintBefore", ref PaintBeforeFlag, false);
            pers.Serialize("PlotAreaOnly", ref PlotAreaOnlyFlag, false);
            AnchorValue = (AnchorStyles)pers.Serialize("Anchor", AnchorValue, AnchorStyles.Top | AnchorStyles.Left);
            HorizontalAlignment = (StringAlignment)pers.Serialize("AttachHorizontal", HorizontalAlignment, StringAlignment.Center);
            VerticalAlignment = (StringAlignment)pers.Serialize("AttachVertical", VerticalAlignment, StringAlignment.Center);
            // After loading, the bounds are rebuilt and the attachment is re-resolved against the
            // container.
            if(!saving) RefreshBounds();
        }
		#endregion

		#region IDisposable Members

		/// <summary>
		/// Dispose this object and all the resources it uses.
		/// </summary>
		public void Dispose()
		{
			Dispose(true);
		}

		/// <summary>
		/// Dispose this object and all the resources it uses. This is done using a
		/// protected virtual function allowing its descendants to clean up after
		/// removing event handlers.
		/// </summary>
		/// <param name="disposing">True if being called by user of this class,
		/// rather than from the finalizer.</param>
		protected virtual void Dispose(bool disposing)
		{
			if(OutlinePen != null) OutlinePen.Dispose(); 
			if(FillBrush != null) FillBrush.Dispose(); 
		}

		#endregion

		#region IHitTestElement Members

		HitType IHitTestElement.HitType
		{
			get	{return HitType.Annotation;}
		}

		object IHitTestElement.ContextData
		{
			get	{return null;}
		}

		#endregion

		#region IUIObject Members

		object IUIObject.GetValue(UIValue kind)
		{
			if(externalUIObject != null) return externalUIObject.GetValue(kind);
			switch(kind)
			{
				// When nothing is linked but the owner has click handlers, a temporary postback
				// link is built each time so the click still reaches the owner.
				case UIValue.AnnotationLink: if(LinkInfo == null && Owner.HasEvent) {Link link = new Link(); link.Init(this, Container as ILinkHost); link.PostBack = true; return link;}
                    else return LinkInfo;
				case UIValue.AnnotationTag: return Owner;
			}
			return null;
		}

		int IUIObject.GetCommandMenu()
		{
			return -1;
		}

		string IUIObject.GetString(UIString kind)
		{
			if(externalUIObject != null) return externalUIObject.GetString(kind);
			switch(kind)
			{
				case UIString.AnnotationName: return indexText;
			}
			return null;
		}

		bool IUIObject.MouseTrack(int x, int y)
		{
			return false;
		}

		void IUIObject.OnCommandEvent(object sender, CommandsEventArgs e, ref bool handled)
		{
			// Command ID -1 is a click on the annotation; it is forwarded to the owner and marked
			// handled.
			if(e.nID == -1)
			{
				Owner.OnClick(new AnnotationEventArgs(this));
				handled = true;
				return;
			}
		}
		#endregion
	}
}
