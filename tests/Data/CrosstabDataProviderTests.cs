using System;
using System.Data;
using DravoTec.WinForms;
using DravoTec.WinForms.DataProviders;
using DravoTec.WinForms.Internal;
using Xunit;

namespace DravoTec.WinForms.Data.Tests
{
	public class CrosstabDataProviderTests
	{
		private static DataTable Table(params object[] columnsThenRows)
		{
			// columnsThenRows: name, type pairs up to the first object[]; then one object[] per row.
			DataTable table = new DataTable();
			int i = 0;
			for (; i < columnsThenRows.Length && !(columnsThenRows[i] is object[]); i += 2)
				table.Columns.Add((string)columnsThenRows[i], (Type)columnsThenRows[i + 1]);
			for (; i < columnsThenRows.Length; i++)
				table.Rows.Add((object[])columnsThenRows[i]);
			return table;
		}

		private static DataTable SalesTable()
		{
			return Table("Month", typeof(string), "Region", typeof(string), "Sales", typeof(double),
				new object[] { "Jan", "East", 10.0 },
				new object[] { "Jan", "West", 20.0 },
				new object[] { "Feb", "East", 30.0 },
				new object[] { "Feb", "West", 40.0 },
				new object[] { "Mar", "East", 50.0 });
		}

		private static void Map(Chart chart, params object[] nameUsage)
		{
			for (int i = 0; i < nameUsage.Length; i += 2)
				chart.DataSourceSettings.Fields.Add(new FieldMap((string)nameUsage[i], (FieldUsage)nameUsage[i + 1]));
		}

		[Fact]
		public void PivotsAFlatTableIntoTheChart()
		{
			using (ChartHost host = new ChartHost())
			{
				Chart chart = host.Chart;
				Map(chart, "Month", FieldUsage.RowHeading, "Region", FieldUsage.ColumnHeading, "Sales", FieldUsage.Value);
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
				Assert.Equal("Feb", chart.AxisX.Labels[1]);
				Assert.Equal("Mar", chart.AxisX.Labels[2]);
			}
		}

		[Fact]
		public void ANewDataSourceIsRead()
		{
			using (ChartHost host = new ChartHost())
			{
				Chart chart = host.Chart;
				Map(chart, "Month", FieldUsage.RowHeading, "Region", FieldUsage.ColumnHeading, "Sales", FieldUsage.Value);
				CrosstabDataProvider provider = new CrosstabDataProvider(SalesTable());
				chart.DataSourceSettings.DataSource = provider;
				provider.DataSource = Table("Month", typeof(string), "Region", typeof(string), "Sales", typeof(double),
					new object[] { "Apr", "North", 70.0 });
				chart.DataSourceSettings.ReloadData();

				Assert.Equal(1, chart.Data.Points);
				Assert.Equal(70.0, chart.Data[0, 0]);
				Assert.Equal("North", chart.Series[0].Text);
			}
		}

		[Fact]
		public void SeriesAndPointsAreNumberedInTheOrderTheirHeadingsFirstAppear()
		{
			using (ChartHost host = new ChartHost())
			{
				Chart chart = host.Chart;
				Map(chart, "Month", FieldUsage.RowHeading, "Region", FieldUsage.ColumnHeading, "Sales", FieldUsage.Value);
				chart.DataSourceSettings.DataSource = new CrosstabDataProvider(Table(
					"Month", typeof(string), "Region", typeof(string), "Sales", typeof(int),
					new object[] { "Feb", "West", 1 },
					new object[] { "Jan", "East", 2 },
					new object[] { "Feb", "East", 3 },
					new object[] { "Jan", "North", 4 }));

				Assert.Equal(3, chart.Data.Series);
				Assert.Equal(2, chart.Data.Points);
				Assert.Equal(new[] { "West", "East", "North" }, new[] { chart.Series[0].Text, chart.Series[1].Text, chart.Series[2].Text });
				Assert.Equal("Feb", chart.AxisX.Labels[0]);
				Assert.Equal("Jan", chart.AxisX.Labels[1]);
				Assert.Equal(1.0, chart.Data[0, 0]);
				Assert.Equal(2.0, chart.Data[1, 1]);
				Assert.Equal(3.0, chart.Data[1, 0]);
				Assert.Equal(4.0, chart.Data[2, 1]);
			}
		}

		[Fact]
		public void ANullColumnHeadingBecomesTheNullColumnHeadingSeries()
		{
			CrosstabDataProvider provider = new CrosstabDataProvider();
			// The default caption comes from the provider's string table.
			Assert.Equal("Other", provider.NullColumnHeading);
			using (ChartHost host = new ChartHost())
			{
				Chart chart = host.Chart;
				Map(chart, "Month", FieldUsage.RowHeading, "Region", FieldUsage.ColumnHeading, "Sales", FieldUsage.Value);
				provider.NullColumnHeading = "(none)";
				provider.DataSource = Table("Month", typeof(string), "Region", typeof(string), "Sales", typeof(double),
					new object[] { "Jan", "East", 1.0 },
					new object[] { "Jan", DBNull.Value, 2.0 });
				chart.DataSourceSettings.DataSource = provider;

				Assert.Equal(2, chart.Data.Series);
				Assert.Equal("East", chart.Series[0].Text);
				Assert.Equal("(none)", chart.Series[1].Text);
				Assert.Equal(2.0, chart.Data[1, 0]);
			}
		}

		[Fact]
		public void SeveralRowHeadingsAreJoinedWithTheSeparator()
		{
			using (ChartHost host = new ChartHost())
			{
				Chart chart = host.Chart;
				Map(chart, "Year", FieldUsage.RowHeading, "Quarter", FieldUsage.RowHeading,
					"Region", FieldUsage.ColumnHeading, "Sales", FieldUsage.Value);
				CrosstabDataProvider provider = new CrosstabDataProvider(Table(
					"Year", typeof(int), "Quarter", typeof(string), "Region", typeof(string), "Sales", typeof(double),
					new object[] { 2020, "Q1", "East", 1.0 },
					new object[] { 2020, "Q2", "East", 2.0 },
					new object[] { 2020, "Q1", "West", 3.0 }));
				provider.Separator = " - ";
				chart.DataSourceSettings.DataSource = provider;

				Assert.Equal(2, chart.Data.Points);
				Assert.Equal("2020 - Q1", chart.AxisX.Labels[0]);
				Assert.Equal("2020 - Q2", chart.AxisX.Labels[1]);
				Assert.Equal(3.0, chart.Data[1, 0]);
			}
		}

		[Fact]
		public void DateRowHeadingsBecomeXValuesUnlessDatesAsLabels()
		{
			DateTime d1 = new DateTime(2020, 1, 1), d2 = new DateTime(2020, 2, 1);
			Func<DataTable> table = () => Table("Day", typeof(DateTime), "Region", typeof(string), "Sales", typeof(double),
				new object[] { d1, "East", 1.0 },
				new object[] { d2, "East", 2.0 });
			using (ChartHost host = new ChartHost())
			{
				Chart chart = host.Chart;
				Map(chart, "Day", FieldUsage.RowHeading, "Region", FieldUsage.ColumnHeading, "Sales", FieldUsage.Value);
				chart.DataSourceSettings.DataSource = new CrosstabDataProvider(table());
				Assert.Equal(d1.ToOADate(), chart.Data.X[0, 0]);
				Assert.Equal(d2.ToOADate(), chart.Data.X[0, 1]);
			}
			using (ChartHost host = new ChartHost())
			{
				Chart chart = host.Chart;
				Map(chart, "Day", FieldUsage.RowHeading, "Region", FieldUsage.ColumnHeading, "Sales", FieldUsage.Value);
				CrosstabDataProvider provider = new CrosstabDataProvider(table());
				provider.RowHeadingSettings = RowHeadingSettings.DatesAsLabels;
				chart.DataSourceSettings.DataSource = provider;
				Assert.False(chart.Data.X.HasData);
				Assert.Equal(2, chart.Data.Points);
				Assert.False(string.IsNullOrEmpty(chart.AxisX.Labels[1]));
			}
		}

		[Fact]
		public void DatesAreXValuesAgainOnceTheSecondRowHeadingIsDropped()
		{
			DateTime day = new DateTime(2020, 2, 1);
			using (ChartHost host = new ChartHost())
			{
				Chart chart = host.Chart;
				Map(chart, "Day", FieldUsage.RowHeading, "Quarter", FieldUsage.RowHeading, "Region", FieldUsage.ColumnHeading, "Sales", FieldUsage.Value);
				chart.DataSourceSettings.DataSource = new CrosstabDataProvider(Table(
					"Day", typeof(DateTime), "Quarter", typeof(string), "Region", typeof(string), "Sales", typeof(double),
					new object[] { day, "Q1", "East", 1.0 }));
				Assert.False(chart.Data.X.HasData);
				chart.DataSourceSettings.Fields.RemoveAt(1);
				chart.DataSourceSettings.ReloadData();
				Assert.Equal(day.ToOADate(), chart.Data.X[0, 0]);
			}
		}

		[Fact]
		public void CompressedXValuesNumberThePointsWithinEachColumn()
		{
			DataTable table = Table("X", typeof(int), "Region", typeof(string), "Sales", typeof(double),
				new object[] { 5, "East", 1.0 },
				new object[] { 7, "West", 2.0 },
				new object[] { 9, "East", 3.0 },
				new object[] { 11, "East", 4.0 });
			using (ChartHost host = new ChartHost())
			{
				Chart chart = host.Chart;
				Map(chart, "X", FieldUsage.RowHeading, "Region", FieldUsage.ColumnHeading, "Sales", FieldUsage.Value);
				CrosstabDataProvider provider = new CrosstabDataProvider(table);
				provider.RowHeadingSettings = RowHeadingSettings.CompressedXValues;
				chart.DataSourceSettings.DataSource = provider;

				Assert.Equal(3, chart.Data.Points);
				Assert.Equal(new[] { 1.0, 3.0, 4.0 }, new[] { chart.Data[0, 0], chart.Data[0, 1], chart.Data[0, 2] });
				Assert.Equal(new[] { 5.0, 9.0, 11.0 }, new[] { chart.Data.X[0, 0], chart.Data.X[0, 1], chart.Data.X[0, 2] });
				Assert.Equal(2.0, chart.Data[1, 0]);
				Assert.Equal(7.0, chart.Data.X[1, 0]);

				// Reading again (the chart rewinds the provider) gives the same layout.
				chart.DataSourceSettings.ReloadData();
				Assert.Equal(3, chart.Data.Points);
				Assert.Equal(1.0, chart.Data[0, 0]);
				Assert.Equal(4.0, chart.Data[0, 2]);
			}
		}

		[Fact]
		public void FromValuesReachTheChart()
		{
			using (ChartHost host = new ChartHost())
			{
				Chart chart = host.Chart;
				Map(chart, "Month", FieldUsage.RowHeading, "Region", FieldUsage.ColumnHeading,
					"High", FieldUsage.Value, "Low", FieldUsage.FromValue);
				chart.DataSourceSettings.DataSource = new CrosstabDataProvider(Table(
					"Month", typeof(string), "Region", typeof(string), "High", typeof(double), "Low", typeof(double),
					new object[] { "Jan", "East", 10.0, 2.0 },
					new object[] { "Feb", "East", 12.0, 4.0 }));

				Assert.Equal(12.0, chart.Data[0, 1]);
				Assert.Equal(2.0, chart.Data.YFrom[0, 0]);
				Assert.Equal(4.0, chart.Data.YFrom[0, 1]);
			}
		}

		[Fact]
		public void ANullValueLeavesAnEmptyCell()
		{
			using (ChartHost host = new ChartHost())
			{
				Chart chart = host.Chart;
				Map(chart, "Month", FieldUsage.RowHeading, "Region", FieldUsage.ColumnHeading, "Sales", FieldUsage.Value);
				chart.DataSourceSettings.DataSource = new CrosstabDataProvider(Table(
					"Month", typeof(string), "Region", typeof(string), "Sales", typeof(double),
					new object[] { "Jan", "East", 1.0 },
					new object[] { "Feb", "East", DBNull.Value }));
				Assert.Equal(1.0, chart.Data[0, 0]);
				Assert.Equal(DataValues.Hidden, chart.Data[0, 1]);
			}
		}

		[Theory]
		[InlineData(FieldUsage.RowHeading, "row heading")]
		[InlineData(FieldUsage.ColumnHeading, "column heading")]
		[InlineData(FieldUsage.Value, "value")]
		public void AMissingFieldUsageIsRejected(FieldUsage missing, string message)
		{
			IDataProviderEx provider = new CrosstabDataProvider(SalesTable());
			FieldMapCollection fields = new FieldMapCollection();
			if (missing != FieldUsage.RowHeading) fields.Add(new FieldMap("Month", FieldUsage.RowHeading));
			if (missing != FieldUsage.ColumnHeading) fields.Add(new FieldMap("Region", FieldUsage.ColumnHeading));
			if (missing != FieldUsage.Value) fields.Add(new FieldMap("Sales", FieldUsage.Value));
			Exception e = Assert.ThrowsAny<Exception>(() => provider.TransformFieldMap(fields));
			Assert.Contains(message, e.Message);
		}

		[Fact]
		public void ANullRowHeadingIsRejected()
		{
			IDataProviderEx provider = new CrosstabDataProvider(Table(
				"Month", typeof(string), "Region", typeof(string), "Sales", typeof(double),
				new object[] { DBNull.Value, "East", 1.0 }));
			FieldMapCollection fields = new FieldMapCollection();
			fields.Add(new FieldMap("Month", FieldUsage.RowHeading));
			fields.Add(new FieldMap("Region", FieldUsage.ColumnHeading));
			fields.Add(new FieldMap("Sales", FieldUsage.Value));
			Assert.NotNull(provider.TransformFieldMap(fields));
			provider.Position = -1;
			Assert.True(provider.MoveNext());
			Exception e = Assert.ThrowsAny<Exception>(() => provider.Current);
			Assert.Equal("Row headings cannot contain null values.", e.Message);
		}

		[Fact]
		public void ReadsAsAForwardOnlyProviderWithColumnsPostedAfterTheRows()
		{
			IDataProviderEx provider = new CrosstabDataProvider(SalesTable());
			FieldMapCollection fields = new FieldMapCollection();
			fields.Add(new FieldMap("Month", FieldUsage.RowHeading));
			fields.Add(new FieldMap("Region", FieldUsage.ColumnHeading));
			fields.Add(new FieldMap("Sales", FieldUsage.Value));
			FieldMapCollection map = provider.TransformFieldMap(fields);
			Assert.Equal(new[] { "Series", "Point", "Value", "Label" }, new[] { map[0].Name, map[1].Name, map[2].Name, map[3].Name });
			Assert.Equal(-1, provider.Count);
			Assert.Equal(DataProviderFlags.ForEach | DataProviderFlags.PropertyDescriptors | DataProviderFlags.PostColumnItems | DataProviderFlags.DataChanged, provider.Flags);
			Assert.Throws<NotSupportedException>(() => provider.Series = 2);

			provider.Position = -1;
			int rows = 0;
			while (provider.MoveNext())
			{
				object current = provider.Current;
				rows++;
			}
			Assert.Equal(5, rows);
			Assert.Equal(0, provider.Series);
			Assert.Equal(2, provider.Points);
			System.ComponentModel.PropertyDescriptorCollection columns = provider.PostColumnItems();
			Assert.Equal(2, columns.Count);
			Assert.Equal("East", columns[0].DisplayName);
			Assert.Equal("West", columns[1].DisplayName);
		}
	}
}
