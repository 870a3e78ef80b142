using System;
using System.Collections;
using System.ComponentModel;
using System.Diagnostics;

namespace DravoTec.WinForms.Internal {
	/// <summary>
	/// An utility class for <see cref="IRequiresAmbient"/> operations
	/// </summary>
	public sealed class AmbientUtils {
		//no constructor is needed
		private AmbientUtils() {
		}

		/// <summary>
		/// Sets the ambient for the object, if it implements the <see cref="IRequiresAmbient"/> the method <see cref="IRequiresAmbient.SetAmbient"/> is called
		/// </summary>
		/// <param name="obj">the object to change the ambient to</param>
		/// <param name="ambient">the ambient to set, could be null</param>
		public static void SetAmbient(object obj, IAmbient ambient) {
			if (obj == null) return;
			IRequiresAmbient req = obj as IRequiresAmbient;
			if (req != null)
				req.SetAmbient(ambient);
		}

		/// <summary>
		/// Sets the frame ambient for the object, if it implements the <see cref="IRequiresFrameAmbient"/> the method <see cref="IRequiresFrameAmbient.SetAmbient"/> is called
		/// </summary>
		/// <param name="obj">the object to change the frame ambient to</param>
		/// <param name="ambient">the frame ambient to set, could be null</param>
		public static void SetFrameAmbient(object obj, IFrameAmbient ambient) {
			if (obj == null) return;
			IRequiresFrameAmbient req = obj as IRequiresFrameAmbient;
			if (req != null)
				req.SetAmbient(ambient);
		}
	}

	/// <summary>
	/// An utility class to define collections that require ambient
	/// </summary>
	[DebuggerDisplay("Count = {Count} ({this.ToString()})")]
	[DebuggerTypeProxy(typeof(RequiresAmbientCollection.DebugView))]
	[TypeConverter(typeof(CollectionCountConverter))]
	public abstract class RequiresAmbientCollection : MarshalByRefObject, ICollection, IRequiresAmbient, IDisposable {
		private IAmbient ambient;
		private ArrayList items;
		private bool supportPosition;
		private RepaintFlags repaintFlags;

		/// <summary>
		/// Constructs a new <see cref="RequiresAmbientCollection"/> collection object
		/// </summary>
		/// <param name="supportPosition">indicates whether the collection supports positioning</param>
		/// <param name="repaintFlags">the flags used when the collection requests a repaint</param>
		protected RequiresAmbientCollection(bool supportPosition, RepaintFlags repaintFlags)
			: this(null, supportPosition, repaintFlags) {
		}

		/// <summary>
		/// Constructs a new <see cref="RequiresAmbientCollection"/> collection object
		/// </summary>
		/// <param name="ambient">the ambient to pass to the collection</param>
		/// <param name="supportPosition">indicates whether the collection supports positioning</param>
		/// <param name="repaintFlags">the flags used when the collection requests a repaint</param>
		protected RequiresAmbientCollection(IAmbient ambient, bool supportPosition, RepaintFlags repaintFlags) {
			this.ambient = ambient;
			this.repaintFlags = repaintFlags;
			this.items = new ArrayList();
			this.supportPosition = supportPosition;
		}

		void IRequiresAmbient.SetAmbient(IAmbient ambient) {
			SetAmbient(ambient);
		}

		/// <summary>
		/// Sets the ambient for the collection
		/// </summary>
		/// <param name="ambient">the new ambient</param>
		protected virtual void SetAmbient(IAmbient ambient) {
			// Stores the ambient first, then pushes it to every current member so they all resolve
			// against the same environment.
			this.ambient = ambient;
			foreach (object i in this) {
				AmbientUtils.SetAmbient(i, ambient);
			}
		}

		void ICollection.CopyTo(Array array, int index) {
			items.CopyTo(array, index);
		}

		bool ICollection.IsSynchronized {
			get {
				return items.IsSynchronized;
			}
		}

		object ICollection.SyncRoot {
			get {
				return items.SyncRoot;
			}
		}

		IEnumerator IEnumerable.GetEnumerator() {
			return items.GetEnumerator();
		}

		void IDisposable.Dispose() {
			foreach (object o in items) {
				IDisposable disp = o as IDisposable;
				if (disp != null)
					disp.Dispose();
			}
		}

		/// <summary>
		/// Repaints the ambient display
		/// </summary>
		protected void Repaint() {
			// Assumes the ambient also implements IAmbientDisplay; any other ambient makes this
			// cast throw.
			if (ambient != null)
				ambient.Repaint();
		}

		/// <summary>
		/// Repaints, using the specific repaint flags
		/// </summary>
		/// <param name="flags">the flags to pass to the repaint method</param>
		protected void Repaint(RepaintFlags flags) {
			if (ambient != null)
				ambient.Repaint(flags);
		}

		/// <summary>
		/// Called when an item is going to be changed ownership.
		/// </summary>
		/// <param name="item">the item to prepare for adding management</param>
		/// <param name="index">the desired index, -1 if unknown</param>
		protected virtual void PrepareItemBeforeAdding(object item, int index) {
			// Items added while no ambient is set are left alone; they receive it later through
			// SetAmbient.
			if (ambient != null)
				AmbientUtils.SetAmbient(item, ambient);

			// Only collections created with position support tell items their index.
			if (this.supportPosition)
				SetItemIndex(item, index);
		}

		/// <summary>
		/// Gets or sets the items by index, managing its index
		/// </summary>
		protected object this[int index] {
			get {
				return this.items[index];
			}
			set {
				// The item is stored before being prepared; the replaced item keeps its old
				// ambient and index.
				this.items[index] = value;
				PrepareItemBeforeAdding(value, index);
			}
		}

		/// <summary>
		/// Gets or sets the <see cref="IAmbient"/> associated with the collection
		/// </summary>
		protected IAmbient Ambient {
			get {
				return this.ambient;
			}
			set {
				this.ambient = value;
			}
		}

		private static void SetItemIndex(object item, int index) {
			IRequiresIndex t = item as IRequiresIndex;
			if (t != null)
				t.SetIndex(index);
		}

		/// <summary>
		/// Removes an item from the collection
		/// </summary>
		/// <param name="item">the item that must be removed</param>
		protected void Remove(object item) {
			int index = items.IndexOf(item);
			if (index >= 0)
				RemoveAt(index);
		}

		/// <summary>
		/// Adds an item using management
		/// </summary>
		/// <param name="item">the item to add to the collection</param>
		protected void Add(object item) {
			// The new item's index equals the current count, e.g. 3 when three items are present.
			PrepareItemBeforeAdding(item, Count);
			items.Add(item);
			// Every change requests a redraw with the flags given at construction.
			Repaint(this.repaintFlags);
		}

		/// <summary>
		/// Adds a range of items using management
		/// </summary>
		/// <param name="collection">the items to add</param>
		protected void AddRange(ICollection collection) {
			// Positions run on from the current end, e.g. adding two items to three gives indexes
			// 3 and 4.
			int pos = Count;
			foreach (object o in collection)
				PrepareItemBeforeAdding(o, pos++);

			items.AddRange(collection);
			Repaint(this.repaintFlags);
		}

		/// <summary>
		/// Inserts an item using management
		/// </summary>
		/// <param name="index">the position to insert the item at</param>
		/// <param name="item">the item to insert in the collection</param>
		protected void Insert(int index, object item) {
			// Index -1 is passed because the final position is assigned below, once the item is in
			// the list.
			PrepareItemBeforeAdding(item, -1);
			items.Insert(index, item);

			if (this.supportPosition) {
				// Inserting shifts every following item by one, so indexes from the insertion
				// point onwards are reassigned.
				for (int i = index; i < items.Count; i++) {
					SetItemIndex(items[i], i);
				}
				// The inserted item was already renumbered by the loop; this sets its index again.
				SetItemIndex(item, index);
			}

			Repaint(this.repaintFlags);
		}

		/// <summary>
		/// Copies the collection in an array
		/// </summary>
		protected void CopyTo(object[] items, int index) {
			this.items.CopyTo(items, index);
		}

		/// <summary>
		/// Sorts the collection items
		/// </summary>
		/// <param name="comparer">comparer to use to sort the collection</param>
		protected void Sort(IComparer comparer) {
			// Sorting moves items without renumbering them or requesting a repaint.
			items.Sort(comparer);
		}

		/// <summary>
		/// Creates a new item ready to be added to the list
		/// </summary>
		protected abstract object NewItem();

		/// <summary>
		/// Gets the item count
		/// </summary>
		[Browsable(false)]
		public int Count {
			get {
				return items.Count;
			}
		}

		/// <summary>
		/// Removes all the items from the collection
		/// </summary>
		public virtual void Clear() {
			// Cleared items keep their ambient and index and are not disposed.
			items.Clear();
			Repaint(this.repaintFlags);
		}

		/// <summary>
		/// Removes an item given its index
		/// </summary>
		/// <param name="index">the index of the item to remove</param>
		public virtual void RemoveAt(int index) {
			items.RemoveAt(index);
			if (this.supportPosition) {
				// Items after the removed one move down by one, e.g. removing index 1 of four
				// renumbers old 2 and 3 to 1 and 2.
				for (int i = index; i < items.Count; i++) {
					SetItemIndex(items[i], i);
				}
			}
			Repaint(this.repaintFlags);
		}

		/// <summary>
		/// Returns the index of the given item, if found, -1 otherwise
		/// </summary>
		/// <param name="obj">the item to search for its presence</param>
		/// <returns>the index of the item, if found, -1 otherwise</returns>
		public int IndexOf(object obj) {
			return items.IndexOf(obj);
		}

		/// <summary>
		/// Determines whether an item in the collection.
		/// </summary>
		/// <param name="item">item The object to locate in the collection</param>
		/// <returns>true if item is found in the collection; otherwise, false.</returns>
		public bool Contains(object item) {
			return items.Contains(item);
		}

		/// <summary>
		/// Debugger proxy showing the raw items as an array instead of the collection internals.
		/// </summary>
		private class DebugView {
			[DebuggerBrowsable(DebuggerBrowsableState.Never)]
			private RequiresAmbientCollection collection;

			public DebugView(RequiresAmbientCollection collection) {
				this.collection = collection;
			}

			public object[] GetItems() {
				if (collection.items == null)
					return null;
				return collection.items.ToArray();
			}
		}
	}
}
