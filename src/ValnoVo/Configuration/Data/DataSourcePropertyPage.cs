/*
 * Builds the list of data source entries from a wizard XML file under the application path, or
 * from three built-in pages if that fails, and lets each entry add its own follow-up pages to the
 * sheet. The number of pages each entry adds is stored on it, and DataSourceControl uses those
 * counts to pick the next page. BuildContent must run before GetNext and PageControl, since both
 * read the control it creates.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using ValnoVo.Data;
using System.Drawing;
using System.Reflection;
using System.IO;

namespace ValnoVo.Configuration.Data
{
	internal class DataSourcePropertyPage : PropertyPage
	{
		private DataSourceControl dataSourceControl;
		private DataSourceEntry[] entries;

		public override void AddPages(IPropertySheet sheet)
		{
			base.AddPages(sheet);

			// This is set only when the file yielded at least one entry.
			bool loaded = false;
			string wizardFile = Path.Combine(Settings.AppPath, @"Wizard\ValnoVo.Data.Wizard.xml");

			if (File.Exists(wizardFile))
			{
				try
				{
					XmlPersistReader wizardReader = new XmlPersistReader(wizardFile, true);
					if (wizardReader.EnterChild("PropertyPages"))
					{
						int count = wizardReader.ChildCount();

						if (count > 0)
						{
							string typeName = null;
							entries = new DataSourceEntry[count];
							for (int i = 0; i < count; i++)
							{
								wizardReader.EnterChildAt(i);
								wizardReader.SetUsingAttributes(true);
								((IPersistWrapper)wizardReader).Serialize("Type", ref typeName);
								wizardReader.SetUsingAttributes(false);

								// Type.GetType without an assembly name searches only this
								// assembly and mscorlib. An unknown type, a missing parameterless
								// constructor or a class that is not a DataSourceItemPage throws,
								// and the catch leaves the half-built array to be replaced below.
								Type type = Type.GetType(typeName);
								ConstructorInfo info = type.GetConstructor(Type.EmptyTypes);

								// The page class is also the builder of the overall filter.
								DataSourceItemPage page = (DataSourceItemPage)(info.Invoke(null));

								IPersistableWrapper persist = page as IPersistableWrapper;
								if (persist != null)
								{
									persist.Serialize(false, (IPersistWrapper)wizardReader);
								}

								entries[i] = new DataSourceEntry(page);

								wizardReader.PopState();
							}

							loaded = true;
						}
					}
				}
				catch
				{
					// If there is anything wrong with the configuration file, fallback to the following default.
				}
			}

			// The default order, which also sets the icon order, is PowerShell, SQL Server, then
			// web service.
			if (!loaded)
			{
				entries = new DataSourceEntry[3];
				entries[0] = new DataSourceEntry(new PowerShellSourcePage());
				entries[1] = new DataSourceEntry(new SqlServerSourcePage());
				entries[2] = new DataSourceEntry(new WebServiceSourcePage());
			}

			foreach (DataSourceEntry entry in entries)
			{
				// Each entry's pages are counted as the growth in sheet.Pages, so pages must be
				// added in this same order for GetNextPage's sums to match.
				int oldCount = sheet.Pages;
				entry.Page.AddPages(sheet);
				entry.PageCount = (sheet.Pages - oldCount);
			}
		}

		public override string HeaderTitle
		{
			get
			{
				return "Choose Data Source";
			}
		}

		public override string HeaderSubtitle
		{
			get
			{
				return "Select method used to retrieve data";
			}
		}

		public override Control BuildContent()
		{
			this.dataSourceControl = new DataSourceControl(base.PropertySheet, this.entries);
			return this.dataSourceControl;
		}

		public override void Buttons(out PSWIZB shown, out PSWIZB enabled)
		{
			// Before BuildContent runs there is no control, so Next is assumed.
			bool connects = true;
			if (dataSourceControl != null)
			{
				connects = dataSourceControl.ConnectsToData;
			}

			if (connects)
			{
				shown = PSWIZB.PSWIZB_NEXT;
			}
			else
			{
				shown = PSWIZB.PSWIZB_FINISH;
			}
			
			// Back is always shown, and every shown button is enabled.
			shown |= PSWIZB.PSWIZB_BACK;
			enabled = shown;
		}

		public override Size Size
		{
			get
			{
				// This matches the 500 by 324 size of DataSourceControl.
				return new Size(500, 324);
			}
		}


		public override int GetNext()
		{
			return dataSourceControl.GetNextPage();
		}

		public override Control QueryFocus
		{
			get
			{
				return dataSourceControl.IconSelectorControl;
			}
		}
	}
}
