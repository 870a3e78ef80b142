using System;
using System.ComponentModel;
using System.Windows.Forms;

using DravoTec.WinForms.Internal;

namespace DravoTec.WinForms.DataProviders
{
#if !CFX_EDITION
	/// <exclude />
#endif
	class BindingManagerProvider : IDataProvider
	{
		public BindingManagerProvider(BindingManagerBase bmb, object dataSource)
		{
			m_BindingManager = bmb;
			m_NoData = true;

			m_DataSourceOwner = dataSource;
			m_ListChanged = new ListChangedEventHandler(OnListChanged);
		}

		#region Private methods

		private IBindingList GetDataOwner()
		{
			IBindingList bl;

			if (m_DataSourceOwner == null)
				return null;

			bl = m_DataSourceOwner as IBindingList;
			if (bl != null)
				return bl;

			IListSource ls = m_DataSourceOwner as IListSource;
			if (ls == null)
				return null;

			return ls.GetList() as IBindingList;

		}

		#endregion

		PropertyDescriptorCollection IDataProvider.GetItemProperties()
		{
			PropertyDescriptorCollection propertyDescriptorCollection = m_BindingManager.GetItemProperties();
			if (propertyDescriptorCollection.Count > 0)
				return propertyDescriptorCollection;
			return new PropertyDescriptorCollection(new PropertyDescriptor[] { new TypedDescriptor("this", this.m_BindingManager.Current.GetType()) });
		}
		
		object IDataProvider.Current
		{
			get
			{
				return m_BindingManager.Current;
			}
		}

		int IDataProvider.Position
		{
			get
			{
				return m_NoData == false ? m_BindingManager.Position : -1;
			}
			set
			{
				m_BindingManager.Position = Math.Max(value, 0);
				m_NoData = value < 0;
			}
		}

		int IDataProvider.Count
		{
			get
			{
				return m_BindingManager.Count;
			}
		}

		bool IDataProvider.MoveNext()
		{
			if (m_NoData)
			{
				m_NoData = m_BindingManager.Count == 0;
				return m_NoData == false;
			}
			if (m_BindingManager.Position != m_BindingManager.Count -1)
			{
				m_BindingManager.Position = m_BindingManager.Position + 1;
				return true;
			}
			return false;
		}

		#region DataProvider

		DataProviderFlags IDataProvider.Flags
		{
			get
			{
                return DataProviderFlags.ColumnNames |
                       DataProviderFlags.DelayReadToBind |
                       DataProviderFlags.ChangedEvent;
			}
		}

		#region Event: OnListChanged

		private void OnListChanged(Object sender, ListChangedEventArgs e)
		{
			OnDataChanged(new DataChangedEventArgs());
		}

		private void OnDataChanged(DataChangedEventArgs e)
		{
			if (m_DataChanged != null)
				m_DataChanged(this, e);
		}

		event DataChangedEventHandler IDataProvider.DataChanged
		{
			add
			{
				if (m_DataChanged == null && value != null)
				{
					IBindingList bl = GetDataOwner();
					if (bl != null)
						bl.ListChanged += m_ListChanged;
				}
				m_DataChanged += value;
			}
			remove
			{
				bool hadHandlers = m_DataChanged != null;
				m_DataChanged -= value;
				if (hadHandlers && m_DataChanged == null)
				{
					IBindingList bl = GetDataOwner();
					if (bl != null)
						bl.ListChanged -= m_ListChanged;
				}
			}
		}

		#endregion
		#endregion


		#region Fields

		private BindingManagerBase m_BindingManager;
		private bool m_NoData;
		
		
		// Functionality related to 'ChangedEvent' data provider flags
		private object m_DataSourceOwner;
		private ListChangedEventHandler m_ListChanged;
		private event DataChangedEventHandler m_DataChanged;


		#endregion
	}
}
