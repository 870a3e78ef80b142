using System;

namespace DravoTec.WinForms
{
	public enum FieldUsage
	{
		Default = 0,
		ColumnHeading = 1,
		FromValue = 2,
		KeyLabel = 3,
		Label = 4,
		NotUsed = 5,
		RowHeading = 6,
		Value = 7,
		XValue = 8,
	}
}
