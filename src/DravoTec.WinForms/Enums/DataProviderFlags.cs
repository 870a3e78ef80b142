using System;

namespace DravoTec.WinForms.Internal
{
	/// <summary>
	/// What a data provider offers. The data provider extensions use other names for three of the
	/// bits: DataChanged (raises the DataChanged event), PropertyDescriptors (column names from
	/// property descriptors) and PostColumnItems (column items); ForEach describes how their rows
	/// are read, and IsTable and IsIndexed are further names of ColumnNames (a provider without a
	/// DataChanged event answers 1, ColumnNames only, which one copy calls IsIndexed).
	/// </summary>
	[Flags]
	public enum DataProviderFlags
	{
		None				= 0,
		ColumnNames			= 0x001,
		PropertyDescriptors	= ColumnNames,
		ChangedEvent		= 0x002,
		DataChanged			= ChangedEvent,
		DelayReadToBind		= 0x004,
		HasRandomData		= 0x008,
		// Random data shaped by a field map names its columns too: DataSourceSettings.ApplyLabels
		// reads the columns it posts (PostColumnItems) only under ColumnNames.
		IsColumnItems		= ColumnNames,
		PostColumnItems		= IsColumnItems,
		RequiredDataSize	= 0x020,
		ForEach				= 0x040,
		IsTable				= ColumnNames,
		IsIndexed			= ColumnNames,
	}
}
