using System;
using System.ComponentModel;
using System.Data;
using System.IO;
using System.Windows.Forms;
using DravoTec.WinForms;
using DravoTec.WinForms.DataProviders;
using Xunit;

namespace DravoTec.WinForms.Data.Tests
{
	/// <summary>
	/// The core's providers as a program reaches them: a source set on
	/// chart.DataSourceSettings.DataSource (with chart.DataSourceSettings.Fields mapping the
	/// columns), then what the chart holds.
	/// </summary>
	public class CoreProviderTests
	{
		private static DataTable Sales()
		{
			DataTable table = new DataTable("Sales");
			table.Columns.Add("Month", typeof(string));
			table.Columns.Add("North", typeof(double));
			table.Columns.Add("South", typeof(int));
			table.Rows.Add("Jan", 10.0, 5);
			table.Rows.Add("Feb", 20.0, 15);
			table.Rows.Add("Mar", 40.0, 25);
			return table;
		}

		/// <summary>Month labels the points; North and South are a series each.</summary>
		private static void AssertHoldsSales(Chart chart, int points = 3)
		{
			Assert.Equal(2, chart.Data.Series);
			Assert.Equal(points, chart.Data.Points);
			Assert.Equal("North", chart.Series[0].Text);
			Assert.Equal("South", chart.Series[1].Text);
			Assert.Equal("Jan", chart.AxisX.Labels[0]);
			Assert.Equal(10.0, chart.Data[0, 0]);
			Assert.Equal(15.0, chart.Data[1, 1]);
		}

		[Fact]
		public void DataTableIsReadThroughTheChartsBindingManager()
		{
			using (ChartHost host = new ChartHost())
			{
				host.Chart.DataSourceSettings.DataSource = Sales();
				AssertHoldsSales(host.Chart);
				Assert.Equal(40.0, host.Chart.Data[0, 2]);
			}
		}

		[Fact]
		public void DataSetTableIsReadThroughABindingSource()
		{
			DataSet set = new DataSet();
			set.Tables.Add(Sales());
			using (ChartHost host = new ChartHost())
			{
				host.Chart.DataSourceSettings.DataSource = new BindingSource(set, "Sales");
				AssertHoldsSales(host.Chart);
			}
		}

		[Fact]
		public void WithoutAChartADataSetGivesItsFirstTable()
		{
			DataSet set = new DataSet();
			set.Tables.Add(Sales());
			set.Tables.Add(new DataTable("Other"));
			using (ChartHost host = new ChartHost())
			{
				host.Chart.DataSourceSettings.DataSource = DataSourceSettings.DetectDataProvider(set, null);
				AssertHoldsSales(host.Chart);
			}
		}

		[Fact]
		public void RandomDataTakesTheCrosstabShapeOfTheFieldMap()
		{
			using (ChartHost host = new ChartHost())
			{
				FieldMapCollection fields = host.Chart.DataSourceSettings.Fields;
				fields.Add(new FieldMap("Month", FieldUsage.RowHeading));
				fields.Add(new FieldMap("Region", FieldUsage.ColumnHeading));
				fields.Add(new FieldMap("Sales", FieldUsage.Value));
				host.Chart.RandomData.Series = 4;
				host.Chart.RandomData.Points = 5;
				host.Render().Dispose();
				// One series per column heading, one point per row heading, as the field map asks.
				Assert.Equal(4, host.Chart.Data.Series);
				Assert.Equal(5, host.Chart.Data.Points);
				Assert.Equal("Region 0", host.Chart.Series[0].Text);
				Assert.Equal("Region 3", host.Chart.Series[3].Text);
				Assert.Equal("Month 1", host.Chart.AxisX.Labels[0]);
				Assert.Equal("Month 5", host.Chart.AxisX.Labels[4]);
				for (int i = 0; i < 4; i++)
					Assert.InRange(host.Chart.Data[i, 4], host.Chart.AxisY.Min, host.Chart.AxisY.Max);
			}
		}

		[Fact]
		public void BindingSourceGivesTheRowsItsFilterKeeps()
		{
			BindingSource source = new BindingSource(Sales(), null);
			source.Filter = "South < 20";
			using (ChartHost host = new ChartHost())
			{
				host.Chart.DataSourceSettings.DataSource = source;
				AssertHoldsSales(host.Chart, 2);
			}
		}

		[Fact]
		public void DataReaderIsReadToItsEnd()
		{
			using (ChartHost host = new ChartHost())
			{
				host.Chart.DataSourceSettings.DataSource = Sales().CreateDataReader();
				AssertHoldsSales(host.Chart);
				Assert.Equal(25.0, host.Chart.Data[1, 2]);
			}
		}

		[Fact]
		public void CsvTextIsTypedFromItsRows()
		{
			string csv = "Month,North,South\r\nJan,10,5\r\nFeb,20,15\r\nMar,40.5,25\r\n";
			using (ChartHost host = new ChartHost())
			{
				host.Chart.DataSourceSettings.DataSource = new TextProvider(new StringReader(csv));
				AssertHoldsSales(host.Chart);
				Assert.Equal(40.5, host.Chart.Data[0, 2]);
			}
		}

		[Fact]
		public void RandomDataFillsTheAskedSizeWithinTheAxis()
		{
			using (ChartHost host = new ChartHost())
			{
				host.Chart.RandomData.Series = 5;
				host.Chart.RandomData.Points = 6;
				host.Render().Dispose();
				Assert.Equal(5, host.Chart.Data.Series);
				Assert.Equal(6, host.Chart.Data.Points);
				double min = double.MaxValue, max = double.MinValue;
				for (int s = 0; s < 5; s++)
					for (int p = 0; p < 6; p++)
					{
						min = Math.Min(min, host.Chart.Data[s, p]);
						max = Math.Max(max, host.Chart.Data[s, p]);
					}
				Assert.True(max > min, "the values vary");
				Assert.InRange(min, host.Chart.AxisY.Min, host.Chart.AxisY.Max);
				Assert.InRange(max, host.Chart.AxisY.Min, host.Chart.AxisY.Max);
			}
		}

		[Fact]
		public void FieldMapGivesEachColumnItsUsage()
		{
			DataTable table = new DataTable();
			table.Columns.Add("Name", typeof(string));
			table.Columns.Add("Key", typeof(string));
			table.Columns.Add("At", typeof(double));
			table.Columns.Add("Low", typeof(double));
			table.Columns.Add("High", typeof(double));
			table.Columns.Add("Note", typeof(double));
			table.Rows.Add("one", "k1", 1.5, 2.0, 8.0, 99.0);
			table.Rows.Add("two", "k2", 3.5, 4.0, 9.0, 99.0);
			using (ChartHost host = new ChartHost())
			{
				FieldMapCollection fields = host.Chart.DataSourceSettings.Fields;
				fields.Add(new FieldMap("Name", FieldUsage.Label));
				fields.Add(new FieldMap("Key", FieldUsage.KeyLabel));
				fields.Add(new FieldMap("At", FieldUsage.XValue));
				fields.Add(new FieldMap("Low", FieldUsage.FromValue));
				fields.Add(new FieldMap("High", FieldUsage.Value));
				fields.Add(new FieldMap("Note", FieldUsage.NotUsed));
				host.Chart.DataSourceSettings.DataSource = table;
				Chart chart = host.Chart;
				Assert.Equal(1, chart.Data.Series);
				Assert.Equal(2, chart.Data.Points);
				Assert.Equal("High", chart.Series[0].Text);
				Assert.Equal(9.0, chart.Data[0, 1]);
				Assert.Equal(4.0, chart.Data.YFrom[0, 1]);
				Assert.Equal(3.5, chart.Data.X[0, 1]);
				Assert.Equal("two", chart.AxisX.Labels[1]);
				Assert.Equal("k2", chart.AxisX.KeyLabels[1]);
			}
		}

		[Fact]
		public void TextInAValueColumnFailsToRead()
		{
			DataTable table = new DataTable();
			table.Columns.Add("Month", typeof(string));
			table.Columns.Add("North", typeof(string));
			table.Rows.Add("Jan", "ten");
			using (ChartHost host = new ChartHost())
			{
				host.Chart.DataSourceSettings.Fields.Add(new FieldMap("Month", FieldUsage.Label));
				host.Chart.DataSourceSettings.Fields.Add(new FieldMap("North", FieldUsage.Value));
				Assert.Throws<FormatException>(() => host.Chart.DataSourceSettings.DataSource = table);
				table.Rows[0]["North"] = "12";
				// The chart is not left suspended: reading again repaints it.
				bool repainted = false;
				foreach (Control surface in host.Chart.Controls)
					surface.Invalidated += delegate { repainted = true; };
				host.Chart.DataSourceSettings.ReloadData();
				Assert.Equal(12.0, host.Chart.Data[0, 0]);
				Assert.True(repainted);
			}
		}

		[Fact]
		public void CsvTextWithOnlyItsHeaderLineGivesSeriesWithoutPoints()
		{
			using (ChartHost host = new ChartHost())
			{
				host.Chart.DataSourceSettings.DataSource = new TextProvider(new StringReader("Month,North,South\r\n"));
				Assert.Equal(0, host.Chart.Data.Points);
			}
		}
	}
}
