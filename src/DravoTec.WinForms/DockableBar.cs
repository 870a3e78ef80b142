/*
 * The base of every bar docked in the chart's frame (legend box, data grid, toolbar). The frame
 * keeps the bars in ZOrder order and, on each layout pass, hands every visible bar the area that is
 * still free: RecalcLayout takes the bar's share of it on the side named by Dock and moves the
 * bar's window (a HitTestItem) there. Bars that are not adornment grabbers sit inside the chart's
 * border, so the first of them freezes the border's draw rectangle before taking its share. The
 * size comes from the bar itself: a compact bar measures its content through
 * GetCompactDisplaySizeAndLayout, any other auto-sized bar answers BarEvent.BestSize, and a bar
 * that is not auto-sized keeps the size it was given (for example by dragging its edge). On screen
 * the window paints the bar through PaintBarContent in its own coordinates; for printing and
 * export the frame calls Paint, which draws the bar at the place the output layout gave it.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

using DravoTec.WinForms.Internal;

namespace DravoTec.WinForms
{
	/// <summary>
	/// Base class of the bars that dock in the chart's frame.
	/// </summary>
	public abstract class DockableBar : IDockableBar, IRequiresFrameAmbient, IToolTipProvider, IDisposable
	{
		/// <summary>
		/// Paint flags that mean the bar is drawn on an output surface (bitmap, metafile, printer)
		/// instead of by its own window.
		/// </summary>
		private const PaintBar OutputPaint = PaintBar.Draw | PaintBar.Print | PaintBar.Export | PaintBar.PaintImage | PaintBar.CliqMetafile;

		private IFrameAmbient ambient;
		private DockableFrameCore frame;
		private HitTestItem control;
		private AmbientColor backColor;
		private DockArea dock;
		private DockBorder border;
		private BarFlags flags;
		private BarState state;
		private bool autoSize;
		private bool compact;
		private bool plotAreaOnly;
		private bool visible;
		private bool ignoreResize;
		private int externalGap;
		private int zOrder;
		/// <summary>
		/// Place of the bar in the frame, borders included, as the last layout pass left it.
		/// </summary>
		private Rectangle bounds;
		/// <summary>
		/// Size used when AutoSize is off, and the starting size of a BestSize request.
		/// </summary>
		private Size size;
		private TitleCollection titles;

		protected DockableBar(ElementColor backElement)
		{
			backColor = new AmbientColor(backElement);
			dock = DefaultDock;
			border = DefaultDockBorder;
			visible = DefaultVisible;
			flags = BarFlags.Resizeable;
			control = new HitTestItem(this);
		}

		#region Overridables

		/// <summary>
		/// Receives the bar events; the value returned is handed back to whoever sent the event.
		/// </summary>
		protected virtual int OnBarEvent(BarEvent barEvent, object param)
		{
			return 0;
		}

		/// <summary>
		/// Paints the content of the bar into paintInfo.rClient.
		/// </summary>
		protected virtual bool PaintClient(PaintBar paint, ref PaintInfo paintInfo)
		{
			return false;
		}

		/// <summary>
		/// Size of the content of a compact bar laid out in r, and how it spreads along the docked
		/// side.
		/// </summary>
		protected virtual Size GetCompactDisplaySizeAndLayout(IGraphicsEx gx, Rectangle r, out ContentLayout layout)
		{
			layout = ContentLayout.Spread;
			return size;
		}

		protected virtual DockArea DefaultDock
		{
			get { return DockArea.Top; }
		}

		protected virtual DockBorder DefaultDockBorder
		{
			get { return DockBorder.None; }
		}

		protected virtual bool DefaultVisible
		{
			get { return false; }
		}

		protected virtual void Dispose(bool disposing)
		{
			if (disposing)
			{
				ignoreResize = true;
				if (control != null)
				{
					control.Dispose();
				}
				IDisposable disposable = titles ;
				if (disposable != null)
					disposable.Dispose();
				titles = null;
			}
		}

		#endregion

		#region IDisposable

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		#endregion

		#region IRequiresFrameAmbient

		void IRequiresFrameAmbient.SetAmbient(IFrameAmbient ambient)
		{
			this.ambient = ambient;
			control.SetBarInteraction(ambient as IChartControl);
			// Bars that need the chart's full ambient get it from the same object.
			if (this is IRequiresAmbient)
				AmbientUtils.SetAmbient(this, ambient as IAmbient);
		}

		#endregion

		#region IDockableBar

		Control IDockableBar.Control
		{
			get { return control; }
		}

		DockableFrameCore IDockableBar.Frame
		{
			get { return frame; }
		}

		DockArea IDockableBar.Dock
		{
			get { return dock; }
		}

		int IDockableBar.ExternalGap
		{
			get { return externalGap; }
		}

		bool IDockableBar.Visible
		{
			get { return Visible; }
			set { Visible = value; }
		}

		int IDockableBar.ZOrder
		{
			get { return zOrder; }
		}

		/// <summary>
		/// Attaches the bar to a frame: the window takes the bar's visibility, and the bar is told
		/// about its dock so it can set its orientation and default thickness.
		/// </summary>
		void IDockableBar.AddToFrame(DockableFrameCore frame)
		{
			this.frame = frame;
			OnBarEvent(BarEvent.Init, null);
			ApplyDock();
			control.Visible = visible;
		}

		int IDockableBar.BarEvent(BarEvent barEvent, object param)
		{
			switch (barEvent)
			{
			case BarEvent.SetDoubleBuffer:
				control.SetDoubleBuffered((bool)param);
				break;
			case BarEvent.ParentVisible:
				// A window hidden while its parent was hidden shows again with the parent.
				if ((bool)param && visible && frame != null && !control.Visible)
					control.Visible = true;
				break;
			case BarEvent.ChangeColors:
			case BarEvent.Repaint:
				Repaint();
				break;
			}
			return OnBarEvent(barEvent, param);
		}

		/// <summary>
		/// Interactive-only bars (the toolbar) take part only in interactive layouts.
		/// </summary>
		bool IDockableBar.PaintTest(LayoutFlag layoutFlags)
		{
			if ((flags & BarFlags.InteractiveOnly) == 0)
				return true;
			return (layoutFlags & (LayoutFlag.NoVisible | LayoutFlag.Print | LayoutFlag.PrintLike)) == 0;
		}

		bool IDockableBar.PaintTest(PaintBar paint)
		{
			if ((flags & BarFlags.InteractiveOnly) == 0)
				return true;
			return (paint & OutputPaint) == 0;
		}

		/// <summary>
		/// Takes the bar's share of the free area in args and, on screen, moves the window there.
		/// Bars that are not adornment grabbers sit inside the border, so the border's draw
		/// rectangle is fixed before the first of them takes space. A compact bar whose content is
		/// centered takes only the length of its content along the side, centered on it.
		/// </summary>
		void IDockableBar.RecalcLayout(BarLayoutEventArgs args)
		{
			if ((flags & BarFlags.AdornmentGrabber) == 0 && args.m_bCalcDraw)
				args.UpdateLayout();

			Rectangle free = args.m_rect;
			free.Width = Math.Max(free.Width, 0);
			free.Height = Math.Max(free.Height, 0);
			bool printing = (args.m_flags & LayoutFlag.Print) != 0;
			ContentLayout layout;
			Size barSize = GetBarSize(args.m_gx, free, args.m_rectFull, printing, out layout);
			barSize = new Size(Math.Max(barSize.Width, 0), Math.Max(barSize.Height, 0));

			Rectangle r;
			switch (dock)
			{
			case DockArea.Left:
				r = new Rectangle(free.X, free.Y, Math.Min(barSize.Width, free.Width), free.Height);
				free.X += r.Width;
				free.Width -= r.Width;
				break;
			case DockArea.Right:
				r = new Rectangle(free.Right, free.Y, Math.Min(barSize.Width, free.Width), free.Height);
				r.X -= r.Width;
				free.Width -= r.Width;
				break;
			case DockArea.Bottom:
				r = new Rectangle(free.X, free.Bottom, free.Width, Math.Min(barSize.Height, free.Height));
				r.Y -= r.Height;
				free.Height -= r.Height;
				break;
			default:
				r = new Rectangle(free.X, free.Y, free.Width, Math.Min(barSize.Height, free.Height));
				free.Y += r.Height;
				free.Height -= r.Height;
				break;
			}

			if (autoSize && compact && layout != ContentLayout.Spread)
			{
				// Center places the content in the middle of the side, Near at its start and Far
				// at its end.
				if (IsVertical)
				{
					int length = Math.Min(barSize.Height, r.Height);
					r.Y += (layout == ContentLayout.Near) ? 0 : (layout == ContentLayout.Far) ? r.Height - length : (r.Height - length) / 2;
					r.Height = length;
				}
				else
				{
					int length = Math.Min(barSize.Width, r.Width);
					r.X += (layout == ContentLayout.Near) ? 0 : (layout == ContentLayout.Far) ? r.Width - length : (r.Width - length) / 2;
					r.Width = length;
				}
			}

			args.m_rect = free;
			args.m_rectLastBar = r;
			Rectangle client = r;
			DeflateBounds(ref client, printing);
			args.m_rectLastBarClient = client;

			bounds = r;
			if (!autoSize && (args.m_flags & LayoutFlag.NoVisible) == 0)
				size = r.Size;

			// Output layouts (NoVisible) only record where Paint will draw; the window stays.
			if ((args.m_flags & LayoutFlag.NoVisible) == 0 && control.Bounds != r)
				control.Bounds = r;
		}

		/// <summary>
		/// Draws the bar on an output surface at the place the output layout gave it. On screen the
		/// bar's own window paints it, so nothing is drawn here.
		/// </summary>
		void IDockableBar.Paint(PaintBar paint, ref PaintInfo paintInfo)
		{
			if (!visible || (paint & OutputPaint) == 0 || bounds.Width <= 0 || bounds.Height <= 0)
				return;

			IGraphicsEx gx = paintInfo.gx;
			PaintInfo pi = paintInfo;
			pi.paintBar = paint;
			if (frame != null)
				pi.rMain = frame.InsideRectangle;

			Graphics g = gx.Graphics;
			GraphicsState saved = g != null ? g.Save() : null;
			if (g != null)
				g.SetClip(bounds, CombineMode.Intersect);

			OnBarEvent(BarEvent.PrepareGraphics, gx);
			bool printing = (paint & (PaintBar.Print | PaintBar.Export)) != 0;
			PaintFrame(ref pi, bounds);
			Rectangle client = bounds;
			DeflateBounds(ref client, printing);
			pi.rClient = client;
			pi.r = client;
			PaintClient(paint | PaintBar.Calc, ref pi);

			if (g != null)
				g.Restore(saved);
		}

		#endregion

		#region IToolTipProvider

		/// <summary>
		/// Bars that describe their content (IBarInfo) give the tooltip text; the others show none.
		/// </summary>
		bool IToolTipProvider.IsToolTipEnabled()
		{
			IBarInfo info = this as IBarInfo;
			return info != null && info.DoTooltip();
		}

		string IToolTipProvider.QueryText(Point point)
		{
			IBarInfo info = this as IBarInfo;
			if (info == null)
				return null;
			return info.GetTooltip(point);
		}

		#endregion

		#region Layout helpers

		/// <summary>
		/// Size the bar wants in the free area r, borders and titles included.
		/// </summary>
		private Size GetBarSize(IGraphicsEx gx, Rectangle r, Rectangle total, bool printing, out ContentLayout layout)
		{
			layout = ContentLayout.Spread;
			if (!autoSize)
				return size;

			Rectangle inner = r;
			DeflateBounds(ref inner, printing);
			Size extra = new Size(r.Width - inner.Width, r.Height - inner.Height);

			Size content;
			if (compact)
			{
				content = GetCompactDisplaySizeAndLayout(gx, inner, out layout);
			}
			else
			{
				BarBestSize bestSize = new BarBestSize();
				bestSize.size = new Size(Math.Max(size.Width - extra.Width, 0), Math.Max(size.Height - extra.Height, 0));
				bestSize.sizeAvail = inner.Size;
				bestSize.nDockPos = dock;
				bestSize.nCurrDockPos = dock;
				bestSize.rTotal = total;
				bestSize.gx = gx;
				bestSize.printing = printing;
				OnBarEvent(BarEvent.BestSize, bestSize);
				content = bestSize.size;
			}

			return new Size(content.Width + extra.Width, content.Height + extra.Height);
		}

		/// <summary>
		/// Item of the frame's border that draws this bar's border: a separating edge on the side
		/// that faces the chart for an external border, a rectangle around the bar otherwise.
		/// </summary>
		private AdornmentItem BorderItem
		{
			get { return border == DockBorder.External ? AdornmentItem.Bar : AdornmentItem.Internal; }
		}

		private IAdornment BorderAdornment
		{
			get
			{
				if (frame == null || border == DockBorder.None)
					return null;
				return frame.Border;
			}
		}

		/// <summary>
		/// Removes the bar's border and the space of its titles from r.
		/// </summary>
		internal void DeflateBounds(ref Rectangle r, bool printing)
		{
			IAdornment adornment = BorderAdornment;
			if (adornment != null)
			{
				Rectangle rest = r;
				adornment.RecalcLayout(BorderItem, ref r, ref rest, (int)dock);
			}

			int titleHeight = GetTitleHeight(null);
			if (titleHeight > 0)
			{
				titleHeight = Math.Min(titleHeight, Math.Max(r.Height, 0));
				r.Y += titleHeight;
				r.Height -= titleHeight;
			}
		}

		private bool HasTitles
		{
			get { return (flags & BarFlags.SupportTitles) != 0 && titles != null && titles.Count > 0; }
		}

		/// <summary>
		/// Height taken by the bar's titles, one text line each, at the top of the bar.
		/// </summary>
		private int GetTitleHeight(IGraphicsEx gx)
		{
			if (!HasTitles)
				return 0;

			bool ownGraphics = false;
			if (gx == null)
			{
				gx = CreateGraphics();
				ownGraphics = true;
			}
			int height = 0;
			for (int i = 0; i < titles.Count; i++)
			{
				Title title = titles[i];
				if (title == null || string.IsNullOrEmpty(title.Text))
					continue;
				height += title.GetTextHeight(gx);
			}
			if (ownGraphics)
				gx.Dispose();
			return height;
		}

		/// <summary>
		/// Paints the bar's background and border inside r.
		/// </summary>
		private void PaintFrame(ref PaintInfo pi, Rectangle r)
		{
			IGraphicsEx gx = pi.gx;
			Color back = BackColor;
			// A bar without a background of its own shows the chart's background color.
			if ((flags & BarFlags.PaintBackground) == 0 && (back.IsEmpty || back.A == 0) && ambient != null)
				back = ambient.GetElementColor(ElementColor.Background);
			if (!back.IsEmpty && back.A != 0)
			{
				using (SolidBrush brush = new SolidBrush(back))
					gx.FillRectangle(brush, r);
			}

			IAdornment adornment = BorderAdornment;
			if (adornment != null)
			{
				AdornmentInfo info = new AdornmentInfo();
				info.host = adornment.Host;
				info.nParam = (int)dock;
				info.clrBack = back;
				info.clrExternal = back;
				info.bNoBack = true;
				info.dockBorder = border;
				Rectangle rBorder = r;
				adornment.Draw(BorderItem, gx, ref rBorder, ref info, ref pi);
			}

			if (HasTitles)
				PaintTitles(gx, r);
		}

		/// <summary>
		/// Draws the titles, one line each, across the top of the area inside the border.
		/// </summary>
		private void PaintTitles(IGraphicsEx gx, Rectangle r)
		{
			IAdornment adornment = BorderAdornment;
			if (adornment != null)
			{
				Rectangle rest = r;
				adornment.RecalcLayout(BorderItem, ref r, ref rest, (int)dock);
			}

			for (int i = 0; i < titles.Count; i++)
			{
				Title title = titles[i];
				if (title == null || string.IsNullOrEmpty(title.Text))
					continue;
				int height = title.GetTextHeight(gx);
				Rectangle line = new Rectangle(r.X, r.Y, r.Width, height);
				Color back = title.BackColor;
				if (!back.IsEmpty && back.A != 0)
				{
					using (SolidBrush brush = new SolidBrush(back))
						gx.FillRectangle(brush, line);
				}
				using (StringFormat format = new StringFormat())
				using (SolidBrush brush = new SolidBrush(title.TextColor))
				{
					format.Alignment = title.Alignment;
					format.LineAlignment = StringAlignment.Center;
					format.Trimming = StringTrimming.EllipsisCharacter;
					format.FormatFlags |= StringFormatFlags.NoWrap;
					gx.DrawString(title.Text, title.Font, brush, (RectangleF)line, format);
				}
				r.Y += height;
				r.Height -= height;
			}
		}

		private void ApplyDock()
		{
			// A bar that reports a default thickness for the new side takes it.
			int thickness = OnBarEvent(BarEvent.ChangeDock, dock);
			if (thickness > 0)
			{
				if (IsVertical)
					size.Width = thickness;
				else
					size.Height = thickness;
			}
		}

		#endregion

		#region Members used by the bars and their window

		/// <summary>
		/// Paints the whole bar into its own window, whose client area starts at 0,0.
		/// </summary>
		internal void PaintBarContent(IGraphicsEx gx, PaintBar paint)
		{
			Rectangle r = ClientRectangle;
			// (as the chart's surface: not while a load holds the frame's layout)
			if (r.Width <= 0 || r.Height <= 0 || IgnoreLayout > 0)
				return;

			PaintInfo pi = new PaintInfo();
			pi.gx = gx;
			pi.paintBar = paint;
			if (frame != null)
				pi.rMain = frame.InsideRectangle;

			OnBarEvent(BarEvent.PrepareGraphics, gx);
			PaintFrame(ref pi, r);
			Rectangle client = DisplayRectangle;
			pi.rClient = client;
			pi.r = client;
			// The content lays itself out again when its layout is stale.
			PaintClient(paint | PaintBar.Calc, ref pi);
		}

		/// <summary>
		/// Asks the chart for a new layout of its frame.
		/// </summary>
		protected internal void RecalcFrameLayout(bool fullLayout)
		{
			if (frame == null || ambient == null || ignoreResize)
				return;
			ambient.RecalcLayout();
		}

		internal bool ContainsPoint(int x, int y)
		{
			return DisplayRectangle.Contains(x, y);
		}

		/// <summary>
		/// Text used by the UI to name the bar.
		/// </summary>
		internal string GetId()
		{
			return ToString();
		}

		protected internal void ResetMouseEventArgs()
		{
			control.ResetMouse();
		}

		/// <summary>
		/// Graphics for measuring, on the bar's window; the caller disposes it.
		/// </summary>
		protected internal IGraphicsEx CreateGraphics()
		{
			IGraphicsEx gx = new GraphicsEx(control.CreateGraphics());
			if (ambient is IAmbient)
				((IAmbient)ambient).PrepareGraphics(gx);
			return gx;
		}

		public void Repaint()
		{
			if (control.IsHandleCreated)
				control.Invalidate();
		}

		/// <summary>
		/// Repaints the bar's window; with updateNow it is painted before this returns.
		/// </summary>
		protected void Repaint(bool updateNow)
		{
			Repaint();
			if (updateNow && control.IsHandleCreated)
				control.Update();
		}

		protected void Repaint(Rectangle r)
		{
			if (control.IsHandleCreated)
				control.Invalidate(r);
		}

		/// <summary>
		/// Fills r with the bar's back color.
		/// </summary>
		protected void PaintBackground(IGraphicsEx gx, Rectangle r)
		{
			Color back = BackColor;
			if (back.IsEmpty || back.A == 0)
				return;
			using (SolidBrush brush = new SolidBrush(back))
				gx.FillRectangle(brush, r);
		}

		protected internal void Serialize(bool loading, IPersistBase persist)
		{
			dock = (DockArea)persist.Serialize("Dock", dock, DefaultDock);
			border = (DockBorder)persist.Serialize("Border", border, DefaultDockBorder);
			persist.Serialize("Visible", ref visible, DefaultVisible);
			persist.Serialize("AutoSize", ref autoSize, true);
			persist.Serialize("ExternalGap", ref externalGap, 0);
			Point pt = new Point(size.Width, size.Height);
			persist.Serialize("Size", ref pt);
			size = new Size(pt.X, pt.Y);
			backColor.Serialize("BackColor", persist);
			if ((flags & BarFlags.SupportTitles) != 0)
				titles = (TitleCollection)persist.Serialize("Titles", titles, "TitleCollection", ObjFlags.Collection);
		}

		#endregion

		#region Properties

		protected internal IFrameAmbient Ambient
		{
			get { return ambient; }
		}

		protected internal Control Control
		{
			get { return control; }
		}

		internal DockableFrameCore Frame
		{
			get { return frame; }
		}

		internal BarFlags Flags
		{
			get { return flags; }
			set { flags = value; }
		}

		internal BarState State
		{
			get { return state; }
			set { state = value; }
		}

		internal bool IgnoreResize
		{
			get { return ignoreResize; }
		}

		/// <summary>
		/// Nonzero while the frame suspends its layout, for example while the chart loads.
		/// </summary>
		internal int IgnoreLayout
		{
			get { return frame != null ? frame.IgnoreLayout : 0; }
		}

		/// <summary>
		/// Place of the bar, borders included. Setting it fixes the size the bar keeps while
		/// AutoSize is off.
		/// </summary>
		internal Rectangle DisplayRectangleWithBorders
		{
			get { return bounds; }
			set
			{
				bounds = value;
				size = value.Size;
			}
		}

		/// <summary>
		/// The bar's window area, starting at 0,0.
		/// </summary>
		internal Rectangle ClientRectangle
		{
			get { return new Rectangle(Point.Empty, bounds.Size); }
		}

		/// <summary>
		/// The part of the bar's window left for its content, inside its border and titles.
		/// </summary>
		protected internal Rectangle DisplayRectangle
		{
			get
			{
				Rectangle r = ClientRectangle;
				if (r.Width == 0 || r.Height == 0)
					return r;
				DeflateBounds(ref r, false);
				return r;
			}
		}

		/// <summary>
		/// Where the content is painted in the bar's window.
		/// </summary>
		protected internal Rectangle PaintRectangle
		{
			get { return DisplayRectangle; }
		}

		protected internal int Width
		{
			get { return bounds.Width; }
		}

		protected internal int Height
		{
			get { return bounds.Height; }
		}

		internal bool IsVertical
		{
			get { return dock == DockArea.Left || dock == DockArea.Right; }
		}

		internal bool IsHorizontal
		{
			get { return !IsVertical; }
		}

		/// <summary>
		/// Gets or sets the side of the chart the bar is docked to.
		/// </summary>
		[NotifyParentProperty(true)]
		public DockArea Dock
		{
			get { return dock; }
			set
			{
				if (dock == value)
					return;
				dock = value;
				if (frame != null)
				{
					ApplyDock();
					RecalcFrameLayout(true);
				}
			}
		}

		/// <summary>
		/// Gets or sets whether the bar is shown.
		/// </summary>
		[NotifyParentProperty(true)]
		public bool Visible
		{
			get { return visible; }
			set
			{
				visible = value;
				if (frame != null)
				{
					if (control.Visible != value)
						control.Visible = value;
					else
						RecalcFrameLayout(true);
				}
			}
		}

		/// <summary>
		/// Gets or sets the border drawn around the bar.
		/// </summary>
		[NotifyParentProperty(true)]
		public DockBorder Border
		{
			get { return border; }
			set
			{
				border = value;
				RecalcFrameLayout(true);
			}
		}

		/// <summary>
		/// Gets or sets whether the bar sizes itself to its content.
		/// </summary>
		[NotifyParentProperty(true), DefaultValue(true)]
		public bool AutoSize
		{
			get { return autoSize; }
			set
			{
				autoSize = value;
				RecalcFrameLayout(true);
			}
		}

		/// <summary>
		/// Gets or sets the back color of the bar.
		/// </summary>
		[NotifyParentProperty(true)]
		public Color BackColor
		{
			get { return backColor.Get(ambient); }
			set
			{
				backColor.Set(value);
				Repaint();
			}
		}

		/// <summary>
		/// Gets or sets the space between the bar and the chart.
		/// </summary>
		[NotifyParentProperty(true)]
		public int ExternalGap
		{
			get { return externalGap; }
			set
			{
				externalGap = value;
				RecalcFrameLayout(true);
			}
		}

		/// <summary>
		/// Gets or sets the order of the bar in the frame; bars with a lower value are laid out
		/// nearer the edge.
		/// </summary>
		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public int ZOrder
		{
			get { return zOrder; }
			set { zOrder = value; }
		}

		protected internal bool Compact
		{
			get { return compact; }
			set
			{
				compact = value;
				RecalcFrameLayout(true);
			}
		}

		protected internal bool PlotAreaOnly
		{
			get { return plotAreaOnly; }
			set
			{
				plotAreaOnly = value;
				RecalcFrameLayout(true);
			}
		}

		protected internal TitleCollection Titles
		{
			get
			{
				if (titles == null)
					titles = new TitleCollection();
				return titles;
			}
		}

		#endregion
	}
}
