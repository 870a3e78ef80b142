using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Imaging;
using System.Globalization;
using System.IO;
using System.Runtime.Serialization;
using System.Text;
using System.Windows.Forms;
using DravoTec.WinForms.Adornments;
using DravoTec.WinForms.Internal;
using DravoTec.WinForms.Internal.Highlight;

namespace DravoTec.WinForms
{
	/// <summary>
	/// The chart's object model (series, points, axes, panes, titles, data), its update batching,
	/// import and export, and the ambient services the chart's parts call back on.
	/// </summary>
	public partial class Chart
	{
		#region Fields

		/// <summary>
		/// The layout and scale state of the chart; the painter, axes and bars read it as the
		/// ambient's ScaleInfo.
		/// </summary>
		private ChartScaleInfo scaleInfo;
		private SeriesPainter currentPainter;
		private bool modified;
		private bool hasUrls;
		private int updateCount;
		private RepaintFlags updateFlags;

		#endregion

		#region Object model

		/// <summary>
		/// The attributes of all series; values set here apply to every series that does not set
		/// its own.
		/// </summary>
		[Category("Attributes"), DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public GlobalAttributes AllSeries
		{
			get { return globalAttributes; }
		}

		/// <summary>
		/// The attributes of each series.
		/// </summary>
		[Category("Attributes"), DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public SeriesAttributesCollection Series
		{
			get
			{
				if (seriesAttributes == null)
					seriesAttributes = new SeriesAttributesCollection(this);
				// The data's series count changes at once; the collection follows it here, not at the next paint.
				seriesAttributes.SyncWithData(displayedData);
				return seriesAttributes;
			}
		}

		/// <summary>
		/// The attributes of single points (Points[point] for all series, Points[series, point]).
		/// </summary>
		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public PointAttributesCollection Points
		{
			get
			{
				if (pointAttributes == null)
					pointAttributes = new PointAttributesCollection(this);
				return pointAttributes;
			}
		}

		/// <summary>
		/// The chart's values.
		/// </summary>
		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public DataValues Data
		{
			get { return dataValues; }
		}

		[Category("Axes"), DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public AxisXCollection AxesX
		{
			get { return axesX; }
		}

		/// <summary>
		/// The main X axis.
		/// </summary>
		[Category("Axes"), DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public AxisX AxisX
		{
			get { return axesX[0]; }
		}

		/// <summary>
		/// The main Y axis (the first Y axis of the first pane).
		/// </summary>
		[Category("Axes"), DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public AxisY AxisY
		{
			get { return panes[0].AxisY; }
		}

		[Category("Axes"), DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public PaneCollection Panes
		{
			get { return panes; }
		}

		[Category("General"), DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public TitleCollection Titles
		{
			get
			{
				if (titles == null)
				{
					titles = new TitleCollection(this);
				}
				return titles;
			}
		}

		[Category("General"), DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public Attributes3D View3D
		{
			get { return attributes3D; }
		}

		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public Printer Printer
		{
			get
			{
				if (printer == null)
					printer = new Printer(this);
				return printer;
			}
		}

		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public RealTimeSettings RealTime
		{
			get { return dataValues.RealTime; }
		}

		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public RandomData RandomData
		{
			get
			{
				if (randomData == null)
					randomData = new RandomData(dataValues);
				else
					randomData.Attach(dataValues);
				return randomData;
			}
		}

		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public PersonalizeAttributes Personalize
		{
			get { return personalizeAttributes; }
		}

		[Category("Behavior"), DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public HighlightAttributes Highlight
		{
			get { return highlightAttributes; }
		}

		[Category("Attributes"), DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public ConditionalAttributesCollection ConditionalAttributes
		{
			get
			{
				if (conditionalAttributes == null)
					conditionalAttributes = new ConditionalAttributesCollection(this, Points);
				return conditionalAttributes;
			}
		}

		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public DataSourceSettings DataSourceSettings
		{
			get
			{
				if (dataSourceSettings == null)
					dataSourceSettings = new DataSourceSettings(this);
				return dataSourceSettings;
			}
		}

		/// <summary>
		/// The object the chart reads its data from (a DataTable, DataView, DataSet, data reader,
		/// binding source or data provider).
		/// </summary>
		[Category("Data"), DefaultValue(null), AttributeProvider(typeof(IListSource))]
		public object DataSource
		{
			get { return dataSourceSettings != null ? dataSourceSettings.DataSource : null; }
			set { DataSourceSettings.DataSource = value; }
		}

		/// <summary>
		/// The commands of the toolbar and menus, built on first use.
		/// </summary>
		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public CommandCollection Commands
		{
			get
			{
				UpdateCommands(false, false, false);
				return commands;
			}
		}

		#endregion

		#region Appearance

		[Category("Appearance"), DefaultValue(AxesStyle.FlatFrame)]
		public AxesStyle AxesStyle
		{
			get { return axesStyle; }
			set
			{
				if (axesStyle == value)
					return;
				axesStyle = value;
				InvalidateChart(RepaintFlags.Scale | RepaintFlags.Layout | RepaintFlags.Paint | RepaintFlags.UpdateCommands);
			}
		}

		[Category("Behavior"), DefaultValue(AllowChanges.Default)]
		public AllowChanges AllowChanges
		{
			get { return allowedChanges; }
			set
			{
				allowedChanges = value;
				Repaint(RepaintFlags.UpdateCommands);
			}
		}

		/// <summary>
		/// The chart's background colour: its own colour when one is set (also by a
		/// SolidBackground adornment), otherwise the palette's background colour.
		/// </summary>
		public override Color BackColor
		{
			get { return ambientBackColor.Get(this); }
			set
			{
				// Assigning the colour the chart already shows keeps it following the palette.
				if (value == ambientBackColor.Get(this))
					return;
				ambientBackColor.Set(value);
				if (!value.IsEmpty && value.A == 255)
					base.BackColor = value;
				InvalidateChart(RepaintFlags.Paint | RepaintFlags.Window);
			}
		}

		public override void ResetBackColor()
		{
			BackColor = Color.Empty;
		}

		/// <summary>
		/// The colour of the plot area.
		/// </summary>
		[Category("Appearance")]
		public Color PlotAreaColor
		{
			get { return ambientForeColor.Get(this); }
			set
			{
				ambientForeColor.Set(value);
				InvalidateChart(RepaintFlags.Paint);
			}
		}

		/// <summary>
		/// The colour of the area around the plot.
		/// </summary>
		[Category("Appearance")]
		public Color PageColor
		{
			get { return borderColor.IsEmpty ? DefaultPageColor : borderColor; }
			set
			{
				borderColor = value;
				InvalidateChart(RepaintFlags.Paint | RepaintFlags.Window);
			}
		}

		/// <summary>
		/// The space between the plot area and the chart's edges, in logical units; all zero means
		/// automatic.
		/// </summary>
		[Category("Appearance"), DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public Margins PlotAreaMargin
		{
			get { return margins; }
		}

		/// <summary>
		/// The adornment that fills the plot area; null fills it with PlotAreaColor.
		/// </summary>
		[Browsable(false), DefaultValue(null)]
		public IAdornment PlotAreaBackground
		{
			get { return adornment; }
			set
			{
				adornment = value;
				SetAdornmentHost(adornment);
				InvalidateChart(RepaintFlags.Paint);
			}
		}

		/// <summary>
		/// The mask of the tooltip shown over a point (see the info string masks); null uses the
		/// default mask of the element.
		/// </summary>
		[Category("Behavior"), DefaultValue(null)]
		public string ToolTipFormat
		{
			get { return templateName; }
			set { templateName = value; }
		}

		/// <summary>
		/// The culture used to format values and texts.
		/// </summary>
		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public CultureInfo Culture
		{
			get { return ambientCulture.Get(null); }
			set
			{
				ambientCulture.Set(value);
				InvalidateChart(RepaintFlags.All);
			}
		}

		/// <summary>
		/// Whether the user changed the chart since it was loaded or last saved.
		/// </summary>
		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public bool Dirty
		{
			get { return modified; }
			set { modified = value; }
		}

		/// <summary>
		/// Height reserved at the bottom of the chart for the licence message; zero when licensed.
		/// </summary>
		internal int NagMessageHeight
		{
			get
			{
				if (licenseChecker == null || licenseChecker.IsLicensed(true))
					return 0;
				return ((IAmbientDisplay)this).AmbientFont.Height;
			}
		}

		/// <summary>
		/// Replaces a message of the string table for this chart (null restores the default).
		/// </summary>
		public void SetMessageText(string key, string text)
		{
			if (propertyBag == null)
			{
				if (text == null)
					return;
				propertyBag = new Hashtable();
			}
			if (text == null)
				propertyBag.Remove(key);
			else
				propertyBag[key] = text;
			InvalidateChart(RepaintFlags.Paint);
		}

		#endregion

		#region Zooming

		/// <summary>
		/// Whether zooming is on: dragging over the plot zooms into the dragged range. Turning it
		/// off shows the whole range again.
		/// </summary>
		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public bool Zoom
		{
			get { return dirtyFlag; }
			set
			{
				if (dirtyFlag == value)
					return;
				dirtyFlag = value;
				if (!value)
				{
					foreach (Axis axis in GetAllAxes(true))
						axis.ZoomOff();
				}
				InvalidateChart(RepaintFlags.Scale | RepaintFlags.Paint | RepaintFlags.UpdateCommands);
			}
		}

		/// <summary>
		/// Zooms the X axis around the centre of its range so that percent of it (100 = all)
		/// fills the plot, e.g. 200 shows half the range.
		/// </summary>
		public void ZoomToPercentage(int percent)
		{
			if (percent <= 100)
			{
				Zoom = false;
				return;
			}
			AxisX axis = AxisX;
			double min;
			double max;
			axis.GetScrollView(out min, out max);
			double center = (min + max) / 2;
			double half = (max - min) * 50.0 / percent;
			axis.Zoom(center - half, center + half);
			dirtyFlag = true;
			InvalidateChart(RepaintFlags.Scale | RepaintFlags.Paint | RepaintFlags.UpdateCommands);
		}

		#endregion

		#region Update batching and repainting

		/// <summary>
		/// Starts a batch of changes; the chart is not laid out or repainted until the matching
		/// EndUpdate (the frame's IgnoreLayout counts the batches).
		/// </summary>
		public void BeginUpdate()
		{
			if (frame != null)
				frame.IgnoreLayout++;
			if (updateCount++ == 0)
			{
				internalFlags |= ChartFlags.RepaintDeferred;
				updateFlags = RepaintFlags.None;
			}
		}

		/// <summary>
		/// Ends a batch of changes and applies the repaints they asked for.
		/// </summary>
		public void EndUpdate()
		{
			if (updateCount == 0)
				return;
			if (frame != null)
				frame.IgnoreLayout--;
			if (--updateCount != 0)
				return;
			internalFlags &= ~ChartFlags.RepaintDeferred;
			RepaintFlags flags = updateFlags | (scaleInfo.m_pendingUpdates & (RepaintFlags.Layout | RepaintFlags.Window | RepaintFlags.Paint));
			updateFlags = RepaintFlags.None;
			ApplyRepaintFlags(flags | RepaintFlags.Paint);
		}

		/// <summary>
		/// Ends a batch of changes without repainting (the changes stay pending).
		/// </summary>
		public void CancelUpdate()
		{
			if (updateCount == 0)
				return;
			if (frame != null)
				frame.IgnoreLayout--;
			if (--updateCount == 0)
			{
				internalFlags &= ~ChartFlags.RepaintDeferred;
				updateFlags = RepaintFlags.None;
			}
		}

		/// <summary>
		/// Records what a change needs redone and has the chart, its bars and its commands
		/// repainted accordingly (after the batch when updates are deferred).
		/// </summary>
		internal void InvalidateChart(RepaintFlags flags)
		{
			if (scaleInfo == null)
				return;
			if ((internalFlags & ChartFlags.RepaintDeferred) != 0)
				updateFlags |= flags;
			ApplyRepaintFlags(flags);
			Repaint(flags);
		}

		/// <summary>
		/// The rectangle the chart's plot is laid out in: the drawing surface, or the whole control
		/// before the surface exists.
		/// </summary>
		private Rectangle GetLayoutRectangle()
		{
			if (hitTestRoot != null && hitTestRoot.Width > 0 && hitTestRoot.Height > 0)
				return hitTestRoot.ClientRectangle;
			return ClientRectangle;
		}

		/// <summary>
		/// Finishes the construction: creates the drawing surface, docks the bars and lays the
		/// chart out.
		/// </summary>
		private void CompleteInitialization()
		{
			InitializeDrawPanel();
			AttachSizeHandler();
			Size = new Size(DefaultWidth, DefaultHeight);
			ApplyDoubleBuffering();
			MergeRepaintFlags(ref updateFlags);
			updateFlags = RepaintFlags.None;
			ApplyRepaintFlags(RepaintFlags.Layout | RepaintFlags.Window | RepaintFlags.Scale);
		}

		/// <summary>
		/// After a load: the loaded styles and colours take effect.
		/// </summary>
		private void ApplyLoadedSettings()
		{
			SetChartStyles(chartStyles);
			ApplyDoubleBuffering();
			if (seriesAttributes != null)
				seriesAttributes.SyncWithData(displayedData);
			if (scaleInfo != null)
				scaleInfo.m_bHorizontal = globalAttributes.ComputeHorizontal();
		}

		/// <summary>
		/// After a load: the layout is redone for the loaded bars, titles and axes.
		/// </summary>
		private void UpdateLayoutState()
		{
			if (frame != null)
				frame.HasSize = Width > 0 && Height > 0;
			scaleInfo.m_pendingUpdates |= RepaintFlags.Layout | RepaintFlags.Window | RepaintFlags.Scale;
		}

		/// <summary>
		/// Removes every extension and starts an empty collection (created on first use).
		/// </summary>
		private void ResetExtensions()
		{
			if (extensionItems != null)
			{
				extensionItems.Detach(true);
				extensionItems = null;
			}
		}

		/// <summary>
		/// Takes the bars, border and background off the frame and puts the default border and
		/// background back (unless the chart is being disposed).
		/// </summary>
		private void ResetFrame(bool disposing)
		{
			if (frame == null)
				return;
			// Disposing releases the bar windows and the drawing surface; otherwise the frame
			// only lets go of its bars and keeps the surface.
			AttachDrawPanel(disposing);
			if (disposing)
				return;
			ApplyDefaultBorder();
			ApplyDefaultBackground();
		}

		#endregion

		#region Import and export

		/// <summary>
		/// Loads the chart (or its template, or its data as text) from a stream.
		/// </summary>
		public void Import(FileFormat format, Stream stream)
		{
			switch (format)
			{
			case FileFormat.Binary:
			case FileFormat.BinaryTemplate:
				ImportFrom(new BinaryDeserializer(stream), format == FileFormat.BinaryTemplate ? templateContents : defaultContents);
				break;
			case FileFormat.Xml:
				ImportFrom(new XmlReadPersist(stream, this, CultureInfo.InvariantCulture), defaultContents);
				break;
			case FileFormat.Text:
				ImportText(stream);
				break;
			default:
				throw new InvalidEnumArgumentException("format", (int)format, typeof(FileFormat));
			}
			Dirty = false;
		}

		/// <summary>
		/// Loads the chart from the file named by path, in the format its extension tells
		/// (.xml, .txt, otherwise binary).
		/// </summary>
		public void Import(string path)
		{
			using (FileStream stream = new FileStream(path, FileMode.Open, FileAccess.Read))
			{
				Import(FormatFromExtension(path), stream);
			}
		}

		/// <summary>
		/// Saves the chart to the file named by path, in the format its extension tells.
		/// </summary>
		public void Export(string path)
		{
			Export(FormatFromExtension(path), path);
		}

		private static FileFormat FormatFromExtension(string path)
		{
			string ext = Path.GetExtension(path).ToLowerInvariant();
			switch (ext)
			{
			case ".xml":
				return FileFormat.Xml;
			case ".txt":
			case ".tsv":
				return FileFormat.Text;
			case ".bmp":
			case ".png":
			case ".jpg":
			case ".gif":
				return FileFormat.Bitmap;
			case ".emf":
			case ".wmf":
				return FileFormat.Metafile;
			}
			return FileFormat.Binary;
		}

		private void ImportFrom(IPersistBase reader, FileContents contents)
		{
			BeginUpdate();
			try
			{
				reader.FileContents = (int)contents;
				reader.Culture = CultureInfo.InvariantCulture;
				// The chart's serializer reads the header, links the loaded parts and releases the
				// reader.
				((IPersistable)this).Serialize(false, reader);
			}
			finally
			{
				EndUpdate();
			}
		}

		/// <summary>
		/// Reads tab-separated values (one row per point, one column per series; a first row of
		/// series names and a first column of point labels are recognised) into the chart's data.
		/// </summary>
		private void ImportText(Stream stream)
		{
			IDataProvider provider = new DataProviders.TextProvider(new StreamReader(stream));
			((IDataAmbient)this).ReadFromDataProvider(provider);
		}

		/// <summary>
		/// Writes the chart to a stream in the given format: the whole chart, its template, its
		/// data as text, or its picture.
		/// </summary>
		internal void ExportToStream(FileFormat format, Stream stream)
		{
			switch (format)
			{
			case FileFormat.Binary:
			case FileFormat.BinaryTemplate:
				ExportTo(new DravoTec.Designer.BinaryPersister(stream), format == FileFormat.BinaryTemplate ? templateContents : defaultContents);
				break;
			case FileFormat.Xml:
				ExportTo(new XmlWritePersist(stream, CultureInfo.InvariantCulture, PersFlags.Xml), defaultContents);
				break;
			case FileFormat.Text:
				SaveSmall(stream, new UTF8Encoding(false));
				break;
			case FileFormat.Bitmap:
				using (Bitmap bitmap = CreateBitmap(null))
				{
					bitmap.Save(stream, ImageFormat.Png);
				}
				break;
			case FileFormat.Metafile:
				using (Metafile metafile = CreateMetafile(stream))
				{
				}
				break;
			default:
				throw new InvalidEnumArgumentException("format", (int)format, typeof(FileFormat));
			}
			Dirty = false;
		}

		private void ExportTo(IPersistBase writer, FileContents contents)
		{
			writer.FileContents = (int)contents;
			writer.Culture = CultureInfo.InvariantCulture;
			// The chart's serializer writes the header and releases (flushes) the writer.
			((IPersistable)this).Serialize(true, writer);
		}

		/// <summary>
		/// Writes the chart's values as tab-separated text.
		/// </summary>
		private void SaveSmall(Stream stream, Encoding encoding)
		{
			displayedData.WriteValues(stream, encoding, true);
		}

		private Size GetExportSize()
		{
			Size size = ExportImageSize;
			if (size.Width <= 0 || size.Height <= 0)
				size = Size;
			if (size.Width <= 0 || size.Height <= 0)
				size = new Size(DefaultWidth, DefaultHeight);
			return size;
		}

		/// <summary>
		/// Draws the whole chart (frame, bars and plot) into g at the given size.
		/// </summary>
		private void PaintChart(Graphics g, Size size)
		{
			IGraphicsEx gx = new GraphicsEx(g);
			Rectangle rect = new Rectangle(Point.Empty, size);
			// The frame lays the chart out for the output rectangle (as the printer does), paints
			// the border, background and bars, then the plot; EndPaint returns to the screen layout.
			// Everything is drawn in the output's own coordinates (Offset: absolute), so a gradient
			// background keeps one run across the frame and the plot.
			PaintBar paintBar = PaintBar.Frame | PaintBar.Content | PaintBar.Back | PaintBar.Background | PaintBar.Border |
				PaintBar.Area | PaintBar.HighQuality | PaintBar.Export | PaintBar.Offset;
			LayoutFlag layoutPaint, layoutReset;
			RecalculatePendingLayout(gx);
			frame.BeginPaint(gx, ref rect, paintBar, out layoutPaint, out layoutReset);
			try
			{
				frame.DoPaint(gx, ref rect, paintBar, layoutPaint);
			}
			finally
			{
				frame.EndPaint(gx, layoutReset);
			}
			ApplyRepaintFlags(RepaintFlags.Layout | RepaintFlags.Window);
		}

		/// <summary>
		/// Does a pending recalculation now against the screen, so that the layout pass of the
		/// frame's BeginPaint (PaintLayout) keeps the output rectangle (export, print) instead of
		/// laying out the screen.
		/// </summary>
		internal void RecalculatePendingLayout(IGraphicsEx gx)
		{
			if (((int)scaleInfo.m_pendingUpdates & PendingRecalc) != 0)
			{
				RecalculateLayout(gx, false);
				scaleInfo.m_pendingUpdates &= ~(RepaintFlags)PendingRecalc;
			}
		}

		/// <summary>
		/// A picture of the chart at ExportImageSize (or its own size); saved as PNG into the
		/// stream when one is given.
		/// </summary>
		public Bitmap CreateBitmap(Stream stream)
		{
			Size size = GetExportSize();
			Bitmap bitmap = new Bitmap(size.Width, size.Height);
			using (Graphics g = Graphics.FromImage(bitmap))
			{
				PaintChart(g, size);
			}
			if (stream != null)
				bitmap.Save(stream, ImageFormat.Png);
			return bitmap;
		}

		/// <summary>
		/// A metafile picture of the chart, recorded into the stream when one is given (in memory
		/// otherwise).
		/// </summary>
		public Metafile CreateMetafile(Stream stream)
		{
			Size size = GetExportSize();
			Metafile metafile;
			using (Graphics reference = CreateGraphics())
			{
				IntPtr hdc = reference.GetHdc();
				try
				{
					Rectangle frameRect = new Rectangle(Point.Empty, size);
					if (stream != null)
						metafile = new Metafile(stream, hdc, frameRect, MetafileFrameUnit.Pixel, EmfType.EmfPlusDual);
					else
						metafile = new Metafile(hdc, frameRect, MetafileFrameUnit.Pixel, EmfType.EmfPlusDual);
				}
				finally
				{
					reference.ReleaseHdc(hdc);
				}
			}
			using (Graphics g = Graphics.FromImage(metafile))
			{
				PaintChart(g, size);
			}
			return metafile;
		}

		#endregion

		#region IAmbient

		CultureInfo IAmbient.Culture
		{
			get { return Culture; }
		}

		bool IAmbient.DesignMode
		{
			get { return DesignMode; }
		}

		bool IAmbient.RightToLeft
		{
			get { return RightToLeft == RightToLeft.Yes; }
		}

		bool IAmbient.HasEvent
		{
			get { return processUrlHandler != null; }
		}

		bool IAmbient.HasExtensions
		{
			get { return extensionItems != null && extensionItems.Count > 0; }
		}

		AttributesBase IAmbient.GlobalAttributes
		{
			get { return globalAttributes != null ? globalAttributes.Attributes : null; }
		}

		ScaleInfoBase IAmbient.ScaleInfo
		{
			get { return scaleInfo; }
		}

		IHighlightManager IAmbient.HighlightManager
		{
			get { return highlightAttributes; }
		}

		/// <summary>
		/// What the legend box lists: the series (or the points for one-series galleries), the
		/// gallery's own items, then the custom items and the conditional attributes.
		/// </summary>
		ILegendItemCollection[] IAmbient.LegendBoxItems
		{
			get
			{
				if (legendItems == null)
				{
					ArrayList list = new ArrayList();
					list.Add(Series);
					// A gallery with a legend of its own (Surface: its colour bands) lists it.
					if (globalAttributes.GalleryType is ILegendItemCollection)
						list.Add(globalAttributes.GalleryType);
					list.Add(AxisX);
					if (legend != null)
						list.Add(legend.CustomItems);
					if (conditionalAttributes != null)
						list.Add(conditionalAttributes);
					legendItems = (ILegendItemCollection[])list.ToArray(typeof(ILegendItemCollection));
				}
				return legendItems;
			}
		}

		void IAmbient.AfterUserChange()
		{
			Dirty = true;
			RaiseChangedByUser();
		}

		ICommand IAmbient.GetCommand(CommandId id)
		{
			return ((ICommandCollection)Commands).GetCommandFromIndex((int)id - 29440);
		}

		Color IAmbient.GetDefaultSeriesColor(int index)
		{
			return chartPalette.GetSeriesColor(index);
		}

		Color IAmbient.GetPaletteColor(int index)
		{
			Color[] colors = chartPalette.Colors;
			if (index < 0 || colors == null || colors.Length == 0)
				return Color.Empty;
			return colors[index % colors.Length];
		}

		void IAmbient.GetSeriesAxes(int series, out AxisX axisX, out AxisY axisY)
		{
			SeriesAttributes attributes = GetSeriesAttributes(series);
			axisX = attributes.AxisX;
			axisY = attributes.AxisY;
			if (axisX == null)
				axisX = AxisX;
			if (axisY == null)
				axisY = AxisY;
		}

		string IAmbient.GetStringFromTable(string key)
		{
			return GetMaskText(key);
		}

		bool IAmbient.IsSeriesVisible(int series)
		{
			return GetSeriesAttributes(series).Visible;
		}

		/// <summary>
		/// Sets up a graphics surface the way the chart draws: antialiasing and text smoothing as
		/// the chart's settings say.
		/// </summary>
		void IAmbient.PrepareGraphics(IGraphicsEx gx)
		{
			if (gx == null)
				return;
			gx.Smooth = HasChartStyle(ChartStyles.NoTextSmoothing) ? smoothFlags & ~SmoothFlags.Text : smoothFlags;
		}

		void IAmbient.ReloadLegendBox()
		{
			legendItems = null;
			if (legend != null)
				ApplyRepaintFlags(RepaintFlags.Legends);
		}

		void IAmbient.Repaint(RepaintFlags flags)
		{
			InvalidateChart(flags);
		}

		/// <summary>
		/// Points every series that uses oldAxis at newAxis.
		/// </summary>
		void IAmbient.ReplaceAxis(Axis oldAxis, Axis newAxis)
		{
			AttributeCode code = oldAxis is AxisX ? AttributeCode.AxisX : AttributeCode.AxisY;
			if (seriesAttributes != null)
			{
				foreach (SeriesAttributes series in seriesAttributes)
				{
					if (object.ReferenceEquals(series.GetAttribute(code, false), oldAxis))
						series.SetAttribute(code, newAxis);
				}
			}
			AttributesBase all = globalAttributes.Attributes;
			if (object.ReferenceEquals(all.axisX, oldAxis))
				all.axisX = (AxisX)newAxis;
			if (object.ReferenceEquals(all.axisY, oldAxis))
				all.axisY = (AxisY)newAxis;
			InvalidateChart(RepaintFlags.Scale | RepaintFlags.Paint);
		}

		/// <summary>
		/// Brings the scales up to date for the given surface and rectangle (the chart's own when
		/// they are not given).
		/// </summary>
		void IAmbient.UpdateScaleInfo(IGraphicsEx gx, bool printing, Rectangle bounds)
		{
			bool ownGraphics = false;
			if (gx == null)
			{
				gx = ChartUtils.CreateGraphics(this);
				ownGraphics = true;
			}
			try
			{
				if (bounds.IsEmpty)
					bounds = GetLayoutRectangle();
				scaleInfo.m_pendingUpdates |= RepaintFlags.Scale;
				RenderScale(gx, printing, ref bounds);
			}
			finally
			{
				if (ownGraphics)
					gx.Dispose();
			}
		}

		#endregion

		#region IAmbientDisplay and IFrameAmbient

		void IAmbientDisplay.Repaint()
		{
			ApplyRepaintFlags(RepaintFlags.Paint | RepaintFlags.BarsLine);
		}

		Color IAmbientDisplay.GetElementColor(ElementColor element)
		{
			// The colours set on the chart (BackColor, PlotAreaColor) stand for their elements.
			if (element == BackElementColor && !ambientBackColor.IsFromAmbient)
				return ambientBackColor.Get(this);
			if (element == ForeElementColor && !ambientForeColor.IsFromAmbient)
				return ambientForeColor.Get(this);
			return chartPalette.GetElementColor(element);
		}

		Font IAmbientDisplay.AmbientFont
		{
			get { return Font; }
		}

		int IAmbientDisplay.LogicalToPhysical(int n)
		{
			return scaleInfo.LogicalToPhysical(n);
		}

		void IAmbientDisplay.RecalcLayout()
		{
			// Window: OnPaint lays the frame out again only with it pending (a bar shown, hidden or docked).
			ApplyRepaintFlags(RepaintFlags.Layout | RepaintFlags.Window);
		}

		void IFrameAmbient.UpdateMargin(RepaintFlags margins)
		{
			InvalidateChart(RepaintFlags.Layout | RepaintFlags.Scale);
		}

		void IFrameAmbient.GetMargins(ref Size leftTop, ref Size rightBottom)
		{
			scaleInfo.GetMargins(ref leftTop, ref rightBottom);
		}

		bool IFrameAmbient.IsSerializing
		{
			get { return IsSerializing; }
		}

		#endregion

		#region IFrameClient

		/// <summary>
		/// Brings the scales up to date for rect. After a frame layout (AllLegendChanged) the
		/// margins of all four sides are measured; their bits are shared with the low layout bits,
		/// so only the bits added here are taken back afterwards.
		/// </summary>
		private void RenderScale(IGraphicsEx gx, bool printing, ref Rectangle rect)
		{
			const RepaintFlags margins = RepaintFlags.MarginLeft | RepaintFlags.MarginTop | RepaintFlags.MarginRight | RepaintFlags.MarginBottom;
			bool measure = (scaleInfo.m_pendingUpdates & RepaintFlags.AllLegendChanged) != 0;
			RepaintFlags pending = scaleInfo.m_pendingUpdates & margins;
			if (measure)
				scaleInfo.m_pendingUpdates |= margins;
			scaleInfo.Render(gx, printing, ref rect);
			if (measure && (scaleInfo.m_pendingUpdates & RepaintFlags.AllLegendChanged) == 0)
				scaleInfo.m_pendingUpdates = (scaleInfo.m_pendingUpdates & ~margins) | pending;
		}

		void IFrameClient.GetAdornmentInfo(ref AdornmentInfo info)
		{
			info.host = this;
			// The border fills the inside with the chart's background and the outside with the
			// page colour.
			info.clrBack = BackColor;
			info.adornmentBack = frame.Background;
			info.clrExternal = PageColor;
		}

		/// <summary>
		/// Paints the plot (inside the frame) into rect: the scales are brought up to date for the
		/// rectangle, then the painter draws the chart.
		/// </summary>
		void IFrameClient.PaintClient(PaintBar paint, IGraphicsEx gx, ref Rectangle rect)
		{
			if (rect.Width <= 0 || rect.Height <= 0)
				return;
			bool printing = (paint & (PaintBar.Print | PaintBar.Export)) != 0;
			if (rect != (Rectangle)scaleInfo.m_rcControl || printing)
				scaleInfo.m_pendingUpdates |= RepaintFlags.Scale;
			RenderScale(gx, printing, ref rect);
			BeginPaintBar(paint, gx);
			currentPainter = null;
		}

		#endregion

		#region IDualData and IDataAmbient

		IDataEx IDualData.Data
		{
			get { return displayedData; }
		}

		IDataEx IDualData.RawData
		{
			get { return dataValues; }
		}

		// The data rescales only the automatic axes; limits the user fixed (Min/Max) stay.
		void IDataAmbient.AdjustAxesScale()
		{
			foreach (Axis axis in GetAllAxes(true))
				if (axis.AutoScale)
					axis.AdjustScale();
		}

		void IDataAmbient.ResetAxesScale()
		{
			foreach (Axis axis in GetAllAxes(true))
				if (axis.AutoScale)
					axis.ResetScale();
		}

		void IDataAmbient.ChangeDataSourceAtDesignTime()
		{
			ApplyUpdateFlags(ChartRegion.a);
			InvalidateChart(RepaintFlags.All | RepaintFlags.Layout);
		}

		void IDataAmbient.DataChanged(IDataEx data)
		{
			if (seriesAttributes != null)
				seriesAttributes.SyncWithData(displayedData);
			if (conditionalAttributes != null)
				conditionalAttributes.Recalculate();
			legendItems = null;
			InvalidateChart((RepaintFlags)0x102020);
			NotifyDataExtensions(data);
		}

		void IDataAmbient.DataSizeChanged(IDataEx data)
		{
			if (seriesAttributes != null)
				seriesAttributes.SyncWithData(displayedData);
			legendItems = null;
			InvalidateChart((RepaintFlags)0x102020 | RepaintFlags.Layout | RepaintFlags.Scale);
		}

		/// <summary>
		/// Makes data the displayed data (e.g. the compacted copy of the values).
		/// </summary>
		void IDataAmbient.SetData(IDataEx data)
		{
			displayedData = (DataValues)data;
			scaleInfo.LoadData();
		}

		/// <summary>
		/// Widens the axis to a new value when the axis scales itself, and has the scale measured
		/// again (AdjustScale asks for no measure); returns true when the scale changed.
		/// </summary>
		bool IDataAmbient.FitNewValue(Axis axis, int series, int point, double value)
		{
			if (axis == null || !axis.AutoScale)
				return false;
			if (!axis.ExpandRange(value))
				return false;
			axis.AdjustScale();
			InvalidateChart(RepaintFlags.Scale);
			return true;
		}

		SeriesAttributesCollection IDataAmbient.GetSeriesAttributes(IData data)
		{
			return Series;
		}

		/// <summary>
		/// The point labels of the main X axis (its key labels when key is set).
		/// </summary>
		ILabelCollection IDataAmbient.GetValuesLegend(IData data, bool key)
		{
			AxisX axis = AxisX;
			return key ? axis.KeyLabels : axis.Labels;
		}

		bool IDataAmbient.IsSeriesStacked(int series)
		{
			SeriesAttributes attributes = GetSeriesAttributes(series);
			return attributes.Stacked && (attributes.TypeProp & GalleryProp.Stacked) != 0;
		}

		void IDataAmbient.ReadFromDataProvider(IDataProvider provider)
		{
			DataSourceSettings.ReadFrom(provider);
		}

		void IDataAmbient.RemoveSeriesAttributes(int series)
		{
			if (seriesAttributes != null && series >= 0 && series < seriesAttributes.Count)
				seriesAttributes.RemoveAndRenumber(series);
		}

		#endregion

		#region IContainerX and ILinkHost

		Rectangle IContainerX.PlotArea
		{
			get
			{
				return (Rectangle)scaleInfo.m_rcChart;
			}
		}

		Font IContainerX.DefaultFont()
		{
			return Font;
		}

		Color[] IContainerX.GetPaletteColors()
		{
			return chartPalette.Colors;
		}

		IPersistBase IContainerX.CreateBinaryReader(Stream stream)
		{
			return new BinaryDeserializer(stream);
		}

		IPersistBase IContainerX.CreateBinaryWriter(Stream stream)
		{
			return new DravoTec.Designer.BinaryPersister(stream);
		}

		/// <summary>
		/// Converts between pixels and values for annotations attached to data: Forward turns a
		/// value pair into a pixel position, Reverse a position into values. Returns false when
		/// the gallery has no axes.
		/// </summary>
		bool IContainerX.SolveAttach(AttachOperation operation, ref int x, ref int y, ref double xValue, ref double yValue)
		{
			if ((globalAttributes.TypeProp & GalleryProp.Axis) == 0)
				return false;
			AxisX axisX = AxisX;
			AxisY axisY = AxisY;
			bool horizontal = scaleInfo.m_bHorizontal;
			if (operation == AttachOperation.Forward)
			{
				int px = axisX.ValueToPixel(xValue);
				int py = axisY.ValueToPixel(yValue);
				if (horizontal)
				{
					x = py;
					y = px;
				}
				else
				{
					x = px;
					y = py;
				}
			}
			else
			{
				int px = horizontal ? y : x;
				int py = horizontal ? x : y;
				xValue = axisX.PixelToValue(px);
				yValue = axisY.PixelToValue(py);
			}
			return true;
		}

		bool ILinkHost.HasUrls
		{
			get { return hasUrls; }
			set { hasUrls = value; }
		}

		/// <summary>
		/// Expands the info-string masks (e.g. %v, %s, %l) of a link text for the element it
		/// belongs to.
		/// </summary>
		string ILinkHost.ExpandMacros(string value, object obj)
		{
			if (string.IsNullOrEmpty(value) || value.IndexOf('%') < 0)
				return value;
			int series = 0;
			int point = 0;
			IUIObject uiObject = obj as IUIObject;
			if (uiObject != null)
			{
				object s = uiObject.GetValue(UIValue.SeriesIndex);
				object p = uiObject.GetValue(UIValue.PointIndex);
				if (s is int)
					series = (int)s;
				if (p is int)
					point = (int)p;
			}
			return GetInfoString(value, HitType.Point, series, point, GetInfoStringFlag.None);
		}

		/// <summary>
		/// The position of an extension in the chart's extension list, -1 when it is not there.
		/// </summary>
		int ILinkHost.GetExtensionIndex(object tag)
		{
			if (extensionItems == null || tag == null)
				return -1;
			for (int i = 0; i < extensionItems.Count; i++)
			{
				if (object.ReferenceEquals(extensionItems[i], tag))
					return i;
			}
			return -1;
		}

		#endregion
	}
}
