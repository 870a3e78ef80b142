/*
 * Lays out, clips and paints the two embedded scroll bars of a zoomed map gallery, and implements
 * the gallery's activation, data conversion and wizard validation hooks. LayoutScrollBars turns
 * the DrawState offsets and chart rectangle into scroll positions, ranges and base drawing
 * offsets, stored in fields, and configures both bars from them. Painting must call ClipToChart
 * before drawing map content and PaintScrollBars afterwards: ClipToChart saves the current clip in
 * the state and installs a chart-sized clip, and PaintScrollBars disposes that clip and restores
 * the saved one. Activate hooks or unhooks the zoom handler, title and toolbar items, while
 * ConvertData rebuilds the element list from label links.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;
using DravoTec.WinForms;
using DravoTec.WinForms.Internal;
using DravoTec.WinForms.Annotation;

namespace DravoTec.WinForms.Maps
{
	public partial class MapGallery : IGalleryTypeEx, IPersistable, IScrollBarContainer, IGalleryTypeHitTest
	{
		#region painting

		void LayoutScrollBars(DrawState state, float zoomRate)
		{
			// Both bar flags follow the zooming flag, so the bars appear only while zoomed.
			verticalScrollVisible = horizontalScrollVisible = zooming;
			double mapCenterX, mapCenterY;
			// A pending title height is applied to offsetY once and then cleared, so a later
			// layout does not subtract it again.
			if (TitleAdded > 0)
			{
				offsetY -= state.GetScale().m_rcChart.top - TitleAdded;
				TitleAdded = 0;
			}
			// Bounds use the unreduced offsets as size; the offsets are turned into overflow
			// amounts just below.
			state.SetBounds(new Rectangle(
				state.GetScale().m_rcChart.left,
				state.GetScale().m_rcChart.top,
				(int)state.GetOffsetX(), (int)state.GetOffsetY()));
			// When the content fits within the chart width minus one bar, the state is marked, and
			// later layout centers the content and gives the bar a fixed 1/1/1.0 setup.
			if (state.GetOffsetX() < state.GetScale().m_rcChart.Width - ScrollBarSize)
			{
				state.SetIsVisible(true);
			}
			if (state.GetOffsetY() < state.GetScale().m_rcChart.Height - ScrollBarSize)
			{
				state.SetIsLocked(true);
			}
			// Offsets become overflow: offset 500, chart width 420 and ScrollBarSize 20 give 500 -
			// 400 = 100. A fitting content gives a negative value.
			state.SetOffsetX(state.GetOffsetX() - (state.GetScale().m_rcChart.Width - ScrollBarSize));
			state.SetOffsetY(state.GetOffsetY() - (state.GetScale().m_rcChart.Height - ScrollBarSize));
			mapCenterX = 0;
			mapCenterY = 0;
			// Once isFramed is set, the stored positions are reused as they are; otherwise they
			// are derived once and isFramed is set at the end.
			if (isFramed)
			{
				mapCenterX = horizontalPosition;
				mapCenterY = verticalPosition;
			}
			else
			{
				if (zooming)
				{
					// The zoom target's distance from the chart origin, less the current offset,
					// is divided by scaleX and scaled by the zoom level relative to zoomRate.
					mapCenterX = (mapRectangle.Left - state.GetScale().m_rcChart.left - offsetX) / scaleX * (state.GetZoomLevel() / zoomRate);
					mapCenterY = (mapRectangle.Top - state.GetScale().m_rcChart.top - offsetY) / scaleX * (state.GetZoomLevel() / zoomRate);
				}
				mapCenterX += horizontalPosition;
				mapCenterY += verticalPosition;

				// A position past the overflow is clamped to it; otherwise, when content is
				// narrower than the chart, it is shifted back by half the spare space, e.g. chart
				// 400, width 20, content 300 gives (400 - 20 - 300) / 2 = 40.
				if (mapCenterX > 0)
				{
					if (state.GetOffsetX() < mapCenterX)
					{
						mapCenterX = state.GetOffsetX();
					}
					else
					{
						double contentWidth = state.GetClientSize().Width * state.GetZoomLevel() / zoomRate;
						if (contentWidth < state.GetScale().m_rcChart.Width - state.GetWidth())
						{
							contentWidth = (state.GetScale().m_rcChart.Width - state.GetWidth() - contentWidth) / 2d;
							mapCenterX -= contentWidth;
						}
					}
				}
				if (mapCenterY > 0)
				{
					if (state.GetOffsetY() < mapCenterY)
					{
						mapCenterY = state.GetOffsetY();
					}
					else
					{
						double contentHeight = state.GetClientSize().Height * state.GetZoomLevel() / zoomRate;
						if (contentHeight < state.GetScale().m_rcChart.Height - state.GetHeight())
						{
							contentHeight = (state.GetScale().m_rcChart.Height - state.GetHeight() - contentHeight) / 2d;
							mapCenterY -= contentHeight;
						}
						else if (contentHeight == state.GetScale().m_rcChart.Height - state.GetHeight())
						{
							mapCenterY += state.GetHeight();
						}
					}
				}
				// Positions are rounded up, so 12.2 becomes 13; zero or negative values become 0.
				if (mapCenterX > 0)
				{
					horizontalPosition = (int)Math.Ceiling(mapCenterX);
				}
				else
				{
					horizontalPosition = 0;
				}
				mapCenterX = horizontalPosition;
				if (mapCenterY > 0)
				{
					verticalPosition = (int)Math.Ceiling(mapCenterY);
				}
				else
				{
					verticalPosition = 0;
				}
				mapCenterY = verticalPosition;
				isFramed = true;
			}
			// Ranges are the overflow rounded up and can be negative when the content fits.
			horizontalRange = (int)Math.Ceiling(state.GetOffsetX());
			verticalRange = (int)Math.Ceiling(state.GetOffsetY());
			// A positive position shifts the origin back by that amount. Fitting content with
			// overflow -60 gives baseOffsetX = 30, which centers it.
			if (mapCenterX > 0)
			{
				baseOffsetX = -mapCenterX;
			}
			else if (state.GetIsVisible())
			{
				baseOffsetX = -state.GetOffsetX() / 2d;
			}
			else
			{
				baseOffsetX = 0d;
			}
			if (mapCenterY > 0)
			{
				baseOffsetY = -mapCenterY;
			}
			else if (state.GetIsLocked() || !(state.GetOffsetY() > 0d))
			{
				baseOffsetY = -state.GetOffsetY() / 2d;
			}
			else
			{
				baseOffsetY = 0d;
			}
			if (verticalScrollVisible)
			{
				// The bar is shortened by ScrollBarSize when the other bar is also shown, so the
				// two do not overlap at the corner.
				int scrollBarLength = state.GetScale().m_rcChart.Width - (horizontalScrollVisible ? ScrollBarSize : 0);
				if (state.GetIsVisible())
				{
					ConfigureScrollBar(horizontalScrollBar, scrollBarLength, 1, 1, 1d);
				}
				else
				{
					// Visible rate is the chart width over the rounded-up total: width 420,
					// overflow 100 and size 20 give 420 / 540, about 0.78.
					double visibleRate = state.GetScale().m_rcChart.Width / Math.Ceiling(state.GetOffsetX() + state.GetScale().m_rcChart.Width + ScrollBarSize);
					ConfigureScrollBar(horizontalScrollBar, scrollBarLength, horizontalPosition, horizontalRange, visibleRate);
				}
			}
			if (horizontalScrollVisible)
			{
				int scrollBarLength = state.GetScale().m_rcChart.Height - (verticalScrollVisible ? ScrollBarSize : 0);
				if (state.GetIsLocked())
				{
					ConfigureScrollBar(verticalScrollBar, scrollBarLength, 1, 1, 1d);
				}
				else
				{
					double visibleRate = state.GetScale().m_rcChart.Height / Math.Ceiling(state.GetOffsetY() + state.GetScale().m_rcChart.Height + ScrollBarSize);
					ConfigureScrollBar(verticalScrollBar, scrollBarLength, verticalPosition, verticalRange, visibleRate);
				}
			}
		}

		void CenterChart(DrawState state)
		{
			// Centers by splitting the leftover space: width 420, offset 300 and GetWidth 20 give
			// (420 - 300 - 20) / 2 = 50.
			offsetX = (state.GetScale().m_rcChart.Width - state.GetOffsetX() - state.GetWidth()) / 2d;
			offsetY = (state.GetScale().m_rcChart.Height - state.GetOffsetY() - state.GetHeight()) / 2d;
			state.SetBounds(new Rectangle(
				state.GetScale().m_rcChart.left + (int)offsetX,
				state.GetScale().m_rcChart.top + (int)offsetY,
				(int)state.GetOffsetX(), (int)state.GetOffsetY()));
		}

		void ResetHover()
		{
			// With a drill pending and an element with non-empty bounds, the zoom target becomes
			// its bounds grown by 2 pixels on each side; otherwise DrillDown runs at once. Both
			// paths clear the drill state.
			if (drillPending)
			{
				if (drillDownElement != null)
				{
					Rectangle r = GetElementBounds(drillDownElement, true);
					if (!r.IsEmpty)
					{
						r.Inflate(2, 2);
						mapRectangle = r;
						zooming = true;
					}
				}
			}
			else
			{
				DrillDown(drillDownElement);
			}
			drillDownElement = null;
			drillPending = false;
		}

		void ClipToChart(DrawState state, PaintMarkBase paintMark)
		{
			// The previous clip is kept in the state so PaintScrollBars can put it back.
			state.SetClipRegion(paintMark.m_gx.Clip);
			// The clip leaves out the GetWidth and GetHeight strip at the right and bottom of the
			// chart.
			paintMark.m_gx.Clip = new Region(new Rectangle(
				state.GetScale().m_rcChart.left,
				state.GetScale().m_rcChart.top,
				state.GetScale().m_rcChart.Width - state.GetWidth(),
				state.GetScale().m_rcChart.Height - state.GetHeight()));
			// The origin moves by the base offsets, truncated to whole pixels.
			paintMark.m_gx.SetOrigin((int)baseOffsetX, (int)baseOffsetY);
		}

		void PaintScrollBars(DrawState state, PaintMarkBase paintMark)
		{
			// Transform and origin are reset so the bars are drawn in unshifted chart coordinates,
			// not in scrolled map space.
			paintMark.m_gx.Graphics.ResetTransform();
			paintMark.m_gx.SetOrigin(0, 0);
			Region clip = paintMark.m_gx.Clip;
			clip.Dispose();
			paintMark.m_gx.Clip = state.GetClipRegion();

			((IAmbientDisplay)Ambient).GetElementColor(ElementColor.FrameColor);
			// Setting bit 64 of the scale flags suppresses the bar.
			if (verticalScrollVisible && ((int)paintMark.m_scaleInfo.m_flags & 64) == 0)
			{
				Rectangle rcScrollBar = new Rectangle(
					paintMark.m_scaleInfo.m_rcChart.left,
					paintMark.m_scaleInfo.m_rcChart.Height + paintMark.m_scaleInfo.m_rcChart.top - ScrollBarSize,
					paintMark.m_scaleInfo.m_rcChart.Width - (horizontalScrollVisible ? ScrollBarSize : 0),
					ScrollBarSize);
				if (state.GetIsVisible())
				{
					PaintScrollBar(paintMark.m_gx, horizontalScrollBar, ref rcScrollBar, 1, 1, 1d);
				}
				else
				{
					double visibleRate = paintMark.m_scaleInfo.m_rcChart.Width / Math.Ceiling(state.GetOffsetX() + paintMark.m_scaleInfo.m_rcChart.Width + ScrollBarSize);
					PaintScrollBar(paintMark.m_gx, horizontalScrollBar, ref rcScrollBar, horizontalPosition, horizontalRange, visibleRate);
				}
			}
			if (horizontalScrollVisible && ((int)paintMark.m_scaleInfo.m_flags & 64) == 0)
			{
				Rectangle rcScrollBar = new Rectangle(
					paintMark.m_scaleInfo.m_rcChart.Width + paintMark.m_scaleInfo.m_rcChart.left - ScrollBarSize,
					paintMark.m_scaleInfo.m_rcChart.top,
					ScrollBarSize,
					paintMark.m_scaleInfo.m_rcChart.Height - (verticalScrollVisible ? ScrollBarSize : 0));
				if (state.GetIsLocked())
				{
					PaintScrollBar(paintMark.m_gx, verticalScrollBar, ref rcScrollBar, 1, 1, 1d);
				}
				else
				{
					double visibleRate = paintMark.m_scaleInfo.m_rcChart.Height / Math.Ceiling(state.GetOffsetY() + paintMark.m_scaleInfo.m_rcChart.Height + ScrollBarSize);
					PaintScrollBar(paintMark.m_gx, verticalScrollBar, ref rcScrollBar, verticalPosition, verticalRange, visibleRate);
				}
			}
		}

		void PaintScrollBar(IGraphicsEx g, EmbeddedScrollBar scrollBar, ref Rectangle rcScrollBar, int xScroll, int xMax, double zoom)
		{
			// The bar is drawn with the chart control's background color and the ambient frame
			// color.
			scrollBar.Paint(g, ((Control)map.Chart).BackColor, ((IAmbientDisplay)Ambient).GetElementColor(ElementColor.FrameColor), ref rcScrollBar);
		}

		void ConfigureScrollBar(EmbeddedScrollBar scrollbar, int maxValue, int value, int pageSize, double visibleRate)
		{
			// Every bar gets line, arrows and thumb; horizontal bars add the horizontal flag.
			EmbeddedScrollBar.Flags scrollBarFlags = EmbeddedScrollBar.Flags.HasLine | EmbeddedScrollBar.Flags.HasArrows | EmbeddedScrollBar.Flags.HasThumb;
			if (scrollbar.Horizontal)
			{
				scrollBarFlags |= EmbeddedScrollBar.Flags.Horizontal;
			}
			// Position is set before Initialize, which receives the bar length first and the range
			// as the page size.
			scrollbar.Position = value;
			scrollbar.Initialize(maxValue, visibleRate, pageSize, scrollBarFlags);
		}
		#endregion

		#region IGalleryType Members

		void IGalleryType.Reset()
		{
		}

		#endregion

		#region IGalleryTypeEx annotation

		/// <summary>
		/// Activates or deactivates live data representation on a Map
		/// </summary>
		/// <param name="seriesIndex">Series index</param>
		/// <param name="dualData">New 2D status</param>
		/// <param name="side">Side</param>
		/// <param name="data">Data source if any</param>
		void IGalleryTypeEx.Activate(int seriesIndex, bool dualData, int side, IDualData data)
		{
			// Repeating the current state does nothing, so the zoom handler is never subscribed
			// twice.
			if (isActive == dualData)
			{
				return;
			}
			isActive = dualData;
			if (dualData)
			{
				this.mapData = data;
				if (Labels.Count > 0)
				{
					// Region data and cached labels are dropped only below the maximum detail
					// level or inside a drill-down.
					if (detailLevel < MaxDetailLevel || withinDrillDown)
					{
						elements.ClearRegionData();
						labelsCache = null;
					}
					if (elements != null)
					{
						elements.RebuildTotals = true;
					}
					labelsChanged = true;
					ConvertDataAndCheck(false);
				}
				if (titleDock != null)
				{
					// The title's index is recorded as the slot it is appended at, so deactivation
					// can read the same title back.
					currentTitleIndex = map.Chart.Titles.Count;
					map.Chart.Titles.Add(titleDock);
				}
				AddToolBarItems();
				map.SetCurrentGalleryFlag(true);
				map.Chart.UserZooming += new UserZoomingEventHandler(HandleUserZooming);
			}
			else
			{
				// With dual data active the gallery leaves that mode; otherwise it only copies
				// labels.
				if ((this.mapData != null && this.mapData.DualData) || dualDataSet)
				{
					SetDualData(false);
				}
				else
				{
					CopyLabels();
				}
				this.mapData = null;
				if (currentTitleIndex != -1)
				{
					titleDock = (TitleDockable)map.Chart.Titles[currentTitleIndex];
				}
				RemoveLabelTitle();
				UnhookCommands();
				map.SetCurrentGalleryFlag(false);
				// Removal with a new delegate works because delegates compare equal by target and
				// method.
				map.Chart.UserZooming -= new UserZoomingEventHandler(HandleUserZooming);
				RemoveToolBarItems();
			}
		}

		/// <summary>
		/// Specifies wether this gallery can be activated (switched to data mode)
		/// </summary>
		bool IGalleryTypeEx.CanActivate(int seriesIndex, int side)
		{
			// Only side -1 can be activated.
			return side == -1;
		}

		bool IGalleryTypeEx.ScaleResize(int seriesIndex, IGraphicsEx g, ref Rectangle rcChart, bool isInterior)
		{
			return false;
		}

		bool IGalleryTypeEx.ConvertData(int seriesIndex)
		{
			// Without a map source or labels nothing is converted and false is returned.
			if (mapSource == null)
				return false;
			if (Labels.Count == 0)
				return false;
			if (seriesIndex != -1)
			{
				originalLegends = null;
			}
			// Dirty label links rebuild the list from clones of every element, matched by DataText
			// in a sort that is switched on only for the loop.
			if (labelLinks.IsDirty)
			{
				ArrayList pastedList = new ArrayList();
				((IMapState)labelLinks).SortBySvgText = true;
				foreach (MapElement element in elements)
				{
					int index = labelLinks.FindSortedIndex(element.DataText);
					MapElement mapel = (MapElement)((ICloneable)element).Clone();
					if (element == drillDownElement)
					{
						// The drill-down element is redirected to its clone so it stays inside the
						// new list.
						drillDownElement = mapel;
					}
					LabelLink ll = null;
					if (index >= 0)
					{
						ll = labelLinks[index];
						mapel.SetDataText(ll.DataText);
					}
					if (((IMapState)labelLinks).HasDisplayText && ll != null && mapel.Text != null)
					{
						// Exact type checks mean only plain text annotations, alone or as direct
						// group members, get the display text.
						if (mapel.Text.GetType() == typeof(AnnotationText))
						{
							SetLabelText(mapel.Text, ll.DisplayText);
							mapel.BackupDisplayText = ll.DisplayText;
						}
						else if (mapel.Text.GetType() == typeof(AnnotationGroup))
						{
							AnnotationGroup group = (AnnotationGroup)mapel.Text;
							foreach (AnnotationObject obj in group.List)
							{
								if (obj.GetType() == typeof(AnnotationText))
								{
									SetLabelText(obj, ll.DisplayText);
									mapel.BackupDisplayText = ll.DisplayText;
								}
							}
						}
					}
					pastedList.Add(mapel);
				}
				((IMapState)labelLinks).SortBySvgText = false;
				SetElements(pastedList);
				// Clearing the flag makes later calls skip the rebuild until links change again.
				labelLinks.IsDirty = false;
			}
			if (elements != null)
			{
				elements.RebuildTotals = true;
			}
			CopyLabels();
			labelsCache = null;
			labelsLoaded = true;
			labelsChanged = true;
			UpdateMapData(true, true);
			return true;
		}

		void IGalleryTypeEx.OverrideWizardValidation(ValidationInfo info)
		{
			// Checks run in order and the first failure wins; for example, zero strings, one
			// integral and one numeric column fail as not enough numerics.
			if (info.Columns.Dates > 0)
			{
				info.IsStillValid = false;
				info.ErrorMessageProblem = GetText("NoDates");
				info.ErrorMessageSolution = GetText("RemoveAllDates");
				return;
			}
			if (info.Columns.Strings == 0 && info.Columns.Integrals == 1 && info.Columns.Numerics == 1)
			{
				info.IsStillValid = false;
				info.ErrorMessageProblem = GetText("NotEnoughNumerics");
				info.ErrorMessageSolution = GetText("PleaseAddOneNumeric");
				return;
			}
			if (info.Columns.Strings == 0 && info.Columns.Integrals == 0)
			{
				info.IsStillValid = false;
				info.ErrorMessageProblem = GetText("MissingLabel");
				info.ErrorMessageSolution = GetText("PleaseAddLabel");
				return;
			}
			// Style bits 1 or 2 are rejected, and no solution text is set.
			if (((int)info.Styles & 2) != 0 || ((int)info.Styles & 1) != 0)
			{
				info.IsStillValid = false;
				info.ErrorMessageProblem = GetText("NoXFromValues");
				return;
			}
			// Valid data is never crosstabbed and uses the "Simple" series path.
			info.TryCrosstab = false;
			info.SeriesConfigPath = "Simple";
		}
		#endregion
	}
}
