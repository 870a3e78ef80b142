/*
 * Keeps chart items and their persisted state, and shows a chart in a compact icon mode: the real
 * chart control is hidden, and a sidebar presenter paints its snapshot onto the parent, with an
 * optional bar for stepping between charts. IconCustomizer shares GlobalInfo with the rest of the
 * program. Attach hooks the parent's paint, resize and mouse events, and Detach must later undo
 * each of them. FormLayout places the chart control inside margins and draws a one-pixel border
 * when the control has none of its own. Feed handlers resolve property descriptors once, then copy
 * each data item's fields into chart values, labels or tooltips. SerializeWrapper forwards
 * persistence calls and encrypts secure strings on save.
 */
using System;
using System.Windows.Forms;
using System.Threading;
using System.Drawing;
using System.IO;
using System.Text;
using DravoTec.WinForms;
using CFX = DravoTec.WinForms.Internal;
using System.Collections.Generic;
using System.ComponentModel;

namespace ValnoVo
{
	/// <summary>
	/// Plain holder of request fields with no logic of its own.
	/// </summary>
	class DataRequestState
	{
		public int ControlIndex;
		public Type ResultType;
		public object Result;
		public Control TargetControl;
		public Exception Error;
		public bool IsBlocking;
		public ManualResetEvent CompletedEvent;
		public bool IsPosted;
		public bool InvokeOnMainThread;
		public RefreshFlags RefreshFlags;

		public DataRequestState(){}
	}
}
namespace ValnoVo
{
	/// <summary>
	/// Base for chart entries: holds a name, either a source or a wrapped payload, and the last
	/// read time, error and version.
	/// </summary>
	abstract class ChartItem
	{
		private object m_source;
		private string m_name;
		private BaseInfo m_info;
		private bool m_needsUpdate;
		private object m_wrapped;
		protected bool m_transparent;
		private bool m_hasData;
		private DateTime m_lastReadData;
		private Exception m_lastReadError;
		private int m_version;
		private bool m_isGalleryItem;
		private ValnoVo.Data.ISecureText m_secureText;
		private ValnoVo.Data.ISecureText m_alternateSecureText;

		public abstract string GetViewName();

		public abstract Size GetPredefinedSize2(PredefinedSize size);

		public ChartItem(string name, object source, BaseInfo info)
		{
			m_name = name;
			m_source = source;
			m_info = info;
			// A new item starts out needing an update.
			m_needsUpdate = true;
		}

		public virtual string Name
		{
			get
			{
				return m_name;
			}
			set
			{
				m_name = value;
			}
		}

		public bool NeedsUpdate
		{
			get
			{
				return m_needsUpdate;
			}
			set
			{
				m_needsUpdate = value;
			}
		}

		public object Source
		{
			get
			{
				return m_source;
			}
			set
			{
				m_source = value;
			}
		}

		public object Wrapped
		{
			get
			{
				return m_wrapped;
			}
			set
			{
				m_wrapped = value;
			}
		}

		public ValnoVo.Data.ISecureText SecureText
		{
			get
			{
				return m_secureText;
			}
			set
			{
				m_secureText = value;
			}
		}

		public ValnoVo.Data.ISecureText AlternateSecureText
		{
			get
			{
				return m_alternateSecureText;
			}
			set
			{
				m_alternateSecureText = value;
			}
		}

		public BaseInfo Info
		{
			get
			{
				return m_info;
			}
		}

		public bool TransparentInSidebar
		{
			get
			{
				return m_transparent;
			}
		}

		public bool HasData
		{
			get
			{
				return m_hasData;
			}
			set
			{
				m_hasData = value;
			}
		}

		public Exception LastReadError
		{
			get
			{
				return m_lastReadError;
			}
			set
			{
				m_lastReadError = value;
			}
		}

		public DateTime LastReadData
		{
			get
			{
				return m_lastReadData;
			}
			set
			{
				m_lastReadData = value;
			}
		}

		public bool IsGalleryItem
		{
			get
			{
				return m_isGalleryItem;
			}
			set
			{
				m_isGalleryItem = value;
			}
		}

		/// <summary>
		/// Copies transparency from the info. The name is replaced only when updateName is set.
		/// HasData is false when the info has no data source.
		/// </summary>
		public void Initialize(BaseInfo info, bool updateName)
		{
			m_transparent = info.TransparentInSidebar;
			if (updateName)
			{
				m_name = info.Name;
				// An empty or null info name clears NeedsUpdate, so an item renamed to "" is not
				// marked for update.
				m_needsUpdate = !string.IsNullOrEmpty(info.Name);
			}

			m_hasData = info.DataSource != null && info.DataSource.HasData;
		}

		/// <summary>
		/// The handler decides what deleting the source means; for DefaultDataHandler the source is
		/// a file path.
		/// </summary>
		public virtual void DeleteData(DataHandler handler)
		{
			handler.Delete(m_source);
		}

		public virtual int MarginHeight
		{
			get
			{
				return 0;
			}
		}

		/// <summary>
		/// The same sequence runs for saving and loading, so the field order here must not change:
		/// name, transparency, HasData, the source flag, then the payload bytes.
		/// </summary>
		internal void Serialize(bool saving, ValnoVo.Data.IPersistWrapperEx persist)
		{
			((ValnoVo.Data.IPersistWrapper)persist).Serialize(null, ref m_name);
			((ValnoVo.Data.IPersistWrapper)persist).Serialize(null, ref m_transparent, false);
			((ValnoVo.Data.IPersistWrapper)persist).Serialize(null, ref m_hasData, false);
			// On load this initial value is overwritten by the persisted flag before it is used.
			bool flag = m_source != null;
			// tells whether the source or the wrapped object is stored
			((ValnoVo.Data.IPersistWrapper)persist).Serialize(null, ref flag, false);
			// When saving, the chosen object must be a byte array or null, or the cast throws
			// InvalidCastException.
			byte[] bytes = saving ? (byte[])(flag ? m_source : m_wrapped) : null;
			persist.Serialize(null, ref bytes);
			// On load the bytes go back into whichever field the flag names, and the other field
			// is left untouched.
			if (!saving)
			{
				if (flag)
				{
					m_source = bytes;
				}
				else
				{
					m_wrapped = bytes;
				}
			}
		}

		/// <summary>
		/// Mirror of StoreReadState: copies the read time, error and version from the info into
		/// this item.
		/// </summary>
		public void LoadReadState(BaseInfo info)
		{
			m_lastReadData = info.LastReadData;
			m_lastReadError = info.LastReadError;
			m_version = info.Version;
		}

		public void StoreReadState(BaseInfo info)
		{
			info.LastReadData = m_lastReadData;
			info.LastReadError = m_lastReadError;
			info.Version = m_version;
		}
	}
}
namespace ValnoVo
{
	class DetectResult
	{
		public string Name;
		public bool IsDetected;
		public bool IsHidden;

		public DetectResult(){}
	}
}
namespace ValnoVo
{
	/// <summary>
	/// Base for size-specific customizers; holds the owning customizer and style flags, and starts
	/// with the presenter enabled.
	/// </summary>
	abstract class PredefinedCustomizer
	{
		private ChartCustomizer m_owner;
		protected bool m_presenterDisabled;
		private GaugeStyleFlags m_styleFlags;

		public abstract PredefinedSize DefaultSize { get; }

		protected PredefinedCustomizer(ChartCustomizer owner)
		{
			m_owner = owner;
			m_presenterDisabled = false;
		}

		public ChartCustomizer Owner
		{
			get
			{
				return m_owner;
			}
		}

		public GaugeStyleFlags StyleFlags
		{
			get
			{
				return m_styleFlags;
			}
			set
			{
				m_styleFlags = value;
			}
		}
	}
}
namespace ValnoVo
{
	/// <summary>
	/// Icon-mode customizer: hides the chart control and paints a presenter snapshot on the parent
	/// control, with a previous/next bar when several charts share the parent.
	/// </summary>
	class IconCustomizer : PredefinedCustomizer, ChartCustomizer, IChartControl
	{
		internal const int DefaultState = 0;
		private ChartCustomizer m_customizer;
		private SidebarPresenter m_presenter;
		private bool m_wasFloating;
		protected GlobalInfo m_global;
		protected BaseInfo m_info;
		private IChartControl m_previousMultiUI;
		private Size m_chartSize;
		private ToolStripDropDownMenu m_menu;
		private int m_hotButton;
		private Control m_parent;
		private bool m_multiUI;

		/// <summary>
		/// Records whether the global state was already floating, so Detach clears Floating only
		/// when this instance set it.
		/// </summary>
		public IconCustomizer(GlobalInfo globalInfo, BaseInfo info, ChartCustomizer owner, Size chartSize)
			: base (owner)
		{
			m_global = globalInfo;
			m_info = info;
			m_wasFloating = (m_global.Floating);
			m_chartSize = chartSize;
			// -1 means no bar button is hovered.
			m_hotButton = -1;
			m_parent = m_info.m_control.Parent;
			m_customizer = info.CreateCustomizer(false);
			if (m_presenterDisabled)
			{
				if (!m_global.ThumbnailOnly)
				{
					m_presenterDisabled = false;
				}
			}

			// The presenter shares the inner customizer and info. The Offscreen bit is added on
			// top of the existing style flags, and the parent is repainted so the snapshot shows.
			if (!m_presenterDisabled)
			{
				m_presenter = new SidebarPresenter();
				m_presenter.ForceFullHeight = true;
				m_presenter.KeepSnapshot = true;
				m_presenter.Customizer = m_customizer;
				m_presenter.ChartInfo = m_info;
				m_presenter.ShowPlaceholder = false;
				m_presenter.IsHovered = true;
				GaugeStyleFlags flags = m_customizer.StyleFlags;
				m_customizer.StyleFlags = flags | GaugeStyleFlags.Offscreen;
				m_parent.Invalidate();
			}
		}

		public override PredefinedSize DefaultSize
		{
			get
			{
				return PredefinedSize.Icon;
			}
		}

		protected static void Synchronize()
		{
		}

		/// <summary>
		/// Hides the real chart control and hooks the mouse first. With the presenter enabled it
		/// forces Floating and, on attach, rearranges the holder and hooks parent painting unless
		/// in configure mode.
		/// </summary>
		private void InstallMultiUI(bool attach)
		{
			Control control = m_info.m_control;
			control.Visible = false;
			AttachMouse();
			if (!m_presenterDisabled)
			{
				if (!m_wasFloating)
				{
					m_global.Floating = true;
				}
				if (attach)
				{
					m_global.ChartHolder.Arrange(null, false);
					Synchronize();

					if (!m_global.Configure)
					{
						m_parent.Paint += new PaintEventHandler(OnParentPaint);
						m_parent.Resize += new EventHandler(OnParentResize);
					}

					m_previousMultiUI = m_global.MultiUI;
					// Multi mode applies when another multi-UI was already registered, or in
					// configure mode with more than one item; the previous one is kept for Detach
					// to restore. Otherwise this instance becomes the holder's single chart
					// control.
					if (m_previousMultiUI != null || (m_global.Configure && m_global.Items.Count > 1))
					{
						m_multiUI = true;
						m_global.MultiUI = this;
					}
					else //single chart item mode
					{
						m_global.ChartHolder.SetChartControl(this);
					}
				}
			}
		}

		/// <summary>
		/// The inner customizer is attached before the parent is taken over.
		/// </summary>
		public void Attach(bool attach)
		{
			m_customizer.Attach(attach);
			InstallMultiUI(attach);
		}

		/// <summary>
		/// The bar is 70 pixels wide. In multi mode, when not undocked, it is centred 24 pixels
		/// above the bottom and the chart area loses 28 pixels. For a 200x150 client the bar sits
		/// at (65,126) and the usable height is 122. A 130x100 chart is then centred at (35,11).
		/// When undocked the chart fills the client from (0,0).
		/// </summary>
		IconCustomizer.LayoutInfo ComputeLayout()
		{
			IconCustomizer.LayoutInfo layout = default(IconCustomizer.LayoutInfo);
			int height;
			int width;
			int height2;
			int num;
			int num2;
			int num3;
			Size clientSize = m_parent.ClientSize;
			height = clientSize.Height;
			width = m_parent.ClientSize.Width;
			height2 = height;
			layout.BarWidth = 70;
			if (m_multiUI && m_global.RunningMode != RunningMode.SidebarUndocked)
			{
				num = (width - layout.BarWidth) / 2;
				layout.BarOrigin = new Point(num, height - 24);
				height2 -= 28;
			}
			else
			{
				layout.BarOrigin = Point.Empty;
			}
			num2 = 0;
			num3 = 0;
			if (m_global.RunningMode != RunningMode.SidebarUndocked)
			{
				if (m_chartSize.Width < width)
				{
					num2 = (width - m_chartSize.Width) / 2;
				}
				if (m_chartSize.Height < height2)
				{
					num3 = (height2 - m_chartSize.Height) / 2;
				}
				layout.ChartSize = m_chartSize;
			}
			else
			{
				layout.ChartSize = new Size(width, height);
			}
			layout.ChartOrigin = new Point(num2, num3);
			// No hit information here; HitTestLayout fills these fields.
			layout.HitButton = -1;
			layout.InBar = false;
			return layout;
		}

		/// <summary>
		/// Any point at or below the bar's top counts as inside the bar. X is made bar-relative and
		/// shifted by 4 before the presenter's hit test picks a button index.
		/// </summary>
		IconCustomizer.LayoutInfo HitTestLayout(Point point)
		{
			IconCustomizer.LayoutInfo obj = ComputeLayout();
			if (point.Y >= obj.BarOrigin.Y)
			{
				obj.InBar = true;
				obj.HitButton = SidebarPresenter.HitTest(point.X - obj.BarOrigin.X + 4, 10, point.Y, obj.BarOrigin.Y);
			}
			return obj;
		}

		/// <summary>
		/// Paints the presenter into any graphics and rectangle, always in the not-running state.
		/// </summary>
		internal void PaintTo(Graphics graphics, Rectangle rectangle)
		{
			m_presenter.PaintSidebar(graphics, rectangle, 5, false, -1);
		}

		/// <summary>
		/// Layout is recomputed on every paint, so it follows the current client size. The chart is
		/// skipped when outside the clip, and the bar is drawn only in docked multi mode,
		/// highlighting the hot button.
		/// </summary>
		private void OnParentPaint(object sender, PaintEventArgs e)
		{
			Graphics graphics = e.Graphics;
			bool isRunning = m_global.IsPlaying;
			IconCustomizer.LayoutInfo layout = ComputeLayout();
			Rectangle rectangle = new Rectangle(layout.ChartOrigin, layout.ChartSize);
			if (rectangle.IntersectsWith(e.ClipRectangle))
			{
				m_presenter.PaintSidebar(graphics, rectangle, 5, isRunning, -1);
			}
			if (m_multiUI && m_global.RunningMode != RunningMode.SidebarUndocked)
			{
				m_presenter.DrawControlBar(graphics, layout.BarOrigin.X, layout.BarOrigin.Y, layout.BarWidth, isRunning, m_hotButton);
			}
		}

		/// <summary>
		/// Centring depends on the client size, so the whole parent is repainted.
		/// </summary>
		private void OnParentResize(object sender, EventArgs e)
		{
			m_parent.Invalidate();
		}

		/// <summary>
		/// Undoes InstallMultiUI in reverse. It restores Floating only if this instance set it,
		/// unhooks painting, restores the previous multi-UI and clears the holder's chart control,
		/// then rebuilds the multi UI when more than one item remains.
		/// </summary>
		public void Detach(bool detach)
		{
			Control control = m_info.m_control;
			if (!m_presenterDisabled)
			{
				if (!m_wasFloating)
				{
					m_global.Floating = false;
				}
				if (detach)
				{
					if (!m_global.Configure)
					{
						this.m_parent.Paint -= new PaintEventHandler(OnParentPaint);
						this.m_parent.Resize -= new EventHandler(OnParentResize);
					}
					m_global.ChartHolder.Arrange(null, false);
					Synchronize();
					m_global.MultiUI = m_previousMultiUI;
					m_global.ChartHolder.SetChartControl(null);
					if (m_global.Items!=null && m_global.Items.Count > 1)
					{
						m_global.InitMultiUI(false);
					}
				}
			}
			// Mouse hooks and the inner customizer are released last, and only then is the real
			// control shown again.
			DetachMouse();
			m_customizer.Detach(detach);
			control.Visible = true;
		}

		public void Refresh()
		{
		}

		void ChartCustomizer.Update()
		{
			Refresh();
		}

		/// <summary>
		/// Skipped entirely in configure mode, like DetachMouse, so both must see the same
		/// Configure value. The Floating menu entry is shown checked and disabled; the indexer
		/// returns null when no such entry exists.
		/// </summary>
		internal void AttachMouse()
		{
			if (!m_global.Configure)
			{
				m_menu = m_info.BuildMenu();
				ToolStripMenuItem toolStripMenuItem = (ToolStripMenuItem) m_menu.Items[PresenterResources.Floating];
				if (toolStripMenuItem!=null)
				{
					toolStripMenuItem.Enabled = false;
					toolStripMenuItem.Checked = true;
				}
				m_parent.MouseClick += new MouseEventHandler(OnParentMouseClick);
				m_parent.MouseMove += new MouseEventHandler(OnParentMouseMove);
				m_parent.MouseDown += new MouseEventHandler(OnParentMouseDown);
				m_parent.MouseUp += new MouseEventHandler(OnParentMouseUp);
			}
		}

		/// <summary>
		/// Disposes the menu built by AttachMouse, so it must follow a matching AttachMouse call.
		/// </summary>
		internal void DetachMouse()
		{
			if (!m_global.Configure)
			{
				m_menu.Dispose();
				m_parent.MouseClick -= new MouseEventHandler(OnParentMouseClick);
				m_parent.MouseMove -= new MouseEventHandler(OnParentMouseMove);
				m_parent.MouseDown -= new MouseEventHandler(OnParentMouseDown);
				m_parent.MouseUp -= new MouseEventHandler(OnParentMouseUp);
			}
		}

		/// <summary>
		/// Only right clicks open the context menu, at the click point.
		/// </summary>
		private void OnParentMouseClick(object sender, MouseEventArgs e)
		{
			if (e.Button != MouseButtons.Right)
			{
				return;
			}
			m_menu.Show(m_parent, e.Location);
		}

		/// <summary>
		/// Packs the point into lParam with X in the low 16 bits and Y in the high bits, so (10,20)
		/// becomes 10 + 20*65536 = 1310730. The message goes to the native parent window.
		/// </summary>
		private static void SendToParent(Control control, int message, Point point)
		{
			IntPtr intPtr = control.Handle;
			intPtr = NativeMethods.GetParent(intPtr);
			IntPtr lParam = new IntPtr((int) (point.X + (point.Y << 16)));
			NativeMethods.SendMessage(intPtr, message, IntPtr.Zero, lParam);
		}

		/// <summary>
		/// In multi mode only the 20-pixel strip from the bar's top is repainted when the hot
		/// button changes. Moves inside the bar never reach dragging.
		/// </summary>
		private void OnParentMouseMove(object sender, MouseEventArgs e)
		{
			if (m_multiUI)
			{
				IconCustomizer.LayoutInfo layout = HitTestLayout(e.Location);
				if (m_hotButton != layout.HitButton)
				{
					m_hotButton = layout.HitButton;
					m_parent.Invalidate(new Rectangle(0, layout.BarOrigin.Y, m_parent.Width, 20));
				}
				if (layout.InBar)
				{
					return;
				}
			}
			m_global.DoDrag(e);
		}

		/// <summary>
		/// Only single left presses outside the bar start a drag.
		/// </summary>
		private void OnParentMouseDown(object sender, MouseEventArgs e)
		{
			if (e.Button != MouseButtons.Left || e.Clicks != 1)
			{
				return;
			}
			IconCustomizer.LayoutInfo layout = default(IconCustomizer.LayoutInfo);
			if (m_multiUI)
			{
				layout = HitTestLayout(e.Location);
				if (layout.InBar)
				{
					return;
				}
			}
			m_global.StartDrag(e);
		}

		/// <summary>
		/// Releasing on button 0 moves to the previous chart and button 2 to the next; other
		/// indices do nothing. Releases inside the bar do not end a drag.
		/// </summary>
		private void OnParentMouseUp(object sender, MouseEventArgs e)
		{
			if (e.Button != MouseButtons.Left || e.Clicks != 1)
			{
				return;
			}
			if (m_multiUI)
			{
				IconCustomizer.LayoutInfo layout = HitTestLayout(e.Location);
				switch (layout.HitButton)
				{
					case 0:
						m_global.MoveCurrent(-1);
						break;
					case 2:
						m_global.MoveCurrent(1);
						break;
				}
				if (layout.InBar)
				{
					return;
				}
			}
			m_global.EndDrag(e);
		}

		void IChartControl.DoEvents()
		{
		}

		void IChartControl.AdjustBounds(ref Rectangle bounds)
		{
		}

		void IChartControl.Reset()
		{
		}

		/// <summary>
		/// The requested size is not read; the call switches to multi mode and reapplies the icon
		/// size with Large as the compact size.
		/// </summary>
		void IChartControl.Resize(Size size)
		{
			m_multiUI = true;
			m_global.ChartHolder.ApplyPredefinedSize(PredefinedSize.Icon, PredefinedSize.Large , false);
		}

		/// <summary>
		/// Swaps in another chart. The old inner customizer is detached and unlinked, the new one
		/// gets the icon size and the Offscreen bit, and the info links back to this icon
		/// customizer. Then the control is hidden, rearranged and repainted through the presenter.
		/// </summary>
		void IChartControl.ShowChart(IpcHandlers handlers, BaseInfo info, int index, int count)
		{
			if (m_info != null)
			{
				m_customizer.Detach(false);
				m_customizer = null;
				m_info.m_customizer = null;
			}
			m_info = info;
			m_chartSize = m_info.ApplyPredefined(PredefinedSize.Icon, PredefinedSize.Large, ApplyFlags.Default);
			m_customizer = m_info.CreateCustomizer(false);
			if (!m_presenterDisabled)
			{
				GaugeStyleFlags flags = m_customizer.StyleFlags;
				m_customizer.StyleFlags = flags | GaugeStyleFlags.Offscreen;
			}
			m_info.m_customizer = this;
			m_customizer.Attach(false);
			// hide chart control
			m_info.m_control.Visible = false;
			m_global.ChartHolder.Arrange(info, false);
			m_presenter.Customizer = m_customizer;
			m_presenter.ChartInfo = m_info;
			m_parent.Invalidate();
		}

		/// <summary>
		/// Result of ComputeLayout; HitButton and InBar are set only by HitTestLayout.
		/// </summary>
		internal struct LayoutInfo
		{
			public Point ChartOrigin;
			public Point BarOrigin;
			public int BarWidth;
			public int HitButton;
			public bool InBar;
			public Size ChartSize;
		}
	}
}
namespace ValnoVo
{
	/// <summary>
	/// Keeps the failing source's name apart from the message text.
	/// </summary>
	class DataSourceException : Exception
	{
		private string m_source;

		public DataSourceException(string source, Exception innerException)
			: base( "Failed to load data source " + source, innerException)
		{
			m_source = source;
		}

		public string DataSourceName
		{
			get
			{
				return m_source;
			}
		}
	}
}
namespace ValnoVo
{
	/// <summary>
	/// Places the chart control inside the parent with saved margins and paints a one-pixel border
	/// when the control has no border of its own. The paint handler is hooked in the constructor,
	/// and Global must be set before a border is painted.
	/// </summary>
	class FormLayout
	{
		private bool m_compact;
		private int m_rightOffset;
		private int m_bottomOffset;
		// whether a thin border must be drawn around the control
		private bool m_drawBorder;
		private Color m_borderColor;
		private Control m_parent;
		internal GlobalInfo Global;
		private Rectangle m_margins;
		private bool m_inset;

		public FormLayout(Control parent)
		{
			m_parent = parent;
			m_parent.Paint += new PaintEventHandler(OnPaint);
		}

		/// <summary>
		/// The border is turned off for a single floating chart or a default predefined size. Its
		/// colour comes from the ambient display service or falls back to ControlDark. The parent
		/// is repainted only when the colour changes.
		/// </summary>
		private void UpdateBorderColor(BaseInfo info)
		{
			Color color = m_borderColor;
			if (m_drawBorder)
			{
				// && binds tighter than ||, so this reads (floating with one chart) or default
				// size.
				if (Global.Floating && Global.NumCharts == 1 || Global.PredefinedSize == default(PredefinedSize))
				{
					m_drawBorder = false;
				}
			}
			if (m_drawBorder)
			{
				CFX.IAmbientDisplay ambientDisplay = info.GetService(typeof(CFX.IAmbientDisplay)) as CFX.IAmbientDisplay;
				if (ambientDisplay == null)
				{
					m_borderColor = SystemColors.ControlDark;
				}
				else
				{
					m_borderColor = ambientDisplay.GetElementColor(CFX.ElementColor.Border);
				}
			}
			if (m_borderColor != color)
			{
				m_parent.Invalidate();
			}
		}

		/// <summary>
		/// Rebuilds bounds from the saved margins: in a 300x200 client with margins (10,5,10,5) the
		/// bounds become (10,5,280,190).
		/// </summary>
		public void Arrange(BaseInfo info, bool inset)
		{
			Size clientSize = m_parent.ClientSize;
			Rectangle rectangle = new Rectangle(m_margins.Location, new Size(clientSize.Width - m_margins.X - m_margins.Width, clientSize.Height - m_margins.Y - m_margins.Height));
			Arrange(info, info.m_control, rectangle, inset);
		}

		public void Arrange(BaseInfo info, Control control, Rectangle bounds, bool inset)
		{
			if (control == null)
			{
				control = info.m_control;
			}
			Size clientSize = m_parent.ClientSize;
			// Location holds the left and top margins and Size holds the right and bottom
			// distances, so a later Rearrange keeps the same gaps after a resize.
			m_margins = new Rectangle(bounds.Location, new Size(clientSize.Width - bounds.Right, clientSize.Height - bounds.Bottom));
			m_inset = inset;
			System.Windows.Forms.Control.ControlCollection controls = m_parent.Controls;
			m_parent.SuspendLayout();
			// add control if it doesn't exist
			if (control.Parent != m_parent)
				controls.Add(control);
			bool hasBorder = info.HasBorder;
			m_drawBorder = false;
			// With other controls present, the control is placed explicitly and anchored on all
			// sides. For bounds (10,5,280,190), not inset and without its own border, it becomes
			// (11,6,278,188) and the parent draws the border. Inset with a border grows it one
			// pixel left and up.
			if (controls.Count != 1)
			{
				control.Anchor = AnchorStyles.None;
				if (inset)
				{
					if (hasBorder)
					{
						control.Location = new Point(bounds.X - 1, bounds.Y - 1);
						control.Size = new Size(bounds.Width + 2, bounds.Height + 1);
					}
					else
					{
						control.Location = bounds.Location;
						control.Size = new Size(bounds.Width, bounds.Height - 1);
						m_drawBorder = true;
					}
				}
				else if (hasBorder)
				{
					control.Location = bounds.Location;
					control.Size = bounds.Size;
				}
				else
				{
					control.Location = new Point(bounds.X + 1, bounds.Y + 1);
					control.Size = new Size(bounds.Width - 2, bounds.Height - 2);
					m_drawBorder = true;
				}
				control.Dock = DockStyle.None;
				control.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			}
			else if (inset)
			{
				if (hasBorder)
				{
					control.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
					control.Dock = DockStyle.None;
					control.Location = new Point(bounds.X - 1, bounds.Y - 1);
					control.Size = new Size(bounds.Width + 2, bounds.Height + 2);
				}
				else
				{
					control.Anchor = AnchorStyles.None;
					control.Dock = DockStyle.Fill;
				}
			}
			else if (hasBorder)
			{
				control.Anchor = AnchorStyles.None;
				control.Dock = DockStyle.Fill;
			}
			else
			{
				control.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
				control.Dock = DockStyle.None;
				control.Location = new Point(bounds.X + 1, bounds.Y + 1);
				control.Size = new Size(bounds.Width - 2, bounds.Height - 2);
				m_drawBorder = true;
			}
			if (m_compact)
			{
				m_rightOffset = clientSize.Width - m_rightOffset;
				m_bottomOffset = clientSize.Height - m_bottomOffset;
			}
			UpdateBorderColor(info);
			m_parent.ResumeLayout(true);
		}

		/// <summary>
		/// The frame sits one pixel outside the current chart control. The width and height are
		/// reduced by one because DrawRectangle covers one extra pixel: a control at (11,6) sized
		/// 278x188 gives a frame from (10,5) to (289,194).
		/// </summary>
		private void OnPaint(object sender, PaintEventArgs e)
		{
			if (m_drawBorder)
			{
				Pen pen = new Pen(m_borderColor);
				Control control = Global.m_currBaseInfo.m_control;
				Rectangle rectangle = new Rectangle(control.Location, control.Size);
				rectangle.Inflate(1, 1);
				e.Graphics.DrawRectangle(pen, rectangle.X, rectangle.Y, rectangle.Width - 1, rectangle.Height - 1);
				pen.Dispose();
			}
		}

		/// <summary>
		/// Only compactSize is read: a default value switches compact mode on, and nothing here
		/// switches it off.
		/// </summary>
		public void ApplyPredefinedSize(PredefinedSize size, PredefinedSize compactSize, bool apply)
		{
			if (compactSize == default(PredefinedSize))
			{
				m_compact = true;
			}
		}

		/// <summary>
		/// Reuses the last inset setting and saved margins.
		/// </summary>
		public void Rearrange(BaseInfo info)
		{
			Arrange(info, m_inset);
		}
	}
}
namespace ValnoVo
{
	/// <summary>
	/// Sources are file path strings. A stream is copied to a temporary file, whose result becomes
	/// the source.
	/// </summary>
	class DefaultDataHandler : DataHandler
	{
		Stream DataHandler.Open(object source)
		{
			Stream stream = File.OpenRead((string) source);
			return stream;
		}

		void DataHandler.Delete(object source)
		{
			Helpers.DeleteFileSafe((string) source);
		}

		object DataHandler.FromFile(string fileName)
		{
			return fileName;
		}

		object DataHandler.FromStream(Stream stream)
		{
			return Helpers.SaveStreamToTempFile(stream);
		}
	}
}
namespace ValnoVo
{
	/// <summary>
	/// Builds tooltip text for each point from named fields; descriptors are resolved once, and
	/// names with no match stay null and are skipped.
	/// </summary>
	class TipFieldHandler
	{
		private PropertyDescriptor[] m_descriptors;
		private StringBuilder m_builder;
		private string[] m_names;

		public TipFieldHandler(ChartDataFeed feed, string[] names)
		{
			m_names = names;
			m_descriptors = feed.GetProperties(names);
			m_builder = new StringBuilder();
			feed.Chart.ToolTipFormat = "%s: %v\n%L";
		}

		public void HandleData(object sender, ChartDataFeed e)
		{
			// Clearing the shared builder keeps text from the previous item out.
			m_builder.Length = 0;
			object component = e.Item;
			for (int i = 0; i < m_descriptors.Length; i++)
			{
				if (m_descriptors[i] != null)
				{
					if (m_builder.Length != 0)
					{
						m_builder.Append("\n");
					}
					// Names {"Price","Qty"} with values 5 and 2 give "Price: 5\nQty: 2".
					m_builder.AppendFormat("{0}: {1}", m_names[i], m_descriptors[i].GetValue(component));
				}
			}
			// The point index is shifted by Offset: Index 3 with Offset 10 writes point 13.
			e.Points[e.Index + e.Offset].Text = m_builder.ToString();
		}
	}
}
namespace ValnoVo {
	partial class ConditionalHandler
	{
		private PropertyDescriptor[] m_valueDescriptors;
		private PropertyDescriptor m_labelDescriptor;

		/// <summary>
		/// Without configured value fields, the chart's field maps are used, filled from the schema
		/// when empty. The first pass counts Value fields and takes the first Label field as the
		/// label unless one is set. The second pass fills the names in order, so [Label "Date",
		/// Value "A", Value "B"] gives {"A","B"} and label "Date".
		/// </summary>
		public ConditionalHandler(ChartDataFeed feed, ChartInfo info)
		{
			m_chartInfo = info;
			string[] array = info.m_valueFields;
			string text = info.m_labelField;
			if (array == null || array.Length == 0)
			{
				FieldMapCollection fields = info.m_chart.DataSourceSettings.Fields;
				if (fields.Count == 0)
				{
					fields.FillFromSchema();
				}
				array = new string[0];
				if (fields.Count != 0)
				{
					int count = fields.Count;
					int num = 0;
					for (int i = 0; i < count; i++)
					{
						FieldMap fieldMap = fields[i];
						if (fieldMap.Usage == DravoTec.WinForms.FieldUsage.Value)
						{
							num++;
						}
						else if (text == null && fieldMap.Usage == DravoTec.WinForms.FieldUsage.Label)
						{
							text = fieldMap.Name;
						}
					}
					array = new string[num];
					int j = 0;
					int num2 = 0;
					while (j < count)
					{
						if (fields[j].Usage == DravoTec.WinForms.FieldUsage.Value)
						{
							array[num2++] = fields[j].Name;
						}
						j++;
					}
				}
			}
			m_valueDescriptors = feed.GetProperties(array);
			m_labelDescriptor = feed.GetProperty(text);
		}

		/// <summary>
		/// Value i goes to series i at the item's index. When no descriptor matched, the whole
		/// item, or what the data source extracts from it, becomes series 0.
		/// </summary>
		public void HandleData(object sender, ChartDataFeed e)
		{
			object component = e.Item;
			DataValues data = e.Chart.Data;
			bool flag = false;
			for (int i = 0; i < m_valueDescriptors.Length; i++)
			{
				if (m_valueDescriptors[i] != null)
				{
					double num = Convert.ToDouble(m_valueDescriptors[i].GetValue(component));
					data[i, e.Index] = num;
					flag = true;
				}
			}
			if (!flag)
			{
				// A value that cannot be converted is ignored, leaving series 0 at that index
				// unchanged.
				try
				{
					object obj = component;
					ValnoVo.Data.ChartDataSource dataSource = m_chartInfo.DataSource as ValnoVo.Data.ChartDataSource;
					if (dataSource != null)
					{
						obj = dataSource.ExtractValue(obj);
					}
					double num2 = Convert.ToDouble(obj);
					data[0, e.Index] = num2;
				}
				catch
				{
				}
			}
			string text;
			if (m_labelDescriptor != null)
			{
				text = m_labelDescriptor.GetValue(component).ToString();
			}
			else
			{
				// Without a label field the item's timestamp, formatted by the chart info, is used
				// as the label.
				text = m_chartInfo.FormatTimeUsingRefresh(e.Timestamp);
			}
			data.Labels[e.Index] = text;
		}
	}
}
namespace ValnoVo
{
	/// <summary>
	/// Per-item event data: Item, Index, Timestamp and Offset are all settable, and Points is null
	/// when no chart is given.
	/// </summary>
	class ChartDataFeed : EventArgs
	{
		private Chart m_chart;
		private PointAttributesCollection m_points;
		private object m_item;
		private int m_index;
		private CFX.IDataProvider m_provider;
		private DateTime m_timestamp;
		private int m_offset;
		private List<int> m_indices;

		public ChartDataFeed(Chart chart, CFX.IDataProvider provider)
		{
			m_chart = chart;
			if (chart!=null)
				m_points = chart.Points;
			m_index = 0;
			m_provider = provider;
		}

		public Chart Chart
		{
			get
			{
				return m_chart;
			}
		}

		public PointAttributesCollection Points
		{
			get
			{
				return m_points;
			}
		}

		public object Item
		{
			get
			{
				return m_item;
			}
			set
			{
				m_item = value;
			}
		}

		public int Index
		{
			get
			{
				return m_index;
			}
			set
			{
				m_index = value;
			}
		}

		public DateTime Timestamp
		{
			get
			{
				return m_timestamp;
			}
			set
			{
				m_timestamp = value;
			}
		}

		public int Offset
		{
			get
			{
				return m_offset;
			}
			set
			{
				m_offset = value;
			}
		}

		public List<int> Indices
		{
			get
			{
				return m_indices;
			}
			set
			{
				m_indices = value;
			}
		}

		/// <summary>
		/// The result has one slot per name, matched without regard to case; the first match wins
		/// and unmatched names stay null. Item properties are fetched once for all names.
		/// </summary>
		public PropertyDescriptor[] GetProperties(string[] names)
		{
			PropertyDescriptor[] tar = new PropertyDescriptor[names.Length];
			PropertyDescriptorCollection itemProperties = m_provider.GetItemProperties();
			for (int i = 0; i < names.Length; i++)
			{
				string text = names[i];
				foreach (PropertyDescriptor scriptor in itemProperties)
				{
					if (string.Compare(scriptor.Name, text, true) == 0)
					{
						tar[i] = scriptor;
						break;
					}
				}
			}
			return tar;
		}

		/// <summary>
		/// A null name returns null without querying the provider.
		/// </summary>
		public PropertyDescriptor GetProperty(string name)
		{
			if (name == null)
			{
				return null;
			}
			foreach (PropertyDescriptor scriptor in m_provider.GetItemProperties())
			{
				if (string.Compare(scriptor.Name, name, true) == 0)
				{
					return scriptor;
				}
			}
			return null;
		}
	}
}
namespace ValnoVo
{
	/// <summary>
	/// Forwards each call to the underlying persist object, which uses the same call for both
	/// directions; only SerializeSecure depends on the saving flag.
	/// </summary>
	class SerializeWrapper : ValnoVo.Data.IPersistWrapper
	{
		private CFX.IPersistBase m_persist;
		private ValnoVo.Data.ISecureText m_secureText;
		private bool m_saving;
		private ValnoVo.Data.PersWrapperFlags m_flags;

		public SerializeWrapper(CFX.IPersistBase persist, bool saving)
		{
			m_persist = persist;
			m_saving = saving;
			m_flags = ValnoVo.Data.PersWrapperFlags.Default;
		}

		void ValnoVo.Data.IPersistWrapper.Serialize(string A_0, ref int A_1, int A_2)
		{
			m_persist.Serialize(A_0, ref A_1, A_2);
		}

		void ValnoVo.Data.IPersistWrapper.Serialize(string A_0, ref bool A_1, bool A_2)
		{
			m_persist.Serialize(A_0, ref A_1, A_2);
		}

		object ValnoVo.Data.IPersistWrapper.Serialize(string A_0, System.Enum A_1, System.Enum A_2)
		{
			return m_persist.Serialize(A_0, A_1, A_2);
		}

		public void Serialize(string A_0, ref string A_1)
		{
			m_persist.Serialize(A_0, ref A_1);
		}

		ValnoVo.Data.PersWrapperFlags ValnoVo.Data.IPersistWrapper.Flags
		{
			get
			{
				return m_flags;
			}
			set
			{
				m_flags = value;
			}
		}

		ValnoVo.Data.ISecureText ValnoVo.Data.IPersistWrapper.SecureText
		{
			get
			{
				return m_secureText;
			}
			set
			{
				m_secureText = value;
			}
		}

		/// <summary>
		/// SecureText must be set first. When saving, the encrypted copy is written and the
		/// caller's plaintext stays unchanged. When loading, the stored text is read into A_1 and
		/// then decrypted in place.
		/// </summary>
		void ValnoVo.Data.IPersistWrapper.SerializeSecure(string A_0, ref string A_1)
		{
			if (m_saving)
			{
				string text = m_secureText.Encrypt(A_1);
				Serialize(A_0, ref text);
				return;
			}
			Serialize(A_0, ref A_1);
			A_1 = m_secureText.Decrypt(A_1);
		}
	}
}
