using System;
using System.ComponentModel;


namespace DravoTec.WinForms.Internal
{
	public interface IDataProviderEx : IDataProvider
	{
		IDataProvider DataProvider { get; }
		FieldUsage CurrentFieldUsage { get; set; }
		bool DynamicSeriesIndex { get; }
		bool ForceRandomData { get; set; }
		int Points { get; set; }
		int Series { get; set; }
		object GetDataSource(Chart ownerChart);
		void SetDataSource(object value);
		PropertyDescriptorCollection PostColumnItems();
		FieldMapCollection TransformFieldMap(FieldMapCollection newFields);
	}
}
