namespace DravoTec.WinForms.DataProviders
{
	using System;
	using System.Collections;

	/// <summary>
	/// Describes a collection of <see cref="XmlColumn"/> object.
	/// </summary>
	public sealed class XmlColumnCollection : ICollection
	{
		/// <summary>
		/// Items are stored untyped; the indexer casts back to XmlColumn, so anything inserted must
		/// be an XmlColumn or null.
		/// </summary>
		private ArrayList _list;

		/// <summary>
		/// Initializes a new instance of the <see cref="XmlColumnCollection"/> class.
		/// </summary>
		internal XmlColumnCollection()
		{
			// Internal constructor: callers receive the collection from the provider and cannot
			// create their own.
			_list = new ArrayList();
		}
		
		/// <summary>
		/// Gets the item at the specified index.
		/// </summary>
		public XmlColumn this[int n]
		{
			get
			{
				return (XmlColumn)_list[n];
			}
		}

		/// <summary>
		/// Inserts the XML column at the specified index.
		/// </summary>
		public void Insert(int index, XmlColumn xmlColumn)
		{
			// Valid indexes are 0 through Count; Count appends, anything outside throws
			// ArgumentOutOfRangeException.
			_list.Insert(index, xmlColumn);
		}

		/// <summary>
		/// Adds an XmlColumn.
		/// </summary>
		public void Add(XmlColumn xmlColumn)
		{
			// Duplicates and null are accepted; no name uniqueness is checked.
			_list.Add(xmlColumn);
		}

		/// <summary>
		/// Gets a value indicating whether this instance is synchronized.
		/// </summary>
		public bool IsSynchronized 
		{
			get
			{
				return _list.IsSynchronized;
			}
		}

		/// <summary>
		/// Gets the number of columns.
		/// </summary>
		public int Count 
		{
			get
			{
				return _list.Count;
			}
		}

		/// <summary>
		/// Copies to.
		/// </summary>
		public void CopyTo(Array array, int index)
		{
			_list.CopyTo(array, index);
		}

		/// <summary>
		/// Gets the sync root.
		/// </summary>
		public object SyncRoot 
		{
			get
			{
				return _list.SyncRoot;
			}
		}

		/// <summary>
		/// Gets the enumerator.
		/// </summary>
		/// <returns></returns>
		public IEnumerator GetEnumerator()
		{
			// Enumerates the live list, so adding or inserting during enumeration invalidates the
			// enumerator.
			return _list.GetEnumerator();
		}
	}
}
