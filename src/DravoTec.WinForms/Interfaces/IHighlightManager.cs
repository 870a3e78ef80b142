using System;
using System.Windows.Forms;

namespace DravoTec.WinForms.Internal.Highlight
{
	/// <summary>
	/// Keeps the chart's highlight state: what is highlighted, which sources the mouse is over,
	/// and who is told when it changes.
	/// </summary>
	public interface IHighlightManager
	{
		bool Enabled { get; }
		HighlightModes Mode { get; }
		IHighlightResolver Resolver { get; }
		event HighlightEventHandler Highlighted;
		Highlightable CanHighlight(HighlightType type, object context);
		HighlightState GetState(HighlightType type, object context);
		IUIObject GetUIObject(HighlightEventArgs e);
		int Lock(int delta);
		void ApplyHighlight(AttributesBase baseAttributes);
		void ClearHighlight(object sender);
		void GenerateEvent(HighlightEvent ev, IUIObject arg);
		void HighlightItem(object sender, HighlightEventArgs e);
		void Ignore(IHighlightSource source);
		void OnMouseEnter(IHighlightSource source);
		void OnMouseHover(object sender, IHighlightSource source);
		void OnMouseLeave(IHighlightSource source);
		void OnMouseMove(int x, int y, IHighlightSource source);
		void ShowHighlightedObject(IHitTestElement hitTestElement, MouseButtons button);
	}
}
