using System;

namespace DravoTec.WinForms
{
	/// <summary>
	/// Small values: Face masks carry the border effect in their low bits.
	/// </summary>
	public enum BorderEffect
	{
		None = 0,
		Dark = 1,
		Raised = 2,
		Opposite = 3,
		// Names the wizard uses.
		Etched = Dark,
		Bump = Opposite,
		Sunken = 4,
	}
}
