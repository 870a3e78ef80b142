using System;

namespace DravoTec.WinForms.Internal
{
	[Flags]
	public enum GetInfoStringFlag
	{
		None = 0,
		Title = 1,
	}
}
