using System;
using System.Drawing;

namespace DravoTec.WinForms.Internal
{
	/// <summary>
	/// A bar that supplies tooltip text for a point in its client coordinates.
	/// </summary>
	public interface IToolTipProvider
	{
		bool IsToolTipEnabled();
		string QueryText(Point point);
	}
}
