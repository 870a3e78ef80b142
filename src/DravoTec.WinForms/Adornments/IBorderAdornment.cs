/*
 * An interface whose sole member is a readable, writable color.
 */
using DravoTec.WinForms.Internal;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace DravoTec.WinForms.Adornments
{
	public interface IBorderAdornment
	{
		Color Color { get; set; }
	}
}
