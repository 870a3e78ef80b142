using System;
using DravoTec.WinForms.Internal;

namespace DravoTec.WinForms
{
	/// <summary>
	/// A link of a chart object is being followed; Object is the object that carries the link.
	/// </summary>
	public class ProcessUrlEventArgs : EventArgs
	{
		private IUIObject uiObject;

		public ProcessUrlEventArgs(IUIObject uiObject)
		{
			this.uiObject = uiObject;
		}

		public object Object
		{
			get { return uiObject; }
		}
	}

	public delegate void ProcessUrlEventHandler(object sender, ProcessUrlEventArgs e);
}
