using System;

namespace DravoTec.WinForms
{
	public enum BarShape
	{
		Rectangle = 0,
		Cylinder = 1,
		Cone = 2,
		Pyramid = 3,
		Square = 4,
		// Name the wizard's gallery presets use.
		Bar = Rectangle,
	}
}
