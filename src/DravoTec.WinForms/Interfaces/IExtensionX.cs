using System;

namespace DravoTec.WinForms.Internal
{
	/// <summary>
	/// A chart extension: attached to the chart's IContainerX, adds its commands and resolves
	/// its UI objects from their string path.
	/// </summary>
	public interface IExtensionX
	{
		ExtensionInfo ExtensionInfo { get; }
		bool Attach(IContainerX container);
		bool InitializeCommands(CommandCollection commands);
		IUIObject GetUIObjectFromString(string[] words);
	}
}
