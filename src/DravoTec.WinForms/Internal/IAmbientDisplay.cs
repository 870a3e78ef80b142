/*
 * Ambient display services: repaint, element colors, font, logical-to-physical scaling, context
 * menu and relayout.
 */
using System.Drawing;

namespace DravoTec.WinForms.Internal
{
	public interface IAmbientDisplay
	{
		void Repaint();
		Color GetElementColor(ElementColor element);
		Font AmbientFont { get; }
		int LogicalToPhysical(int n);
		void ShowContextMenu(Point location, IUIObject uiObject, bool screenCoordinates);
		void RecalcLayout();
	}
}
