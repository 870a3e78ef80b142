using System;

namespace DravoTec.WinForms.Annotation
{
	public enum AnnImageMode
	{
		Original = 0,
		Stretch = 1,
		Tile = 2,
	}
}
