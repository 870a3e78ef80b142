/*
 * Collects shared flag enums, small value types and service contracts used across the application:
 * serialization, data binding, path resolution, hierarchical persistent storage, chart point
 * formatting, and toolbar, menu and drag handling. Every Flags enum here uses single-bit values,
 * plus a zero None where present, so members combine with |.
 */
namespace ValnoVo
{
    using System;
    using System.Collections.Generic;
    using System.Windows.Forms;
    using System.Drawing;
    using System.IO;

    using ValnoVo;
    using ValnoVo.Configuration;
    using ValnoVo.Data;
    using DravoTec.WinForms;

    [Flags]
    internal enum AccessFlags
    {
        Read = 1,
        Write = 2,
        Execute = 4,
        Admin = 8
    }

    [Flags]
    internal enum DisplayFlags
    {
        /// <summary>
        /// Values are single bits spread apart: Hidden is 0x8, Locked 0x100 and Pinned 0x200, so
        /// Hidden | Pinned is 0x208.
        /// </summary>
        Hidden = 8,
        Locked = 0x100,
        Pinned = 0x200
    }

    [Flags]
    internal enum LoadFlags
    {
        Visible = 1,
        Enabled = 2
    }

    internal enum ResultKind
    {
        Default = 0
    }

    [Flags]
    internal enum ViewFlags
    {
        /// <summary>
        /// None is 0, so (flags &amp; None) != 0 is always false; None can only be tested by
        /// equality.
        /// </summary>
        None = 0,
        Gridlines = 1,
        Legend = 2,
        Tooltip = 4,
        Border = 8
    }

    [Flags]
    internal enum MarkerFlags
    {
        Flagged = 1
    }

    internal interface ISerializer
    {
        Stream ReadStream(object source);
        void WriteStream(object target);
        object LoadText(string text);
        object LoadStream(Stream stream);
    }

    /// <summary>
    /// Values rise from Info to Fatal, but Debug (5) is numbered above Fatal, so comparing by value
    /// does not order by severity.
    /// </summary>
    internal enum ReportKind
    {
        Unknown = 0,
        Info = 1,
        Warning = 2,
        Error = 3,
        Fatal = 4,
        Debug = 5
    }

    [Flags]
    internal enum ToolFlags
    {
        Primary = 1,
        Secondary = 2
    }

    internal delegate void ItemChangedHandler(object sender, ChartPointArgs e);

    /// <summary>
    /// Returned by IPathResolver.Load; Low to High are numbered 0 to 2.
    /// </summary>
    internal enum LookupKind
    {
        Low = 0,
        Medium = 1,
        High = 2
    }

    [Flags]
    internal enum HitFlags
    {
        Selected = 1
    }

    /// <summary>
    /// Wraps one int in a struct, so each copy is an independent value.
    /// </summary>
    internal struct Cookie
    {
        public int Value;
    }

    internal interface IDataBinder
    {
        void Bind(ToolStripItemInserter inserter);
        void Unbind();
        int GetIndex();
        void SetIndex(int index);
        int GetCount();
        bool TryBind(string name);
    }

    [Flags]
    internal enum OptionFlags
    {
        /// <summary>
        /// Sync and Async are separate bits, so both or neither may be set;
        /// IConsoleHost.WriteColored takes this type for its options.
        /// </summary>
        Sync = 1,
        Async = 2
    }

    internal interface IPathResolver
    {
        /// <summary>
        /// Turns a name into an object of the given type for the named property; name and result
        /// are ref so the resolver can hand back the name used and the object made.
        /// </summary>
        LookupKind Load(ref string name, Type type, string propertyName, ref object result);
        string FixPath(string fileName, string defaultExtension, string defaultFolder);
    }

    internal interface IPersistentStore : IPersistWrapper
    {
        bool EnterChild(string name);
        bool EnterChildAt(int index);
        void PopState();
        int ChildCount();
        bool IsUsingAttributes();
        void SetUsingAttributes(bool value);
    }

    /// <summary>
    /// IMessageChannel.Reply returns this type.
    /// </summary>
    internal interface IChartPointFormatter
    {
        void Format(PointAttributes attributes, List<ItemChangedHandler> handlers);
    }

    [Flags]
    internal enum ChartParts
    {
        /// <summary>
        /// Single bits from 0x1 to 0x20; all six together make 0x3F.
        /// </summary>
        Titles = 1,
        Labels = 2,
        Markers = 4,
        Ticks = 8,
        Bands = 0x10,
        Shadows = 0x20
    }

    internal interface IToolbarState
    {
        void SetVisible(bool visible);
        void SetEnabled(bool enabled);
        void Apply();
        /// <summary>
        /// Uses HitFlags, whose only member is Selected.
        /// </summary>
        HitFlags Flags { get; set; }
    }

    internal interface ISwitchable
    {
        bool IsOn { get; set; }
    }

    internal interface IMenuBuilder
    {
        void Build();
        /// <summary>
        /// menuItem is passed by reference, so the builder can hand back a different or newly made
        /// item to the caller.
        /// </summary>
        void AddItem(object item, ref ToolStripMenuItem menuItem);
        void AddItems(ToolStripItemCollection items, ref ToolStripMenuItem menuItem);
        Control Host { get; }
    }

    internal interface IDragHandler
    {
        void Drag(Point start, Point end);
    }
}
