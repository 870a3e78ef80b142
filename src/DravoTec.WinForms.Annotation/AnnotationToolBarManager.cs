/*
 * Gives the Annotations extension its user interface in the chart: a toolbar docked in the chart's
 * frame with one button per shape that can be drawn and per editing action, a context menu with
 * the editing actions, and a toggle on the chart's own toolbar that shows or hides the annotation
 * toolbar. The commands live in the chart's command collection, in a block of ids reserved when
 * the chart initializes its commands; the chart routes reserved ids through its InternalCommand
 * event, where the block is recognised and each command is applied to the annotation list.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

using DravoTec.WinForms;
using DravoTec.WinForms.Internal;

namespace DravoTec.WinForms.Annotation
{
	internal sealed class AnnotationToolBarManager
	{
		/// <summary>
		/// Offsets of the commands inside the reserved block, which are also the slots of their
		/// images in the strip added to the chart's images.
		/// </summary>
		private enum AnnotationCommand
		{
			Select = 0,
			Text,
			Rectangle,
			Circle,
			Arc,
			Arrow,
			Balloon,
			Polygon,
			Delete,
			BringToFront,
			SendToBack,
			Group,
			Ungroup,
			RotateRight,
			RotateLeft,
			FlipHorizontal,
			FlipVertical,
			AttachElastic,
			AttachPoint,
			Detach,
			Annotation,
			Edit,
			Count
		}

		/// <summary>
		/// Resource keys of the command texts, in AnnotationCommand order.
		/// </summary>
		private static readonly string[] CommandNames = {
			"Select", "Text", "Rectangle", "Circle", "Arc", "Arrow", "Balloon", "Polygon",
			"Delete", "BringToFront", "SendToBack", "Group", "Ungroup", "RotateRight", "RotateLeft",
			"FlipHorizontal", "FlipVertical", "AttachElastic", "AttachPoint", "Detach", "Annotation", "Edit"
		};

		/// <summary>
		/// Shape made by each drawing command; null for Select, which only picks objects.
		/// </summary>
		private static readonly Type[] ShapeTypes = {
			null, typeof(AnnotationText), typeof(AnnotationRectangle), typeof(AnnotationCircle),
			typeof(AnnotationArc), typeof(AnnotationArrow), typeof(AnnotationBalloon), typeof(AnnotationPolygon)
		};

		/// <summary>
		/// Buttons of the annotation toolbar; -1 is a separator.
		/// </summary>
		private static readonly AnnotationCommand[] ToolBarCommands = {
			AnnotationCommand.Select, AnnotationCommand.Text, AnnotationCommand.Rectangle, AnnotationCommand.Circle,
			AnnotationCommand.Arc, AnnotationCommand.Arrow, AnnotationCommand.Balloon, AnnotationCommand.Polygon,
			(AnnotationCommand)(-1),
			AnnotationCommand.Delete, AnnotationCommand.BringToFront, AnnotationCommand.SendToBack,
			AnnotationCommand.Group, AnnotationCommand.Ungroup,
			(AnnotationCommand)(-1),
			AnnotationCommand.RotateRight, AnnotationCommand.RotateLeft, AnnotationCommand.FlipHorizontal, AnnotationCommand.FlipVertical
		};

		/// <summary>
		/// Entries of the context menu shown over a selected object; -1 is a separator.
		/// </summary>
		private static readonly AnnotationCommand[] MenuCommands = {
			AnnotationCommand.Delete,
			(AnnotationCommand)(-1),
			AnnotationCommand.BringToFront, AnnotationCommand.SendToBack,
			(AnnotationCommand)(-1),
			AnnotationCommand.Group, AnnotationCommand.Ungroup,
			(AnnotationCommand)(-1),
			AnnotationCommand.RotateRight, AnnotationCommand.RotateLeft, AnnotationCommand.FlipHorizontal, AnnotationCommand.FlipVertical,
			(AnnotationCommand)(-1),
			AnnotationCommand.AttachElastic, AnnotationCommand.AttachPoint, AnnotationCommand.Detach
		};

		private const int ImageSize = 16;

		private Annotations owner;
		private IContainerX container;
		private Chart chart;
		private ToolBar toolBar;
		/// <summary>
		/// The chart's command collection that holds the annotation commands, or null before they
		/// are added.
		/// </summary>
		private CommandCollection commands;
		/// <summary>
		/// First id of the reserved block; 0 while no commands exist.
		/// </summary>
		private int commandBase;
		private bool toolBarDocked;
		/// <summary>
		/// EnableUI as UpdateCommandStates last saw it.
		/// </summary>
		private bool uiEnabled;
		private CommandUIEventHandler commandHandler;

		internal AnnotationToolBarManager(Annotations owner)
		{
			this.owner = owner;
			this.toolBar = new ToolBar();
			this.toolBar.Dock = DockArea.Left;
			this.commandHandler = new CommandUIEventHandler(this.OnChartCommand);
		}

		#region Attach

		internal void AttachToContainer(IContainerX container)
		{
			if (this.container == container)
				return;
			DetachFromContainer();
			this.container = container;
			this.chart = container as Chart;
			if (chart == null)
				return;

			// A chart detaches its extensions while it saves itself (as on the first toolbar click,
			// which keeps the personalize defaults): the commands come back at once, and a bar
			// hidden through the toggle stays hidden.
			bool hidden = uiEnabled && !toolBar.Visible;
			chart.InternalCommand += commandHandler;
			((IContainerX)chart).AddBar(toolBar, false);
			toolBarDocked = true;
			toolBar.Visible = owner.EnableUI && commandBase != 0;
			UpdateCommandStates();
			if (hidden && toolBar.Visible)
			{
				toolBar.Visible = false;
				UpdateCommandStates();
			}
		}

		internal void DetachFromContainer()
		{
			if (chart != null)
			{
				RemoveCommands();
				chart.InternalCommand -= commandHandler;
				if (toolBarDocked)
				{
					((IContainerX)chart).RemoveBar(toolBar);
					toolBarDocked = false;
				}
			}
			container = null;
			chart = null;
		}

		internal void Release()
		{
			DetachFromContainer();
			if (toolBar != null)
			{
				toolBar.Dispose();
				toolBar = null;
			}
		}

		#endregion

		#region Commands

		/// <summary>
		/// Adds the annotation commands to the chart's collection, the toggle to the chart's
		/// toolbar and the buttons to the annotation toolbar. Called again with a new collection
		/// (the chart reloaded its commands), the commands are added to that one.
		/// </summary>
		internal void AddToolBarCommand(CommandCollection collection)
		{
			if (collection == null || (collection == commands && commandBase != 0))
				return;

			ICommandCollection list = collection;
			bool ignoreDirty = list.IgnoreDirty;
			list.IgnoreDirty = true;

			commands = collection;
			commandBase = list.ReserveCommands((int)AnnotationCommand.Count);
			int imageBase;
			using (Bitmap strip = CreateImageStrip())
				imageBase = collection.AppendImage(strip);

			for (int i = 0; i < (int)AnnotationCommand.Count; i++)
			{
				Command command = new Command(commandBase + i);
				collection.Add(command);
				command.Text = owner.GetResourceString(CommandNames[i]);
				command.ImageIndex = (i == (int)AnnotationCommand.Edit) ? -1 : imageBase + i;
			}

			// The toggle on the chart's toolbar shows whether the annotation toolbar is visible.
			GetCommand(AnnotationCommand.Annotation).Style |= CommandStyles.ToggleButton;

			// The hidden Edit command is the root of the context menu.
			SubCommandCollection menu = GetCommand(AnnotationCommand.Edit).SubCommands;
			foreach (AnnotationCommand item in MenuCommands)
				menu.Add(item == (AnnotationCommand)(-1) ? -1 : GetId(item));

			int[] ids = new int[ToolBarCommands.Length];
			for (int i = 0; i < ids.Length; i++)
				ids[i] = ToolBarCommands[i] == (AnnotationCommand)(-1) ? -1 : GetId(ToolBarCommands[i]);
			((IToolBar)toolBar).Commands = collection;
			((IToolBar)toolBar).Init(ids);

			if (chart != null && chart.ShouldSerializeToolBar())
			{
				// Adding the toggle is not a user change of the chart's toolbar.
				bool dirty = ((IToolBar)chart.ToolBar).Dirty;
				int position = ((IToolBar)chart.ToolBar).HasItems ? chart.ToolBar.Length : 0;
				chart.ToolBar.Insert(position, new ToolBarItem(GetId(AnnotationCommand.Annotation)));
				((IToolBar)chart.ToolBar).Dirty = dirty;
			}

			list.IgnoreDirty = ignoreDirty;
			uiEnabled = !owner.EnableUI;
			UpdateCommandStates();
		}

		/// <summary>
		/// Takes the annotation commands out of the chart's collection and its toolbar.
		/// </summary>
		private void RemoveCommands()
		{
			if (commands == null || commandBase == 0)
				return;

			ICommandCollection list = commands;
			bool ignoreDirty = list.IgnoreDirty;
			list.IgnoreDirty = true;

			ToolBar chartToolBar = (chart != null && chart.ShouldSerializeToolBar()) ? chart.ToolBar : null;
			if (chartToolBar != null)
			{
				bool dirty = ((IToolBar)chartToolBar).Dirty;
				int index = chartToolBar.FindCommand(GetId(AnnotationCommand.Annotation));
				if (index >= 0)
					chartToolBar.RemoveAt(index);
				((IToolBar)chartToolBar).Dirty = dirty;
			}

			if (toolBar != null)
				toolBar.Clear();

			for (int i = 0; i < (int)AnnotationCommand.Count; i++)
				list.Remove(commandBase + i);

			list.IgnoreDirty = ignoreDirty;
			commandBase = 0;
			commands = null;
		}

		internal CommandCollection GetCommands()
		{
			return commands;
		}

		internal ToolBar GetToolBar()
		{
			return toolBar;
		}

		private int GetId(AnnotationCommand command)
		{
			return commandBase + (int)command;
		}

		private Command GetCommand(AnnotationCommand command)
		{
			return commands[GetId(command)];
		}

		/// <summary>
		/// Brings the buttons up to date with the annotation list: the shape being drawn is
		/// checked, and the editing commands are enabled only when the selection allows them. The
		/// annotation toolbar shows while editing is enabled.
		/// </summary>
		internal void UpdateCommandStates()
		{
			if (chart != null && owner.EnableUI && commandBase == 0 && chart.Commands != null)
				AddToolBarCommand(chart.Commands);

			if (commandBase == 0 || commands == null)
			{
				if (toolBar != null && toolBarDocked)
					toolBar.Visible = false;
				return;
			}

			// The toolbar shows when editing is switched on and hides when it is switched off; in
			// between, the toggle on the chart's toolbar shows or hides it.
			bool enabled = owner.EnableUI;
			if (toolBar != null && toolBarDocked && enabled != uiEnabled)
				toolBar.Visible = enabled;
			uiEnabled = enabled;

			AnnotationList list = owner.List;
			Type current = owner.NewObjectType;
			for (int i = 0; i < ShapeTypes.Length; i++)
			{
				Command command = GetCommand((AnnotationCommand)i);
				command.Enabled = enabled;
				command.Checked = enabled && ShapeTypes[i] == current;
			}

			bool selection = enabled && list.HasSelection();
			bool single = selection && list.IsSingleSelectionValid();
			GetCommand(AnnotationCommand.Delete).Enabled = selection;
			GetCommand(AnnotationCommand.BringToFront).Enabled = selection;
			GetCommand(AnnotationCommand.SendToBack).Enabled = selection;
			GetCommand(AnnotationCommand.Group).Enabled = enabled && list.HasMultipleSelection();
			GetCommand(AnnotationCommand.Ungroup).Enabled = single && list.Selection[0] is AnnotationGroup;
			GetCommand(AnnotationCommand.RotateRight).Enabled = selection;
			GetCommand(AnnotationCommand.RotateLeft).Enabled = selection;
			GetCommand(AnnotationCommand.FlipHorizontal).Enabled = selection;
			GetCommand(AnnotationCommand.FlipVertical).Enabled = selection;
			GetCommand(AnnotationCommand.AttachElastic).Enabled = selection;
			GetCommand(AnnotationCommand.AttachPoint).Enabled = selection;
			GetCommand(AnnotationCommand.Detach).Enabled = selection;

			Command toggle = GetCommand(AnnotationCommand.Annotation);
			toggle.Enabled = toolBarDocked && enabled;
			toggle.Checked = toolBar != null && toolBar.Visible;
		}

		/// <summary>
		/// Shows the editing commands as a context menu at a point of the chart's window.
		/// </summary>
		internal void ShowContextMenu(Point point, AnnotationMode mode)
		{
			if (commandBase == 0 || container == null || mode != AnnotationMode.Modify)
				return;

			UpdateCommandStates();
			ICommandCollection list = commands;
			Command root = GetCommand(AnnotationCommand.Edit);
			AnnotationObject active = owner.List.ActiveObject;
			list.ShowCommandMenu(root, list.GetCommandIndexFromID(root.ID), container.Window, point, null, 0, active);
		}

		/// <summary>
		/// Receives the chart's internal commands and takes those of the reserved block.
		/// </summary>
		private void OnChartCommand(object sender, CommandUIEventArgs e)
		{
			int offset = e.CommandId - commandBase;
			if (commandBase == 0 || offset < 0 || offset >= (int)AnnotationCommand.Count)
				return;

			e.Handled = true;
			AnnotationObject active = owner.List.ActiveObject;
			AnnotationCommandEventArgs args = new AnnotationCommandEventArgs(e.CommandId, active);
			owner.OnInternalCommand(args);
			if (args.Handled)
				return;

			// The active object may carry the command out in its own way.
			if (active != null && active.HandleCustomCommand(this, args, AnnObjCustCmd.Execute) != -1)
			{
				Refresh();
				return;
			}

			Execute((AnnotationCommand)offset);
		}

		private void Execute(AnnotationCommand command)
		{
			AnnotationList list = owner.List;
			switch (command)
			{
			case AnnotationCommand.Select:
			case AnnotationCommand.Text:
			case AnnotationCommand.Rectangle:
			case AnnotationCommand.Circle:
			case AnnotationCommand.Arc:
			case AnnotationCommand.Arrow:
			case AnnotationCommand.Balloon:
			case AnnotationCommand.Polygon:
				owner.NewObjectType = ShapeTypes[(int)command];
				return;

			case AnnotationCommand.Annotation:
				if (toolBar != null && toolBarDocked)
					toolBar.Visible = !toolBar.Visible;
				break;

			case AnnotationCommand.Delete:
				if (list.RemoveSelectedObjects())
					owner.OnSelectionDeleted(EventArgs.Empty);
				break;

			case AnnotationCommand.BringToFront:
				list.SyncListWithSelection();
				list.isDirty = true;
				break;

			case AnnotationCommand.SendToBack:
				list.SyncSelectionWithList();
				list.isDirty = true;
				break;

			case AnnotationCommand.Group:
				list.GroupSelected();
				owner.OnSelectionChanged(EventArgs.Empty);
				break;

			case AnnotationCommand.Ungroup:
				list.UngroupSelected();
				owner.OnSelectionChanged(EventArgs.Empty);
				break;

			case AnnotationCommand.RotateRight:
			case AnnotationCommand.RotateLeft:
			{
				// The selection turns around its own center, so grouped objects keep together.
				Rectangle bounds = list.GetSelectionBounds();
				Point center = new Point(bounds.Left + bounds.Width / 2, bounds.Top + bounds.Height / 2);
				list.Selection.ApplyPointState(command == AnnotationCommand.RotateRight, center);
				list.isDirty = true;
				break;
			}

			case AnnotationCommand.FlipHorizontal:
			case AnnotationCommand.FlipVertical:
				list.Selection.ApplyState(command == AnnotationCommand.FlipVertical, -1);
				list.isDirty = true;
				break;

			case AnnotationCommand.AttachElastic:
				list.Selection.ApplyAttachMode(AttachMode.Elastic);
				list.isDirty = true;
				break;

			case AnnotationCommand.AttachPoint:
				list.Selection.ApplyAttachMode(AttachMode.Point);
				list.isDirty = true;
				break;

			case AnnotationCommand.Detach:
				list.Selection.ApplyAttachMode(AttachMode.None);
				list.isDirty = true;
				break;
			}
			Refresh();
		}

		/// <summary>
		/// Updates the buttons and repaints the chart after the annotations changed.
		/// </summary>
		private void Refresh()
		{
			UpdateCommandStates();
			if (container == null)
				return;
			container.SetDirty();
			Control window = container.Window as Control;
			if (window != null)
				container.Invalidate(window.ClientRectangle);
		}

		#endregion

		#region Persistence

		/// <summary>
		/// Stores the settings of the annotation toolbar (dock, visibility, size) with the
		/// extension; its buttons are rebuilt from the commands, so they are not stored. A bar
		/// whose commands were never added (a ToolBar reads its commands back) is not stored.
		/// </summary>
		internal void SerializeToolBar(bool saving, IPersistBase persist)
		{
			ToolBar loaded = (ToolBar)persist.Serialize("ToolBar", saving && commands == null ? null : toolBar, "ToolBar", ObjFlags.Reuse);
			if (loaded != null && loaded != toolBar && !saving)
			{
				ToolBar old = toolBar;
				if (toolBarDocked && chart != null)
					((IContainerX)chart).RemoveBar(old);
				toolBar = loaded;
				if (commands != null && commandBase != 0)
				{
					int[] ids = new int[ToolBarCommands.Length];
					for (int i = 0; i < ids.Length; i++)
						ids[i] = ToolBarCommands[i] == (AnnotationCommand)(-1) ? -1 : GetId(ToolBarCommands[i]);
					((IToolBar)toolBar).Commands = commands;
					((IToolBar)toolBar).Init(ids);
				}
				if (toolBarDocked && chart != null)
					((IContainerX)chart).AddBar(toolBar, false);
				old.Dispose();
			}
		}

		#endregion

		#region Images

		/// <summary>
		/// Draws the button images, one 16 by 16 slot per command in AnnotationCommand order.
		/// </summary>
		private static Bitmap CreateImageStrip()
		{
			int count = (int)AnnotationCommand.Count;
			Bitmap strip = new Bitmap(ImageSize * count, ImageSize);
			using (Graphics g = Graphics.FromImage(strip))
			using (Pen pen = new Pen(Color.Black))
			using (Brush fill = new SolidBrush(Color.FromArgb(255, 255, 192)))
			using (Brush ink = new SolidBrush(Color.Black))
			using (Font font = new Font(FontFamily.GenericSerif, 11f, FontStyle.Bold, GraphicsUnit.Pixel))
			{
				g.Clear(Color.Transparent);
				g.SmoothingMode = SmoothingMode.AntiAlias;
				for (int i = 0; i < count; i++)
				{
					GraphicsState state = g.Save();
					g.TranslateTransform(i * ImageSize, 0);
					DrawImage(g, (AnnotationCommand)i, pen, fill, ink, font);
					g.Restore(state);
				}
			}
			return strip;
		}

		private static void DrawImage(Graphics g, AnnotationCommand command, Pen pen, Brush fill, Brush ink, Font font)
		{
			switch (command)
			{
			case AnnotationCommand.Select:
				g.FillPolygon(ink, new Point[] { new Point(4, 2), new Point(4, 13), new Point(7, 10), new Point(9, 14), new Point(11, 13), new Point(9, 9), new Point(13, 9) });
				break;
			case AnnotationCommand.Text:
				g.DrawString("A", font, ink, 2, 1);
				break;
			case AnnotationCommand.Rectangle:
				g.FillRectangle(fill, 2, 4, 12, 8);
				g.DrawRectangle(pen, 2, 4, 12, 8);
				break;
			case AnnotationCommand.Circle:
				g.FillEllipse(fill, 2, 2, 12, 12);
				g.DrawEllipse(pen, 2, 2, 12, 12);
				break;
			case AnnotationCommand.Arc:
				g.DrawArc(pen, 2, 3, 12, 16, 180, 180);
				break;
			case AnnotationCommand.Arrow:
				g.DrawLine(pen, 2, 14, 13, 3);
				g.FillPolygon(ink, new Point[] { new Point(14, 2), new Point(8, 4), new Point(12, 8) });
				break;
			case AnnotationCommand.Balloon:
				g.FillEllipse(fill, 1, 2, 14, 9);
				g.DrawEllipse(pen, 1, 2, 14, 9);
				g.DrawLines(pen, new Point[] { new Point(5, 10), new Point(3, 14), new Point(8, 11) });
				break;
			case AnnotationCommand.Polygon:
				g.FillPolygon(fill, new Point[] { new Point(2, 12), new Point(5, 3), new Point(12, 5), new Point(14, 13) });
				g.DrawPolygon(pen, new Point[] { new Point(2, 12), new Point(5, 3), new Point(12, 5), new Point(14, 13) });
				break;
			case AnnotationCommand.Delete:
				using (Pen red = new Pen(Color.Red, 2f))
				{
					g.DrawLine(red, 3, 3, 13, 13);
					g.DrawLine(red, 13, 3, 3, 13);
				}
				break;
			case AnnotationCommand.BringToFront:
				g.DrawRectangle(pen, 2, 2, 8, 8);
				g.FillRectangle(fill, 6, 6, 8, 8);
				g.DrawRectangle(pen, 6, 6, 8, 8);
				break;
			case AnnotationCommand.SendToBack:
				g.FillRectangle(fill, 2, 2, 8, 8);
				g.DrawRectangle(pen, 2, 2, 8, 8);
				g.DrawRectangle(pen, 6, 6, 8, 8);
				break;
			case AnnotationCommand.Group:
				g.DrawRectangle(pen, 1, 1, 14, 14);
				g.DrawRectangle(pen, 3, 3, 5, 5);
				g.DrawEllipse(pen, 8, 8, 5, 5);
				break;
			case AnnotationCommand.Ungroup:
				g.DrawRectangle(pen, 2, 2, 5, 5);
				g.DrawEllipse(pen, 9, 9, 5, 5);
				break;
			case AnnotationCommand.RotateRight:
				g.DrawArc(pen, 3, 3, 10, 10, 180, 270);
				g.FillPolygon(ink, new Point[] { new Point(1, 8), new Point(6, 8), new Point(3, 12) });
				break;
			case AnnotationCommand.RotateLeft:
				g.DrawArc(pen, 3, 3, 10, 10, 90, -270);
				g.FillPolygon(ink, new Point[] { new Point(15, 8), new Point(10, 8), new Point(13, 12) });
				break;
			case AnnotationCommand.FlipHorizontal:
				g.DrawLine(pen, 8, 1, 8, 15);
				g.FillPolygon(ink, new Point[] { new Point(6, 4), new Point(6, 12), new Point(1, 8) });
				g.DrawPolygon(pen, new Point[] { new Point(10, 4), new Point(10, 12), new Point(15, 8) });
				break;
			case AnnotationCommand.FlipVertical:
				g.DrawLine(pen, 1, 8, 15, 8);
				g.FillPolygon(ink, new Point[] { new Point(4, 6), new Point(12, 6), new Point(8, 1) });
				g.DrawPolygon(pen, new Point[] { new Point(4, 10), new Point(12, 10), new Point(8, 15) });
				break;
			case AnnotationCommand.AttachElastic:
				g.DrawRectangle(pen, 6, 2, 8, 6);
				g.DrawBezier(pen, 2, 14, 2, 10, 8, 12, 8, 8);
				g.FillEllipse(ink, 1, 13, 3, 3);
				break;
			case AnnotationCommand.AttachPoint:
				g.DrawRectangle(pen, 6, 2, 8, 6);
				g.DrawLine(pen, 3, 14, 8, 8);
				g.FillEllipse(ink, 1, 13, 3, 3);
				break;
			case AnnotationCommand.Detach:
				g.DrawRectangle(pen, 6, 2, 8, 6);
				g.FillEllipse(ink, 1, 13, 3, 3);
				break;
			case AnnotationCommand.Annotation:
				g.FillRectangle(fill, 1, 3, 10, 7);
				g.DrawRectangle(pen, 1, 3, 10, 7);
				g.DrawLine(pen, 9, 10, 14, 14);
				break;
			}
		}

		#endregion
	}
}
