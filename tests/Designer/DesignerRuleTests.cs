using System;
using System.CodeDom;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.ComponentModel.Design.Serialization;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Windows.Forms;
using DravoTec.Examples.DesignerHost;
using DravoTec.Stubs.ExtensionService;
using DravoTec.WinForms;
using DravoTec.WinForms.Internal;
using Microsoft.Win32;
using Xunit;

namespace DravoTec.Designer.Tests
{
	/// <summary>
	/// The rules underneath the designer's jobs: the extension manager's list handling, type and
	/// namespace resolution, the persisters' formats, the gallery serializer, the service client.
	/// </summary>
	public class DesignerRuleTests
	{
		static Chart NewChart()
		{
			Chart.SetLicenseString(string.Empty);
			return new Chart();
		}

		// ---- extension manager ----

		[Fact]
		public void ExtensionListKeepsThisPlatformsEntriesAndMarksTheInstalledOnes()
		{
			string path = @"Software\DravoTecDesignerTests\Extensions" + Guid.NewGuid().ToString("N");
			using (RegistryKey root = Registry.LocalMachine.CreateSubKey(path))
			{
				using (RegistryKey k = root.CreateSubKey("Annotations"))
				{
					k.SetValue("Assembly", "Annotation");
					k.SetValue("ClassName", "Annotation.Annotations");
					k.SetValue("Platform", "WinForms");
					k.SetValue("Use", "True");
				}
				using (RegistryKey k = root.CreateSubKey("WebOnly"))
					k.SetValue("Platform", "WebForms");
				using (RegistryKey k = root.CreateSubKey("Missing"))
				{
					k.SetValue("Assembly", "NoSuchExtension");
					k.SetValue("Combinable", "True");
				}
			}
			try
			{
				TypeResolutionService types = new TypeResolutionService();
				ExtensionManager manager = new ExtensionManager();
				RegistryKey key = Registry.LocalMachine.OpenSubKey(path);
				Array items = (Array)DesignedChart.Call(manager, "GetItems", key, types, "WinForms", true, 3);
				Dictionary<string, object> byName = items.Cast<object>().ToDictionary(i => i.ToString().ToLowerInvariant());
				Assert.Equal(2, items.Length);
				Assert.False(byName.ContainsKey("webonly"));
				object annotations = byName["annotations"], missing = byName["missing"];
				Assert.True(Get<bool>(annotations, "IsInstalled"));
				Assert.True(Get<bool>(annotations, "IsReferenced"));
				Assert.True(Get<bool>(annotations, "IsUsed")); // a stored choice counts for a new chart
				Assert.False(Get<bool>(missing, "IsInstalled"));
				Assert.True(Get<bool>(missing, "IsCombinable"));
				manager.Dispose();
			}
			finally
			{
				Registry.LocalMachine.DeleteSubKeyTree(path, false);
			}
		}

		static T Get<T>(object entry, string field)
		{
			return (T)entry.GetType().GetField(field).GetValue(entry);
		}

		[Fact]
		public void UsingANonCombinableExtensionClearsTheOtherNonCombinableOnes()
		{
			using (ExtensionManager manager = new ExtensionManager())
			{
				Type entryType = typeof(ExtensionManager).GetNestedType("ExtensionEntry", BindingFlags.NonPublic);
				ListBox list = (ListBox)DesignedChart.Field(manager, "m_extensionList");
				object Make(string name, bool combinable, bool used)
				{
					object e = Activator.CreateInstance(entryType, true);
					entryType.GetField("Name").SetValue(e, name);
					entryType.GetField("IsCombinable").SetValue(e, combinable);
					entryType.GetField("IsUsed").SetValue(e, used);
					list.Items.Add(e);
					return e;
				}
				object maps = Make("Maps", false, true);
				object treeMap = Make("TreeMap", false, false);
				object statistics = Make("Statistical", true, true);
				typeof(ExtensionManager).GetField("m_selectedEntry", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(manager, treeMap);
				DesignedChart.Call(manager, "SetUse", true);
				Assert.False(Get<bool>(maps, "IsUsed"));
				Assert.True(Get<bool>(treeMap, "IsUsed"));
				Assert.True(Get<bool>(statistics, "IsUsed"));
				Assert.Equal("DravoTec.WinForms.Maps", DesignedChart.Call(manager, "GetFullName", "Maps", "WinForms"));
			}
		}

		[Fact]
		public void ANewChartSkipsTheExtensionDialogUnlessShowUIIsSet()
		{
			Setup.Install(null, "http://127.0.0.1:9/none", null);
			using (RegistryKey root = Registry.LocalMachine.CreateSubKey(Setup.ProductKey + @"\Extensions"))
			{
				root.CreateSubKey("Annotations").Close();
				root.SetValue("ShowUI", "False");
			}
			List<SeenWindow> seen = null;
			IComponent[] added = new IComponent[0];
			seen = Modal.Run(() => added = ExtensionManager.Launch(new TypeResolutionService(), null, typeof(Chart), true));
			Assert.Null(added);
			Assert.Empty(seen);
		}

		[Fact]
		public void TheExtensionDialogOpensWhenNoExtensionIsForThisPlatform()
		{
			string root = Setup.ProductKey + @"\Extensions";
			Registry.LocalMachine.DeleteSubKeyTree(root, false);
			using (RegistryKey key = Registry.LocalMachine.CreateSubKey(root))
			{
				key.SetValue("CheckForNew", "False");
				using (RegistryKey k = key.CreateSubKey("WebOnly"))
					k.SetValue("Platform", "WebForms");
			}
			IComponent[] added = new IComponent[0];
			List<SeenWindow> seen = Modal.Run(() => added = ExtensionManager.Launch(new TypeResolutionService(), null, typeof(Chart), false));
			Assert.Null(added);
			Assert.Equal(new[] { "ExtensionManager" }, seen.Select(w => w.TypeName));
		}

		// ---- names and types ----

		[Fact]
		public void DesignerNamesComeFromTheNamespaceSegmentAfterTheProduct()
		{
			Assert.Equal("WinForms", WizardHost.ExtractNamespaceSegment("DravoTec", "DravoTec.WinForms.Chart"));
			Assert.Null(WizardHost.ExtractNamespaceSegment("DravoTec", "DravoTec.Chart"));
			Assert.Null(WizardHost.ExtractNamespaceSegment("DravoTec", "Other.WinForms.Chart"));
			Assert.Equal("WinForms", WizardHost.ResolveDesignerName("DravoTec", typeof(Chart)));
			// a chart class of the user's own is named by its base class
			Assert.Equal("WinForms", WizardHost.ResolveDesignerName("DravoTec", typeof(UserApplication.MyChart)));
		}


		[Fact]
		public void TypeHelpersFindTypesAndPrimitiveArrays()
		{
			Assembly core = typeof(Chart).Assembly;
			Assert.Same(typeof(Chart), TypeHelpers.FindType(core, "DravoTec.WinForms.Chart"));
			Assert.Same(typeof(int[]), TypeHelpers.FindType(core, "System.Int32[]"));
			Assert.Same(typeof(double[]), TypeHelpers.FindType(core, "System.Double[]"));
			Assert.Null(TypeHelpers.FindType(core, "System.String[]"));
			Assert.True(TypeHelpers.IsSimpleType(typeof(Color)));
			Assert.False(TypeHelpers.IsSimpleType(typeof(Font)));
			object created = TypeHelpers.CreateSerializedObject(typeof(int[]), null, core);
			Assert.Empty((int[])created);
			// a create handler's object comes first (the designer's extension resolution)
			object handed = new Title();
			EventHandler handler = (s, e) => e.GetType().GetProperty("Object").SetValue(e, handed, null);
			Assert.Same(handed, TypeHelpers.CreateSerializedObject(typeof(Title), handler, core));
		}

		[Fact]
		public void TypeResolutionFindsTypesByFullNameThroughTheDesignerService()
		{
			TypeResolutionService types = new TypeResolutionService();
			Type found = AssemblyFilter.TryGetFullTypeByShortName("DravoTec.WinForms.Adornments.SimpleBorder", "DravoTec.WinForms.Adornments", types, typeof(Chart).Assembly);
			Assert.Equal("DravoTec.WinForms.Adornments.SimpleBorder", found.FullName);
			Assert.Same(found, AssemblyFilter.TryGetFullTypeByShortName("DravoTec.WinForms.Adornments.SimpleBorder", "DravoTec.WinForms.Adornments", null, typeof(Chart).Assembly));
			Assert.Null(AssemblyFilter.TryGetFullTypeByShortName("DravoTec.WinForms.NoSuchType", typeof(Chart).Assembly.FullName, types, typeof(Chart).Assembly));
			Assert.True(AssemblyFilter.IsAllowed(typeof(Chart).Assembly));
			Assert.False(AssemblyFilter.IsAllowed(AppDomain.CurrentDomain.DefineDynamicAssembly(new AssemblyName("NoFile"), System.Reflection.Emit.AssemblyBuilderAccess.Run)));
		}

		// ---- persisters ----

		static Chart Designed()
		{
			Chart chart = NewChart();
			chart.Gallery = Gallery.Pie;
			chart.AllSeries.MarkerSize = 9;
			chart.LegendBox.Visible = false;
			return chart;
		}

		static void AssertDesigned(Chart chart)
		{
			Assert.Equal(Gallery.Pie, chart.Gallery);
			Assert.Equal(9, chart.AllSeries.MarkerSize);
			Assert.False(chart.LegendBox.Visible);
		}

		/// <summary>Writes a chart as Chart.Export does, through another writer.</summary>
		static void Write(Chart chart, IPersistBase writer)
		{
			writer.FileContents = (int)FileContents.Default;
			writer.Culture = CultureInfo.InvariantCulture;
			((IPersistable)chart).Serialize(true, writer);
		}

		[Fact]
		public void TheDesignersBinaryWriterWritesTheChartsFormat()
		{
			MemoryStream stream = new MemoryStream();
			using (IPersistBase writer = ((IContainerX)NewChart()).CreateBinaryWriter(stream))
				Write(Designed(), writer);
			byte[] bytes = stream.ToArray();
			Assert.Equal("CFX7", Encoding.ASCII.GetString(bytes, 0, 4));
			stream.Position = 0;
			Chart read = NewChart();
			read.Import(((IContainerX)read).CreateBinaryReader(stream));
			AssertDesigned(read);
		}

		[Fact]
		public void TheDesignersBinaryReaderReadsTheChartsFormat()
		{
			Chart source = Designed();
			MemoryStream stream = new MemoryStream();
			source.Export(stream);
			stream.Position = 0;
			Chart read = NewChart();
			read.Import(new BinaryPersistReader(stream));
			AssertDesigned(read);
		}

		[Fact]
		public void TheDesignersXmlWriterAndLoaderRoundTripAChart()
		{
			MemoryStream stream = new MemoryStream();
			XmlPersistWriter writer = new XmlPersistWriter(stream, CultureInfo.InvariantCulture, PersFlags.Xml);
			// (the chart's Serialize ends the file: it disposes the writer, which closes the root)
			Write(Designed(), writer);
			string xml = Encoding.UTF8.GetString(stream.ToArray());
			// element names in capitals, as the chart's own XML files have them
			Assert.Contains("<CFX7>", xml);
			Assert.Contains("<GALLERY>Pie</GALLERY>", xml);
			Assert.Contains("<MARKERSIZE>9</MARKERSIZE>", xml);
			Chart read = NewChart();
			read.Import(new XmlPersistLoader(new MemoryStream(Encoding.UTF8.GetBytes(xml)), read, CultureInfo.InvariantCulture));
			AssertDesigned(read);
			// and the chart reads the designer's XML as its own
			Chart chartRead = NewChart();
			chartRead.Import(FileFormat.Xml, new MemoryStream(Encoding.UTF8.GetBytes(xml)));
			AssertDesigned(chartRead);
		}

		[Fact]
		public void PersistedValuesConvertBackAsTheWritersWriteThem()
		{
			Assert.Equal(Color.FromArgb(0x10, 0x20, 0x30).ToArgb(), AssemblyFilter.StringToColor("#ff102030").ToArgb());
			Assert.Equal(Color.FromArgb(0x80, 0x10, 0x20, 0x30).ToArgb(), AssemblyFilter.StringToColor("#" + Color.FromArgb(0x80, 0x10, 0x20, 0x30).Name).ToArgb());
			Assert.Equal(Color.Red, AssemblyFilter.StringToColor("Red"));
			Assert.Equal(new Point(3, -4), AssemblyFilter.StringToPoint(new Point(3, -4).ToString()));
			DateTime when = new DateTime(2008, 6, 2, 13, 45, 0);
			Assert.Equal(when, AssemblyFilter.ToDateTime(AssemblyFilter.EncodeDate(when)));
			bool b;
			Assert.True(AssemblyFilter.ParseBool("True", out b) && b);
			Assert.True(AssemblyFilter.ParseBool("0", out b) && !b);
			Assert.False(AssemblyFilter.ParseBool("maybe", out b));
			Assert.Equal(Color.FromArgb(128, Color.Blue), AssemblyFilter.ApplyAlpha(Color.Blue, 128));
		}

		[Fact]
		public void AMissingRegistryKeyFallsBackToDefaults()
		{
			RegistryPersistReader reader = new RegistryPersistReader(Registry.LocalMachine, @"Software\DravoTecDesignerTests\NoSuchKey" + Guid.NewGuid().ToString("N"));
			Assert.False(((IPersistBase)reader).Start(null, null, PersFlags.User));
			using (RegistryKey key = Registry.LocalMachine.CreateSubKey(Setup.ProductKey))
				key.DeleteValue("PathName", false);
			Assert.Equal("bin", ProductInfo.GetSubdirectory("bin"));
		}

		[Fact]
		public void TheRegistryReaderLoadsAnObjectNamedByTypeAndAssembly()
		{
			string path = @"Software\DravoTecDesignerTests\Object" + Guid.NewGuid().ToString("N");
			using (RegistryKey root = Registry.LocalMachine.CreateSubKey(path))
			using (RegistryKey k = root.CreateSubKey("Background"))
			{
				k.SetValue("type", typeof(DravoTec.WinForms.Adornments.SolidBackground).FullName);
				k.SetValue("assembly", typeof(Chart).Assembly.FullName);
			}
			try
			{
				IPersistBase reader = new RegistryPersistReader(Registry.LocalMachine, path);
				Assert.True(reader.Start(null, null, PersFlags.User));
				Assert.IsType<DravoTec.WinForms.Adornments.SolidBackground>(reader.Serialize("Background", null, null, ObjFlags.None));
				reader.Dispose();
			}
			finally
			{
				Registry.LocalMachine.DeleteSubKeyTree(path, false);
			}
		}

		// ---- gallery serializer ----

		[Fact]
		public void GallerySerializerWritesTheGallerysPropertiesThroughATypedCast()
		{
			using (DesignedChart d = new DesignedChart())
			{
				d.Chart.Gallery = Gallery.Bar;
				DravoTec.WinForms.Galleries.Bar bar = (DravoTec.WinForms.Galleries.Bar)d.Chart.GalleryAttributes;
				bar.Overlap = true;
				DesignerSerializationManager manager = new DesignerSerializationManager(d.Host.Host);
				using (manager.CreateSession())
				{
					IDesignerSerializationManager m = manager;
					Type provider = typeof(CodeDomSerializer).Assembly.GetType("System.ComponentModel.Design.Serialization.CodeDomSerializationProvider", false);
					if (provider != null && m.GetSerializer(typeof(PropertyDescriptor), typeof(MemberCodeDomSerializer)) == null)
						m.AddSerializationProvider((IDesignerSerializationProvider)Activator.CreateInstance(provider, true));
					CodeDomSerializer serializer = (CodeDomSerializer)m.GetSerializer(bar.GetType(), typeof(CodeDomSerializer));
					Assert.IsType<GalleryObjSerializer>(serializer);
					CodeExpression target = new CodePropertyReferenceExpression(new CodeFieldReferenceExpression(new CodeThisReferenceExpression(), "chart1"), "GalleryAttributes");
					m.Context.Push(new ExpressionContext(target, typeof(object), d.Chart, bar));
					CodeStatementCollection code = (CodeStatementCollection)serializer.Serialize(m, bar);
					m.Context.Pop();
					StringWriter text = new StringWriter();
					foreach (CodeStatement statement in code)
						CodeDomProvider.CreateProvider("C#").GenerateCodeFromStatement(statement, text, new CodeGeneratorOptions());
					Assert.Equal("((DravoTec.WinForms.Galleries.Bar)(this.chart1.GalleryAttributes)).Overlap = true;", text.ToString().Trim());
				}
			}
		}

		// ---- extension service ----

		[Fact]
		public void TheServiceClientGetsTheExtensionsPublishedSinceTheLastCheck()
		{
			string url = "http://127.0.0.1:" + (20000 + new Random().Next(2000)) + "/ExtensionService/WebService.asmx";
			List<OfferedExtension> offered = ExtensionServer.Load(Path.Combine(DesignedChart.BinFolder, "ExtensionService.extensions.xml"));
			using (ExtensionServer server = new ExtensionServer(url, offered))
			{
				server.Start();
				DravoTec.Designer.ExtensionService.WebService client = new DravoTec.Designer.ExtensionService.WebService();
				client.Url = url;
				DravoTec.Designer.ExtensionService.ExtensionInfo[] all = client.GetExtensionInfo(new DateTime(2005, 1, 1));
				Assert.Equal(offered.Select(o => o.Name), all.Select(i => i.name));
				Assert.Equal("Maps.Map", all.Single(i => i.name == "Maps").className);
				Assert.True(all.Single(i => i.name == "Maps").newControl);
				Assert.True(all.Single(i => i.name == "Statistical").combinable);
				DravoTec.Designer.ExtensionService.ExtensionInfo[] recent = client.GetExtensionInfo(new DateTime(2008, 4, 1));
				Assert.Equal(new[] { "Maps" }, recent.Select(i => i.name));
				DravoTec.Designer.ExtensionService.ExtensionInfo[] none = client.GetExtensionInfo(new DateTime(2010, 1, 1));
				Assert.True(none == null || none.Length == 0);
				Assert.Equal(3, server.Requests);
			}
		}
	}
}

namespace UserApplication
{
	/// <summary>A chart class of a user's application (outside the product's namespaces).</summary>
	public class MyChart : DravoTec.WinForms.Chart
	{
	}
}
