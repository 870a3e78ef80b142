/*
 * Provides the map chart type: it loads a vector map into a collection of map elements, binds the
 * chart's data to the map's regions, and keeps the detail level, drill-down, labels, title and
 * default styling consistent with each other. Loading a map, or changing the detail level or the
 * winner series type, runs the same sequence: clear cached regions, mark the label links dirty,
 * update command states, convert the data if it is not yet converted, then repaint. Most of that
 * work is skipped while the gallery is not active. The loaded map can be written to a binary
 * stream and read back, and both directions must use the same field order.
 */
namespace DravoTec.WinForms.Maps
{
    using DravoTec.WinForms;
    using DravoTec.WinForms.Internal;
    using System;
    using System.Collections;
    using System.ComponentModel;
    using System.Drawing;
    using System.Drawing.Drawing2D;

    [TypeConverter(typeof(ExpandableObjectConverter))]
    public partial class MapGallery : IGalleryTypeEx, IPersistable, IScrollBarContainer, IGalleryTypeHitTest
    {
        const double PointsPerInch = 72d;
        const int CommandSlotCount = 7;
        /// <summary>
        /// Shared by every instance through the static DefaultBasePath property; nothing shown here
        /// reads it.
        /// </summary>
        static string defaultBasePath = null;
        Map map;
        Annotation.Annotations annotations;
        string mapSource;
        System.Resources.ResourceSet resourceSet;
        System.Globalization.CultureInfo resourceCulture;
        bool resourcesLoaded;
        IDualData mapData;
        bool dualDataSet;
        DefaultAttributes defaultAttributes;
        MapElementCollection elements;
        LabelLinkCollection labelLinks;
        PointAttributes highlightAttributes;
        /// <summary>
        /// The current detail level. The DetailLevel setter keeps it between 0 and maxDetailLevel
        /// once a map source is set.
        /// </summary>
        int detailLevel;
        /// <summary>
        /// Stays at -1 until a map is loaded; after that it holds the deepest level reported by the
        /// loader or read from a saved stream.
        /// </summary>
        int maxDetailLevel;
        /// <summary>
        /// Cleared to null whenever the labels must be rebuilt, that is after a map load or a
        /// winner series type change.
        /// </summary>
        string[] originalLegends;
        string[] labelsCache;
        LabelStyles labelStyles;
        Size mapSvgSize;
        string mapSourceBasePath;
        int titleAdded;
        bool drillPending;
        Rectangle mapRectangle;
        double scaleX;
        double scaleY;
        Rectangle clipRectangle;
        double offsetX;
        double offsetY;
        double zoomX;
        double zoomY;
        EmbeddedScrollBar horizontalScrollBar;
        EmbeddedScrollBar verticalScrollBar;
        MapGalleryScrollTrack horizontalTrack;
        MapGalleryScrollTrack verticalTrack;
        bool horizontalScrollVisible;
        bool verticalScrollVisible;
        int horizontalPosition;
        int verticalPosition;
        int horizontalRange;
        int verticalRange;
        bool isActive;
        bool labelsLoaded;
        bool withinDrillDown;
        ChartBinding userChangesInfo;
        int currentTitleIndex;
        string titleSeparator;
        Font titleFont;
        /// <summary>
        /// Holds DrillDownElement entries, and the top entry is the region that is currently
        /// drilled into.
        /// </summary>
        Stack drillDownStack;
        bool hoverTracking;
        MapElement drillDownElement;
        bool zooming;
        bool layoutValid;
        CommandCollection commands;
        LabelStylesSettings labelStylesSettings;
        bool labelStylesChanged;
        /// <summary>
        /// Cached result of the elements' GetVisibleRegions. Any change to the map or the detail
        /// level sets it to null, and the VisibleMapRegions property rebuilds it on the next read.
        /// </summary>
        VisibleMapRegions visibleRegions;
        /// <summary>
        /// While this is false, reading region data or changing map settings calls
        /// ConvertDataAndCheck first, so the regions see converted chart data.
        /// </summary>
        bool dataConverted;
        bool commandsInitialized;
        bool labelsChanged;
        DrillDownMode drillDownMode;
        bool attributesChanged;
        WinnerSeriesType winnerSeriesType;
        Color backColor;
        TitleDockable titleDock;
        int firstCommand;

        [Browsable(false), EditorBrowsable(EditorBrowsableState.Never)]
        public static string DefaultBasePath
        {
            get
            {
                return defaultBasePath;
            }
            set
            {
                defaultBasePath = value;
            }
        }

        /// <summary>
        /// Sets the starting state before any map is loaded: no detail levels yet (-1), unit scale,
        /// empty rectangles, and an empty drill-down stack.
        /// </summary>
        public MapGallery()
        {
            this.annotations = new Annotation.Annotations();
            this.maxDetailLevel = -1;
            this.labelStyles = LabelStyles.ShowRegionBorders;
            this.mapSvgSize = Size.Empty;
            this.mapRectangle = Rectangle.Empty;
            this.scaleX = 1.0;
            this.scaleY = 1.0;
            this.clipRectangle = Rectangle.Empty;
            // Each track is created before its scroll bar because the bar is built around it. The
            // track is then handed its bar through SetScrollBar, so the two refer to each other.
            this.horizontalTrack = new MapGalleryScrollTrack(this);
            this.verticalTrack = new MapGalleryScrollTrack(this);
            this.horizontalScrollBar = new EmbeddedScrollBar(this.horizontalTrack);
            // Only the horizontal bar gets the AutoRepaint flag.
            this.horizontalScrollBar.ScrollFlags |= EmbeddedScrollBar.Flags.AutoRepaint;
            this.verticalScrollBar = new EmbeddedScrollBar(this.verticalTrack);
            this.horizontalTrack.SetScrollBar(this.horizontalScrollBar);
            this.verticalTrack.SetScrollBar(this.verticalScrollBar);
            this.currentTitleIndex = -1;
            this.titleSeparator = string.Empty;
            this.drillDownStack = new Stack();
            this.drillDownMode = DrillDownMode.ShowDefault;
            this.attributesChanged = true;
            this.winnerSeriesType = WinnerSeriesType.Max;
            this.backColor = Color.Empty;
            this.resourceCulture = System.Globalization.CultureInfo.InvariantCulture;
            this.elements = new MapElementCollection(this);
            this.defaultAttributes = new DefaultAttributes(this);
            this.labelLinks = new LabelLinkCollection(this);
            // Holds one slot for each command, the same count as CommandSlotCount.
            this.commandSlots = new Command[7];
        }

        internal MapGallery(Map map) : this()
        {
            this.map = map;
        }

        public override string ToString()
        {
            return "Map Gallery";
        }

        internal Map Map
        {
            get
            {
                return this.map;
            }
        }

        internal MapElementCollection MapElementCollection
        {
            get
            {
                return this.elements;
            }
        }

        internal bool WithinDrillDown
        {
            get
            {
                return this.withinDrillDown;
            }
        }

        internal int CurrentTitleIndex
        {
            get
            {
                return this.currentTitleIndex;
            }
            set
            {
                this.currentTitleIndex = value;
            }
        }

        /// <summary>
        /// Returns null when the gallery has no map yet, for example after the parameterless
        /// constructor.
        /// </summary>
        internal IAmbient Ambient
        {
            get
            {
                if (this.map == null)
                {
                    return null;
                }
                return this.map.Ambient;
            }
        }

        internal ScaleInfoBase ScaleInfo
        {
            get
            {
                if (this.map == null)
                {
                    return null;
                }
                return this.Ambient.ScaleInfo;
            }
        }

        internal bool IsActive
        {
            get
            {
                return this.isActive;
            }
        }

        internal IDualData MapData
        {
            get
            {
                return this.mapData;
            }
        }

        /// <summary>
        /// Brings the cached drill-down element in line with the stack. When drill-down is off or
        /// the stack is empty, both the element and the pending flag are cleared. Otherwise the
        /// element is set to the region held by the top stack entry.
        /// </summary>
        internal void UpdateDrillDownElement()
        {
            if (!this.withinDrillDown || this.drillDownStack.Count == 0)
            {
                this.drillDownElement = null;
                this.drillPending = false;
                return;
            }
            this.drillDownElement = ((DrillDownElement)this.drillDownStack.Peek()).MapElement;
        }

        internal bool AttributesChanged
        {
            get
            {
                return this.attributesChanged;
            }
            set
            {
                this.attributesChanged = value;
            }
        }

        /// <summary>
        /// Allocated in the constructor with one entry for each command slot.
        /// </summary>
        Command[] commandSlots;
        bool suspendRepaint;

        internal int FirstCommand
        {
            get
            {
                return this.firstCommand;
            }
        }

        internal ILabelCollection Labels
        {
            get
            {
                return ((IData)this.mapData.Data).GetValuesLegend(false);
            }
        }

        internal ChartBinding UserChangesInfo
        {
            get
            {
                return this.userChangesInfo;
            }
        }

        internal string[] OriginalLegends
        {
            get
            {
                return this.originalLegends;
            }
        }

        internal Size MapSvgSize
        {
            get
            {
                return this.mapSvgSize;
            }
            set
            {
                this.mapSvgSize = value;
            }
        }

        [Browsable(false), EditorBrowsable(EditorBrowsableState.Never), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        internal string MapSourceBasePath
        {
            get
            {
                return this.mapSourceBasePath;
            }
            set
            {
                this.mapSourceBasePath = value;
            }
        }
        /// <summary>
        /// Reading gives the last source passed to LoadMapSource. Setting a null or empty value is
        /// ignored; any other value reloads the map and allows the detail level to be clamped.
        /// </summary>
        [Browsable(false), NotifyParentProperty(true)]
        internal string MapSource
        {
            get
            {
                return this.mapSource;
            }
            set
            {
                if (string.IsNullOrEmpty(value))
                {
                    return;
                }
                this.LoadMapSource(value, false);
            }
        }
        /// <summary>
        /// Resolves a file name against the application's startup folder. Path.Combine returns
        /// fileName unchanged when it is already rooted.
        /// </summary>
        internal static string CombineWithStartupPath(string fileName)
        {
            return System.IO.Path.Combine(System.Windows.Forms.Application.StartupPath, fileName);
        }

        /// <summary>
        /// Replaces the loaded map with the one named by source. The keepDetailLevel flag says
        /// whether the current detail level survives even when the new map has fewer levels.
        /// </summary>
        internal void LoadMapSource(string source, bool keepDetailLevel)
        {
            this.mapSource = source;
            // Any active or pending drill-down is ended before the elements are swapped, because
            // the drill-down stack holds elements from the old map.
            if (this.drillPending || this.withinDrillDown)
            {
                if (this.withinDrillDown)
                {
                    this.NotifyDrillDown((MapElement)null);
                }
                else
                {
                    this.ResetSelection();
                }
            }
            MapLoader loader = new MapLoader(this);
            // The source is resolved against mapSourceBasePath before loading.
            string path = loader.ResolveMapPath(this.mapSource, this.mapSourceBasePath);
            MapElementCollection loaded = loader.LoadMap(path);
            if (loaded == null)
            {
                return;
            }
            this.elements = loaded;
            // For example, if the new map has levels 0 to 2 and the detail level was 4, it becomes
            // 2 when keepDetailLevel is false. When the flag is true it stays at 4.
            this.maxDetailLevel = loader.DeepestLevel;
            this.visibleRegions = null;
            if (!keepDetailLevel && this.detailLevel > this.maxDetailLevel)
            {
                this.detailLevel = this.maxDetailLevel;
            }
            // The label data is tied to the previous regions, so the links are marked dirty, the
            // original legends are copied again, and the label cache is dropped.
            if (this.labelsLoaded)
            {
                this.labelLinks.IsDirty = true;
                this.originalLegends = null;
                this.CopyLabels();
                this.labelsCache = null;
                this.labelsChanged = true;
            }
            // An inactive gallery stops here. Command states, data conversion and repainting wait
            // until it becomes active.
            if (!this.isActive)
            {
                return;
            }
            this.UpdateCommandStates();
            if (this.map.Chart != null)
            {
                this.map.Chart.RandomData.Update();
            }
            if (!this.dataConverted)
            {
                this.ConvertDataAndCheck(true);
                this.attributesChanged = true;
            }
            if (this.map.IsDesignMode)
            {
                this.layoutValid = false;
            }
            this.Repaint(RepaintFlags.GalleryChanged);
        }
        /// <summary>
        /// Writes the map size, the maximum detail level, the base map source, the annotations and
        /// the element collection to the stream in that order. LoadMapData reads them back in the
        /// same order, so the two methods must be changed together. Returns false, without writing
        /// anything, when there is no chart, no annotations, no elements or no writer.
        /// </summary>
        internal bool SaveMapData(System.IO.Stream stream)
        {
            IContainerX chart = this.map.Chart;
            if (chart == null)
            {
                return false;
            }
            if (this.annotations == null)
            {
                return false;
            }
            if (this.elements == null)
            {
                return false;
            }
            IPersistBase writer = chart.CreateBinaryWriter(stream);
            if (writer == null)
            {
                return false;
            }
            // The same FileContents value is set in LoadMapData, so the reader and the writer
            // agree on the stream contents.
            writer.FileContents = 1900543;
            // Size.Width and Size.Height are properties, which cannot be passed by ref, so they
            // are copied into locals first. The last argument of each Serialize call is the
            // default, 0 for the size and -1 for the detail level.
            int width = this.mapSvgSize.Width;
            int height = this.mapSvgSize.Height;
            writer.Serialize("MapSvgSizeWidth", ref width, 0);
            writer.Serialize("MapSvgSizeHeight", ref height, 0);
            writer.Serialize("MaxDetailLevel", ref maxDetailLevel, -1);
            writer.Serialize("BaseMap", ref mapSource);
            Annotation.AnnotationList list = this.annotations.List;
            list = this.SerializeAnnotations(writer, list);
            // The collection is written with the Clean, NoLinks and NoNotify flags, and the value
            // returned by Serialize is stored back into elements.
            this.elements = (MapElementCollection)writer.Serialize("MapElementCollection", this.elements, null, ObjFlags.Clean | ObjFlags.NoLinks |  ObjFlags.NoNotify);
            return true;
        }

        /// <summary>
        /// Reverses SaveMapData. It reads the size, the maximum detail level, the base map source,
        /// the annotations and the elements in the order they were written, then runs the same
        /// refresh steps as a map load. It returns without changes when there is no chart or the
        /// reader cannot be created.
        /// </summary>
        internal void LoadMapData(System.IO.Stream stream)
        {
            IContainerX chart = this.map.Chart;
            if (chart == null)
            {
                return;
            }
            IPersistBase reader = chart.CreateBinaryReader(stream);
            if (reader == null)
            {
                return;
            }
            reader.FileContents = 1900543;
            // Existing elements and annotations are cleared, and maxDetailLevel is reset to -1,
            // before reading. A field missing from the stream then keeps an empty or default value
            // instead of a value from the previous map.
            this.elements.Clear();
            this.elements.RebuildTotals = true;
            this.annotations.List.Clear();
            this.maxDetailLevel = -1;
            Annotation.AnnotationList list = new Annotation.AnnotationList();
            // These are locals because Size properties cannot be passed by ref. They are copied
            // into mapSvgSize after the reads.
            int _width = 0, _height = 0;
            reader.Serialize("MapSvgSizeWidth", ref _width, 0);
            reader.Serialize("MapSvgSizeHeight", ref _height, 0);
            reader.Serialize("MaxDetailLevel", ref maxDetailLevel, -1);
            reader.Serialize("BaseMap", ref (this.mapSource));
            this.mapSvgSize.Width = _width;
            this.mapSvgSize.Height = _height;
            list = this.SerializeAnnotations(reader, list);
            // Annotations are read into a fresh list and then added one by one to the existing
            // annotations list, so the Annotations object itself is never replaced. The enumerator
            // is disposed in a finally block, as a foreach loop would do.
            IEnumerator enumerator = list.GetEnumerator();
            try
            {
                while (enumerator.MoveNext())
                {
                    object item = enumerator.Current;
                    this.annotations.List.Add((Annotation.AnnotationObject)item);
                }
            }
            finally
            {
                IDisposable disposable = enumerator as IDisposable;
                if (disposable != null)
                {
                    disposable.Dispose();
                }
            }
            // The elements are read into a new collection that is bound to this gallery, and the
            // MapGallery back-reference is set again after the read.
            MapElementCollection loaded = new MapElementCollection(this);
            loaded = (MapElementCollection)reader.Serialize("MapElementCollection", loaded, null, ObjFlags.Clean | ObjFlags.NoLinks | ObjFlags.NoNotify);
            this.elements = loaded;
            this.elements.MapGallery = this;
            // The region values are not stored, so they are summed again from the chart's data.
            this.elements.RebuildTotals = true;
            // Clamps the current level to the loaded maximum. For example, a level of 3 with a
            // saved maximum of 1 becomes 1.
            if (this.detailLevel > this.maxDetailLevel)
            {
                this.detailLevel = this.maxDetailLevel;
            }
            if (this.labelsLoaded)
            {
                this.labelLinks.IsDirty = true;
                this.originalLegends = null;
                this.labelsCache = null;
                this.labelsChanged = true;
            }
            // Unlike LoadMapSource, this refresh runs without checking isActive, and the labels
            // are marked dirty without CopyLabels being called.
            this.UpdateCommandStates();
            this.map.Chart.RandomData.Update();
            if (!this.dataConverted)
            {
                this.ConvertDataAndCheck(true);
                this.attributesChanged = true;
            }
            if (this.map.IsDesignMode)
            {
                this.layoutValid = false;
            }
            this.Repaint(RepaintFlags.GalleryChanged);
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), NotifyParentProperty(true), Browsable(false)]
        internal int DetailLevel
        {
            get
            {
                return this.detailLevel;
            }
            // Clamps the requested level. Above the maximum it becomes maxDetailLevel, but only
            // once a map source is set; below zero it becomes 0. With a maximum of 2: 5 gives 2,
            // -3 gives 0, and 1 stays 1. With no map source, 5 is kept as 5.
            set
            {
                int previous = this.detailLevel;
                if (value > this.maxDetailLevel && this.mapSource != null)
                {
                    this.detailLevel = this.maxDetailLevel;
                }
                else if (value >= 0)
                {
                    this.detailLevel = value;
                }
                else
                {
                    this.detailLevel = 0;
                }
                // Visible regions depend on the level, so the cache is dropped even when the level
                // did not change.
                this.visibleRegions = null;
                if (this.labelsLoaded && previous != this.detailLevel)
                {
                    if (this.isActive)
                    {
                        // Passes false only when moving exactly one level deeper. A step from 1 to
                        // 2 gives false, while a step from 2 to 1 or from 0 to 2 gives true.
                        this.UpdateLabelSource(previous + 1 != this.detailLevel);
                        this.labelsChanged = true;
                        this.Repaint(RepaintFlags.GalleryChanged);
                        if (!this.map.IsDesignMode)
                        {
                            // At run time the data grid can be edited only at the deepest level,
                            // where each row maps to one region.
                            this.map.Chart.DataGrid.ReadOnly = this.detailLevel != this.maxDetailLevel;
                        }
                    }
                    else
                    {
                        this.UpdateLabelSource(true);
                    }
                }
                this.UpdateCommandStates();
                if (!this.dataConverted)
                {
                    if (this.isActive)
                    {
                        this.ConvertDataAndCheck(true);
                    }
                    this.attributesChanged = true;
                    // Forces the default attributes to be applied again to the elements on the
                    // next use.
                    this.elements.ForceApplyDefaultAttributes = true;
                }
                // The DetailLevelChanged event is raised after every assignment while a handler is
                // attached, even when the value did not change.
                if (this.map.DetailLevelChangedAttached)
                {
                    this.map.OnDetailLevelChanged(this, EventArgs.Empty);
                }
            }
        }

        [NotifyParentProperty(true), Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        internal int MaxDetailLevel
        {
            get
            {
                return this.maxDetailLevel;
            }
        }

        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), NotifyParentProperty(true)]
        internal LabelLinkCollection LabelLinks
        {
            get
            {
                return this.labelLinks;
            }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Browsable(false), NotifyParentProperty(true)]
        internal LabelStyles LabelStyles
        {
            get
            {
                return this.labelStyles;
            }
            // Setting the style marks it changed and requests a gallery repaint every time, even
            // when the value is the same.
            set
            {
                this.labelStyles = value;
                this.labelStylesChanged = true;
                this.Repaint(RepaintFlags.GalleryChanged);
            }
        }

        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), NotifyParentProperty(true)]
        internal LabelStylesSettings LabelStylesSettings
        {
            // Created on first read and kept for later reads.
            get
            {
                if (this.labelStylesSettings == null)
                {
                    this.labelStylesSettings = new LabelStylesSettings(this);
                }
                return this.labelStylesSettings;
            }
        }

        internal int ScrollBarSize
        {
            get
            {
                return 8;
            }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), NotifyParentProperty(true), Browsable(false)]
        internal string TitleSeparator
        {
            get
            {
                return this.titleSeparator;
            }
            set
            {
                this.titleSeparator = value;
            }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Browsable(false), NotifyParentProperty(true)]
        internal Font TitleFont
        {
            get
            {
                return this.titleFont;
            }
            // A non-null font is copied into a new Font built from its family, size and style, so
            // the stored font is a separate object. Null falls back to the chart control's own
            // Font.
            set
            {
                if (value != null)
                {
                    this.titleFont = new Font(value.FontFamily, value.Size, value.Style);
                    return;
                }
                this.titleFont = ((System.Windows.Forms.Control)this.map.Chart).Font;
            }
        }

        [Browsable(false), NotifyParentProperty(true), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        internal string LabelLinkFile
        {
            get
            {
                return this.LabelLinks.LabelLinkFile;
            }
            // The new file is stored on the label links. The data is converted again only when it
            // is not yet converted and the X axis already has labels.
            set
            {
                this.LabelLinks.LabelLinkFile = value;
                if (this.dataConverted)
                {
                    return;
                }
                if (this.map.Chart.AxisX.Labels.Count > 0)
                {
                    this.ConvertDataAndCheck(true);
                }
            }
        }

        internal int TitleAdded
        {
            get
            {
                return this.titleAdded;
            }
            set
            {
                this.titleAdded = value;
            }
        }

        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        internal System.Globalization.CultureInfo Culture
        {
            // Falls back to the current culture when no map is attached.
            get
            {
                if (this.map == null)
                {
                    return System.Globalization.CultureInfo.CurrentCulture;
                }
                return this.map.Culture;
            }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Browsable(false), NotifyParentProperty(true)]
        internal DefaultAttributes DefaultAttributes
        {
            // The constructor already creates this object. It is only rebuilt here, with the map's
            // ambient, if the field was set to null.
            get
            {
                if (this.defaultAttributes == null)
                {
                    this.defaultAttributes = new DefaultAttributes(this);
                    ((IRequiresAmbient)this.defaultAttributes).SetAmbient(this.map.Ambient);
                }
                return this.defaultAttributes;
            }
        }

        internal PointAttributes DefaultHighlightAttributes
        {
            // Created on first use with point labels visible, so highlighted regions show their
            // labels by default.
            get
            {
                if (this.highlightAttributes == null)
                {
                    this.highlightAttributes = new PointAttributes();
                    ((IRequiresAmbient)this.highlightAttributes).SetAmbient(this.map.Ambient);
                    this.highlightAttributes.PointLabels.Visible = true;
                }
                return this.highlightAttributes;
            }
        }

        internal Annotation.AnnotationList AnnotationObjectsList
        {
            get
            {
                if (this.annotations != null)
                {
                    return this.annotations.List;
                }
                return null;
            }
        }

        internal VisibleMapRegions VisibleMapRegions
        {
            // Built lazily from the elements after the data is converted, then cached until a map
            // load or a detail level change clears it. Returns null when there are no elements.
            get
            {
                if (this.visibleRegions == null && this.elements != null)
                {
                    if (!this.dataConverted)
                    {
                        this.ConvertDataAndCheck(true);
                    }
                    this.visibleRegions = this.elements.GetVisibleRegions();
                }
                return this.visibleRegions;
            }
        }

        internal System.Xml.XmlDocument DummyLabelLinkFile
        {
            // Builds a label link XML document from the regions of the deepest level. Returns null
            // when there are none.
            get
            {
                VisibleMapRegions regions = this.MaxDetailRegions;
                if (regions == null || regions.Count == 0)
                {
                    return null;
                }
                return LabelLinkCollection.BuildLinksXml(regions);
            }
        }

        internal VisibleMapRegions MaxDetailRegions
        {
            // Converts the data first if needed, so the deepest-level regions carry data. Returns
            // null without elements.
            get
            {
                if (this.elements == null)
                {
                    return null;
                }
                if (!this.dataConverted)
                {
                    this.ConvertDataAndCheck(true);
                }
                return this.elements.MaxDetailRegions;
            }
        }

        internal MapRegion DrillDownMapRegion
        {
            // Reads the top of the drill-down stack directly and does not check withinDrillDown.
            // Returns null only when the stack is empty.
            get
            {
                MapRegion region = null;
                if (this.drillDownStack != null && this.drillDownStack.Count > 0)
                {
                    DrillDownElement element = (DrillDownElement)this.drillDownStack.Peek();
                    region = element.MapElement;
                }
                return region;
            }
        }

        [Browsable(false), NotifyParentProperty(true), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        internal DrillDownMode DrillDownMode
        {
            get
            {
                return this.drillDownMode;
            }
            set
            {
                this.drillDownMode = value;
            }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Browsable(false), NotifyParentProperty(true)]
        internal WinnerSeriesType WinnerSeriesType
        {
            get
            {
                return this.winnerSeriesType;
            }
            // The winner series type changes which values the labels show, so the label links are
            // marked dirty when labels are loaded. A repaint is requested on every assignment.
            set
            {
                this.winnerSeriesType = value;
                if (this.labelsLoaded)
                {
                    this.labelLinks.IsDirty = true;
                    this.originalLegends = null;
                    this.labelsChanged = true;
                }
                this.UpdateCommandStates();
                if (!this.dataConverted)
                {
                    this.ConvertDataAndCheck(true);
                    this.attributesChanged = true;
                }
                this.Repaint(RepaintFlags.GalleryChanged);
            }
        }
    }
}
