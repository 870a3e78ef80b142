/*
 * Declares a flags enum whose single Visible bit can be tested or combined bitwise.
 */
using System;
using ValnoVo.Commands;

namespace ValnoVo.Commands
{
	[Flags]
	internal enum ToolFlags
	{
		Visible = 0x1
	}
}
