using System;
using DravoTec.WinForms.Internal;

namespace DravoTec.WinForms.Maps
{
	/// <summary>
	/// The values a map shows: the chart's values by series and point (Map.Data). While the map
	/// shows a detail level above the deepest one these are the region totals.
	/// </summary>
	public class MapDataObj
	{
		IDataArray values;

		internal MapDataObj(IDataArray values)
		{
			this.values = values;
		}

		/// <summary>
		/// Gets or sets the value of a series at a point.
		/// </summary>
		public double this[int series, int point]
		{
			get { return values[series, point]; }
			set { values[series, point] = value; }
		}
	}
}
