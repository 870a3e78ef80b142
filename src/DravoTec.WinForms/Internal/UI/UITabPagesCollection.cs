namespace DravoTec.WinForms.Internal.UI
{
	/// <summary>
	/// Supplies the property pages that ControlFactory shows, one EditorTabPage per tab, for the
	/// dialog that asks for them.
	/// </summary>
	internal interface UITabPagesCollection
	{
		EditorTabPage[] GetUITabs(ControlFactory factory);
	}
}
