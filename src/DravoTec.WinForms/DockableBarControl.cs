/*
 * Hosts a dockable bar as a Windows Forms control: it paints the bar's content and sends each
 * mouse event first to the chart adapter as a hit-test event, then to the current mouse handler,
 * and only then falls back to resize tracking or a context menu. While a resize drag is under way,
 * the mouse field holds a BarResizeTracker and the bar's Hotrack flag is set. UpdateMouseHandler
 * puts the bar back as handler and clears the flag after mouse up or Escape. BarResizeTracker
 * draws a 4-pixel reversible gray line on screen, moves it with the mouse, and on release applies
 * the dragged distance to the bar's size. BarToolTipController polls the bar for tooltip text on a
 * one-shot timer that mouse moves restart.
 */
using System;
using System.Drawing;
using System.Drawing.Design;
using System.Windows.Forms;
using System.Security.Permissions;

using DravoTec.WinForms.Adornments;

namespace DravoTec.WinForms
{
	using Internal;

	/// <summary>
	/// Implements the control for the docking windows.
	/// </summary>
	internal sealed class HitTestItem: Control
	{
		DockableBar bar;
		/// <summary>
		/// Current receiver of mouse input: the bar itself, or a BarResizeTracker while Hotrack is
		/// set; it is null if the bar does not implement IDockableBarMouse.
		/// </summary>
		DravoTec.WinForms.Internal.IDockableBarMouse mouse;
		IChartControl adapter;
		/// <summary>
		/// Element found at mouse down; the up, click and double-click events reuse it, and
		/// OnMouseUp clears it at the end.
		/// </summary>
		DravoTec.WinForms.Internal.IHitTestElement hitElement;
		BarToolTipController tooltipSupport;

		#region init

		public HitTestItem(DockableBar bar)
		{
			// -1 for both delays keeps the ToolTip's default initial delay and auto-pop delay.
			tooltipSupport = new BarToolTipController(this, bar, -1, -1);
			this.SetStyle(ControlStyles.UserPaint | ControlStyles.ResizeRedraw | ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer, true);
			this.SetStyle(ControlStyles.Selectable, false);
			this.Visible = false;
			this.bar = bar;
			this.mouse = bar as DravoTec.WinForms.Internal.IDockableBarMouse;
			// Null when Ambient is not an IChartControl, in which case no chart mouse events are
			// raised.
			this.SetBarInteraction(bar.Ambient as IChartControl);
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing == true) {
				tooltipSupport.Dispose();
			}
			base.Dispose(disposing);
		}
		#endregion
		#region other methods

		internal DockableBar GetBar()
		{
			return bar;
		}

		internal void ResetMouse()
		{
			ResetMouseEventArgs();
		}

		internal void SetDoubleBuffered(bool setting)
		{
			this.SetStyle(ControlStyles.OptimizedDoubleBuffer, setting);
		}

		internal void SetBarInteraction(IChartControl adapter)
		{
			this.adapter = adapter;
		}
	
		#endregion
		#region Object members

		protected override void OnKeyDown(KeyEventArgs e)
		{
			base.OnKeyDown (e);
			// Escape acts only during a resize drag: OnCancel erases the tracking line, and
			// UpdateMouseHandler restores the bar as handler without resizing.
			if ((bar.State & DravoTec.WinForms.Internal.BarState.Hotrack) != 0) {
				if (e.KeyCode == Keys.Escape) {
					mouse.OnCancel();
					UpdateMouseHandler ();
				}
			}
		}
		
		protected override void OnMouseDown(MouseEventArgs e)
		{
			base.OnMouseDown(e);

			HitTestEventArgs he = this.HitTestEventArgs (e);
			this.hitElement = he.Object as DravoTec.WinForms.Internal.IHitTestElement;
			// Chart listeners get the first chance; if they set Handled, neither the bar nor
			// resize tracking sees the press.
			if (adapter != null) {
				adapter.MouseDown(he);
				if (he.Handled == true) {
					return;
				}
			}
			if (mouse != null && mouse.OnMouseDown (e)) {
				return;
			}
			// A resize starts only when nothing above consumed the press, and only inside the
			// 4-pixel edge band checked by HitTestResizeArea.
			if ((bar.Flags & BarFlags.Resizeable) != 0) {
				BeginSizeTracking (e);
			}
		}
		protected override void OnMouseMove(MouseEventArgs e)
		{
			base.OnMouseMove(e);
			// Move events carry no hit element, so no hit test is run on moves.
			HitTestEventArgs he = this.CreateHitTestEventArgs(e, null);
			if (adapter != null) {
				adapter.MouseMove(he);
				if (he.Handled == true)
					return;
			}

			// Restarts the tooltip timer, unless a tooltip was just shown, in which case it only
			// clears that flag.
			tooltipSupport.ConsumePendingShow();

			// Outside a drag, the edge band shows a split cursor and the move is kept from the
			// bar.
			if ((bar.Flags & BarFlags.Resizeable) != 0 && (bar.State & DravoTec.WinForms.Internal.BarState.Hotrack) == 0 && SetSizeCursor(e.X, e.Y))
				return;

			if (mouse != null)
				mouse.OnMouseMove(e);
		}
		protected override void OnMouseUp(MouseEventArgs e)
		{
			base.OnMouseUp(e);

			// Reports the element hit at mouse down, not the one under the pointer now.
			HitTestEventArgs he = this.CreateHitTestEventArgs (e, hitElement);
			if (adapter != null) {
				adapter.MouseUp(he);
				if (he.Handled == true) {
					return;
				}
			}
			bool handled = false;
			if (mouse != null) {
				handled = mouse.OnMouseUp(e);
				// For a BarResizeTracker this ends the drag, because Hotrack is still set and the
				// bar becomes the handler again.
				UpdateMouseHandler ();
			}
			if (!handled && e.Button == MouseButtons.Right) {
				Point point = new Point(e.X, e.Y);
				// ShowContextMenu takes screen coordinates.
				point = PointToScreen(point);
				bar.Ambient.ShowContextMenu(point, he.Object as IUIObject, true);
			}
			hitElement = null;
		}
		protected override void OnMouseClick(MouseEventArgs e)
		{
			base.OnMouseClick(e);
			if (adapter != null)
				adapter.MouseClick(this.CreateHitTestEventArgs(e, hitElement));
		}

		protected override void OnMouseDoubleClick(MouseEventArgs e)
		{
			base.OnMouseDoubleClick(e);
			if (adapter != null)
				adapter.MouseDoubleClick(this.CreateHitTestEventArgs(e, hitElement));
		}

		protected override void OnMouseEnter (EventArgs e)
		{
			if (mouse != null)
				mouse.OnMouseEnter ();
		}
		protected override void OnMouseLeave (EventArgs e)
		{
			base.OnMouseLeave(e);
			// Leaving resets the timer to the initial delay and hides any tooltip, so the next
			// hover waits the full delay again.
			tooltipSupport.Restart();
			if (mouse != null)
				mouse.OnMouseLeave ();
		}

		protected override void OnMouseHover (EventArgs e)
		{
			base.OnMouseHover(e);
			if (mouse != null)
				mouse.OnMouseHover ();
		}
	
		protected override void OnParentChanged(EventArgs e)
		{
			base.OnParentChanged(e);
			bar.RecalcFrameLayout(true);
		}

		/// <summary>
		/// Tells the bar its client area changed; the flag sent is false while bar.IgnoreResize is
		/// set.
		/// </summary>
		protected override void OnResize(EventArgs e)
		{
			base.OnResize(e);
			((DravoTec.WinForms.Internal.IDockableBar)bar).BarEvent(DravoTec.WinForms.Internal.BarEvent.ChangeClient, !bar.IgnoreResize);
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			// Wraps the Graphics and paints only the PaintBar.Region part of the bar.
			DravoTec.WinForms.Internal.IGraphicsEx graphicsEx = new DravoTec.WinForms.Internal.GraphicsEx (e.Graphics);
			bar.PaintBarContent(graphicsEx, Internal.PaintBar.Region);
		}

		/// <summary>
		/// Empty, so the default background erase is skipped and only PaintBarContent draws the
		/// control.
		/// </summary>
		protected override void OnPaintBackground (PaintEventArgs pe)
		{
			// nothing
		}

		void UpdateMouseHandler ()
		{
			// Acts only while a drag is in progress, so calling it after an ordinary mouse up
			// changes nothing.
			if ((this.bar.State & DravoTec.WinForms.Internal.BarState.Hotrack) != 0) {
				this.mouse = this.bar as DravoTec.WinForms.Internal.IDockableBarMouse;
				this.bar.State &= ~DravoTec.WinForms.Internal.BarState.Hotrack;
			}
		}
		Rectangle GetDisplayRectangle()
		{
			Rectangle rect = this.ClientRectangle;
			// An empty client area is returned without deflating, so DeflateBounds never sees a
			// zero-size rectangle.
			if (rect.Width == 0 || rect.Height == 0)
				return rect;

			bar.DeflateBounds(ref rect, false);
			return rect;
		}

		/// <summary>
		/// The edge lies at the client width for a Left dock, at the client height for a Top dock,
		/// and at 0 for other docks. A hit needs a distance under 4: a Left-docked bar 120 wide
		/// matches x from 117 to 123.
		/// </summary>
		bool HitTestResizeArea(int x, int y)
		{
			int size = 0;
			int coord;
			bool vert = bar.IsVertical;
			if (vert) {
				if (bar.Dock == DockArea.Left)
					size = bar.ClientRectangle.Width;
				coord = x;
			} else {
				if (bar.Dock == DockArea.Top)
					size = bar.ClientRectangle.Height;
				coord = y;
			}
			return Math.Abs(coord - size) < 4;
		}
		protected override void OnVisibleChanged (EventArgs e)
		{
			base.OnVisibleChanged (e);
			if (bar != null)
				bar.RecalcFrameLayout(true);
		}

		protected override void SetVisibleCore(bool value)
		{
			// The bar is told about the new visibility before the base class applies it.
			if (bar != null)
				((DravoTec.WinForms.Internal.IDockableBar)bar).BarEvent(DravoTec.WinForms.Internal.BarEvent.VisibleChanged, value);
			base.SetVisibleCore (value);
		}

		protected override void OnHandleDestroyed (EventArgs e)
		{
			// Stops the timer with the initial delay loaded and hides the tooltip; the next mouse
			// move starts the timer again.
			tooltipSupport.Restart();
			base.OnHandleDestroyed (e);
		}
		#endregion
		#region properties

		/// <summary>
		/// Client area minus the bar's borders, as computed by DeflateBounds.
		/// </summary>
		public override Rectangle DisplayRectangle
		{
			get
			{
				return this.GetDisplayRectangle ();
			}
		}
		#endregion
		#region private methods mouse handling

		private void BeginSizeTracking(MouseEventArgs e)
		{
			if (this.HitTestResizeArea(e.X, e.Y)) {
				// Until mouse up or Escape, later moves go to the tracker instead of the bar.
				this.mouse = new BarResizeTracker(this.bar, e.X, e.Y);
				this.bar.State |= DravoTec.WinForms.Internal.BarState.Hotrack;
			}
		}
		private bool SetSizeCursor(int x, int y)
		{
			if (this.HitTestResizeArea(x, y)) {
				this.Cursor = this.bar.IsVertical ? Cursors.VSplit: Cursors.HSplit;
				return true;
			}
			this.Cursor = Cursors.Arrow;
			return false;
		}
		private HitTestEventArgs HitTestEventArgs(MouseEventArgs e)
		{
			IHitTestElement element = null;
			if (this.bar.ContainsPoint (e.X, e.Y) == true) {
				element = ((DravoTec.WinForms.Internal.IHitTest)this.bar).HitTest(e.X, e.Y);
			}
			return CreateHitTestEventArgs (e, element);
		}

		private HitTestEventArgs CreateHitTestEventArgs(MouseEventArgs e, IHitTestElement element)
		{
			return new HitTestEventArgs (e, this, element);
		}
		#endregion
	}

	/// <summary>
	/// A Windows Forms Timer exposed through ITimer.
	/// </summary>
	internal sealed class RestartableTimer : Timer, ITimer
	{
		public RestartableTimer (EventHandler handler, int interval)
		{
			Interval = interval;
			this.Tick += handler;
		}
		
		void ITimer.Set (int newInterval, bool disposing)
		{
			// Set always stops the timer, so every tick is one-shot until Start is called again;
			// -1 keeps the current interval.
			this.Stop ();
			if (newInterval != -1) {
				Interval = newInterval;
			}
			if (disposing) {
				base.Dispose ();
			}
		}

		void ITimer.Start ()
		{
			this.Start ();
		}

		int ITimer.Interval
		{
			get
			{
				return this.Interval;
			}
			set
			{
				this.Interval = value;
			}
		}
	}

	internal sealed class BarToolTipController: System.IDisposable
	{
		private ToolTip toolTip;
		private ITimer toolTipTimer;
		string text;
		/// <summary>
		/// Set when text is shown; the next ConsumePendingShow clears it instead of restarting the
		/// timer.
		/// </summary>
		bool pendingActivation;
		Control mouseControl;
		IToolTipProvider processor;

		#region init
		public BarToolTipController(Control mouseControl, IToolTipProvider processor, int initialDelay, int autoPopDelay)
		{
			this.mouseControl = mouseControl;
			this.processor = processor;
			this.toolTip = new ToolTip();
			this.toolTip.Active = true;
			this.toolTip.ShowAlways = true;
			// A non-positive autoPopDelay keeps the ToolTip default, and a negative initialDelay
			// takes the ToolTip's InitialDelay.
			if (autoPopDelay > 0) {
				this.toolTip.AutoPopDelay = autoPopDelay;
			}
			if (initialDelay < 0) {
				initialDelay = this.toolTip.InitialDelay;
			}
			this.toolTipTimer = new RestartableTimer(new EventHandler(this.OnTimer), initialDelay);
		}

		public void Dispose ()
		{
			this.toolTip.Dispose ();
			if (this.toolTipTimer != null) {
				this.toolTipTimer.Dispose ();
				this.toolTipTimer = null;
			}
		}
		#endregion
		#region public methods

		public void SetText (string text)
		{
			this.pendingActivation = true;
			this.text = text;
			this.toolTip.SetToolTip (this.mouseControl, text);
		}

		public void ShowPopup (string text)
		{
			this.pendingActivation = true;
			this.text = text;
			Point position = this.mouseControl.PointToClient (Control.MousePosition);
			// Places the popup 1 pixel right of and 21 pixels below the cursor, in client
			// coordinates.
			position.Offset (1, 21);
			this.toolTip.Show (text, this.mouseControl, position);
		}

		public void HideTooltip ()
		{
			this.text = null;
			// Exceptions from Hide are swallowed, so hiding never fails.
			try {
				this.toolTip.Hide (this.mouseControl);
			} catch {
			}
		}

		private void OnTimer (object sender, EventArgs e)
		{
			// Asks the provider for text at the current mouse position in client coordinates.
			string text = this.processor.QueryText (this.mouseControl.PointToClient (Control.MousePosition));
			int timerInterval;
			// With no text the tooltip hides and the next wait is InitialDelay; otherwise the text
			// is updated only if it changed, and the wait is ReshowDelay.
			if (String.IsNullOrEmpty (text)) {
				this.HideTooltip ();
				timerInterval = this.toolTip.InitialDelay;
			} else {
				if (this.text != text) {
					this.SetText (text);
				}
				timerInterval = this.toolTip.ReshowDelay;
			}
			if (this.toolTipTimer != null) {
				// Sets the next interval but leaves the timer stopped; the next mouse move starts
				// it again.
				this.toolTipTimer.Set (timerInterval, false);
			}
		}

		public void StopTimer ()
		{
			if (this.toolTipTimer != null) {
				this.toolTipTimer.Set (-1, true);
				this.toolTipTimer = null;
			}
		}

		public bool ConsumePendingShow ()
		{
			if (this.pendingActivation) {
				this.pendingActivation = false;
				return true;
			}
			if (this.processor.IsToolTipEnabled ()) {
				if (this.toolTipTimer != null) {
					this.toolTipTimer.Set (-1, false);
					this.toolTipTimer.Start ();
				}
				return false;
			}
			// When tooltips are disabled, every registered tooltip is removed and the timer stays
			// stopped.
			this.toolTip.RemoveAll ();
			return false;
		}

		public void Restart ()
		{
			if (this.toolTipTimer != null) {
				// Stops the timer with the initial delay loaded but does not start it.
				this.toolTipTimer.Set (this.toolTip.InitialDelay, false);
			}
			this.HideTooltip ();
		}
		#endregion
		#region properties

		public void Bind (Control control, object mouse)
		{
			this.mouseControl = control;
			// processor becomes null when mouse is not an IToolTipProvider.
			this.processor = mouse as IToolTipProvider;
		}
		#endregion
	}

	internal sealed class BarResizeTracker : DravoTec.WinForms.Internal.IDockableBarMouse
	{
		/// <summary>
		/// Smallest width or height a resize can leave.
		/// </summary>
		private const int MinBarSize = 10;
		private DockableBar bar;
		private Rectangle trackRect;
		private int lastCoord;
		private int origCoord;

		public BarResizeTracker(DockableBar bar, int x, int y)
		{
			this.bar = bar;
			// Screen rectangle of the bar's client area, cut to a 4-pixel strip on its right edge
			// for a Left dock, its bottom for a Top dock, or its left or top edge otherwise.
			this.trackRect = bar.Control.RectangleToScreen(bar.Control.ClientRectangle);
			if (bar.IsVertical) {
				if (bar.Dock == DockArea.Left) {
					trackRect.X = trackRect.Right - 4;
				}
				trackRect.Width = 4;
				// lastCoord tracks the mouse along the resize axis; origCoord keeps the press
				// position for the final size change.
				lastCoord = x;
			}
			else {
				if (bar.Dock == DockArea.Top) {
					trackRect.Y = trackRect.Bottom - 4;
				}
				trackRect.Height = 4;
				lastCoord = y;
			}
			origCoord = lastCoord;
			// Reversible fills XOR the screen, so drawing the same rectangle again erases it;
			// every draw below is paired this way.
			ControlPaint.FillReversibleRectangle(trackRect, Color.Gray);
			try {
				bar.Control.Focus ();
			} catch (System.Security.SecurityException) {
			}
		}

		#region IDockableBarMouse Members

		bool DravoTec.WinForms.Internal.IDockableBarMouse.OnMouseDown (MouseEventArgs e)
		{
			return false;
		}
	
		bool DravoTec.WinForms.Internal.IDockableBarMouse.OnMouseMove (MouseEventArgs e)
		{
			// Only the axis being resized moves: with lastCoord 50 and x 53 on a vertical bar,
			// offset is (3, 0).
			Point offset = new Point (0, 0);
			int x = e.X;
			int y = e.Y;
			if (bar.IsVertical == true) {
				offset.X = x - lastCoord;
				lastCoord = x;
				bar.Control.Cursor = Cursors.VSplit;
			} else {
				offset.Y = y - lastCoord;
				lastCoord = y;
				bar.Control.Cursor = Cursors.HSplit;
			}
			// With no movement the line stays drawn and nothing is redrawn.
			if (offset.IsEmpty == true) {
				return false;
			}
			// Erases the line at its old place, moves it, and draws it at the new place.
			ControlPaint.FillReversibleRectangle(trackRect, Color.Gray);
			trackRect.Offset (offset);
			ControlPaint.FillReversibleRectangle (trackRect, Color.Gray);
			return false;
		}

		bool DravoTec.WinForms.Internal.IDockableBarMouse.OnMouseUp (MouseEventArgs e)
		{
			// Erases the line first, so it is gone even when the size is left unchanged.
			ControlPaint.FillReversibleRectangle(trackRect, Color.Gray);
			int x = e.X;
			int y = e.Y;
			Rectangle rect = bar.DisplayRectangleWithBorders;
			int deltaX, deltaY;

			// calculate new dockbar rect
			if (bar.IsVertical == true) {
				if (x == origCoord)
					return false;
				deltaX = x - origCoord;
				// Right and Bottom docks grow when the edge moves the other way. A Left-docked bar
				// 120 wide pressed at 100 and released at 130 becomes 150; a Right-docked one
				// becomes 90. Neither can drop below 10.
				if (bar.Dock == DockArea.Right)
					deltaX = -deltaX;
				rect.Width = Math.Max (rect.Width + deltaX, MinBarSize);
			} else {
				if (y == origCoord)
					return false;
				deltaY = y - origCoord;
				if (bar.Dock == DockArea.Bottom)
					deltaY = -deltaY;
				rect.Height = Math.Max (rect.Height + deltaY, MinBarSize);
			}
			bar.DisplayRectangleWithBorders = rect;
			bar.AutoSize = false;
			bar.RecalcFrameLayout(false);
			// Always false, so a right-button release after a drag still opens the context menu.
			return false;
		}

		void DravoTec.WinForms.Internal.IDockableBarMouse.OnMouseLeave ()
		{
			// nothing
		}

		void DravoTec.WinForms.Internal.IDockableBarMouse.OnMouseHover ()
		{
			// nothing
		}

		void DravoTec.WinForms.Internal.IDockableBarMouse.OnMouseEnter ()
		{
			// nothing
		}

		void DravoTec.WinForms.Internal.IDockableBarMouse.OnCancel ()
		{
			// The second XOR draw erases the tracking line; the bar's size is not changed.
			ControlPaint.FillReversibleRectangle(trackRect, Color.Gray);
		}

		#endregion
	}
}
