using System;

namespace DravoTec.WinForms.Galleries
{
	public enum ExplodingMode
	{
		None = 0,
		All = 1,
		First = 2,
		Last = 3,
		// Names the wizard's gallery presets use: one slice, or every slice.
		Single = First,
		Proportional = All,
	}
}
