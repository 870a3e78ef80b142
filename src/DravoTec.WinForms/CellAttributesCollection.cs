/*
 * Keeps display overrides in a Hashtable keyed by SeriesPointIndex(row, column). A column of -1
 * addresses a whole series and a row of -1 a whole point. The indexers hand out and store entries,
 * and ApplyTo merges the series, point and cell levels into one CellAttributes. The IListPersist
 * members convert entries to and from [row, column] pairs for saving and loading.
 */
using System;
using System.Collections;
using DravoTec.WinForms.Internal;

namespace DravoTec.WinForms {
	public sealed class CellAttributesCollection : MarshalByRefObject, IListPersist, IRequiresAmbient, ICollection {
		#region Private fields
        private IAmbient ambient;
		private Hashtable attrsTable;
		#endregion

		#region Constructors
		public CellAttributesCollection() {
			attrsTable= new Hashtable();
		}
        public CellAttributesCollection(IAmbient ambient) : this() {
            this.ambient= ambient;
		}
		#endregion

		#region Public methods
        /// <summary>
        /// Reading a missing cell creates an empty entry bound to the collection's ambient and
        /// stores it, so a read can grow the table. Assigning null removes the entry.
        /// </summary>
        public CellAttributes this[int row, int column] {
			get {
                SeriesPointIndex spi= new SeriesPointIndex(row, column);
				CellAttributes ca= (CellAttributes)attrsTable[spi];
				if(ca== null) {
                    ca= new CellAttributes(ambient);
					attrsTable[spi]= ca;
				}
				return ca;
			}
			set {
                SeriesPointIndex spi= new SeriesPointIndex(row, column);
				if(value== null) {
					attrsTable.Remove(spi);
				}
				else {
                    AmbientUtils.SetAmbient(value, ambient);
					attrsTable[spi]= value;
				}
			}
		}

		/// <summary>
		/// Addresses a whole series through column -1.
		/// </summary>
		public CellAttributes this[int row] {
			get {
				return this[row, -1];
			}
			set {
				this[row, -1]= value;
			}
		}

		public void Clear() {
			attrsTable.Clear();
		}
		#endregion

		#region Internals
		/// <summary>
		/// Looks entries up directly in the table, so no empty entries are created. Later levels
		/// override earlier ones in the order series, point, cell. For example, a series BackColor
		/// of red and a cell BackColor of blue give blue, while a TextColor set only on the point
		/// survives. Returns true if any of the three entries exists.
		/// </summary>
		internal bool ApplyTo(CellAttributes ca, int series, int point) {
			bool merged= false;
            merged |= ca.TryApplyFrom((CellAttributes)attrsTable[new SeriesPointIndex(series, -1)]);
            merged |= ca.TryApplyFrom((CellAttributes)attrsTable[new SeriesPointIndex(-1, point)]);
            merged |= ca.TryApplyFrom((CellAttributes)attrsTable[new SeriesPointIndex(series, point)]);
			return merged;
		}
		#endregion

		#region IRequiresAmbient implementation
        /// <summary>
        /// Passes the new ambient on to every stored entry.
        /// </summary>
        void IRequiresAmbient.SetAmbient(IAmbient ambient) {
			this.ambient= ambient;
			foreach(DictionaryEntry de in attrsTable) {
				((IRequiresAmbient)de.Value).SetAmbient(ambient);
			}
		}
		#endregion

		#region IEnumerable implementation
		IEnumerator IEnumerable.GetEnumerator() {
			return attrsTable.GetEnumerator();
		}
		#endregion

		#region ICollection implementation
		int ICollection.Count { 
			get { 
				return attrsTable.Count;
			}
		}
		void ICollection.CopyTo(Array items,int index) { 
			attrsTable.CopyTo(items,index);
		}
		/// <summary>
		/// Copies only the CellAttributes values, whereas ICollection.CopyTo copies DictionaryEntry
		/// pairs.
		/// </summary>
		public void CopyTo(CellAttributes[] items,int index) { 
			attrsTable.Values.CopyTo(items,index);
		}
		object ICollection.SyncRoot { 
			get { 
				return attrsTable.SyncRoot;
			}
		}
		bool ICollection.IsSynchronized { 
			get { 
				return attrsTable.IsSynchronized;
			}
		}
		#endregion

		#region IListPersist implementation
		int IListPersist.GetIndexes(out string[] indexes) {
			indexes= new string[]{"row", "column"};
			return 2;
		}
		void IListPersist.SetItem(int[] indexes, object item) {
			this[indexes[0], indexes[1]]= (CellAttributes)item;
		}
		/// <summary>
		/// A null item yields a null value and indexes [0, 0]. Otherwise the entry's key becomes
		/// [series, point], the order that SetItem and ItemFromIndex read.
		/// </summary>
		void IListPersist.EnumeratedItemToIndex(object enumItem, out int[] indexes, out object value) {
			if(enumItem== null) {
				value= null;
				indexes= new int[2];
				return;
			}
			DictionaryEntry de= (DictionaryEntry)enumItem;
			value= de.Value;
            SeriesPointIndex spi= (SeriesPointIndex)de.Key;
			indexes= new int[]{spi.series, spi.point};
		}
		/// <summary>
		/// Goes through the indexer, so a missing index creates and stores an empty entry.
		/// </summary>
		object IListPersist.ItemFromIndex(int[] indexes) {
			return this[indexes[0], indexes[1]];
		}

		#endregion
	}

}
