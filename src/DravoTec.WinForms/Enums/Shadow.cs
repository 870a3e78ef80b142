using System;

namespace DravoTec.WinForms.Internal
{
	public enum Shadow
	{
		None = 0,
	}
}
