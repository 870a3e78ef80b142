using System;
using System.ComponentModel;
using System.Drawing;

using DravoTec.WinForms.Internal;

namespace DravoTec.WinForms
{
	/// <summary>
	/// One slot of a <see cref="ToolBar"/>: the id of the command it shows (-1 for a separator) and
	/// the rectangle the bar's layout gives it, relative to the bar. The command itself is looked up
	/// in the bar's command collection each time it is asked for.
	/// </summary>
	[TypeConverter(typeof(ExpandableObjectConverter))]
	public sealed class ToolBarItem : IPersistable
	{
		private ToolBar toolBar;
		private int commandId;
		private Rectangle rect;

		public ToolBarItem()
			: this(null, -1)
		{
		}

		public ToolBarItem(int commandId)
			: this(null, commandId)
		{
		}

		public ToolBarItem(ToolBar toolBar, int commandId)
		{
			this.toolBar = toolBar;
			this.commandId = commandId;
		}

		void IPersistable.Serialize(bool loading, IPersistBase persist)
		{
			persist.Serialize("ID", ref commandId, -1);
		}

		/// <summary>
		/// The id of the command shown, or -1 for a separator.
		/// </summary>
		public int CommandId
		{
			get { return commandId; }
		}

		/// <summary>
		/// Position of the command in the bar's collection, or -1 for a separator, a command the
		/// collection does not hold, or an item not attached to a bar with commands.
		/// </summary>
		[Browsable(false)]
		public int CommandIndex
		{
			get
			{
				ICommandCollection commands = Commands;
				if (commandId == -1 || commands == null)
					return -1;
				return commands.GetCommandIndexFromID(commandId);
			}
		}

		/// <summary>
		/// The command shown, or null for a separator or an unknown id.
		/// </summary>
		[Browsable(false)]
		public ICommand Command
		{
			get
			{
				int index = CommandIndex;
				if (index == -1)
					return null;
				return Commands.GetCommandFromIndex(index);
			}
		}

		[Browsable(false)]
		public Rectangle Rect
		{
			get { return rect; }
			set { rect = value; }
		}

		[Browsable(false)]
		public ToolBar ToolBar
		{
			get { return toolBar; }
			set { toolBar = value; }
		}

		private ICommandCollection Commands
		{
			get
			{
				if (toolBar == null)
					return null;
				return toolBar.Commands;
			}
		}

		public override string ToString()
		{
			ICommand command = Command;
			if (command == null)
				return "Separator";
			return command.Text;
		}
	}
}
