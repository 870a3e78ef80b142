/*
 * Shows the data source entries as icons, preselects the entry whose SourceTypeName matches the
 * current provider type, and turns the chosen icon into a wizard page number. A check box lets the
 * user skip data; this disables the icons and swaps Next for Finish. The sheet and entries must be
 * the ones DataSourcePropertyPage used when adding pages, because the page numbers are sums of the
 * entries' PageCount values.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using ValnoVo.Data;

namespace ValnoVo.Configuration.Data
{
	internal partial class DataSourceControl : UserControl
	{
		private IPropertySheet propertySheet;
		private DataSourceEntry[] entries;

		public DataSourceControl()
		{
			this.InitializeComponent();
		}

		public DataSourceControl(IPropertySheet sheet, DataSourceEntry[] entries)
			: this()
		{
			propertySheet = sheet;
			this.entries = entries;

			// The cast requires the sheet's ReturnValue to be a GadgetSelection; its DataSource
			// holds the current provider object, or null.
			GadgetSelection settings = (GadgetSelection)(sheet.ReturnValue);
			object providerInstance = settings.DataSource;

			IconSelectorItem[] items = new IconSelectorItem[this.entries.Length];

			// When not empty, the dynamically created object should match the following type.
			string matchingTypeName = providerInstance == null ? AppHelpers.ReadUserSetting("Provider", null, "DataSettings") : providerInstance.GetType().FullName;

			int selectedIndex = 0;
			int firstEnabledIndex = -1;

			for (int i = 0; i < this.entries.Length; i++)
			{
				DataSourceItemPage page = this.entries[i].Page;
				items[i] = new IconSelectorItem(page.Name, page.Text, page.Image, page.ImageDisabled);

				// First one is selected at first, unless matching is found.
				if (matchingTypeName == page.SourceTypeName)
				{
					// A later matching entry replaces an earlier one.
					selectedIndex = i;
				}

				// The PowerShell source is only available when PowerShell is supported.
				if (page is PowerShellSourcePage && !Commands.CommandSupport.IsPowerShellAvailable())
				{
					items[i].Enabled = false;

					// If it's disabled and selected, another one needs to be selected.
					if (selectedIndex == i)
					{
						// -1 asks for the fallback below, unless a later entry still matches.
						selectedIndex = -1;
					}
				}

				if (firstEnabledIndex == -1 && items[i].Enabled)
				{
					firstEnabledIndex = i;
				}
			}

			// Validate selected index again
			if (selectedIndex == -1)
			{
				// If no item is enabled, firstEnabledIndex is still -1 and -1 is passed on as
				// SelectedIndex.
				selectedIndex = firstEnabledIndex;
			}

			m_iconTypes.Items = items;
			this.m_iconTypes.TitleGap = 1;
			this.m_iconTypes.IconGap = 3;
			this.m_iconTypes.SelectedIndex = selectedIndex;

			// The designer's fixed size and location are replaced with values scaled for the
			// display DPI.
			DPIAwarePaint paint = new DPIAwarePaint();
			this.m_iconTypes.Size = paint.TransformToSize(480, 260);
			this.m_checkNoData.Location = paint.TransformToPoint(76, 304);

			this.m_iconTypes.DoubleClickedItem += new EventHandler(this.IconTypes_DoubleClickedItem);

			this.Controls.Add(this.m_iconTypes);
			// Index 0 puts the icon selector in front of the check box in z-order.
			this.Controls.SetChildIndex(this.m_iconTypes, 0);
		}

		// Double-clicking a item is as good as going to next page
		void IconTypes_DoubleClickedItem(object sender, EventArgs e)
		{
			propertySheet.MoveToPage(this.GetNextPage());
		}

		/// <summary>
		/// Returns 1 plus the pages of every entry before the selected one, so PageCounts of 2, 1
		/// and 3 with the third entry selected give 1 + 2 + 1 = 4. When data is skipped, the
		/// selection's DataSource is cleared and 1 is returned.
		/// </summary>
		internal int GetNextPage()
		{
			if (m_checkNoData.Checked)
			{
				GadgetSelection selection = (GadgetSelection)propertySheet.ReturnValue;
				selection.DataSource = null;
				return 1;
			}

			int num = 1;
			for (int i = 0; i < m_iconTypes.SelectedIndex; i++)
			{
				num += entries[i].PageCount;
			}
			return num;
		}

		internal bool ConnectsToData
		{
			get
			{
				return !m_checkNoData.Checked;
			}
		}

		void CheckNoData_CheckedChanged(object sender, EventArgs e)
		{
			bool connects = this.ConnectsToData;

			this.m_iconTypes.Enabled = connects;

			// This must agree with DataSourcePropertyPage.Buttons, which applies the same
			// ConnectsToData test.
			PSWIZB flag = connects ? PSWIZB.PSWIZB_NEXT : PSWIZB.PSWIZB_FINISH;
			propertySheet.ShowButton(flag);
			propertySheet.EnableButton(flag, true);
		}

		internal Control IconSelectorControl
		{
			get
			{
				return m_iconTypes;
			}
		}
	}
}
