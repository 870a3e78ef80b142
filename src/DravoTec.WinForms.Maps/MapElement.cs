using System;
using System.Drawing;
using System.Globalization;
using DravoTec.WinForms.Annotation;
using DravoTec.WinForms.Internal;

namespace DravoTec.WinForms.Maps
{
	/// <summary>
	/// One region of a loaded map: its shape and label annotations, its place in the region tree
	/// (level and parent), the chart point it is matched to by its data text, the values summed
	/// into it and the series that wins it.
	/// </summary>
	public class MapElement : MapRegion, IUIObject, ICloneable, IPersistable
	{
		MapGallery mapGallery;
		CultureInfo culture;
		string dataText;
		string svgText;
		string backupDisplayText;
		AnnotationObject boundary;
		AnnotationObject text;
		int level;
		int parentIndex = -1;
		int pointIndex = -1;
		int winnerSeries = -1;
		int collectionIndex = -1;
		bool showRegion = true;
		bool textWithPath;
		bool ruleRanYet;
		bool textChanged;
		bool isZoomedTo;
		bool isMaxDetailLevel;
		Font svgFont;
		MapSelectionMode elementFont = MapSelectionMode.Secondary;
		SeriesRegionData regionData;
		Link link;

		/// <summary>
		/// Creates an empty element, as a stream being read fills it.
		/// </summary>
		public MapElement()
		{
		}

		/// <summary>
		/// A search key: an element that carries only its data text.
		/// </summary>
		internal MapElement(MapGallery mapGallery, CultureInfo culture, string dataText)
		{
			this.mapGallery = mapGallery;
			this.culture = culture;
			this.dataText = dataText;
			this.svgText = dataText;
		}

		/// <summary>
		/// A region read from a map: name is its key (line breaks made spaces), svgText the text as
		/// the map holds it.
		/// </summary>
		internal MapElement(MapGallery mapGallery, CultureInfo culture, string name, string svgText, AnnotationObject boundary, AnnotationObject text, int level)
		{
			this.mapGallery = mapGallery;
			this.culture = culture;
			this.dataText = name;
			this.svgText = svgText;
			this.boundary = boundary;
			this.text = text;
			this.level = level;
		}

		#region MapRegion

		public override string DataText
		{
			get { return dataText; }
		}

		public override string SvgText
		{
			get { return svgText; }
		}

		/// <summary>
		/// The text the region's label shows: the display text of its label link, else the label's
		/// own text. Setting it relabels the region.
		/// </summary>
		public override string DisplayText
		{
			get
			{
				if (backupDisplayText != null)
					return backupDisplayText;
				AnnotationText label = FirstText(text);
				if (label != null && label.Text != null)
					return label.Text;
				return svgText != null ? svgText : string.Empty;
			}
			set
			{
				backupDisplayText = value;
				textChanged = true;
				UpdateText();
				if (mapGallery != null)
					mapGallery.Repaint(RepaintFlags.VisibleArea);
			}
		}

		public override double this[int series]
		{
			get
			{
				if (regionData == null || series < 0 || series >= regionData.GetSeriesCount())
					return 0d;
				return regionData.GetValue(series);
			}
		}

		/// <summary>
		/// The chart's attributes of the point the region is matched to (in the winning series), or
		/// null when the region has no point.
		/// </summary>
		public override PointAttributes PointAttributes
		{
			get
			{
				Chart chart = Chart;
				if (chart == null || pointIndex < 0)
					return null;
				return chart.Points[winnerSeries >= 0 ? winnerSeries : 0, pointIndex];
			}
		}

		public override int Level
		{
			get { return level; }
		}

		public override int Point
		{
			get { return pointIndex; }
		}

		public override int WinnerSeries
		{
			get { return winnerSeries; }
		}

		public override AnnotationObject Boundary
		{
			get { return boundary; }
		}

		public override AnnotationObject Text
		{
			get { return text; }
		}

		/// <summary>
		/// The font of the region's label.
		/// </summary>
		public override Font Font
		{
			get
			{
				AnnotationText label = FirstText(text);
				if (label != null)
					return label.Font;
				return svgFont;
			}
			set
			{
				ApplyFont(value);
			}
		}

		public override void ZoomTo()
		{
			if (mapGallery == null)
				return;
			if (mapGallery.SelectElement(this))
				isZoomedTo = true;
			mapGallery.Repaint(RepaintFlags.VisibleArea);
		}

		public override void DrillDownTo()
		{
			if (mapGallery == null)
				return;
			mapGallery.DrillDown(this);
			mapGallery.Repaint(RepaintFlags.VisibleArea);
		}

		#endregion

		#region Internal state

		private Chart Chart
		{
			get
			{
				if (mapGallery == null || mapGallery.Map == null)
					return null;
				return mapGallery.Map.Chart;
			}
		}

		internal MapGallery MapGallery
		{
			get { return mapGallery; }
			set { mapGallery = value; }
		}

		internal CultureInfo Culture
		{
			get
			{
				if (culture != null)
					return culture;
				if (mapGallery != null)
					return mapGallery.Culture;
				return CultureInfo.CurrentCulture;
			}
		}

		internal bool ShowRegion
		{
			get { return showRegion; }
			set { showRegion = value; }
		}

		internal Link Link
		{
			get { return link; }
			set { link = value; }
		}

		internal bool TextWithPath
		{
			get { return textWithPath; }
			set { textWithPath = value; }
		}

		internal int ParentIndex
		{
			get { return parentIndex; }
			set { parentIndex = value; }
		}

		internal int PointIndex
		{
			get { return pointIndex; }
			set { pointIndex = value; }
		}

		internal int CollectionIndex
		{
			get { return collectionIndex; }
			set { collectionIndex = value; }
		}

		internal bool RuleRanYet
		{
			get { return ruleRanYet; }
			set { ruleRanYet = value; }
		}

		internal bool TextChanged
		{
			get { return textChanged; }
		}

		internal bool IsZoomedTo
		{
			get { return isZoomedTo; }
		}

		internal bool IsMaxDetailLevel
		{
			get { return isMaxDetailLevel; }
			set { isMaxDetailLevel = value; }
		}

		internal SeriesRegionData RegionData
		{
			get { return regionData; }
			set { regionData = value; }
		}

		/// <summary>
		/// The font the map itself gives the label (a font other than the chart's).
		/// </summary>
		internal Font SvgFont
		{
			get { return svgFont; }
			set { svgFont = value; }
		}

		internal MapSelectionMode ElementFont
		{
			get { return elementFont; }
			set { elementFont = value; }
		}

		internal string BackupDisplayText
		{
			get { return backupDisplayText; }
			set { backupDisplayText = value; }
		}

		internal bool VisibleText
		{
			get { return text != null && text.Visible; }
			set
			{
				if (text != null)
					text.Visible = value;
			}
		}

		internal void SetDataText(string value)
		{
			dataText = value;
		}

		internal void SetWinnerSeries(int series)
		{
			winnerSeries = series;
		}

		/// <summary>
		/// Adds a sub-region's values to this region's.
		/// </summary>
		internal void AddValues(SeriesRegionData values)
		{
			if (values == null)
				return;
			if (regionData == null)
				regionData = new SeriesRegionData(values.GetSeriesCount());
			int count = Math.Min(values.GetSeriesCount(), regionData.GetSeriesCount());
			for (int i = 0; i < count; i++)
				regionData.SetValue(i, regionData.GetValue(i) + values.GetValue(i));
		}

		internal void ApplyFont(Font font)
		{
			if (font == null)
				return;
			ApplyFont(text, font);
		}

		internal void SetFont(Font font)
		{
			ApplyFont(font);
		}

		private static void ApplyFont(AnnotationObject obj, Font font)
		{
			AnnotationGroup group = obj as AnnotationGroup;
			if (group != null)
			{
				foreach (AnnotationObject child in group.List)
					ApplyFont(child, font);
				return;
			}
			AnnotationText label = obj as AnnotationText;
			if (label != null && label.Font != font)
			{
				label.Font = font;
				label.SizeToFit();
			}
		}

		/// <summary>
		/// Keeps the link the region's attributes give it (the tip of a link hit).
		/// </summary>
		internal void ApplyAttributes(AttributesBase attributes)
		{
			if (attributes != null && attributes.link != null)
				link = attributes.link;
		}

		/// <summary>
		/// Puts the display text into the label.
		/// </summary>
		internal void UpdateText()
		{
			textChanged = false;
			if (backupDisplayText == null)
				return;
			SetText(text, backupDisplayText);
		}

		private static void SetText(AnnotationObject obj, string value)
		{
			AnnotationGroup group = obj as AnnotationGroup;
			if (group != null)
			{
				foreach (AnnotationObject child in group.List)
					SetText(child, value);
				return;
			}
			AnnotationText label = obj as AnnotationText;
			if (label != null && label.Text != value)
			{
				label.Text = value;
				label.SizeToFit();
			}
		}

		private static AnnotationText FirstText(AnnotationObject obj)
		{
			AnnotationText label = obj as AnnotationText;
			if (label != null)
				return label;
			AnnotationGroup group = obj as AnnotationGroup;
			if (group != null)
			{
				foreach (AnnotationObject child in group.List)
				{
					label = FirstText(child);
					if (label != null)
						return label;
				}
			}
			return null;
		}

		/// <summary>
		/// The region's bounds in map coordinates: its shape, with its label when withText is set.
		/// </summary>
		internal Rectangle GetRectangle(bool withText)
		{
			Rectangle r = Rectangle.Empty;
			if (boundary != null)
				r = new Rectangle(boundary.Left, boundary.Top, boundary.Width, boundary.Height);
			if (withText && text != null)
			{
				Rectangle t = new Rectangle(text.Left, text.Top, text.Width, text.Height);
				r = r.IsEmpty ? t : Rectangle.Union(r, t);
			}
			return r;
		}

		/// <summary>
		/// Ends the zoom into this region: the gallery shows the whole map again.
		/// </summary>
		internal void ResetZoom()
		{
			isZoomedTo = false;
			if (mapGallery != null)
				mapGallery.ClearZoom();
		}

		/// <summary>
		/// Back to the unzoomed state, with the display rules to run again.
		/// </summary>
		internal void Reinitialize()
		{
			isZoomedTo = false;
			ruleRanYet = false;
		}

		/// <summary>
		/// After the deepest level changed, the region's display rules run again.
		/// </summary>
		internal void RefreshDetailLevel()
		{
			ruleRanYet = false;
		}

		#endregion

		#region IUIObject

		/// <summary>
		/// Color and TextColor are the region's fill and its label's colour, which the colour items
		/// of the region's menu show.
		/// </summary>
		object IUIObject.GetValue(UIValue index)
		{
			switch (index)
			{
				case UIValue.Color:
					return boundary.Color;
				case UIValue.TextColor:
					return FirstText(text) != null ? FirstText(text).TextColor : Color.Empty;
				case UIValue.SeriesIndex:
					return winnerSeries;
				case UIValue.PointIndex:
					return pointIndex;
				case UIValue.Link:
					return link;
				case UIValue.Chart:
					return mapGallery != null ? mapGallery.Map : null;
			}
			return null;
		}

		string IUIObject.GetString(UIString index)
		{
			switch (index)
			{
				case UIString.Text:
				case UIString.ToolTipInfo:
					return DisplayText;
				case UIString.Name:
					return dataText;
			}
			return null;
		}

		/// <summary>
		/// A right click on a region opens the map's menu (drill down, cancel, zoom, detail level).
		/// </summary>
		int IUIObject.GetCommandMenu()
		{
			return mapGallery != null ? mapGallery.MenuCommandIndex : -1;
		}

		/// <summary>
		/// A click or the drill-down command drills into the region, the cancel command goes back
		/// and the zoom command zooms to it. The chart's commands of the menu (colour, text colour,
		/// font, point labels) go to the chart's element of the region's point, as a bar's do.
		/// </summary>
		void IUIObject.OnCommandEvent(object sender, CommandsEventArgs e, ref bool handled)
		{
			if (mapGallery == null || e == null)
				return;
			int first = mapGallery.FirstCommand;
			if (e.nID == CommandsEventArgs.ClickCommandId || (first != 0 && e.nID == first + (int)MapCommandId.DrillDown))
			{
				DrillDownTo();
				handled = true;
			}
			else if (first != 0 && e.nID == first + (int)MapCommandId.CancelDrillDown)
			{
				mapGallery.NotifyDrillDown(null);
				handled = true;
			}
			else if (first != 0 && e.nID == first + (int)MapCommandId.Zoom)
			{
				ZoomTo();
				handled = true;
			}
			else if (Chart != null && pointIndex >= 0 && winnerSeries >= 0)
				((IPaintDCHost)Chart).BuildUIObject(new SeriesPointIndex(winnerSeries, pointIndex)).OnCommandEvent(sender, e, ref handled);
		}

		bool IUIObject.MouseTrack(int x, int y)
		{
			return false;
		}

		HitType IHitTestElement.HitType
		{
			get { return HitType.Type_Link; }
		}

		object IHitTestElement.ContextData
		{
			get { return this; }
		}

		#endregion

		object ICloneable.Clone()
		{
			return MemberwiseClone();
		}

		void IPersistable.Serialize(bool saving, IPersistBase pb)
		{
			pb.Serialize("DataText", ref dataText);
			pb.Serialize("SvgText", ref svgText);
			pb.Serialize("DisplayText", ref backupDisplayText);
			pb.Serialize("Level", ref level, 0);
			pb.Serialize("ParentIndex", ref parentIndex, -1);
			pb.Serialize("PointIndex", ref pointIndex, -1);
			pb.Serialize("CollectionIndex", ref collectionIndex, -1);
			pb.Serialize("ShowRegion", ref showRegion, true);
			pb.Serialize("TextWithPath", ref textWithPath, false);
			pb.Serialize("IsMaxDetailLevel", ref isMaxDetailLevel, false);
			pb.Serialize("IsZoomedTo", ref isZoomedTo, false);
			pb.Serialize("SvgFont", ref svgFont);
			elementFont = (MapSelectionMode)pb.Serialize("ElementFont", elementFont, MapSelectionMode.Secondary);
			boundary = (AnnotationObject)pb.Serialize("Boundary", boundary, null, ObjFlags.None);
			text = (AnnotationObject)pb.Serialize("Text", text, null, ObjFlags.None);
		}
	}
}
