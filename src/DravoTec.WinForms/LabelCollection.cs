using System;
using System.Drawing;
using DravoTec.WinForms.Internal;

namespace DravoTec.WinForms
{

	/// <summary>
	/// Represents a collection of labels
	/// </summary>    
    public sealed class LabelCollection : LabelAwareCollection, IRequiresAmbient, ILabelCollection
    {
        /// <summary>
        /// When set, indexes pass through the ambient data's point mapping before the stored list
        /// is read or written.
        /// </summary>
        bool m_UseData;

        internal bool UseData
        {
            get
            {
                return m_UseData;
            }
            set
            {
                m_UseData = value;
            }
        }

		#region Construction 

        /// <summary>
        /// Constructor.
        /// </summary>
		public LabelCollection() : this(null)
		{		}

		internal LabelCollection(IAmbient ambient) : base(ambient,false,
			RepaintFlags.AllLegend )
		{		
		}

		#endregion		

		#region Ambient & Serialization

		void IRequiresAmbient.SetAmbient(IAmbient ambient)
		{
			Ambient = ambient;
			ambient.ReloadLegendBox();
		}

		#endregion
		
		#region LabelAwareCollection & LabelCollection-specific

		protected override object NewItem()
		{
			return string.Empty;
		}

		/// <summary>
		/// Pads with empty strings so that the given index exists. For example, with Count 3 and
		/// index 5 it adds 3 items, bringing Count to 6.
		/// </summary>
		private void EnsureCapacity(int index)
		{
			for(int i = index+1, n = Count; i>n; i--)
			{
                Add(string.Empty);
			}
		}

        /// <summary>
        /// Returns or sets a label indexed by the integer.
        /// </summary>
        /// <value>The label.</value>
		public string this[int index]
		{
			get
			{
				// Out-of-range reads return an empty string rather than throwing, and this happens
				// before any point mapping is applied.
				if(index>=Count)
					return string.Empty;
				if(index<0)
					return string.Empty;
				if(m_UseData && Ambient!=null)
				{
					index = Ambient.ScaleInfo.m_data.GetPointIndex(index);					
				}
				return (string)base[index];
			}
			set
			{	
				// A non-negative index is taken as an offset and mapped through
				// GetPointIndexFromOffset.
				if(index>=0)
				{
					if(m_UseData && Ambient!=null)
					{
						IData data = Ambient.ScaleInfo.m_data;
						index = data.GetPointIndexFromOffset(index);
					}
				}
				else
				{
					// A negative index is turned into a zero-based index: -1 becomes 0 and -3
					// becomes 2. It is then mapped with GetPointIndex, the same mapping the getter
					// uses.
					index = -(index+1);
					if(m_UseData && Ambient!=null)
					{
						index = Ambient.ScaleInfo.m_data.GetPointIndex(index);
					}
				}
                // Capacity must exist before UpdateText and the base indexer see the index,
                // because writing past Count would otherwise land outside the list.
                EnsureCapacity(index);
				UpdateText(index,value);
				base[index] = value;
			}
		}

		string ILabelCollection.this[int index]
		{
			get
			{
				return this[index];
			}
			set
			{
				this[index] = value;
			}
		}		

		void ILabelCollection.Clear()
		{			
            // Resets the count before clearing the items.
            ClearCount();
            Clear();
		}

		#endregion

		#region Collection Members (Brought here for intellisense help)

        /// <summary>
        /// Left empty on purpose so that label strings are stored as given. NewItem supplies
        /// string.Empty for new items.
        /// </summary>
        protected override void PrepareItemBeforeAdding(object item, int index)
        {
        }

		/// <summary>
		/// Adds a text to the end of LabelCollection
		/// </summary>
        /// <param name="item">string, the object to be  added to the end of the LabelCollection, can be null</param>
		public new void Add(string item)
		{
			base.Add(item);
		}

		/// <summary>
		/// Adds the elements of a string array to the end of the LabelCollection
		/// </summary>
        /// <param name="items">The strings to be added. Can be null.</param>
        public new void AddRange(string[] items)
		{
			base.AddRange(items);
		}

		/// <summary>
		/// Inserts the element into the LabelCollection at the specified index.
		/// </summary>
		/// <param name="index">The index at which the object is to be inserted.</param>
		/// <param name="item">The object to insert. can be null</param>        
		public new void Insert(int index, string item)
		{
			base.Insert(index,item);
		}


		/// <summary>
		/// Copies the entire LabelCollection into an existing array of strings at a specified 
		/// location within the array.
		/// </summary>
        /// <param name="items">An array of objects into which the content of LabelCollection is to be copied into. Can be null.</param>        
        /// <param name="index">The index of the items array at which the copying begins.</param>
        public new void CopyTo(string[] items, int index)
		{
			base.CopyTo(items,index);
		}

		#endregion
	}

    internal sealed class EmptyLabelCollection : ILabelCollection
    {
        static ILabelCollection sm_one;
        /// <summary>
        /// Lazily creates one shared instance. The null check has no locking.
        /// </summary>
        internal static ILabelCollection GetInstance()
        {
            if (sm_one == null)
            {
                sm_one = new EmptyLabelCollection();
            }
            return sm_one;
        }

        int ILabelCollection.Count
        {
            get { return 0; }
        }

        int ILabelCollection.CountNotEmpty
        {
            get { return 0; }
        }

        Size ILabelCollection.GetTextExtent(IGraphicsEx graphics, Font font, bool vertical, out bool sizeComplete)
        {
            // Reports that the size is incomplete, so callers should not treat this empty size as
            // final.
            sizeComplete = false;
            return Size.Empty;
        }

        bool ILabelCollection.IsEmpty
        {
            get { return true; }
        }

        string ILabelCollection.this[int index]
        {
            get
            {
                return string.Empty;
            }
            set
            {
            }
        }

        void ILabelCollection.Clear()
        {            
        }
    }
}
