/*
 * Lets the user pick a gauge type from a row of icons and keeps that choice in step with a
 * GaugeInfo. The selected icon index is read as the integer value of the gauge's GaugeType when
 * the menu helper changes its selection. When the base selector applies a choice, the index is
 * cast back to GaugeType and passed with the gauge to PutGaugeData.
 */
using System;
using DravoTec.Designer.Gauge;
using ValnoVo.Data;
using System.Windows.Forms;
using System.Drawing;
using System.ComponentModel;

namespace ValnoVo.Configuration
{
    partial class GaugeTypeSelector : IconSelector
    {
        private System.ComponentModel.IContainer components = null;

        public GaugeTypeSelector()
        {
            InitializeComponent();
        }

        public GaugeTypeSelector(MenuBuilderHelper info, GaugeInfo gaugeInfo, ColorScheme colorScheme)
            : base(colorScheme)
        {
            InitializeComponent();

            TopGap = 6;

            _info = info;
            _prov = gaugeInfo;

            _info.SelectedIndexChanged += new EventHandler(_info_SelectedIndexChanged);

            this.BackColor = ColorScheme.TasksBackground;

            this.SelectedIndex = (int)_prov.GaugeType;

            // Builds one icon per GaugeType value in Enum.GetValues order, each loaded from the
            // resource manager under "Gauge" plus the value's name; since SelectedIndex is read
            // and written as the integer GaugeType, an icon's position is what PutGaugeData later
            // receives as the type.
            IconSelectorItem[] arr = new IconSelectorItem[4];
            int arrIndex = 0;
            foreach (GaugeType connScope in Enum.GetValues(typeof(GaugeType)))
            {
                string name = "Gauge" + connScope.ToString();
                arr[arrIndex++] = new IconSelectorItem(Resources.ResourceManager, name);
            }
            this.Items = arr;
        }

        public GaugeInfo GetGauge()
        {
            return _prov;
        }

        public void SetGauge(GaugeInfo value)
        {
            _prov = value;
        }

        /// <summary>
        /// Re-reads the type from the current GaugeInfo whenever the helper's selection changes, so
        /// a gauge set through SetGauge shows its type only after that event.
        /// </summary>
        void _info_SelectedIndexChanged(object sender, EventArgs e)
        {
            this.SelectedIndex = (int)_prov.GaugeType;
        }

        protected override void ApplySelection(object sender, EventArgs e)
        {
            _info.PutGaugeData(_prov, (GaugeType)this.SelectedIndex);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.SuspendLayout();
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Name = "GaugeTypePanel";
            this.Size = new Size(274, 343);
            this.ResumeLayout(false);
        }
    }
}
