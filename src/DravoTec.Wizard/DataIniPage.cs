/*
 * Backs a wizard grid that pairs the numeric data columns into from/to ranges, each pair sharing
 * one series name, and turns that grid into the chart's field mappings. DataSet builds the grid
 * rows from the wizard's column collection, leaving out the column placed on the x-axis. When a
 * combo choice changes, the handler swaps the two affected cells in the grid and the two columns
 * in the wizard collection, then rebuilds the mappings. PrepareFieldMapCollection reads the same
 * collection order and the grid's Name cells, so pair positions must match between the two.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Windows.Forms;
using DravoTec.WinForms;

namespace DravoTec.Wizard
{
	[ToolboxItem(false)]
	public class DataIniPage : DataBubblePage
	{
		public DataIniPage()
		{
		}

		/// <summary>
		/// Built once and cached in ColumnStructures. With an available width of 300, the name
		/// column gets 300/3 = 100, times 1.1 = 110 (drawn at 109), and each combo column gets (300
		/// - 110) / 2 = 95.
		/// </summary>
		protected override ColumnStructure[] ColumnStructure
		{
			get
			{
				if(ColumnStructures == null)
				{
					int width = this.AvailableWidth;
					int nameWidth;
					ColumnStructure colName, colFrom, colTo;

					// Integer division happens before the 1.1 factor, so the result is truncated
					// twice.
					nameWidth = (int)((width/3)*1.1);
					width = width - nameWidth;

					colName = new ColumnStructure();
					colName.Width = nameWidth - 1;
					colName.FieldUsage = FieldUsage.Label;
					colName.MappingName = "Name";
					colName.HeaderText = "Name";
					colName.ControlType = typeof(SeriesEditableColumn);
					colName.DataGridValueChanged += new DataGridValueChangedEventHandler(OnNameChanged);
					
					colFrom = new ColumnStructure();
					colFrom.Width = width / 2;
					colFrom.FieldUsage = FieldUsage.FromValue;
					colFrom.MappingName = "FromValue";
					colFrom.HeaderText = "Column From";
					colFrom.ControlType = typeof(DataGridComboBoxColumn);
					colFrom.ComboBoxStrings = ComboItems;
					colFrom.DataGridValueChanged += new DataGridValueChangedEventHandler(comboBoxColumn_DataGridValueChanged);
					
					colTo = new ColumnStructure();
					colTo.Width = width / 2;
					colTo.FieldUsage = FieldUsage.Value;
					colTo.MappingName = "Value";
					colTo.HeaderText = "Column To";
					colTo.ControlType = typeof(DataGridComboBoxColumn);
					colTo.ComboBoxStrings = ComboItems;
					colTo.DataGridValueChanged += new DataGridValueChangedEventHandler(comboBoxColumn_DataGridValueChanged);
					
					ColumnStructures = new ColumnStructure[]{colName, colFrom, colTo};
				}

				return ColumnStructures;
			}
		}

		protected override DataSet DataSet
		{
			get
			{
				int count = 0;
				int comboIndex = 0;
				DataRow drow = null;
				DataSet dataset = new DataSet("FieldsDataSet");
				// The columns are created without a type, so they hold strings; that is why
				// UserChanged is later compared with "False".
				DataTable datatable = new DataTable(DataSetName);
				DataColumn iColumn = new DataColumn("SelectedIndex");
				DataColumn nameColumn = new DataColumn("Name");
				DataColumn xColumn = new DataColumn("FromValue");
				DataColumn yColumn = new DataColumn("Value");
				DataColumn userChanged = new DataColumn("UserChanged");

				datatable.Columns.Add(iColumn);
				datatable.Columns.Add(nameColumn);
				datatable.Columns.Add(xColumn);
				datatable.Columns.Add(yColumn);
				datatable.Columns.Add(userChanged);

				dataset.Tables.Add(datatable);

				IDataWizard dWizard = this.Wizard as IDataWizard;
				if(dWizard == null)
					return null;

				WizardColumnData.Collection wColl = dWizard.DataColumns;
				WizardColumnData wData = null;
				if(XAxisLabelCtrl != null && XAxisLabelCtrl.Tag != null)
				{
					XAxisPanelObj xObj = (XAxisPanelObj)XAxisLabelCtrl.Tag;
					wData = xObj.ColumnData;
				}
				
				// Numeric columns are consumed two at a time: the first of a pair opens a row and
				// fills both combo cells, and the second names the row and adds it. With five
				// numeric columns, only two rows are added, because the fifth column opens a row
				// that is never added.
				foreach(WizardColumnData dColumn in wColl)
				{
					if(!dColumn.IsNumeric || dColumn == wData)
						continue;
					if(count%2 == 0)
					{
						drow = datatable.NewRow();
						drow["FromValue"] = ComboItems[comboIndex++];
						drow["Value"] = ComboItems[comboIndex++];
					}
					else
					{
						drow["Name"] = dColumn.DisplayName;
						// The flag is true when the series name differs from the column shown in
						// the To cell.
						drow["UserChanged"] = !(drow["Value"].ToString().Equals(dColumn.DisplayName));
						datatable.Rows.Add(drow);
					}
					count++;
				}
	
				return dataset;
			}
		}

		/// <summary>
		/// Alternates FromValue and Value usage over the same column order that DataSet paired, and
		/// returns 2 for every mapped numeric column. The x-axis field is added last.
		/// </summary>
		protected override int PrepareFieldMapCollection(WizardColumnData.Collection columnColl)
		{
			int count = 0;
			DataSourceSettings dataSrc = Chart.DataSourceSettings;
			dataSrc.Fields.Clear();
			FieldMap baseObjectField = null;
			WizardColumnData wColumn = null;

			if(XAxisLabelCtrl != null && XAxisLabelCtrl.Tag != null)
			{
				XAxisPanelObj xObj = ((XAxisPanelObj)XAxisLabelCtrl.Tag);
				wColumn = xObj.ColumnData;
				baseObjectField = new FieldMap();
				baseObjectField.Name = wColumn.ColumnName;
				wColumn.ColumnOnXAxis = true;
				// Date columns, or any column when ForceXValues is set, become X values; otherwise
				// the x-axis column only supplies labels.
				if(wColumn.ColumnType.Equals(typeof(DateTime)) || ForceXValues)
					baseObjectField.Usage = FieldUsage.XValue;
				else
					baseObjectField.Usage = FieldUsage.Label;
			}

			DataTable fTable = this.DataGridDataSet.Tables[DataSetName];
			int fTableCount = 0;
			foreach(WizardColumnData column in columnColl)
			{
				if(!column.IsNumeric || column == wColumn)
					continue;
				FieldMap dataFieldMap =  new FieldMap();
				dataFieldMap.Name = column.ColumnName;
				if(fTableCount%2 == 0)
					dataFieldMap.Usage = FieldUsage.FromValue;
				else
				{
					dataFieldMap.Usage = FieldUsage.Value;
					// Only Value fields carry a series name, taken from that pair's grid row; for
					// example, the fourth column (fTableCount 3) reads row 1.
					dataFieldMap.DisplayName = fTable.Rows[fTableCount/2]["Name"].ToString();
				}
				count += 2;
				dataSrc.Fields.Add(dataFieldMap);
				fTableCount++;
			}
			if(baseObjectField != null)
				dataSrc.Fields.Add(baseObjectField);
			
			return count;
		}

		protected override bool UseEveryOtherColor { get {return false;} }

		/// <summary>
		/// Swaps the picked item with the cell that already held it, so each column stays in
		/// exactly one cell. The slot of the old value is found (0 = From, 1 = To), along with the
		/// other cell that holds the new value.
		/// </summary>
		private void comboBoxColumn_DataGridValueChanged(object sender, DataGridValueChangedEventArgs e)
		{
			DataTable dTable = this.DataGridDataSet.Tables[DataSetName];
			string newValue = (string)e.NewValue, oldValue = (string)e.OldValue;
			int oldRowIndex = e.Row;
			int index = -1;
			int changedRowIndex = 0;
			int changedIndex = -1;
			DataRow changedRow = null, dr = null;
			string changedItem = "";

			foreach(DataRow row in dTable.Rows)
			{
				if(row["Value"].ToString().Equals(oldValue))
				{
					index = 1;
					dr = row;
				}
				else if(row["FromValue"].ToString().Equals(oldValue))
				{
					index = 0;
					dr = row;
				}
				if(row["Value"].ToString().Equals(newValue))
				{
					changedIndex = 1;
					changedRow = row;
					changedItem = "Value";
				}
				else if(row["FromValue"].ToString().Equals(newValue))
				{
					changedIndex = 0;
					changedRow = row;
					changedItem = "FromValue";
				}
				if(changedIndex != -1 && index != -1)
					break;
				// This step runs after changedRow is set in the same pass, so changedRowIndex ends
				// up as that row's own index.
				if(changedRow == null)
					changedRowIndex++;
			}

			if(changedRow != null)
				changedRow[changedItem] = e.OldValue.ToString();

			IDataWizard dWizard = Wizard as IDataWizard;
			if(changedIndex == -1)
				return;
			if(dWizard == null)
				return;

			WizardColumnData.Collection wColl = dWizard.DataColumns;
			WizardColumnData wData = null;
			if(XAxisLabelCtrl != null && XAxisLabelCtrl.Tag != null)
			{
				XAxisPanelObj xObj = (XAxisPanelObj)XAxisLabelCtrl.Tag;
				wData = xObj.ColumnData;
			}
			
			WizardColumnData oldWData = null, changedWData = null;
			int oldCollectionIndex, changedCollectionIndex;
			// A grid position is 2 * row + slot; for example, row 1 To gives 3. It is converted to
			// a collection index by counting only the numeric columns that are not on the x-axis,
			// because the grid skips all other columns.
			oldCollectionIndex = GridToCollectionIndex(wColl, wData, 2 * oldRowIndex + index);
			changedCollectionIndex = GridToCollectionIndex(wColl, wData, 2 * changedRowIndex + changedIndex);

			oldWData = wColl[oldCollectionIndex];
			changedWData = wColl[changedCollectionIndex];
			wColl.List.Remove(oldWData);
			wColl.List.Remove(changedWData);
			// Both columns are removed first, and the lower index is reinserted first, so each
			// column lands at the other's former index.
			if(oldCollectionIndex < changedCollectionIndex)
			{
				wColl.List.Insert(oldCollectionIndex, changedWData);
				wColl.List.Insert(changedCollectionIndex, oldWData);
			}
			else
			{
				wColl.List.Insert(changedCollectionIndex, oldWData);
				wColl.List.Insert(oldCollectionIndex, changedWData);
			}
	
			// An unedited name follows whichever column now sits in its row's To slot. In a
			// same-row swap, the To position is the larger of oldCollectionIndex and
			// changedCollectionIndex.
			if(dr != null && dr["UserChanged"].Equals("False"))
			{
				if(oldRowIndex == changedRowIndex)
					dr["Name"] = (oldCollectionIndex < changedCollectionIndex) ? oldWData.ColumnName : changedWData.ColumnName;
				else if(index == 1)
					dr["Name"] = changedWData.ColumnName;
			}
			if(changedRow != null && changedRow["UserChanged"].Equals("False") && changedIndex == 1 && oldRowIndex != changedRowIndex)
				changedRow["Name"] = oldWData.ColumnName;

			UpdateFieldMapCollection();
			InvalidateWorkPanel();
		}
	}
}
