using DravoTec.WinForms.Internal;

namespace DravoTec.WinForms
{
	public partial class Chart
	{
		/// <summary>
		/// The point labels of the raw data, kept aside while the second data store is painted.
		/// </summary>
		private ILabelCollection rawDataLabels;

		/// <summary>
		/// Whether the painted data is a store of its own (a gallery such as the map fills it from
		/// the raw data) rather than the raw data itself. Turning it on gives the chart a new,
		/// empty store to paint, with point labels of its own; turning it off paints the raw data
		/// and its labels again. The series attributes stay as they are: the new store takes its
		/// series count from the gallery that fills it.
		/// </summary>
		bool IDualData.DualData
		{
			get { return displayedData != null && !object.ReferenceEquals(displayedData, dataValues); }
			set
			{
				if (value == ((IDualData)this).DualData)
					return;
				displayedData = value ? new DataValues(this) : dataValues;
				if (value)
					rawDataLabels = AxisX.ExchangeLabels(null);
				else
				{
					AxisX.ExchangeLabels(rawDataLabels);
					rawDataLabels = null;
				}
				if (scaleInfo != null)
					scaleInfo.LoadData();
				InvalidateChart((RepaintFlags)0x102020 | RepaintFlags.Layout | RepaintFlags.Scale);
			}
		}
	}
}
