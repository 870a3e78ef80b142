using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Management.Automation;
using DravoTec.WinForms;
using ValnoVo.Commands;
using Xunit;

namespace ValnoVo.Tests.Cmdlets
{
	/// <summary>The rules underneath the jobs: argument grouping, property selection, templates, map colours.</summary>
	[Collection("ValnoVo cmdlets")]
	public class CmdletRuleTests : IDisposable
	{
		private readonly CmdletHost host = new CmdletHost();

		public CmdletRuleTests()
		{
			LicensedValnoVo.Enter();
		}

		public void Dispose()
		{
			host.Dispose();
		}

		[Fact]
		public void ExtraArgumentsAreGroupedByTheirPrefix()
		{
			host.RunClean("Probe-Chart -Values Sales -Label Region -Title 'CPU load' -Title_TextColor Red -condition_From 60 -Width 300 -Output chart.png", CmdletHost.Sales());
			ProbeChartCommand command = ProbeChartCommand.Last;
			// Title_ and Condition_ arguments go to their prefix's group, named without the prefix
			Assert.Equal("Red", command.GetTemplateFields("Title", false)["textcolor"].ToString());
			Assert.Equal("60", command.GetTemplateFields("Condition", false)["from"].ToString());
			Assert.Null(command.GetTemplateFields("Statistical", false));
			// the rest are plain inputs, lowercased
			Assert.False(command.inputs.ContainsKey("title_text"));
			Assert.Equal("300", command.inputs["width"].ToString());
			// and the title group is applied to the chart's title (-Title)
			Title title = command.m_chart.Titles[0];
			Assert.Equal("CPU load", title.Text);
			Assert.Equal(Color.Red.ToArgb(), title.TextColor.ToArgb());
		}

		[Fact]
		public void TheFirstNumberPropertyOfAnObjectBecomesTheValueAndLongsOnlyWhenThereIsNoOther()
		{
			using (ProbeChartCommand command = new ProbeChartCommand())
			{
				// text is passed over, 64-bit numbers are kept back, the first other number is taken
				PropertyFilter filter = new PropertyFilter(command.bi);
				Assert.False(filter.IsPropertySelected(CmdletHost.Row("Region", "North", "Total", 900L, "Share", 0.5, "Sales", 30)));
				Assert.Equal(new string[] { "Share" }, command.bi.m_valueFields);

				filter = new PropertyFilter(command.bi);
				Assert.True(filter.IsPropertySelected(CmdletHost.Row("Region", "North", "Total", 900L)));
				Assert.Equal(new string[] { "Region" }, command.bi.m_valueFields);
				filter.ProcessProperties();
				Assert.Equal(new string[] { "Total" }, command.bi.m_valueFields);
			}
		}

		[Fact]
		public void NamedPropertiesAreOfferedInTheirOrderAndAnUnknownOneStops()
		{
			List<string> offered = new List<string>();
			StringCollection names = new StringCollection();
			names.AddRange(new string[] { "Cost", "Region" });
			PropertyFilter filter = new PropertyFilter(null, names, null, delegate(object sender, ColumnDefinition column)
			{
				offered.Add(column.Property.Name);
				return true;
			});
			Assert.True(filter.IsPropertySelected(CmdletHost.Row("Region", "North", "Sales", 30, "Cost", 10)));
			Assert.Equal(new string[] { "Cost", "Region" }, offered.ToArray());

			names.Add("Profit");
			Exception e = Assert.ThrowsAny<Exception>(() => new PropertyFilter(null, names, null, delegate { return true; })
				.IsPropertySelected(CmdletHost.Row("Region", "North", "Cost", 10)));
			Assert.Contains("Profit", e.Message);
		}

		[Fact]
		public void PowerShellsOwnNotePropertiesAreLeftOutUnlessNamed()
		{
			List<string> offered = new List<string>();
			PropertyFilter filter = new PropertyFilter(null, null, null, delegate(object sender, ColumnDefinition column)
			{
				offered.Add(column.Property.Name);
				return true;
			});
			Assert.True(filter.IsPropertySelected(CmdletHost.Row("PSComputerName", "host1", "PSShowComputerName", true, "Sales", 30.5)));
			Assert.True(filter.ProcessProperties());
			Assert.Equal(new string[] { "Sales" }, offered.ToArray());
		}

		[Fact]
		public void ATemplateIsAppliedAndTheCommandsArgumentsWinOverIt()
		{
			// a template as ValnoVo's template designer writes one (BaseInfo.ExportTemplate with the
			// field mapping): a pie chart of Sales by Region
			host.RunClean("Probe-Chart -Values Sales -Label Region -Gallery Pie -Output first.png", CmdletHost.Sales());
			string template = host.PathOf("pie.pgt");
			ProbeChartCommand.Last.bi.ExportTemplate(template, null, SerializeFlags.None);
			Assert.True(File.Exists(template));

			// the template gives the gallery
			host.RunClean("Probe-Chart -Values Sales -Label Region -Template '" + template + "' -Output second.png", CmdletHost.Sales());
			Chart chart = ProbeChartCommand.Last.m_chart;
			Assert.Equal(Gallery.Pie, chart.Gallery);
			Assert.Equal(50.0, chart.Data[0, 1]);
			Assert.Equal("Middle", chart.AxisX.Labels[1]);

			// the command's own values and arguments win over the template's; its label fills the gap
			host.RunClean("Probe-Chart -Values Cost -Template '" + template + "' -Gallery Lines -Output third.png", CmdletHost.Sales());
			chart = ProbeChartCommand.Last.m_chart;
			Assert.Equal(Gallery.Lines, chart.Gallery);
			Assert.Equal(20.0, chart.Data[0, 1]);
			Assert.Equal("Middle", chart.AxisX.Labels[1]);
		}

		[Fact]
		public void APaletteIsNamedAsOnTheCommandLineAndStandsForTheGaugesOwn()
		{
			// "Mocha" (the command-line form of the palette list's names) is the gauge palette
			// "BrownSugar": the gauge's face changes colour and the binder reports no unknown name
			host.RunClean("Out-Gauge -Value CPU -Output plain.png", new object[] { CmdletHost.Row("CPU", 42) });
			host.RunClean("Out-Gauge -Value CPU -Palette Mocha -Output mocha.png", new object[] { CmdletHost.Row("CPU", 42) });
			using (Bitmap plain = CmdletHost.Load(host.PathOf("plain.png")))
			using (Bitmap mocha = CmdletHost.Load(host.PathOf("mocha.png")))
			{
				Point face = new Point(plain.Width / 4, plain.Height / 2);
				Assert.NotEqual(plain.GetPixel(face.X, face.Y).ToArgb(), mocha.GetPixel(face.X, face.Y).ToArgb());
			}
		}

		[Fact]
		public void ANumberColumnWhoseFirstValueIsAWrappedDateKeepsDates()
		{
			DateTime day = new DateTime(2020, 1, 2);
			PSObject row = CmdletHost.Row("When", new PSObject(day));
			PsPropertyDescriptor column = new PsPropertyDescriptor(null, row.Properties["When"] as PSPropertyInfo, typeof(double));
			Assert.Equal(day, column.GetValue(row));
			Assert.Equal(typeof(DateTime), column.PropertyType);
		}

		[Fact]
		public void ColourStepsRunFromTheFirstColourToTheSecond()
		{
			ColorBlender blender = new ColorBlender(Color.Red, Color.Blue, 3);
			Assert.Equal(Color.FromArgb(255, 0, 0).ToArgb(), blender.NextColor().ToArgb());
			Assert.Equal(Color.FromArgb(127, 0, 127).ToArgb(), blender.NextColor().ToArgb());
			Assert.Equal(Color.FromArgb(0, 0, 255).ToArgb(), blender.NextColor().ToArgb());

			// Out-Map bands the values' range in -Steps bands, coloured -ColorFrom .. -ColorTo
			MapFolder.Prepare(host);
			host.RunClean("Probe-Map -MapSource Test -Values Sales -Label Region -ColorFrom Red -ColorTo Blue -Steps 3 -Output map.png", CmdletHost.Sales());
			ConditionalAttributesCollection bands = ProbeMapCommand.Last.m_chart.ConditionalAttributes;
			Assert.Equal(3, bands.Count);
			Assert.Equal(Color.Red.ToArgb(), bands[0].Color.ToArgb());
			Assert.Equal(Color.Blue.ToArgb(), bands[2].Color.ToArgb());
			Assert.True(bands[0].Condition.To <= bands[1].Condition.From + 1e-9);
		}

		[Fact]
		public void MapRegionsMatchTheDataLabels()
		{
			MapFolder.Prepare(host);
			host.RunClean("Probe-Map -MapSource Test -Values Sales -Label Region -Output map.png", CmdletHost.Sales());
			DravoTec.WinForms.Maps.Map map = ProbeMapCommand.Last.Map;
			foreach (string region in new string[] { "North", "Middle", "South" })
				Assert.Equal(region, map.FindMapRegion(region).DataText);
			Assert.Null(map.FindMapRegion("Atlantis"));
		}

		/// <summary>A stream that gives at most 100 bytes a read, as a network stream may.</summary>
		private class TrickleStream : MemoryStream
		{
			public TrickleStream(byte[] data) : base(data) { }

			public override int Read(byte[] buffer, int offset, int count)
			{
				return base.Read(buffer, offset, Math.Min(count, 100));
			}
		}

		[Fact]
		public void AStreamReadInShortPiecesIsCopiedWhole()
		{
			byte[] data = Enumerable.Range(0, 1000).Select(i => (byte)i).ToArray();
			string file = (string)((ISerializer)new FileStreamAdapter()).LoadStream(new TrickleStream(data));
			try
			{
				Assert.Equal(data, File.ReadAllBytes(file));
			}
			finally
			{
				File.Delete(file);
			}
		}
	}
}
