using System;

namespace DravoTec.WinForms.Internal
{
	[Flags]
	public enum CommandMenuFlags
	{
		ExternalHandler = 1,
		TopMenu = 2,
	}
}
