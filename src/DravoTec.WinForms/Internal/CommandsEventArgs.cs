using System;
using System.Drawing;

namespace DravoTec.WinForms.Internal
{
	//Summary:
	//The specific enumeration of event-types
	public enum CommandEventNotify
	{
		/// <summary>
		/// Click is the default notification in both constructors.
		/// </summary>
		Click = 0,	//The sub or root menu item was clicked
		GetSelectorLayout = 1,	//A button selector requests its layout
		GetItemsCount = 2,
		// Names the chart's files use for the notifications above.
		Execute = Click,
		Measure = GetSelectorLayout,
		QuerySize = GetSelectorLayout,
		FillSubCommands = GetItemsCount,
		QueryCount = GetItemsCount
	}

	//Summary: 
	//Flags enumeration, used as a state vector for every menu sub item.
	[Flags]
	public enum CommandStates
	{
		Checked = 0x0001,	//It's currently checked.
		Disabled = 0x0002,	//It's disabled.
		MenuTitle = 0x0004  //This item is an extended menu title.
		,
		Dirty = 0x0008,
		SelectorList = 0x0010,
		DirtyList = 0x0020,
		None = 0,
		// Enabled and visible are the absence of Disabled (there is no hidden state).
		Enabled = 0,
		Visible = 0,
		// A changed command is repainted with the next update.
		Changed = Dirty,
		// The sub-command list of a selector changed.
		Modified = DirtyList,
		// A child of a selector: only one child of the group stays checked.
		GroupItem = SelectorList,
		Exclusive = SelectorList
	};

	[Flags]
	public enum CommandPaintStyle
	{
		None		= 0x0000,
		Faded		= 0x0001,
		Alpha		= 0x0002
	}

//Summary:
//Event arguments for command notifications.
	public sealed class CommandsEventArgs : EventArgs
	{
		/// <summary>
		/// Sentinel command id for a click.
		/// </summary>
		public const int ClickCommandId = -1;

		//Summary:
		//nID and nID2 are the identifiers of the root command and its subcommand.
		public int nID;
		public int nID2;
		//Summary:
		//nNotify is the type of notification.
		public CommandEventNotify nNotify;
		//Summary:
		//nPos and nPos2 are the positions of the command and its subcommand inside the menu.

		public int nPos;
		public int nPos2;
		//Summary:
		//control is the object that raised the notification.
		public object control;

		public Size size;

		public IUIObject uiObject;

		//Summary:
		//bContinue is a state variable that permits a notifier to intercept calls and prevent
		//further event execution.
		public bool bContinue;

		/// <summary>
		/// Positions start at -1, meaning the positions are unknown.
		/// </summary>
		public CommandsEventArgs(int commandId,int subCommandIdex)
		{
			this.nNotify = CommandEventNotify.Click;
			this.nID = commandId;
			this.nID2 = subCommandIdex;
			this.nPos = this.nPos2 = -1;
			this.control = null;
		}

		/// <summary>
		/// Used when the source control and the menu positions are known.
		/// </summary>
		public CommandsEventArgs(object source,int commandPosition,int commandId,int subCommandPosition,int subCommandId)
		{
			this.nNotify = CommandEventNotify.Click;
			this.nID = commandId;
			this.nID2 = subCommandId;
			this.nPos = commandPosition;
			this.nPos2 = subCommandPosition;
			this.control = source;
		}
	}
}
