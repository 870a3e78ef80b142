/*
 * Lists every numeric data column except the one on the x-axis, each beside an editable series
 * name. The grid's first column's control type depends on the chart gallery.
 */
using System;
using System.Data;
using System.Windows.Forms;
using DravoTec.WinForms;
using System.ComponentModel;

namespace DravoTec.Wizard
{
	[ToolboxItem(false)]
	public class DataSimplePage : DataSourceSeriesBasePage
	{
		private ColumnStructure[] columnStruct;

		public DataSimplePage()
		{
		}

		/// <summary>
		/// Pie, doughnut and pyramid galleries show the column as a plain label. Every other
		/// gallery uses a series column.
		/// </summary>
		private Type WizardType 
		{ 
			get 
			{
				switch(Chart.Gallery)
				{
					case Gallery.Pie :
					case Gallery.Doughnut :
					case Gallery.Pyramid :
						return typeof(DataGridLabelColumn);

					default :
						return typeof(SeriesColumn);
				}
			} 
		}

		protected override ColumnStructure[] ColumnStructure
		{
			get
			{
				// Cached until ResetColumnStructure clears it. The next read then rebuilds it with
				// the current gallery and available width.
				if(columnStruct == null)
				{
					int width = this.AvailableWidth;
					ColumnStructure columnName, seriesName;
					
					columnName = new ColumnStructure();
					columnName.Width = width / 2;
					columnName.FieldUsage = FieldUsage.Label;
					columnName.MappingName = "ColumnName";
					columnName.HeaderText = "Column Name";
					columnName.ControlType = this.WizardType;

					seriesName = new ColumnStructure();
					seriesName.Width = width/ 2 ;
					seriesName.FieldUsage = FieldUsage.Label;
					seriesName.MappingName = "SeriesName";
					seriesName.HeaderText = "Series Name";
					seriesName.ControlType = typeof(EditableTextColumn);

					columnStruct = new ColumnStructure[]{columnName, seriesName};
				}

				return columnStruct;
			}
		}

		protected override void ResetColumnStructure() 
		{
			columnStruct = null;
		}
		
		
		protected override DataSet DataSet
		{
			get
			{
				DataSet dataset = new DataSet("FieldsDataSet");
				DataTable datatable = new DataTable(DataSetName);
				DataColumn iColumn = new DataColumn("SelectedIndex");
				DataColumn nameColumn = new DataColumn("ColumnName");
				DataColumn seriesColumn = new DataColumn("SeriesName");

				datatable.Columns.Add(iColumn);
				datatable.Columns.Add(nameColumn);
				datatable.Columns.Add(seriesColumn);

				dataset.Tables.Add(datatable);

				IDataWizard dWizard = Wizard as IDataWizard;
				WizardColumnData xColumn = null;
				if(dWizard== null)
					return null;

				if(XAxisLabelCtrl != null && XAxisLabelCtrl.Tag != null)
					xColumn = ((XAxisPanelObj)XAxisLabelCtrl.Tag).ColumnData;

				WizardColumnData.Collection wColl = dWizard.DataColumns;
			
				// Adds one row per remaining numeric column, in collection order, with its display
				// name as the default series name.
				foreach(WizardColumnData dWColumn in wColl)
				{
					if(!dWColumn.IsNumeric || dWColumn == xColumn)
						continue;
					DataRow drow = datatable.NewRow();
					drow["ColumnName"] = dWColumn.ColumnName;
					drow["SeriesName"] = dWColumn.DisplayName;
					datatable.Rows.Add(drow);
				}
	
				return dataset;
			}
		}

		protected override bool IWizardPage_LoadState(object currentState, PageInfo pageInfo)
		{
			// The x-axis control is set up before the base load runs, so XAxisLabelCtrl, which
			// DataSet reads to leave out the x-axis column, is already in place.
			XAxisLabelCtrl = this.PrepareXAxisCtrl(new EventHandler(comboXAxisLabels_SelectedIndexChanged));			
			return base.IWizardPage_LoadState (currentState, pageInfo);
		}
	}
}
