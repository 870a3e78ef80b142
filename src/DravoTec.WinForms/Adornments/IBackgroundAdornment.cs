using DravoTec.WinForms.Internal;

namespace DravoTec.WinForms.Adornments
{
	/// <summary>
	/// An adornment that paints a background (solid or gradient), as opposed to a border.
	/// </summary>
	public interface IBackgroundAdornment : IAdornment
	{
	}
}
