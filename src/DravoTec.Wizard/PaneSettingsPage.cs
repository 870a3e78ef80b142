/*
 * Lets the user edit one chart pane in the wizard's live preview chart. Init runs once, then
 * LoadState runs each time the page is shown. LoadState takes a PageListCursor (or null, meaning
 * the main pane), copies the pane's title, proportion and Y axis settings into the controls, and
 * highlights the pane through a PaneHitElement. Each control's event handler writes its change
 * straight back to the pane, so the preview updates as the user types or clicks. Next returns this
 * same page with the cursor moved one item forward until the last pane, and hiding the page clears
 * the highlight.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DravoTec.Designer;
using DravoTec.WinForms;
using DravoTec.WinForms.Internal.Highlight;

namespace DravoTec.Wizard
{
	[ToolboxItem(false)]
	public class PaneSettingsPage : UserControl, IWizardPage
	{
        /// <summary>
        /// A hit-test element with no hit type or context data, used only as a highlight object.
        /// When asked, it places a resolver for its pane into the highlight event arguments and
        /// always reports that highlighting applies.
        /// </summary>
        private sealed class PaneHitElement : DravoTec.WinForms.Internal.IHitTestElement, DravoTec.WinForms.Internal.Highlight.IHighlightObject
        {
            Pane pane;
            Chart chart;

            public PaneHitElement(Pane pane, Chart chart)
            {
                this.chart = chart;
                this.pane = pane;
            }

            object DravoTec.WinForms.Internal.IHitTestElement.ContextData {
                get { return null; }
            }
            HitType DravoTec.WinForms.Internal.IHitTestElement.HitType {
                get { return HitType.Nothing; }
            }

            /// <summary>
            /// The chart and obj parameters are ignored; the resolver is built from the pane and
            /// chart stored at construction.
            /// </summary>
            bool DravoTec.WinForms.Internal.Highlight.IHighlightObject.IsHighlight (Chart chart, object obj, DravoTec.WinForms.Internal.Highlight.HighlightEventArgs e)
            {
                e.Resolver = new PaneHighlightResolver(this.pane, this.chart);
                return true;
            }

        }

        /// <summary>
        /// Decides, for each highlightable chart item, whether it belongs to the stored pane: those
        /// items stay Normal and everything else in the chart is Disabled.
        /// </summary>
        private sealed class PaneHighlightResolver : DravoTec.WinForms.Internal.Highlight.IHighlightResolver
        {
            Pane pane;
            Chart chart;

            public PaneHighlightResolver(Pane pane, Chart chart)
            {
                this.chart = chart;
                this.pane= pane;
            }

            /// <summary>
            /// Equality depends only on the pane reference, so two resolvers for the same pane are
            /// equal even if their charts differ.
            /// </summary>
            public override bool Equals(object obj)
            {
                PaneHighlightResolver res = obj as PaneHighlightResolver;
                if (res == null) return false;
                return this.pane == res.pane;
            }

			public override int GetHashCode()
			{
				return System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(pane);
			}

            /// <summary>
            /// Object values are compared by reference with the pane. For an AxisValue, only Y axes
            /// are judged, by the pane that axis sits in; X axis values fall through to NA. For a
            /// SeriesPoint, the series' Y axis decides: with the main pane being edited, a point
            /// from a series plotted on a Y axis in a second pane is Disabled. Without a chart,
            /// series points also give NA.
            /// </summary>
            HighlightState DravoTec.WinForms.Internal.Highlight.IHighlightResolver.GetState(HighlightType type, object value)
            {
                AxisValue av;
                AxisY ax;
                switch(type)
                {
                    case HighlightType.Object:
                        if (value == pane) return HighlightState.Normal;
                        return HighlightState.Disabled;

                    case HighlightType.AxisValue:
                        // For this highlight type the value must be an AxisValue; the direct cast
                        // throws for any other type.
                        av = (AxisValue)value;
                        if (av.Axis is AxisY) {
                            ax = (AxisY) av.Axis;
                            if (ax.Pane == pane) return HighlightState.Normal;
                            return HighlightState.Disabled;
                        }
                        break;

                    case HighlightType.SeriesPoint:
                        if (chart != null) {
                            // The value must be a SeriesPointInfo; its Series index selects the
                            // series whose Y axis pane is compared.
                            SeriesPointInfo spi = value as SeriesPointInfo;
                            if (chart.Series[spi.Series].AxisY.Pane == pane) return HighlightState.Normal;
                            return HighlightState.Disabled;
                        }
                        break;
                }
                return HighlightState.NA;
            }

            /// <summary>
            /// Reports support for exactly the three types that GetState judges.
            /// </summary>
            Highlightable DravoTec.WinForms.Internal.Highlight.IHighlightResolver.CanHighlight(HighlightType type, object value)
            {
                if (type != HighlightType.AxisValue && type != HighlightType.Object && type != HighlightType.SeriesPoint) return Highlightable.Unsupported;
                return Highlightable.Supported;
            }
            /// <summary>
            /// Key events are not handled, so false is returned and the manager's default handling
            /// applies.
            /// </summary>
            bool DravoTec.WinForms.Internal.Highlight.IHighlightResolver.OnKey(bool down, KeyEventArgs e)
            {
                return false;
            }

            HighlightingEventArgs DravoTec.WinForms.Internal.Highlight.IHighlightResolver.GetHighlightingEventArgs()
            {
                return null;
            }
        }

        IContainer components;
        Wizard wizard;
        /// <summary>
        /// The preview chart from the wizard; every edit on this page is applied to it directly.
        /// </summary>
        Chart           m_Chart;
        /// <summary>
        /// The pane being edited; LoadState must set it before any control event handler runs,
        /// because every handler writes to it.
        /// </summary>
        Pane            m_Pane;
        /// <summary>
        /// The cursor received by LoadState; it stays null when the page was loaded without one,
        /// and then Next ends the sequence.
        /// </summary>
        PageListCursor state;
        private Label lblMain;
        Label m_lblPaneTitle;
        TextBox m_txtPaneTitle;
        private EmbeddedScrollBar m_paneProportion;
        private Label m_lblProportion;
        private Label m_lblProportionValue;
        private CheckBox m_chkShowAxis;
        private Label m_lblAxisLocation;
        private Label m_labelLocation;
        private DockedSelector m_dockSelector;
        private TextBox m_txtAxisTitle;
        private GridLinePanel m_gridLineCtrl;
        private Label m_lblAxisTitle;

		public PaneSettingsPage()
		{
			InitializeComponent();
		}

		/// <summary>
		/// The brush spans the full client rectangle while only the clip area is filled, so a
		/// partial repaint paints the same background as a full repaint would. The using block
		/// disposes the brush.
		/// </summary>
		protected override void OnPaint(PaintEventArgs e)
		{
            using(Brush b = ShadowedForm.CreateBackgroundBrush(ClientRectangle))
                e.Graphics.FillRectangle(b, e.ClipRectangle);
		}


        
		/// <summary>
		/// Overrides the slider settings left by InitializeComponent (vertical, zero items), so
		/// this must run before LoadState sets the slider value. Slider value v always stands for
		/// proportion v + 1 in this class.
		/// </summary>
		void IWizardPage.Init(Wizard wizard, PageInfo info)
        {
            this.wizard = wizard;
			m_Chart = this.wizard.ComponentPreview.Chart;
            // One bold font is built from the page font and shared by the location and proportion
            // value labels.
            Font font = new Font(this.Font, FontStyle.Bold);
            m_labelLocation.Font = font;
            m_lblProportionValue.Font = font;
            m_paneProportion.Horizontal = true;
            m_paneProportion.TotalItems = 20;
            m_paneProportion.ItemsPerPage = 1;
        }

        /// <summary>
        /// Always returns true. Every pane property is written to its control before the highlight
        /// is requested.
        /// </summary>
        bool IWizardPage.LoadState(object state, PageInfo info)
		{
            m_dockSelector.Icon = wizard.ComponentPreview.CurrentGalleryIcon;
            if (state != null) {
                this.state = (PageListCursor)state;
                m_Pane = (Pane)this.state.Current;
                // On the last item Next is disabled: with three panes, Index 2 gives 2 + 1 == 3.
                if (this.state.Index + 1 == this.state.Items.Count) 
                    info.NextEnabled = PageInfo.Next.No;
                else
                    info.NextEnabled = PageInfo.Next.Yes;
            }
            else {
                this.state = null;
                m_Pane = m_Chart.MainPane;
            }

            // IndexOf gives -1 for a pane not in the chart's Panes collection; then the default
            // title stays null and the header keeps its previous text.
            int index = m_Chart.Panes.IndexOf(m_Pane);
            string title = null;
            if (index > -1) {
                title = GetPaneName((index));
                // Index 1 gives the header "Pane 2 Settings".
                lblMain.Text = GetPaneName((index)) + " Settings";
            }

                string paneTitle = m_Pane.Title.Text;
                // Clearing first makes TextChanged fire even when the box already holds the same
                // string from the previous pane, so the handler always writes the value into the
                // pane. The pane title is briefly empty in between.
                m_txtPaneTitle.Text = null;
                if(!string.IsNullOrEmpty(paneTitle)) m_txtPaneTitle.Text = paneTitle;
                else {
                    // An empty pane title gets the default name, both in the box and on the pane
                    // itself.
                    m_txtPaneTitle.Text = title;
                    m_Pane.Title.Text = title;
                }
            
			// The (int) cast drops any fraction. A proportion of 3 gives slider value 2 and the
			// label "3", matching the v + 1 mapping in OnScroll.
			m_paneProportion.Value = (int)(m_Pane.Proportion) - 1;
            m_lblProportionValue.Text = ((int)m_Pane.Proportion).ToString();

            AxisY yAxis = m_Pane.AxisY;

            // Dependent axis controls are enabled or disabled before the check box is set, because
            // setting Checked can raise OnCheckedChanged.
            ShowControlsByVisibility(yAxis.Visible);
            m_chkShowAxis.Checked = yAxis.Visible;
            // Hands the axis's grid-line settings to the grid panel.
            m_gridLineCtrl.SetGrids(yAxis.Grids);

            // Near is shown as Left, and any other position is shown as Right. The same mapping
            // sets the dock selector's anchor.
            m_labelLocation.Text = yAxis.Position == AxisPosition.Near ? "Left" : "Right";
            m_dockSelector.CurrentAnchor = yAxis.Position == AxisPosition.Near ? DockArea.Left : DockArea.Right;
            string yTitle = yAxis.Title.Text;

            // Same clearing step as for the pane title: it forces TextChanged, so the axis title
            // is written back even when the text is unchanged.
            m_txtAxisTitle.Text = null;
            m_txtAxisTitle.Text = yTitle;

            // The resolver made by this element keeps the pane's own items Normal and disables all
            // other items, so the preview shows which pane is being edited.
            PaneHitElement pho = new PaneHitElement(m_Pane, m_Chart);

            DravoTec.WinForms.Internal.Highlight.IHighlightManager managerInterface = m_Chart.Highlight;
            managerInterface.ShowHighlightedObject (pho, System.Windows.Forms.MouseButtons.Left);

            return (true);
		}

		/// <summary>
		/// There is nothing to validate, because every edit has already been applied to the chart.
		/// </summary>
		bool IWizardPage.ValidateNext()
		{
			return true;
		}

        /// <summary>
        /// Returns this same page with a new cursor one item further over the same list: with three
        /// items and Index 0, the next cursor has Index 1. With no cursor, or on the last item, it
        /// clears the state and returns null, which ends the sequence.
        /// </summary>
        IWizardPage IWizardPage.Next(ref object state, PageInfo info)
        {
            if (this.state != null && this.state.Index + 1 < this.state.Items.Count)
            {
                state = new PageListCursor(this.state.Items, this.state.Index + 1);
                return this;
            }
            state = null;
            return null;
        }

        /// <summary>
        /// Turns a zero-based pane index into a one-based display name, except index 0, which is
        /// "Main Pane": index 2 gives "Pane 3".
        /// </summary>
        private string GetPaneName(int index)
        {
            return index == 0 ? "Main Pane" : string.Format("Pane {0}", index + 1);
        }

        /// <summary>
        /// The show-axis check box itself is left out, so it stays enabled and the axis can be
        /// turned back on.
        /// </summary>
        void ShowControlsByVisibility(bool visible)
        {
            m_txtAxisTitle.Enabled = m_lblAxisTitle.Enabled = visible;
            m_gridLineCtrl.Enabled = visible;
            m_lblAxisLocation.Enabled = m_labelLocation.Enabled = visible;
            m_dockSelector.Enabled = visible;
        }

        /// <summary>
        /// The Left anchor maps to Near and any other anchor to Far. The label is then read back
        /// from the axis, so it shows the position actually stored.
        /// </summary>
        void OnSelectionChanged(object sender, EventArgs e)
        {
            m_Pane.AxisY.Position = m_dockSelector.CurrentAnchor == DockArea.Left ? AxisPosition.Near : AxisPosition.Far;
            m_labelLocation.Text = m_Pane.AxisY.Position == AxisPosition.Near ? "Left" : "Right";            
        }

        /// <summary>
        /// Sets the axis's visibility from the check box state, then
        /// enables or disables the dependent controls to match.
        /// </summary>
        void OnCheckedChanged(object sender, EventArgs e)
        {
            m_Pane.AxisY.Visible = m_chkShowAxis.Checked;
            ShowControlsByVisibility(m_Pane.AxisY.Visible);
        }
		
		/// <summary>
		/// Writes on every change of the text, so the preview title follows each keystroke.
		/// </summary>
		void m_txtPaneTitle_TextChanged(object sender, EventArgs e)
		{
			m_Pane.Title.Text = m_txtPaneTitle.Text;
		}

        private void m_txtAxisTitle_TextChanged(object sender, EventArgs e)
        {
            m_Pane.AxisY.Title.Text = m_txtAxisTitle.Text;
        }

        /// <summary>
        /// Slider value v is stored as proportion v + 1: value 4 gives proportion 5. Since the
        /// slider starts at 0, the smallest proportion written is 1.
        /// </summary>
        void OnScroll(object sender, EventArgs e)
        {
            m_Pane.Proportion = m_paneProportion.Value + 1;
            m_lblProportionValue.Text = (m_paneProportion.Value + 1).ToString();
        }

        /// <summary>
        /// When the page is shown, focus goes to the pane title box. When it is hidden, the pane
        /// highlight set in LoadState is cleared from the chart.
        /// </summary>
        void OnVisibleChanged (object sender, EventArgs e)
        {
            if (Visible) {
                m_txtPaneTitle.Select();
            }
            else {
                DravoTec.WinForms.Internal.Highlight.IHighlightManager managerInterface = m_Chart.Highlight;
                managerInterface.ClearHighlight (this);
            }
        }

        #region code Dispose
        /// <summary>
        /// The components container, when present, is disposed only on explicit disposal, before
        /// the base class releases the control.
        /// </summary>
        protected override void Dispose (bool disposing)
        {
            if (disposing) {
                if (components != null) {
                    components.Dispose ();
                }
            }
            base.Dispose (disposing);
        }
        #endregion

        #region code InitializeComponent
        /// <summary>
        /// Builds the fixed layout. The four separators are 1-pixel-high labels filled with the
        /// dark control color, kept as locals because no code uses them later. Event handlers are
        /// attached only after each control's initial value is set, so those values do not fire
        /// handlers while m_Pane is still null.
        /// </summary>
        private void InitializeComponent ()
        {
            this.lblMain = new System.Windows.Forms.Label();
            this.m_lblPaneTitle = new System.Windows.Forms.Label();
            this.m_txtPaneTitle = new System.Windows.Forms.TextBox();
            this.m_paneProportion = new DravoTec.Wizard.EmbeddedScrollBar();
            this.m_lblProportionValue = new System.Windows.Forms.Label();
            this.m_lblProportion = new System.Windows.Forms.Label();
            this.m_chkShowAxis = new System.Windows.Forms.CheckBox();
            this.m_labelLocation = new System.Windows.Forms.Label();
            this.m_lblAxisLocation = new System.Windows.Forms.Label();
            this.m_txtAxisTitle = new System.Windows.Forms.TextBox();
            this.m_lblAxisTitle = new System.Windows.Forms.Label();
            this.m_gridLineCtrl = new DravoTec.Wizard.GridLinePanel();
            this.m_dockSelector = new DravoTec.Wizard.DockedSelector();
            System.Windows.Forms.Label separator1 = new System.Windows.Forms.Label();
            System.Windows.Forms.Label label3 = new System.Windows.Forms.Label();
            System.Windows.Forms.Label label5 = new System.Windows.Forms.Label();
            System.Windows.Forms.Label label7 = new System.Windows.Forms.Label();
            // Layout is suspended while the controls are positioned and added, and resumed once at
            // the end.
            this.SuspendLayout();            
            // separator1
            separator1.BackColor = System.Drawing.SystemColors.ControlDark;
            separator1.Location = new System.Drawing.Point(4, 32);
            separator1.Margin = new System.Windows.Forms.Padding(3, 1, 3, 2);
            separator1.Name = "separator1";
            separator1.Size = new System.Drawing.Size(266, 1);
            separator1.TabIndex = 1;
            // lblMain
            this.lblMain.AutoSize = true;
            this.lblMain.BackColor = System.Drawing.Color.Transparent;
            this.lblMain.Location = new System.Drawing.Point(7, 9);
            this.lblMain.Name = "m_lblMain";
            this.lblMain.Size = new System.Drawing.Size(81, 13);
            this.lblMain.TabIndex = 0;
            this.lblMain.Text = "Pane 1 Settings:";
            // m_lblPaneTitle
            this.m_lblPaneTitle.AutoSize = true;
            this.m_lblPaneTitle.BackColor = System.Drawing.Color.Transparent;
            this.m_lblPaneTitle.Location = new System.Drawing.Point(7, 41);
            this.m_lblPaneTitle.Name = "m_lblPaneTitle";
            this.m_lblPaneTitle.Size = new System.Drawing.Size(26, 13);
            this.m_lblPaneTitle.TabIndex = 2;
            this.m_lblPaneTitle.Text = "Title:";
            // m_txtPaneTitle
            this.m_txtPaneTitle.Location = new System.Drawing.Point(59, 38);
            this.m_txtPaneTitle.Margin = new System.Windows.Forms.Padding(3, 1, 3, 3);
            this.m_txtPaneTitle.Name = "m_txtPaneTitle";
            this.m_txtPaneTitle.Size = new System.Drawing.Size(206, 20);
            this.m_txtPaneTitle.TabIndex = 3;
            this.m_txtPaneTitle.TextChanged += new System.EventHandler(this.m_txtPaneTitle_TextChanged);
            // m_paneProportion
            this.m_paneProportion.Cursor = System.Windows.Forms.Cursors.Hand;
            // These slider values are placeholders; Init replaces them with a horizontal, 20-item
            // setup.
            this.m_paneProportion.Horizontal = false;
            this.m_paneProportion.ItemsPerPage = 0;
            this.m_paneProportion.Location = new System.Drawing.Point(71, 70);
            this.m_paneProportion.Margin = new System.Windows.Forms.Padding(1, 1, 3, 3);
            this.m_paneProportion.Name = "m_paneProportion";
            this.m_paneProportion.Size = new System.Drawing.Size(161, 20);
            this.m_paneProportion.TabIndex = 6;
            this.m_paneProportion.TotalItems = 0;
            this.m_paneProportion.Value = 0;
            this.m_paneProportion.Scroll += new System.EventHandler(this.OnScroll);
            // label3
            label3.BackColor = System.Drawing.SystemColors.ControlDark;
            label3.Location = new System.Drawing.Point(6, 64);
            label3.Margin = new System.Windows.Forms.Padding(3, 1, 3, 1);
            label3.Name = "label3";
            label3.Size = new System.Drawing.Size(266, 1);
            label3.TabIndex = 4;
            // m_lblProportionValue
            this.m_lblProportionValue.AutoSize = true;
            this.m_lblProportionValue.BackColor = System.Drawing.Color.Transparent;
            this.m_lblProportionValue.Location = new System.Drawing.Point(248, 72);
            this.m_lblProportionValue.Margin = new System.Windows.Forms.Padding(3, 0, 3, 3);
            this.m_lblProportionValue.Name = "m_lblProportionValue";
            this.m_lblProportionValue.Size = new System.Drawing.Size(15, 13);
            this.m_lblProportionValue.TabIndex = 9;
            // Placeholder text; LoadState replaces it with the pane's proportion.
            this.m_lblProportionValue.Text = "20";
            // label5
            label5.BackColor = System.Drawing.SystemColors.ControlDark;
            label5.Location = new System.Drawing.Point(4, 95);
            label5.Margin = new System.Windows.Forms.Padding(3, 1, 3, 2);
            label5.Name = "label5";
            label5.Size = new System.Drawing.Size(266, 1);
            label5.TabIndex = 7;
            // m_lblProportion
            this.m_lblProportion.AutoSize = true;
            this.m_lblProportion.BackColor = System.Drawing.Color.Transparent;
            this.m_lblProportion.Location = new System.Drawing.Point(7, 72);
            this.m_lblProportion.Margin = new System.Windows.Forms.Padding(3, 3, 1, 3);
            this.m_lblProportion.Name = "m_lblProportion";
            this.m_lblProportion.Size = new System.Drawing.Size(54, 13);
            this.m_lblProportion.TabIndex = 5;
            this.m_lblProportion.Text = "Proportion:";
            // m_chkShowAxis
            this.m_chkShowAxis.AutoSize = true;
            this.m_chkShowAxis.BackColor = System.Drawing.Color.Transparent;
            // Set before CheckedChanged is attached, so this initial value does not toggle any
            // axis.
            this.m_chkShowAxis.Checked = true;
            this.m_chkShowAxis.CheckState = System.Windows.Forms.CheckState.Checked;
            this.m_chkShowAxis.Location = new System.Drawing.Point(8, 103);
            this.m_chkShowAxis.Name = "m_chkShowAxis";
            this.m_chkShowAxis.Size = new System.Drawing.Size(81, 17);
            this.m_chkShowAxis.TabIndex = 8;
            this.m_chkShowAxis.Text = "Show Y Axis";
            this.m_chkShowAxis.UseVisualStyleBackColor = false;
            this.m_chkShowAxis.CheckedChanged += new System.EventHandler(this.OnCheckedChanged);
            // m_labelLocation
            this.m_labelLocation.AutoSize = true;
            this.m_labelLocation.BackColor = System.Drawing.Color.Transparent;
            this.m_labelLocation.Location = new System.Drawing.Point(91, 162);
            this.m_labelLocation.Name = "m_labelLocation";
            this.m_labelLocation.Size = new System.Drawing.Size(21, 13);
            this.m_labelLocation.TabIndex = 12;
            this.m_labelLocation.Text = "Left";
            // m_lblAxisLocation
            this.m_lblAxisLocation.AutoSize = true;
            this.m_lblAxisLocation.BackColor = System.Drawing.Color.Transparent;
            this.m_lblAxisLocation.Location = new System.Drawing.Point(9, 162);
            this.m_lblAxisLocation.Name = "m_lblAxisLocation";
            this.m_lblAxisLocation.Size = new System.Drawing.Size(69, 13);
            this.m_lblAxisLocation.TabIndex = 11;
            this.m_lblAxisLocation.Text = "Axis Location:";
            // label7
            label7.BackColor = System.Drawing.SystemColors.ControlDark;
            label7.Location = new System.Drawing.Point(4, 226);
            label7.Margin = new System.Windows.Forms.Padding(3, 0, 3, 1);
            label7.Name = "label7";
            label7.Size = new System.Drawing.Size(266, 1);
            label7.TabIndex = 14;
            // m_txtAxisTitle
            this.m_txtAxisTitle.Location = new System.Drawing.Point(62, 130);
            this.m_txtAxisTitle.Margin = new System.Windows.Forms.Padding(1, 1, 3, 0);
            this.m_txtAxisTitle.Name = "m_txtAxisTitle";
            this.m_txtAxisTitle.Size = new System.Drawing.Size(203, 20);
            this.m_txtAxisTitle.TabIndex = 10;
            this.m_txtAxisTitle.TextChanged += new System.EventHandler(this.m_txtAxisTitle_TextChanged);
            // m_lblAxisTitle
            this.m_lblAxisTitle.AutoSize = true;
            this.m_lblAxisTitle.BackColor = System.Drawing.Color.Transparent;
            this.m_lblAxisTitle.Location = new System.Drawing.Point(8, 133);
            this.m_lblAxisTitle.Margin = new System.Windows.Forms.Padding(3, 3, 1, 3);
            this.m_lblAxisTitle.Name = "m_lblAxisTitle";
            this.m_lblAxisTitle.Size = new System.Drawing.Size(48, 13);
            this.m_lblAxisTitle.TabIndex = 9;
            this.m_lblAxisTitle.Text = "Axis Title:";
            // m_gridLineCtrl
            this.m_gridLineCtrl.Location = new System.Drawing.Point(8, 232);
            this.m_gridLineCtrl.Margin = new System.Windows.Forms.Padding(3, 0, 3, 1);
            this.m_gridLineCtrl.Name = "m_gridLineCtrl";
            this.m_gridLineCtrl.Size = new System.Drawing.Size(262, 58);
            this.m_gridLineCtrl.TabIndex = 16;
            // m_dockSelector
            this.m_dockSelector.Location = new System.Drawing.Point(193, 155);
            this.m_dockSelector.Margin = new System.Windows.Forms.Padding(3, 1, 3, 1);
            this.m_dockSelector.Name = "m_dockSelector";
            this.m_dockSelector.Partitions = 1;
            this.m_dockSelector.Size = new System.Drawing.Size(77, 64);
            this.m_dockSelector.TabIndex = 13;
            // Only Left and Right anchors are offered, matching the two axis positions that
            // OnSelectionChanged maps to Near and Far.
            this.m_dockSelector.VisibleAnchors = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            this.m_dockSelector.SelectionChanged += new System.EventHandler(this.OnSelectionChanged);
            // PaneSettingsPage
            this.BackColor = System.Drawing.SystemColors.Control;
            this.Controls.Add(this.m_lblAxisTitle);
            this.Controls.Add(this.m_txtAxisTitle);
            this.Controls.Add(this.m_gridLineCtrl);
            this.Controls.Add(label7);
            this.Controls.Add(this.m_labelLocation);
            this.Controls.Add(this.m_lblAxisLocation);
            this.Controls.Add(this.m_chkShowAxis);
            this.Controls.Add(this.m_lblProportion);
            this.Controls.Add(label5);
            this.Controls.Add(this.m_lblProportionValue);
            this.Controls.Add(label3);
            this.Controls.Add(this.m_paneProportion);
            this.Controls.Add(this.m_txtPaneTitle);
            this.Controls.Add(this.m_lblPaneTitle);
            this.Controls.Add(this.lblMain);
            this.Controls.Add(separator1);
            this.Controls.Add(this.m_dockSelector);
            this.Location = new System.Drawing.Point(13, 12);
            this.Name = "PaneSettingsPage";
            this.Size = new System.Drawing.Size(274, 310);
            // Drives focus on show and clearing the highlight on hide.
            this.VisibleChanged += new System.EventHandler(this.OnVisibleChanged);
            this.ResumeLayout(false);
            // Applies the layout that was suspended at the start without forcing a second pass for
            // the child controls.
            this.PerformLayout();

        }
        #endregion
    }
}
