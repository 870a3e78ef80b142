using System;

namespace DravoTec.WinForms
{
	public class ChangedByUserEventArgs : EventArgs
	{
		public ChangedByUserEventArgs()
		{
		}
	}

	public delegate void ChangedByUserEventHandler(object sender, ChangedByUserEventArgs e);
}
