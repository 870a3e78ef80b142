using System;

namespace DravoTec.WinForms.Annotation
{
	/// <summary>
	/// Corner of a balloon's tail, numbered clockwise from the top left (rotating a balloon steps
	/// the value by one, modulo 4).
	/// </summary>
	public enum BalloonTailCorner
	{
		TopLeft		= 0,
		TopRight	= 1,
		BottomRight	= 2,
		BottomLeft	= 3,
	}
}
