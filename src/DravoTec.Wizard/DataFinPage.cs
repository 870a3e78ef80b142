/*
 * Builds a three-column grid that ties numeric data columns to the Low, Open, Close and High
 * fields of a candle chart, or to Low, Close and High for the HighLow gallery, and turns that grid
 * into the chart's field maps. CreateGridRows fills StrColumnNames in field order but adds the
 * grid rows in display order, and PrepareFieldMapCollection reads both to write the
 * DataSourceSettings fields. Picking another column in a combo swaps two grid rows, two entries in
 * the wizard's column list and two StrColumnNames entries. Editing a display name marks the row as
 * user-changed and reassigns the data. The column chosen in the X-axis control is kept out of the
 * value fields and added last as a label or X value field.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using DravoTec.WinForms;
using System.ComponentModel;
using System.Data;
using DravoTec.WinForms.Internal;

namespace DravoTec.Wizard
{
	[ToolboxItem(false)]
	public class DataFinPage : DataSourceSeriesBasePage
	{	
		/// <summary>
		/// Gallery read once at Init; every later choice between the four-field candle layout and
		/// the three-field HighLow layout uses this copy, not the chart's current gallery.
		/// </summary>
		private Gallery galleryType;
		/// <summary>
		/// Source column names indexed by field position: Low, Open, Close, High for candles, or
		/// Low, Close, High for HighLow; refilled by CreateGridRows and swapped by
		/// DataGridValueChanged.
		/// </summary>
		private string[] StrColumnNames;
		/// <summary>
		/// Cached grid layout, null until the ColumnStructure getter builds it;
		/// ResetColumnStructure and UpdateColumnStructure clear it.
		/// </summary>
		private ColumnStructure[] columnStructure;

		public DataFinPage() {}

		protected override ColumnStructure[] ColumnStructure
		{
			get 
			{
				if (this.columnStructure == null)
				{
					// Three equal columns: the read-only field name, the source column picked from
					// a combo, and the editable display name. Combo changes go to the swap handler
					// and text edits go to the rename handler.
					int availableWidth = this.AvailableWidth;

					ColumnStructure customNonYColumn = new ColumnStructure();
					customNonYColumn.Width = availableWidth/3;
					customNonYColumn.FieldUsage = FieldUsage.Label;
					customNonYColumn.MappingName = "FixedName";
					customNonYColumn.HeaderText = "";
					customNonYColumn.ControlType = typeof(DataGridLabelColumn);

					ColumnStructure userChangeableComboColumn = new ColumnStructure();
					userChangeableComboColumn.Width = availableWidth/3;
					userChangeableComboColumn.FieldUsage = FieldUsage.Label;
					userChangeableComboColumn.MappingName = "SeriesIndex";
					userChangeableComboColumn.HeaderText = "Column Name";
					userChangeableComboColumn.ControlType = typeof(DataGridComboBoxColumn);
					// The combo takes the StrColumnNames array held at build time; CreateGridRows
					// assigns a new array, so the layout must be cleared before it can list the
					// new names.
					userChangeableComboColumn.ComboBoxStrings = this.StrColumnNames;
					userChangeableComboColumn.DataGridValueChanged = new DataGridValueChangedEventHandler(this.DataGridValueChanged);
					
					ColumnStructure customYColumn = new ColumnStructure();
					customYColumn.Width = availableWidth/3;
					customYColumn.FieldUsage = FieldUsage.Label;
					customYColumn.MappingName = "DisplayName";
					customYColumn.HeaderText = "Display Name";
					customYColumn.ControlType = typeof(EditableTextColumn);
					customYColumn.DataGridValueChanged = new DataGridValueChangedEventHandler(this.Event_DataGridValueChanged);
					this.columnStructure = new ColumnStructure[] {customNonYColumn, userChangeableComboColumn, customYColumn};
				}

				return this.columnStructure;
			}			
		}
		protected override void ResetColumnStructure()
		{
			this.columnStructure = null;
		}

		protected override DataSet DataSet
		{
			get 
			{
				// A new data set is built on every read, which also replaces StrColumnNames; the
				// result is null without a wizard.
				IDataWizard dataWizard = this.Wizard;
				if (dataWizard == null) return null;

				DataSet gridDataSet;
				DataTable fields;
				this.GetGridDataSet(out gridDataSet, out fields);
				this.CreateGridRows(dataWizard, gridDataSet, fields);
				return gridDataSet;
			}
		}

		protected override void IWizardPage_Init(Wizard wizard, PageInfo pageInfo)
		{			
			base.IWizardPage_Init(wizard, pageInfo);
			
			this.galleryType = this.Chart.Gallery;
			ToggleReOrderUI(false);
		}

		protected override bool IWizardPage_LoadState(object currentState, PageInfo pageInfo)
		{
			// Recreated on each load so the X-axis control matches the current columns; combo
			// changes go to _XAxisCombo_Changed.
			this.XAxisLabelCtrl = this.PrepareXAxisCtrl(new EventHandler(this._XAxisCombo_Changed));			
			return base.IWizardPage_LoadState (currentState, pageInfo);
		}

		protected override Control PrepareXAxisCtrl(EventHandler handler) 
		{
			IDataWizard idw = this.Wizard;
			if (idw == null) 
				return null;
			if (idw.UsingCrossTab)
				return null;

			WizardColumnData.Collection columnColl =  idw.DataColumns;
			if (columnColl == null)
				return null;

			// numSeries is the series count the gallery expects; when the numeric columns equal
			// it, no label column is offered.
			IGalleryType iGalType = this.Chart.GalleryAttributes as IGalleryType;
			int numSeries = iGalType.GetNumSeries((int)this.Chart.Gallery);

			if (this.ChartHasAxis) this.XAxisLabel.Text = "X-Axis Labels:";
			else this.XAxisLabel.Text = "Labels:";

			// A single string, date or integral column becomes a fixed label. A string or date
			// column wins when it is the only one of its type; an integral column counts only when
			// there are no strings or dates, and not when the gallery needs every numeric column
			// as a value. If no column passes the test, the label stays empty and untagged, so no
			// label field is mapped.
			if ((columnColl.Dates == 1) || (columnColl.Strings == 1) || ((columnColl.Integrals == 1) && (columnColl.Numerics != numSeries)))
			{
				Label label = new Label();
				label.Location = new Point(0, 2);
				foreach (WizardColumnData column in columnColl)
				{
					if (((column.ColumnType == typeof(string)) && (columnColl.Strings == 1)) ||
						((column.ColumnType == typeof(DateTime)) && (columnColl.Dates == 1)) ||
						(column.IsIntegral && (columnColl.Integrals == 1) && (columnColl.Dates == 0) && (columnColl.Strings == 0)))
					{
						label.Text = column.ColumnName;
						label.Tag = new XAxisPanelObj(column);
						break;
					}
				}
				return label;
			}

			// The 'None Selected' label carries no Tag, so CreateGridRows keeps every numeric
			// column and AddLabelFieldMap adds nothing.
			if ((columnColl.Numerics == numSeries) || (columnColl.Integrals == 0))
			{
				Label noneLabel = new Label();
				noneLabel.Text = "None Selected";
				noneLabel.Location = new Point(0, 2);
				return noneLabel;
			}

			if (columnColl.Numerics <= 1)
				return null;

			// With several candidates, every integral column is offered. The one flagged
			// ColumnOnXAxis is preselected (the last flagged if there are several), otherwise the
			// first.
			ComboBox cb = new ComboBox();
			bool userSelection = false;
			foreach (WizardColumnData currColumn in columnColl)
			{
				if (!currColumn.IsIntegral)
					continue;

				cb.Items.Add(new XAxisPanelObj(currColumn));
				if (currColumn.ColumnOnXAxis)
				{
					int selectedIndex = cb.Items.Count - 1;
					cb.SelectedIndex = selectedIndex;
					cb.Tag = cb.Items[selectedIndex];
					userSelection = true;
				}
			}

			if (userSelection == false)
			{
				cb.SelectedIndex = 0;
				cb.Tag = cb.Items[0];
			}

			cb.Dock = DockStyle.Fill;
			// The handler is attached after the initial selection, so building the combo does not
			// fire a rebuild.
			cb.SelectedIndexChanged += handler;
			return cb;
		}

		protected override bool UpdateColumnStructure()
		{
			// Drops the cached layout so the next ColumnStructure read uses the current
			// StrColumnNames, then rebuilds the grid data and table style; returns false only when
			// there is no wizard.
			this.columnStructure = null;

			IDataWizard dataWizard = this.Wizard;
			if (dataWizard == null) return false;

			WizardColumnData.Collection columnColl = dataWizard.DataColumns;
			this.ClearDataSetAndGrid();
			this.AssignGridDataSet();
			this.AddCustomDataTableStyle();

			return true;
		}

		protected virtual void GetGridDataSet(out DataSet gridDataSet, out DataTable fields)
		{
			// These columns are created without a type, so they hold strings; UserChanged
			// therefore holds "True" or "False", which AssignNewColumnName compares as text.
			DataColumn dataColumnSelectedIndex = new DataColumn("SelectedIndex");
			DataColumn dataColumnFixedIndex = new DataColumn("FixedName");
			DataColumn dataColumnDisplayIndex = new DataColumn("DisplayName");
			DataColumn dataColumnSeriesIndex = new DataColumn("SeriesIndex");
			DataColumn dataColumnUserChanged = new DataColumn("UserChanged");

			fields = new DataTable(DataSetName);
			fields.Columns.Add(dataColumnSelectedIndex);
			fields.Columns.Add(dataColumnFixedIndex);
			fields.Columns.Add(dataColumnDisplayIndex);
			fields.Columns.Add(dataColumnSeriesIndex);
			fields.Columns.Add(dataColumnUserChanged);

			gridDataSet = new DataSet("FieldsDataSet");
			gridDataSet.Tables.Add(fields);
		}

		protected virtual string[] GetFixedColumnNames()
		{
			// Any gallery other than HighLow gets the four-field candle layout.
			bool isCandlePlot = (this.galleryType != Gallery.HighLow);

			string[] fixedColumnNames;
			int index = 0;

			if (isCandlePlot) 
				fixedColumnNames = new String[4];
			else 
				fixedColumnNames = new String[3];

			// The order is Low, Open, Close, High, or Low, Close, High. The final write does not
			// advance index, so it lands on 3 or 2, the last slot.
			fixedColumnNames[index++] = "Low";
			if (isCandlePlot)
				fixedColumnNames[index++] = "Open";
			fixedColumnNames[index++] = "Close";
			fixedColumnNames[index] = "High";
			
			return fixedColumnNames;
		}

		protected virtual void CreateGridRows(IDataWizard dataWizard, 
												DataSet gridDataSet,
												DataTable fields)
		{
			// The column chosen as label is left out of the value rows.
			WizardColumnData xLabelColumn = null;
			if ((this.XAxisLabelCtrl != null) && (this.XAxisLabelCtrl.Tag != null))
				xLabelColumn = ((XAxisPanelObj)this.XAxisLabelCtrl.Tag).ColumnData;

			bool isCandlePlot = (this.galleryType != Gallery.HighLow);
			string[] fixedColumnNames = this.GetFixedColumnNames();
			this.StrColumnNames = new string[fixedColumnNames.Length];

			DataRow yHighRow, yLowRow, yCloseRow, yOpenRow;
			yHighRow = yLowRow = yCloseRow = yOpenRow = null;

			//
			//	y-axis(s)
			//
			int currentIndex = 0;
			WizardColumnData.Collection workingColumns = dataWizard.DataColumns;
			
			// The kth numeric column goes to the kth fixed name. With numeric columns A, B, C, D
			// on a candle chart, StrColumnNames becomes A, B, C, D for Low, Open, Close, High.
			foreach (WizardColumnData workingColumn in workingColumns)
			{
				if (workingColumn.IsNumeric && (workingColumn != xLabelColumn))
				{
					DataRow dataRow = gridDataSet.Tables[DataSetName].NewRow();
					switch (currentIndex)
					{
						case 0:
							yLowRow = dataRow;
							break;
						case 1:
							if (isCandlePlot) yOpenRow = dataRow;
							else yCloseRow = dataRow;
							break;
						case 2:
							if (isCandlePlot) yCloseRow = dataRow;
							else yHighRow = dataRow;
							break;
						case 3:
							if (isCandlePlot) yHighRow = dataRow;
							break;
					}

					this.StrColumnNames[currentIndex] = workingColumn.ColumnName;
					dataRow["FixedName"] = fixedColumnNames[currentIndex++];
					dataRow["DisplayName"] = workingColumn.DisplayName;
					dataRow["SeriesIndex"] = workingColumn.ColumnName;
					// A display name that differs from the column name counts as a user rename, so
					// later swaps keep it.
					dataRow["UserChanged"] = (workingColumn.ColumnName.Equals(workingColumn.DisplayName) == false);
				}

				// Stops once every fixed field has a column; any further numeric columns are
				// ignored.
				if (currentIndex == fixedColumnNames.Length)
					break;
			}

			// Grid rows are added as Open, High, Low, Close (or High, Low, Close), unlike
			// StrColumnNames. In the example the grid shows Open B, High D, Low A, Close C, and
			// PrepareFieldMapCollection relies on this order.
			if (isCandlePlot)
				fields.Rows.Add(yOpenRow);
			fields.Rows.Add(yHighRow);
			fields.Rows.Add(yLowRow);
			fields.Rows.Add(yCloseRow);
		}

		#region EventHandlers

		private void _XAxisCombo_Changed(object sender, EventArgs e)
		{
			ComboBox cb = (ComboBox)sender;
			// Selecting the first item while HasNoneSelected clears the Tag, so no column is used
			// as label and none is left out of the values.
			if ((cb.SelectedIndex <= 0) && this.HasNoneSelected)
				cb.Tag = null;
			else cb.Tag = cb.Items[cb.SelectedIndex];
			// If the rebuild fails for lack of a wizard, the data set is still reassigned.
			if (!this.UpdateColumnStructure())
				this.AssignGridDataSet();
			this.UpdateFieldMapCollection();
			base.DataGridAllowNewRecords(false);
			this.InvalidateWorkPanel();
		}

		protected void ClearXLabels() 
		{
			WizardColumnData.Collection columnColl = ((IDataWizard)this.Wizard).DataColumns;
			columnColl.ClearXLabels();
		}

		
		protected override int PrepareFieldMapCollection(WizardColumnData.Collection columnColl)
		{
			DravoTec.WinForms.DataSourceSettings dss = this.Chart.DataSourceSettings;
			// The chart's fields and X labels are cleared first so repeated calls do not stack
			// fields.
			dss.Fields.Clear();
			this.ClearXLabels();
			int columnCount = 0;

			FieldMap fieldMapLow=null, fieldMapOpn=null,
			fieldMapClose=null, fieldMapHi=null;

			DataTable DataGridRows = this.DataGridDataSet.Tables[DataSetName];
			bool isCandlePlot = (this.galleryType != Gallery.HighLow);

			// i is a grid row, and the switch maps grid order to StrColumnNames order. On a candle
			// chart row 0 (Open) takes StrColumnNames[1], row 1 (High) takes [3], row 2 (Low)
			// takes [0] and row 3 (Close) takes [2]. On HighLow, the High, Low and Close rows take
			// [2], [0] and [1].
			for (int i=0; i<this.StrColumnNames.Length; ++i) 
			{
				FieldMap fieldMapCurrent = new FieldMap();
				fieldMapCurrent.Usage = FieldUsage.Value;
				++columnCount;

				// The display name comes from the grid row, so user renames show on the chart.
				string gridColumnName = DataGridRows.Rows[i]["DisplayName"].ToString();
				fieldMapCurrent.DisplayName = gridColumnName;				
				switch (i)
				{
					case 0:
						if (isCandlePlot) 
						{
							fieldMapOpn = fieldMapCurrent;
							fieldMapOpn.Name = this.StrColumnNames[1];
						}
						else 
						{
							fieldMapHi = fieldMapCurrent;
							fieldMapHi.Name = this.StrColumnNames[2];
						}
						break;

					case 1:
						if (isCandlePlot) 
						{
							fieldMapHi = fieldMapCurrent;
							fieldMapHi.Name = this.StrColumnNames[3];
						}
						else 
						{
							fieldMapLow = fieldMapCurrent;
							fieldMapLow.Name = this.StrColumnNames[0];
						}
						break;

					case 2:
						if (isCandlePlot) 
						{
							fieldMapLow = fieldMapCurrent;
							fieldMapLow.Name = this.StrColumnNames[0];
						}
						else 
						{
							fieldMapClose = fieldMapCurrent;
							fieldMapClose.Name = this.StrColumnNames[1];
						}
						break;

					case 3:
						fieldMapClose = fieldMapCurrent;
						fieldMapClose.Name = this.StrColumnNames[2];
						break;
				}// end of switch
			}// end of for

			// Fields are added in Low, Open, Close, High order (or Low, Close, High), whatever the
			// grid order.
			if (isCandlePlot) 
				dss.Fields.AddRange(new FieldMap[] {fieldMapLow, fieldMapOpn, fieldMapClose, fieldMapHi});
			else 
				dss.Fields.AddRange(new FieldMap[] {fieldMapLow, fieldMapClose, fieldMapHi});

			this.AddLabelFieldMap(dss.Fields);
			
			// The count covers the value fields only, 4 or 3; the label field is not counted.
			return columnCount;
		}

		#endregion

		private void Event_DataGridValueChanged(object sender, DataGridValueChangedEventArgs e)
		{			
			// Only edits in the display-name column are handled here; every sender still triggers
			// a redraw.
			if (sender is EditableTextColumn)
			{
				IDataWizard dataWizard = this.Wizard;

				if (dataWizard != null) 
				{
					DataTable dataTable = this.DataGridDataSet.Tables[DataSetName];
					dataTable.Rows[e.Row]["DisplayName"] = e.NewValue;
					// Marked as user-changed so a later column swap leaves this display name
					// alone.
					dataTable.Rows[e.Row]["UserChanged"] = true;

					// Field maps are rebuilt and the data reassigned at once so the new name shows
					// on the chart.
					int strColsCount = PrepareFieldMapCollection(dataWizard.DataColumns);
					this.AssignData(dataWizard, strColsCount);
				}
			}

			this.InvalidateWorkPanel();
		}

		protected void DataGridValueChanged(object sender, DataGridValueChangedEventArgs e) 
		{
			DataTable gridView = DataGridDataSet.Tables[DataSetName];
			string newValue = (string)(e.NewValue);
			string oldValue = (string)(e.OldValue);			
			int originalColumnIndex = -1;
			int newposColumnIndex = -1;
			int rowIndex = 0;
			// Finds the grid row that held the previous column (newposColumnIndex) and the row
			// that holds the chosen one (originalColumnIndex). For example, picking D in the Open
			// row that held B, with the grid showing Open B and High D, gives newpos 0 and
			// original 1.
			foreach (DataRow row in gridView.Rows)
			{				
				if (row["SeriesIndex"].ToString().Equals(oldValue))
				{
					newposColumnIndex = rowIndex;
				}
				if (row["SeriesIndex"].ToString().Equals(newValue))
				{
					originalColumnIndex = rowIndex;
				}
				++rowIndex;
			}			
			IDataWizard dataWizard = this.Wizard;

			// If either name is missing from the grid, nothing is swapped.
			if ((originalColumnIndex == -1) || (newposColumnIndex == -1) || (dataWizard == null))
				return;

			// The two rows exchange columns, so in the example High gets B and Open gets D; each
			// display name follows unless the user renamed it.
			this.AssignNewColumnName(gridView.Rows[originalColumnIndex], oldValue);
			this.AssignNewColumnName(gridView.Rows[newposColumnIndex], newValue);

			WizardColumnData.Collection 
				colls =  dataWizard.DataColumns;
			int counter = 0;
			originalColumnIndex = newposColumnIndex = -1;
			// The same lookup again, now as positions in the wizard's column list: newpos is where
			// the old column sits, original where the new one sits.
			foreach (WizardColumnData column in colls)
			{					
				if (column.ColumnName.Equals(oldValue))
				{
					newposColumnIndex = counter;
				}
				else if (column.ColumnName.Equals(newValue))
				{
					originalColumnIndex = counter;
				}
				++counter;
			}

			if ((originalColumnIndex == -1) || (newposColumnIndex == -1))
				return;

			WizardColumnData oldColumn = colls[newposColumnIndex];
			WizardColumnData newColumn = colls[originalColumnIndex];
			// Both columns are removed and reinserted at each other's positions, lower position
			// first so the second insert lands right. For X, N, Y, O, Z with N at 1 and O at 3:
			// removal leaves X, Y, Z; inserting O at 1 gives X, O, Y, Z; inserting N at 3 gives X,
			// O, Y, N, Z.
			colls.List.Remove(oldColumn);
			colls.List.Remove(newColumn);
			if (newposColumnIndex >= originalColumnIndex)
			{
				colls.List.Insert(originalColumnIndex, oldColumn);
				colls.List.Insert(newposColumnIndex, newColumn);
			}
			else
			{
				colls.List.Insert(newposColumnIndex, newColumn);
				colls.List.Insert(originalColumnIndex, oldColumn);
			}

			// The two names swap places in StrColumnNames so the field maps pick up the
			// new pairing.
			int oldNameIndex = Array.IndexOf(this.StrColumnNames, oldValue);
			int newNameIndex = Array.IndexOf(this.StrColumnNames, newValue);
			string temp =	this.StrColumnNames[oldNameIndex];
			this.StrColumnNames[oldNameIndex] = this.StrColumnNames[newNameIndex];
			this.StrColumnNames[newNameIndex] = temp;
			//This function will handle mapping the data type columns.
			UpdateFieldMapCollection();
			this.InvalidateWorkPanel();
		}

		
		/// <summary>
		/// Adds the column chosen in the X-axis control as the last field: DateTime columns map as
		/// X values, others as labels. Returns false when the control is missing or untagged, as
		/// with 'None Selected'.
		/// </summary>
		protected virtual bool AddLabelFieldMap(FieldMapCollection fields)
		{
			WizardColumnData currentColumn = null;
			FieldMap fieldMap = null;

			if ((this.XAxisLabelCtrl != null) && (this.XAxisLabelCtrl.Tag != null))
			{
				currentColumn = ((XAxisPanelObj)this.XAxisLabelCtrl.Tag).ColumnData;
				fieldMap = new FieldMap();
				fieldMap.Name = (currentColumn.ColumnName);
				if (currentColumn.ColumnType.Equals(typeof(DateTime)))
				{
					fieldMap.Usage = FieldUsage.XValue;
				}
				else
				{
					fieldMap.Usage = FieldUsage.Label;
				}
				fields.Add(fieldMap);
				return true;
			}
			return false;
		}

		protected string[] StrDBColumnNames
		{
			get
			{
				return this.StrColumnNames;
			}
			set
			{
				this.StrColumnNames = value;
			}
		}

		/// <summary>
		/// Moves a column name into a grid row. The display name follows only when UserChanged is
		/// the string "False", so user renames survive, and a row with no UserChanged value keeps
		/// its display name.
		/// </summary>
		protected void AssignNewColumnName(DataRow row, string columnName)
		{
			row["SeriesIndex"] = columnName;
			if (row["UserChanged"].Equals("False"))
				row["DisplayName"] = columnName;
		}
	}
}
