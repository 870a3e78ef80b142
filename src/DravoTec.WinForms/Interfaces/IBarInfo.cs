using System;
using System.Drawing;

namespace DravoTec.WinForms.Internal
{
	/// <summary>
	/// A bar that shows tooltips for its items.
	/// </summary>
	public interface IBarInfo
	{
		bool DoTooltip();
		string GetTooltip(Point point);
	}
}
