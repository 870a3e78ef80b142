/*
 * Describes one column of a wizard data grid: the column class to create (ControlType), its
 * header, mapping name and width, the field usage it stands for, the choices of a combo column
 * and the handler its value changes go to. WizardDataGrid.CreateColumn turns it into a column.
 */
using System;
using DravoTec.WinForms;

namespace DravoTec.Wizard
{
	public class ColumnStructure
	{
		private string mappingName;
		private string headerText;
		private int width;
		private Type controlType;
		private FieldUsage fieldUsage;
		private string[] comboBoxStrings;
		private DataGridValueChangedEventHandler dataGridValueChanged;

		public ColumnStructure()
		{
			this.mappingName = string.Empty;
			this.headerText = string.Empty;
			this.comboBoxStrings = new string[0];
		}

		public string MappingName { get { return mappingName; } set { mappingName = value; } }
		public string HeaderText { get { return headerText; } set { headerText = value; } }
		public int Width { get { return width; } set { width = value; } }
		public Type ControlType { get { return controlType; } set { controlType = value; } }
		public FieldUsage FieldUsage { get { return fieldUsage; } set { fieldUsage = value; } }
		/// <summary>The choices a DataGridComboBoxColumn lists; null is read as no choices.</summary>
		public string[] ComboBoxStrings { get { return comboBoxStrings; } set { comboBoxStrings = (value == null) ? new string[0] : value; } }
		public DataGridValueChangedEventHandler DataGridValueChanged { get { return dataGridValueChanged; } set { dataGridValueChanged = value; } }
	}
}
