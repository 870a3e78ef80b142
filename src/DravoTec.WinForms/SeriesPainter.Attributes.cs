/*
 * Works out the drawing attributes of the current series and point for a chart painter and builds
 * the GDI+ objects used to draw them. SelectSeries may redirect to a dynamic series, then
 * recomputes axis ranges, the zero line and 3D depth through ApplyScaleSettings. SelectPoint
 * clones the active attributes before changing them for each-bar styling, point data, axis
 * overrides, highlighting or monochrome output. It ORs each change into accumulatedMultiMask,
 * which InitPointLabels and CreateGDIObjects read to rebuild only the fonts, brushes and pens
 * whose inputs changed.
 */
using System.Drawing;
using System.Drawing.Drawing2D;
using DravoTec.WinForms.Internal;

namespace DravoTec.WinForms
{
	internal sealed partial class SeriesPainter : PaintMarkBase
	{
		private void ApplyScaleSettings()
		{
			if (m_bAxis)
			{
				m_axisY.GetValueBounds(out m_minY, out m_maxY, true);
				m_axisX.GetValueBounds(out m_minX, out m_maxX, true);

				// Work out where the zero line of the value axis lies
				if ((m_axisY.Style & AxisStyles.BreakZero) == 0)
					m_fZero = m_minY;
				else if (m_minY <= 0d && m_maxY >= 0d)
					m_fZero = 0d;
				else if (m_maxY < 0d)
					m_fZero = m_maxY;
				else
					m_fZero = m_minY;
			}

			// Galleries without markers always get MarkerShape.None; otherwise the series shape is
			// kept unless marker shapes vary per series.
			if ((m_dwTypeProp & GalleryProp.Marker) == 0)
				m_attributesThis.markerShape = MarkerShape.None;
			else if (!IsMulti(MultiFlag.MarkerShape))
				m_attributesThis.markerShape = attributes.markerShape;

			if (IsMulti(MultiFlag.Gallery))
				m_bFirst = true;

			// With m_zMax 90 and a depth of 3, m_zDist is 30; a volume of 50 narrows m_zWidth to
			// 15, while a single-depth chart uses the full slot.
			m_zDist = m_scaleInfo.m_zMax / m_nDepth;
			if (m_nDepth > 1)
				m_zWidth = m_zDist * m_attributesThis.volume / 100;
			else
				m_zWidth = m_zDist;

			// When per-point data exists, SelectPoint sets up the labels instead, so they are
			// skipped here.
			if (!chart.ShouldSerializePoint())
				InitPointLabels(false);
		}

		public override int SelectSeries(int series)
		{
			SelectSeriesAttributes(series);
			// Redirection is only tried while a point is selected; the first lookup uses the
			// current gallery, the second the main gallery when the two differ.
			if (m_currentPoint != -1)
			{
				object dynamicSeries = m_attributesThis.galleryType.GetAttr(m_attributesThis.galleryIndex, GalleryAttribute.DynamicSeries, 0, this);
				if (dynamicSeries == null
					&& (!object.ReferenceEquals(m_attributesThis.galleryType, attributes.galleryType)
					|| m_attributesThis.galleryIndex != attributes.galleryIndex))
				{
					dynamicSeries = attributes.galleryType.GetAttr(attributes.galleryIndex, GalleryAttribute.DynamicSeriesOnMainGallery, 0, this);
				}

				if (dynamicSeries != null && (int)dynamicSeries != series)
				{
					series = (int)dynamicSeries;
					SelectSeriesAttributes(series);
				}
			}

			// These run after any redirection so the scale and accumulators match the series
			// finally chosen, which is returned to the caller.
			ApplyScaleSettings();
			ResetAccumulators();
			return series;
		}

		public override bool SelectPoint(int series, int point, bool highlight)
		{
			MultiFlag previousMask = 0;
			// The mask of attributes that are about to be replaced is kept so its flags still
			// reach accumulatedMultiMask.
			if (m_attributesThis != activeAttributes)
				previousMask = m_attributesThis.multiMask;

			int dataPoint = point;
			point = m_scaleInfo.m_data.GetPointIndex(point);

			bool eachBar = (m_dwTypeProp & GalleryProp.OneSeries) != 0 || IsFlag(AttributesFlags.EachBar);

			if (axisAttributesApplied)
				m_attributesThis = activeAttributes;

			if (eachBar)
			{
				// Each-bar styling works on a clone, so activeAttributes is never changed by
				// per-point colours.
				m_attributesThis = activeAttributes.Clone();
				ApplyIndexedStyle(m_attributesThis, point);
			}

			bool result = false;
			bool labelsChanged = false;
			bool highlightPoint = false;

			if (chart.ShouldSerializePoint())
			{
				// Per-point data is written into a clone unless the each-bar branch has already
				// made one.
				if (!eachBar)
					m_attributesThis = activeAttributes.Clone();

				chart.Points.Apply(series, point, m_attributesThis);
				labelsChanged = true;
				if (m_modeHighlight != 0)
					highlightPoint = true;

				result = true;
			}
			else
			{
				if (m_modeHighlight != 0)
					highlightPoint = ((m_flags & (PaintMarkFlags.HighlightPoint | PaintMarkFlags.HighlightMarker)) != 0) | eachBar;

				if (highlightPoint)
				{
					if (!eachBar)
						m_attributesThis = activeAttributes.Clone();

					labelsChanged = true;
				}
			}

			m_attributesThis.pointIndex = point;
			// Cleared on every point so the next call starts from activeAttributes unless the axis
			// overrides it again.
			axisAttributesApplied = false;

			if (hasPointAttributes)
			{
				AttributesBase axisAttributes = m_axisX.ApplyAttributes(m_attributesThis);
				if (axisAttributes != null)
				{
					axisAttributesApplied = true;
					m_attributesThis = axisAttributes;
					labelsChanged = true;
				}
			}

			if (highlightPoint)
				result |= DimOrHighlight(series, dataPoint, highlight);

			ApplyMonochromeStyle(m_attributesThis);

			// Only attribute sets other than the shared active one add flags, telling
			// CreateGDIObjects which objects must be rebuilt.
			if (m_attributesThis != activeAttributes)
				accumulatedMultiMask |= previousMask | m_attributesThis.multiMask;

			if (labelsChanged)
				InitPointLabels(false);

			return result;
		}

		private void InitPointLabels(bool force)
		{
			if (m_bDetecting && !force)
				return;

			// Unless forced, labels are only prepared when they are visible or the gallery forces
			// them.
			if (!force && !m_attributesThis.pointLabels.visible && (m_dwTypeProp & GalleryProp.ForcePointLabel) == 0)
				return;

			if (m_labelFont == null
				|| (accumulatedMultiMask & (MultiFlag.PointLabelAlignment | MultiFlag.PointLabelAngle | MultiFlag.AxisY | MultiFlag.PointLabelTextColor | MultiFlag.PointLabelFont)) != 0)
			{
				Font font = m_attributesThis.pointLabels.font;
				if (font == null)
					font = chartView.AmbientFont;

				m_labelFont = font;
				m_labelsAlignment = m_attributesThis.pointLabels.alignment;
				m_labelsLineAlignment = m_attributesThis.pointLabels.lineAlignment;

				// An inverted axis, stacking and horizontal layout each flip the alignment in
				// turn; stacking also negates the label height so the offset goes the other way.
				if (m_axisY.Inverted)
				{
					m_labelsAlignment = GetOppositeAlignment(m_labelsAlignment);
					m_labelsLineAlignment = GetOppositeAlignment(m_labelsLineAlignment);
				}

				m_cyLabel = (int)graphics.GetFontHeight(m_labelFont);

				if (attributes.stacked != 0)
				{
					m_labelsLineAlignment = GetOppositeAlignment(m_labelsLineAlignment);
					m_cyLabel = -m_cyLabel;
				}

				// In a horizontal chart the two alignments swap places, each flipped.
				if (m_scaleInfo.m_bHorizontal)
				{
					StringAlignment alignment = m_labelsAlignment;
					m_labelsAlignment = GetOppositeAlignment(m_labelsLineAlignment);
					m_labelsLineAlignment = GetOppositeAlignment(alignment);
				}

				// The user offset is rotated for horizontal charts; Y is negated because
				// System.Drawing's Y axis points down.
				if (m_scaleInfo.m_bHorizontal)
				{
					m_labelOffsetUser.X = m_attributesThis.pointLabels.offset.Y;
					m_labelOffsetUser.Y = -m_attributesThis.pointLabels.offset.X;
				}
				else
				{
					m_labelOffsetUser.X = m_attributesThis.pointLabels.offset.X;
					m_labelOffsetUser.Y = -m_attributesThis.pointLabels.offset.Y;
				}

				if (m_udtLabels != null)
				{
					m_udtLabels.Dispose();
					m_udtLabels = null;
				}

				if (m_udtLabelsInvert != null)
				{
					m_udtLabelsInvert.Dispose();
					m_udtLabelsInvert = null;
				}
			}

			// Label background
			if ((labelBackBrush == null && !m_attributesThis.pointLabels.backColor.IsEmpty)
				|| (accumulatedMultiMask & MultiFlag.PointLabelBackColor) != 0)
			{
				// The old brush is disposed only when label objects are not shared.
				if (labelBackBrush != null && sharedLabelObjects == null)
				{
					labelBackBrush.Dispose();
					labelBackBrush = null;
				}

				if (!m_attributesThis.pointLabels.backColor.IsEmpty)
					labelBackBrush = new SolidBrush(m_attributesThis.pointLabels.backColor);
			}

			// Label border
			if ((labelBorderPen == null && !m_attributesThis.pointLabels.borderColor.IsEmpty)
				|| (accumulatedMultiMask & (MultiFlag.PointLabelBorderColor | MultiFlag.PointLabelBorderWidth)) != 0)
			{
				if (labelBorderPen != null && sharedLabelObjects == null)
				{
					labelBorderPen.Dispose();
					labelBorderPen = null;
				}

				if (!m_attributesThis.pointLabels.borderColor.IsEmpty)
					labelBorderPen = ChartUtils.CreatePen(m_attributesThis.pointLabels.borderColor, m_attributesThis.pointLabels.borderWidth);
			}
		}

		private void ApplyIndexedStyle(AttributesBase target, int index)
		{
			// Colour, border colour and pattern become per-point, so both masks are marked.
			m_dwMultiMask |= MultiFlag.BorderColor | MultiFlag.Color | MultiFlag.Pattern;
			target.multiMask |= MultiFlag.BorderColor | MultiFlag.Color | MultiFlag.Pattern;

			// A pattern of -1 means the point index is used as the hatch style; an empty colour
			// takes the default colour for that index.
			target.pattern = attributes.pattern == (HatchStyle)(-1) ? (HatchStyle)index : attributes.pattern;
			target.color = attributes.color.IsEmpty ? chartView.GetDefaultSeriesColor(index) : attributes.color;
			target.alternateColor = attributes.alternateColor.IsEmpty ? ChartUtils.GetColor(BorderEffect.Opposite, target.color) : attributes.alternateColor;
		}

		public void ApplyMonochromeStyle(AttributesBase target)
		{
			if (IsStyle(ChartStyles.Monochrome))
			{
				target.alternateColor = Color.White;
				target.color = Color.Black;
				target.pointLabels.textColor = Color.Black;
				target.fillMode = FillMode.Monochrome;
			}
		}

		public override void CreateGDIObjects(bool onlyChanged)
		{
			if (m_bDetecting)
				return;

			// Flag bits are cleared before objects are rebuilt.
			m_flags &= ~(PaintMarkFlags)24;

			MultiFlag fillFlags = MultiFlag.Picture | MultiFlag.FillMode | MultiFlag.Color | MultiFlag.BkColor | MultiFlag.Pattern;
			// With onlyChanged, the fill brush is rebuilt only when a fill-related attribute
			// varied; bounds come from the axis pane when panes exist.
			if (!onlyChanged || (accumulatedMultiMask & fillFlags) != 0)
			{
				Rectangle bounds;
				if (m_scaleInfo.m_paneInfo != null)
					bounds = m_scaleInfo.m_paneInfo[m_axisY.GetPane().Index].bounds;
				else
					bounds = m_rcChart;

				PrepareFillBrush(ref bounds, true);
			}

			MultiFlag penFlags = MultiFlag.BorderWidth | MultiFlag.BorderStyle | MultiFlag.BorderColor | MultiFlag.BorderEffect | MultiFlag.Color | MultiFlag.LineCap;
			if (!onlyChanged || (accumulatedMultiMask & penFlags) != 0)
				UpdatePens();

			bool markerChanged = (accumulatedMultiMask & (MultiFlag.MarkerSize | MultiFlag.MarkerFont)) != 0;
			if (!onlyChanged
				|| ((m_dwTypeProp & GalleryProp.Marker) != 0 && (markerChanged || m_markerFont == null)))
			{
				CreateMarkerFont();
			}
		}

		public void CreateMarkerFont()
		{
			// Only negative marker shapes use a font; a marker size of 4 gives a 9-point font, and
			// the previous font is disposed first.
			if (m_attributesThis.markerShape < 0)
			{
				string fontName = m_attributesThis.markerFont.Name;
				FontStyle fontStyle = m_attributesThis.markerFont.Style;
				int fontSize = m_attributesThis.markerSize * 2 + 1;

				if (m_markerFont != null)
					m_markerFont.Dispose();

				m_markerFont = new Font(fontName, fontSize, fontStyle);
			}
		}
	}
}
