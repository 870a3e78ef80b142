/*
 * Shows the numeric data columns as bubble series: each grid row pairs one column for the bubble
 * value with the next for its size, and one column may be set aside for the X axis. The X-axis
 * control is built first, and its Tag holds the chosen column. The combo lists, the grid rows, the
 * field maps, renames and reorders all skip that column and every non-numeric column, and they
 * pair the rest in collection order. Grid edits rename or swap columns in the wizard's column
 * collection, and the chart's field maps are then rebuilt from that order.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Data;
using System.Windows.Forms;

using DravoTec.WinForms;
using DravoTec.WinForms.Adornments;

namespace DravoTec.Wizard {
	[ToolboxItem(false)]
	public class DataBubblePage : DataSourceSeriesBasePage {

		/// <summary>
		/// Column names of the numeric, non-X-axis columns in collection order; the grid's Value
		/// and Size cells hold entries from this array.
		/// </summary>
		protected string[] ComboItems;
		/// <summary>
		/// Cached grid layout, built lazily by the ColumnStructure getter and cleared to force a
		/// rebuild.
		/// </summary>
		internal ColumnStructure[] ColumnStructures;

		public DataBubblePage()
		{
		}

		protected override ColumnStructure[] ColumnStructure {
			get {
				if (ColumnStructures == null) {
					int nWidth = AvailableWidth;
					// Integer division comes first, so a width of 300 gives 100 * 1.1 = 110 for
					// the name column, leaving 190 split as 95 and 95.
					int nFirstColWidth = (int)(nWidth / 3 * 1.1);
					nWidth -= nFirstColWidth;
					ColumnStructure colNameColumn = new ColumnStructure();
					colNameColumn.Width = nFirstColWidth - 1;
					colNameColumn.FieldUsage = FieldUsage.Label;
					colNameColumn.MappingName = "Name";
					colNameColumn.HeaderText = "Name";
					colNameColumn.ControlType = typeof(SeriesEditableColumn);
					colNameColumn.DataGridValueChanged = new DataGridValueChangedEventHandler(OnNameChanged);
					ColumnStructure colValueColumn = new ColumnStructure();
					colValueColumn.Width = nWidth / 2;
					colValueColumn.FieldUsage = FieldUsage.Value;
					colValueColumn.MappingName = "Value";
					colValueColumn.HeaderText = "Value";
					colValueColumn.ControlType = typeof(DataGridComboBoxColumn);
					// Both combo columns share the current ComboItems array, so
					// PrepareCategoryArray must run before this cache is built.
					colValueColumn.ComboBoxStrings = ComboItems;
					colValueColumn.DataGridValueChanged = new DataGridValueChangedEventHandler(OnValueChanged);
					ColumnStructure colSizeColumn = new ColumnStructure();
					colSizeColumn.Width = nWidth / 2;
					colSizeColumn.FieldUsage = FieldUsage.Value;
					colSizeColumn.MappingName = "Size";
					colSizeColumn.HeaderText = "Size";
					colSizeColumn.ControlType = typeof(DataGridComboBoxColumn);
					colSizeColumn.ComboBoxStrings = ComboItems;
					colSizeColumn.DataGridValueChanged = new DataGridValueChangedEventHandler(OnValueChanged);
					ColumnStructures = new ColumnStructure[] {
						colNameColumn, colValueColumn, colSizeColumn
					};
				}
				return ColumnStructures;
			}
		}

		protected override void ResetColumnStructure()
		{
			ColumnStructures = null;
		}

		protected override bool UpdateColumnStructure() 
		{
			// Clearing the cache first makes the next layout pick up the ComboItems rebuilt below.
			ColumnStructures = null;

			IDataWizard iwizdata = Wizard;
			if (iwizdata == null) {
				return false;
			}

			WizardColumnData.Collection aColumns = iwizdata.DataColumns;
			PrepareCategoryArray(aColumns);

			ClearDataSetAndGrid();
			AssignGridDataSet();
			AddCustomDataTableStyle();

			return true;
		}

		protected override DataSet DataSet {
			get {
				WizardColumnData.Collection dataColumns;
				int nCounter;
				WizardColumnData selectedColumn;
				int nComboBoxIndex;

				DataSet dataSet = new DataSet("FieldsDataSet");
				DataTable dataTable = new DataTable(DataSetName);
				DataColumn indexColumn = new DataColumn("SelectedIndex");
				DataColumn nameColumn = new DataColumn("Name");
				DataColumn valueY = new DataColumn("Value");
				DataColumn sizeColumn = new DataColumn("Size");
				// A DataColumn created with only a name holds strings, so the flag is stored as
				// "True" or "False", which is why OnValueChanged compares it with "False".
				DataColumn userChangedColumn = new DataColumn("UserChanged");
				dataTable.Columns.Add(indexColumn);
				dataTable.Columns.Add(nameColumn);
				dataTable.Columns.Add(valueY);
				dataTable.Columns.Add(sizeColumn);
				dataTable.Columns.Add(userChangedColumn);
				dataSet.Tables.Add(dataTable);
				IDataWizard iwizdata = Wizard;
				if (iwizdata == null) {
					return null;
				}

				dataColumns = iwizdata.DataColumns;
				nCounter = 0;
				selectedColumn = null;
				if ((XAxisLabelCtrl != null) && (XAxisLabelCtrl.Tag != null)) {
					selectedColumn = ((XAxisPanelObj)XAxisLabelCtrl.Tag).ColumnData;
				}

				nComboBoxIndex = 0;
				// The filter matches PrepareCategoryArray, so the k-th row's Value and Size are
				// ComboItems[2k] and ComboItems[2k+1].
				foreach (WizardColumnData col in dataColumns) {

					if (selectedColumn == col) 
					{
						continue;
					} else if (!col.IsNumeric) 
					{
						continue;
					}

					// Only the first column of each pair starts a row; with four numeric columns
					// A, B, C, D the rows are (A: A, B) and (C: C, D).
					if ((nCounter % 2) == 0) {
						DataRow row = dataTable.NewRow();
						row["Name"] = col.DisplayName;
						row["Value"] = ComboItems[nComboBoxIndex];
						row["Size"] = ComboItems[nComboBoxIndex + 1];
						// The row counts as renamed when its display name no longer equals the
						// Value column's name.
						row["UserChanged"] = !row["Value"].ToString().Equals(col.DisplayName);
						dataTable.Rows.Add(row);
						nComboBoxIndex += 2;
					}
					nCounter++;
				}

				return dataSet;
			}
		}

		protected override void ReOrderSeries(WizardColumnData.Collection dataColumns, int nRowIndex, bool bUp)
		{
			WizardColumnData selectedColumn;
			int nPos;
			
			if (XAxisLabelCtrl == null) {
				selectedColumn = null;
			} else {
				if (XAxisLabelCtrl.Tag == null) {
					selectedColumn = null;
				} else {
					selectedColumn = ((XAxisPanelObj)XAxisLabelCtrl.Tag).ColumnData;
				}
			}

			nPos = -1;
			if (selectedColumn != null) {

				nPos = dataColumns.FindColumn(selectedColumn);
			}

			// Moving up starts one column earlier, and every index equal to the X-axis position is
			// stepped over so that column is never moved.
			if (bUp) {
				--nRowIndex;
			}

			if (nRowIndex == nPos) 
			{
				++nRowIndex;
			}
			WizardColumnData topCol = dataColumns[nRowIndex++];
			
			if (nRowIndex == nPos) 
			{
				++nRowIndex;
			}
			WizardColumnData bottomCol = dataColumns[nRowIndex++];

			if (nRowIndex == nPos || nRowIndex + 1 == nPos) {
				++nRowIndex;
			}

			// Both are removed and then reinserted after the next columns; with no X column and
			// index 0, [A, B, C, D] becomes [C, D, A, B].
			dataColumns.List.Remove(bottomCol);
			dataColumns.List.Remove(topCol);
			dataColumns.List.Insert(nRowIndex++, topCol);
			dataColumns.List.Insert(nRowIndex, bottomCol);
		}

		protected override bool IWizardPage_LoadState(object currentState, PageInfo pageInfo)
		{
			IDataWizard iwizdata = Wizard;
			if (iwizdata == null) {
				return false;
			}

			WizardColumnData.Collection dataColumns = iwizdata.DataColumns;
			// The X-axis control must exist before PrepareCategoryArray, which reads its Tag to
			// leave that column out of the combo lists.
			XAxisLabelCtrl = PrepareXAxisCtrl(new EventHandler(comboXAxisLabels_SelectedIndexChanged));
			PrepareCategoryArray(dataColumns);

			return base.IWizardPage_LoadState(currentState, pageInfo);
		}

		/// <summary>
		/// Prepares the data columns based on their type (string or numeric)
		/// </summary>
		/// <param name="dataColumns">The columns to be prepared</param>
		private void PrepareCategoryArray(WizardColumnData.Collection dataColumns)
		{
			WizardColumnData selectedColumn;
			if (XAxisLabelCtrl == null) {
				selectedColumn = null;
			} else {
				if (XAxisLabelCtrl.Tag == null) {
					selectedColumn = null;
				} else {
					selectedColumn = ((XAxisPanelObj)XAxisLabelCtrl.Tag).ColumnData;
				}
			}

			ArrayList lstStrings = new ArrayList();

			foreach (WizardColumnData col in dataColumns) 
			{
				if (selectedColumn == col) 
				{
					continue;
				} else if (!col.IsNumeric) 
				{
					continue;
				}
				// The internal column name is listed, not the display name, so combo values stay
				// stable when a series is renamed.
				lstStrings.Add(col.ColumnName);
			}

			ComboItems = new string[lstStrings.Count];
			lstStrings.CopyTo(ComboItems);
		}

		protected override int PrepareFieldMapCollection(WizardColumnData.Collection columnColl)
		{
			int nCounter = 0;
			WizardColumnData selectedColumn;
			DataSourceSettings dataSourceSettings = Chart.DataSourceSettings;
			// Fields are rebuilt from scratch, value fields first and the X-axis field last.
			dataSourceSettings.Fields.Clear();
			FieldMap selectedFieldMapX = null;

			if (XAxisLabelCtrl == null) {
				selectedColumn = null;
			} else {
				if (XAxisLabelCtrl.Tag == null) {
					selectedColumn = null;
				} else {
					selectedColumn = ((XAxisPanelObj)XAxisLabelCtrl.Tag).ColumnData;
					// The X column is flagged ColumnOnXAxis, which lets PrepareXAxisCtrl reselect
					// it in the combo later.
					selectedFieldMapX = new FieldMap();
					selectedFieldMapX.Name = selectedColumn.ColumnName;
					selectedColumn.ColumnOnXAxis = true;
				}
			}

			int nRowCount = 0;
			DataTable dataTable = DataGridDataSet.Tables[DataSetName];
			foreach (WizardColumnData col in columnColl) {
				if (col == selectedColumn) {
					continue;
				} else if (!col.IsNumeric) {
					continue;
				}

				FieldMap fieldMap = new FieldMap();
				fieldMap.Name = col.ColumnName;

				// Value columns take the row name and size columns an empty display name; four
				// columns read row names from rows 0, 0, 1 and 1.
				if ((nRowCount % 2) != 0) {
					fieldMap.DisplayName = string.Empty;
				}
				else {
					fieldMap.DisplayName = dataTable.Rows[nRowCount / 2]["Name"].ToString();
				}

				fieldMap.Usage = FieldUsage.Value;
				++nCounter;
				col.ColumnOnXAxis = false;
				dataSourceSettings.Fields.Add(fieldMap);
				++nRowCount;
			}

			if (selectedFieldMapX != null) {

				// DateTime columns and forced X values become XValue fields; otherwise the column
				// only supplies labels.
				if (selectedColumn.ColumnType.Equals(typeof(DateTime)) || ForceXValues) {
					selectedFieldMapX.Usage = FieldUsage.XValue;
				}
				else 
					selectedFieldMapX.Usage = FieldUsage.Label;
				dataSourceSettings.Fields.Add(selectedFieldMapX);
			}

			// The count excludes the X-axis field.
			return nCounter;
		}

		/// <summary>
		/// Used to create the X-Axis control with the drop down combo box.
		/// </summary>
		protected override Control PrepareXAxisCtrl(EventHandler handler) {
			WizardColumnData.Collection dataColumns;
			Control ctrlReturn;
			IDataWizard iwizdata = Wizard;
			if (iwizdata == null) {
				return null;
			}

			if (iwizdata.UsingCrossTab) {
				return null;
			}
			else {
				dataColumns = iwizdata.DataColumns;
			}

			if (dataColumns == null) {
				return null;
			}

			// Returns null when there is no wizard, when a cross tab is used, or when there are no
			// columns.
			if (ForceXValues) {
				XAxisLabel.Text = "X-Axis Values:";
			}
			else if (ChartHasAxis) {
				XAxisLabel.Text = "X-Axis Labels:";
			}
			else
				XAxisLabel.Text = "Labels:";

			// With exactly one date column, or one string column when X values are not forced, the
			// first string or DateTime column becomes a fixed label.
			if ((dataColumns.Dates == 1) 
				|| (!ForceXValues && (dataColumns.Strings == 1))) {
				Label labelObj = new Label();
				foreach (WizardColumnData col in dataColumns) {
					if ((col.ColumnType == typeof(string)) 
						|| (col.ColumnType == typeof(DateTime))) {
						labelObj.Text = col.ColumnName;
						labelObj.Tag = new XAxisPanelObj(col);
						break;
					}
				}
				return labelObj;
			}

			// With one integral column and an odd number of numerics, that column goes to the X
			// axis; five numerics then leave four, which make two bubbles.
			if (!ForceXValues 
				&& (dataColumns.Integrals == 1) 
				&& ((dataColumns.Numerics % 2) != 0)) {
				Label labelObj = new Label();
				foreach (WizardColumnData col in dataColumns) {
					if (col.IsIntegral) {
						labelObj.Text = col.ColumnName;
						labelObj.Tag = new XAxisPanelObj(col);
						break;
					}
				}
				return labelObj;
			}

			// An even number of numerics already pairs up, so no X column is taken and the label
			// has no Tag.
			if (!ForceXValues && ((dataColumns.Numerics % 2) == 0)) {
				Label labelObj = new Label();
				labelObj.Text = "None Selected";
				return labelObj;
			}

			if (dataColumns.Numerics <= 2) {
				return null;
			}

			// Integral columns are offered, or every numeric column when X values are forced.
			ComboBox combo = new ComboBox();
			bool bSet = false;
			foreach (WizardColumnData col in dataColumns) {

				if (col.IsIntegral 
					|| (ForceXValues && col.IsNumeric)) {
					combo.Items.Add(new XAxisPanelObj(col));

					// The column last mapped to the X axis is reselected; if none is found, the
					// first item is used.
					if (col.ColumnOnXAxis) {
						int nIndex = combo.Items.Count - 1;
						combo.SelectedIndex = nIndex;
						combo.Tag = combo.Items[nIndex];
						bSet = true;
					}
				}
			}

			if (!bSet && (combo.Items.Count > 0)) {
				combo.SelectedIndex = 0;
				combo.Tag = combo.Items[0];
			}

			ctrlReturn = combo;
			ctrlReturn.Dock = DockStyle.Fill;

			// The handler is attached after the initial selection, so that selection does not
			// raise it.
			combo.SelectedIndexChanged += handler;

			HasNoneSelected = false;

			return ctrlReturn;
		}

		protected override bool UseEveryOtherColor {
			get {
				return true;
			}
		}

		internal void OnNameChanged(object sender, DataGridValueChangedEventArgs e) {
			if (sender is EditableTextColumn) {
				IDataWizard iwizdata = Wizard;
				if (iwizdata != null) {
					WizardColumnData.Collection dataColumns = iwizdata.DataColumns;
					int nRowCount = 0;
					int nCounter = 0;
					WizardColumnData selectedColumn = null;
					if ((XAxisLabelCtrl != null) && (XAxisLabelCtrl.Tag != null)) {
						selectedColumn = ((XAxisPanelObj)XAxisLabelCtrl.Tag).ColumnData;
					}
					// Numeric columns are walked two per row, and both columns of the edited row
					// get the new display name; row 1 renames the third and fourth numeric
					// columns.
					foreach (WizardColumnData col in dataColumns) {
						if ((selectedColumn == col) || !col.IsNumeric) {
							continue;
						}

						if (e.Row == nRowCount) {
							col.DisplayName = e.NewValue.ToString();
							if ((nCounter % 2) != 0) {
								break;
							}
						}

						if ((nCounter % 2) != 0) {
							nRowCount++;
						}
						nCounter++;
					}

					// The grid row is marked as renamed so that later swaps keep its name, and the
					// field maps and chart data are rebuilt.
					DataTable dataTable = DataGridDataSet.Tables[DataSetName];
					dataTable.Rows[e.Row]["Name"] = e.NewValue;
					dataTable.Rows[e.Row]["UserChanged"] = true;
					int nFields = PrepareFieldMapCollection(dataColumns);
					AssignData(iwizdata, nFields);
				}
			}

			// The panel is redrawn even when the sender is not an editable text column.
			InvalidateWorkPanel();
		}

		/// <summary>
		/// Determines what happens if the user changes the Value or Size combo box
		/// </summary>
		/// <param name="sender">N/A</param>
		/// <param name="e">Contains the old & new values</param>
		private void OnValueChanged(object sender, DataGridValueChangedEventArgs e) {
			DataTable dataTable = DataGridDataSet.Tables[DataSetName];
			string strNewValue = (string)e.NewValue;
			string strOldValue = (string)e.OldValue;
			int nRow = e.Row;
			int nOldOffset = -1;
			int nNewRow = 0;
			int nNewOffset = -1;
			DataRow newRow = null;
			DataRow oldRow = null;
			string strNewField = "";

			// The old value is located as a row and an offset (0 for Value, 1 for Size), and so is
			// the cell that now holds the new value; nNewRow counts the rows before that cell.
			foreach (DataRow row in dataTable.Rows) {
				if (row["Value"].ToString().Equals(strOldValue)) {
					nOldOffset = 0;
					oldRow = row;
				} else if (row["Size"].ToString().Equals(strOldValue)) {
					nOldOffset = 1;
					oldRow = row;
				}

				if (row["Value"].ToString().Equals(strNewValue)) {
					newRow = row;
					strNewField = "Value";
					nNewOffset = 0;
				} else if (row["Size"].ToString().Equals(strNewValue)) {
					newRow = row;
					strNewField = "Size";
					nNewOffset = 1;
				}

				if ((nNewOffset != -1) && (nOldOffset != -1)) {
					break;
				}

				if (newRow == null) {
					nNewRow++;
				}
			}

			// The other cell takes the old value, so the two column names trade places in the
			// grid.
			if (newRow != null) {
				newRow[strNewField] = e.OldValue.ToString();
			}

			IDataWizard iwizdata = Wizard;
			// When the new value is found nowhere, nothing else changes.
			if (nNewOffset == -1) {
				return;
			}
			if (iwizdata == null) {
				return;
			}

			WizardColumnData.Collection dataColumns = iwizdata.DataColumns;
			WizardColumnData selectedColumn = null;
			if ((XAxisLabelCtrl != null) && (XAxisLabelCtrl.Tag != null)) {
				selectedColumn = ((XAxisPanelObj)XAxisLabelCtrl.Tag).ColumnData;
			}

			// A row and an offset map to grid position 2 * row + offset, row 1 Size being 3, and
			// from there to the column list, which also holds the columns the grid skips.
			int nOldIndex = GridToCollectionIndex(dataColumns, selectedColumn, 2 * nRow + nOldOffset);
			int nNewIndex = GridToCollectionIndex(dataColumns, selectedColumn, 2 * nNewRow + nNewOffset);

			WizardColumnData oldCol = dataColumns[nOldIndex];
			WizardColumnData newCol = dataColumns[nNewIndex];
			dataColumns.List.Remove(oldCol);
			dataColumns.List.Remove(newCol);
			// The lower index is filled first, so each column lands where the other was; with
			// indexes 4 and 1, oldCol goes to 1 and newCol to 4.
			if (nOldIndex >= nNewIndex) {
				dataColumns.List.Insert(nNewIndex, oldCol);
				dataColumns.List.Insert(nOldIndex, newCol);
			} else {
				dataColumns.List.Insert(nOldIndex, newCol);
				dataColumns.List.Insert(nNewIndex, oldCol);
			}

			// Rows the user has not renamed take the name of the column now in their Value slot.
			if ((oldRow != null) && oldRow["UserChanged"].Equals("False")) {
				if (nRow == nNewRow) {
					oldRow["Name"] = (nOldIndex > nNewIndex) ? oldCol.ColumnName : newCol.ColumnName;
				} else if (nOldOffset == 0) {
					oldRow["Name"] = newCol.ColumnName;
				}
			}

			if ((newRow != null) 
				&& newRow["UserChanged"].Equals("False") 
				&& (nNewOffset == 0) 
				&& (nRow != nNewRow)) {
				newRow["Name"] = oldCol.ColumnName;
			}

			// The field maps are rebuilt from the new column order.
			UpdateFieldMapCollection();
			InvalidateWorkPanel();
		}

		/// <summary>
		/// Returns the list index of the grid's position-th column, counting only the numeric
		/// columns that are not on the X axis, or -1.
		/// </summary>
		protected static int GridToCollectionIndex(WizardColumnData.Collection dataColumns, WizardColumnData xColumn, int position) {
			int i = 0;
			int count = 0;
			foreach (WizardColumnData col in dataColumns) {
				if (col.IsNumeric && (col != xColumn)) {
					if (count == position) {
						return i;
					}
					count++;
				}
				i++;
			}
			return -1;
		}
	}
}
