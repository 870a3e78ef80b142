/*
 * Hosts one chart control in a top-level window and sizes, places and styles that window from a
 * GlobalInfo shared with the chart. A new GlobalInfo is built from a ChartDataSource, and settings
 * are then saved on close; a GlobalInfo passed in is used as it stands, and nothing is saved. The
 * public ApplyInfo takes a chart, sizes and positions the form, then runs the interface ApplyInfo
 * to pick a normal sizable frame or a borderless floating frame with DWM glass or colour-key
 * transparency, and finally hands placement to ChartLayout. Preset size changes do nothing until
 * the form has first become visible. A nested off-screen toolbar exposes a "Ready" flag for UI
 * automation.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel;

namespace ValnoVo {

	internal class ChartForm : Form, IChartWindow, ILineDrawer {
		public ChartForm()
			: base() {
			Icon = AppSettings.ChartIcon();

			// Important to get nice rendering.
			this.SetStyle(ControlStyles.UserPaint
				| ControlStyles.ResizeRedraw
				| ControlStyles.AllPaintingInWmPaint
				| ControlStyles.OptimizedDoubleBuffer, true);

			pendingHost = null;
			// The GlobalInfo constructors run this one first and then set saveOnClose again for
			// their own case.
			saveOnClose = true;

			chartKind = DockState.Auto;
			chartLayout = new ChartLayout(this);
		}

		public ChartForm(ChartDataSource parent)
			: this()
		{
			// The new GlobalInfo gets this form as its window, and the layout must share the same
			// info object.
			globalInfo = new GlobalInfo(parent, this);
			chartLayout.Info = globalInfo;
			saveOnClose = true;
		}

		public ChartForm(GlobalInfo gblInfo)
			: this() {
			globalInfo = gblInfo;
			chartLayout.Info = globalInfo;
			// The info comes from elsewhere, so closing this form neither writes nor removes its
			// settings.
			saveOnClose = false;
		}

		const int WM_APPCOMMAND = 0x0319;
		const int APPCOMMAND_BROWSER_BACKWARD = 1;

		/// <summary>
		/// This grey serves as both back colour and transparency key for floating charts.
		/// </summary>
		static readonly Color defaultBackColor = Color.FromArgb(127, 128, 132);

		Control chartControl;
		BaseInfo currentChart;
		GlobalInfo globalInfo;
		Control pendingHost;
		/// <summary>
		/// Set by moves and resizes only while the form is visible, so the placement done before it
		/// is shown does not count; passed to GlobalInfo.OnClose.
		/// </summary>
		bool sizeChanged;
		bool saveOnClose;
		ILayoutNode chartView;
		bool automationEnabled;
		AutomationStrip automationStrip;
		DockState chartKind;
		/// <summary>
		/// Keeps the glass decision fixed across repeated interface ApplyInfo calls until the
		/// public ApplyInfo clears it.
		/// </summary>
		bool glassApplied;
		ChartLayout chartLayout;
		bool visibleOnce;

		public GlobalInfo CurrentGlobalInfo() { return globalInfo; }

		public bool GetAutomationEnabled() { return automationEnabled; }

		public void SetAutomationEnabled(bool value) { automationEnabled = value; }

		static internal string DescribeForm(ChartForm form) {
			if (form != null)
				return form.Finish();
			return "ValnoVo Creator";
		}

		public virtual string Finish() {
			return "ValnoVo";
		}

		/// <summary>
		/// True only when the form has a border and AppSettings reports DWM composition as enabled.
		/// </summary>
		private bool UseGlassFrame {
			get { return FormBorderStyle != FormBorderStyle.None && AppSettings.DwmCompositionEnabled(); }
		}

		protected virtual void Attach(Control ctl, Rectangle rect)
		{
			// The automation strip is created on the first Attach after automation is enabled and
			// reused afterwards.
			if (automationEnabled && automationStrip == null) {
				automationStrip = new AutomationStrip(this);
				this.Controls.Add(automationStrip);
			}
			chartLayout.Arrange(currentChart, ctl, rect, UseGlassFrame);
		}

		protected override void OnLoad(EventArgs e) {
			base.OnLoad(e);
			if (globalInfo != null)
				globalInfo.LoadDataIfNeeded();
		}

		protected override void OnMove(EventArgs e)
		{
			if (Visible)
				sizeChanged = true;
			base.OnMove(e);
		}

		protected override void OnActivated(EventArgs e)
		{
			base.OnActivated(e);
			// Gives the chart control keyboard focus whenever the window becomes active.
			if (currentChart != null && currentChart.m_control != null)
				currentChart.m_control.Focus();
		}

		override protected void OnClosing(CancelEventArgs e) {
			base.OnClosing(e);

			// If another handler cancelled the close, no settings are saved.
			if (e.Cancel) return;

			if (saveOnClose && globalInfo != null) {
				// OnClose receives whether the user moved or resized the window, along with its
				// location and client size.
				globalInfo.OnClose(sizeChanged, Location, ClientSize);
				globalInfo.RemoveSettings();
			}
		}

		///////////////////////////////////////////////////////////////////////////

		protected override void WndProc(ref Message msg)
		{
			if (msg.Msg == WM_APPCOMMAND)
			{
				// The mask drops the top four bits of the high word, which carry the input device,
				// so 0x8001 and 0x0001 both give command 1 (browser back).
				int command = AppSettings.HighWord(msg.LParam) & 0x0FFF;
				if ((command == APPCOMMAND_BROWSER_BACKWARD) && globalInfo != null && globalInfo.m_currBaseInfo != null)
					globalInfo.m_currBaseInfo.DoCommand(ReadMode.Default);
			}
			// The message always reaches the base handler, including the app command it just acted
			// on.
			base.WndProc(ref msg);
		}

		public void ApplyInfo(BaseInfo info, bool Resize) {
			currentChart = info;
			globalInfo = info.GlobalInfo;
			chartLayout.Info = globalInfo;
			// Registers this form as the chart holder before the sizing below reads the info's
			// settings.
			globalInfo.ChartHolder = this;
			chartControl = info.m_control;

			{
				Size size;
				// Configure mode uses a fixed 800x600 outer size.
				if (globalInfo.Configure) {
					Size = new Size(800, 600);
				}
				else if (currentChart.m_aspectRatio == 0d) {
					size = globalInfo.FormSize;
					if (size.Width == 0 || size.Height == 0)
						size = info.DefaultSize;
					ClientSize = size;
				}
				else {
					ClientSize = globalInfo.FormSize;
				}
			}
			{
				var loc = globalInfo.Location;
				// A location of (-1, -1) means none was saved, and the default start position is
				// kept.
				if (loc.X != -1 || globalInfo.Location.Y != -1) {
					loc = globalInfo.Location;
					var screen = Screen.PrimaryScreen.WorkingArea;
					// Anchor flags measure the offset from the right or bottom edge of the primary
					// working area; with a right edge of 1920, X of 10 and width 400, the left
					// edge becomes 1510. The size must already be set.
					if ((globalInfo.Anchor & ValnoVo.Anchor.TopRight) != 0)
						loc.X = screen.Right - loc.X - Width;
					if ((globalInfo.Anchor & ValnoVo.Anchor.BottomLeft) != 0)
						loc.Y = screen.Bottom - loc.Y - Height;
					Location = loc;
					// Manual keeps Windows from overriding the location just set.
					StartPosition = FormStartPosition.Manual;
				}
			}

			// Clearing both values makes the interface ApplyInfo decide glass again for this
			// chart.
			globalInfo.IsGlass = false;
			glassApplied = false;
			if (!globalInfo.Configure)
				TopMost = globalInfo.TopMost;

			((IChartWindow)this).ApplyInfo(null, false);

			// Places the chart only after the frame style is settled, because the client rectangle
			// depends on it.
			Attach(chartControl, ClientRectangle);

			if (Resize)
				globalInfo.ApplySettings();
		}

		protected override void OnResize(EventArgs e)
		{
			if (Visible)
				sizeChanged = true;
			base.OnResize(e);
		}

		protected override void OnVisibleChanged(EventArgs e)
		{
			base.OnVisibleChanged(e);

			// Applies the saved preset once on first show, since ApplySizes returns early until
			// visibleOnce is set.
			if (!visibleOnce)
			{
				visibleOnce = true;
				if (globalInfo != null && globalInfo.PredefinedSize != PredefinedSize.Large)
					((IChartWindow)this).ApplySizes(globalInfo.PredefinedSize, PredefinedSize.Large, true);
			}
		}

		protected override void OnResizeEnd(EventArgs e)
		{
			base.OnResizeEnd(e);
			if (globalInfo != null && globalInfo.IsGlass)
			{
				// Extends the glass by half the width and height from each edge, so it covers the
				// whole form after every drag-resize.
				int x = Width / 2,
					y = Height / 2;
				AppSettings.ExtendAreaForDwm(this, x, y, x, y);
			}
		}

		/// <summary>
		/// Through the interface, Size means client size, not outer size.
		/// </summary>
		Size IChartWindow.Size {
			get { return ClientSize; }
			set { ClientSize = value; }
		}

		void IChartWindow.Attach(Control ctl, Rectangle rect)
		{
			if (ctl == null)
				ctl = chartControl;
			Attach(ctl, rect);
		}

		private void ResetBaseInfoTransparency(BaseInfo info)
		{
			info.ResetTransparency();
			if (!AppSettings.TransparencySupported())
				TransparencyKey = Color.Empty;
		}

		void IChartWindow.ApplyInfo(BaseInfo info, bool applyPattern)
		{
			// Configure mode leaves the frame, colours and taskbar state unchanged.
			if (globalInfo.Configure)
				return;

			ControlBox = !globalInfo.Floating;

			Color chromeColor = defaultBackColor;
			
			if (info == null)
			{
				info = currentChart;
			}

			if (globalInfo.Floating)
			{
				FormBorderStyle = FormBorderStyle.None;

				// Glass is decided once per ApplyInfo on the form, so later calls keep that result
				// even if the settings change.
				if (!glassApplied)
				{
					glassApplied = true;
					// Glass needs the Glass setting, a chart that accepts transparency, and DWM
					// composition.
					globalInfo.IsGlass = globalInfo.Glass && info.SupportsTransparency(Color.Empty)
						&& AppSettings.DwmCompositionEnabled();
				}

				if (globalInfo.IsGlass)
				{
					var size = Size;
					int x = size.Width / 2,
						y = Size.Height / 2;

					// The glass area shows through black, so the back colour and the chart's
					// transparency colour are both black.
					AppSettings.ExtendAreaForDwm(this, x, y, x, y);
					FormBorderStyle = FormBorderStyle.SizableToolWindow;

					BackColor = Color.Black;
					info.SupportsTransparency(Color.Black);
				}
				else if (globalInfo.NumCharts > 1 && globalInfo.PredefinedSize != PredefinedSize.Small)
				{
					BackColor = chromeColor;
					// With several charts and a non-small preset, the chart's own transparency is
					// reset so that only the grey form background is keyed out.
					ResetBaseInfoTransparency(info);
					TransparencyKey = chromeColor;
				}
				else if (info.SupportsTransparency(chromeColor))
				{
					BackColor = chromeColor;
					TransparencyKey = chromeColor;
				}
			}
			else
			{
				// A non-floating window gets a sizable frame, the default back colour and no chart
				// transparency.
				FormBorderStyle = FormBorderStyle.Sizable;
				ResetBackColor();
				ResetBaseInfoTransparency(info);
			}

			if (applyPattern)
				chartLayout.ApplyPattern(currentChart, UseGlassFrame);

			if (globalInfo.MultiUI != null)
				globalInfo.MultiUI.AdjustButtons();

			ShowInTaskbar = !globalInfo.Floating;
		}

		ILayoutNode IChartWindow.Layout()
		{
			return chartView;
		}

		void IChartWindow.SetLayout(ILayoutNode layout)
		{
			chartView = layout;
		}

		ILayoutNode IChartWindow.GetLayout()
		{
			// When no layout is stored, a new PaginationControl is built on each call and not
			// kept.
			if (chartView != null)
				return chartView;
			return new PaginationControl(globalInfo, this);
		}

		void IChartWindow.SetVisible(bool resize)
		{
			if (!globalInfo.Configure)
			{
				Text = globalInfo.Caption;
				if (resize)
				{
					if (globalInfo.PredefinedSize != PredefinedSize.Large)
						((IChartWindow)this).ApplySizes(globalInfo.PredefinedSize, PredefinedSize.Large, true);
				}
			}
		}

		void IChartWindow.ApplySizes(PredefinedSize oldSize, PredefinedSize newSize, bool isResizing)
		{
			if (!visibleOnce)
				return;

			if (!globalInfo.Configure)
			{
				chartLayout.UpdateLayoutTarget(oldSize, newSize, isResizing);

				var flags = ChartOptions.Grid;
				// Grid is always passed and Labels only while resizing; ApplyPredefined returns
				// the new client size.
				if (isResizing)
					flags |= ChartOptions.Labels;

				Size newClientSize = globalInfo.ApplyPredefined(oldSize, newSize, flags);
				ClientSize = newClientSize;
			}
		}

		void IChartWindow.Refresh()
		{
		}

		void IChartWindow.Invalidate()
		{
			// Repainting is forced only for the Small preset.
			if (globalInfo.PredefinedSize == PredefinedSize.Small)
				Invalidate();
		}

		void IChartWindow.DragTo(PlacementMode mode, BaseInfo info, int newIndex, int oldIndex)
		{
			// Reports an error change for the outgoing item before the chart is switched.
			if (!globalInfo.Configure && oldIndex != -1 && globalInfo.Items[oldIndex].Error != null)
				currentChart.ShowErrorChanged();

			currentChart = info;
			chartControl = currentChart.m_control;

			chartLayout.UpdatePatternGui(info);

			if (currentChart != null && currentChart.m_control != null)
				currentChart.m_control.Focus();

			if (automationStrip != null)
			{
				// Marks the automation strip ready when the chart has no data source or its source
				// has no data.
				if (info.DataSource == null || !info.DataSource.HasData)
					automationStrip.SetReady(true);
			}

			if (globalInfo.Configure)
				return;

			if (globalInfo.Items[newIndex].Error != null)
				currentChart.ShowErrorChanged();

			// The multi-chart UI is dropped once one item or none remains.
			if (globalInfo.Items.Count <= 1)
				globalInfo.MultiUI = null;
		}

		void IChartWindow.Resize(Size size)
		{
			// Enforces the Large-preset minimum; with a minimum of 300x200, a request of 250x400
			// becomes 300x400, and a request that already fits leaves ClientSize untouched.
			Size minimum = globalInfo.ApplyPredefined(globalInfo.PredefinedSize, PredefinedSize.Large, ChartOptions.Empty);
			if (minimum.Width > size.Width || minimum.Height > size.Height)
			{
				size.Width = Math.Max(minimum.Width, size.Width);
				size.Height = Math.Max(minimum.Height, size.Height);
				ClientSize = size;
			}
		}

		void IChartWindow.Finish()
		{
			if (!globalInfo.Configure)
				currentChart.ShowErrorChanged();
		}

		public DockState GetChartKind()
		{
			return chartKind;
		}

		DockState IChartWindow.DockState()
		{
			return GetChartKind();
		}

		public void SetChartKind(DockState value)
		{
			chartKind = value;
		}

		Control IChartWindow.Host()
		{
			return this;
		}

		void IChartWindow.Initialize()
		{
		}

		bool IChartWindow.IsLocked()
		{
			// Locked means the automation strip exists and its Ready button is enabled.
			if (automationStrip == null)
				return false;
			return automationStrip.IsReady();
		}

		void IChartWindow.SetAutoSize(bool value)
		{
			if (automationStrip != null)
				automationStrip.SetReady(value);
		}

		void ILineDrawer.Draw(Point origin, Point offset)
		{
			// Converts origin to screen coordinates, adds the offset, and moves the whole form
			// there.
			Point location = PointToScreen(origin);
			location.Offset(offset);
			Location = location;
		}

		void IChartWindow.Close()
		{
			Close();
		}

		Size IChartWindow.ClientSize { get { return ClientSize; } }

		internal class AutomationStrip : ToolStrip {
			ChartForm owner;
			ToolStripButton readyButton;

			public AutomationStrip(ChartForm owner) {
				this.owner = owner;
				// Sits at -50,-50 with no dock or anchor, so it stays out of view while automation
				// tools find it by its accessible names.
				this.Location = new Point(-50, -50);
				this.AccessibleName = "AutomationHelper";
				this.Dock = DockStyle.None;
				this.Anchor = AnchorStyles.None;
				GripStyle = ToolStripGripStyle.Hidden;
				readyButton = new ToolStripButton();
				readyButton.AccessibleName = "Ready";
				readyButton.Enabled = false;
				Items.Add(readyButton);
			}

			/// <summary>
			/// The Ready state is stored only as the button's Enabled flag.
			/// </summary>
			public bool IsReady() {
				return readyButton.Enabled;
			}

			public void SetReady(bool value) {
				readyButton.Enabled = value;
			}
		}
	}
}
