using System;
using System.ComponentModel;

namespace DravoTec.WinForms.Internal
{
	/// <summary>
	/// What the chart offers to its data store (DataValues) and data source settings.
	/// </summary>
	public interface IDataAmbient : IAmbient
	{
		PropertyDescriptorCollection CurrentDataSourceColumns { get; }
		PropertyDescriptorCollection GetDataSourceColumns(object dataSource);
		void AdjustAxesScale();
		void ResetAxesScale();
		void ChangeDataSourceAtDesignTime();
		void DataChanged(IDataEx data);
		void DataSizeChanged(IDataEx data);
		void SetData(IDataEx data);
		bool FitNewValue(Axis axis, int series, int point, double value);
		SeriesAttributesCollection GetSeriesAttributes(IData data);
		ILabelCollection GetValuesLegend(IData data, bool create);
		bool IsSeriesStacked(int series);
		void ReadFromDataProvider(IDataProvider provider);
		void RemoveSeriesAttributes(int series);
		void InvalidatePoint(int series, GalleryProp galleryProp, bool all, bool erase, int point);
		void ScrollPlotArea(int position, bool horizontal, bool repaint);
	}
}
