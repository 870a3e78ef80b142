using System;
using System.Drawing;
using System.Windows.Forms;
using DravoTec.WinForms.Internal;
using DravoTec.WinForms.Internal.Highlight;

namespace DravoTec.WinForms
{
	/// <summary>
	/// The child window of the chart that holds the plot: the frame places it in the space its
	/// bars leave (IFrameClient.LayoutClient), it paints the chart through
	/// IFrameClient.PaintClient, and it turns mouse input into hit-tested chart events, context
	/// menus, tooltips and interactive tracking of chart elements.
	/// </summary>
	internal sealed partial class ChartSurface : Control, IHitTest, IHighlightSource
	{
		private Chart chart;
		private IUIObject selectedObject;
		private IUIObjectTrack trackObject;
		private IHitTestElement downElement;
		private ToolTip toolTip;
		private string toolTipText;
		/// <summary>
		/// Where a zoom drag began (the chart in zoom mode, pressed off the axes); the box dragged
		/// from there is shown as a reversible frame and zoomed into on release.
		/// </summary>
		private Point zoomStart;
		private Rectangle zoomFrame;
		private bool zooming;

		internal ChartSurface(Chart chart)
		{
			this.chart = chart;
			SetStyle(ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint | ControlStyles.Opaque | ControlStyles.ResizeRedraw, true);
			SetStyle(ControlStyles.Selectable, false);
			TabStop = false;
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && toolTip != null)
			{
				toolTip.Dispose();
				toolTip = null;
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// The plot is a target of the chart's highlighting, as the legend and the data grid are:
		/// it paints again when an element is highlighted or the highlight ends.
		/// </summary>
		protected override void OnHandleCreated(EventArgs e)
		{
			base.OnHandleCreated(e);
			((IAmbient)chart).HighlightManager.Highlighted += delegate { Invalidate(); };
		}

		internal void SetControlStyle(ControlStyles style, bool value)
		{
			SetStyle(style, value);
		}

		/// <summary>
		/// Repaints the surface at once, after the frame gave it new bounds.
		/// </summary>
		internal void RefreshSurface()
		{
			Invalidate();
			Update();
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			Rectangle rect = ClientRectangle;
			// Not while a load holds the frame's layout (the chart is half loaded; Mono paints at
			// once when the load takes the windows out of a disabled chart); the load repaints.
			if (rect.Width <= 0 || rect.Height <= 0 || chart.Frame.IgnoreLayout > 0)
				return;
			IGraphicsEx gx = new GraphicsEx(e.Graphics);
			((IFrameClient)chart).PaintClient(PaintBar.Background | PaintBar.Area | PaintBar.HighQuality, gx, ref rect);
		}

		protected override void OnPaintBackground(PaintEventArgs e)
		{
		}

		#region Hit testing

		IHitTestElement IHitTest.HitTest(int x, int y)
		{
			return HitTest(x, y);
		}

		internal IHitTestElement HitTest(int x, int y)
		{
			IGraphicsEx gx = ChartUtils.CreateGraphics(this);
			try
			{
				SeriesPainter painter = new SeriesPainter(chart, true, false);
				painter.m_gx = gx;
				HitType hitType;
				return painter.HitTest(x, y, out hitType);
			}
			finally
			{
				gx.Dispose();
			}
		}

		private HitTestEventArgs CreateArgs(MouseEventArgs e, IHitTestElement element)
		{
			return new HitTestEventArgs(e, this, element);
		}

		/// <summary>
		/// The chart element the user last pressed the mouse on.
		/// </summary>
		internal IUIObject GetSelectedObject()
		{
			return selectedObject;
		}

		#endregion

		#region Mouse

		private bool ExtensionsHandle(MouseEventArgs e, int message)
		{
			return chart.ShouldSerializeExtensions() && chart.Extensions.CallMouse(e, message);
		}

		protected override void OnMouseDown(MouseEventArgs e)
		{
			base.OnMouseDown(e);
			if (ExtensionsHandle(e, 0))
				return;
			downElement = HitTest(e.X, e.Y);
			selectedObject = downElement as IUIObject;
			HitTestEventArgs args = CreateArgs(e, downElement);
			((IChartControl)chart).MouseDown(args);
			if (args.Handled)
				return;
			if (e.Button == MouseButtons.Left && chart.Zoom && !(downElement is Axis))
			{
				zooming = true;
				zoomStart = e.Location;
				zoomFrame = Rectangle.Empty;
				Capture = true;
			}
			else if (e.Button == MouseButtons.Left)
			{
				trackObject = downElement as IUIObjectTrack;
				// The element says whether the press is on its draggable part (an axis: its scroll bar).
				if (trackObject != null && !trackObject.MouseTrack(e.X, e.Y))
					trackObject = null;
				if (trackObject != null)
				{
					trackObject.BeginMouseTrack(e.X, e.Y);
					Capture = true;
				}
			}
		}

		protected override void OnMouseMove(MouseEventArgs e)
		{
			base.OnMouseMove(e);
			if (ExtensionsHandle(e, 1))
				return;
			if (trackObject != null)
			{
				trackObject.MouseTracking(e.X, e.Y);
				return;
			}
			if (zooming)
			{
				if (!zoomFrame.IsEmpty)
					ControlPaint.DrawReversibleFrame(zoomFrame, Color.Black, FrameStyle.Dashed);
				zoomFrame = RectangleToScreen(Rectangle.FromLTRB(Math.Min(zoomStart.X, e.X), Math.Min(zoomStart.Y, e.Y), Math.Max(zoomStart.X, e.X), Math.Max(zoomStart.Y, e.Y)));
				ControlPaint.DrawReversibleFrame(zoomFrame, Color.Black, FrameStyle.Dashed);
				return;
			}
			IHitTestElement element = HitTest(e.X, e.Y);
			HitTestEventArgs args = CreateArgs(e, element);
			((IChartControl)chart).MouseMove(args);
			if (!args.Handled && chart.HasChartStyle(ChartStyles.ToolTips))
			{
				IUIObject uiObject = element as IUIObject;
				string text = null;
				if (uiObject != null)
				{
					// A program's GetTip handler may change the text made for the element.
					GetTipEventArgs tip = new GetTipEventArgs(args.HitType, args.Series, args.Point, uiObject.GetString(UIString.ToolTipInfo));
					chart.OnGetTip(tip);
					text = tip.Text;
				}
				if (string.IsNullOrEmpty(text))
					HideToolTip();
				else
					ShowToolTip(text);
			}
		}

		protected override void OnMouseUp(MouseEventArgs e)
		{
			base.OnMouseUp(e);
			if (ExtensionsHandle(e, 2))
				return;
			if (trackObject != null)
			{
				trackObject.EndMouseTrack(e.X, e.Y);
				trackObject = null;
				Capture = false;
			}
			if (zooming)
			{
				zooming = false;
				Capture = false;
				if (!zoomFrame.IsEmpty)
					ControlPaint.DrawReversibleFrame(zoomFrame, Color.Black, FrameStyle.Dashed);
				// A box too small to mean a range (a plain click) zooms nothing.
				if (Math.Abs(e.X - zoomStart.X) > 3 && Math.Abs(e.Y - zoomStart.Y) > 3)
				{
					chart.ZoomRange(zoomStart.X, zoomStart.Y, e.X, e.Y);
					// Painted at once: the move that follows the release (ending the capture sends
					// one) comes before a queued paint and hit-tests the scales the paint lays out.
					Update();
				}
			}
			HitTestEventArgs args = CreateArgs(e, downElement);
			((IChartControl)chart).MouseUp(args);
			if (!args.Handled && e.Button == MouseButtons.Right)
				ShowContextMenu(PointToScreen(new Point(e.X, e.Y)), downElement as IUIObject, true);
			downElement = null;
		}

		protected override void OnMouseClick(MouseEventArgs e)
		{
			base.OnMouseClick(e);
			IHitTestElement element = HitTest(e.X, e.Y);
			HitTestEventArgs args = CreateArgs(e, element);
			((IChartControl)chart).MouseClick(args);
			// An unhandled left click reaches the element under the mouse as the click command.
			IUIObject uiObject = element as IUIObject;
			if (!args.Handled && e.Button == MouseButtons.Left && uiObject != null)
			{
				bool changed = false;
				CommandsEventArgs click = new CommandsEventArgs(CommandsEventArgs.ClickCommandId, 0);
				click.uiObject = uiObject;
				uiObject.OnCommandEvent(this, click, ref changed);
			}
		}

		protected override void OnMouseDoubleClick(MouseEventArgs e)
		{
			base.OnMouseDoubleClick(e);
			((IChartControl)chart).MouseDoubleClick(CreateArgs(e, HitTest(e.X, e.Y)));
		}

		protected override void OnMouseLeave(EventArgs e)
		{
			base.OnMouseLeave(e);
			HideToolTip();
		}

		/// <summary>
		/// Shows the command menu of a chart element (or of the chart background when the element
		/// has none). location is in screen coordinates when screenCoordinates is set.
		/// </summary>
		internal void ShowContextMenu(Point location, IUIObject uiObject, bool screenCoordinates)
		{
			if (!chart.HasChartStyle(ChartStyles.ContextMenus))
				return;
			int menu = uiObject != null ? uiObject.GetCommandMenu() : (int)GraphObjMenus.ChartBackground;
			if (menu < 0)
				return;
			chart.UpdateCommands(false, false, false);
			ICommandCollection commands = chart.Commands;
			if (commands == null)
				return;
			Point point = screenCoordinates ? PointToClient(location) : location;
			// The chart's handler takes command ids: with ExternalHandler the menu pushes the command
			// (toggles, radio groups) and reports its id and value.
			commands.ShowCommandMenu(null, menu, this, point, new CommandEventHandler(chart.OnCommand), CommandMenuFlags.ExternalHandler, uiObject);
		}

		#endregion

		#region Tooltips

		/// <summary>
		/// Shows text as the tooltip of the surface.
		/// </summary>
		internal void ShowToolTip(string text)
		{
			if (toolTip == null)
			{
				toolTip = new ToolTip();
				// As the bars' tips (BarToolTipController): Mono shows a tip only in the active form otherwise.
				toolTip.ShowAlways = true;
			}
			if (text == toolTipText)
				return;
			toolTipText = text;
			toolTip.SetToolTip(this, text);
			toolTip.Active = true;
		}

		/// <summary>
		/// Hides the tooltip.
		/// </summary>
		internal void HideToolTip()
		{
			if (toolTip == null || toolTipText == null)
				return;
			toolTipText = null;
			toolTip.SetToolTip(this, null);
		}

		#endregion

		#region Invalidation

		/// <summary>
		/// Repaints the area of a changed point; the whole plot is repainted, since a point's
		/// change can move its line and labels.
		/// </summary>
		internal void InvalidatePoint(int point, GalleryProp galleryProp, bool connected, bool erase, int markerSize)
		{
			Invalidate();
		}

		/// <summary>
		/// Brings the plot up to date after real-time data scrolled it.
		/// </summary>
		internal void ScrollPlotArea(int position, bool horizontal, bool repaint)
		{
			Invalidate();
			if (repaint)
				Update();
		}

		#endregion

		#region IHighlightSource

		bool IHighlightSource.IsHighlight(Chart chart, Point cursor, HighlightEventArgs e)
		{
			return HitTest(cursor.X, cursor.Y) != null;
		}

		void IHighlightSource.ResetMouse()
		{
			downElement = null;
		}

		#endregion
	}
}
