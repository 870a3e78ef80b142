/*
 * Keeps a chart's command collection in step with the chart's settings and carries out the
 * commands the user picks. Bind attaches one ChartCommandBinder to a chart and subscribes it to
 * the collection's command, measure and draw events. After a repaint, UpdateCommandStates uses its
 * flags to refresh only the groups of checked and enabled states that need it. Each command event
 * goes through RouteCommand, then the UI object under the command if there is one, then
 * ExecuteCommand and ExecuteGeneralCommand. When the command leaves the changed flag set, the
 * chart raises its user-change notification. DrawColorItem and DrawPaletteItem paint colour
 * swatches and palette samples in drop-down lists.
 */
using System;
using System.Drawing;
using System.Drawing.Printing;
using System.IO;
using System.Security;
using System.Windows.Forms;
namespace DravoTec.WinForms
{
	internal class ChartCommandBinder
	{
		/// <summary>
		/// When set, the next executed command first releases the chart's highlight and clears this
		/// flag, in RouteCommand.
		/// </summary>
		internal bool Suppressed;

		/// <summary>
		/// Amount added to or taken from a 3D angle on each RotateX or RotateY command.
		/// </summary>
		private const int RotationStep = 15;

		/// <summary>
		/// Gallery values up to this one are found through GetGalleryCommand; higher values are
		/// looked up as command IDs.
		/// </summary>
		private const int LastBuiltInGallery = 20;

		private DravoTec.WinForms.Chart chart;

		private DravoTec.WinForms.Internal.IAmbient ambient;

		/// <summary>
		/// Compaction thresholds, indexed by the offset of a compaction command from CompactNone.
		/// Index 0 means no compaction, so ExecuteCommand undoes compaction for it instead of
		/// passing 0.0.
		/// </summary>
		private double[] compactSteps = new double[]
		{
			0.0,
			1.0,
			7.0,
			30.0,
			90.0,
			365.0
		};

		internal const CommandId PrimaryCommandId = (CommandId)29951;

		internal const CommandId SecondaryCommandId = (CommandId)29952;

		internal ChartCommandBinder()
		{
		}

		/// <summary>
		/// Must run before any other member, because they all dereference chart and ambient. Both
		/// fields hold the same chart object, the second seen through IAmbient.
		/// </summary>
		internal void Bind(DravoTec.WinForms.Chart target)
		{
			this.chart = target;
			this.ambient = target;
			DravoTec.WinForms.Internal.ICommandCollection commands = this.chart.Commands;
			commands.CommandEvent += new DravoTec.WinForms.Internal.CommandEventHandler(this.OnCommandEvent);
			commands.MeasureItem += new DravoTec.WinForms.Internal.MeasureItemCmdEventHandler(this.OnMeasureItem);
			this.HookDrawItem(commands);
		}

		/// <summary>
		/// Refreshes six axis commands whose IDs follow each other, starting at AxisGrid for Y or
		/// AxisXGrid for X. Each ID minus 29440 gives its index in the collection. All six are
		/// enabled only when the current gallery has the Axis property.
		/// </summary>
		internal void UpdateAxisCommands(DravoTec.WinForms.Internal.ICommandCollection commands, bool axisY)
		{
			Axis axis;
			CommandId id;
			if (!axisY)
			{
				axis = this.chart.AxisX;
				id = CommandId.AxisXGrid;
			}
			else
			{
				axis = this.chart.AxisY;
				id = CommandId.AxisGrid;
			}
			bool enabled = (this.ambient.GlobalAttributes.typeProp & DravoTec.WinForms.Internal.GalleryProp.Axis) != 0L;
			Command command = commands.GetCommandFromIndex((int)(id - 29440));
			command.Checked = axis.Grids.Major.Visible;
			command.Enabled = enabled;
			id++;
			command = commands.GetCommandFromIndex((int)(id - 29440));
			command.Checked = axis.Grids.Interlaced;
			command.Enabled = enabled;
			id++;
			command = commands.GetCommandFromIndex((int)(id - 29440));
			command.Checked = axis.Visible;
			command.Enabled = enabled;
			id++;
			command = commands.GetCommandFromIndex((int)(id - 29440));
			command.Checked = ((axis.Style & AxisStyles.HideText) == 0);
			command.Enabled = enabled;
			id++;
			command = commands.GetCommandFromIndex((int)(id - 29440));
			// Checked whenever the labels have any angle, so 45 and -90 both show as checked.
			command.Checked = (axis.LabelAngle != 0);
			command.Enabled = enabled;
			id++;
			command = commands.GetCommandFromIndex((int)(id - 29440));
			command.Checked = ((axis.Style & AxisStyles.Show2Levels) != 0);
			command.Enabled = enabled;
		}

		/// <summary>
		/// Sets the command's check from the bar's visibility and returns that visibility to the
		/// caller.
		/// </summary>
		internal static bool SetBarChecked(DravoTec.WinForms.Internal.ICommandCollection commands, DravoTec.WinForms.Internal.IDockableBar bar, CommandId id)
		{
			Command command = commands.GetCommandFromIndex((int)(id - 29440));
			bool visible = DravoTec.WinForms.Internal.ChartCommands.IsBarVisible(bar);
			command.Checked = visible;
			return visible;
		}

		/// <summary>
		/// Does nothing when ShouldSerializeCommands is false. Otherwise each RepaintFlags bit
		/// refreshes one group of commands. Several groups treat enum values as offsets into a run
		/// of commands and only set the current one to checked.
		/// </summary>
		internal void UpdateCommandStates(DravoTec.WinForms.Internal.RepaintFlags flags)
		{
			if (!this.chart.ShouldSerializeCommands())
			{
				return;
			}
			CommandCollection collection = this.chart.Commands;
			DravoTec.WinForms.Internal.ICommandCollection commands = collection;
			Command command;
			if ((flags & DravoTec.WinForms.Internal.RepaintFlags.UpdateCommands) != DravoTec.WinForms.Internal.RepaintFlags.None)
			{
				Gallery gallery = this.ambient.GlobalAttributes.gallery;
				// Built-in galleries map through ChartCommands; a higher gallery value is treated
				// as a command ID. When that ID is not in the collection, the index is -1, nothing
				// is checked and no exception is raised.
				if ((int)gallery <= LastBuiltInGallery)
				{
					command = DravoTec.WinForms.Internal.ChartCommands.GetGalleryCommand(commands, gallery);
				}
				else
				{
					int index = commands.GetCommandIndexFromID((int)this.ambient.GlobalAttributes.gallery);
					Command found;
					if (index != -1)
					{
						found = commands.GetCommandFromIndex(index);
					}
					else
					{
						found = null;
					}
					command = found;
				}
				if (command != null)
				{
					command.Checked = true;
				}
			}
			bool axisEnabled = (this.ambient.GlobalAttributes.typeProp & DravoTec.WinForms.Internal.GalleryProp.Axis) != 0L;
			if ((flags & DravoTec.WinForms.Internal.RepaintFlags.UpdateCommandsGlobal) != DravoTec.WinForms.Internal.RepaintFlags.None)
			{
				// The fixed indexes below follow the collection's layout. Index 25 follows the
				// Fonts permission, 17 the Clipboard permission, and 2, 3, 104 and 4 the Print
				// permission.
				command = commands.GetCommandFromIndex(25);
				command.Enabled = this.chart.IsChangeAllowed(AllowChanges.Fonts);
				bool allowed = this.chart.IsChangeAllowed(AllowChanges.Clipboard);
				command = commands.GetCommandFromIndex(17);
				command.Enabled = allowed;
				allowed = this.chart.IsChangeAllowed(AllowChanges.Print);
				command = commands.GetCommandFromIndex(2);
				command.Enabled = allowed;
				command = commands.GetCommandFromIndex(3);
				command.Enabled = allowed;
				command = commands.GetCommandFromIndex(104);
				command.Enabled = allowed;
				command = commands.GetCommandFromIndex(4);
				command.Enabled = allowed;
				// Radio-style groups: the enum value is added to the group's first index. For
				// example, Stacked with value 1 checks index 62.
				command = commands.GetCommandFromIndex(61 + (int)this.chart.AllSeries.Stacked);
				command.Checked = true;
				command = commands.GetCommandFromIndex(64 + (int)this.chart.AxesStyle);
				command.Checked = true;
				command = commands.GetCommandFromIndex(68 + (int)this.ambient.GlobalAttributes.fillMode);
				command.Checked = true;
				command = commands.GetCommandFromIndex(77);
				command.Checked = this.chart.Antialiasing;
				command = commands.GetCommandFromIndex(82);
				command.Enabled = axisEnabled;
				command = commands.GetCommandFromIndex(95);
				command.Enabled = axisEnabled;
				command = commands.GetCommandFromIndex(26);
				command.Checked = this.ambient.GlobalAttributes.pointLabels.visible;
				// A bar that should not be serialized is passed as null, so its command's check
				// comes from IsBarVisible(null).
				ChartCommandBinder.SetBarChecked(commands, this.chart.ShouldSerializeToolBar() ? this.chart.ToolBar : null, CommandId.ToolBar);
				ChartCommandBinder.SetBarChecked(commands, this.chart.ShouldSerializeMenuBar() ? this.chart.MenuBar : null, CommandId.MenuBar);
				ChartCommandBinder.SetBarChecked(commands, this.chart.ShouldSerializeDataGrid() ? this.chart.DataGrid : null, CommandId.DataGrid);
				ChartCommandBinder.SetBarChecked(commands, this.chart.ShouldSerializeLegendBox() ? this.chart.LegendBox : null, CommandId.LegendBox);
				command = commands.GetCommandFromIndex(76);
				command.Enabled = this.chart.Personalize.CanRestore;
				command = commands.GetCommandFromIndex(75);
				command.Enabled = this.chart.Personalize.Enabled;
				command = commands.GetCommandFromIndex(74);
				command.Enabled = this.chart.Personalize.Enabled;
				command = commands.GetCommandFromIndex(10);
				// The title command is enabled only if titles may change and there is no title yet
				// or the first title is not rich text.
				command.Enabled = (this.chart.IsChangeAllowed(AllowChanges.Titles) && (this.chart.Titles.Count == 0 || !this.chart.Titles[0].RichText));
				command = commands.GetCommandFromIndex(97);
				((DravoTec.WinForms.Internal.ICommand)command).State = DravoTec.WinForms.Internal.CommandStates.Enabled | DravoTec.WinForms.Internal.CommandStates.Visible;
				command = commands.GetCommandFromIndex(98);
				((DravoTec.WinForms.Internal.ICommand)command).State = DravoTec.WinForms.Internal.CommandStates.Enabled | DravoTec.WinForms.Internal.CommandStates.Visible;
			}
			if ((flags & DravoTec.WinForms.Internal.RepaintFlags.UpdateCommandsAxis) != DravoTec.WinForms.Internal.RepaintFlags.None)
			{
				this.UpdateAxisCommands(commands, true);
				this.UpdateAxisCommands(commands, false);
				// The compaction choice is shown only when X-axis labels are dates. The checked
				// item is the first step at or above CompactedBy. For example, 10 selects 30 at
				// index 3 and checks index 122. A value above 365 never breaks the loop, so index
				// 119 stays selected.
				if (this.chart.AxisX.LabelsFormat.IsDate)
				{
					double compactedBy = this.chart.Data.CompactedBy;
					int selected = 0;
					for (int i = 0; i < this.compactSteps.Length; i++)
					{
						if (this.compactSteps[i] >= compactedBy)
						{
							selected = i;
							break;
						}
					}
					command = commands.GetCommandFromIndex(119 + selected);
					command.Checked = true;
				}
			}
			if ((flags & DravoTec.WinForms.Internal.RepaintFlags.UpdateCommandsView) != DravoTec.WinForms.Internal.RepaintFlags.None)
			{
				bool enabled3D = this.chart.View3D.Enabled;
				command = commands.GetCommandFromIndex(5);
				command.Checked = enabled3D;
				command.Enabled = ((this.ambient.GlobalAttributes.typeProp & DravoTec.WinForms.Internal.GalleryProp.No3D) == 0L && this.chart.IsChangeAllowed(AllowChanges.View3D));
				// Rotation needs 3D on, the Rotate permission, and a gallery with neither No3D nor
				// No3DView. Indexes 80 and 79 are further limited to charts that are already
				// rotated.
				bool canRotate = enabled3D && this.chart.IsChangeAllowed(AllowChanges.Rotate) && (this.ambient.GlobalAttributes.typeProp & (DravoTec.WinForms.Internal.GalleryProp.No3D | DravoTec.WinForms.Internal.GalleryProp.No3DView)) == 0L;
				command = commands.GetCommandFromIndex(81);
				command.Enabled = canRotate;
				command.Checked = this.chart.View3D.Rotated;
				canRotate &= this.chart.View3D.Rotated;
				command = commands.GetCommandFromIndex(80);
				command.Enabled = canRotate;
				command = commands.GetCommandFromIndex(79);
				command.Enabled = canRotate;
				command = commands.GetCommandFromIndex(7);
				command.Checked = this.chart.View3D.Cluster;
				// Cluster can be toggled only in 3D, and only when the gallery neither forces nor
				// forbids clustering.
				command.Enabled = (enabled3D && (this.ambient.GlobalAttributes.typeProp & (DravoTec.WinForms.Internal.GalleryProp.MustCluster | DravoTec.WinForms.Internal.GalleryProp.NoCluster)) == 0L);
			}
			// Zoom depends on both gallery and view state, so either the View flag or the Global
			// flag refreshes it. It is disabled while the 3D view is rotated.
			if ((flags & (DravoTec.WinForms.Internal.RepaintFlags.UpdateCommandsView | DravoTec.WinForms.Internal.RepaintFlags.UpdateCommandsGlobal)) != DravoTec.WinForms.Internal.RepaintFlags.None)
			{
				command = commands.GetCommandFromIndex(8);
				command.Enabled = ((axisEnabled || (this.ambient.GlobalAttributes.typeProp & DravoTec.WinForms.Internal.GalleryProp.ForcesZoom) != 0L) && !this.chart.View3D.Rotated);
				command.Checked = this.chart.Zoom;
			}
		}

		/// <summary>
		/// Returns true when the command was fully handled here. Notifications other than Execute
		/// return false with changed cleared. They still reach ExecuteCommand, which answers the
		/// palette selector's size and count queries, and no change is reported for them.
		/// </summary>
		internal bool RouteCommand(DravoTec.WinForms.Internal.CommandsEventArgs args, out bool changed)
		{
			changed = true;
			if (args.nNotify != DravoTec.WinForms.Internal.CommandEventNotify.Execute)
			{
				changed = false;
				return false;
			}
			if (this.Suppressed)
			{
				this.chart.ReleaseHighlight(false);
				this.Suppressed = false;
			}
			// IDs below 29440 go to the user command handler and always count as handled. IDs from
			// 29440 to 30207 go to the internal handler, which can claim them by setting Handled.
			// Anything left over makes sure personalization defaults exist before falling through.
			if (args.nID <= 30207)
			{
				CommandUIEventArgs uiArgs = new CommandUIEventArgs(args.nID, args.nID2, args.uiObject);
				if (args.nID < 29440)
				{
					this.chart.OnUserCommand(uiArgs);
					return true;
				}
				this.chart.OnInternalCommand(uiArgs);
				if (uiArgs.Handled)
				{
					return true;
				}
			}
			this.chart.EnsurePersonalizeDefaults();
			return false;
		}

		/// <summary>
		/// A UI object other than the draw window gets the command first. It must set bContinue to
		/// true to let the chart's own handling run afterwards. changed starts true from
		/// RouteCommand and each handler may clear it.
		/// </summary>
		internal void OnCommandEvent(object sender, DravoTec.WinForms.Internal.CommandsEventArgs args)
		{
			bool changed;
			DravoTec.WinForms.Internal.IUIObject target = args.uiObject;
			if (this.RouteCommand(args, out changed))
			{
				return;
			}
			if (target != null && target != (object)this.chart.DrawWindow)
			{
				args.bContinue = false;
				target.OnCommandEvent(sender, args, ref changed);
				if (args.bContinue)
				{
					this.ExecuteCommand(sender, args, ref changed);
				}
			}
			else
			{
				this.ExecuteCommand(sender, args, ref changed);
			}
			if (changed)
			{
				this.chart.RaiseChangedByUser();
			}
		}

		/// <summary>
		/// nID2 carries the command's parameter, such as an offset within a group, a palette index
		/// or a compaction index.
		/// </summary>
		internal void ExecuteCommand(object sender, DravoTec.WinForms.Internal.CommandsEventArgs args, ref bool changed)
		{
			CommandId id = (CommandId)args.nID;
			int value = args.nID2;
			switch (id)
			{
			case CommandId.Line:
				// The parameter is an offset added to 29481 to form the gallery value applied to
				// all series.
				this.chart.SetSeriesGallery(-1, 29481 + value);
				return;
			case CommandId.Gallery:
				if (args.nNotify != DravoTec.WinForms.Internal.CommandEventNotify.Execute)
				{
					return;
				}
				this.chart.SetSeriesGallery(-1, value);
				return;
			case CommandId.StackedNo:
				this.chart.AllSeries.Stacked = (Stacked)value;
				return;
			case CommandId.AxesNone:
				this.chart.AxesStyle = (AxesStyle)value;
				return;
			case CommandId.FillModeSolid:
				this.chart.AllSeries.FillMode = (FillMode)value;
				return;
			// Save clears changed because saving leaves the chart as it is; Load and
			// RestoreDefault keep it set.
			case CommandId.LoadPersonalized:
				this.chart.Personalize.Load();
				return;
			case CommandId.SavePersonalized:
				this.chart.Personalize.Save();
				changed = false;
				return;
			case CommandId.RestoreDefaults:
				this.chart.Personalize.RestoreDefault();
				return;
			case CommandId.Antialiasing:
				this.chart.Antialiasing = !this.chart.Antialiasing;
				return;
			// Handles three notifications for one command. Execute applies the palette at index
			// value. QuerySize reports one row as wide as the number of palettes. QueryCount
			// returns the palette count in nID2.
			case CommandId.PaletteSelector:
			{
				string[] paletteNames = ((DravoTec.WinForms.Internal.IContainerX)this.chart).PaletteNames;
				DravoTec.WinForms.Internal.CommandEventNotify notify = args.nNotify;
				if (notify == DravoTec.WinForms.Internal.CommandEventNotify.Execute)
				{
					this.chart.Palette = paletteNames[value];
				}
				else if (notify == DravoTec.WinForms.Internal.CommandEventNotify.QuerySize)
				{
					args.size = new System.Drawing.Size(paletteNames.Length, 1);
				}
				else if (notify == DravoTec.WinForms.Internal.CommandEventNotify.QueryCount)
				{
					args.nID2 = paletteNames.Length;
				}
				return;
			}
			// Shift held turns the step negative. The angle is written back without wrapping, and
			// View3D receives the raw sum.
			case CommandId.RotateY:
			{
				int angle = this.chart.View3D.AngleY;
				if (!this.IsShiftPressed())
				{
					angle += RotationStep;
				}
				else
				{
					angle -= RotationStep;
				}
				this.chart.View3D.AngleY = angle;
				return;
			}
			// Angles between 90 and 270 are skipped. Going up, exactly 90 jumps to 270; going
			// down, exactly 270 jumps to 90. For example, 75, 90, 270, 285 going up, and the same
			// in reverse with Shift.
			case CommandId.RotateX:
			{
				int angle = this.chart.View3D.AngleX;
				if (!this.IsShiftPressed())
				{
					if (angle == 90)
					{
						angle = 270;
					}
					else
					{
						angle += RotationStep;
					}
				}
				else
				{
					if (angle == 270)
					{
						angle = 90;
					}
					else
					{
						angle -= RotationStep;
					}
				}
				this.chart.View3D.AngleX = angle;
				return;
			}
			case CommandId.View3D:
				this.chart.View3D.Rotated = !this.chart.View3D.Rotated;
				return;
			case CommandId.Show3D:
				this.chart.View3D.Enabled = !this.chart.View3D.Enabled;
				return;
			case CommandId.Color:
				if (args.nNotify != DravoTec.WinForms.Internal.CommandEventNotify.Execute)
				{
					return;
				}
				this.chart.BackColor = this.ambient.GetPaletteColor(value);
				return;
			// Y-axis commands are passed to the Y axis unchanged.
			case CommandId.AxisGrid:
			case CommandId.AxisInterlaced:
			case CommandId.AxisVisible:
			case CommandId.AxisShowLabels:
			case CommandId.AxisVertical:
			case CommandId.Axis2Levels:
				((DravoTec.WinForms.Internal.IUIObject)this.chart.AxisY).OnCommandEvent(sender, args, ref changed);
				return;
			case CommandId.AxisXGrid:
			case CommandId.AxisXInterlaced:
			case CommandId.AxisXVisible:
			case CommandId.AxisXShowLabels:
			case CommandId.AxisXVertical:
			case CommandId.AxisX2Levels:
				// Subtracts 6 from the ID before the X axis handles the command.
				args.nID = (int)id - 29529 + 29523;
				((DravoTec.WinForms.Internal.IUIObject)this.chart.AxisX).OnCommandEvent(sender, args, ref changed);
				return;
			case CommandId.ToolBar:
				this.chart.ToolBar.Visible = !this.chart.ToolBar.Visible;
				return;
			case CommandId.MenuBar:
				this.chart.MenuBar.Visible = !this.chart.MenuBar.Visible;
				return;
			case CommandId.Cluster:
				this.chart.View3D.Cluster = !this.chart.View3D.Cluster;
				return;
			case CommandId.Zoom:
				this.chart.Zoom = !this.chart.Zoom;
				return;
			case CommandId.Zoom100:
				this.chart.Zoom = false;
				return;
			case CommandId.Zoom150:
				this.chart.ZoomToPercentage(150);
				return;
			case CommandId.Zoom200:
				this.chart.ZoomToPercentage(200);
				return;
			case CommandId.Zoom400:
				this.chart.ZoomToPercentage(400);
				return;
			// value 0 undoes compaction; any other value compacts by that step. For example, value
			// 2 compacts by 7.0.
			case CommandId.CompactNone:
				if (value == 0)
				{
					this.chart.Data.UndoCompact();
				}
				else
				{
					this.chart.Data.Compact(this.compactSteps[value]);
				}
				return;
			case CommandId.DataGrid:
				this.chart.DataGrid.Visible = !this.chart.DataGrid.Visible;
				return;
			case CommandId.PointLabels:
				this.chart.AllSeries.PointLabels.Visible = !this.chart.AllSeries.PointLabels.Visible;
				return;
			case CommandId.LegendBox:
				this.chart.LegendBox.Visible = !this.chart.LegendBox.Visible;
				return;
			default:
				this.ExecuteGeneralCommand(args, ref changed);
				return;
			}
		}

		/// <summary>
		/// Only palette-selector items get a custom size: 90 by 20 logical units, scaled to the
		/// screen.
		/// </summary>
		internal void OnMeasureItem(object sender, DravoTec.WinForms.Internal.MeasureItemCmdEventArgs args)
		{
			CommandId id = (CommandId)args.Index;
			if (id != CommandId.PaletteSelector)
			{
				return;
			}
			args.ItemWidth = DravoTec.WinForms.Internal.ScaleInfoBase.LogicalToScreen(90);
			args.ItemHeight = DravoTec.WinForms.Internal.ScaleInfoBase.LogicalToScreen(20);
		}

		private void HookDrawItem(DravoTec.WinForms.Internal.ICommandCollection commands)
		{
			commands.DrawItem += new DravoTec.WinForms.Internal.DrawItemCmdEventHandler(this.OnDrawItem);
		}

		private bool IsShiftPressed()
		{
			return (Control.ModifierKeys & Keys.Shift) != Keys.None;
		}

		/// <summary>
		/// Covers commands ExecuteCommand does not match. Commands that only print, export or open
		/// a dialog without changing the chart clear changed. Permission and printer errors are
		/// turned into message boxes instead of being thrown on.
		/// </summary>
		private void ExecuteGeneralCommand(DravoTec.WinForms.Internal.CommandsEventArgs args, ref bool changed)
		{
			CommandId id = (CommandId)args.nID;
			switch (id)
			{
			case CommandId.FirstPredefined:
				this.ImportFile();
				return;
			case CommandId.ExportFile:
				changed = false;
				this.ExportFile();
				return;
			case CommandId.Print:
				changed = false;
				try
				{
					this.chart.Printer.Print();
				}
				catch (SecurityException ex)
				{
					this.ShowPermissionError(ex);
				}
				catch (InvalidPrinterException ex)
				{
					this.chart.ShowErrorMessage(ex.Message, null);
				}
				return;
			case CommandId.PrintDialog:
				changed = false;
				try
				{
					this.chart.Printer.PrintDialog();
				}
				catch (SecurityException ex)
				{
					this.ShowPermissionError(ex);
				}
				return;
			// Unlike the other print commands, page setup leaves changed set.
			case CommandId.PageSetup:
				try
				{
					this.chart.Printer.PageSetup();
				}
				catch (InvalidPrinterException ex)
				{
					this.chart.ShowErrorMessage(ex.Message, null);
				}
				return;
			case CommandId.PrintPreview:
				changed = false;
				try
				{
					this.chart.Printer.PrintPreview();
				}
				catch (InvalidPrinterException ex)
				{
					this.chart.ShowErrorMessage(ex.Message, null);
				}
				return;
			// Rotate and Options both open the properties dialog at page 0.
			case CommandId.Rotate:
			case CommandId.Options:
				changed = false;
				((DravoTec.WinForms.Internal.IAmbient)this.chart).ShowPropertiesDialog(null, 0);
				return;
			case CommandId.EditTitle:
				changed = false;
				// Adds an empty title first, so there is always a first title to edit.
				if (this.chart.Titles.Count == 0)
				{
					this.chart.Titles.Add(new TitleDockable());
				}
				this.chart.Titles[0].BeginEdit();
				return;
			case CommandId.ExportBitmap:
				changed = false;
				try
				{
					this.chart.Export(FileFormat.Bitmap);
				}
				catch (SecurityException ex)
				{
					this.ShowPermissionError(ex);
				}
				return;
			case CommandId.ExportMetafile:
				changed = false;
				try
				{
					this.chart.Export(FileFormat.Metafile);
				}
				catch (SecurityException)
				{
					try
					{
						this.chart.Export(FileFormat.Bitmap);
					}
					catch (SecurityException ex)
					{
						this.ShowPermissionError(ex);
					}
				}
				return;
			case CommandId.ExportData:
				changed = false;
				try
				{
					this.chart.Export(FileFormat.Text);
				}
				catch (SecurityException ex)
				{
					this.ShowPermissionError(ex);
				}
				return;
			case CommandId.Font:
				// ChooseFont decides through ref whether a change is reported.
				this.chart.Font = ChartUtils.ChooseFont(this.chart.Font, ref changed);
				return;
			case CommandId.AxesOptionsDialog:
				// The change counts only when the axes dialog (page 2) returns true.
				if (!((DravoTec.WinForms.Internal.IAmbient)this.chart).ShowPropertiesDialog(null, 2))
				{
					changed = false;
				}
				return;
			default:
				return;
			}
		}

		/// <summary>
		/// Shows only the NoPermission table text; the exception itself is not displayed.
		/// </summary>
		internal void ShowPermissionError(Exception error)
		{
			this.chart.ShowErrorMessage(this.ambient.GetStringFromTable("NoPermission"), null);
		}

		/// <summary>
		/// Routes the four colour commands to swatch drawing and the palette selector to palette
		/// samples. Other items are left to default drawing.
		/// </summary>
		internal void OnDrawItem(object sender, DravoTec.WinForms.Internal.DrawItemCmdEventArgs args)
		{
			CommandId id = (CommandId)args.Index;
			switch (id)
			{
			case CommandId.Color:
			case CommandId.TextColor:
			case CommandId.ColorCombo:
			case CommandId.ColorSelector:
				this.DrawColorItem(args, id);
				return;
			case CommandId.PaletteSelector:
				this.DrawPaletteItem(args);
				return;
			}
		}

		/// <summary>
		/// A negative SubIndex falls back to palette colour 0. Every swatch except ColorCombo is
		/// squared to the item height, then shrunk by 3 logical units on each side. A disabled item
		/// gets a transparent fill and a grey border.
		/// </summary>
		internal void DrawColorItem(DravoTec.WinForms.Internal.DrawItemCmdEventArgs args, CommandId id)
		{
			Rectangle bounds = args.Bounds;
			int subIndex = args.SubIndex;
			Color color = this.ambient.GetPaletteColor(subIndex < 0 ? 0 : subIndex);
			DravoTec.WinForms.Internal.IUIObject selection = this.chart.DrawWindow.GetSelectedObject();
			if (id != CommandId.ColorCombo)
			{
				bounds.Width = bounds.Height;
			}
			int inflate = -DravoTec.WinForms.Internal.ScaleInfoBase.LogicalToScreen(3);
			bounds.Inflate(inflate, inflate);
			bool disabled = (args.State & DravoTec.WinForms.Internal.DrawItemCmdState.Disabled) != DravoTec.WinForms.Internal.DrawItemCmdState.None;
			if (disabled)
			{
				color = Color.Transparent;
			}
			else if ((args.State & DravoTec.WinForms.Internal.DrawItemCmdState.ComboBoxEdit) != DravoTec.WinForms.Internal.DrawItemCmdState.None)
			{
				if (id == CommandId.Color)
				{
					// With nothing selected (the background's menu) Color is the chart's back colour.
					color = selection == null ? this.chart.BackColor : (Color)selection.GetValue(DravoTec.WinForms.Internal.UIValue.Color);
				}
				else if (id == CommandId.TextColor)
				{
					color = (Color)selection.GetValue(DravoTec.WinForms.Internal.UIValue.TextColor);
				}
				else if (subIndex < 0)
				{
					color = Color.FromArgb(args.Param);
				}
			}
			Pen pen;
			if (disabled)
			{
				pen = SystemPens.ControlDark;
			}
			else
			{
				pen = new Pen(SystemColors.InactiveBorder);
			}
			Brush brush = new SolidBrush(color);
			args.Graphics.FillRectangle(brush, bounds);
			args.Graphics.DrawRectangle(pen, bounds);
			// Only the pen made here is disposed; the shared SystemPens pen must not be disposed.
			if (!disabled)
			{
				pen.Dispose();
			}
			brush.Dispose();
		}

		/// <summary>
		/// Nothing is drawn in the edit area. List items draw the sample for the palette name at
		/// SubIndex, highlighted when selected.
		/// </summary>
		internal void DrawPaletteItem(DravoTec.WinForms.Internal.DrawItemCmdEventArgs args)
		{
			if ((args.State & DravoTec.WinForms.Internal.DrawItemCmdState.ComboBoxEdit) != DravoTec.WinForms.Internal.DrawItemCmdState.None)
			{
				return;
			}
			ChartUtils.DrawPaletteSample(args.Graphics, args.Bounds, ((DravoTec.WinForms.Internal.IContainerX)this.chart).PaletteNames[args.SubIndex], (args.State & DravoTec.WinForms.Internal.DrawItemCmdState.Selected) != DravoTec.WinForms.Internal.DrawItemCmdState.None);
		}

		/// <summary>
		/// FilterIndex counts from 1, so index minus 1 picks the format. The array must list
		/// formats in the same order as the ImportFilter string. Any read failure shows ErrRead
		/// with the exception message, and the stream is closed afterwards either way.
		/// </summary>
		internal void ImportFile()
		{
			OpenFileDialog dialog = new OpenFileDialog();
			dialog.Filter = this.ambient.GetStringFromTable("ImportFilter");
			if (dialog.ShowDialog() == DialogResult.OK)
			{
				FileFormat[] formats = new FileFormat[]
				{
					default(FileFormat),
					FileFormat.Text,
					FileFormat.Xml
				};
				Stream stream = dialog.OpenFile();
				try
				{
					this.chart.Import(formats[dialog.FilterIndex - 1], stream);
				}
				catch (Exception ex)
				{
					this.chart.ShowErrorMessage(this.ambient.GetStringFromTable("ErrRead"), ex.Message);
				}
				stream.Close();
			}
		}

		/// <summary>
		/// Works like ImportFile, with five formats in ExportFilter order and ErrWrite for
		/// failures.
		/// </summary>
		internal void ExportFile()
		{
			SaveFileDialog dialog = new SaveFileDialog();
			dialog.Filter = this.ambient.GetStringFromTable("ExportFilter");
			if (dialog.ShowDialog() == DialogResult.OK)
			{
				FileFormat[] formats = new FileFormat[]
				{
					default(FileFormat),
					FileFormat.Text,
					FileFormat.Xml,
					FileFormat.Bitmap,
					FileFormat.Metafile
				};
				Stream stream = dialog.OpenFile();
				try
				{
					this.chart.Export(formats[dialog.FilterIndex - 1], stream);
				}
				catch (Exception ex)
				{
					this.chart.ShowErrorMessage(this.ambient.GetStringFromTable("ErrWrite"), ex.Message);
				}
				stream.Close();
			}
		}
	}
}
