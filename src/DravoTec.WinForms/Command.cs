/*
 * Owner-drawn WinForms controls that show commands from an ICommandCollection: menu items arranged
 * as grids of sub-commands, a combo box listing a command group or a selector's choices, and a
 * drop-down control that opens a popup and records the chosen id. All three hand drawing and
 * measuring to the collection's Painter and pass it a command together with its collection index.
 * Menu clicks go either to the collection's PushCommand or ProcessPush, or to a caller-supplied
 * click handler. The drop-down raises its selection event only after the popup reports back
 * through OnMenuCommand.
 */
namespace DravoTec.WinForms
{
using System;
using System.Runtime;
using System.Diagnostics.CodeAnalysis;
	using System.Drawing;
	using System.Drawing.Drawing2D;
	using System.Windows.Forms;

	using DravoTec.WinForms.Internal;
#region Derived Command

/// <summary>
/// One entry in a command menu: a real command, an entry of a virtual list, or a disabled
/// placeholder cell that pads a grid.
/// </summary>
internal sealed class CommandMenuItem : MenuItem
{
	ICommand command;
	int cmdIndex;
	/// <summary>
	/// Shared with every sibling created by the same PopulateMenu call; it supplies style,
	/// handlers, painter flags and the collection.
	/// </summary>
	CommandItem item;
	int indent;

	internal CommandMenuItem(ICommandCollection commands, CommandItem commandItem, ICommand itemCommand, int id) : base()
	{
		this.item = commandItem;
		OwnerDraw = true;
		// Mono asks an owner-drawn item for its size (OnMeasureItem) only when a MeasureItem handler
		// is attached; otherwise it sizes the item by its empty Text.
		MeasureItem += delegate { };

		// Id -1 marks a grid cell past the last sub-command, so the item has no command and stays
		// disabled.
		if (id == -1)
		{
			this.cmdIndex = -1;
			Enabled = false;
			return;
		}
		// For a virtual list the id is the entry's own position and the parent command is reused.
		// Such entries never get Enabled from a command and never get sub-menus.
		if ((commandItem.Style & CommandStyles.VirtualList) != 0)
		{
			this.cmdIndex = id;
			command = commandItem.Command;
			return;
		}
		else if (itemCommand == null)
		{
			this.cmdIndex = commands.GetCommandIndexFromID(id);
			command = commands.GetCommandFromIndex(this.cmdIndex);
		}
		else
		{
			this.cmdIndex = id;
			command = itemCommand;
		}
		Enabled = command.Enabled;
		ISubCommandList sc = command.SubCommands;
		// Sub-menus are built eagerly and recursively, each with its own shared CommandItem.
		if (sc != null && sc.Count != 0)
			PopulateMenu(commands, command, this, commandItem.ClickHandler, commandItem.ExternalHandler, commandItem.ExtraHandler, commandItem.UiObject);
	}

	/// <summary>
	/// Lays out sub-commands in columns of width items, and a Break starts each new column. Example
	/// with a Measure size of 3x2 and 5 sub-commands: area is 6, Breaks fall on cells 0 and 3, and
	/// cell 5 becomes a placeholder. Without PreferImage all items go in one unbroken column.
	/// </summary>
	internal static void PopulateMenu(ICommandCollection commands, ICommand command, Menu
		menu, CommandEventHandler clickHandler, bool externalHandler,
		CommandEventHandler extraHandler, IUIObject uiObject)
	{
		MenuItemCollection mc = menu.MenuItems;
		CommandItem params_ = new CommandItem(commands, command, clickHandler, externalHandler, extraHandler, uiObject);
		int indent = 0;
		ISubCommandList sc = params_.Command.SubCommands;
		int count = sc.Count;
		bool xpose = (params_.Style & CommandStyles.Transposed) != 0;
		bool columns;
		int width, height;
		if ((params_.Style & CommandStyles.PreferImage) == 0) {
			columns = false;
			width = count;
			height = 1;
		} else {
			// Lets the extra handler propose a grid size. If it leaves the size empty, the size is
			// derived from the count.
			CommandsEventArgs args = new CommandsEventArgs(params_.Command.ID,
				-1);
			args.nNotify = CommandEventNotify.Measure;
			if (extraHandler != null) {
				extraHandler(null, args);
			}
			if (!args.size.IsEmpty) {
				width = args.size.Width;
				height = args.size.Height;
			} else
				GeometryMath.GetIntegerSqrtBounds(count, out width, out height);
			columns = true;
		}
		int row = 0, col = 0, area = width * height;
		for (int num = 0; num < area; num++) {
			// Transposed fills across rows instead. With width 3 and height 2, cells take indexes
			// 0, 2, 4, 1, 3, 5.
			int index = xpose ? row * height + col : num;
			int next = (index < count ? sc[index] : -1);
			Command c = null;
			int id;
			if (next == -1 || (params_.Style & CommandStyles.VirtualList) != 0) {
				id = next;
			} else {
				id = commands.GetCommandIndexFromID(next);
				c = commands.GetCommandFromIndex(id);
				// A smart list with exactly one sub-command is collapsed. That sub-command's ID is
				// passed with a null command, so the constructor resolves it through
				// GetCommandIndexFromID.
				if ((c.Style & CommandStyles.SmartList) != 0 &&
					c.SubCommands.Count == 1) {
					id = c.SubCommands[0];
					c = null;
				}
			}
			CommandMenuItem menuItem = new CommandMenuItem(commands, params_, c, id);
			menuItem.indent = indent;
			if (columns && row == 0)
				menuItem.Break = true;
			mc.Add(menuItem);
			row++;
			if (row == width) {
				row = 0;
				col++;
			}
		}
	}

	internal static void SyncPainterStyle(ICommandCollection commands, CommandStyles style)
	{
		commands.Painter.SyncSystem(true, style);
	}

	protected override void OnDrawItem(DrawItemEventArgs e)
	{
		CommandPaintFlags flags = item.PaintFlags;

		if (indent != 0)
			flags |= CommandPaintFlags.IndentText;
		item.Collection.Painter.OnDrawItem(item.Collection, ChartUtils.CreateDrawItemArgs(e, null, cmdIndex), flags, command, cmdIndex);
	}

	/// <summary>
	/// When the shared item is owner-drawn, measuring uses the parent command and its id rather
	/// than this entry's own.
	/// </summary>
	void GetTarget(out ICommand target, out int id)
	{
		if (item.OwnerDraw)
		{
			target = item.Command;
			id = item.Id;
		}
		else
		{
			target = command;
			id = cmdIndex;
		}
	}

	protected override void OnMeasureItem(MeasureItemEventArgs e)
	{
		ICommand target;
		int nID;
		GetTarget(out target, out nID);

		MeasureItemCmdEventArgs mic = ChartUtils.CreateMeasureItemArgs(e, null, nID, e.Index);
		CommandPaintFlags flags = item.PaintFlags;

		if (indent != 0)
			flags |= CommandPaintFlags.IndentText;
		item.Collection.Painter.OnMeasureItem(item.Collection, mic, flags, target, nID);
		// The painter's measured size becomes the menu item's size.
		e.ItemWidth = mic.ItemWidth;
		e.ItemHeight = mic.ItemHeight;
	}

	protected override void OnClick(EventArgs e)
	{
		int nID = this.cmdIndex;

		CommandsEventArgs ea;
		object sourceControl;

		// Virtual entries are sent to PushCommand with a negated index.
		if ((item.Style & CommandStyles.VirtualList) != 0)
			nID = -this.cmdIndex;
		// With no click handler, the collection itself runs the command.
		if (item.ClickHandler == null)
		{
			item.Collection.PushCommand(null, nID, command, true,
				item.UiObject);
			return;
		}
		if (!item.ExternalHandler)
		{
			ea = new CommandsEventArgs(null, command.ID,
				this.cmdIndex, -1, -1);
			sourceControl = null;
		}
		else
		{
			int iLowerMark;
			// ProcessPush gives back an upper mark and a lower mark. A command with sub-commands
			// reports its ID with the upper mark, otherwise both marks are passed.
			int iUpperMark = item.Collection.ProcessPush(this, nID, command, out iLowerMark);
			ISubCommandList aSubCmd = command.SubCommands;
			if (aSubCmd != null && aSubCmd.Count != 0)
				ea = new CommandsEventArgs(command.ID, iUpperMark);
			else
				ea = new CommandsEventArgs(iUpperMark, iLowerMark);
			sourceControl = GetContextMenu().SourceControl;
		}
		ea.uiObject = item.UiObject;
		item.ClickHandler(sourceControl, ea);
	}
}
#endregion

/// <summary>
/// Summary description for ComboCommand.
/// </summary>
internal sealed class CommandComboBox : ComboBox
{
	/// <summary>
	/// Items in this combo box are boxed collection indexes, not command IDs; the draw and measure
	/// handlers cast them back.
	/// </summary>
	ICommandCollection commands;

	public CommandComboBox(ICommandCollection collection)
	{
		DrawMode = DrawMode.OwnerDrawFixed;
		commands = collection;
	}

	/// <summary>
	/// Fills the list from collection index startIndex: with count of -1, it walks the whole group and stops
	/// at the next group head or non-group command; otherwise it takes count consecutive entries.
	/// </summary>
	public void PopulateItems(int selectorIndex, int startIndex, int count)
	{
		// j counts entries examined, not entries added, so a group head is accepted only as the
		// first entry.
		int j = 0;
		Command command;
		int nItem;
		ObjectCollection oc = Items;
		ISubCommandList sc = null;

		// If the command at selectorIndex is a checked selector, only commands listed among its sub-commands
		// are shown.
		if (selectorIndex != -1)
		{
			command = commands.GetCommandFromIndex(selectorIndex);
			if ((command.Style & CommandStyles.Selector) != 0)
			{
				ICommand selector = command;
				if ((selector.State & CommandStates.Checked) != 0)
					sc = command.SubCommands;
			}
		}

		for(;;)
		{
			command = commands.GetCommandFromIndex(startIndex);
			// In whole-group mode, scanning stops at a null or non-group command, or at a second
			// GroupHead. Example: head, member, head gives two entries.
			if (count == -1)	// full loop
			{
				if (command == null || (command.Style & CommandStyles.Group) == 0)
					break;
				if ((command.Style & CommandStyles.GroupHead)
					== CommandStyles.GroupHead && j != 0)
					break;
			}

			bool fInList = true;
			if (sc != null)
			{
				fInList = false;
				int nThis = command.ID;
				foreach (int i in sc)
				{
					if (i == nThis)
					{
						fInList = true;
						break;
					}
				}
			}
			if (fInList)
			{
				nItem = oc.Add(startIndex);
				// If several entries are checked, the last one added stays selected.
				if (command.Checked)
					SelectedIndex = nItem;
			}

			startIndex++;
			++j;
			if (count != -1 && j >= count)
				break;
		}

		if (sc == null)
			return;

		// re-enumerate the selector's sub commands
		foreach(int i in sc)
		{
			// Sub-commands outside the scanned range are appended after it. Contains compares
			// boxed ints by value, so nothing is added twice.
			int child = commands.GetCommandIndexFromID(i);
			if (oc.Contains(child))
				continue;
			command = commands.GetCommandFromIndex(child);
			nItem = oc.Add(child);
			if (command.Checked)
				SelectedIndex = nItem;
		}
	}

	protected override void OnDrawItem(DrawItemEventArgs e)
	{
		int i = e.Index;
		if (i == -1)
			return;

		int nID = (int)Items[i];
		ICommand c = commands.GetCommandFromIndex(nID);

		CommandPaintFlags flags = CommandPaintFlags.List |
			CommandPaintFlags.NoSelector |
			CommandPaintFlags.NoCheck |
			CommandPaintFlags.Text |
			CommandPaintFlags.Combo;

		// The edit portion of the combo box is painted with an extra flag.
		if ((e.State & DrawItemState.ComboBoxEdit) != 0)
			flags |= CommandPaintFlags.ComboEdit;
		commands.Painter.OnDrawItem(commands, ChartUtils.CreateDrawItemArgs(e, null, nID), flags, c, nID);
	}

	protected override void OnMeasureItem(MeasureItemEventArgs e)
	{
		int i = e.Index;
		if (i == -1)
			return;

		int nID = (int)Items[i];
		ICommand c = commands.GetCommandFromIndex(nID);
		commands.Painter.OnMeasureItem(commands, ChartUtils.CreateMeasureItemArgs(e, null, nID, e.Index),
			CommandPaintFlags.List | CommandPaintFlags.NoSelector |
			CommandPaintFlags.NoCheck | CommandPaintFlags.Text, c, nID);
	}
}

/// <summary>
/// Button-like control whose face paints the command with selectedId; clicking it opens the
/// command's popup beneath it.
/// </summary>
internal sealed class CommandDropDown : Control
{
	ICommandCollection commands;
	ICommand command;
	int commandIndex;
	/// <summary>
	/// Toggled on every mouse down and cleared when the popup reports a choice.
	/// </summary>
	bool dropped;
	int selectedId;
	int paintMode;
	EventHandler selectionChanged;

	public CommandDropDown(ICommandCollection collection, int index, int mode)
	{
		commands = collection;
		command = collection.GetCommandFromIndex(index);
		commandIndex = index;
		selectedId = -1;
		this.paintMode = mode;
	}

	void PaintEdit(System.Drawing.Graphics graphics)
	{
		CommandPaint cp;
		HiliteFlags flags;
		Rectangle rc = ClientRectangle;
		Rectangle rcc = ChartUtils.GetEditRectangle(graphics, rc, Enabled);

		if (!Focused)
			flags = HiliteFlags.Off;
		else
			flags = HiliteFlags.On;
		cp = new CommandPaint();
		cp.brushBack = Enabled ? SystemBrushes.Window : SystemBrushes.Control;

		// Keeps the painted face inside the edit frame.
		rcc.Width -= 1;
		rcc.Inflate(-1, -1);

		IGraphicsEx g = new GraphicsEx(graphics);
		commands.Painter.Paint(commands, g, ref rcc, CommandPaintFlags.ComboEdit |
			CommandPaintFlags.Combo |
			CommandPaintFlags.NoSelector| CommandPaintFlags.NoListSel, command,
			flags, ref cp, selectedId, paintMode);
	}

	protected override void OnPaint(PaintEventArgs e)
	{
		PaintEdit(e.Graphics);
	}

	/// <summary>
	/// Popup callback: records the chosen id, repaints, then notifies listeners.
	/// </summary>
	void OnMenuCommand(object sender, CommandsEventArgs e)
	{
		selectedId = e.nID;
		dropped = false;
		Refresh();
		RaiseSelectionChanged(EventArgs.Empty);
	}

	protected override void OnMouseDown(MouseEventArgs e)
	{
		dropped = !dropped;
		if (dropped)
		{
			// A SecurityException from Focus is ignored so the popup still opens.
			try
			{
				Focus();
			}
			catch (System.Security.SecurityException)
			{}

			// The popup is anchored at the control's bottom-left corner.
			commands.PushCommand(this, commandIndex, command,
				new Point(0, ClientSize.Height),
				new CommandEventHandler(this.OnMenuCommand), 0);
		}
	}

	/// <summary>
	/// Focus changes alter the highlight, so the face is repainted at once with its own Graphics.
	/// </summary>
	void Redraw()
	{
		System.Drawing.Graphics g = CreateGraphics();
		PaintEdit(g);
		g.Dispose();
	}

	protected override void OnLostFocus(EventArgs e) { Redraw(); }
	protected override void OnGotFocus(EventArgs e) { Redraw(); }

	public int GetSelectedId() { return selectedId; }
	public int GetPaintMode() { return paintMode; }

	internal void AddSelectionChanged(EventHandler handler) { selectionChanged += handler; }
	internal void RemoveSelectionChanged(EventHandler handler) { selectionChanged -= handler; }
	internal void RaiseSelectionChanged(EventArgs e) { if (selectionChanged != null) selectionChanged(this, e); }
}
}
