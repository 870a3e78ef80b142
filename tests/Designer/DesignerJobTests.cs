using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using DravoTec.Examples.DesignerHost;
using DravoTec.WinForms;
using Microsoft.Win32;
using Xunit;

namespace DravoTec.Designer.Tests
{
	/// <summary>
	/// The chart designer's jobs, each driven through the host example's design surface as a
	/// designer host drives it.
	/// </summary>
	public class DesignerJobTests
	{
		[Fact]
		public void DroppingAChartCreatesTheDesignerAndItsChartDesigner()
		{
			using (DesignedChart d = new DesignedChart())
			{
				Assert.IsType<WinFormsDesigner>(d.Host.GetDesigner(d.Chart));
				ChartDesigner helper = Assert.IsType<ChartDesigner>(d.Designer.ExternalDesigner);
				Assert.Same(d.Chart, helper.Component);
				Assert.Same(d.Designer, helper.Designer);
				Assert.Equal("chart1", d.Chart.Site.Name);
			}
		}

		[Fact]
		public void DroppingAChartOffersTheExtensionManagerWhenItsChoiceIsSet()
		{
			string root = DravoTec.Stubs.ExtensionService.Setup.ProductKey + @"\Extensions";
			Registry.LocalMachine.DeleteSubKeyTree(root, false);
			DravoTec.Stubs.ExtensionService.Setup.Install(DesignedChart.BinFolder, null, null);
			using (RegistryKey key = Registry.LocalMachine.OpenSubKey(root, true))
			{
				key.SetValue("ShowUI", "True");
				key.SetValue("CheckForNew", "False");
			}
			try
			{
				DesignedChart d = null;
				List<SeenWindow> seen = Modal.Run(() => d = new DesignedChart(), w =>
				{
					if (w.TypeName != "ExtensionManager")
						return false;
					foreach (object entry in ((ListBox)DesignedChart.Field(w.Form, "m_extensionList")).Items)
						entry.GetType().GetField("IsUsed").SetValue(entry, string.Equals(entry.ToString(), "Annotation", StringComparison.OrdinalIgnoreCase));
					w.Form.DialogResult = DialogResult.OK;
					w.Form.Close();
					return true;
				});
				using (d)
				{
					Assert.Contains(seen, w => w.TypeName == "ExtensionManager");
					IComponent annotations = d.Host.Host.Container.Components.Cast<IComponent>().Single(c => c.GetType().FullName == "DravoTec.WinForms.Annotation.Annotations");
					Assert.Same(d.Chart, annotations.GetType().GetProperty("Chart").GetValue(annotations, null));
				}
			}
			finally
			{
				using (RegistryKey key = Registry.LocalMachine.OpenSubKey(root, true))
					key.SetValue("ShowUI", "False");
			}
		}

		[Fact]
		public void TheSmartTagListsTheDesignersItems()
		{
			using (DesignedChart d = new DesignedChart())
			{
				List<string> names = d.Host.GetSmartTagItems(d.Chart).Select(i => i.MemberName).ToList();
				foreach (string expected in new[] { "SelectGallery", "DataSource", "DataWizard", "AutoFormat", "LegendTitlesLabels", "EditChart", "DataGrid", "ToolBar", "ExtensionManager", "SampleCenter", "CheckForUpdates", "AboutDravoTec", "Dock" })
					Assert.Contains(expected, names);
				Assert.True(names.IndexOf("SelectGallery") < names.IndexOf("DataWizard"));
				Assert.True(names.IndexOf("ExtensionManager") < names.IndexOf("AboutDravoTec"));
			}
		}

		[Theory]
		[InlineData("SelectGallery", "DravoTec.SelectGallery")]
		[InlineData("DataWizard", "DravoTec.DataWizard")]
		[InlineData("AutoFormat", "DravoTec.AutoFormat")]
		[InlineData("LegendTitlesLabels", "DravoTec.LegendTitlesLabels")]
		[InlineData("EditChart", "DravoTec.EditChart")]
		public void WizardItemsOpenTheWizardAtTheirStartNode(string item, string startNode)
		{
			using (DesignedChart d = new DesignedChart())
			{
				List<SeenWindow> seen = Modal.Run(() => d.Host.Invoke(d.Chart, item));
				object wizardHost = DesignedChart.Field(d.Designer.ExternalDesigner, "wizardHandler");
				object loader = DesignedChart.Field(wizardHost, "wizard");
				object wizard = DesignedChart.Field(loader, "instance");
				if (File.Exists(Path.Combine(DesignedChart.BinFolder, "DravoTec.Wizard.dll")) && wizard != null)
					Assert.Equal(startNode, wizard.GetType().GetProperty("StartNodeName").GetValue(wizard, null));
				else
					Assert.Contains(seen, w => w.Message == "Can not load DravoTec Wizard assembly.");
			}
		}

		[Fact]
		public void ToolItemsToggleTheDataGridAndToolBarThroughTheChangeService()
		{
			using (DesignedChart d = new DesignedChart())
			{
				int changes = 0;
				IComponentChangeService service = (IComponentChangeService)d.Host.Host.GetService(typeof(IComponentChangeService));
				service.ComponentChanged += (s, e) => { if (e.Component == d.Chart) changes++; };
				SmartTagItem toolBar = d.Host.FindSmartTagItem(d.Chart, "ToolBar");
				SmartTagItem dataGrid = d.Host.FindSmartTagItem(d.Chart, "DataGrid");
				bool toolBarWas = d.Chart.ToolBar.Visible, dataGridWas = d.Chart.DataGrid.Visible;
				toolBar.Property.SetValue(toolBar.List, !toolBarWas);
				dataGrid.Property.SetValue(dataGrid.List, !dataGridWas);
				Assert.Equal(!toolBarWas, d.Chart.ToolBar.Visible);
				Assert.Equal(!dataGridWas, d.Chart.DataGrid.Visible);
				Assert.Equal(!toolBarWas, (bool)toolBar.Property.GetValue(toolBar.List));
				Assert.Equal(2, changes);
			}
		}

		[Fact]
		public void DockItemDocksAndUndocksAndRenamesItself()
		{
			using (DesignedChart d = new DesignedChart())
			{
				Assert.Equal("Dock in parent container", d.Host.FindSmartTagItem(d.Chart, "Dock").Item.DisplayName);
				d.Host.Invoke(d.Chart, "Dock");
				Assert.Equal(DockStyle.Fill, d.Chart.Dock);
				Assert.Equal("Undock from parent container", d.Host.FindSmartTagItem(d.Chart, "Dock").Item.DisplayName);
				d.Host.Invoke(d.Chart, "Dock");
				Assert.Equal(DockStyle.None, d.Chart.Dock);
			}
		}

		[Fact]
		public void ChooseDataSourceBindsTheChart()
		{
			using (DesignedChart d = new DesignedChart())
			{
				System.Data.DataTable table = new System.Data.DataTable("Sales");
				table.Columns.Add("Month", typeof(string));
				table.Columns.Add("Amount", typeof(double));
				table.Rows.Add("Jan", 10.0);
				table.Rows.Add("Feb", 12.5);
				SmartTagItem source = d.Host.FindSmartTagItem(d.Chart, "DataSource");
				source.Property.SetValue(source.List, table);
				Assert.NotNull(d.Chart.DataSource);
				Assert.Same(table, source.Property.GetValue(source.List));
			}
		}

		[Fact]
		public void AboutVerbShowsTheAboutBoxWithTheChartsVersion()
		{
			using (DesignedChart d = new DesignedChart())
			{
				string version = null;
				List<SeenWindow> seen = Modal.Run(() => d.Host.InvokeVerb(d.Chart, "About DravoTec..."), w =>
				{
					if (w.TypeName == "AboutForm")
						version = ((Label)DesignedChart.Field(w.Form, "versionLabel")).Text;
					return false;
				});
				Assert.Contains(seen, w => w.TypeName == "AboutForm");
				// the version the chart names for its own assemblies (Chart.DesignerAssemblyName)
				string named = (string)typeof(Chart).GetField("DesignerAssemblyName", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).GetValue(null);
				Assert.Equal(new System.Reflection.AssemblyName(named).Version.ToString(), version);
				// the smart-tag item runs the same command
				Assert.Contains(Modal.Run(() => d.Host.Invoke(d.Chart, "AboutDravoTec")), w => w.TypeName == "AboutForm");
			}
		}

		[Fact]
		public void ResourceCenterVerbSaysSoWhenTheProgramIsMissing()
		{
			string basePath = Path.Combine(Path.GetTempPath(), "dravotec-rc-missing-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(basePath);
			using (DesignedChart d = new DesignedChart(basePath))
			{
				List<SeenWindow> seen = Modal.Run(() => d.Host.InvokeVerb(d.Chart, "Launch Resource Center"));
				string program = Path.Combine(Path.Combine(basePath, "Help And Samples"), "DravoTec.ResourceCenter.exe");
				Assert.Contains(seen, w => w.Message == program);
			}
		}

		[Fact]
		public void ResourceCenterVerbStartsTheProgramTheCodeNames()
		{
			string basePath = Path.Combine(Path.GetTempPath(), "dravotec-rc-" + Guid.NewGuid().ToString("N"));
			string folder = Path.Combine(basePath, "Help And Samples");
			Directory.CreateDirectory(folder);
			string marker = Path.Combine(folder, "started.txt");
			// a stand-in resource center: writes its working folder and exits
			System.CodeDom.Compiler.CompilerParameters p = new System.CodeDom.Compiler.CompilerParameters();
			p.GenerateExecutable = true;
			p.OutputAssembly = Path.Combine(folder, "DravoTec.ResourceCenter.exe");
			System.CodeDom.Compiler.CompilerResults r = new Microsoft.CSharp.CSharpCodeProvider().CompileAssemblyFromSource(p,
				"class P { static void Main() { System.IO.File.WriteAllText(\"started.txt\", System.Environment.CurrentDirectory); } }");
			Assert.False(r.Errors.HasErrors);
			using (DesignedChart d = new DesignedChart(basePath))
			{
				List<SeenWindow> seen = Modal.Run(() => d.Host.InvokeVerb(d.Chart, "Launch Resource Center"));
				Assert.Empty(seen);
				for (int i = 0; i < 100 && !File.Exists(marker); i++)
					System.Threading.Thread.Sleep(100);
				Assert.True(File.Exists(marker));
				Assert.Equal(Path.GetFullPath(folder).TrimEnd('/'), File.ReadAllText(marker).TrimEnd('/'));
			}
		}

		[Fact]
		public void CheckForUpdatesBuildsTheQueryOfTheChartsAssembly()
		{
			using (DesignedChart d = new DesignedChart())
			{
				string query = ChartHelpers.BuildAssemblyQuery(d.Chart);
				Assert.StartsWith("Assembly=DravoTec.WinForms&AssemblyVersion=" + typeof(Chart).Assembly.GetName().Version + "&Version=", query);
				Modal.Run(() => d.Host.InvokeVerb(d.Chart, "Check for Updates"));
			}
		}

		[Fact]
		public void ExtensionManagerAsksTheServiceAndAddsTheChosenExtension()
		{
			string url = "http://127.0.0.1:" + (18000 + new Random().Next(2000)) + "/ExtensionService/WebService.asmx";
			string root = DravoTec.Stubs.ExtensionService.Setup.ProductKey + @"\Extensions";
			Registry.LocalMachine.DeleteSubKeyTree(root, false);
			DravoTec.Stubs.ExtensionService.Setup.Install(DesignedChart.BinFolder, url, null);
			// an extension an earlier answer left in the registry, which the service offers again
			using (RegistryKey maps = Registry.LocalMachine.CreateSubKey(root + @"\Maps"))
			{
				maps.SetValue("Assembly", "Maps");
				maps.SetValue("ClassName", "Maps.Map");
			}
			List<DravoTec.Stubs.ExtensionService.OfferedExtension> offered = DravoTec.Stubs.ExtensionService.ExtensionServer.Load(Path.Combine(DesignedChart.BinFolder, "ExtensionService.extensions.xml"));
			using (DravoTec.Stubs.ExtensionService.ExtensionServer server = new DravoTec.Stubs.ExtensionService.ExtensionServer(url, offered))
			using (DesignedChart d = new DesignedChart())
			{
				server.Start();
				List<string> listed = null;
				Modal.Run(() => d.Host.Invoke(d.Chart, "ExtensionManager"), w =>
				{
					if (w.TypeName != "ExtensionManager")
						return false;
					ListBox list = (ListBox)DesignedChart.Field(w.Form, "m_extensionList");
					// until the service's answer is in the list (which moves the last check on from its default)
					for (int i = 0; i < 100 && ((DateTime)DesignedChart.Field(w.Form, "m_lastInfoFromService")).Year == 2005; i++)
					{
						Application.DoEvents();
						System.Threading.Thread.Sleep(50);
					}
					listed = list.Items.Cast<object>().Select(o => o.ToString()).ToList();
					foreach (object entry in list.Items)
					{
						if (string.Equals(entry.ToString(), "Annotation", StringComparison.OrdinalIgnoreCase))
							entry.GetType().GetField("IsUsed").SetValue(entry, true);
					}
					w.Form.DialogResult = DialogResult.OK;
					w.Form.Close();
					return true;
				}, 200);
				Assert.Equal(1, server.Requests);
				Assert.Equal(new DateTime(2005, 1, 1), server.LastCheck);
				// (Mono's registry gives subkey names in lower case)
				Assert.Contains(listed, n => string.Equals(n, "Annotation", StringComparison.OrdinalIgnoreCase));
				foreach (var x in offered)
					Assert.Contains(x.Name, listed, StringComparer.OrdinalIgnoreCase);
				// each extension once, however the registry spells its key
				Assert.Equal(listed.Count, listed.Distinct(StringComparer.OrdinalIgnoreCase).Count());
				Assert.Contains(d.Host.Host.Container.Components.Cast<IComponent>(), c => c.GetType().FullName == "DravoTec.WinForms.Annotation.Annotations");
				Assert.Contains(d.Host.TypeResolution.References, n => n.Name == "DravoTec.WinForms.Annotation");
				using (RegistryKey key = Registry.LocalMachine.OpenSubKey(root))
				{
					Assert.NotNull(key.GetValue("LastInfoFromService"));
					// the service's entries are kept for the next time, under the names the list reads
					using (RegistryKey maps = key.OpenSubKey("Maps"))
					{
						Assert.Equal("Maps", maps.GetValue("Assembly"));
						Assert.Equal("Maps.Map", maps.GetValue("ClassName"));
					}
				}
			}
		}

		[Fact]
		public void ExtensionManagerListsAnInstalledExtensionTheServiceOffersOnce()
		{
			// a clean registry as examples/DesignerHost/run.sh sets it up; the manager opened, OK, opened again
			string url = "http://127.0.0.1:" + (18000 + new Random().Next(2000)) + "/ExtensionService/WebService.asmx";
			Registry.LocalMachine.DeleteSubKeyTree(DravoTec.Stubs.ExtensionService.Setup.ProductKey + @"\Extensions", false);
			DravoTec.Stubs.ExtensionService.Setup.Install(DesignedChart.BinFolder, url, null);
			List<DravoTec.Stubs.ExtensionService.OfferedExtension> offered = DravoTec.Stubs.ExtensionService.ExtensionServer.Load(Path.Combine(DesignedChart.BinFolder, "ExtensionService.extensions.xml"));
			using (DravoTec.Stubs.ExtensionService.ExtensionServer server = new DravoTec.Stubs.ExtensionService.ExtensionServer(url, offered))
			using (DesignedChart d = new DesignedChart())
			{
				server.Start();
				for (int open = 1; open <= 2; open++)
				{
					List<object> listed = null;
					DateTime opened = DateTime.UtcNow;
					Modal.Run(() => d.Host.Invoke(d.Chart, "ExtensionManager"), w =>
					{
						if (w.TypeName != "ExtensionManager")
							return false;
						// until the service's answer is in the list (which moves the last check on)
						for (int i = 0; i < 100 && (DateTime)DesignedChart.Field(w.Form, "m_lastInfoFromService") < opened; i++)
						{
							Application.DoEvents();
							System.Threading.Thread.Sleep(50);
						}
						listed = ((ListBox)DesignedChart.Field(w.Form, "m_extensionList")).Items.Cast<object>().ToList();
						w.Form.DialogResult = DialogResult.OK;
						w.Form.Close();
						return true;
					}, 200);
					List<string> classes = listed.Select(e => (string)e.GetType().GetField("ClassName").GetValue(e)).ToList();
					Assert.Equal(classes.Count, classes.Distinct().Count());
					foreach (var x in offered)
						Assert.Contains(x.Name, listed.Select(e => e.ToString()), StringComparer.OrdinalIgnoreCase);
				}
			}
		}

		[Fact]
		public void ExternalEditorPicksBackgroundBorderGalleryAndPalette()
		{
			using (DesignedChart d = new DesignedChart())
			{
				PickingEditorService editors = new PickingEditorService();
				d.Host.EditorService = editors;
				editors.Pick = c => Choose(c, "Solid Color");
				d.Host.EditProperty(d.Chart, "Background");
				Assert.Equal("SolidBackground", d.Chart.Background.GetType().Name);
				editors.Pick = c => Choose(c, "Simple Border");
				d.Host.EditProperty(d.Chart, "Border");
				Assert.Equal("SimpleBorder", d.Chart.Border.GetType().Name);
				editors.Pick = c => Choose(c, "Pie");
				d.Host.EditProperty(d.Chart, "Gallery");
				Assert.Equal(Gallery.Pie, d.Chart.Gallery);
				// the drop-down closed without a choice keeps the gallery
				editors.Pick = null;
				d.Host.EditProperty(d.Chart, "Gallery");
				Assert.Equal(Gallery.Pie, d.Chart.Gallery);
				editors.Pick = c => Choose(c, "Area");
				d.Host.EditProperty(d.Chart, "GalleryAttributes");
				Assert.Equal(Gallery.Area, d.Chart.Gallery);
				editors.Pick = c => Choose(c, "Nature.Sky");
				// the scheme the editor hands back is set on the chart (which keeps its default
				// palette when that scheme's palette file is not among its resources)
				Assert.Equal("Nature.Sky", d.Host.EditProperty(d.Chart, "Palette"));
				Assert.Equal(6, editors.DropDowns);
				Assert.Equal(5, editors.Closed);
			}
		}

		/// <summary>A component with a renderer setting, as the web chart has.</summary>
		public class RenderedComponent : Component
		{
			string renderFormat = ".NET";

			[System.ComponentModel.Editor(typeof(ExternalEditor), typeof(System.Drawing.Design.UITypeEditor))]
			public string RenderFormat
			{
				get { return renderFormat; }
				set { renderFormat = value; }
			}
		}

		[Fact]
		public void WriterEditorListsTheRenderersAndReferencesAnInstalledWriter()
		{
			string writers = DravoTec.Stubs.ExtensionService.Setup.ProductKey + @"\OutputWriters";
			Registry.LocalMachine.CreateSubKey(writers + @"\Svg").Close();
			using (DesignedChart d = new DesignedChart())
			{
				RenderedComponent rendered = new RenderedComponent();
				d.Host.Host.Container.Add(rendered, "rendered1");
				PickingEditorService editors = new PickingEditorService();
				d.Host.EditorService = editors;
				List<string> offered = null;
				editors.Pick = c =>
				{
					ListBox list = DesignedChart.Find<ListBox>(c);
					offered = list.Items.Cast<string>().ToList();
					list.SelectedIndex = offered.FindIndex(n => string.Equals(n, "Svg", StringComparison.OrdinalIgnoreCase));
				};
				d.Host.EditProperty(rendered, "RenderFormat");
				Assert.Equal(new[] { "Auto", ".NET", "Image" }, offered.Take(3));
				Assert.Equal("svg", rendered.RenderFormat.ToLowerInvariant());
				Assert.Contains(d.Host.TypeResolution.References, n => string.Equals(n.Name, "DravoTec.WebForms.Writer.Svg", StringComparison.OrdinalIgnoreCase));
				editors.Pick = c => Choose(c, "Image");
				d.Host.EditProperty(rendered, "RenderFormat");
				Assert.Equal("Image", rendered.RenderFormat);
			}
		}

		static void Choose(Control dropDown, string item)
		{
			ListBox list = DesignedChart.Find<ListBox>(dropDown);
			list.SelectedIndex = list.Items.IndexOf(item);
		}

		[Fact]
		public void CollectionEditorRefillsTheLegendTitles()
		{
			using (DesignedChart d = new DesignedChart())
			{
				PickingEditorService editors = new PickingEditorService();
				d.Host.EditorService = editors;
				editors.Pick = c =>
				{
					Form form = (Form)c;
					System.Reflection.PropertyInfo items = null;
					for (Type t = form.GetType(); items == null && t != null; t = t.BaseType)
						items = t.GetProperty("Items", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.DeclaredOnly);
					Title north = new Title();
					north.Text = "North";
					Title south = new Title();
					south.Text = "South";
					items.SetValue(form, new object[] { north, south }, null);
					form.DialogResult = DialogResult.OK;
				};
				d.Host.EditProperty(d.Chart.LegendBox, "Titles");
				Assert.Equal(2, d.Chart.LegendBox.Titles.Count);
				Assert.Equal("South", d.Chart.LegendBox.Titles[1].Text);
			}
		}

		[Fact]
		public void CollectionEditorRefillsAxisGridLinesAndSections()
		{
			using (DesignedChart d = new DesignedChart())
			{
				PickingEditorService editors = new PickingEditorService();
				d.Host.EditorService = editors;
				object[] next = null;
				editors.Pick = c =>
				{
					Form form = (Form)c;
					System.Reflection.PropertyInfo items = null;
					for (Type t = form.GetType(); items == null && t != null; t = t.BaseType)
						items = t.GetProperty("Items", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.DeclaredOnly);
					items.SetValue(form, next, null);
					form.DialogResult = DialogResult.OK;
				};
				next = new object[] { new CustomGridLine(25, "target"), new CustomGridLine(75, "limit") };
				d.Host.EditProperty(d.Chart.AxisY, "CustomGridLines");
				Assert.Equal(2, d.Chart.AxisY.CustomGridLines.Count);
				Assert.Equal(75, d.Chart.AxisY.CustomGridLines[1].Value);
				AxisSection section = new AxisSection();
				section.From = 10;
				section.To = 20;
				next = new object[] { section };
				d.Host.EditProperty(d.Chart.AxisX, "Sections");
				Assert.Equal(1, d.Chart.AxisX.Sections.Count);
				Assert.Equal(20, d.Chart.AxisX.Sections[0].To);
			}
		}

		[Fact]
		public void TheFormIsWrittenToCodeWithTheGallerySerializerAndReadBack()
		{
			using (DesignedChart d = new DesignedChart())
			{
				d.Chart.Gallery = Gallery.Bar;
				((DravoTec.WinForms.Galleries.Bar)d.Chart.GalleryAttributes).Overlap = true;
				d.Chart.AllSeries.MarkerSize = 5;
				string code = d.Host.WriteCode("Form1");
				Assert.Contains("((DravoTec.WinForms.Galleries.Bar)(this.chart1.GalleryAttributes)).Overlap = true;", code);
				using (Form form = ChartCodeWriter.ReadBack(code, "DesignedForms.Form1"))
				{
					Chart chart = form.Controls.OfType<Chart>().Single();
					Assert.Equal(Gallery.Bar, chart.Gallery);
					Assert.True(((DravoTec.WinForms.Galleries.Bar)chart.GalleryAttributes).Overlap);
					Assert.Equal(5, chart.AllSeries.MarkerSize);
					Assert.Equal(d.Chart.Size, chart.Size);
				}
			}
		}

		[Fact]
		public void TheChartsColoursAndAdornmentsAreWrittenToCodeAsSet()
		{
			using (DesignedChart d = new DesignedChart())
			{
				d.Chart.ForeColor = System.Drawing.Color.Blue;
				d.Chart.Border = new DravoTec.WinForms.Adornments.SimpleBorder(DravoTec.WinForms.Adornments.SimpleBorderType.Raised);
				d.Chart.Background = new DravoTec.WinForms.Adornments.SolidBackground(System.Drawing.Color.Red);
				// ShouldSerializeForeColor answers by the fore colour itself.
				Assert.True(d.Chart.ShouldSerializeForeColor());
				string code = d.Host.WriteCode("Form1");
				// The border's colour was never set, so the code leaves it to the chart.
				Assert.Contains("this.chart1.Border = new DravoTec.WinForms.Adornments.SimpleBorder(DravoTec.WinForms.Adornments.SimpleBorderType.Raised);", code);
				using (Form form = ChartCodeWriter.ReadBack(code, "DesignedForms.Form1"))
				{
					Chart chart = form.Controls.OfType<Chart>().Single();
					Assert.Equal(System.Drawing.Color.Red.ToArgb(), chart.BackColor.ToArgb());
				}
			}
		}

		[Fact]
		public void ASeriesOnTheSecondaryYAxisIsWrittenToCodeAndReadBack()
		{
			using (DesignedChart d = new DesignedChart())
			{
				d.Chart.Data.Series = 2;
				d.Chart.Series[1].AxisY = d.Chart.AxisY2;
				string code = d.Host.WriteCode("Form1");
				Assert.Contains("this.chart1.Series[1].AxisY = this.chart1.AxisY2;", code);
				using (Form form = ChartCodeWriter.ReadBack(code, "DesignedForms.Form1"))
				{
					Chart chart = form.Controls.OfType<Chart>().Single();
					Assert.Same(chart.AxisY, chart.Series[0].AxisY);
					Assert.Same(chart.AxisY2, chart.Series[1].AxisY);
				}
			}
		}

		[Fact]
		public void TheDataGridAndTheLegendBoxAreWrittenToCodeAndReadBack()
		{
			using (DesignedChart d = new DesignedChart())
			{
				SmartTagItem dataGrid = d.Host.FindSmartTagItem(d.Chart, "DataGrid");
				dataGrid.Property.SetValue(dataGrid.List, true);
				d.Chart.LegendBox.ContentLayout = ContentLayout.Near;
				using (Form form = ChartCodeWriter.ReadBack(d.Host.WriteCode("Form1"), "DesignedForms.Form1"))
				{
					Chart chart = form.Controls.OfType<Chart>().Single();
					Assert.True(chart.DataGrid.Visible);
					Assert.Equal(ContentLayout.Near, chart.LegendBox.ContentLayout);
				}
			}
		}

		[Fact]
		public void TheDesignerWritesTheChartForTheWizardAndReadsItBack()
		{
			using (DesignedChart d = new DesignedChart())
			using (DesignedChart other = new DesignedChart())
			{
				d.Chart.Gallery = Gallery.Pie;
				d.Chart.AllSeries.MarkerSize = 7;
				IDesignSurfaceHandler handler = (IDesignSurfaceHandler)d.Designer.ExternalDesigner;
				MemoryStream stream = handler.SerializeComponent(d.Chart, typeof(Chart));
				Assert.Equal(0, stream.Position);
				Assert.True(stream.Length > 0);
				((IDesignSurfaceHandler)other.Designer.ExternalDesigner).DeserializeComponent(other.Chart, typeof(Chart), stream);
				Assert.Equal(Gallery.Pie, other.Chart.Gallery);
				Assert.Equal(7, other.Chart.AllSeries.MarkerSize);
			}
		}
	}
}
