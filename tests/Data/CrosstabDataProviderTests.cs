using System;
using System.Data;
using DravoTec.WinForms;
using DravoTec.WinForms.DataProviders;
using Xunit;

namespace DravoTec.WinForms.Data.Tests
{
	public class CrosstabDataProviderTests
	{
		private static DataTable SalesTable()
		{
			DataTable table = new DataTable();
			table.Columns.Add("Month", typeof(string));
			table.Columns.Add("Region", typeof(string));
			table.Columns.Add("Sales", typeof(double));
			table.Rows.Add("Jan", "East", 10.0);
			table.Rows.Add("Jan", "West", 20.0);
			table.Rows.Add("Feb", "East", 30.0);
			table.Rows.Add("Feb", "West", 40.0);
			table.Rows.Add("Mar", "East", 50.0);
			return table;
		}

		[Fact]
		public void PivotsAFlatTableIntoTheChart()
		{
			using (ChartHost host = new ChartHost())
			{
				Chart chart = host.Chart;
				chart.DataSourceSettings.Fields.Add(new FieldMap("Month", FieldUsage.RowHeading));
				chart.DataSourceSettings.Fields.Add(new FieldMap("Region", FieldUsage.ColumnHeading));
				chart.DataSourceSettings.Fields.Add(new FieldMap("Sales", FieldUsage.Value));
				chart.DataSourceSettings.DataSource = new CrosstabDataProvider(SalesTable());

				Assert.Equal(2, chart.Data.Series);
				Assert.Equal(3, chart.Data.Points);
				Assert.Equal(10.0, chart.Data[0, 0]);
				Assert.Equal(20.0, chart.Data[1, 0]);
				Assert.Equal(30.0, chart.Data[0, 1]);
				Assert.Equal(40.0, chart.Data[1, 1]);
				Assert.Equal(50.0, chart.Data[0, 2]);
				Assert.Equal("East", chart.Series[0].Text);
				Assert.Equal("West", chart.Series[1].Text);
				Assert.Equal("Jan", chart.AxisX.Labels[0]);
				Assert.Equal("Mar", chart.AxisX.Labels[2]);
			}
		}
	}
}
