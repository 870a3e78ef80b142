/*
 * Flag bits for drawing capabilities; GraphicsEx reports only Curve.
 */
using System;

namespace DravoTec.WinForms.Internal
{
	[Flags]
	public enum GraphicsExCaps
	{
		None				= 0x00,
		Curve				= 0x0001,
		CurveAsPath			= 0x0002
	}
}
