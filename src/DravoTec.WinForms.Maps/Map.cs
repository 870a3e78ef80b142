using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Xml;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.ComponentModel.Design.Serialization;
using System.Drawing.Design;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.IO;
using System.Windows.Forms;
using System.Reflection;
using System.Globalization;
using System.Diagnostics;

using DravoTec.WinForms;
using DravoTec.WinForms.Maps.Editors;
using DravoTec.WinForms.Internal;
using DravoTec.WinForms.Internal.Highlight;
using DravoTec.WinForms.Annotation;

namespace DravoTec.WinForms.Maps
{
    /// <summary>
    /// Class for Map showup on chart pictbox instance
    /// </summary>
    /// <remarks>
    /// 
    /// <br/><h5 class="dtH5">Namespace</h5>
    /// DravoTec.WinForms.Maps
    /// <br/><h5 class="dtH5">Assembly</h5>
    /// DravoTec.WinForms.Maps
    /// </remarks>
    [DesignerAttribute(typeof(LinkedExtensionDesigner))]
    [DebuggerDisplay("{this.ToString()} MapSource = {MapSource}")]
    [ToolboxItem(typeof(MapToolBoxItem))]
    [DefaultProperty("Chart")]
    public class Map : Component, global::DravoTec.WinForms.Internal.IExtensionX, global::DravoTec.WinForms.Internal.IPersistable, global::DravoTec.WinForms.Internal.IRequiresAmbient, IDisposable, global::DravoTec.WinForms.Internal.ILinkedExtension, global::DravoTec.WinForms.Internal.IKeyboardX
    {
        #region Members

        internal const int DefaultDetailLevel = 2;
        internal const string DefaultMapSource = @"US\Continental-USA-StatesAbrev.svg";

        /// <summary>
        /// Holds a reference to the parent chart
        /// </summary>
        private Chart _chart;

        /// <summary>
        /// Holds a reference to the parent ambient
        /// </summary>
        private IAmbient _ambient;

        /// <summary>
        /// Culture of the map
        /// </summary>
        private CultureInfo _culture;

        /// <summary>
        /// Font of the map
        /// </summary>
        private Font _font;

        /// <summary>
        /// Map Object
        /// </summary>
        private MapGallery _gallery;

        /// <summary>
        /// Gallery, is the current gallery
        /// </summary>
        private bool _isGallery;

        /// <summary>
        /// Property values kept while no chart is attached
        /// </summary>
        private MapSettings _mapSettings;

        /// <summary>
        /// Indicates that the gallery has to be retrieved from the chart extensions
        /// </summary>
        private bool _extensionLoaded;

        /// <summary>
        /// Winner series generation event.
        /// </summary>
        public event WinnerCallbackEventHandler WinnerCallback;
        /// <summary>
        /// Captured when DetailLevel property value is changed.
        /// </summary>
        public event MapDetailLevelChangedEventHandler DetailLevelChanged;
        /// <summary>
        /// Captured when a region has been selected and the map is drilling down.
        /// </summary>
        public event MapDrillingDownEventHandler DrillingDown;
        /// <summary>
        /// Captured when a region has been selected and the map has been changed to the target map name.
        /// </summary>
        public event MapDrilledDownEventHandler DrilledDown;
        /// <summary>
        /// Captured when a drill down is being cancelled.
        /// </summary>
        public event MapCancellingDrillDownEventHandler CancellingDrillDown;
        /// <summary>
        /// Captured when a drill down has been cancelled.
        /// </summary>
        public event MapCancelledDrillDownEventHandler CancelledDrillDown;
        #endregion

        #region Constructors/initializers
        public Map()
        {
            _isGallery = true;

            this.CreateGallery(true);

            _mapSettings = new MapSettings(_gallery);
        }

        /// <summary>
        /// Gets the MapGallery object
        /// </summary> 
        internal MapGallery MapGallery
        {
            get
            {
                // Builds a gallery only if none exists yet, so reading this never replaces the
                // current one.
                CreateGallery(false);
                return _gallery;
            }
        }

        /// <summary>
        /// Creates the MapGallery object
        /// </summary>
        /// <param name="loadInitialMap">Specifies whether the gallery is created even if one exists</param>
        private void CreateGallery(bool loadInitialMap)
        {
            // Passing true always replaces the gallery. The constructor does this once before any
            // settings object holds it.
            if (_gallery != null && !loadInitialMap)
            {
                return;
            }
            _gallery = new MapGallery(this);
        }

        private bool IsMyGallery
        {
            get
            {
                // Tells whether the chart's current gallery comes from this assembly. False while
                // detached.
                return _chart == null ? false : _chart.GalleryAttributes.GetType().Assembly == this.GetType().Assembly;
            }
        }
        #endregion

        /// <summary>
        /// Requires _chart to be set. When the map is the current gallery, it becomes the chart's
        /// gallery and random data is refreshed to match it.
        /// </summary>
        internal void AttachChartHandlers()
        {
            _chart.AttributesChanged += new EventHandler(OnAttributesChanged);
            ((IHighlightManager)_chart.Highlight).Highlighted += new HighlightEventHandler(OnHighlighted);

            if (_isGallery)
            {
                _chart.GalleryAttributes = _gallery;
                _chart.RandomData.Update();
            }
        }

        /// <summary>
        /// Removes the same handlers AttachChartHandlers added. It requires _chart and does not
        /// restore the chart's gallery.
        /// </summary>
        internal void DetachChartHandlers()
        {
            _chart.AttributesChanged -= new EventHandler(OnAttributesChanged);
            ((IHighlightManager)_chart.Highlight).Highlighted -= new HighlightEventHandler(OnHighlighted);
            _chart.RandomData.Update();
        }
        #region Properties

        /// <summary>
        /// Indicates if chart has been set to Map instance
        /// </summary>
        internal bool IsChartAttached
        {
            get
            {
                return (_chart != null);
            }
        }

        /// <summary>
        /// Gets a reference to the dll ambient.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal IAmbient Ambient
        {
            get
            {
                return _ambient;
            }
        }

        /// <summary>
        /// Gets if the dll is in design mode.
        /// </summary>
        internal bool IsDesignMode
        {
            get
            {
                return DesignMode;
            }
        }

        /// <summary>
        /// Gets the map font
        /// </summary>
        internal Font Font
        {
            // Caches the chart font on first use. Before a chart is attached it stays null.
            get
            {
                if (_font != null)
                {
                    return _font;
                }

                if (_chart != null)
                {
                    _font = _chart.Font;
                    return _font;
                }

                return _font;
            }
        }

        /// <summary>
        /// Internal tip pattern used for map tips. This tip mask will be used for all the regions that don't have their own tips.
        /// </summary>
        internal string TipMask
        {
            set
            {
                if (_chart != null)
                {
                    _chart.AllSeries.PointLabels.Format = value;
                }
            }
            // Requires an attached chart; the setter is ignored while detached.
            get
            {
                return _chart.AllSeries.PointLabels.Format;
            }
        }

        internal void SetCurrentGalleryFlag(bool value)
        {
            _isGallery = value;
        }

        /// <summary>
        /// Gets/sets the chart the map is attached to.
        /// </summary>
        [Browsable(false)]
        public Chart Chart
        {
            get
            {
                return _chart;
            }
            // Order matters when the chart changes. The old chart is unhooked and both extensions
            // are removed first. The new chart then gets the map and gallery as extensions before
            // the handlers attach, and settings kept while detached are applied only after _chart
            // is set, so the setters reach the gallery instead of the settings again.
            set
            {
                if (_chart == value)
                {
                    return;
                }

                if (_chart != null)
                {
                    DetachChartHandlers();
                    _chart.Extensions.Remove(_gallery);
                    _chart.Extensions.Remove(this);
                }

                Chart chart = value;
                if (chart != null)
                {
                    _font = chart.Font;
                    chart.Extensions.Add(this);
                    chart.Extensions.Add(_gallery);

                    // A CurrentGallery value stored while detached wins. Otherwise the map gallery
                    // becomes current on every attach.
                    if (_mapSettings.IsDirty())
                    {
                        _isGallery = _mapSettings.GetCurrentGallery();
                    }
                    else
                    {
                        _isGallery = true;
                    }
                    AttachChartHandlers();
                }

                // ApplyTo clears the dirty flag, so kept settings are applied once. If value is
                // null they stay kept.
                if (_mapSettings.IsDirty())
                {
                    _mapSettings.ApplyTo(this);
                }
                RequestRepaint(RepaintFlags.UpdateView | RepaintFlags.NoUIUpdate);
            }
        }

        /// <summary>
        /// Gets/sets a value indicating whether the gallery of type Map is currently assigned as map gallery
        /// </summary>
        [DefaultValue(true)]
        [Category("Map")]
        public bool CurrentGallery
        {
            // While detached the value is only stored in the settings and marks them dirty.
            // Turning the map off only changes the chart when the map gallery is active, and then
            // falls back to lines.
            set
            {
                if (!IsChartAttached)
                {
                    _mapSettings.SetCurrentGallery(value);
                    return;
                }

                _isGallery = value;
                // Unreachable while IsChartAttached equals _chart != null, but it keeps the rest
                // of the setter from touching a null chart.
                if (_chart == null)
                {
                    return;
                }

                if (_isGallery)
                {
                    if (!_gallery.IsActive)
                    {
                        _chart.GalleryAttributes = _gallery;
                    }
                }
                else
                {
                    if (_gallery.IsActive)
                    {
                        _chart.Gallery = Gallery.Lines;
                    }
                }
                _chart.RandomData.Update();
                RequestRepaint(RepaintFlags.UpdateView | RepaintFlags.NoUIUpdate);
            }
            // Reports true while detached, even when the settings hold false.
            get
            {
                if (_chart == null)
                {
                    return true;
                }
                return _isGallery;
            }
        }

        /// <summary>
        /// Gets values format.
        /// </summary>
        [Browsable(false)]
        public ValueFormat DataFormat
        {
            get
            {
                if (_chart == null)
                {
                    return null;
                }

                return _chart.AxisY.DataFormat;
            }
        }

        /// <summary>
        /// Gets/sets current map detail level.
        /// </summary>
        [Category("Map")]
        [DefaultValue(0)]
        public int DetailLevel
        {
            get
            {
                if (!IsChartAttached)
                {
                    return _mapSettings.GetDetailLevel();
                }
                return _gallery.DetailLevel;
            }
            set
            {
                if (!IsChartAttached)
                {
                    _mapSettings.SetDetailLevel(value);
                    return;
                }
                _gallery.DetailLevel = value;
            }
        }

        /// <summary>
        /// Gets the map maximum detail level.
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public int MaxDetailLevel
        {
            get
            {
                return _gallery.MaxDetailLevel;
            }
        }

        /// <summary>
        /// Gets a collection of LabelLinks
        /// </summary>
        [DefaultValue(null)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        [Category("Map")]
        public LabelLinkCollection LabelLinks
        {
            get
            {
                return _gallery.LabelLinks;
            }
        }

        /// <summary>
        /// Gets/sets a collection of LabelStyle application on regions.
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public LabelStyles LabelStyles
        {
            get
            {
                return _gallery.LabelStyles;
            }
            set
            {
                _gallery.LabelStyles = value;
            }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        [Category("Map")]
        public LabelStylesSettings LabelStylesSettings
        {
            get
            {
                return _gallery.LabelStylesSettings;
            }
        }

        /// <summary>
        /// Gets the Maps Installation base path
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false), EditorBrowsable(EditorBrowsableState.Never)]
        public string MapSourceBasePath
        {
            get
            {
                return _gallery.MapSourceBasePath;
            }
            set
            {
                _gallery.MapSourceBasePath = value;
            }
        }

        /// <summary>
        /// Gets/sets Map source FileFolder\FileName.
        /// </summary>
        [Category("Map")]
        [Editor(typeof(MapExternalEditor), typeof(UITypeEditor))]
        [DefaultValue(DefaultMapSource)]
        public string MapSource
        {
            // While detached, reads and writes go to the kept settings, and the stored value is
            // applied on attach.
            get
            {
                if (!IsChartAttached)
                {
                    return _mapSettings.GetMapSource();
                }
                return _gallery.MapSource;
            }
            set
            {
                if (!IsChartAttached)
                {
                    _mapSettings.SetMapSource(value);
                    return;
                }
                _gallery.MapSource = value;
            }
        }

        /// <summary>
        /// Gets/sets a string used as a separator for multi line composite titles.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public string TitleSeparator
        {
            get
            {
                return _gallery.TitleSeparator;
            }
            set
            {
                _gallery.TitleSeparator = value;
            }
        }

        /// <summary>
        /// Gets/sets the font to be used to draw titles on this control.
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public Font TitleFont
        {
            get
            {
                return _gallery.TitleFont;
            }
            set
            {
                _gallery.TitleFont = value;
            }
        }

        [Category("Map")]
        public Color RegionAlternateTextColor
        {
            get
            {
                if (IsChartAttached)
                {
                    return _gallery.RegionAlternateTextColor;
                }
                return _mapSettings.GetRegionAlternateTextColor();
            }
            set
            {
                if (!IsChartAttached)
                {
                    _mapSettings.SetRegionAlternateTextColor(value);
                    return;
                }
                _gallery.RegionAlternateTextColor = value;
            }
        }

        /// <summary>
        /// Gets/sets the label link file of the map
        /// </summary>
        [Editor(typeof(LabelLinkEditor), typeof(UITypeEditor))]
        public string LabelLinkFile
        {
            get
            {
                if (!IsChartAttached)
                {
                    return _mapSettings.GetLabelLinkFile();
                }
                return _gallery.LabelLinkFile;
            }
            set
            {
                if (!IsChartAttached)
                {
                    _mapSettings.SetLabelLinkFile(value);
                    return;
                }
                _gallery.LabelLinkFile = value;
            }
        }

        /// <summary>
        /// Sets a LabelLink file for the current map
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void SetLabelLinkFileWizard(string value)
        {
            _gallery.LabelLinks.SetLinkFilePath(value);
        }

        /// <summary>
        /// Gets the Map default point attributes settings
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public DefaultAttributes DefaultAttributes
        {
            get
            {
                return _gallery.DefaultAttributes;
            }
        }

        /// <summary>
        /// Gets the Map default point attributes for highlighting
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public PointAttributes DefaultHighlightAttributes
        {
            get
            {
                return _gallery.DefaultHighlightAttributes;
            }
        }

        /// <summary>
        /// Get an annotation objects list
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        [DefaultValue(null)]
        public AnnotationList AnnotationObjectsList
        {
            get
            {
                return _gallery.AnnotationObjectsList;
            }
        }

        /// <summary>
        /// Gets the Maps dummy labellink file
        /// </summary>
        [Browsable(false)]
        public XmlDocument DummyLabelLinkFile
        {
            get
            {
                return _gallery.DummyLabelLinkFile;
            }
        }

        /// <summary>
        /// Gets the list of regions visible by maximum detail level 
        /// </summary>
        [Browsable(false), EditorBrowsable(EditorBrowsableState.Never)]
        public VisibleMapRegions MaxDetailRegions
        {
            get
            {
                return _gallery.MaxDetailRegions;
            }
        }

        /// <summary>
        /// Gets the list of regions visible in the current map
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        [DefaultValue(null)]
        public VisibleMapRegions VisibleMapRegions
        {
            get
            {
                return _gallery.VisibleMapRegions;
            }
        }

        /// <summary>
        /// Gets the last region drilled down or null
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        [DefaultValue(null)]
        public MapRegion DrillDownMapRegion
        {
            get
            {
                return _gallery.DrillDownMapRegion;
            }
        }

        #region Indexers
        /// <summary>
        /// Returns the PointAttributes of a region indexed by its display text
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public PointAttributes this[string displaytext]
        {
            get
            {
                // Looks the region up by display text, unlike FindMapRegion(string), which
                // searches from data. Returns null when no region matches.
                MapRegion mapRegion = FindMapRegion(displaytext, LabelLinkSearchTypes.FromDisplay);
                if (mapRegion != null)
                {
                    return mapRegion.PointAttributes;
                }
                return null;
            }
        }
        #endregion

        [Obsolete("When Map derived from Chart map.Data was confusing. Please use map.Data now"), Browsable(false)]
        public MapDataObj MapData
        {
            get
            {
                return Data;
            }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public MapDataObj Data
        {
            // When the map gallery is not active, the chart's own Y values are wrapped. That path
            // requires an attached chart. Each call returns a new wrapper.
            get
            {
                if (_gallery == null)
                {
                    return null;
                }

                if (!_gallery.IsActive)
                {
                    return new MapDataObj(this._chart.Data.Y);
                }

                if (_gallery.MapData != null)
                {
                    return new MapDataObj(((IData)_gallery.MapData.Data).Y);
                }

                return null;
            }
        }

        /// <summary>
        /// Repaints the chart.
        /// </summary>
        internal void RequestRepaint(RepaintFlags flags)
        {
            if (Ambient != null)
                Ambient.Repaint(flags);
        }

        internal bool WinnerAttached
        {
            get
            {
                return WinnerCallback != null;
            }

        }

        internal bool DetailLevelChangedAttached
        {
            get
            {
                return DetailLevelChanged != null;
            }
        }

        internal bool DrillingDownAttached
        {
            get
            {
                return DrillingDown != null;
            }
        }

        internal bool DrilledDownAttached
        {
            get
            {
                return DrilledDown != null;
            }
        }
        internal bool CancellingDrillDownAttached
        {
            get
            {
                return CancellingDrillDown != null;
            }
        }
        internal bool CancelledDrillDownAttached
        {
            get
            {
                return CancelledDrillDown != null;
            }
        }

        /// <summary>
        /// Gets/sets the drill down mode of the map
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public DrillDownMode DrillDownMode
        {
            set
            {
                _gallery.DrillDownMode = value;
            }
            get
            {
                return _gallery.DrillDownMode;
            }
        }

        /// <summary>
        /// Gets/sets the WinnerSeriesType property
        /// </summary>
        [DefaultValue(WinnerSeriesType.Max)]
        [Category("Map")]
        public WinnerSeriesType WinnerSeriesType
        {
            set
            {
                if (!IsChartAttached)
                {
                    _mapSettings.SetWinnerSeriesType(value);
                    return;
                }
                _gallery.WinnerSeriesType = value;
            }
            get
            {
                if (IsChartAttached == false)
                {
                    return _mapSettings.GetWinnerSeriesType();
                }
                return _gallery.WinnerSeriesType;
            }
        }

        /// <summary>
        /// Gets/sets the culture property for the current instance of the map, used in formatting text
        /// </summary>
        /// <remarks>The default is Current Thread Culture.</remarks>
        /// <value>An <see cref="CultureInfo"/> value.</value>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public CultureInfo Culture
        {
            set
            {
                _culture = value;
            }
            get
            {
                if (_culture != null)
                {
                    return _culture;
                }
                else if (_chart != null)
                {
                    return _chart.Culture;
                }
                return CultureInfo.CurrentCulture;
            }
        }
        #endregion

        #region Methods

        /// <summary>
        /// Retrieves the applicative command ID from the Map Command ID. This is to be used to trigger the command associated with this ID.
        /// </summary>
        /// <param name="id"></param>
        /// <returns>Returns the associated ID in the context of the application or -1 if the command doesn't exist.</returns>
        public int GetMapCommandID(MapCommandId id)
        {
            if (_gallery == null)
            {
                return -1;
            }
            return _gallery.GetCommandId(id);
        }

        /// <summary>
        /// Converts a relative point into a location.
        /// </summary>
        /// <param name="pt"></param>
        /// <returns></returns>
        public Point ConvertPointToScale(Point pt)
        {
            // An empty point maps to Point.Empty instead of being converted, so the origin (0,0)
            // never reaches the gallery.
            if (_gallery == null || pt.IsEmpty)
            {
                return Point.Empty;
            }
            return _gallery.MapToChartPoint(pt);

        }

        /// <summary>
        /// Converts an array of relative points into locations.
        /// </summary>
        /// <param name="points"></param>
        /// <returns></returns>
        public Point[] ConvertPointsToScale(Point[] points)
        {
            // The result has the input's length, and each point goes through ConvertPointToScale.
            // A null array throws.
            Point[] ret = new Point[points.Length];
            int i = 0;
            foreach (Point p in points)
            {
                ret[i++] = ConvertPointToScale(p);
            }
            return ret;
        }

        /// <summary>
        /// Checks if the RegionAlternate color has been set
        /// </summary>
        /// <returns></returns>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool ShouldSerializeRegionAlternateTextColor()
        {
            return _gallery.ShouldSerializeRegionAlternateTextColor();
        }
        
        /// <summary>
        /// Find a map region in the map by its descriptor (label link value if exits or a derived value).
        /// </summary>
        /// <param name="descriptor"></param>
        /// <returns></returns>
        public MapRegion FindMapRegion(string descriptor)
        {
            return FindMapRegion(descriptor, LabelLinkSearchTypes.FromData);
        }

        /// <summary>
        /// Find a map region in the map by its descriptor using different parameters.
        /// </summary>
        /// <param name="descriptor"></param>
        /// <param name="labelLinkSearch"></param>
        /// <returns></returns>
        public MapRegion FindMapRegion(string descriptor, LabelLinkSearchTypes labelLinkSearch)
        {
            return _gallery.FindRegionByLabel(descriptor, labelLinkSearch);
        }


        /// <summary>
        /// Cancel the last region drill down.
        /// </summary>
        public void CancelDrillDown()
        {
            if (_gallery != null)
            {
                // A null region is passed to ask the gallery to undo the last drill down.
                _gallery.NotifyDrillDown(null);
            }
        }

        /// <summary>
        /// Cancel the last zoom (panning).
        /// </summary>
        public void CancelZoom()
        {
            if (_gallery != null)
            {
                _gallery.ResetSelection();
            }
        }

        /// <summary>
        /// Re-calculates the map attributes.
        /// </summary>
        public void Recalculate()
        {
            // Conditional attributes are recalculated before the layout refresh so the layout uses
            // current values. Requires an attached chart.
            if (Chart.ConditionalAttributes.Count > 0)
            {
                Chart.ConditionalAttributes.Recalculate();
            }
            _gallery.RefreshLayout();
        }

        /// <summary>
        /// Exports the Map structure.
        /// </summary>
        /// <param name="stream">the stream to write to</param>
        public bool ExportMap(Stream stream)
        {
            return _gallery.SaveMapData(stream);
        }

        /// <summary>
        /// Imports the Map structure.
        /// </summary>
        /// <param name="stream">the stream to read from</param>
        public void ImportMap(Stream stream)
        {
            _gallery.LoadMapData(stream);
        }

        #region Cascaded Events
        #region Callbacks

        /// <summary>
        /// Raises the WinnerCallback event.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="wdea">WinnerDelegateEventArgs containing event data.</param>
        protected internal void OnWinnerCallback(object sender, WinnerDelegateEventArgs wdea)
        {
            if (WinnerCallback != null)
            {
                WinnerCallback(sender, wdea);
            }
        }
        /// <summary>
        /// Raises the DetailLevelChanged event.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">An EventArgs that contains the event data.</param>
        protected internal void OnDetailLevelChanged(object sender, EventArgs e)
        {
            if (DetailLevelChanged != null)
            {
                DetailLevelChanged(sender, e);
            }
        }

        /// <summary>
        /// Raises the DrillingDown event.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="drillEventArgs">A MapDrillEventArgs that contains the event data.</param>
        internal void RaiseDrillingDown(object sender, MapDrillEventArgs drillEventArgs)
        {
            if (DrillingDown != null)
            {
                DrillingDown(sender, drillEventArgs);
            }
        }

        /// <summary>
        /// Raises the DrilledDown event.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="eventArgs">An EventArgs that contains the event data.</param>
        internal void RaiseDrilledDown(object sender, EventArgs eventArgs)
        {
            if (DrilledDown != null)
            {
                DrilledDown(sender, eventArgs);
            }
        }

        /// <summary>
        /// Raises the CancellingDrillDown event.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="mapDrillEventArgs">A MapDrillEventArgs that contains the event data.</param>
        internal void RaiseCancellingDrillDown(object sender, MapDrillEventArgs mapDrillEventArgs)
        {
            if (CancellingDrillDown != null)
            {
                CancellingDrillDown(sender, mapDrillEventArgs);
            }
        }

        internal void RaiseCancelledDrillDown(object sender, EventArgs eventArgs)
        {
            if (CancelledDrillDown != null)
            {
                CancelledDrillDown(sender, eventArgs);
            }
        }

        /// <summary>
        /// Highlight and attribute changes only flag the gallery; the actual work is left to the
        /// gallery.
        /// </summary>
        internal void OnAttributesChanged(object sender, EventArgs e)
        {
            _gallery.AttributesChanged = true;
        }

        internal void OnHighlighted(object sender, HighlightEventArgs e)
        {
            _gallery.AttributesChanged = true;
        }

        #endregion
        #endregion
        #endregion

        #region Interface Implementations
        #region IExtensionX Members


        /// <summary>
        /// Called by the chart with a container to attach and with null to detach. Detaching
        /// assumes a chart was attached before, since it dereferences _chart.
        /// </summary>
        bool IExtensionX.Attach(IContainerX container)
        {
            if (container != null)
            {
                // The license check runs before any state changes, so an expired evaluation throws
                // and leaves the map unattached.
                CheckLicensed(container);
                _chart = container as Chart;
                // Scaling is added to the random data style while attached and removed again on
                // detach.
                _chart.RandomData.Style |= RandomDataStyles.Scaling;

                // After a licensed load, the gallery restored into the chart's extensions replaces
                // the one built in the constructor. The map source is set again on it, and the
                // flag is cleared so later attaches reuse that gallery.
                if (_extensionLoaded)
                {
                    _gallery = (MapGallery)_chart.Extensions.Find(typeof(MapGallery));
                    _gallery.AttachMap(this);
                    _gallery.LoadMapSource(_gallery.MapSource, false);
                    _extensionLoaded = false;
                }
                else
                {
                    _gallery.AttachMap(this);
                }
                // A chart opened from a file whose gallery was this map's, held only in its own
                // entry, has the gallery value None (no command gave it one): the map reads its
                // regions again (the file holds only the source) and takes the gallery again, as
                // InitializeCommands does once the commands are restored. Held in the list, it has
                // its command's value, which the XML layout keeps with a built-in type in place of
                // the gallery object.
                if ((_chart.Gallery == Gallery.None || _chart.Gallery > Gallery.Gantt && _chart.GalleryAttributes.GetType().Assembly == typeof(Chart).Assembly) && _chart.GalleryAttributes != _gallery)
                {
                    _gallery.MapSource = _gallery.MapSource;
                    _chart.GalleryAttributes = _gallery;
                }
                RequestRepaint(RepaintFlags.Full);
                return true;
            }
            else
            {
                // Unhooks the gallery first; _chart is still needed to clear the Scaling style
                // before it is set to null.
                _gallery.AttachMap(null);
        
                _chart.RandomData.Style &= ~RandomDataStyles.Scaling;
                _chart = null;
                return false;
            }
        }

        ExtensionInfo IExtensionX.ExtensionInfo
        {
            get
            {
                ExtensionInfo extension = new ExtensionInfo();

                extension.Name = "Maps";
                extension.Version = 1;
                extension.SelectChartGallery = "Select a Map";

                extension.ActionMap = new StringDictionary();
                extension.ActionMap.Add("DataWizard", "Adjust Data to Map");
                return extension;
            }
        }

        /// <summary>
        /// The chart may drop the maps gallery when commands are restored, so it is assigned again
        /// here. Returning false is passed back to the chart unchanged.
        /// </summary>
        bool IExtensionX.InitializeCommands(CommandCollection commands)
        {
            _gallery.HandleCommands(commands);

            // attach the maps gallery again upon restoring the commands
            if (_chart != null)
            {
                if (_isGallery && _chart.GalleryAttributes != _gallery)
                {
                    _chart.GalleryAttributes = _gallery;
                    _chart.RandomData.Update();
                }
            }
            
            return false;
        }

        /// <summary>
        /// "E" selects a map element by the index in swords[1], which must parse as an int. Any
        /// other tag builds a scroll track, horizontal only for "H".
        /// </summary>
        IUIObject IExtensionX.GetUIObjectFromString(string[] swords)
        {
            if (swords[0] == "E")
            {
                return _gallery.MapElementCollection[int.Parse(swords[1])];
            }
            else
            {
                return new MapGalleryScrollTrack(swords[0] == "H", _gallery);
            }
        }

        #endregion

        #region IPersistable Members

        /// <summary>
        /// Writes or reads the extension's state. The file version is switched to the "_Build"
        /// value only while this method runs and is restored at the end, so code elsewhere keeps
        /// seeing the caller's version.
        /// </summary>
        void IPersistable.Serialize(bool writing, IPersistBase ar)
        {
            // DetailLevel is used as the default "_Build" value; with a default of 2, a stream
            // without "_Build" is read as file version 2.
            int build = DefaultDetailLevel;
            int backupVersion = ar.FileVersion;
            ar.Serialize("_Build", ref build, build);
            ar.FileVersion = build;

            // Without the License flag the gallery itself is persisted here. With the flag set,
            // reading only marks that the gallery must be taken from the chart's extensions on the
            // next Attach, and writing clears that mark.
            if ((ar.Flags & PersFlags.License) == 0)
            {
                _extensionLoaded = false;
                _gallery = (MapGallery)ar.Serialize("MapGallery", _gallery, null, ObjFlags.None);
            }
            else
            {
                _extensionLoaded = !writing;
            }
            ar.Serialize("CurrentGallery", ref _isGallery, true);

            ar.FileVersion = backupVersion;
        }

        #endregion

        #region IRequiresAmbient

        /// <summary>
        /// The ambient is kept even before a gallery exists, and is passed on to it when one does.
        /// </summary>
        void IRequiresAmbient.SetAmbient(IAmbient ambient)
        {
            _ambient = ambient;

            if (_gallery != null)
            {
                _gallery.ApplyAmbient(ambient);
            }
        }

        #endregion

        #region IDisposable Members

        /// <summary>
        /// Removes the handlers and extensions added on attach, drops the chart reference and
        /// disposes the component.
        /// </summary>
        void IDisposable.Dispose()
        {
            if (_chart != null)
            {
                DetachChartHandlers();
                _chart.Extensions.Remove(_gallery);
                _chart.Extensions.Remove(this);
            }
            _chart = null;
            base.Dispose();
        }

        #endregion

        #endregion

        #region Map values encapsulation

        /// <summary>
        /// Encapsulates the map property values while no chart is attached
        /// </summary>
        internal class MapSettings
        {
            /// <summary>
            /// Holds property values set while no chart is attached and replays them through the
            /// Map setters on attach.
            /// </summary>
            MapGallery map;
            private bool _unsavedProperties;
            /// <summary>
            /// A detached map reports the designer default.
            /// </summary>
            private string _mapSource = DefaultMapSource;
            private int _detailLevel;
            private Color _regionAlternateTextColor;
            /// <summary>
            /// Matches the DefaultValue of WinnerSeriesType.
            /// </summary>
            private WinnerSeriesType _winnerSeriesType = WinnerSeriesType.Max;
            private string _labelLinkFile = string.Empty;
            private bool _currentGallery = true;

            public MapSettings(MapGallery gallery)
            {
                map = gallery;
                // Color.Empty marks an alternate text color that was never set.
                _regionAlternateTextColor = Color.Empty;
            }

            public bool IsDirty()
            {
                return _unsavedProperties;
            }

            public void SetDirty(bool value)
            {
                _unsavedProperties = value;
            }

            /// <summary>
            /// Order follows the public setters. CurrentGallery is applied before the label link
            /// file and map source so those go to an attached map.
            /// </summary>
            public void ApplyTo(Map value)
            {
                if (!_unsavedProperties)
                {
                    return;
                }
                value.DetailLevel = GetDetailLevel();
                value.RegionAlternateTextColor = GetRegionAlternateTextColor();
                value.WinnerSeriesType = GetWinnerSeriesType();
                value.CurrentGallery = GetCurrentGallery();
                value.LabelLinkFile = _labelLinkFile;
                value.MapSource = GetMapSource();
                _unsavedProperties = false;
            }

            public string GetLabelLinkFile()
            {
                return _labelLinkFile;
            }

            public void SetLabelLinkFile(string value)
            {
                _labelLinkFile = value;
                SetDirty(true);
            }

            public void SetCurrentGallery(bool value)
            {
                _currentGallery = value;
                SetDirty(true);
            }

            public bool GetCurrentGallery()
            {
                return _currentGallery;
            }

            public void SetDetailLevel(int value)
            {
                _detailLevel = value;
                SetDirty(true);
            }

            public int GetDetailLevel()
            {
                return _detailLevel;
            }

            public void SetMapSource(string value)
            {
                _mapSource = value;
                SetDirty(true);
            }

            public string GetMapSource()
            {
                return _mapSource;
            }

            public void SetRegionAlternateTextColor(Color value)
            {
                _regionAlternateTextColor = value;
                SetDirty(true);
            }

            public Color GetRegionAlternateTextColor()
            {
                return _regionAlternateTextColor;
            }

            public void SetWinnerSeriesType(WinnerSeriesType value)
            {
                _winnerSeriesType = value;
                SetDirty(true);
            }

            public WinnerSeriesType GetWinnerSeriesType()
            {
                return _winnerSeriesType;
            }
        }
        #endregion

        #region Licensing

        private void CheckLicensed(IContainerX container)
        {
            string message;
            LicenseTypes license = container.CheckExtension("Maps", out message);

            // Only an expired evaluation is rejected. Other license states attach normally.
            if ((license& LicenseTypes.EvaluationExpired) != 0)
            {
                throw new LicenseException(this.GetType(), this, message);
            }
        }
        #endregion

        #region IKeyboardX Members

        bool IKeyboardX.KeyDown(KeyEventArgs e)
        {
            if (_gallery == null)
            {
                return false;
            }
            return _gallery.HandleKeyDown(e);
        }

        bool IKeyboardX.KeyUp(KeyEventArgs e)
        {
            if (_gallery == null)
            {
                return false;
            }
            return _gallery.HandleKeyUp(e);
        }

        /// <summary>
        /// The focus change is answered by whether the gallery allows zooming.
        /// </summary>
        bool IKeyboardX.SetFocus(bool hasFocus)
        {
            if (_gallery == null)
            {
                return false;
            }
            return _gallery.CheckZoomAllowed(hasFocus);
        }

        #endregion
    }
}
