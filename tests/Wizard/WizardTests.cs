using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using DravoTec.Designer.Tests;
using DravoTec.Examples.DesignerHost;
using DravoTec.WinForms;
using DravoTec.WinForms.Maps;
using Xunit;

namespace DravoTec.Wizard.Tests
{
	/// <summary>
	/// The chart wizard (DravoTec.Wizard) opened from the designer's smart-tag items on the
	/// host example's design surface, as the designer's WizardHost opens it, and its preset
	/// assemblies (DravoTec.Wizard.GalleryPresets and DravoTec.Wizard.MapPresets). The wizard's
	/// configuration and presets are read from bin/Wizard (the product folder is bin).
	/// </summary>
	public class WizardTests
	{
		static string BinFolder { get { return DesignedChart.BinFolder; } }

		/// <summary>
		/// Runs a smart-tag item; when the wizard shows, act(wizard, page) runs on it and the
		/// wizard is accepted. Returns the name of the page type the wizard opened with.
		/// </summary>
		static string RunWizard(DesignedChart d, string smartTagItem, Action<Form, object> act)
		{
			return RunWizard(d, () => d.Host.Invoke(d.Chart, smartTagItem), act);
		}

		static string RunWizard(DesignedChart d, Action open, Action<Form, object> act)
		{
			string firstPage = null;
			// Failures inside the wizard's message loop (a paint of its disabled preview chart in
			// the middle of an import was one) are collected here instead of opening the runtime's
			// exception dialog, which would block the wizard, and fail the test.
			List<Exception> paintFailures = new List<Exception>();
			System.Threading.ThreadExceptionEventHandler onPaintFailure = (sender, e) => paintFailures.Add(e.Exception);
			Application.ThreadException += onPaintFailure;
			try
			{
				RunWizardCore(open, act, ref firstPage);
			}
			finally
			{
				Application.ThreadException -= onPaintFailure;
			}
			Assert.Empty(paintFailures);
			return firstPage;
		}

		static void RunWizardCore(Action open, Action<Form, object> act, ref string firstPage)
		{
			string shown = null;
			Exception failure = null;
			Modal.Run(open, w =>
			{
				if (w.TypeName != "Wizard")
					return false;
				object page = DesignedChart.Field(w.Form, "currentPage");
				shown = page == null ? null : page.GetType().Name;
				// (a failure in the timer's tick would stop the timer that closes the windows)
				try
				{
					if (page != null && act != null)
						act(w.Form, page);
				}
				catch (Exception e)
				{
					failure = e;
				}
				Modal.ForgetUnboundGrids(w.Form);
				DesignedChart.Call(w.Form, "m_btnAccept_Click", null, null);
				if (w.Form.DialogResult == DialogResult.None)
					w.Form.DialogResult = DialogResult.Cancel;
				return true;
			}, 50);
			if (failure != null)
				throw new InvalidOperationException("in the wizard's page " + shown, failure);
			firstPage = shown;
		}

		/// <summary>Picks a chart type in the gallery page's combo and one of its entries (none: -1).</summary>
		static void PickGallery(object page, string type, int entry)
		{
			ComboBox types = (ComboBox)DesignedChart.Field(page, "m_cmbChartTypes");
			for (int i = 0; i < types.Items.Count; i++)
				if (types.Items[i].ToString() == type)
					types.SelectedIndex = i;
			if (entry < 0)
				return;
			object view = DesignedChart.Field(page, "m_clvIcons");
			view.GetType().GetProperty("SelectedIndex").SetValue(view, entry, null);
			DesignedChart.Call(view, "OnSelectionChanged", EventArgs.Empty);
		}

		[Fact]
		public void SelectGalleryAppliesTheChosenPresetToTheChart()
		{
			using (DesignedChart d = new DesignedChart(BinFolder))
			{
				string page = RunWizard(d, "SelectGallery", (wizard, p) => PickGallery(p, "Pie", 0));
				Assert.Equal("GalleryPage", page);
				Assert.Equal(Gallery.Pie, d.Chart.Gallery);
			}
		}

		[Fact]
		public void SelectGalleryStackedPresetSetsStacking()
		{
			using (DesignedChart d = new DesignedChart(BinFolder))
			{
				object chosen = null, kept = null;
				RunWizard(d, "SelectGallery", (wizard, p) =>
				{
					PickGallery(p, "Bar", 2);
					// a search for a name the list lacks leaves the chosen entry selected
					object view = DesignedChart.Field(p, "m_clvIcons");
					PropertyInfo selected = view.GetType().GetProperty("SelectedItem");
					chosen = selected.GetValue(view, null);
					Assert.False((bool)DesignedChart.Call(view, "SelectByText", "Pyramid"));
					kept = selected.GetValue(view, null);
				});
				Assert.Equal(Gallery.Bar, d.Chart.Gallery);
				Assert.Equal(Stacked.Stacked100, d.Chart.AllSeries.Stacked);
				Assert.Same(chosen, kept);
			}
		}

		/// <summary>Clicks the wizard's Next; the page it shows after.</summary>
		static object Next(Form wizard)
		{
			DesignedChart.Call(wizard, "m_btnNext_Click", null, null);
			return DesignedChart.Field(wizard, "currentPage");
		}

		[Fact]
		public void DataPagesBindTheChosenColumnsOfTheDataSource()
		{
			using (DesignedChart d = new DesignedChart(BinFolder))
			{
				System.Data.DataTable table = new System.Data.DataTable("Sales");
				table.Columns.Add("Month", typeof(string));
				table.Columns.Add("Amount", typeof(double));
				table.Columns.Add("Cost", typeof(double));
				table.Rows.Add("Jan", 10.0, 3.0);
				table.Rows.Add("Feb", 12.5, 4.0);
				table.Rows.Add("Mar", 11.5, 5.0);
				SmartTagItem source = d.Host.FindSmartTagItem(d.Chart, "DataSource");
				source.Property.SetValue(source.List, table);
				string second = null;
				string page = RunWizard(d, "DataWizard", (wizard, columns) =>
				{
					// untick Cost in the page's column list
					System.Data.DataTable list = (System.Data.DataTable)DesignedChart.Field(columns, "m_userVisibleColumnData");
					foreach (System.Data.DataRow row in list.Rows)
						if ((string)row["ColumnName"] == "Cost")
							row["SelectedIndex"] = "0";
					second = Next(wizard).GetType().Name;
				});
				Assert.Equal("DataSourceColumnsPage", page);
				Assert.Equal("DataSimplePage", second);
				Dictionary<string, FieldUsage> usage = new Dictionary<string, FieldUsage>();
				foreach (FieldMap field in d.Chart.DataSourceSettings.Fields)
					usage[field.Name] = field.Usage;
				Assert.Equal(FieldUsage.Label, usage["Month"]);
				Assert.Equal(FieldUsage.Value, usage["Amount"]);
				Assert.True(!usage.ContainsKey("Cost") || usage["Cost"] == FieldUsage.NotUsed);
				Assert.Equal(1, d.Chart.Data.Series);
				Assert.Equal(12.5, d.Chart.Data[0, 1]);
				Assert.Equal("Feb", d.Chart.AxisX.Labels[1]);
			}
		}

		[Fact]
		public void TheDataErrorPageGrowsBackForALongerMessage()
		{
			using (DesignedChart d = new DesignedChart(BinFolder))
			{
				System.Data.DataTable table = new System.Data.DataTable("Names");
				table.Columns.Add("Name", typeof(string));
				table.Rows.Add("Ann");
				SmartTagItem source = d.Host.FindSmartTagItem(d.Chart, "DataSource");
				source.Property.SetValue(source.List, table);
				int[] heights = null;
				RunWizard(d, "DataWizard", (wizard, columns) =>
				{
					// no numeric column: a one-line message shrinks the panel
					DataErrorPage error = (DataErrorPage)Next(wizard);
					Panel panel = (Panel)DesignedChart.Field(error, "m_panelErrorMessage");
					int shrunk = panel.Height;
					// then a message as tall as the label takes (four lines)
					error.ErrorDescription = "1\n2\n3\n4";
					DesignedChart.Call(error, "RecalcLayoutPosition");
					heights = new[] { shrunk, panel.Height, panel.MaximumSize.Height };
				});
				Assert.True(heights[0] < heights[2]);
				Assert.Equal(heights[2], heights[1]);
			}
		}

		[Fact]
		public void AFinancialChartsValueColumnsSwapAfterAWeekNumberColumn()
		{
			using (DesignedChart d = new DesignedChart(BinFolder))
			{
				System.Data.DataTable table = new System.Data.DataTable("Prices");
				// the week number, ahead of the prices, is the label column
				table.Columns.Add("Week", typeof(int));
				foreach (string column in new[] { "Low", "Open", "Close", "High" })
					table.Columns.Add(column, typeof(double));
				table.Rows.Add(1, 1.0, 2.0, 3.0, 4.0);
				table.Rows.Add(2, 2.0, 3.0, 4.0, 5.0);
				d.Chart.Gallery = Gallery.Candlestick;
				SmartTagItem source = d.Host.FindSmartTagItem(d.Chart, "DataSource");
				source.Property.SetValue(source.List, table);
				string second = null;
				string[] order = null;
				RunWizard(d, "DataWizard", (wizard, columns) =>
				{
					object prices = Next(wizard);
					second = prices.GetType().Name;
					// the Open row's combo set to High, as the grid reports it
					DesignedChart.Call(prices, "DataGridValueChanged", null, new DataGridValueChangedEventArgs(0, 1, "Open", "High"));
					order = ((IDataWizard)wizard).DataColumns.Cast<WizardColumnData>().Select(c => c.ColumnName).ToArray();
				});
				Assert.Equal("DataFinPage", second);
				Assert.Equal(new[] { "Week", "Low", "High", "Close", "Open" }, order);
				// the fields in Low, Open, Close, High order
				Assert.Equal(new[] { "Low", "High", "Close", "Open" }, d.Chart.DataSourceSettings.Fields.Cast<FieldMap>().Take(4).Select(f => f.Name).ToArray());
			}
		}

		[Fact]
		public void AFinancialChartTakesItsOnlyWholeNumberColumnAsAValue()
		{
			using (DesignedChart d = new DesignedChart(BinFolder))
			{
				System.Data.DataTable table = new System.Data.DataTable("Prices");
				// four prices for the candle's four fields, the lows in whole numbers
				table.Columns.Add("Low", typeof(int));
				foreach (string column in new[] { "Open", "Close", "High" })
					table.Columns.Add(column, typeof(double));
				table.Rows.Add(1, 2.0, 3.0, 4.0);
				table.Rows.Add(2, 3.0, 4.0, 5.0);
				d.Chart.Gallery = Gallery.Candlestick;
				SmartTagItem source = d.Host.FindSmartTagItem(d.Chart, "DataSource");
				source.Property.SetValue(source.List, table);
				string second = null;
				RunWizard(d, "DataWizard", (wizard, columns) => second = Next(wizard).GetType().Name);
				Assert.Equal("DataFinPage", second);
				Assert.Equal(new[] { "Low", "Open", "Close", "High" }, d.Chart.DataSourceSettings.Fields.Cast<FieldMap>().Select(f => f.Name).ToArray());
			}
		}

		/// <summary>Selects the list entry whose field of the given name holds the value.</summary>
		static void Choose(ListBox list, string field, string value)
		{
			for (int i = 0; i < list.Items.Count; i++)
				if (list.Items[i] != null && value.Equals(DesignedChart.Field(list.Items[i], field)))
					list.SelectedIndex = i;
		}

		[Fact]
		public void AutoFormatPagesSetThePaletteAndBorder()
		{
			using (DesignedChart d = new DesignedChart(BinFolder))
			{
				List<string> pages = new List<string>();
				RunWizard(d, "AutoFormat", (wizard, colors) =>
				{
					Choose((ListBox)DesignedChart.Field(colors, "m_listPalettes"), "Name", "Nature.Sky");
					object background = Next(wizard);
					pages.Add(background.GetType().Name);
					object borders = Next(wizard);
					pages.Add(borders.GetType().Name);
					((ListBox)DesignedChart.Field(borders, "m_listBorders")).SelectedIndex = 1;
				});
				Assert.Equal(new[] { "BackgroundPage", "BordersPage" }, pages);
				Assert.Equal("Nature.Sky", d.Chart.Palette);
				Assert.IsType<DravoTec.WinForms.Adornments.SimpleBorder>(d.Chart.Border);
			}
		}

		[Fact]
		public void ADesignedChartSavedAndOpenedInBothFormatsKeepsItsGalleryAndPalette()
		{
			using (DesignedChart d = new DesignedChart(BinFolder))
			{
				RunWizard(d, "SelectGallery", (wizard, p) => PickGallery(p, "Area", 1));
				RunWizard(d, "AutoFormat", (wizard, colors) => Choose((ListBox)DesignedChart.Field(colors, "m_listPalettes"), "Name", "Mesa.Mesa"));
				SmartTagItem toolBar = d.Host.FindSmartTagItem(d.Chart, "ToolBar");
				toolBar.Property.SetValue(toolBar.List, true);
				foreach (string file in new[] { "designed.bin", "designed.xml" })
				{
					string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + file);
					d.Chart.Export(path);
					Chart opened = d.Host.DropChart(new System.Drawing.Point(0, 0));
					opened.Import(path);
					File.Delete(path);
					Assert.Equal(Gallery.Area, opened.Gallery);
					Assert.Equal(Stacked.Normal, opened.AllSeries.Stacked);
					Assert.Equal("Mesa.Mesa", opened.Palette);
				}
			}
		}

		[Fact]
		public void LegendTitlesAndLabelsPagesSetTheChartsTitle()
		{
			using (DesignedChart d = new DesignedChart(BinFolder))
			{
				string next = null;
				string page = RunWizard(d, "LegendTitlesLabels", (wizard, legends) =>
				{
					object titles = Next(wizard);
					next = titles.GetType().Name;
					((TextBox)DesignedChart.Field(titles, "m_titleText")).Text = "Quarterly sales";
				});
				Assert.Equal("LegendsPage", page);
				Assert.Equal("TitlePage", next);
				Assert.Contains(d.Chart.Titles.Cast<TitleDockable>(), t => t.Text == "Quarterly sales");
			}
		}

		[Fact]
		public void ATitleSetInTheWizardIsWrittenToCodeAndReadBack()
		{
			using (DesignedChart d = new DesignedChart(BinFolder))
			{
				RunWizard(d, "LegendTitlesLabels", (wizard, legends) => ((TextBox)DesignedChart.Field(Next(wizard), "m_titleText")).Text = "Sales");
				using (Form form = ChartCodeWriter.ReadBack(d.Host.WriteCode("Form1"), "DesignedForms.Form1"))
					Assert.Equal("Sales", form.Controls.OfType<Chart>().Single().Titles[0].Text);
			}
		}

		[Fact]
		public void EditChartPageLetsTheChartBeEditedInPlace()
		{
			using (DesignedChart d = new DesignedChart(BinFolder))
			{
				bool enabled = false, personalize = true;
				RunWizard(d, "EditChart", (wizard, page) =>
				{
					Chart preview = ((IWizardComponentPreview)DesignedChart.Field(wizard, "previewWizard")).Chart;
					enabled = preview.Enabled;
					personalize = preview.Personalize.Enabled;
					// an edit on the preview, as the user makes it there
					preview.Gallery = Gallery.Area;
				});
				Assert.True(enabled);
				Assert.False(personalize);
				Assert.Equal(Gallery.Area, d.Chart.Gallery);
			}
		}

		[Fact]
		public void AxesAndPanesPagesPutASeriesOnTheSecondYAxis()
		{
			using (DesignedChart d = new DesignedChart(BinFolder))
			{
				d.Chart.Data.Series = 2;
				// a line chart has axes: the smart tag offers the item (a pie has none)
				Assert.NotNull(d.Host.FindSmartTagItem(d.Chart, "AxisPanes"));
				List<string> pages = new List<string>();
				string first = RunWizard(d, "AxisPanes", (wizard, selector) =>
				{
					DesignedChart.Call(selector, "TwoYAxesSelected", null, EventArgs.Empty);
					object axes = Next(wizard);
					pages.Add(axes.GetType().Name);
					// a press on the second series' axis cell (the grid's columns fill it)
					System.Windows.Forms.DataGrid grid = (System.Windows.Forms.DataGrid)DesignedChart.Field(axes, "m_dataGrid");
					System.Drawing.Rectangle cell = grid.GetCellBounds(1, 1);
					DesignedChart.Call(grid, "OnMouseDown", new MouseEventArgs(MouseButtons.Left, 1, cell.X + 4, cell.Y + 4, 0));
					Assert.Equal(new DataGridCell(1, 1), grid.CurrentCell);
					// the second series to the secondary axis, as the page's axis column sets it
					Chart preview = ((IWizardComponentPreview)DesignedChart.Field(wizard, "previewWizard")).Chart;
					preview.Series[1].AxisY = preview.AxisY2;
					pages.Add(Next(wizard).GetType().Name);
				});
				Assert.Equal("AxesPanesSelectorPage", first);
				Assert.Equal(new[] { "SeriesToYAxisPage", "XAxisPage" }, pages);
				Assert.Same(d.Chart.AxisY, d.Chart.Series[0].AxisY);
				Assert.Same(d.Chart.AxisY2, d.Chart.Series[1].AxisY);
				Assert.True(d.Chart.AxisY2.Visible);
				d.Chart.Gallery = Gallery.Pie;
				Assert.Null(d.Host.FindSmartTagItem(d.Chart, "AxisPanes"));
			}
		}

		[Theory]
		[InlineData("DataWizard", "DataSourceColumnsPage")]
		[InlineData("AutoFormat", "ColorPage")]
		[InlineData("LegendTitlesLabels", "LegendsPage")]
		[InlineData("EditChart", "EditChartPage")]
		public void EachStartNodeOpensItsFirstPage(string smartTagItem, string expectedPage)
		{
			using (DesignedChart d = new DesignedChart(BinFolder))
			{
				Assert.Equal(expectedPage, RunWizard(d, smartTagItem, null));
			}
		}

		[Fact]
		public void AClosedWizardGivesBackTheFormsAndItsPagesGoWithTheDesigner()
		{
			List<Control> controls = new List<Control>();
			using (DesignedChart d = new DesignedChart(BinFolder))
			{
				List<Form> disabled = new List<Form>();
				RunWizard(d, "AutoFormat", (wizard, colors) =>
				{
					disabled.AddRange(Application.OpenForms.Cast<Form>().Where(f => f != wizard && !f.Enabled));
					Next(wizard);
				});
				// the forms the modal wizard disabled (the designer's window among them) are enabled again
				Assert.NotEmpty(disabled);
				Assert.All(disabled, f => Assert.True(f.Enabled));
				Assert.DoesNotContain(Application.OpenForms.Cast<Form>(), f => f.GetType().Name == "Wizard");
				object loader = DesignedChart.Field(DesignedChart.Field(d.Designer.ExternalDesigner, "wizardHandler"), "wizard");
				foreach (object page in (System.Collections.IEnumerable)DesignedChart.Field(DesignedChart.Field(loader, "instance"), "pages"))
					if (DesignedChart.Field(page, "control") != null)
						controls.Add((Control)DesignedChart.Field(page, "control"));
				Assert.Equal(2, controls.Count);
				// a page left visible outside the closed wizard is still painted (on its disposed preview chart)
				Assert.All(controls, c => Assert.False(c.Visible));
			}
			Assert.All(controls, c => Assert.True(c.IsDisposed));
		}

		/// <summary>A designed chart carrying the maps extension (the wizard merges the maps' pages for it).</summary>
		static Map AddMap(DesignedChart d)
		{
			Map map = new Map();
			d.Chart.Extensions.Add(map);
			map.MapSource = @"US\USA-StatesAbrev.svg";
			return map;
		}

		[Fact]
		public void MapsDataPagesSetLabelLinksAndEqualIntervalColourBands()
		{
			using (DesignedChart d = new DesignedChart(BinFolder))
			{
				AddMap(d);
				System.Data.DataTable table = new System.Data.DataTable("States");
				table.Columns.Add("State", typeof(string));
				table.Columns.Add("Sales", typeof(double));
				table.Rows.Add("CA", 25.0);
				table.Rows.Add("TX", 12.0);
				table.Rows.Add("NY", 3.0);
				SmartTagItem source = d.Host.FindSmartTagItem(d.Chart, "DataSource");
				source.Property.SetValue(source.List, table);
				string linkFile = Path.Combine(Path.GetTempPath(), "designer-labellinks.xml");
				List<string> pages = new List<string>();
				ConditionalAttributes fromGrid = null;
				System.Drawing.Color[] colours = null;
				RunWizard(d, "DataWizard", (wizard, columns) =>
				{
					object links = Next(wizard);
					pages.Add(links.GetType().Name);
					// the region IDs of the map in the page's grid; a label link file chosen
					((RadioButton)DesignedChart.Field(links, "m_userPreConfig")).Checked = true;
					((TextBox)DesignedChart.Field(links, "m_txtFilePath")).Text = linkFile;
					object grid = Next(wizard);
					pages.Add(grid.GetType().Name);
					DesignedChart.Call(grid, "OnAddNewClick", null, EventArgs.Empty);
					((TextBox)DesignedChart.Field(grid, "txtLabel")).Text = "Top";
					((TextBox)DesignedChart.Field(grid, "txtFrom")).Text = "20";
					((TextBox)DesignedChart.Field(grid, "txtTo")).Text = "30";
					Chart preview = ((IWizardComponentPreview)DesignedChart.Field(wizard, "previewWizard")).Chart;
					fromGrid = preview.ConditionalAttributes[0];
					object bands = Next(wizard);
					pages.Add(bands.GetType().Name);
					((TextBox)DesignedChart.Field(bands, "m_txtMin")).Text = "0";
					((TextBox)DesignedChart.Field(bands, "m_txtMax")).Text = "30";
					// the first and last colours picked from the palette
					ColorPicker first = (ColorPicker)DesignedChart.Field(bands, "m_firstColor"), last = (ColorPicker)DesignedChart.Field(bands, "m_lastColor");
					first.SelectedIndex = 1;
					last.SelectedIndex = 3;
					colours = new[] { first.SelectedColor, last.SelectedColor };
					((NumericUpDown)DesignedChart.Field(bands, "m_Intervals")).Value = 3;
				});
				Assert.Equal(new[] { "LabelLinkPage", "ConditionalAttributesPage", "MultiSeriesConditionalAttributesPage" }, pages);
				Assert.Equal("Top", fromGrid.Text);
				Assert.Equal(20.0, fromGrid.Condition.From);
				Assert.Equal(30.0, fromGrid.Condition.To);
				Map map = (Map)d.Chart.Extensions.Find(typeof(Map));
				Assert.Equal(linkFile, map.LabelLinkFile);
				Assert.Equal(3, d.Chart.ConditionalAttributes.Count);
				Assert.Equal(new[] { "0-10", "10-20", "20-30" }, d.Chart.ConditionalAttributes.Cast<ConditionalAttributes>().Select(c => c.Text).ToArray());
				Assert.Equal(30.0, d.Chart.ConditionalAttributes[2].Condition.To);
				Assert.NotEqual(colours[0], colours[1]);
				Assert.Equal(colours[0].ToArgb(), d.Chart.ConditionalAttributes[0].Color.ToArgb());
				Assert.Equal(colours[1].ToArgb(), d.Chart.ConditionalAttributes[2].Color.ToArgb());
			}
		}

		[Fact]
		public void SelectGalleryOfAMapChartAppliesAMapPreset()
		{
			using (DesignedChart d = new DesignedChart(BinFolder))
			{
				Map map = AddMap(d);
				string page = RunWizard(d, "SelectGallery", (wizard, p) =>
				{
					// the map groups list their maps by name (TYPE ShowTextOnly)
					PickGallery(p, "World", -1);
					ListBox maps = (ListBox)DesignedChart.Field(p, "m_lbxTexts");
					maps.SelectedIndex = 0;
					// each map is listed by its name
					Assert.Equal(maps.Items[0].GetType().GetProperty("Text").GetValue(maps.Items[0]), maps.GetItemText(maps.Items[0]));
				});
				Assert.Equal("GalleryPage", page);
				Assert.Equal(@"World\WorldCountries.svg", ((Map)d.Chart.Extensions.Find(typeof(Map))).MapSource);
			}
		}

		[Fact]
		public void SelectAMapAfterAnotherChartsWizardOpensAndTheMapDrawsItsRegions()
		{
			// the install folder, as the host's run.sh records it: the map library is found through it at design time
			DravoTec.Stubs.ExtensionService.Setup.Install(null, null, BinFolder);
			using (DesignedChart d = new DesignedChart(BinFolder))
			using (Form shown = new Form())
			{
				d.Host.View.Dock = DockStyle.Fill;
				shown.Controls.Add(d.Host.View);
				shown.Show();
				RunWizard(d, "SelectGallery", (wizard, p) => PickGallery(p, "Bar", 0));
				// a chart from the Map toolbox item, painted on the surface (its sample data is saved
				// as counts alone), then its Select a Map
				Chart mapChart = (Chart)d.Host.Drop(typeof(Map), new System.Drawing.Point(0, 0));
				Application.DoEvents();
				string page = RunWizard(d, () => d.Host.Invoke(mapChart, "SelectGallery"), (wizard, p) =>
				{
					PickGallery(p, "US", -1);
					((ListBox)DesignedChart.Field(p, "m_lbxTexts")).SelectedIndex = 1;
				});
				Assert.Empty(d.Host.UI.Messages);
				Assert.Equal("GalleryPage", page);
				Assert.Equal(@"US\Continental-USA-StatesAbrev.svg", ((Map)mapChart.Extensions.Find(typeof(Map))).MapSource);
				DravoTec.WinForms.Tests.LicensedChart.Enter();
				try
				{
					MemoryStream stream = new MemoryStream();
					mapChart.Export(FileFormat.Bitmap, stream);
					// the regions' outlines
					Assert.True(DravoTec.WinForms.Maps.Tests.MapHost.Count(new System.Drawing.Bitmap(stream), System.Drawing.Color.Gray) > 300);
				}
				finally
				{
					DravoTec.WinForms.Tests.LicensedChart.Leave();
					foreach (string product in new[] { DravoTec.Stubs.ExtensionService.Setup.ProductKey, DravoTec.Stubs.ExtensionService.Setup.CoreProductKey })
						using (Microsoft.Win32.RegistryKey key = Microsoft.Win32.Registry.LocalMachine.CreateSubKey(product))
							key.DeleteValue("PathName", false);
				}
			}
		}

		[Fact]
		public void ACodeSampleThatCompilesWithAWarningRuns()
		{
			Chart.SetLicenseString(string.Empty);
			DravoTec.Wizard.Internal.CodeSampler sampler = new DravoTec.Wizard.Internal.CodeSampler();
			foreach (string reference in new[] { "System.Drawing.dll", "System.Windows.Forms.dll", Path.Combine(BinFolder, "DravoTec.WinForms.dll") })
				sampler.AddReferencedAssembly(reference);
			using (Chart chart = new Chart())
			{
				// an unused local, which the compiler warns of
				Assert.Same(chart, sampler.Execute(chart, "int unused = 1; chart.Gallery = DravoTec.WinForms.Gallery.Pie;", false));
				Assert.Equal(Gallery.Pie, chart.Gallery);
			}
		}

		[Fact]
		public void GalleryPresetAssemblyAppliesItsMethodsToAChart()
		{
			Chart.SetLicenseString(string.Empty);
			Assembly presets = Assembly.LoadFrom(Path.Combine(BinFolder, "Wizard", "GalleryTypes.dll"));
			object instance = presets.CreateInstance("EldevexDynamicAssembly");
			Type type = presets.GetType("EldevexDynamicAssembly");
			using (Chart chart = new Chart())
			{
				type.GetMethod("ThreeDExplodePie").Invoke(instance, new object[] { chart });
				Assert.Equal(Gallery.Pie, chart.Gallery);
				Assert.True(chart.View3D.Enabled);
				type.GetMethod("ResetChart").Invoke(instance, new object[] { chart });
				Assert.Equal(Gallery.Lines, chart.Gallery);
				Assert.False(chart.View3D.Enabled);
			}
		}

		[Fact]
		public void MapPresetAssemblySetsTheMapSource()
		{
			Chart.SetLicenseString(string.Empty);
			Assembly presets = Assembly.LoadFrom(Path.Combine(BinFolder, "Wizard", "MapTypes.Maps.dll"));
			Assert.NotSame(Assembly.LoadFrom(Path.Combine(BinFolder, "Wizard", "GalleryTypes.dll")), presets);
			object instance = presets.CreateInstance("EldevexDynamicAssembly");
			using (Chart chart = new Chart())
			{
				Map map = new Map();
				chart.Extensions.Add(map);
				presets.GetType("EldevexDynamicAssembly").GetMethod("USAStatesAbrev").Invoke(instance, new object[] { chart });
				Assert.Equal(@"US\USA-StatesAbrev.svg", map.MapSource);
			}
		}

		[Fact]
		public void ConfigurationNamesAPresetForEveryGalleryEntry()
		{
			System.Xml.XmlDocument config = new System.Xml.XmlDocument();
			config.Load(Path.Combine(BinFolder, "Wizard", "DravoTec.Wizard.Config.xml"));
			System.Xml.XmlElement page = config.DocumentElement["DravoTec.SelectGallery"]["GalleryTypes"];
			Assembly presets = Assembly.LoadFrom(Path.Combine(BinFolder, "Wizard", "GalleryTypes.dll"));
			Type type = presets.GetType("EldevexDynamicAssembly");
			int entries = 0;
			foreach (System.Xml.XmlElement item in page["Types"].GetElementsByTagName("ITEM"))
			{
				string func = item.GetAttribute("FUNC");
				Assert.NotNull(type.GetMethod(func));
				Assert.NotNull(page["Code"][func]);
				entries++;
			}
			Assert.Equal(121, entries);
			Assert.Equal(new Version(7, 0, 2755, 19355), presets.GetName().Version);
		}
	}
}
