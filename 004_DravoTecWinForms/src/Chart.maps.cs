using DravoTec.WinForms.Internal;

namespace DravoTec.WinForms
{
	public partial class Chart
	{
		/// <summary>
		/// Whether the painted data is a store of its own (a gallery such as the map fills it from
		/// the raw data) rather than the raw data itself. Turning it on gives the chart a new,
		/// empty store to paint; turning it off paints the raw data again.
		/// </summary>
		bool IDualData.DualData
		{
			get { return dataValues2 != null && !object.ReferenceEquals(dataValues2, dataValues); }
			set
			{
				if (value == ((IDualData)this).DualData)
					return;
				dataValues2 = value ? new DataValues(this) : dataValues;
				if (scaleInfo != null)
					scaleInfo.LoadData();
				if (seriesAttributes != null)
					seriesAttributes.SyncWithData(dataValues2);
				InvalidateChart((RepaintFlags)0x102020 | RepaintFlags.Layout | RepaintFlags.Scale);
			}
		}
	}
}
