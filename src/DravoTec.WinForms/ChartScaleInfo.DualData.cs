using DravoTec.WinForms.Internal;

namespace DravoTec.WinForms
{
	/// <summary>
	/// The active gallery that paints its own data store (IGalleryTypeEx with dual data: the
	/// statistical galleries, maps) converts the chart's data into it when the data changed or
	/// the scale is to be recalculated, and so recalculates the scale with what it needs (SPC
	/// control limits), before the pending scale recalculation.
	/// </summary>
	internal sealed partial class ChartScaleInfo
	{
		/// <summary>
		/// Data edited since the last commit (values, sizes) are committed before the chart is
		/// drawn, which tells the chart and its extensions that the data changed; the data's scale
		/// is then recalculated (the paint clears the shared Scale bit before Update would see it).
		/// </summary>
		private void CommitPendingData()
		{
			IDataEx rawData = ((IDualData)m_chart).RawData;
			bool changed = rawData != null && rawData.CommitChanges();
			NotifyExtensions(changed);
			if (changed)
			{
				m_pendingUpdates |= RepaintFlags.RecalculateScale;
				RecalcScale();
			}
		}

		private void NotifyExtensions(bool changed)
		{
			IGalleryTypeEx galleryEx = m_chart.AllSeries.GalleryTypeEx;
			if (galleryEx != null && ((IDualData)m_chart).DualData
				&& (changed || (m_pendingUpdates & RepaintFlags.RecalculateScale) != 0))
			{
				// What the gallery writes (map labels) is drawn by this paint: it asks for no other.
				m_chart.BeginUpdate();
				try { galleryEx.ConvertData(-1); }
				finally { m_chart.CancelUpdate(); }
			}
		}
	}
}
