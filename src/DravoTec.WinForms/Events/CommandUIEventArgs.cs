using System;
using DravoTec.WinForms.Internal;

namespace DravoTec.WinForms
{
	/// <summary>
	/// A command chosen in the chart's toolbar or menus. SubCommandId is the selected item of a
	/// command with sub-commands (0 when there is none); Handled stops the chart's own processing.
	/// </summary>
	public class CommandUIEventArgs : EventArgs
	{
		private int commandId;
		private int subCommandId;
		private IHitTestElement hitElement;
		private bool handled;

		public CommandUIEventArgs(int commandId, IHitTestElement hitElement)
			: this(commandId, 0, hitElement)
		{
		}

		public CommandUIEventArgs(int commandId, int subCommandId, IHitTestElement hitElement)
		{
			this.commandId = commandId;
			this.subCommandId = subCommandId;
			this.hitElement = hitElement;
		}

		public int CommandId
		{
			get { return commandId; }
		}

		public int SubCommandId
		{
			get { return subCommandId; }
		}

		public HitType HitType
		{
			get { return (hitElement != null) ? hitElement.HitType : HitType.None; }
		}

		/// <summary>
		/// The object the command was invoked on, as in HitTestEventArgs.Object.
		/// </summary>
		public object Object
		{
			get
			{
				if (hitElement == null)
					return null;
				object data = hitElement.ContextData;
				return (data != null) ? data : hitElement;
			}
		}

		public bool Handled
		{
			get { return handled; }
			set { handled = value; }
		}
	}

	public delegate void CommandUIEventHandler(object sender, CommandUIEventArgs e);
}
