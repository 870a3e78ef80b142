using System;
using System.Data;
using System.ComponentModel;

using DravoTec.WinForms.Internal;

namespace DravoTec.WinForms.DataProviders
{
	/// <summary>
    /// DataReaders (<see cref="IDataReader"/>) are the fastest way to get data from the database. 
    /// DataReaders work like data firehoses. They start feeding your application data as soon 
    /// as they are given the result set. They wait for no one. It is therefore impossible to 
    /// loop backwards or forwards using a DataReader (they provide data on a FIRST IN - FIRST OUT 
    /// basis).
	/// </summary>
#if !CFX_EDITION
	/// <exclude />
#endif
	public sealed class DataReaderProvider : IDataProvider
	{
		#region Constructors

		/// <summary>
        /// Initializes a new instance of the <see cref="DataReaderProvider"/> object 
        /// without associating it with any particular DataReader.
		/// </summary>
        /// <seealso cref="DataReader"/>
		public DataReaderProvider()
		{
			index = -1;
		}

        /// <summary>
        /// Initializes a new instance of the <see cref="DataReaderProvider"/> class
        /// to serve the specified <paramref name="dataReader"/> data.
        /// </summary>
        /// <param name="dataReader">The data reader to associate this
        /// data provider with.</param>
		public DataReaderProvider(IDataReader dataReader)
		{
			this.dataReader = dataReader;
		}

		#endregion
		#region Attributes

        /// <summary>
        /// Gets or sets the reader that is providing the data.
        /// </summary>
        /// <value>The reader that is providing the data.</value>
		public IDataReader DataReader
		{
			get
			{
				return dataReader;
			}
			set
			{
				dataReader = value;
			}
		}

		#endregion

		#region Methods

		object IDataProvider.Current
		{
			get
			{
				return dataReader;
			}
		}

		PropertyDescriptorCollection IDataProvider.GetItemProperties()
		{
			int i = 0;
			DataTable schema = dataReader.GetSchemaTable();
			PropertyDescriptor[] propDesc = new PropertyDescriptor[schema.Rows.Count];
			foreach (DataRow row in schema.Rows)
			{
				propDesc[i] = new DataReaderColumnDescriptor(
					(string)row["ColumnName"],
					i,
					(Type)row["DataType"]
					);
				++i;
			}
			return new PropertyDescriptorCollection(propDesc);
		}

		int IDataProvider.Position
		{
			get { return -1; }
			set { }
		}

		int IDataProvider.Count
		{
			get { return -1; }
		}

		bool IDataProvider.MoveNext()
		{
			++index;
			return dataReader.Read();
		}

		#region DataProvider

		DataProviderFlags IDataProvider.Flags
		{
			get { return DataProviderFlags.ColumnNames; }
		}

        event DataChangedEventHandler IDataProvider.DataChanged
		{
			add { }
			remove { }
		}
		#endregion
		#endregion
		#region Fields

		private IDataReader dataReader;
		private int index;
		#endregion
	}
	
#if !CFX_EDITION
	/// <exclude />
#endif
	internal sealed class DataReaderColumnDescriptor : TypedDescriptor
	{
		#region Constructors
		public DataReaderColumnDescriptor(string name, int index, Type type)
			: base(name, type)
		{
			this.index = index;
		}
		#endregion
		#region Methods
	
		public override object GetValue(object obj)
		{
			return ((IDataReader)obj).GetValue(index);
		}
		#endregion

		#region Fields

		private int index;

		#endregion
	}

}
