/*
 * The object kept in the X-axis panel of the data pages (a label's Tag or a combo item): the
 * wizard column chosen for the X axis. A combo shows it by the column's display name.
 */
namespace DravoTec.Wizard
{
	internal sealed class XAxisPanelObj
	{
		private WizardColumnData columnData;

		public XAxisPanelObj(WizardColumnData columnData)
		{
			this.columnData = columnData;
		}

		public WizardColumnData ColumnData { get { return columnData; } }

		public override string ToString()
		{
			return (columnData == null) ? string.Empty : columnData.DisplayName;
		}
	}
}
