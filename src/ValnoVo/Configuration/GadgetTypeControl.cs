/*
 * Shows a grid of six gadget types as icons, each tagged with a short type string such as "Chart"
 * or "Map", and reports the chosen tag back to the wizard page that hosts it. GetSelectedType
 * reads the tag of the selected item. Double-clicking an item moves the property sheet passed to
 * the second constructor to page 1. The parameterless constructor builds and adds the selector,
 * and the second constructor then stores the sheet.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Security.Permissions;
using ValnoVo.Data;

namespace ValnoVo.Configuration
{
    internal class GadgetTypeControl : UserControl
    {
        private IconSelector _iconSelector;
        private IPropertySheet _propertyList;
        private System.ComponentModel.IContainer components;

        public GadgetTypeControl() : base()
        {
            this.InitializeComponent();
            // create the list of possible gadget types
            _iconSelector = new IconSelector();
            _iconSelector.Items = new IconSelectorItem[]
            {
                new IconSelectorItem(Resources.ResourceManager, "NewChart", "Chart") { Tag = "Chart" },
                new IconSelectorItem(Resources.ResourceManager, "NewRadial", "GaugeRadial") { Tag = "Radial" },
                new IconSelectorItem(Resources.ResourceManager, "NewVertical", "GaugeVertical") { Tag = "Vertical" },
                new IconSelectorItem(Resources.ResourceManager, "NewHorizontal", "GaugeHorizontal") { Tag = "Horizontal" },
                new IconSelectorItem(Resources.ResourceManager, "NewDigitalPanel", "GaugeDigital") { Tag = "Digital" },
                new IconSelectorItem(Resources.ResourceManager, "NewMap", "Map") { Tag = "Map" }
            };

            _iconSelector.Location = new Point(0, 0);
            // The 480 by 324 size goes through DPIAwarePaint.TransformToSize, unlike the fixed
            // designer size of the control itself.
            _iconSelector.Size = new DPIAwarePaint().TransformToSize(480, 324);
            _iconSelector.TitleGap = 1;
            _iconSelector.IconGap = 3;
            _iconSelector.DoubleClickedItem += OnDoubleClick;

            Controls.Add(_iconSelector);
        }

        /// <summary>
        /// Chains to the parameterless constructor, so the selector already exists when the sheet
        /// is stored.
        /// </summary>
        public GadgetTypeControl(IPropertySheet iPropertySheet) : this()
        {
            _propertyList = iPropertySheet;
        }

        public string GetSelectedType()
        {
            // Returns the Tag string set in the constructor rather than the resource or caption,
            // e.g. "Radial" for the second item.
            return _iconSelector.Items[_iconSelector.SelectedIndex].Tag.ToString();
        }

        internal Control GetSelectorControl()
        {
            return _iconSelector;
        }

        private void OnDoubleClick(object sender, EventArgs e)
        {
            // Page 1 is the same index that GadgetTypePage.GetNext returns.
            _propertyList.MoveToPage(1);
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
            // 
            // GadgetTypeControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Name = "GadgetTypeControl";
            this.Size = new System.Drawing.Size(500, 324);
            this.ResumeLayout(false);

        }
    }
}
