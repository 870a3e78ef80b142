using System;

namespace DravoTec.WinForms.Internal
{
	/// <summary>
	/// A collection whose items are saved and loaded by index (one or more dimensions).
	/// </summary>
	public interface IListPersist
	{
		void Clear();
		int GetIndexes(out string[] names);
		object ItemFromIndex(int[] indexes);
		void EnumeratedItemToIndex(object item, out int[] indexes, out object attrib);
		void SetItem(int[] indexes, object item);
	}
}
