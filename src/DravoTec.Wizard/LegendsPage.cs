/*
 * Edits the preview chart's legend box: whether it shows, which side it docks to, how its content
 * is laid out and its border style. Init ties the page to chart.LegendBox and fills the border
 * list. LoadState copies the legend's current settings into the controls, and each handler writes
 * its control's value straight back to the legend. Unchecking Show Legend Box hides the legend and
 * disables every other control.
 */
using System;
using System.Windows.Forms;
using DravoTec.WinForms;
using DravoTec.WinForms.Internal;
using DravoTec.Designer;
using System.Drawing;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;

namespace DravoTec.Wizard
{
    [ToolboxItem(false)]
    public partial class LegendsPage : UserControl, IWizardPage
    {
        public LegendsPage()
        {
            SetStyle(ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint, true);
            InitializeComponent();
        }

        #region IWizardPage Members

        Wizard m_wizard;
        internal Chart chart;
        /// <summary>
        /// The legend box, seen as a DockableBar for its visibility, dock side and border.
        /// </summary>
        DockableBar m_dockableBar;

        void IWizardPage.Init(Wizard sender, PageInfo info)
        {
            m_wizard = sender;
            chart = m_wizard.ComponentPreview.Chart;
            m_dockableBar = chart.LegendBox;

            m_position.Font = new Font(Font, FontStyle.Bold);
            // The list width, less a small margin, is split into three columns so the three border
            // styles sit side by side in one row.
            m_listBorderStyle.ColumnWidth = (m_listBorderStyle.Width - Utils.LogicalToPhysical(2)) / 3;
            m_listBorderStyle.ItemHeight = Utils.LogicalToPhysical(23);
            m_listBorderStyle.ImageOffset = Utils.LogicalToPhysical(4);
            // Items are DockBorder values, so SelectedItem casts straight back to DockBorder when
            // the selection changes.
            m_listBorderStyle.Items.Add(DockBorder.Single);
            m_listBorderStyle.Items.Add(DockBorder.Sunken);
            m_listBorderStyle.Items.Add(DockBorder.Edged);
        }

        bool IWizardPage.LoadState(object obj, PageInfo info)
        {
            m_dockSelector.Icon = m_wizard.ComponentPreview.CurrentGalleryIcon;

            // Setting Checked raises CheckedChanged only when the value changes, so the controls
            // are also enabled or disabled directly here.
            m_checkShowLegendBox.Checked = ToolVisible;
            ToolVisibleControlsEnable(ToolVisible);

            // Checking a radio button raises its CheckedChanged, which writes the same layout
            // back. A layout with no case leaves the radio buttons unchanged.
            switch (chart.LegendBox.ContentLayout)
            {
                case ContentLayout.Near:
                    m_radioNear.Checked = true;
                    break;
                case ContentLayout.Far:
                    m_radioFar.Checked = true;
                    break;
                case ContentLayout.Spread:
                    m_radioSpread.Checked = true;
                    break;
                case ContentLayout.Center:
                    m_radioCenter.Checked = true;
                    break;
            }

            m_listBorderStyle.SelectedItem = m_dockableBar.Border;
            // The selector shows all four sides with one partition each, so its anchor is just the
            // legend's dock side.
            m_dockSelector.CurrentAnchor = m_dockableBar.Dock;

            m_position.Text = ToolPosition.ToString();
            return true;
        }

        bool IWizardPage.ValidateNext()
        {
            return true;
        }

        IWizardPage IWizardPage.Next(ref object data, PageInfo info)
        {
            data = null;
            return null;
        }

        #endregion

        protected override void OnPaint(PaintEventArgs e)
        {
            using (Brush backgroundBrush = ShadowedForm.CreateBackgroundBrush(ClientRectangle))
                e.Graphics.FillRectangle(backgroundBrush, e.ClipRectangle); 
        }

        void ToolVisibleControlsEnable(bool visible)
        {
            // The Show Legend Box check box is left out so the legend can always be shown again.
            m_labelPosition.Enabled = visible;
            m_position.Enabled = visible;
            m_dockSelector.Enabled = visible;
            m_labelAlignment.Enabled = visible;
            m_radioNear.Enabled = visible;
            m_radioFar.Enabled = visible;
            m_radioCenter.Enabled = visible;
            m_radioSpread.Enabled = visible;
            m_labelBorder.Enabled = visible;
            m_listBorderStyle.Enabled = visible;
        }

        private void m_checkShowLegendBox_CheckedChanged(object sender, EventArgs e)
        {
            ToolVisible = m_checkShowLegendBox.Checked;
        }

        private void m_RadioPositionChanged(object sender, EventArgs e)
        {
            RadioButton rb = (RadioButton)sender;
            // Any sender that is not Near, Far or Center is taken as Spread. The designer wires
            // all four radio buttons to this handler.
            ContentLayout align = ContentLayout.Near;

            if (rb == m_radioNear)
                align = ContentLayout.Near;
            else if (rb == m_radioFar)
                align = ContentLayout.Far;
            else if (rb == m_radioCenter)
                align = ContentLayout.Center;
            else
                align = ContentLayout.Spread;

            chart.LegendBox.ContentLayout = align;
        }

        bool ToolVisible
        {
            get
            {
                return m_dockableBar.Visible;
            }
            set
            {
                // Legend visibility and the enabled state of the dependent controls are always
                // changed together.
                m_dockableBar.Visible = value;
                ToolVisibleControlsEnable(value);
            }
        }

        DockArea ToolPosition
        {
            get
            {
                return m_dockableBar.Dock;
            }
            set
            {
                m_dockableBar.Dock = value;
                // The label is updated with the dock side so it always names the side in use.
                m_position.Text = value.ToString();
            }
        }

        private void m_listBorderStyle_SelectedIndexChanged(object sender, EventArgs e)
        {
            m_dockableBar.Border = (DockBorder)m_listBorderStyle.SelectedItem;
        }

        private void m_dockSelector_SelectionChanged(object sender, EventArgs e)
        {
            // CurrentAnchor gives a DockArea, which goes through ToolPosition so the position
            // label follows.
            ToolPosition = m_dockSelector.CurrentAnchor;
        }
    }
}
