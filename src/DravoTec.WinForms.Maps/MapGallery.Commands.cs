/*
 * Builds and manages the map gallery's commands: their text, the toolbar buttons, the context menu
 * and what the map does when one of them fires. InitializeCommands reserves a block of seven
 * command IDs from the chart's collection and stores its first ID in firstCommand. All later code
 * finds its commands as offsets from that ID, and firstCommand being 0 means no block is reserved.
 * AddToolBarItems hooks OnInternalCommand and appends the detail buttons; UnhookCommands and
 * RemoveToolBarItems take them off again. The file also holds the string-table lookup, the
 * alternate text color, and the code that decides whether elements and labels need refreshing.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.Reflection;
using System.Resources;
using DravoTec.WinForms.Annotation;
#nullable disable
namespace DravoTec.WinForms.Maps;

public partial class MapGallery : Internal.IGalleryTypeEx, Internal.IScrollBarContainer, Internal.IGalleryTypeHitTest, Internal.IPersistable
{
    [NotifyParentProperty(true)][Browsable(false)][DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    internal Color RegionAlternateTextColor
    {
        // The first read with an empty color and an Ambient present fills backColor from the
        // ambient form-area text color. That value is then cached, so later changes to the ambient
        // color are not picked up.
        get
        {
            if (backColor.IsEmpty && Ambient != null)
            {
                backColor = ((Internal.IAmbientDisplay)Ambient).GetElementColor(Internal.ElementColor.FormAreaText);
            }
            return backColor;
        }
        set
        {
            // A set marks the attributes as changed so RefreshElements reports a change, and asks
            // the ambient host to repaint.
            backColor = value;
            attributesChanged = true;
            Repaint(Internal.RepaintFlags.DisplayDirty);
        }
    }

    /// <summary>
    /// Read on every use, so the string table loads for whatever UI culture is current when it is
    /// first needed.
    /// </summary>
    private CultureInfo CultureResource => CultureInfo.CurrentUICulture;

    [EditorBrowsable(EditorBrowsableState.Never)]
    public bool ShouldSerializeRegionAlternateTextColor()
    {
        // Serialized only when a color is set and it differs from the ambient default; with no
        // Ambient there is no default, so a set color is serialized.
        if (!backColor.IsEmpty)
        {
            return Ambient == null || !backColor.Equals(((Internal.IAmbientDisplay)Ambient).GetElementColor(Internal.ElementColor.FormAreaText));
        }
        return false;
    }

    private static string GetResourceName(string name)
    {
        // Resource names are qualified with Map's namespace, so "StringTable" becomes that
        // namespace plus ".StringTable".
        return typeof(Map).Namespace + "." + name;
    }

    private static ResourceManager CreateResourceManager(string name, Type usingResourceSet)
    {
        return new ResourceManager(GetResourceName(name), Assembly.GetExecutingAssembly(), usingResourceSet);
    }

    private ResourceSet LoadResourceSet(string name, Type usingResourceSet)
    {
        ResourceManager resourceManager = CreateResourceManager(name, usingResourceSet);
        // With tryParents true, a culture without its own resources falls back through its parent
        // cultures to the neutral resources.
        return resourceManager.GetResourceSet(CultureResource, createIfNotExists: true, tryParents: true);
    }

    private void EnsureStringTable()
    {
        if (resourceSet == null)
        {
            resourceSet = LoadResourceSet("StringTable", null);
        }
    }

    /// <summary>
    /// The table loads once, on the first lookup, and stays cached in resourceSet.
    /// ResourceSet.GetString returns null for a key that is not in it.
    /// </summary>
    internal string GetText(string key)
    {
        if (resourceSet == null)
        {
            EnsureStringTable();
        }
        return resourceSet.GetString(key);
    }

    private Bitmap LoadBitmap(string resource)
    {
        // Bitmap(Type, string) reads a manifest resource from the runtime type's assembly, with
        // the name scoped to that type's namespace.
        return new Bitmap(GetType(), resource);
    }

    internal int GetCommandId(MapCommandId commandId)
    {
        // firstCommand is 0 before InitializeCommands runs and after RemoveCommands, and callers
        // then get -1. Otherwise, with firstCommand 500, an enum value of 4 gives ID 504.
        if (firstCommand == 0)
        {
            return -1;
        }
        return firstCommand + (int)commandId;
    }

    private Command AddCommand(Internal.ICommandCollection commands, out bool created, int id, string text, CommandStyles style, int imageIndex, bool isChecked)
    {
        created = true;
        return AddCommandInternal(commands, out created, id, text, style, imageIndex, isChecked, enabled: true);
    }

    /// <summary>
    /// A command already held in commandSlots with the same ID is reused, and its text, style and
    /// image are left as they are. Only a new command sets created and is stored at slot id -
    /// firstCommand, so IDs from firstCommand to firstCommand + 6 fill slots 0 to 6. Either way the
    /// command is added to the collection kept in the commands field.
    /// </summary>
    private Command AddCommandInternal(Internal.ICommandCollection commands, out bool created, int id, string text, CommandStyles style, int imageIndex, bool isChecked, bool enabled)
    {
        created = false;
        Command command = null;
        Command[] array = commandSlots;
        for (int i = 0; i < array.Length; i++)
        {
            Command existing = array[i];
            if (existing != null && existing.ID == id)
            {
                command = existing;
                break;
            }
        }
        if (command == null)
        {
            created = true;
            command = new Command(id);
            command.Text = text;
            command.Style = style;
            command.ImageIndex = imageIndex;
            command.Checked = isChecked;
            command.Enabled = enabled;
            commandSlots[id - firstCommand] = command;
        }
        this.commands.Add(command);
        return command;
    }

    internal bool InitializeCommands(CommandCollection commandCollection)
    {
        // Returns false, with nothing reserved, when there is no collection or the map is in
        // design mode.
        if (commandCollection == null)
        {
            return false;
        }
        if (map != null && map.IsDesignMode)
        {
            return false;
        }
        Internal.ICommandCollection commands = commandCollection;
        // IgnoreDirty is saved here and restored after all commands are added.
        bool ignoreDirty = commands.IgnoreDirty;
        // Seven consecutive IDs are reserved, and offsets 0 to 6 from the returned ID name the
        // map's commands.
        firstCommand = commands.ReserveCommands(7);
        this.commands = commandCollection;
        bool created = false;
        AddCommand(commands, out created, firstCommand + 1, GetText("drill_down"), CommandStyles.None, -1, isChecked: false);
        AddCommand(commands, out created, firstCommand + 2, GetText("cancel_drill_down"), CommandStyles.None, -1, isChecked: false);
        // The zoom command takes offset 0, although it is added after the two drill-down commands.
        AddCommand(commands, out created, firstCommand, GetText("zoom"), CommandStyles.None, -1, isChecked: false);
        Command detailCommand = AddCommand(commands, out created, firstCommand + 3, GetText("det_level"), CommandStyles.None, -1, isChecked: false);
        // The arrow images are appended to the collection's image list, and their indexes are
        // passed to the less-detail and more-detail commands.
        int imageIndex = this.commands.AppendImage(LoadBitmap("res.cfxmapsup_vs.png"));
        AddCommand(commands, out created, firstCommand + 4, GetText("less_det"), CommandStyles.None, imageIndex, isChecked: false);
        imageIndex = this.commands.AppendImage(LoadBitmap("res.cfxmapsdown_vs.png"));
        AddCommand(commands, out created, firstCommand + 5, GetText("more_det"), CommandStyles.None, imageIndex, isChecked: false);
        // created holds only the result of the latest AddCommand, the more-detail one. The two
        // detail commands are therefore attached to the detail-level command only when that last
        // command was newly created.
        if (detailCommand != null && created)
        {
            detailCommand.SubCommands.Add(firstCommand + 4);
            detailCommand.SubCommands.Add(firstCommand + 5);
        }
        // The command at offset 6 has no text; its sub-commands list the menu in order: drill
        // down, cancel drill-down, zoom, a -1 entry, detail level, another -1, then four fixed IDs
        // from outside the reserved block.
        Command menuCommand = AddCommand(commands, out created, firstCommand + 6, null, CommandStyles.None, -1, isChecked: false);
        if (menuCommand != null && created)
        {
            menuCommand.SubCommands.Add(firstCommand + 1);
            menuCommand.SubCommands.Add(firstCommand + 2);
            menuCommand.SubCommands.Add(firstCommand);
            menuCommand.SubCommands.Add(-1);
            menuCommand.SubCommands.Add(firstCommand + 3);
            menuCommand.SubCommands.Add(-1);
            menuCommand.SubCommands.Add(29466);
            menuCommand.SubCommands.Add(29465);
            menuCommand.SubCommands.Add(29468);
            menuCommand.SubCommands.Add(29469);
        }
        commands.IgnoreDirty = ignoreDirty;
        return true;
    }

    private void RemoveSubCommand(SubCommandCollection subCommands, Command command)
    {
        if (command == null)
        {
            return;
        }
        // Only the first matching entry is removed, and a command absent from the list changes
        // nothing.
        int index = subCommands.IndexOf(command.ID);
        if (index != -1)
        {
            subCommands.RemoveAt(index);
        }
    }

    private void RemoveCommands()
    {
        if (commands == null || map.IsDesignMode)
        {
            return;
        }
        Internal.ICommandCollection commandCollection = commands;
        // All seven reserved IDs are removed. firstCommand is then reset to 0, so GetCommandId
        // returns -1 and OnInternalCommand stops treating any ID as the map's own.
        commandCollection.Remove(firstCommand + 1);
        commandCollection.Remove(firstCommand + 2);
        commandCollection.Remove(firstCommand + 3);
        commandCollection.Remove(firstCommand + 4);
        commandCollection.Remove(firstCommand + 5);
        commandCollection.Remove(firstCommand);
        commandCollection.Remove(firstCommand + 6);
        commandCollection.IgnoreDirty = false;
        firstCommand = 0;
    }

    private bool RemoveToolBarItems()
    {
        ToolBar toolBar = map.Chart.ToolBar;
        bool dirty = ((Internal.IToolBar)toolBar).Dirty;
        int lessIndex = -1;
        int moreIndex = -1;
        // The scan stops as soon as both detail buttons are found.
        int length = toolBar.Length;
        for (int i = 0; i < length; i++)
        {
            if (toolBar[i].CommandId == firstCommand + 4)
            {
                lessIndex = i;
            }
            if (toolBar[i].CommandId == firstCommand + 5)
            {
                moreIndex = i;
            }
            if (moreIndex != -1 && lessIndex != -1)
            {
                break;
            }
        }
        // The more-detail button goes first, and lessIndex shifts down when it sat after the
        // removed item. Example: [A, B, -1, less, more] gives lessIndex 3 and moreIndex 4.
        // Removing index 4 leaves lessIndex at 3. RemoveAt(3) then drops "less", and lessIndex--
        // makes RemoveAt(2) drop the separator, leaving [A, B].
        if (moreIndex > 0)
        {
            toolBar.RemoveAt(moreIndex);
            if (moreIndex < lessIndex)
            {
                lessIndex--;
            }
        }
        if (lessIndex > 0)
        {
            if (toolBar[lessIndex - 1].CommandId == -1)
            {
                toolBar.RemoveAt(lessIndex--);
            }
            toolBar.RemoveAt(lessIndex);
        }
        ((Internal.IToolBar)toolBar).Dirty = dirty;
        return dirty;
    }

    private void AddToolBarItems()
    {
        if (map == null || map.Chart == null || map.IsDesignMode)
        {
            return;
        }
        // The handler is hooked before the dirty check, so commands are still handled when the
        // buttons are not added.
        map.Chart.InternalCommand += OnInternalCommand;
        Internal.IToolBar toolBarState = map.Chart.ToolBar;
        bool dirty = toolBarState.Dirty;
        if (dirty)
        {
            return;
        }
        ToolBar toolBar = map.Chart.ToolBar;
        int length = toolBar.Length;
        // A -1 item and the two detail buttons are appended at the end of the toolbar, in this
        // order. UnhookCommands relies on this order.
        toolBar.Insert(length, new ToolBarItem(-1));
        toolBar.Insert(length + 1, new ToolBarItem(firstCommand + 4));
        toolBar.Insert(length + 2, new ToolBarItem(firstCommand + 5));
        // Restoring the flag keeps these insertions from counting as changes to the toolbar.
        toolBarState.Dirty = dirty;
        UpdateCommandStates();
    }

    private void OnInternalCommand(object sender, CommandUIEventArgs e)
    {
        // The map's own commands are handled here, so the chart does not go on with them; the
        // menu's zoom and drill-down commands act on the region the menu was opened on.
        int offset = e.CommandId - firstCommand;
        // Only offsets from Zoom through MoreDetail count as the map's own commands, and only
        // while an ID block is reserved. e.Object is cast with as, so a menu opened off any
        // MapElement leaves element null and zoom and drill-down do nothing.
        if (firstCommand != 0 && offset >= (int)MapCommandId.Zoom && offset <= (int)MapCommandId.MoreDetail)
        {
            MapElement element = e.Object as MapElement;
            switch ((MapCommandId)offset)
            {
            case MapCommandId.LessDetail:
                DecreaseDetailLevel();
                break;
            case MapCommandId.MoreDetail:
                IncreaseDetailLevel();
                break;
            case MapCommandId.CancelDrillDown:
                NotifyDrillDown(null);
                break;
            case MapCommandId.DrillDown:
                if (element != null)
                    element.DrillDownTo();
                break;
            case MapCommandId.Zoom:
                if (element != null)
                    element.ZoomTo();
                break;
            }
            e.Handled = true;
            return;
        }
        // This ID only clears zooming, and the event is left unhandled for the chart.
        if (e.CommandId == 29554)
        {
            zooming = false;
            return;
        }
        // The rest runs only for ID 29448 while the chart's Zoom is on. It re-creates the elements
        // and drops the drill-down element.
        if (e.CommandId != 29448 || !map.Chart.Zoom)
        {
            return;
        }
        elements.ReinitializeElements();
        drillDownElement = null;
        if (withinDrillDown)
        {
            // Inside a drill-down, the map rectangle goes back to clipRectangle before the drill
            // state is reset.
            mapRectangle = clipRectangle;
            ResetDrillState();
        }
        else
        {
            // As a region's zoom ends (ClearZoom): the scroll state of the zoomed view goes too.
            ClearZoom();
            baseScale = 1d;
        }
    }

    private void UpdateCommandStates()
    {
        if (map == null || map.IsDesignMode)
        {
            return;
        }
        Internal.ICommandCollection commandCollection = commands;
        if (commandCollection == null)
        {
            return;
        }
        // Each button is looked up by ID, and a negative index skips it. Example: with
        // MaxDetailLevel 3 and detailLevel 0, less-detail is disabled and more-detail is enabled;
        // at level 3 it is the other way round.
        int index = commandCollection.GetCommandIndexFromID(firstCommand + 4);
        if (index >= 0)
        {
            Command command = commandCollection.GetCommandFromIndex(index);
            if (command != null)
            {
                command.Enabled = detailLevel > 0;
            }
        }
        index = commandCollection.GetCommandIndexFromID(firstCommand + 5);
        if (index >= 0)
        {
            Command command = commandCollection.GetCommandFromIndex(index);
            if (command != null)
            {
                command.Enabled = detailLevel < MaxDetailLevel;
            }
        }
    }

    private void UnhookCommands()
    {
        if (map == null || map.Chart == null || map.IsDesignMode)
        {
            return;
        }
        map.Chart.InternalCommand -= OnInternalCommand;
        ToolBar toolBar = map.Chart.ToolBar;
        bool dirty = ((Internal.IToolBar)toolBar).Dirty;
        int index = -1;
        int length = toolBar.Length;
        for (int i = 0; i < length; i++)
        {
            if (toolBar[i].CommandId == firstCommand + 4)
            {
                index = i;
                break;
            }
        }
        // The item before the less-detail button is removed first when it is a -1 entry. The two
        // RemoveAt(index) calls then take the less-detail button and the item after it. Example:
        // [A, -1, less, more] gives index 2. The -1 at 1 goes, and index becomes 1. The two
        // removals take "less" and then "more", leaving [A].
        if (index > 0)
        {
            if (toolBar[index - 1].CommandId == -1)
            {
                toolBar.RemoveAt(--index);
            }
            toolBar.RemoveAt(index);
            toolBar.RemoveAt(index);
        }
        ((Internal.IToolBar)toolBar).Dirty = dirty;
    }

    internal void Repaint(Internal.RepaintFlags flags)
    {
        if (Ambient != null)
        {
            Ambient.Repaint(flags);
        }
    }

    private bool RefreshElementsAndLabels()
    {
        return RefreshElements(false);
    }

    private bool RefreshElements(bool skipLabels)
    {
        // A pending reset counts as a change once, and its flag is cleared here.
        bool changed = userChangesInfo.IsModified();
        if (pendingReset)
        {
            changed = true;
            pendingReset = false;
        }
        bool attributesChanged = this.attributesChanged;
        // Dirty default attributes count as changed attributes and make the elements re-apply the
        // defaults. The attributesChanged field itself is only read here, through the local copy.
        if (DefaultAttributes.isDirty)
        {
            attributesChanged = true;
            if (elements != null)
            {
                elements.ForceApplyDefaultAttributes = true;
            }
        }
        if (labelsChanged)
        {
            changed = true;
        }
        else if (changed || attributesChanged)
        {
            // Labels are refreshed only below the maximum detail level or inside a drill-down, and
            // skipLabels suppresses the refresh without cancelling the change.
            if (detailLevel < MaxDetailLevel || withinDrillDown)
            {
                if (!skipLabels)
                {
                    RefreshLabels();
                }
                changed = true;
            }
        }
        // In design mode an invalid layout is marked valid once and reported as a change.
        if (!layoutValid && map.IsDesignMode)
        {
            layoutValid = true;
            changed = true;
        }
        return changed || attributesChanged;
    }

    private void SetElements(ArrayList list)
    {
        if (list == null)
        {
            return;
        }
        elements.Clear();
        // ArrayList.ToArray(Type) throws InvalidCastException when an item is not a MapElement. By
        // then the existing elements have already been cleared.
        elements.AddRange((MapElement[])list.ToArray(typeof(MapElement)));
    }

    internal void ApplyElementAttributes(MapElement element)
    {
        if (element == null)
        {
            return;
        }
        // The defaults are brought up to date with the ambient before the chart builds the
        // attribute base from them.
        DefaultAttributes.TouchAmbient();
        Internal.AttributesBase attributesBase = ((Internal.IContainerX)map.Chart).GetAttributesBase(-1, -1, DefaultAttributes);
        StyleElement(element, attributesBase);
    }

    private void UpdateElement(MapElement element, AnnotationObject annotation, Internal.AttributesBase attributes, bool state, int index)
    {
        StyleAnnotation(element, annotation, attributes, state, index, false);
    }
}
