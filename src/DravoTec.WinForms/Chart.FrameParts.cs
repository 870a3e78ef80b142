/*
 * Exposes the chart's palette, toolbars, legend, data grid, extensions, border and background, and
 * moves them to or from an IPersistBase. Each of the three Serialize methods handles one group:
 * isSaving picks the direction, and slice picks a partial exchange by name over a whole-object
 * exchange. The bar properties create their bar on first read and register it with AddDockableBar,
 * while a sliced load instead docks whatever bars come back from persistence. After a layout load,
 * commands are rebuilt and copied to both bars, so the bars must be read before that step.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Runtime.Serialization;
using System.Windows.Forms;
using DravoTec.WinForms.Adornments;
using DravoTec.WinForms.Internal;

namespace DravoTec.WinForms
{
	/// <summary>
	/// Use the Chart control to display charts and graphs.
	/// </summary>
	public partial class Chart : System.Windows.Forms.Control, System.Runtime.Serialization.IDeserializationCallback, DravoTec.WinForms.Internal.IFrameClient, DravoTec.WinForms.Internal.IAdornmentHost, DravoTec.WinForms.Internal.IContainerX, DravoTec.WinForms.Internal.IDualData, DravoTec.WinForms.Internal.IDataAmbient, DravoTec.WinForms.Internal.IPaintDCHost, DravoTec.WinForms.Internal.IPersistable, System.Runtime.Serialization.ISerializable, System.ComponentModel.ISupportInitialize, IChartControl
	{
		/// <summary>
		/// Gets or sets a string specifying the palette to use.
		/// </summary>
		public string Palette
		{
			get
			{
				return chartPalette.Name;
			}
			set
			{
				// Setting the property replaces the palette with one built from the given name, so
				// the getter then returns that name.
				chartPalette = new Palette(value);
			}
		}

		/// <summary>
		/// When slice is false, the whole Palette object goes through persist, and on load a fresh
		/// default Palette is made first so persist has an instance to fill. When slice is true,
		/// only the name is exchanged.
		/// </summary>
		private void SerializePalette(bool isSaving, IPersistBase persist, bool slice)
		{
			string name;
			if (!slice)
			{
				if (!isSaving)
				{
					chartPalette = new Palette();
				}

				chartPalette = (Palette)persist.Serialize("Palette", chartPalette, null, ObjFlags.None);
				return;
			}

			name = chartPalette.Name;
			// A sliced save leaves out a "Default" palette, and a null name read back on load
			// becomes "Default", so both directions agree on that case.
			if (isSaving && name == "Default")
			{
				return;
			}

			persist.Serialize("Palette", ref name);
			if (!isSaving)
			{
				if (name == null)
				{
					name = "Default";
				}

				chartPalette = new Palette(name);
			}
		}

		/// <summary>
		/// On save, the collection is written as it is. A sliced load into existing extensions
		/// routes object creation through the collection's HandleCreateObject, hands it persist's
		/// previous callback, and restores that callback afterwards.
		/// </summary>
		private void SerializeExtensions(bool isSaving, IPersistBase persist, bool slice)
		{
			if (isSaving)
			{
				persist.Serialize("Extensions", extensionItems, "ExtensionCollection", ObjFlags.None);
				return;
			}

			EventHandler createObjectDelegate = null;
			bool delegateReplaced = false;
			if (slice && extensionItems != null)
			{
				createObjectDelegate = persist.CreateObjectDelegate;
				delegateReplaced = true;

				extensionItems.CreateObjectDelegate = createObjectDelegate;

				persist.CreateObjectDelegate = new EventHandler(extensionItems.HandleCreateObject);
			}
			else
			{
				// Any other load replaces the whole extension set, so the current extensions are
				// released first (the parts read before this point stay as loaded).
				ApplyUpdateFlags(ChartRegion.l);
			}

			extensionItems = (ExtensionCollection)persist.Serialize("Extensions", extensionItems, "ExtensionCollection", ObjFlags.None);
			// A flag is used instead of a null check on the saved callback, because that callback
			// may itself be null and must still be put back.
			if (delegateReplaced)
			{
				persist.CreateObjectDelegate = createObjectDelegate;
			}
		}

		/// <summary>
		/// The non-sliced path also exchanges the command collection and the whole frame. The
		/// sliced path exchanges only the four bars plus the border and background adornments.
		/// </summary>
		private void SerializeLayout(bool isSaving, IPersistBase persist, bool slice)
		{
			IAdornment adornment;
			if (!slice)
			{
				CommandCollection tmp = commands;
				commands = (CommandCollection)persist.Serialize(null, commands, "CommandCollection", ObjFlags.None);
				// The second argument is true only when persist returned a different command
				// collection instance than the one held before.
				if (!isSaving && commands != null)
				{
					UpdateCommands(true, tmp != commands, true);
				}
			}

			mainToolBar = (ToolBar)persist.Serialize("ToolBar", mainToolBar, "ToolBar", ObjFlags.None);
			secondaryToolBar = (ToolBar)persist.Serialize("MenuBar", secondaryToolBar, "ToolBar", ObjFlags.None);
			legend = (LegendBox)persist.Serialize("LegendBox", legend, "LegendBox", ObjFlags.None);
			dataGrid = (DataGrid)persist.Serialize("DataGrid", dataGrid, "DataGrid", ObjFlags.None);

			if (slice)
			{
				if (isSaving)
				{
					persist.Serialize("Border", this.frame.Border, null, ObjFlags.NotNone);
					persist.Serialize("Background", this.frame.Background, null, ObjFlags.NotNone);
					return;
				}

				adornment = (IAdornment)persist.Serialize("Border", this.frame.Border, null, ObjFlags.NotNone);
				// During a Slicing1 load, a null border read back keeps the current border.
				// Without that flag, null is assigned and the border is cleared.
				if (adornment != null || (persist.Flags & PersFlags.Slicing1) == PersFlags.None)
				{
					this.frame.Border = adornment;
				}

				adornment = (IAdornment)persist.Serialize("Background", this.frame.Background, null, ObjFlags.NotNone);
				if (adornment != null || (persist.Flags & PersFlags.Slicing1) == PersFlags.None)
				{
					this.frame.Background = adornment;
				}

				// Bars read by a slice may have no frame yet. DockBar attaches those and leaves
				// framed ones registered once.
				this.DockBar(mainToolBar);
				this.DockBar(secondaryToolBar);
				this.DockBar(legend);
				this.DockBar(dataGrid);
			}
			else
			{
				if (!isSaving)
				{
					// A whole load resets the frame before persist fills it.
					ResetFrame(false);
				}

				frame = (DockableFrame)persist.Serialize(null, frame, null, ObjFlags.None);
			}

			if (!isSaving)
			{
				// This runs after all bars are read, so both bars get the rebuilt commands. The
				// true flag gives the menu bar the compact list.
				UpdateCommands(false, false, false);
				ChartCommands.Copy2ToolBar(commands, mainToolBar, false, InteractiveImage);
				ChartCommands.Copy2ToolBar(commands, secondaryToolBar, true, InteractiveImage);
			}
		}

		/// <summary>
		/// Gets the toolbar of the chart.
		/// </summary>
		public ToolBar ToolBar
		{
			get
			{
				if (mainToolBar == null)
				{
					// The commands are built first: extensions add their buttons to this bar while
					// they are built, and the bar must have the chart's commands by then.
					UpdateCommands(false, false, false);
					if (mainToolBar == null)
					{
						mainToolBar = new ToolBar(this);
						AddDockableBar(mainToolBar);
						ChartCommands.Copy2ToolBar(commands, mainToolBar, false, InteractiveImage);
					}
				}
				return mainToolBar;
			}
		}

		/// <summary>
		/// Gets the menu bar of the chart.
		/// </summary>
		public ToolBar MenuBar
		{
			get
			{
				if (secondaryToolBar == null)
				{
					secondaryToolBar = new ToolBar(this);
					AddDockableBar(secondaryToolBar);
					UpdateCommands(false, false, false);
					// The menu bar takes the compact list (File, Copy, View, Chart, Tools), as after a load,
					// shown as text (NoGlyphs: its buttons open top menus).
					secondaryToolBar.ShowImages = false;
					ChartCommands.Copy2ToolBar(commands, secondaryToolBar, true, InteractiveImage);
				}
				return secondaryToolBar;
			}
		}

		/// <summary>
		/// Legend Box properties
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public LegendBox LegendBox
		{
			get
			{
				if (legend == null)
				{
					legend = new LegendBox(this);
					AddDockableBar(legend);
				}
				return legend;
			}
		}

		/// <summary>
		/// Data grid properties
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public DataGrid DataGrid
		{
			get
			{
				if (dataGrid == null)
				{
					dataGrid = new DataGrid(this);
					AddDockableBar(dataGrid);
				}
				return dataGrid;
			}
		}

		/// <summary>
		/// Gets the collection of extensions.
		/// </summary>
		public ExtensionCollection Extensions
		{
			// The collection is created lazily on first read and bound to this chart.
			get
			{
				if (extensionItems == null)
					extensionItems = new ExtensionCollection(this);
				return extensionItems;
			}
		}

		/// <summary>
		/// A null bar is ignored. A bar that already has a frame only has Visible assigned its own
		/// value, so it is never added twice here.
		/// </summary>
		private void DockBar(IDockableBar bar)
		{
			if (bar != null)
			{
				if (bar.Frame != null)
				{
					bar.Visible = bar.Visible;
				}
				else
				{
					AddDockableBar(bar);
				}
			}
		}

		/// <summary>
		/// Strips the code from every series and point attribute set and from the global multi-flag
		/// mask. It then returns true only when neither set exists and conditional attributes are
		/// absent or empty. If either set exists, it returns false even after the removal.
		/// </summary>
		internal bool TryClearAttribute(AttributeCode code)
		{
			if (seriesAttributes != null)
			{
				seriesAttributes.RemoveAttributeFromAll(code);
			}

			if (pointAttributes != null)
			{
				pointAttributes.RemoveAttributeFromAll(code);
			}

			// ANDing with the complement of the code's flag clears that one bit and leaves the
			// others unchanged.
			globalAttributes.MultiMask &= ~AttributesBase.AttributeCodeToMultiFlag(code);

			if (pointAttributes != null || seriesAttributes != null)
			{
				return false;
			}

			return conditionalAttributes == null || conditionalAttributes.Count == 0;
		}

		/// <summary>
		/// Border appearance
		/// </summary>
		public Adornments.IBorderAdornment Border
		{
			get
			{
				// The cast throws InvalidCastException if the frame's border adornment does not
				// implement IBorderAdornment.
				return (Adornments.IBorderAdornment)frame.Border;
			}
			set
			{
				SetBorder((IAdornment)value);
			}
		}

		/// <summary>
		/// Background appearance
		/// </summary>
		public Adornments.IBackgroundAdornment Background
		{
			get
			{
				return (Adornments.IBackgroundAdornment)frame.Background;
			}
			set
			{
				SetBackground(value);
			}
		}

		/// <summary>
		/// Gathers axes pane by pane in pane order, then appends axesX when asked. With no panes
		/// and includeAxesX false, the result is an empty array.
		/// </summary>
		internal Axis[] GetAllAxes(bool includeAxesX)
		{
			ArrayList list = new ArrayList();
			foreach (Pane pane in panes)
			{
			    list.AddRange(pane.Axes);
			}

			if (includeAxesX)
			{
			    list.AddRange(axesX);
			}
            // ToArray with typeof(Axis) throws if any collected element is not an Axis.
            return (Axis[])list.ToArray(typeof(Axis));
		}
	}
}
