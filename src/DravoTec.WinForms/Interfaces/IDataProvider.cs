using System;
using System.ComponentModel;

namespace DravoTec.WinForms.Internal
{
	/// <summary>
	/// A forward reader over a data source: rows through MoveNext/Current, columns through
	/// GetItemProperties.
	/// </summary>
	public interface IDataProvider
	{
		DataProviderFlags Flags { get; }
		int Count { get; }
		int Position { get; set; }
		object Current { get; }
		event DataChangedEventHandler DataChanged;
		PropertyDescriptorCollection GetItemProperties();
		bool MoveNext();
	}
}
