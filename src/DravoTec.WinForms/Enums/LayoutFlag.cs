using System;

namespace DravoTec.WinForms.Internal
{
	[Flags]
	public enum LayoutFlag
	{
		BuiltinBorder = 1,
		ClientImage = 2,
		FullLayout = 4,
		IgnoreBars = 8,
		Interactive = 16,
		NoVisible = 32,
		Print = 64,
		PrintLike = 128,
	}
}
