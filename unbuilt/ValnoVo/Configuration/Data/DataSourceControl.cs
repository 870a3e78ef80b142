/*
 * Wizard page where the user picks one data source type from an icon grid, or ticks a box to skip
 * connecting to data. The constructor builds one icon per PageEntry and preselects the page for
 * the current provider or for the configured default. It disables the PowerShell source when the
 * snap-in is missing. ComputeTargetPage turns the choice into a wizard page number by adding up
 * the Span of the entries before it. The checkbox swaps Next for Finish and, when used, clears the
 * provider.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using ValnoVo.Commands;
using ValnoVo.Data;

namespace ValnoVo.Configuration.Data
{
    internal class DataSourceControl : System.Windows.Forms.UserControl
    {
        ValnoVo.Data.IPropertySheet propertySheet;
        /// <summary>
        /// Kept in the same order as the icon items, so an icon index is also an index into this
        /// array.
        /// </summary>
        PageEntry[] pages;
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.CheckBox m_checkNoData;
        private ValnoVo.Data.IconSelector iconSelector;

        public DataSourceControl()
        {
            InitializeComponent();
        }

        public DataSourceControl(ValnoVo.Data.IPropertySheet propertySheet, PageEntry[] pages)
            : this()
        {
            this.propertySheet = propertySheet;
            this.pages = pages;
            // ReturnValue must be a SourceSetting; otherwise the cast throws.
            SourceSetting gei = (SourceSetting)propertySheet.ReturnValue;
            object provider = gei.Provider;

            ValnoVo.Data.IconSelectorItem[] items = new ValnoVo.Data.IconSelectorItem[pages.Length];
            // An existing provider wins; otherwise the default comes from the DataSettings
            // configuration.
            string key = provider == null ? ConfigReader.GetString("Provider", null, "DataSettings") : provider.GetType().FullName;
            int selectedIndex = 0;
            int firstEnabled = -1;
            for (int i = 0; i < pages.Length; i++)
            {
                ValnoVo.Data.DataSourceItemPage dataSourceItemPage = pages[i].Page;
                items[i] = new ValnoVo.Data.IconSelectorItem(dataSourceItemPage.Name, dataSourceItemPage.Text, dataSourceItemPage.Image, dataSourceItemPage.ImageDisabled);
                // If several pages match the key, the last one is selected.
                if (key == dataSourceItemPage.SourceTypeName)
                    selectedIndex = i;

                if (dataSourceItemPage is PowerShellSourcePage)
                {
                    if (!PowershellHelper.IsSnapInInstalled())
                    {
                        items[i].Enabled = false;
                        // A preselected but disabled PowerShell page gives up the selection so the
                        // fallback below applies.
                        if (selectedIndex == i)
                            selectedIndex = -1;
                    }
                }

                if (firstEnabled == -1 && items[i].Enabled)
                    firstEnabled = i;
            }

            if (selectedIndex == -1)
                selectedIndex = firstEnabled;

            iconSelector.Items = items;
            iconSelector.TitleGap = 1;
            iconSelector.IconGap = 3;
            iconSelector.SelectedIndex = selectedIndex;

            ValnoVo.Data.DPIAwarePaint dpiAware = new ValnoVo.Data.DPIAwarePaint();
            // The designer sets AutoScaleMode to None, so the selector size and checkbox position
            // are rescaled here by hand.
            iconSelector.Size = dpiAware.TransformToSize(480, 260);
            this.m_checkNoData.Location = dpiAware.TransformToPoint(76, 304);

            iconSelector.DoubleClickedItem += new EventHandler(this.OnNextDblClicked);
            this.Controls.Add(this.iconSelector);
            // Index 0 is the top of the z-order, so the selector is drawn above the checkbox.
            this.Controls.SetChildIndex(this.iconSelector, 0);
        }

        void OnNextDblClicked(object sender, EventArgs e)
        {
            this.propertySheet.MoveToPage(ComputeTargetPage());
        }

        /// <summary>
        /// Pages are numbered from 1 after this page. With spans [2,3,1] and the third icon
        /// selected, the result is 1+2+3 = 6.
        /// </summary>
        internal int ComputeTargetPage()
        {
            if (this.m_checkNoData.Checked)
            {
                SourceSetting gei = (SourceSetting)this.propertySheet.ReturnValue;
                // Side effect: choosing no data clears any provider already set on the shared
                // SourceSetting.
                gei.Provider = null;
                return 1;
            }
            int index = 1;
            for (int i = 0; i < this.iconSelector.SelectedIndex; i++)
                index += this.pages[i].Span;
            return index;
        }

        internal bool HasDataSource
        {
            get
            {
                return !this.m_checkNoData.Checked;
            }
        }

        private void OnCheckedChanged(object sender, EventArgs e)
        {
            bool dataSelected = this.HasDataSource;
            this.iconSelector.Enabled = dataSelected;
            // Without a data source there are no further pages, so Finish replaces Next.
            ValnoVo.Data.WizardButtons flags = dataSelected ? ValnoVo.Data.WizardButtons.PSWIZB_NEXT : ValnoVo.Data.WizardButtons.PSWIZB_FINISH;
            this.propertySheet.ShowButton(flags);
            this.propertySheet.EnableButton(flags, true);
        }

        internal Control IconSelectorView
        {
            get
            {
                return iconSelector;
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Several values set here are overwritten by the constructor: IconGap, TitleGap and
        /// SelectedIndex, plus the size and location rescaled for DPI.
        /// </summary>
        private void InitializeComponent()
        {
            this.m_checkNoData = new System.Windows.Forms.CheckBox();
            this.iconSelector = new ValnoVo.Data.IconSelector();
            this.SuspendLayout();
            // 
            // m_checkNoData
            // 
            this.m_checkNoData.AutoSize = true;
            this.m_checkNoData.Location = new System.Drawing.Point(76, 304);
            this.m_checkNoData.Name = "m_checkNoData";
            this.m_checkNoData.Size = new System.Drawing.Size(363, 17);
            this.m_checkNoData.TabIndex = 0;
            this.m_checkNoData.Text = "Do not connect to data at this time. I will configure my data source later.";
            this.m_checkNoData.UseVisualStyleBackColor = true;
            this.m_checkNoData.CheckedChanged += new System.EventHandler(this.OnCheckedChanged);
            // 
            // iconSelector
            // 
            this.iconSelector.SelectedIndex = 0;
            this.iconSelector.IconGap = 1;
            this.iconSelector.Items = null;
            this.iconSelector.Location = new System.Drawing.Point(0, 2);
            this.iconSelector.Name = "m_iconTypes";
            this.iconSelector.Size = new System.Drawing.Size(480, 260);
            this.iconSelector.TabIndex = 1;
            this.iconSelector.TitleGap = 4;
            this.iconSelector.TopGap = 2;
            // 
            // DataSourceControl
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.BackColor = System.Drawing.SystemColors.Window;
            this.Controls.Add(this.iconSelector);
            this.Controls.Add(this.m_checkNoData);
            this.Name = "DataSourceControl";
            this.Size = new System.Drawing.Size(500, 324);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
