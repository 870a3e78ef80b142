using System;

namespace DravoTec.WinForms.Internal
{
	[Flags]
	public enum DrawItemCmdState
	{
		None = 0,
		ComboBoxEdit = 1,
		Disabled = 2,
		Selected = 4,
		Toolbar = 8,
		Default = 0,
	}
}
