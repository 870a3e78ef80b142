/*
 * Keeps per-point attributes in a Hashtable keyed by SeriesPointIndex(series, point). A series of
 * -1 addresses the point in every series. Reading through an indexer creates the entry; the
 * internal lookups never do. Applying merges the all-series level first and the series level
 * last, so the more specific entry wins.
 */
using System;
using System.Collections;
using DravoTec.WinForms.Internal;

namespace DravoTec.WinForms {
	/// <summary>
	/// Represents the per-point attributes of a chart (Chart.Points).
	/// </summary>
	public sealed class PointAttributesCollection : MarshalByRefObject, IListPersist, IRequiresAmbient, ICollection, IDisposable {
		private IAmbient ambient;
		private Hashtable attrsTable;

		public PointAttributesCollection() {
			attrsTable = new Hashtable();
		}

		internal PointAttributesCollection(IAmbient ambient) : this() {
			this.ambient = ambient;
		}

		/// <summary>
		/// Gets the attributes of one point of one series; reading a missing entry creates it.
		/// Assigning null removes the entry.
		/// </summary>
		public PointAttributes this[int series, int point] {
			get {
				SeriesPointIndex spi = new SeriesPointIndex(series, point);
				PointAttributes pa = (PointAttributes)attrsTable[spi];
				if (pa == null) {
					pa = new PointAttributes();
					pa.Series = series;
					pa.Point = point;
					AmbientUtils.SetAmbient(pa, ambient);
					attrsTable[spi] = pa;
				}
				return pa;
			}
			set {
				SeriesPointIndex spi = new SeriesPointIndex(series, point);
				if (value == null) {
					attrsTable.Remove(spi);
				}
				else {
					value.Series = series;
					value.Point = point;
					AmbientUtils.SetAmbient(value, ambient);
					attrsTable[spi] = value;
				}
				Repaint();
			}
		}

		/// <summary>
		/// Gets the attributes of a point in all series (series -1).
		/// </summary>
		public PointAttributes this[int point] {
			get {
				return this[-1, point];
			}
			set {
				this[-1, point] = value;
			}
		}

		public int Count {
			get {
				return attrsTable.Count;
			}
		}

		public void Clear() {
			attrsTable.Clear();
			Repaint();
		}

		private void Repaint() {
			if (ambient != null) {
				ambient.Repaint(RepaintFlags.PointAttributes | RepaintFlags.Legend);
			}
		}

		/// <summary>
		/// Looks an entry up without creating it.
		/// </summary>
		internal PointAttributes Find(int series, int point) {
			return (PointAttributes)attrsTable[new SeriesPointIndex(series, point)];
		}

		/// <summary>
		/// Applies the all-series entry of the point and then the entry of the series' point.
		/// Returns true when either existed and held overrides.
		/// </summary>
		internal bool Apply(int series, int point, AttributesBase attributes) {
			if (attrsTable.Count == 0) {
				return false;
			}
			bool applied = false;
			PointAttributes pa = Find(-1, point);
			if (pa != null) {
				applied |= pa.Apply(attributes);
			}
			if (series != -1) {
				pa = Find(series, point);
				if (pa != null) {
					applied |= pa.Apply(attributes);
				}
			}
			return applied;
		}

		/// <summary>
		/// Removes the attribute from every entry; entries left without overrides are dropped.
		/// Returns true when no entry remains.
		/// </summary>
		internal bool RemoveAttributeFromAll(AttributeCode code) {
			ArrayList empty = null;
			foreach (DictionaryEntry de in attrsTable) {
				if (((PointAttributes)de.Value).RemoveAttribute(code)) {
					if (empty == null) {
						empty = new ArrayList();
					}
					empty.Add(de.Key);
				}
			}
			if (empty != null) {
				foreach (object key in empty) {
					attrsTable.Remove(key);
				}
			}
			return attrsTable.Count == 0;
		}

		void IRequiresAmbient.SetAmbient(IAmbient ambient) {
			this.ambient = ambient;
			foreach (DictionaryEntry de in attrsTable) {
				AmbientUtils.SetAmbient(de.Value, ambient);
			}
		}

		void IDisposable.Dispose() {
			foreach (DictionaryEntry de in attrsTable) {
				((IDisposable)de.Value).Dispose();
			}
		}

		IEnumerator IEnumerable.GetEnumerator() {
			return attrsTable.GetEnumerator();
		}

		void ICollection.CopyTo(Array items, int index) {
			attrsTable.CopyTo(items, index);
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

		int IListPersist.GetIndexes(out string[] indexes) {
			indexes = new string[] { "series", "point" };
			return 2;
		}

		void IListPersist.SetItem(int[] indexes, object item) {
			this[indexes[0], indexes[1]] = (PointAttributes)item;
		}

		void IListPersist.EnumeratedItemToIndex(object enumItem, out int[] indexes, out object value) {
			if (enumItem == null) {
				value = null;
				indexes = new int[2];
				return;
			}
			DictionaryEntry de = (DictionaryEntry)enumItem;
			value = de.Value;
			SeriesPointIndex spi = (SeriesPointIndex)de.Key;
			indexes = new int[] { spi.series, spi.point };
		}

		object IListPersist.ItemFromIndex(int[] indexes) {
			return this[indexes[0], indexes[1]];
		}

		public override string ToString() {
			return "Point Attributes";
		}
	}
}
