using System;

namespace DravoTec.WinForms.Internal
{
	/// <summary>
	/// Colour scheme of the command painter; the default (0) uses the shared system brushes,
	/// Professional paints gradients.
	/// </summary>
	public enum ColorScheme
	{
		Professional = 1,
	}
}
