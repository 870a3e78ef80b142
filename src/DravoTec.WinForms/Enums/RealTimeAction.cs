using System;

namespace DravoTec.WinForms.Internal
{
	public enum RealTimeAction
	{
		Append = 0,
	}
}
