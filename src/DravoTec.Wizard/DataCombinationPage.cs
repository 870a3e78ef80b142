/*
 * Builds a grid page that pairs each numeric data column, except the one chosen for X-axis labels,
 * with an editable series name and a gallery choice. Grid rows and chart series share positions:
 * row n is series n when the rows are built, when a row's gallery changes and after a reorder.
 * Loading the state first grows the chart's series count to the number of numeric columns, so the
 * DataSet getter can index Chart.Series by row. The column layout is built lazily and dropped by
 * ResetColumnStructure, so the next read rebuilds it.
 */
using System;
using System.Data;
using System.Windows.Forms;
using DravoTec.WinForms;

using Collection = DravoTec.Wizard.WizardColumnData.Collection;

namespace DravoTec.Wizard
{
	/// <summary>
	/// Use this wizard page to allow the user to select fields in the database.
	/// </summary>
	[System.ComponentModel.ToolboxItem(false)]
	public class DataCombinationPage : DataSourceSeriesBasePage
	{
		/// <summary>
		/// Cached grid layout; null means it is rebuilt from the current AvailableWidth on the next
		/// read of ColumnStructure.
		/// </summary>
		private ColumnStructure[]	columnStructure = null;
		
		public DataCombinationPage ()
		{
		}

		/// <summary>
		/// Overriden to setup the columnStructure.
		/// </summary>
		protected override ColumnStructure[] ColumnStructure
		{
			get
			{
				if (columnStructure == null)
					SetupColStructure ();
				return columnStructure;
			}
		}

		/// <summary>
		/// Overriden to null out the colum structure.
		/// </summary>
		protected override void ResetColumnStructure ()
		{
			columnStructure = null;
		}

		/// <summary>
		/// Sets up the column structure for this page
		/// </summary>
		private void SetupColStructure ()
		{
			int columnBoxColWidth = 50;
			// Example: an AvailableWidth of 451 leaves 401, so each of the first two columns gets
			// 200 and one pixel is lost to integer division.
			int remainingColWidth	= AvailableWidth - columnBoxColWidth;

			ColumnStructure	colStructureCol0 = new ColumnStructure (); 
			colStructureCol0.Width = remainingColWidth / 2;
			colStructureCol0.FieldUsage = FieldUsage.ColumnHeading;
			colStructureCol0.MappingName = "ColumnName";
			colStructureCol0.HeaderText = "Column Name";
			colStructureCol0.ControlType = typeof (SeriesColumn);

			ColumnStructure	colStructureCol1 = new ColumnStructure (); 
			colStructureCol1.Width = remainingColWidth / 2;
			colStructureCol1.FieldUsage = FieldUsage.ColumnHeading;
			colStructureCol1.MappingName = "SeriesName";
			colStructureCol1.HeaderText = "Series Name";
			colStructureCol1.ControlType = typeof (EditableTextColumn);

			ColumnStructure	colStructureCol2 = new ColumnStructure (); 
			colStructureCol2.Width = columnBoxColWidth;
			colStructureCol2.MappingName = "Gallery";
			colStructureCol2.HeaderText = "Gallery";
			colStructureCol2.FieldUsage = FieldUsage.ColumnHeading;
			colStructureCol2.ControlType = typeof (CommandComboColumn);
			// Only the gallery column reacts to edits; its handler pushes the new choice straight
			// to the chart series of the edited row.
			colStructureCol2.DataGridValueChanged = new DataGridValueChangedEventHandler (OnGalleryChangedHandler);

			columnStructure = new ColumnStructure[] {colStructureCol0, colStructureCol1, colStructureCol2};
		}

		/// <summary>
		/// Overriden to create the DataSet to map to the DataGrid
		/// </summary>
		protected override DataSet DataSet
		{
			get
			{
				DataSet	dataSet = new DataSet ("FieldsDataSet");
				DataTable dataTable = new DataTable (DataSetName);

				// Create the columns for the table
				DataColumn selectedIndexCol = new DataColumn ("SelectedIndex");
				DataColumn columnNameCol = new DataColumn ("ColumnName");
				DataColumn seriesNameCol = new DataColumn ("SeriesName");
				DataColumn galleryCol = new DataColumn ("Gallery");
				dataTable.Columns.Add (selectedIndexCol);
				dataTable.Columns.Add (columnNameCol);
				dataTable.Columns.Add (seriesNameCol);
				dataTable.Columns.Add (galleryCol);

				dataSet.Tables.Add (dataTable);

				IDataWizard	dataWizard = Wizard;

				// Without a wizard there is no column source, so null is returned rather than an
				// empty set.
				if (dataWizard == null)
					return null;

				// The column used for the X-axis labels is not listed as a series
				WizardColumnData selectedColData = null;
				if (XAxisLabelCtrl != null && XAxisLabelCtrl.Tag != null)
					selectedColData = ((XAxisPanelObj) XAxisLabelCtrl.Tag).ColumnData;

				int	i = 0;

				// Add rows for each of the selected fields
				Collection dataCols = dataWizard.DataColumns;

				foreach (WizardColumnData colData in dataCols)
				{
					if (! colData.IsNumeric)
						continue;
					// This is a reference comparison, so only the exact column object held by the
					// X-axis control's tag is skipped; when there is no control or tag, every
					// numeric column is listed.
					if (colData == selectedColData)
						continue;

					DataRow	row = dataTable.NewRow ();
					row["ColumnName"] = colData.ColumnName;
					row["SeriesName"] = colData.DisplayName;
					// i counts rows added, not columns visited, so skipped columns leave no gaps;
					// the series count set during loading keeps this index in range.
					row["Gallery"] = CommandComboBox.GetGalleryCommandIndex (Chart.Series[i].Gallery, !ForceXValues);
					dataTable.Rows.Add (row);
					i++;
				}

				return dataSet;
			}
		}

		protected override bool IWizardPage_LoadState (object currentState, PageInfo pageInfo)
		{
			IDataWizard	wizard = Wizard;
			if (wizard == null)
				return false;
			
			// Make sure the chart has at least as many series as there are numeric columns
			int	chartSeries = Chart.Data.Series;

			// The count only grows here; extra series already on the chart are kept.
			if (chartSeries < wizard.DataColumns.Numerics)
				Chart.Data.Series = wizard.DataColumns.Numerics;

			// setup the X-axis label control
			XAxisLabelCtrl = PrepareXAxisCtrl (new EventHandler (comboXAxisLabels_SelectedIndexChanged));

			return base.IWizardPage_LoadState (currentState, pageInfo);
		}

		/// <summary>
		/// Reorders the series and then maps the gallery of each grid row to the matching chart series.
		/// </summary>
		/// <param name="dataColumns">The column collection that needs to be matched to the series.</param>
		/// <param name="nRowIndex">The row that was moved.</param>
		/// <param name="bUp">Whether the row should be moved up or down.</param>
		protected override void ReOrderSeries (Collection dataColumns, int nRowIndex, bool bUp)
		{
			// First call our superclass
			base.ReOrderSeries (dataColumns, nRowIndex, bUp);

			// Then map the gallery to the Series, that is all!
			DataTable dt = DataGridDataSet.Tables[DataSetName];

			int seriesIndex = 0;

			// Rows are read in their new order after the base reorder, so series n takes the
			// gallery of row n; the value is parsed from text because the column was created
			// without a type and so holds strings.
			foreach (DataRow row in dt.Rows)
			{
				int galleryVal = int.Parse (row["Gallery"].ToString ());
				Chart.Series[seriesIndex++].Gallery = CommandComboBox.ToGallery (galleryVal);
			}
		}

		private void OnGalleryChangedHandler (object sender, DataGridValueChangedEventArgs e)
		{
			CommandComboColumn	combo = (CommandComboColumn) sender;
			// e.Row is used directly as the series index, which holds because rows are built in
			// series order.
			Chart.Series[e.Row].Gallery = ((CommandComboBox) (object) combo.ColumnComboBox).GetSelectedGallery ();
			
			InvalidateWorkPanel ();
		}
	}
}
