using System;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using DravoTec.Designer.Tests;
using DravoTec.Examples.DesignerHost;
using Xunit;

namespace DravoTec.WinForms.Maps.Tests
{
	/// <summary>The map at design time, on the designer host example's surface.</summary>
	public class MapDesignTests
	{
		[Fact]
		public void TheMapsToolboxItemMakesAChartWhoseSmartTagNamesTheMap()
		{
			using (DesignedChart d = new DesignedChart())
			{
				// The map's toolbox item makes a chart with a map attached.
				Chart chart = Assert.IsType<Chart>(d.Host.Drop(typeof(Map), new Point(0, 0)));
				Map map = null;
				foreach (object extension in chart.Extensions)
					if (extension is Map)
						map = (Map)extension;
				Assert.NotNull(map);
				Assert.Same(chart, map.Chart);
				// The chart's smart tag takes the map's names for its data wizard and gallery items.
				Assert.Equal("Adjust Data to Map", d.Host.FindSmartTagItem(chart, "DataWizard").Item.DisplayName);
				Assert.Equal("Select a Map", d.Host.FindSmartTagItem(chart, "SelectGallery").Item.DisplayName);
			}
		}

		/// <summary>A chart from the Map toolbox item with the US map and a table (State, Sales) as its data source set through the smart tag.</summary>
		static Chart MapChartWithATable(ChartDesignHost host)
		{
			Chart chart = (Chart)host.Drop(typeof(Map), new Point(0, 0));
			((Map)chart.Extensions.Find(typeof(Map))).MapSource = @"US\Continental-USA-StatesAbrev.svg";
			DataTable table = new DataTable("States");
			table.Columns.Add("State", typeof(string));
			table.Columns.Add("Sales", typeof(double));
			table.Rows.Add("CA", 25.0);
			table.Rows.Add("TX", 12.0);
			SmartTagItem source = host.FindSmartTagItem(chart, "DataSource");
			source.Property.SetValue(source.List, table);
			return chart;
		}

		[Fact]
		public void AMapChartWithATableStopsRepaintingWhileAdjustDataToMapIsOpen()
		{
			using (DesignedChart d = new DesignedChart(DesignedChart.BinFolder))
			using (Form shown = new Form())
			{
				d.Host.View.Dock = DockStyle.Fill;
				shown.Controls.Add(d.Host.View);
				shown.Show();
				Chart chart = MapChartWithATable(d.Host);
				chart.BringToFront(); // (over the chart DesignedChart dropped)
				int paints = 0;
				chart.PrePaint += delegate { paints++; };
				Application.DoEvents();
				// the chart uncovered once while the wizard is open (its data read again in the paint)
				Modal.Run(() => d.Host.Invoke(chart, "DataWizard"), w => { chart.Invalidate(); return false; }, 10);
				Assert.InRange(paints, 1, 10);
			}
		}
	}
}
