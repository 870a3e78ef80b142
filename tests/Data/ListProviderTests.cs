using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using DravoTec.WinForms;
using DravoTec.WinForms.DataProviders;
using DravoTec.WinForms.Internal;
using Xunit;

namespace DravoTec.WinForms.Data.Tests
{
	public class ListProviderTests
	{
		public sealed class Sale
		{
			public Sale(string month, double amount, int units)
			{
				Month = month;
				Amount = amount;
				Units = units;
			}
			public string Month { get; private set; }
			public double Amount { get; private set; }
			public int Units { get; private set; }
		}

		[Fact]
		public void ReadsAListOfObjectsIntoTheChart()
		{
			using (ChartHost host = new ChartHost())
			{
				List<Sale> sales = new List<Sale> { new Sale("Jan", 10, 1), new Sale("Feb", 20, 2), new Sale("Mar", 30, 3) };
				ListProvider provider = new ListProvider(sales);
				host.Chart.DataSourceSettings.DataSource = provider;
				Chart chart = host.Chart;
				// Public properties are the fields: Month labels the points, Amount and Units are series.
				Assert.Equal(2, chart.Data.Series);
				Assert.Equal(3, chart.Data.Points);
				Assert.Equal(new[] { 10.0, 20.0, 30.0 }, new[] { chart.Data[0, 0], chart.Data[0, 1], chart.Data[0, 2] });
				Assert.Equal(new[] { 1.0, 2.0, 3.0 }, new[] { chart.Data[1, 0], chart.Data[1, 1], chart.Data[1, 2] });
				Assert.Equal("Feb", chart.AxisX.Labels[1]);
				Assert.Equal("Amount", chart.Series[0].Text);
				Assert.Equal("Units", chart.Series[1].Text);
				// A new list in its place is counted afresh: an empty one leaves no points.
				provider.List = new List<Sale>();
				chart.DataSourceSettings.ReloadData();
				Assert.Equal(0, chart.Data.Points);
			}
		}

		[Fact]
		public void ReadsAListOfNumbersAsOneSeries()
		{
			using (ChartHost host = new ChartHost())
			{
				host.Chart.DataSourceSettings.DataSource = new ListProvider(new[] { 4.0, 8.0, 15.0, 16.0 });
				Chart chart = host.Chart;
				Assert.Equal(1, chart.Data.Series);
				Assert.Equal(4, chart.Data.Points);
				Assert.Equal(15.0, chart.Data[0, 2]);
			}
		}

		[Fact]
		public void ReadsAListOfListsAsColumns()
		{
			using (ChartHost host = new ChartHost())
			{
				IList columns = new ArrayList { new[] { 1.0, 2.0, 3.0 }, new List<int> { 7, 8 }, new double[0] };
				host.Chart.DataSourceSettings.DataSource = new ListProvider(columns);
				Chart chart = host.Chart;
				// Each inner list is a column; the longest decides the number of rows. A column with
				// no values has no type to chart.
				Assert.Equal(2, chart.Data.Series);
				Assert.Equal(3, chart.Data.Points);
				Assert.Equal(new[] { 1.0, 2.0, 3.0 }, new[] { chart.Data[0, 0], chart.Data[0, 1], chart.Data[0, 2] });
				Assert.Equal(new[] { 7.0, 8.0 }, new[] { chart.Data[1, 0], chart.Data[1, 1] });
				// A column that runs out gives an empty value.
				Assert.Equal(DataValues.Hidden, chart.Data[1, 2]);
			}
		}

		[Fact]
		public void ShapesAndFields()
		{
			IDataProvider objects = new ListProvider(new List<Sale> { new Sale("Jan", 1, 2) });
			PropertyDescriptorCollection fields = objects.GetItemProperties();
			Assert.Equal(3, fields.Count);
			Assert.NotNull(fields["Month"]);
			Assert.Equal(typeof(double), fields["Amount"].PropertyType);
			Assert.Equal(DataProviderFlags.IsTable, objects.Flags);
			Assert.True(objects.MoveNext());
			Assert.Equal("Jan", fields["Month"].GetValue(objects.Current));
			Assert.False(objects.MoveNext());

			IDataProvider strings = new ListProvider(new[] { "a", "b" });
			fields = strings.GetItemProperties();
			Assert.Equal("Field0", fields[0].Name);
			Assert.Equal(typeof(string), fields[0].PropertyType);
			Assert.Equal(2, strings.Count);
			Assert.True(strings.MoveNext());
			Assert.True(strings.MoveNext());
			Assert.Equal("b", fields[0].GetValue(strings.Current));
			Assert.False(strings.MoveNext());

			IDataProvider lists = new ListProvider(new ArrayList { new[] { "x", null }, new object[] { null, 5 } });
			fields = lists.GetItemProperties();
			Assert.Equal(new[] { "Field1", "Field2" }, new[] { fields[0].Name, fields[1].Name });
			// The first non-null entry decides a column's type.
			Assert.Equal(typeof(int), fields[1].PropertyType);
			Assert.Equal(DataProviderFlags.None, lists.Flags);
			Assert.Equal(2, lists.Count);
			lists.Position = -1;
			Assert.True(lists.MoveNext());
			Assert.Equal("x", fields[0].GetValue(lists.Current));
			Assert.Null(fields[1].GetValue(lists.Current));
		}

		[Fact]
		public void AnEmptyListHasNoRows()
		{
			IDataProvider provider = new ListProvider(new ArrayList());
			Assert.Equal(0, provider.Count);
			Assert.False(provider.MoveNext());
			// A crosstab asks its source for the fields before reading a row.
			using (ChartHost host = new ChartHost())
			{
				Chart chart = host.Chart;
				chart.DataSourceSettings.Fields.Add(new FieldMap("Month", FieldUsage.RowHeading));
				chart.DataSourceSettings.Fields.Add(new FieldMap("Units", FieldUsage.ColumnHeading));
				chart.DataSourceSettings.Fields.Add(new FieldMap("Amount", FieldUsage.Value));
				chart.DataSourceSettings.DataSource = new CrosstabDataProvider(new ListProvider(new List<Sale>()));
				Assert.Equal(0, chart.Data.Points);
			}
		}
	}
}
