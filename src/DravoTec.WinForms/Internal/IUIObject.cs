namespace DravoTec.WinForms.Internal
{
	/// <summary>
	/// A chart element the user can point at: it answers strings and values about itself, takes
	/// part in mouse tracking and handles the commands of its context menu.
	/// </summary>
	public interface IUIObject : IHitTestElement
	{
		/// <summary>
		/// Id of the context menu for this element.
		/// </summary>
		int GetCommandMenu();
		string GetString(UIString kind);
		object GetValue(UIValue kind);
		bool MouseTrack(int x, int y);
		void OnCommandEvent(object sender, CommandsEventArgs e, ref bool handled);
	}

	/// <summary>
	/// Strings an IUIObject answers. Text is the element's display text; Name is the key that
	/// identifies the element, such as "T,1" for a title or "P,2,5" for a point.
	/// </summary>
	public enum UIString
	{
		Text				= 0,
		Default				= Text,
		ObjectName			= Text,
		UIAxisAt			= Text,
		Name				= 1,
		Identifier			= Name,
		ItemID				= Name,
		ElementDefinition	= Name,
		BranchName			= Name,
		BuildMenuKey		= Name,
		UIPlaneName			= Name,
		CommandItem			= Name,
		AnnotationName		= Name,
		ToolTipInfo			= 2,
		ToolTip				= ToolTipInfo,
		// Names the statistical extension uses.
		String_Legend = Identifier,
	}

	/// <summary>
	/// Values an IUIObject answers.
	/// </summary>
	public enum UIValue
	{
		Color				= 0,
		Instance			= Color,
		GradientBackground	= Color,
		TextColor			= 1,
		Gal_TextColor		= TextColor,
		RelatedTextColor	= 2,
		Link				= 3,
		LinkInfo			= Link,
		Doc_LinkObject		= Link,
		AnnotationLink		= Link,
		Tag					= 4,
		AnnotationTag		= Tag,
		SeriesIndex			= 5,
		PointIndex			= 6,
		HelpContextID		= 7,
		Chart				= 8,
		// Names the statistical extension uses.
		obj_Legend = Instance,
	}
}
