using System;
using System.Collections;
using DravoTec.WinForms.Internal;

namespace DravoTec.WinForms 
{
	/// <summary>
	///	Represents a collection of legend item attributes, keyed by legend item list and item index.
	/// </summary>
	public class LegendItemAttributesCollection : IRequiresAmbient, ICollection, IListPersist
	{
		/// <summary>
		/// Sets the attributes of an item of a legend item list. A null value removes them.
		/// </summary>
		public LegendItemAttributes this [ILegendBoxItemCollection list, int index] 
		{ 
			set 
			{ 
				// Index -1 stands for the whole list rather than a single item.
				ListItemKey key = new ListItemKey (list, index);
				if (value == null) 
				{
					hashtable.Remove (key);
				} 
				else 
				{
					this.Add (key, value);
				}
			} 
		}
		
		/// <summary>
		/// Sets the attributes of a legend item list.
		/// </summary>
		public LegendItemAttributes this [ILegendBoxItemCollection list] 
		{ 
			set 
			{ 
				this [list, -1] = value;
			} 
		}

		private IAmbient ambient;
		private Hashtable hashtable;
		private bool fail;

		/// <summary>
		/// Initializes a new instance of the LegendItemAttributesCollection class.
		/// </summary>
		public LegendItemAttributesCollection () : this (null) 
		{
		}

		internal LegendItemAttributesCollection (IAmbient ambient) 
		{
			this.ambient = ambient;
			this.hashtable = new Hashtable ();
		}

		void IRequiresAmbient.SetAmbient (IAmbient ambient) 
		{
			this.ambient = ambient;
			
			// set ambient objects or flatten indexed objects
			if (fail) 
			{
				Hashtable oldTable = this.hashtable;
				this.hashtable = new Hashtable ();
				foreach (DictionaryEntry e in oldTable) 
				{
					int[] key = (int[])e.Key;
					this.hashtable [this.Key (key)] = e.Value;
				}
				this.fail = false;
			}

			// Every stored entry is bound to the new ambient so its setters can repaint.
			foreach (DictionaryEntry e in this.hashtable) 
				((IRequiresAmbient)e.Value).SetAmbient (ambient);
		}
		
		internal IComparer CreateOrderComparer () 
		{
			return new OrderIndexComparer (this);
		}
		
		IEnumerator IEnumerable.GetEnumerator () 
		{
			return this.hashtable.GetEnumerator ();
		}

		int ICollection.Count 
		{
			get 
			{
				return this.hashtable.Count;
			}
		}

		void ICollection.CopyTo (Array array, int index) 
		{
			this.hashtable.CopyTo (array, index);
		}
		
		object ICollection.SyncRoot 
		{	 
			get 
			{ 
				return this.hashtable.SyncRoot; 
			}	
		}

		bool ICollection.IsSynchronized 
		{
			get 
			{
				return this.hashtable.IsSynchronized;
			}
		}
		
		/// <summary>
		///  Copies the entire collection to a compatible one-dimensional <see cref="Array"/>, starting at the specified index of the target array.
		/// </summary>
		public void CopyTo (LegendItemAttributes[] items, int index) 
		{
			this.hashtable.Values.CopyTo (items, index);
		}

		int IListPersist.GetIndexes (out string[] indexNames) 
		{
			indexNames = new string[] {"list", "index"};
			return 2;
		}

		void IListPersist.SetItem (int[] indexes, object value) 
		{
			// Before an ambient exists this returns the raw int[] and marks the table for
			// conversion in SetAmbient.
			object key = this.Key (indexes);
			this.hashtable [key] = value;
		}

		/// <summary>
		/// Goes through the private indexer, so a missing entry is created and stored for the
		/// reader to fill.
		/// </summary>
		object IListPersist.ItemFromIndex (int[] indexes) 
		{
			return this [this.Key (indexes)];
		}

		void IListPersist.EnumeratedItemToIndex (object enumeratedItem, out int[] index, out object item) 
		{
			if (enumeratedItem == null) 
			{
				item = null;
				// A null entry is written as index {0, 0}.
				index = new int[2];
			} 
			else 
			{ 
				DictionaryEntry entry = (DictionaryEntry)enumeratedItem;
				item = entry.Value;
				
				// Yields null when the key's list is no longer among the ambient's legend lists.
				index = this.Index ((ListItemKey)entry.Key);
			}
		}

		private object Key (int[] key) 
		{
			if (ambient != null) 
			{
				ILegendItemCollection list = ambient.LegendBoxItems [key[0]];
				return new ListItemKey (list, key[1]);
			} 
			else 
			{
				fail = true; // resolved when an ambient is set
				return key;
			}
		}

		private int[] Index (ListItemKey key) 
		{
			ILegendItemCollection[] lists = ambient.LegendBoxItems;
			ILegendBoxItemCollection list = key.GetList ();
			int outer = -1;
			for (int i = 0; i < lists.Length; i ++) 
			{
				if (lists[i] == list) 
				{
					outer = i;
					return new int[] {outer, key.GetIndex ()};
				}
			}
			return null;
		}

		private void Add (object key, LegendItemAttributes value) 
		{
			// Entries get the collection's ambient when they are added, so setters on them redraw
			// the chart.
			AmbientUtils.SetAmbient (value, ambient);
			this.hashtable [key] = value;
		}

		internal LegendItemAttributes GetAttributes (ILegendBoxItemCollection list, int index) 
		{ 
			return (LegendItemAttributes)this.hashtable [new ListItemKey (list, index)];
		}
		
		internal LegendItemAttributes GetAttributes (ILegendBoxItemCollection list) 
		{ 
			return this.GetAttributes (list, -1);
		}
	
		private LegendItemAttributes this [object key] 
		{
			get 
			{
				// Reading through this indexer creates and stores default attributes for keys that
				// have none.
				LegendItemAttributes attr = (LegendItemAttributes)this.hashtable [key];
				if (attr == null) 
				{
					attr = new LegendItemAttributes ();
					this.Add (key, attr);
				}
				return attr;
			}
		}

		/// <summary>
		/// Removes all the item attributes.
		/// </summary>
		public void Clear () 
		{
			this.hashtable.Clear ();
		}

		private class OrderIndexComparer : IComparer 
		{
			private LegendItemAttributesCollection owner;
				
			internal OrderIndexComparer (LegendItemAttributesCollection owner) 
			{
				this.owner = owner;
			}
			
			/// <summary>
			/// Lists are ordered by their whole-list OrderIndex; a list without attributes counts
			/// as -1 and sorts before those with a set order of 0 or more.
			/// </summary>
			public int Compare (object objecta, object objectb) 
			{
				LegendItemAttributes a = owner.GetAttributes (objecta as ILegendBoxItemCollection);
				LegendItemAttributes b = owner.GetAttributes (objectb as ILegendBoxItemCollection);
				int taborder = -1, orderb;
				if (a != null)
					taborder = a.OrderIndex;
				if (b == null)
					orderb = -1;
				else
					orderb = b.OrderIndex;
				return taborder - orderb;
			}
		}
		
		/// <summary>
		/// Removes last entry for given list and index and shifts
		/// all entries for this list with index bigger than the given
		/// one.
		/// </summary>
		public void RemoveItemFromList (ILegendBoxItemCollection list, int index) 
		{
			ListItemKey key = new ListItemKey (list, index);
			// Attributes of the removed item are dropped, then later items of the same list move
			// down one, so {list, 3} becomes {list, 2}.
			this.hashtable.Remove (key);

			ArrayList entries = new ArrayList ();
			foreach (DictionaryEntry i in this.hashtable) 
			{
				key = (ListItemKey)i.Key;
				if (key.GetList () == list && key.GetIndex () > index)
					entries.Add (i);
			}
			// Shifted entries are collected first and all removed before any are re-added, because
			// the hashtable cannot change while it is being enumerated and a re-added key could
			// clash with one not yet removed.
			foreach (DictionaryEntry i in entries) 
			{
				this.hashtable.Remove (i.Key);
			}
			foreach (DictionaryEntry i in entries) 
			{
				key = (ListItemKey)i.Key;
				this.hashtable.Add (new ListItemKey (key.GetList (), key.GetIndex () - 1), i.Value);
			}
		}
		
		private class ListItemKey 
		{
			ILegendBoxItemCollection list;
			int index;
			
			public ListItemKey (ILegendBoxItemCollection list, int index) 
			{
				this.list = list;
				this.index = index;
			}
			
			public override bool Equals (object r) 
			{
				if (r == null)
					return false;
				ListItemKey other = r as ListItemKey;
				if (other == null)
					return false;
				// Lists are compared with their own Equals, and indexes by value, so a new key
				// finds an entry stored under an equal key.
				if (!other.list.Equals (this.list))
					return false;
				return other.index == this.index;
			}
			
			public override int GetHashCode () 
			{
				// The hash mixes the list with the index, consistent with Equals.
				return this.list.GetHashCode () + this.index.GetHashCode ();
			}

			public ILegendBoxItemCollection GetList () 
			{
				return list;
			}

			public int GetIndex () 
			{
				return index;
			}
		}
	}
}
