using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Text;
using System.Xml;
using DravoTec.WinForms;
using DravoTec.WinForms.DataProviders;
using DravoTec.WinForms.Internal;
using Xunit;

namespace DravoTec.WinForms.Data.Tests
{
	public class XmlDataProviderTests
	{
		private const string Columns =
			"<COLUMNS>" +
			"<COLUMN NAME=\"Month\" TYPE=\"string\"/>" +
			"<COLUMN NAME=\"Sales\" TYPE=\"double\" DESCRIPTION=\"Sales (k$)\"/>" +
			"<COLUMN NAME=\"Units\" TYPE=\"integer\"/>" +
			"</COLUMNS>";

		private const string AttributeRows = "<DATA>" + Columns +
			"<ROW Month=\"Jan\" Sales=\"10.5\" Units=\"3\"/>" +
			"<ROW Month=\"Feb\" Sales=\"20.25\" Units=\"4\"/>" +
			"<ROW Month=\"Mar\" Sales=\"30\" Units=\"5\"/>" +
			"</DATA>";

		private const string ElementRows = "<DATA>" + Columns +
			"<ROW><Month>Jan</Month><Sales>10.5</Sales><Units>3</Units></ROW>" +
			"<ROW><Month>Feb</Month><Sales>20.25</Sales><Units>4</Units></ROW>" +
			"<ROW><Month>Mar</Month><Sales>30</Sales><Units>5</Units></ROW>" +
			"</DATA>";

		private static void AssertChartHoldsTheRows(Chart chart)
		{
			Assert.Equal(2, chart.Data.Series);
			Assert.Equal(3, chart.Data.Points);
			Assert.Equal(new[] { 10.5, 20.25, 30.0 }, new[] { chart.Data[0, 0], chart.Data[0, 1], chart.Data[0, 2] });
			Assert.Equal(new[] { 3.0, 4.0, 5.0 }, new[] { chart.Data[1, 0], chart.Data[1, 1], chart.Data[1, 2] });
			Assert.Equal("Jan", chart.AxisX.Labels[0]);
			Assert.Equal("Mar", chart.AxisX.Labels[2]);
			// The series are named after the columns, by DESCRIPTION where one is given.
			Assert.Equal("Sales (k$)", chart.Series[0].Text);
			Assert.Equal("Units", chart.Series[1].Text);
		}

		[Fact]
		public void ReadsRowsWithValuesAsAttributesIntoTheChart()
		{
			using (ChartHost host = new ChartHost())
			{
				XmlDataProvider provider = new XmlDataProvider();
				provider.LoadXml(AttributeRows);
				host.Chart.DataSourceSettings.DataSource = provider;
				AssertChartHoldsTheRows(host.Chart);
				// The rows end with the document, so reading again starts from the first ROW.
				host.Chart.DataSourceSettings.ReloadData();
				AssertChartHoldsTheRows(host.Chart);
			}
		}

		[Fact]
		public void ReadsAttributeRowsInADefaultNamespace()
		{
			using (ChartHost host = new ChartHost())
			{
				XmlDataProvider provider = new XmlDataProvider();
				provider.LoadXml(AttributeRows.Replace("<DATA>", "<DATA xmlns=\"urn:sales\">"));
				host.Chart.DataSourceSettings.DataSource = provider;
				AssertChartHoldsTheRows(host.Chart);
			}
		}

		[Fact]
		public void ReadsRowsWithValuesAsChildElementsFromAStream()
		{
			using (ChartHost host = new ChartHost())
			{
				XmlDataProvider provider = new XmlDataProvider();
				provider.Load(new MemoryStream(Encoding.UTF8.GetBytes(ElementRows)));
				host.Chart.DataSourceSettings.DataSource = provider;
				AssertChartHoldsTheRows(host.Chart);
			}
		}

		[Fact]
		public void ReadsRowsGivenAsNodes()
		{
			XmlDocument document = new XmlDocument();
			document.LoadXml(AttributeRows);
			using (ChartHost host = new ChartHost())
			{
				// COLUMNS and ROW items from a list of navigable nodes; anything else is ignored.
				XmlDataProvider provider = new XmlDataProvider();
				List<XmlNode> nodes = new List<XmlNode>();
				foreach (XmlNode node in document.DocumentElement.ChildNodes)
					nodes.Add(node);
				nodes.Add(document.CreateElement("OTHER"));
				provider.Load(nodes);
				host.Chart.DataSourceSettings.DataSource = provider;
				AssertChartHoldsTheRows(host.Chart);
			}
		}

		[Fact]
		public void ReadsANodeListWithColumnsSetInCode()
		{
			XmlDocument document = new XmlDocument();
			document.LoadXml(ElementRows);
			using (ChartHost host = new ChartHost())
			{
				XmlDataProvider provider = new XmlDataProvider();
				provider.Columns.Add(new XmlColumn("Month", typeof(string)));
				provider.Columns.Add(new XmlColumn("Sales", typeof(double), "Sales (k$)"));
				provider.Columns.Add(new XmlColumn("Units", typeof(int), ""));
				provider.Load(document.SelectNodes("/DATA/ROW"));
				host.Chart.DataSourceSettings.DataSource = provider;
				AssertChartHoldsTheRows(host.Chart);
			}
		}

		private static IDataProvider Read(string xml, Action<XmlDataProvider> setup = null)
		{
			XmlDataProvider provider = new XmlDataProvider();
			if (setup != null)
				setup(provider);
			provider.LoadXml(xml);
			return provider;
		}

		private static object Value(IDataProvider provider, string name)
		{
			return provider.GetItemProperties()[name].GetValue(provider.Current);
		}

		[Fact]
		public void EachColumnTypeIsParsedToItsType()
		{
			IDataProvider provider = Read("<D><COLUMNS>" +
				"<COLUMN NAME=\"s\" TYPE=\"string\"/><COLUMN NAME=\"i\" TYPE=\"Integer\"/>" +
				"<COLUMN NAME=\"d\" TYPE=\"double\"/><COLUMN NAME=\"h\" TYPE=\"short\"/>" +
				"<COLUMN NAME=\"f\" TYPE=\"float\"/><COLUMN NAME=\"b\" TYPE=\"boolean\"/>" +
				"<COLUMN NAME=\"y\" TYPE=\"byte\"/><COLUMN NAME=\"t\" TYPE=\"DATE\"/>" +
				"</COLUMNS><ROW s=\"x\" i=\"-7\" d=\"1,234.5\" h=\"12\" f=\"0.5\" b=\"true\" y=\"255\" t=\"3/15/2021\"/></D>");
			PropertyDescriptorCollection columns = provider.GetItemProperties();
			Assert.Equal(new[] { typeof(string), typeof(int), typeof(double), typeof(short), typeof(float), typeof(bool), typeof(byte), typeof(DateTime) },
				new[] { columns[0].PropertyType, columns[1].PropertyType, columns[2].PropertyType, columns[3].PropertyType,
					columns[4].PropertyType, columns[5].PropertyType, columns[6].PropertyType, columns[7].PropertyType });
			Assert.True(provider.MoveNext());
			Assert.Equal("x", Value(provider, "s"));
			Assert.Equal(-7, Value(provider, "i"));
			// Numbers are read with the provider's culture (en-US by default).
			Assert.Equal(1234.5, Value(provider, "d"));
			Assert.Equal((short)12, Value(provider, "h"));
			Assert.Equal(0.5f, Value(provider, "f"));
			Assert.Equal(true, Value(provider, "b"));
			Assert.Equal((byte)255, Value(provider, "y"));
			// Dates follow the culture's short date pattern unless DateFormat is set.
			Assert.Equal(new DateTime(2021, 3, 15), Value(provider, "t"));
			Assert.False(provider.MoveNext());
		}

		[Fact]
		public void DateFormatAndCultureDecideHowValuesAreRead()
		{
			IDataProvider provider = Read("<D><COLUMNS><COLUMN NAME=\"t\" TYPE=\"date\"/><COLUMN NAME=\"d\" TYPE=\"double\"/></COLUMNS>" +
				"<ROW t=\"2021-03-15\" d=\"2,5\"/></D>", p =>
				{
					p.DateFormat = "yyyy-MM-dd";
					p.Culture = new System.Globalization.CultureInfo("de-DE");
				});
			Assert.True(provider.MoveNext());
			Assert.Equal(new DateTime(2021, 3, 15), Value(provider, "t"));
			Assert.Equal(2.5, Value(provider, "d"));
		}

		[Fact]
		public void MissingAndEmptyValuesAreNull()
		{
			IDataProvider provider = Read("<D><COLUMNS><COLUMN NAME=\"s\" TYPE=\"string\"/><COLUMN NAME=\"d\" TYPE=\"double\"/></COLUMNS>" +
				"<ROW><s></s><d></d></ROW><ROW/></D>", p => p.RowsAsElements = true);
			Assert.True(provider.MoveNext());
			Assert.Equal("", Value(provider, "s"));
			Assert.Null(Value(provider, "d"));
			Assert.True(provider.MoveNext());
			Assert.Null(Value(provider, "s"));
			Assert.Null(Value(provider, "d"));
		}

		[Fact]
		public void ColumnsSetInCodeOverrideTheColumnsElement()
		{
			XmlDataProvider provider = new XmlDataProvider();
			provider.LoadXml(AttributeRows);
			provider.Columns.Add(new XmlColumn("Units", typeof(double), "Pieces"));
			IDataProvider dp = provider;
			PropertyDescriptorCollection columns = dp.GetItemProperties();
			Assert.Equal(1, columns.Count);
			Assert.Equal("Pieces", columns[0].DisplayName);
			Assert.True(dp.MoveNext());
			Assert.Equal(3.0, columns[0].GetValue(dp.Current));
			Assert.Equal(-1, dp.Count);
			Assert.Equal(DataProviderFlags.IsTable, dp.Flags);
		}

		[Theory]
		[InlineData("<D><ROW a=\"1\"/></D>", "InvalidXmlFile")]
		[InlineData("<D><COLUMNS/><ROW a=\"1\"/></D>", "InvalidXmlFile")]
		[InlineData("<D><COLUMNS><COLUMN NAME=\"a\"/></COLUMNS></D>", "InvalidColumnAttrs")]
		[InlineData("<D><COLUMNS><COLUMN TYPE=\"string\"/></COLUMNS></D>", "InvalidColumnAttrs")]
		[InlineData("<D><COLUMNS><COLUMN NAME=\"a\" TYPE=\"decimal\"/></COLUMNS></D>", "InvalidColumnType")]
		public void ABadSchemaIsRejected(string xml, string key)
		{
			string[] messages =
			{
				"InvalidXmlFile", "The XML data does not declare any columns (COLUMNS/COLUMN).",
				"InvalidColumnAttrs", "Each COLUMN element must have NAME and TYPE attributes.",
				"InvalidColumnType", "The column type is not valid. Valid types are string, integer, double, short, float, boolean, byte and date.",
			};
			IDataProvider provider = Read(xml);
			Exception e = Assert.ThrowsAny<Exception>(() => provider.GetItemProperties());
			Assert.Equal(messages[Array.IndexOf(messages, key) + 1], e.Message);
		}

		[Fact]
		public void AValueThatDoesNotParseThrows()
		{
			IDataProvider provider = Read("<D><COLUMNS><COLUMN NAME=\"d\" TYPE=\"integer\"/></COLUMNS><ROW d=\"abc\"/></D>");
			Assert.True(provider.MoveNext());
			Assert.Throws<FormatException>(() => Value(provider, "d"));
		}
	}
}
