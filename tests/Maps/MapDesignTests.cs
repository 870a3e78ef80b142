using System.ComponentModel;
using System.Drawing;
using DravoTec.Designer.Tests;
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
	}
}
