/*
 * Defines two element values; the remaining four names alias them.
 */
namespace DravoTec.WinForms.Internal
{
	public enum AdornmentElement
	{	
		MainTitle			= 0,
		BackColor			= 1,
		Title				= MainTitle,
		Border				= BackColor,
		Color				= BackColor,
		ElementColorFace	= BackColor,
	}
}
