using System;
using System.Collections;
using System.ComponentModel;
using System.Reflection;
using DravoTec.WinForms.Internal;
namespace DravoTec.WinForms.DataProviders
{
	public sealed class ListProvider : IDataProvider
	{
		private IList list;

		private int position;

		private int count;

		private bool bound;

		private System.Globalization.CultureInfo culture;

		public ListProvider()
		{
		}

		public ListProvider(IList list)
		{
			culture = null;
			List = list;
		}

		object IDataProvider.Current
		{
			get
			{
				if (!bound)
				{
					return this.list[this.position];
				}
				return this.position;
			}
		}

		PropertyDescriptorCollection IDataProvider.GetItemProperties()
		{
			PropertyDescriptor[] descriptors;
			if (this.IsListOfLists)
			{
				descriptors = new PropertyDescriptor[list.Count];
				int fieldCount = 0;
				int count = 0;
				Type columnType = null;
				foreach (object item in this.list)
				{
					IList column = item as IList;
					if (column == null)
					{
						continue;
					}
					// The first non-null value decides the type, an all-null list keeps the first
					// entry's type (DBNull for a null entry) and an empty list has DBNull's.
					columnType = ((column.Count > 0 ? column[0] : null) ?? DBNull.Value).GetType();
					foreach (object value in column)
					{
						if (value == DBNull.Value || value == null)
						{
							continue;
						}
						columnType = value.GetType();
						break;
					}
					// Fields are named by their one-based order among inner lists, so the first
					// list becomes Field1; non-list items are skipped and leave trailing null
					// slots in the array.
					descriptors[fieldCount++] = new ListItemDescriptor(string.Format(this.Culture, "Field{0}", fieldCount), columnType, column);
					count = Math.Max(count, column.Count);
				}
				// Once bound, Current returns the row index, and each ListItemDescriptor reads
				// that index from its own column.
				bound = true;
				this.count = count;
			}
			else
			{
				// Only the first item decides the shape; an object type exposes its public
				// properties as fields, a primitive or string becomes the single field Field0. An
				// empty list has no item and no fields.
				Type type = (this.list.Count > 0) ? this.list[0].GetType() : typeof(object);
				if (System.Type.GetTypeCode(type) == TypeCode.Object)
				{
					PropertyInfo[] properties = type.GetProperties();
					descriptors = new PropertyDescriptor[properties.Length];
					for (int i = 0; i < properties.Length; i++)
					{
						descriptors[i] = new PropertyInfoDescriptor(this, properties[i]);
					}
				}
				else
				{
					descriptors = new PropertyDescriptor[1];
					descriptors[0] = new TypedDescriptor("Field0", type);
				}
				this.count = this.list.Count;
			}
			return new PropertyDescriptorCollection(descriptors);
		}

		private bool IsListOfLists
		{
			get
			{
				if (this.list != null && this.list.Count > 0)
				{
					return list[0] is IList;
				}
				return false;
			}
		}

		int IDataProvider.Position
		{
			get
			{
				return this.position;
			}
			set
			{
				position = value;
			}
		}

		int IDataProvider.Count
		{
			get
			{
				return Count;
			}
		}

		private int Count
		{
			get
			{
				// Count is computed lazily while not yet set; for a list of lists it is the length
				// of the longest inner list.
				if (this.count <= 0)
				{
					if (this.IsListOfLists)
					{
						int maxCount = 0;
						foreach (object item in this.list)
						{
							IList column = item as IList;
							if (column != null)
							{
								maxCount = Math.Max(maxCount, column.Count);
							}
						}
						count = maxCount;
					}
					else
					{
						count = this.list.Count;
					}
				}
				return count;
			}
		}

		bool IDataProvider.MoveNext()
		{
			position++;
			// Position starts at -1, so the first MoveNext lands on 0; with an empty list it steps
			// to 0, equals Count and stops.
			if (position == ((IDataProvider)this).Count)
			{
				return false;
			}
			return true;
		}

		DataProviderFlags IDataProvider.Flags
		{
			get
			{
				if (!IsListOfLists)
				{
					return DataProviderFlags.IsTable;
				}
				return DataProviderFlags.None;
			}
		}

		event DataChangedEventHandler IDataProvider.DataChanged
		{
			add
			{
			}
			remove
			{
			}
		}

		internal System.Globalization.CultureInfo Culture
		{
			get
			{
				return culture;
			}
		}

		public IList List
		{
			get
			{
				return list;
			}
			set
			{
				list = value;
				// Resetting to -1 and unbinding lets the next GetItemProperties rebuild
				// descriptors for the new list; count is cleared so the new list is counted.
				position = -1;
				bound = false;
				count = 0;
			}
		}
	}
}
