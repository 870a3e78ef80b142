using System;
using System.ComponentModel;
using System.Data;

using DravoTec.WinForms.Internal;

namespace DravoTec.WinForms.DataProviders
{
	/// <summary>
	/// Reads chart data from the rows of a <see cref="DataView"/>, in the view's order and with
	/// its filter; the chart is told when the view's rows change.
	/// </summary>
	public class DataViewProvider : IDataProvider
	{
		private DataView dataView;
		private int position;
		private ListChangedEventHandler listChanged;
		private DataChangedEventHandler dataChanged;

		/// <summary>
		/// Initializes a new provider serving the rows of dataView.
		/// </summary>
		public DataViewProvider(DataView dataView)
		{
			this.position = -1;
			this.listChanged = new ListChangedEventHandler(OnListChanged);
			DataView = dataView;
		}

		/// <summary>
		/// Gets or sets the view whose rows are read.
		/// </summary>
		public DataView DataView
		{
			get
			{
				return dataView;
			}
			set
			{
				if (dataView != null)
					dataView.ListChanged -= listChanged;
				dataView = value;
				position = -1;
				if (dataView != null)
					dataView.ListChanged += listChanged;
			}
		}

		private void OnListChanged(object sender, ListChangedEventArgs e)
		{
			if (dataChanged != null)
				dataChanged(this, new DataChangedEventArgs());
		}

		PropertyDescriptorCollection IDataProvider.GetItemProperties()
		{
			return ((ITypedList)dataView).GetItemProperties(null);
		}

		object IDataProvider.Current
		{
			get
			{
				if (position < 0 || position >= dataView.Count)
					return null;
				return dataView[position];
			}
		}

		/// <summary>
		/// -1 is before the first row; MoveNext then moves to row 0.
		/// </summary>
		int IDataProvider.Position
		{
			get { return position; }
			set { position = Math.Max(-1, Math.Min(value, dataView.Count - 1)); }
		}

		int IDataProvider.Count
		{
			get { return dataView.Count; }
		}

		bool IDataProvider.MoveNext()
		{
			if (position + 1 >= dataView.Count)
				return false;
			position++;
			return true;
		}

		DataProviderFlags IDataProvider.Flags
		{
			get { return DataProviderFlags.ColumnNames | DataProviderFlags.ChangedEvent; }
		}

		event DataChangedEventHandler IDataProvider.DataChanged
		{
			add { dataChanged += value; }
			remove { dataChanged -= value; }
		}
	}

	/// <summary>
	/// Reads chart data from the rows of a <see cref="DataTable"/> (through its default view).
	/// </summary>
	public sealed class DataTableProvider : DataViewProvider
	{
		private DataTable dataTable;

		/// <summary>
		/// Initializes a new provider serving the rows of dataTable.
		/// </summary>
		public DataTableProvider(DataTable dataTable) : base(dataTable.DefaultView)
		{
			this.dataTable = dataTable;
		}

		/// <summary>
		/// Gets the table whose rows are read.
		/// </summary>
		public DataTable DataTable
		{
			get { return dataTable; }
		}
	}
}
