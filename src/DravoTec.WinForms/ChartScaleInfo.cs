/*
 * Lays out a chart's plot area before it is drawn. Update loads pending data, applies saved user
 * settings once and rescales the data; Render then runs InternalRecalc whenever the Scale flag is
 * pending. InternalRecalc applies 3D and series-order settings, subtracts margins from the control
 * rectangle (SetPaneSize works them out from axes, titles and 3D walls), and counts depth rows and
 * side-by-side slots in CalculateDepth. It then sizes marks, shrinks the plot for the depth
 * projection, arranges axes and panes, and fixes the drawing order of series and points. All steps
 * share state through the inherited m_* fields and the m_pendingUpdates flags, which each step
 * clears once it has handled them.
 */
using System;
using System.Collections;
using System.Drawing;

using DravoTec.WinForms.Internal;

namespace DravoTec.WinForms
{
	internal sealed partial class ChartScaleInfo : ScaleInfoBase
	{
		/// <summary>
		/// Multiplies wall thickness and depth ratios when the view is not rotated, giving the
		/// extra room the depth projection takes at the top and right.
		/// </summary>
		private const double DepthCoefficient = 0.35355;
		/// <summary>
		/// Lower bound, in physical pixels, for the wall room reserved beside an auto-scrolling
		/// axis when the ScrollBars style is on.
		/// </summary>
		private const int MinScrollBarWidth = 8;

		private Chart m_chart;
		/// <summary>
		/// Plot margins in logical units, one side at a time, kept by SetPaneSize; SetChartRect
		/// converts them to physical pixels.
		/// </summary>
		private RECT m_margins;

		internal ChartScaleInfo(Chart chart)
		{
			m_chart = chart;

			m_nLogY = m_nLogX = 0;
			m_nScrollPos = 0;
			m_xyDist = 0;
			m_zMax = 0;
			m_nRemainder = 0;
			// Marks legend and margins, scale and layout as stale, so the first Render does a full
			// recalculation.
			m_pendingUpdates = RepaintFlags.AllLegendChanged | RepaintFlags.Scale | RepaintFlags.Layout;

			m_engine3D = new Engine3D(m_chart.View3D);
		}

		internal void Render(IGraphicsEx gx, bool printing, ref Rectangle rect)
		{
			CommitPendingData();
			if ((m_pendingUpdates & RepaintFlags.Scale) != 0)
			{
				InternalRecalc(gx, ref rect, printing);
			}

			// InternalRecalc clears the Scale flag as it starts, so this second pass runs only if
			// something during the first pass asked for the scale again.
			if ((m_pendingUpdates & RepaintFlags.Scale) != 0)
			{
				InternalRecalc(gx, ref rect, printing);
			}
		}

		private bool InternalRecalc(IGraphicsEx gx, ref Rectangle rect, bool printing)
		{
			// Cleared before any work, so a request raised during this pass stays visible to
			// Render.
			m_pendingUpdates &= ~RepaintFlags.Scale;

			GlobalAttributes all = m_chart.AllSeries;
			m_dwTypeProp = all.TypeProp;
			m_attributesFlags = all.Attributes.flags;
			m_bUseXData = UseXData;
			m_chartAllowChanges = m_chart.AllowChanges;
			m_wallWidth = m_chart.View3D.BoxThickness;

			m_seriesCount = m_data.Series;
			m_pointCount = m_data.Points;

			// Series order and 3D flags must be current before the painter is built, because
			// CalculateDepth and SetRotatedView read them through it.
			SetView3DAttributes();
			UpdateSeriesOrder();

			m_flags &= ~ScaleFlags.InvalidGallery;
			RecalcExtensions(gx, ref rect, printing);

			PaneCollection panes = null;
			if (((m_dwTypeProp & GalleryProp.Axis) != 0) && m_chart.ShouldSerializePanes())
				panes = m_chart.Panes;

			bool disposeGx = false;
			SeriesPainter state;
			// Each pass builds a fresh painter. The loop repeats only while the gallery's
			// ScaleResize returns true, and it stops early once the plot area has no width or
			// height left.
			while (true)
			{
				if (printing)
					m_flags |= ScaleFlags.Print;
				else
					m_flags &= ~ScaleFlags.Print;

				m_rcControl = new RECT(rect.Left, rect.Top, rect.Right, rect.Bottom);

				if (panes != null)
					m_paneInfo = new PaneScaleInfo[panes.Count];
				else
					m_paneInfo = null;

				m_nNumMark = m_pointCount;
				m_visibleSeriesCount = m_seriesCount;

				state = new SeriesPainter(m_chart, false, false);
				state.m_gx = gx;
				state.InitializePaint(false);

				m_rotatedView = state.m_rotatedView;

				SetRotatedView(state);
				SetChartRect(state);
				CalculateDepth(state);

				// With no Y data, or a gallery without axes, the axes get a scale but no layout,
				// the mark spacing is the plot width divided by the point count, and the method
				// returns here.
				if (!m_data.Y.HasData || ((m_dwTypeProp & GalleryProp.Axis) == 0))
				{
					m_chart.AxisX.ApplyScaleRange(this);
					m_chart.AxisX.UpdateScale(this, 0, true);

					m_chart.AxisY.ApplyScaleRange(this);
					m_chart.AxisY.UpdateScale(this, 0, true);

					if (m_pointCount != 0)
						m_xyDist = ChartUtils.Ceiling(m_rcChart.Width / m_pointCount);

					m_engine3D.Resize(ref m_rcControl, 0, ChartUtils.MulDiv(m_rcChart.Width, state.m_nDepthVal, 100), m_nDepth);
					state.ReleaseResources();
					return false;
				}

				if ((m_dwTypeProp & GalleryProp.OneSeries) != 0)
					m_visibleSeriesCount = 1;

				double zOffset = 0d;
				double depthRatio = 1d;
				// depthRatio is the 3D depth as a fraction. With a single depth row it is split
				// across the side-by-side slots and scaled by volume; for example, depth 50, two
				// slots and volume 99 give 0.5 / (2 × 100/100) = 0.25.
				if (state.IsFlag(AttributesFlags.Show3D))
				{
					depthRatio = state.m_nDepthVal / 100d;
					if (m_nDepth == 1)
						depthRatio /= m_nSideBySide * (100d / (all.Attributes.volume + 1));

					if (!state.m_rotatedView)
						zOffset = depthRatio * (DepthCoefficient * m_nDepth);
				}

				int width = m_rcChart.Width;
				int height = m_rcChart.Height;
				if (m_bHorizontal)
					ChartUtils.Swap(ref width, ref height);

				// The visible mark count comes from the axis scroll view when that is enabled, or
				// from the pixels per unit when auto scrolling; both apply only without X data.
				bool autoScroll = m_chart.AxisX.AutoScroll;
				if (m_chart.AxisX.CalculateScrollFromMinMax && !m_bUseXData)
				{
					double min, max;
					m_chart.AxisX.GetScrollView(out min, out max);
					m_nNumMark = System.Math.Abs((int)(max - min));
				}
				else if (autoScroll && !m_bUseXData)
				{
					double pixelsPerUnit = LogicalToPhysical(m_chart.AxisX.PixelsPerUnit);
					m_nNumMark = (int)(width / pixelsPerUnit - zOffset);
				}

				// Clamped to at least one and at most the point count; with zero points the second
				// clamp brings it back to 0.
				m_nNumMark = System.Math.Max(m_nNumMark, 1);
				m_nNumMark = System.Math.Min(m_nNumMark, m_pointCount);

				int markWidth;
				// The width is shared between the marks and the depth slant; for example, width
				// 600, 10 marks and zOffset 0.5 give 600 / 10.5 = 57 pixels per mark.
				if (!m_bUseXData)
					markWidth = (int)(width / (m_nNumMark + zOffset));
				else
					markWidth = LogicalToPhysical(40);

				int depthOffset = (int)(markWidth * zOffset);
				int maxOffset = 9 * height / 10;
				// The depth slant is limited to nine tenths of the height. Height 20 gives a limit
				// of 18; a slant of 28 becomes available = 18 × 10.5 / 0.5 = 378, so markWidth =
				// 36 and the slant is 18.
				if ((depthOffset != 0) && (depthOffset > maxOffset))
				{
					int available = (int)(maxOffset * (m_nNumMark + zOffset) / zOffset);
					markWidth = (int)(available / (m_nNumMark + zOffset));
					depthOffset = (int)(markWidth * zOffset);
				}

				// The plot loses the slant at the top and right so the projected back wall stays
				// inside the control.
				m_rcChart.top += depthOffset;
				m_rcChart.right -= depthOffset;
				m_zDesp = depthOffset;
				height -= depthOffset;
				width -= depthOffset;

				CalculateWallsCoordinate(state, depthRatio, markWidth);

				// With no graphics supplied, one is created from the chart and disposed after the
				// loop.
				if (gx == null)
				{
					disposeGx = true;
					gx = ChartUtils.CreateGraphics(m_chart);
					state.m_gx = gx;
				}

				state.Fit3DViewport();
				m_chart.AxesX.LayoutAxes(this, gx, width - 1, height - 1);
				m_chart.Panes.ArrangePanes(this, gx, width - 1, height - 1);
				SetPaneBounds();

				if (!m_bUseXData && autoScroll)
				{
					double min, max;
					m_chart.AxisX.GetValueBounds(out min, out max, true);
					m_nNumMark = System.Math.Abs((int)(max - min));
				}

				// Integer division gives the spacing and the leftover pixels; for example, width
				// 572 and 10 marks give 57 with a remainder of 2.
				if (m_nNumMark != 0)
				{
					m_xyDist = ChartUtils.Ceiling(width / m_nNumMark);
					m_nRemainder = (short)(width % m_nNumMark);
				}

				CalcMarksAndPixels(width);
				CalcMinMaxAndMode();

				if ((height <= 0) || (width <= 0))
					break;

				// Runs only when the plot has a usable size, so the first and last series and
				// points stay as CalculateDepth left them on a collapsed layout.
				SetPointAndSeriesSigns(state, m_firstSeries, m_lastSeries);

				// the gallery may ask for another layout pass
				if ((all.GalleryTypeEx == null) || !all.GalleryTypeEx.ScaleResize(all.GalleryIndex, gx, ref rect, printing))
					break;

				state.ReleaseResources();
			}

			if (disposeGx)
			{
				gx.Dispose();
			}

			state.ReleaseResources();
			return false;
		}

		/// <summary>
		/// The data is committed before personalization and rescaling, so both of those see the
		/// current series and point counts.
		/// </summary>
		internal void Update()
		{
			bool changed = CommitData();
			AutoLoadPersonalization();
			NotifyExtensions(changed);
			RecalcScale();
		}

		/// <summary>
		/// Works out m_nDepth, the number of depth rows, and m_nSideBySide, the number of
		/// side-by-side slots, plus the first and last visible series. A stacked series that
		/// follows one of the same gallery adds no new row or slot. When the AutoStackToggle flag
		/// is pending, it also checks that series groups are complete.
		/// </summary>
		private void CalculateDepth(SeriesPainter painter)
		{
			GlobalAttributes all = m_chart.AllSeries;
			m_multiStacked = painter.IsMulti(MultiFlag.Stacked);
			m_bHorizontal = all.ComputeHorizontal();

			int firstSeries = 0;
			int lastSeries = m_seriesCount - 1;
			bool valid = true;

			int seriesDepth = 0, seriesSideBySide = 0;
			bool countLayers = true;

			if (m_multiStacked || painter.IsMulti(MultiFlag.Gallery | MultiFlag.Visible) || (m_paneInfo != null))
			{
				Gallery lastGallery = Gallery.None;
				m_multiStacked = m_multiStacked || (painter.IsMulti(MultiFlag.Gallery) && (painter.m_attributesThis.stacked != Stacked.No));
				firstSeries = -1;

				int requiredSeries;
				// Steps one group at a time, since a gallery can need several consecutive series;
				// hidden groups reduce the visible count and are otherwise skipped.
				for (int i = 0; i < m_seriesCount; i += requiredSeries)
				{
					SeriesAttributes series = m_chart.GetSeriesAttributes(i);
					Gallery gallery = series.Gallery;
					GalleryProp typeProp = series.TypeProp;
					requiredSeries = series.RequiredSeries;

					if ((m_pendingUpdates & RepaintFlags.AutoStackToggle) != 0)
					{
						int end = i + requiredSeries;
						if (end > m_seriesCount)
						{
							valid = false;
							break;
						}

						for (int j = i + 1; j < end; j++)
						{
							if (m_chart.GetSeriesAttributes(j).Gallery != gallery)
							{
								valid = false;
								break;
							}
						}
					}

					if (!series.Visible)
					{
						m_visibleSeriesCount -= requiredSeries;
						continue;
					}

					if (firstSeries == -1)
						firstSeries = i;

					lastSeries = i + requiredSeries - 1;

					bool stacked = series.Stacked && ((typeProp & GalleryProp.Stacked) != 0);
					if (!stacked || (gallery != lastGallery))
					{
						if (painter.IsFlag(AttributesFlags.Cluster))
							seriesDepth++;

						if (painter.IsStyle(ChartStyles.SideBySide) || (!painter.IsFlag(AttributesFlags.Cluster) && ((typeProp & GalleryProp.SideBySide) != 0)))
							seriesSideBySide++;
					}

					lastGallery = gallery;

					// With panes, the counters go to the series' own pane and are reset, so each
					// pane counts only its own rows and slots.
					if (m_paneInfo != null)
					{
						int paneIndex = series.AxisY.Pane.Index;
						m_paneInfo[paneIndex].seriesCount++;
						m_paneInfo[paneIndex].depth += seriesDepth;
						m_paneInfo[paneIndex].sideBySide += seriesSideBySide;
						seriesDepth = 0;
						seriesSideBySide = 0;
					}
				}
			}
			else
			{
				int groups = all.RequiredSeries;
				if ((m_pendingUpdates & RepaintFlags.AutoStackToggle) != 0)
				{
					if ((groups > m_seriesCount) || ((m_seriesCount % groups) != 0))
						valid = false;
				}

				// Number of groups, rounded up; for example, 7 series with 2 needed per group give
				// (7 + 1) / 2 = 4. During an AutoStackToggle that case is already marked invalid,
				// since 7 is not a multiple of 2.
				groups = (m_seriesCount + groups - 1) / groups;

				if (painter.IsFlag(AttributesFlags.Cluster) && (painter.m_attributesThis.stacked == Stacked.No))
				{
					m_nDepth = groups;
					m_nSideBySide = 1;
				}
				else
				{
					m_nDepth = 1;
					if ((painter.m_attributesThis.stacked == Stacked.No) && ((m_dwTypeProp & GalleryProp.SideBySide) != 0))
						m_nSideBySide = groups;
					else
						m_nSideBySide = 1;
				}
				// Both cases set the rows and slots themselves (the clustered one a row per group).
				countLayers = false;
			}

			if (countLayers)
			{
				lastSeries = System.Math.Min(lastSeries, m_seriesCount - 1);

				if (m_paneInfo == null)
				{
					m_nDepth = System.Math.Max(seriesDepth, 1);
					m_nSideBySide = System.Math.Max(seriesSideBySide, 1);
				}
				else
				{
					m_nSideBySide = m_nDepth = 1;
					// The chart uses the largest depth and slot count of any pane, and each pane
					// has at least one depth row.
					for (int i = 0; i < m_paneInfo.Length; i++)
					{
						m_paneInfo[i].depth = System.Math.Max(m_paneInfo[i].depth, 1);
						m_nDepth = System.Math.Max(m_nDepth, m_paneInfo[i].depth);
						m_nSideBySide = System.Math.Max(m_nSideBySide, m_paneInfo[i].sideBySide);
					}
				}
			}

			m_firstSeries = firstSeries;
			m_lastSeries = lastSeries;

			// With no points, AutoStackToggle stays pending and the gallery is not marked invalid.
			if (m_pointCount == 0)
				return;

			if (valid)
			{
				m_pendingUpdates &= ~RepaintFlags.AutoStackToggle;
			}
			else
			{
				painter.ReleaseResources();
				m_flags |= ScaleFlags.InvalidGallery;
			}
		}

		private void SetPaneBounds()
		{
			if (m_paneInfo == null)
				return;

			for (int i = 0; i < m_paneInfo.Length; i++)
			{
				m_paneInfo[i].bounds = m_chart.Panes[i].GetPaneBounds(this);
			}
		}

		/// <summary>
		/// Chooses the z and x directions of the 3D walls from the engine angles: z points back
		/// only for a rotated view with Y angle between 90 and 270, and x is positive only for a
		/// rotated view past 180. A rotated view with X angle above 180 drops the floor.
		/// </summary>
		private void SetRotatedView(SeriesPainter painter)
		{
			if (painter.IsFlag(AttributesFlags.Show3D))
			{
				int angleY = m_engine3D.AngleY;

				if (painter.m_rotatedView && (angleY > 90) && (angleY < 270))
					m_zSig = -1;
				else
					m_zSig = 1;

				if (painter.m_rotatedView && (angleY > 180))
					m_x3DSig = 1;
				else
					m_x3DSig = -1;
			}
			else
			{
				m_zSig = 1;
				m_x3DSig = -1;
			}

			int angleX = m_engine3D.AngleX;
			if (painter.m_rotatedView && (angleX > 180))
				m_flags &= ~ScaleFlags.Floor;
			else
				m_flags |= ScaleFlags.Floor;
		}

		private void CalculateWallsCoordinate(SeriesPainter painter, double depthRatio, int markWidth)
		{
			if (painter.IsFlag(AttributesFlags.Show3D))
			{
				// Depth in pixels, for example 57 × 0.25 × 1 = 14. The z wall sits at that depth
				// (at least 1) or at 0 when z points back, and the x wall sits on the right or
				// left edge according to m_x3DSig.
				m_zMax = ChartUtils.Ceiling((int)(markWidth * depthRatio * m_nDepth));

				if (m_zSig >= 0)
					m_zWall = ChartUtils.Ceiling(System.Math.Max(m_zMax, 1));
				else
					m_zWall = 0;

				if (m_x3DSig >= 0)
					m_xWall = ChartUtils.Ceiling(m_rcChart.right);
				else
					m_xWall = ChartUtils.Ceiling(m_rcChart.left);
			}
			else
			{
				m_zMax = 0;
				m_xWall = ChartUtils.Ceiling(m_rcChart.left);
				m_zWall = 1;
			}
		}

		private void CalcMinMaxAndMode()
		{
			// A vertical chart draws Y upward from the bottom edge; a horizontal one swaps the
			// axes, with Y running left to right and X running from the bottom up.
			if (m_bHorizontal)
			{
				m_ySign = 1;
				m_xSign = -1;
				m_minYPix = ChartUtils.Ceiling(m_rcChart.left);
				m_maxYPix = ChartUtils.Ceiling(m_rcChart.right);
				m_minXPix = ChartUtils.Ceiling(m_rcChart.bottom);
				m_maxXPix = ChartUtils.Ceiling(m_rcChart.top);
			}
			else
			{
				m_ySign = -1;
				m_xSign = 1;
				m_minYPix = ChartUtils.Ceiling(m_rcChart.bottom);
				m_maxYPix = ChartUtils.Ceiling(m_rcChart.top);
				m_minXPix = ChartUtils.Ceiling(m_rcChart.left);
				m_maxXPix = ChartUtils.Ceiling(m_rcChart.right);
			}
		}

		private void CalcMarksAndPixels(int nAvailable)
		{
			if (m_chart.RealTime.FastScroll)
			{
				m_flags |= ScaleFlags.EvenSpacing;
			}
			else
			{
				m_flags &= ~ScaleFlags.EvenSpacing;
			}

			// Even spacing applies only under real-time fast scroll. The plot is then trimmed to
			// exactly the marks times the spacing, for example (572 − 1) / 10 = 57 and a 570-pixel
			// span, anchored at the right or bottom when the X axis is inverted.
			if (((m_flags & ScaleFlags.EvenSpacing) == 0) || (m_nNumMark == 0))
				return;

			m_xyDist = ChartUtils.Ceiling((nAvailable - 1) / m_nNumMark);
			m_chart.AxisX.RoundScaleStep();

			if (m_bHorizontal)
			{
				if (m_chart.AxisX.Inverted)
					m_rcChart.top = m_rcChart.bottom - (m_nNumMark * m_xyDist);
				else
					m_rcChart.bottom = m_rcChart.top + (m_nNumMark * m_xyDist);
			}
			else
			{
				if (m_chart.AxisX.Inverted)
					m_rcChart.left = m_rcChart.right - (m_nNumMark * m_xyDist);
				else
					m_rcChart.right = m_rcChart.left + (m_nNumMark * m_xyDist);
			}

			m_nRemainder = 0;
		}

		internal IDataEx LoadData()
		{
			// Caches both the raw and the processed data from the chart; the raw data is also
			// returned to the caller.
			IDualData dualData = m_chart;
			IDataEx rawData = dualData.RawData;
			m_dataRaw = rawData;
			m_data = dualData.Data;

			return rawData;
		}

		private void SetChartRect(SeriesPainter painter)
		{
			int angleY = m_engine3D.AngleY;

			// When the legend or margins changed, the wall defaults are set first and then margins
			// are recomputed with the Print flag cleared, which is put back afterwards.
			if ((m_pendingUpdates & RepaintFlags.AllLegendChanged) != 0)
			{
				if (painter.IsFlag(AttributesFlags.Show3D))
				{
					m_zMax = 1;
					if (painter.m_rotatedView && (angleY > 90) && (angleY < 270))
						m_zWall = 0;
					else
						m_zWall = 1;
				}
				else
				{
					m_zWall = 1;
					m_zMax = 0;
				}

				bool printing = IsPrinting;
				m_flags &= ~ScaleFlags.Print;
				SetPaneSize(painter);
				if (printing)
					m_flags |= ScaleFlags.Print;
			}

			// The plot rectangle is the control rectangle minus the logical margins, converted to
			// pixels.
			m_rcChart.left = m_rcControl.left + LogicalToPhysical(m_margins.left);
			m_rcChart.top = m_rcControl.top + LogicalToPhysical(m_margins.top);
			m_rcChart.right = m_rcControl.right - LogicalToPhysical(m_margins.right);
			m_rcChart.bottom = m_rcControl.bottom - LogicalToPhysical(m_margins.bottom);
		}

		private bool CommitData()
		{
			bool changed = false;
			IDataEx data = LoadData();

			// A pending data-source change rereads the source; otherwise any pending edits are
			// committed, with random data filled in if needed. Either way the series collection is
			// synced and the counts are refreshed.
			if ((m_pendingUpdates & RepaintFlags.DataSource) != 0)
			{
				// The flag is cleared after the read: the labels it writes ask for a repaint of
				// all, DataSource among it, which would read the data again in the next paint.
				m_chart.DataSourceSettings.ReadData();
				m_pendingUpdates &= ~RepaintFlags.DataSource;
				// Without a provider to read, sample data asked for (RandomData) is still made.
				data.RandomIfNeeded(RandomFlags.None);
				changed = true;
			}
			else
			{
				data.RandomIfNeeded(RandomFlags.None);
				changed = data.CommitChanges();
			}

			m_chart.Series.SyncWithData(m_data);
			m_seriesCount = m_data.Series;
			m_pointCount = m_data.Points;
			return changed;
		}

		internal bool AutoLoadPersonalization()
		{
			if (!m_chart.Personalize.AutoLoad)
				return false;

			// Loads at most once per instance, because the AutoLoaded flag is never cleared here.
			// It is skipped in design mode, and PersLoading is set only while Load runs.
			if ((m_flags & ScaleFlags.AutoLoaded) != 0)
				return false;

			if (m_chart.IsDesignMode)
				return false;

			m_chart.Personalize.SetAsDefault();
			m_flags |= ScaleFlags.AutoLoaded | ScaleFlags.PersLoading;
			m_chart.Personalize.Load();
			m_flags &= ~ScaleFlags.PersLoading;
			return true;
		}

		private bool RecalcExtensions(IGraphicsEx gx, ref Rectangle rect, bool printing)
		{
			if (!m_chart.ShouldSerializeExtensions())
				return false;

			// IgnoreInvalDraw is held only during the extensions' paint recalc. If that call
			// returns true, the caller's rectangle is replaced by the frame's inside rectangle.
			m_flags |= ScaleFlags.IgnoreInvalDraw;

			ExtensionCollection extensions = m_chart.Extensions;
			object[] args = new object[3];
			args[0] = gx;
			args[1] = rect;
			args[2] = printing;
			if (extensions.CallMethod(ExtensionTarget.Paint, IPaintXMethod.PaintRecalc, args))
			{
				Rectangle inside = m_chart.Frame.InsideRectangle;
				ChartUtils.CopyRect(out rect, ref inside);
			}

			m_flags &= ~ScaleFlags.IgnoreInvalDraw;
			return false;
		}

		private bool RecalcScale()
		{
			if ((m_pendingUpdates & RepaintFlags.RecalculateScale) != 0)
			{
				// The flag is cleared before the data recalculates its scale.
				m_pendingUpdates &= ~RepaintFlags.RecalculateScale;
				((IDataEx)m_data).RecalculateScale();
				return true;
			}

			return false;
		}

		private void SetView3DAttributes()
		{
			if ((m_pendingUpdates & RepaintFlags.View3DAttrib) != 0)
			{
				AttributesBase attributes = m_chart.AllSeries.Attributes;
				attributes.SetFlag(AttributesFlags.Show3D, m_chart.View3D.Enabled);
				attributes.SetFlag(AttributesFlags.Cluster, m_chart.View3D.Cluster);
				m_attributesFlags = attributes.flags;

				m_pendingUpdates &= ~RepaintFlags.View3DAttrib;
			}
		}

		/// <summary>
		/// Renumbers series to their order in the collection and records the old data index of
		/// each; for example, series holding 2, 0, 1 give order {2, 0, 1} and become 0, 1, 2. The
		/// data is reordered only if something moved; the SeriesOrder mask is cleared only when
		/// nothing moved and every series is at its original position.
		/// </summary>
		private void UpdateSeriesOrder()
		{
			if ((m_pendingUpdates & RepaintFlags.SeriesOrder) == 0)
				return;

			m_pendingUpdates &= ~RepaintFlags.SeriesOrder;

			int[] order = new int[m_seriesCount];
			int index = 0;
			bool unchanged = true;
			bool original = true;

			foreach (SeriesAttributes series in m_chart.Series)
			{
				// The attributes may list more series than the data holds; only the data's are ordered.
				if (index >= m_seriesCount)
					break;
				int position = series.Series;
				if (position != index)
				{
					series.Series = index;
					unchanged = false;
				}

				order[index++] = position;

				if (position != series.OriginalPosition)
					original = false;
			}

			if (!unchanged)
			{
				m_chart.AllSeries.Attributes.multiMask |= MultiFlag.SeriesOrder;
				((IDataEx)m_data).ReorderSeries(order);
			}
			else if (original)
			{
				m_chart.AllSeries.Attributes.multiMask &= ~MultiFlag.SeriesOrder;
			}
		}

		public override bool UseXData
		{
			// True only when data-driven mode is not forced, X values exist and the gallery is an
			// XY type.
			get { return ((m_chart.ExtraStyle & ChartStyles.ForceDataDriven) == 0) && m_data.X.HasData && ((m_chart.AllSeries.TypeProp & GalleryProp.XY) != 0); }
		}

		public override Rectangle[] GetMarginsArray()
		{
			int nMessageHeight = m_chart.NagMessageHeight;
			return ChartUtils.CreateMarginsArray(ref m_rcControl, ref m_rcChart, nMessageHeight);
		}

		public override void GetSeriesRange(int nScrollSeries, out int firstSeries, out int lastSeries)
		{
			m_chart.GetSeriesPosition(nScrollSeries, out firstSeries, out lastSeries);
		}

		/// <summary>
		/// Adds up the room needed on each side in extents, where X is left, Y is top, Width is
		/// right and Height is bottom. Axes, panes, 3D walls, z-axis labels and titles add to it,
		/// and the margins are then worked out from it. AllLegendChanged is cleared first, but the
		/// old flags are passed on so callers know what changed.
		/// </summary>
		private void SetPaneSize(SeriesPainter state)
		{
			if (state == null)
				state = new SeriesPainter(m_chart, false, false);

			IGraphicsEx gx = state.m_gx;
			bool disposeGx = false;
			if ((gx == null) || ((m_flags & ScaleFlags.Print) != 0))
			{
				gx = ChartUtils.CreateGraphics(m_chart);
				disposeGx = true;
			}

			// Every side is measured: the margin bits share their values with the layout bits
			// the frame clears, so they cannot tell which sides are stale.
			RepaintFlags pendingUpdates = m_pendingUpdates | RepaintFlags.MarginLeft | RepaintFlags.MarginTop
				| RepaintFlags.MarginRight | RepaintFlags.MarginBottom;
			m_pendingUpdates &= ~RepaintFlags.AllLegendChanged;
			Rectangle extents = new Rectangle(0, 0, 0, 0);
			bool forAxis = (m_chart.AllSeries.TypeProp & GalleryProp.Axis) != 0;
			if (forAxis)
			{
				m_chart.Panes.LayoutPanes(this, gx, pendingUpdates, ref extents);
				m_chart.AxesX.LayoutAxes(this, gx, pendingUpdates, ref extents);
				if (state.IsFlag(AttributesFlags.Show3D))
				{
					int nWall = LogicalToPhysical(m_wallWidth);
					int n = nWall;
					if (IsStyle(ChartStyles.ScrollBars))
					{
						n = System.Math.Max(nWall, MinScrollBarWidth);
					}

					// Wall thickness goes on the side the x direction points to. An auto-scrolling
					// axis reserves n, which is at least 8 pixels with the ScrollBars style,
					// instead of just the wall.
					if (m_x3DSig >= 0)
						extents.Width += m_chart.AxisY.AutoScroll ? n : nWall;
					else
						extents.X += m_chart.AxisY.AutoScroll ? n : nWall;

					if (HasFloor)
					{
						if (m_chart.AxisX.AutoScroll)
							extents.Height += n;
						else
							extents.Height += nWall;
					}

					if (!state.m_rotatedView)
					{
						int cullY = (int)(nWall * DepthCoefficient);
						extents.Y += cullY;
						extents.Width += cullY;
					}

					ILabelCollection labels = state.GetZLabels();
					if (labels != null)
					{
						bool bSimpleNumeric;
						Size size = labels.GetTextExtent(gx, m_chart.AxisX.Font, false, out bSimpleNumeric);

						if (!bSimpleNumeric)
							size.Width = LogicalToPhysical(size.Width);

						extents.Width += size.Width;
					}
				}
			}

			if (m_chart.ShouldSerializeTitles())
			{
				m_chart.Titles.GetDimensions(gx, pendingUpdates, ref extents);
			}

			RECT chartMargins = m_chart.Frame.Gaps;

			RECT defaultMargins;
			if (forAxis)
				defaultMargins = new RECT(35, 30, 30, 30);
			else
				defaultMargins = new RECT(30, 30, 30, 30);

			// Each side is recomputed when its flag is set (always, see above). An explicit plot margin
			// wins, then the frame gap plus extents, then the default, and the result is never
			// below extents. For example, gap 10 and extents 25 give 35, while an explicit 20
			// against extents 25 gives 25.
			if ((pendingUpdates & RepaintFlags.MarginLeft) != 0)
			{
				int m = m_chart.PlotAreaMargin.Left;
				if (m == 0)
				{
					m = chartMargins.left;
					if (m == 0)
						m = defaultMargins.left;
					else
						m += extents.X;
				}

				m_margins.left = System.Math.Max(m, extents.X);
			}

			if ((pendingUpdates & RepaintFlags.MarginTop) != 0)
			{
				int m = m_chart.PlotAreaMargin.Top;
				if (m == 0)
				{
					m = chartMargins.top;
					if (m == 0)
						m = defaultMargins.top;
					else
						m += extents.Y;
				}

				m_margins.top = System.Math.Max(m, extents.Y);
			}

			if ((pendingUpdates & RepaintFlags.MarginRight) != 0)
			{
				int m = m_chart.PlotAreaMargin.Right;
				if (m == 0)
				{
					m = chartMargins.right;
					if (m == 0)
						m = defaultMargins.right;
					else
						m += extents.Width;
				}

				m_margins.right = System.Math.Max(m, extents.Width);
			}

			if ((pendingUpdates & RepaintFlags.MarginBottom) != 0)
			{
				// The bottom also reserves the height of the chart's message line.
				extents.Height += m_chart.NagMessageHeight;

				int m = m_chart.PlotAreaMargin.Bottom;
				if (m == 0)
				{
					m = chartMargins.bottom;
					if (m == 0)
						m = defaultMargins.bottom;
					else
						m += extents.Height;
				}

				m_margins.bottom = System.Math.Max(m, extents.Height);
			}

			if (disposeGx)
			{
				gx.Dispose();
			}
		}

		/// <summary>
		/// Recomputes the margins on demand if they are stale, using a new painter, and returns
		/// them in logical units: left and top in size, right and bottom in size2.
		/// </summary>
		internal void GetMargins(ref Size size, ref Size size2)
		{
			SeriesPainter renderState = null;

			if ((m_pendingUpdates & RepaintFlags.AllLegendChanged) != 0)
				this.SetPaneSize(renderState);
			size.Width = m_margins.left;
			size.Height = m_margins.top;
			size2.Width = m_margins.right;
			size2.Height = m_margins.bottom;
		}

		/// <summary>
		/// Fixes drawing order. A sign of −1 reverses the series range or the point range, and an
		/// inverted X axis flips the point order again. For a rotated view the signs depend on
		/// which probe points the 3D engine reports as visible.
		/// </summary>
		private void SetPointAndSeriesSigns(SeriesPainter state, int iFirstSeries, int iLastSeries)
		{
			m_seriesSign = m_pointSign = 1;
			if (state.m_rotatedView)
			{
				Point3D point;
				if (m_bHorizontal)
				{
					if (m_engine3D.IsVisible(0, -100, 0, out point))
						m_pointSign = -1;
				}
				else if (m_engine3D.IsVisible(-100, 0, 0, out point))
				{
					m_pointSign = -1;
				}

				// With one depth row but several side-by-side slots, series follow the point
				// direction.
				if ((m_nDepth > 1) && !m_engine3D.IsVisible(0, 0, 100, out point))
					m_seriesSign = -1;
				else if ((m_nDepth == 1) && (m_nSideBySide > 1))
					m_seriesSign = m_pointSign;
			}
			else if ((m_nDepth > 1) || (!state.IsFlag(AttributesFlags.Show3D) && (state.m_attributesThis.stacked == Stacked.No) && !m_multiStacked))
			{
				m_seriesSign = -1;
			}

			if (m_seriesSign >= 0)
			{
				m_firstSeries = iFirstSeries;
				m_lastSeries = iLastSeries;
			}
			else
			{
				m_firstSeries = iLastSeries;
				m_lastSeries = iFirstSeries;
			}

			if (m_chart.AxisX.Inverted)
				m_pointSign = (short)-m_pointSign;

			if (m_pointSign >= 0)
			{
				m_firstPoint = 0;
				m_lastPoint = m_nNumMark - 1;
			}
			else
			{
				m_firstPoint = m_nNumMark - 1;
				m_lastPoint = 0;
			}
		}

		public override void ScrollDataTo(int nScrollPos)
		{
			// Repeated positions do nothing. With X data the stored position stays 0, and a
			// negative position is passed on as its absolute value.
			if (nScrollPos == m_nScrollPos)
				return;

			if (m_bUseXData)
			{
				m_nScrollPos = 0;
			}
			else
			{
				m_nScrollPos = nScrollPos;
			}

			if (nScrollPos < 0)
			{
				nScrollPos = -nScrollPos;
			}

			// The grid follows the scroll only when it takes the chart's size, and the legend
			// repaints only when the X axis appears in it.
			if (m_chart.ShouldSerializeDataGrid())
			{
				if (m_chart.DataGrid.UseChartSize)
				{
					m_chart.DataGrid.ScrollPosition = nScrollPos;
				}
			}

			if (m_chart.ShouldSerializeLegendBox())
			{
				if (((ILegendItemCollection)m_chart.AxisX).ShowInLegend)
				{
					m_chart.LegendBox.Repaint();
				}
			}
		}
	}
}
