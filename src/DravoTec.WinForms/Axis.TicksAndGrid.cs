/*
 * Paints and hit-tests one chart axis: tick marks and grid lines (flat, or through the 3D engine),
 * custom grid lines, the title block, axis sections, and a frame with a scroll bar. It also holds
 * the axis minimum setter. GetHitObject reruns PaintAxis in detecting mode and reads the returned
 * AxisPaint bits to choose among the title, the axis and a section. When the axis is hit, the
 * clicked pixel becomes a value snapped to the axis steps and is kept in contextValue for
 * LastHitValue.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Diagnostics;


namespace DravoTec.WinForms
{
	using Internal;

	public abstract partial class Axis: AxisSectionBase,
		IPersistable,
		ILegendItemCollection,
		IScrollBarContainer,
		IUIObjPaint,
		IUIObjectTrack,
		Internal.Highlight.IHighlightObject,
		IRequiresAmbient,
		IRequiresIndex,
		IDisposable
    {
		/// <summary>
		/// In 3D the tick is replaced by a depth grid line and the method returns, so tickMark has
		/// no effect there; in 2D the tick is a horizontal segment at y = position.
		/// </summary>
		private static void DrawTickMarks(SeriesPainter painter, ref AxisPaintInfo info, int position, ref SectionAttributes attributes, int length)
		{
			if (painter.IsFlag(AttributesFlags.Show3D))
			{
				DrawDepthGrid(painter, attributes.penGrid, position, attributes.showGrid, ref info, length);
				return;
			}

			if (attributes.tickMark != TickMark.None)
			{
				// With xyAxis=100, length=5 and iDir=1, Inside spans x 101..106, Outside spans
				// 96..100, and any other mark spans 96..106 across the axis.
				painter.m_gx.DrawLine(attributes.penGrid, (attributes.tickMark == TickMark.Inside ? info.xyAxis + info.iDir : info.xyAxis - (length) + info.iDir), position, (attributes.tickMark != TickMark.Outside ? info.xyAxis + (length) + info.iDir : info.xyAxis), position);
			}

			if (attributes.showGrid)
			{
				painter.DrawPaneHorizontalLines(attributes.penGrid, position, true);
			}
		}

		/// <summary>
		/// The vertical counterpart of DrawTickMarks: the tick runs along y at x = position, and 3D
		/// views draw wall lines instead.
		/// </summary>
		private static void DrawOppositeTickMarks(SeriesPainter painter, ref AxisPaintInfo info, int position, ref SectionAttributes attributes, int length)
		{
			if (painter.IsFlag(AttributesFlags.Show3D))
			{
				DrawWallLines(painter, attributes.penGrid, position, attributes.showGrid, ref info, length);
				return;
			}

			if (attributes.tickMark != TickMark.None)
			{
				// With xyAxis=200, length=5 and iDir=1, Inside runs 199 to 194, Outside runs 204
				// to 200, and any other mark runs 204 to 194.
				painter.m_gx.DrawLine(attributes.penGrid, position, (attributes.tickMark == TickMark.Inside ? info.xyAxis - (info.iDir) : info.xyAxis + (length) - info.iDir), position, (attributes.tickMark != TickMark.Outside ? info.xyAxis - (length) - info.iDir : info.xyAxis));
			}

			if (attributes.showGrid)
			{
				painter.DrawPaneVerticalLines(attributes.penGrid, position, true);
			}
		}

		private static void DrawDepthGrid(SeriesPainter painter, Pen pen, int position, bool showGrid, ref AxisPaintInfo info, int depth)
		{
			if (showGrid)
			{
				painter.DrawPaneHorizontalLines(pen, position, info.back);
			}

			ScaleInfoBase scaleInfoBase = painter.m_scaleInfo;

			// A nonzero wall thickness overrides the tick length passed in as depth.
			if (info.nWall != 0)
			{
				depth = info.nWall;
			}

			// When the axis sits on the wall plane, the line runs into depth from m_zWall by
			// m_zSig*depth, one pixel left of the axis; otherwise it runs across x at the axis
			// depth zAxis.
			if (info.zAxis == scaleInfoBase.m_zWall && info.nWall != 0)
			{
				painter.m_engine3D.DrawLine(painter.m_gx, pen, info.xyAxis - 1, position, scaleInfoBase.m_zWall, info.xyAxis - 1, position, scaleInfoBase.m_zWall + scaleInfoBase.m_zSig * depth);
				return;
			}

			painter.m_engine3D.DrawLine(painter.m_gx, pen, info.xyAxis, position, info.zAxis, info.xyAxis + scaleInfoBase.m_x3DSig * (depth - 1), position, info.zAxis);
		}

		private static void DrawWallLines(SeriesPainter painter, Pen pen, int position, bool showGrid, ref AxisPaintInfo info, int depth)
		{
			ScaleInfoBase scaleInfoBase = painter.m_scaleInfo;

			if (info.nWall != 0)
			{
				depth = info.nWall;
			}

			// Without a floor, only the full-height grid line on the wall plane is drawn (bottom
			// to top-1), and the tick is skipped.
			if (!scaleInfoBase.HasFloor)
			{
				if (showGrid)
				{
					painter.m_engine3D.DrawLine(painter.m_gx, pen, position, scaleInfoBase.m_rcChart.bottom, scaleInfoBase.m_zWall, position, scaleInfoBase.m_rcChart.top - 1, scaleInfoBase.m_zWall);
				}
				return;
			}

			if (showGrid)
			{
				painter.DrawPaneVerticalLines(pen, position, info.back);
			}

			if (info.zAxis == scaleInfoBase.m_zWall && info.nWall != 0)
			{
				painter.m_engine3D.DrawLine(painter.m_gx, pen, position, info.xyAxis + 1, scaleInfoBase.m_zWall, position, info.xyAxis + 1, scaleInfoBase.m_zWall + scaleInfoBase.m_zSig * depth);
				return;
			}

			painter.m_engine3D.DrawLine(painter.m_gx, pen, position, info.xyAxis, info.zAxis, position, info.xyAxis + depth - 1, info.zAxis);
		}

		void PaintCustomGrid(SeriesPainter painter, AxisPaint paint, ref AxisPaintInfo info)
		{
			// Detection skips this; GetHitObject hit-tests custom grid lines through
			// FindCheckedItem instead.
			if (painter.m_bDetecting)
			{
				return;
			}
			if ((paint & AxisPaint.CustomGrid) == 0)
			{
				return;
			}
			if (this.customGridLines != null)
			{
				// ApplyAmbient is told whether the Before bit is set in this call.
				this.customGridLines.ApplyAmbient(painter, this, (paint & AxisPaint.Before) != 0);
				info.axisPaintRet |= (AxisPaint.CustomGrid | AxisPaint.After);
			}
		}

		void PaintTitle(SeriesPainter painter, Rectangle bounds, ref AxisPaintInfo info, HighlightState highlight)
		{
			if (this.titleBlock == null)
			{
				return;
			}

			Rectangle rectangle = ComputeTitleBounds(painter, bounds, ref info);

			if (!painter.m_bDetecting)
			{
				this.titleBlock.Draw(painter, null, ref rectangle, false, highlight);
				return;
			}

			// While detecting, the title area is filled in black so DetectCheck can tell whether
			// the tested point fell inside it.
			painter.m_gx.FillRectangle(Brushes.Black, rectangle);

			if (!painter.DetectCheck())
			{
				return;
			}

			// GetHitObject maps After with Detected clear to the title block, so with DetectArea
			// the title hit is reported as the title rather than as an axis value.
			info.axisPaintRet |= (AxisPaint.After);

			if ((axisStyles & AxisStyles.DetectArea) != 0)
			{
				info.axisPaintRet &= ~(AxisPaint.Detected);
			}
		}

		static Rectangle ComputeTitleBounds(SeriesPainter painter, Rectangle bounds, ref AxisPaintInfo info)
		{
			ScaleInfoBase scaleInfoBase = painter.m_scaleInfo;

			// The secondary axis is shifted right and up by the 3D depth offset m_zDesp.
			if (info.bAxis2)
			{
				bounds.Offset(scaleInfoBase.m_zDesp, -scaleInfoBase.m_zDesp);
			}

			if (info.bHorz)
			{
				if (info.bAxis2)
				{
					bounds.Y += info.nSeparation;
				}
				else
				{
					// With Y=0, Height=300, sizeTitle=20 and nSeparation=4, the title band starts
					// at 300-20-4+1 = 277 and ends at the bottom edge.
					bounds.Y = bounds.Bottom - info.sizeTitle - info.nSeparation + 1;
				}
				bounds.Height = info.sizeTitle;
				return bounds;
			}

			// In 3D the top and bottom of the axis edge at depth zAxis are projected to get the
			// title's screen height; the projected X feeds the common step below, which then
			// applies the separation.
			if (painter.IsFlag(AttributesFlags.Show3D))
			{
				int width = bounds.Width;
				bounds.Width = info.sizeTitle;

				if (info.bAxis2)
				{
					bounds.X = info.xyAxis;
					Point3D top = new Point3D(bounds.X, bounds.Y, info.zAxis);
					Point3D bottom = new Point3D(bounds.X, bounds.Bottom, info.zAxis);

					Point pt1 = painter.m_engine3D.Project(ref top);
					Point pt2 = painter.m_engine3D.Project(ref bottom);

					bounds.X = pt1.X + width - bounds.Width;
					bounds.Y = pt1.Y;
					bounds.Height = pt2.Y - pt1.Y;
				}
				else
				{
					bounds.X = info.xyAxis - width;
					Point3D top = new Point3D(bounds.X + width, bounds.Y, info.zAxis);
					Point3D bottom = new Point3D(bounds.X + width, bounds.Bottom, info.zAxis);

					Point pt1 = painter.m_engine3D.Project(ref top);
					Point pt2 = painter.m_engine3D.Project(ref bottom);

					bounds.X = pt1.X - width;
					bounds.Y = pt1.Y;
					bounds.Height = pt2.Y - pt1.Y;
				}
			}

			if (info.bAxis2)
			{
				// The secondary vertical axis places its title against the right edge; the primary
				// one places it at the left edge plus the separation.
				bounds.X = bounds.Right - info.sizeTitle - info.nSeparation + 1;
			}
			else
			{
				bounds.X += info.nSeparation;
			}
			bounds.Width = info.sizeTitle;

			return bounds;
		}

		void ApplyTitleDock(ScaleInfoBase scaleInfo)
		{
			if (this.titleBlock == null)
			{
				return;
			}
			this.titleBlock.Flags &= ~AdornmentFlags2.MinMax;

			bool farSide = this.IsOnFarSide(scaleInfo);
			
			// Horizontal titles dock top or bottom by side; vertical titles always dock Left, on
			// either side.
			if(IsHorizontal(scaleInfo))
			{
				if (farSide)
				{
					this.titleBlock.Dock = DockArea.Top;
				}
				else
				{
					this.titleBlock.Dock = DockArea.Bottom;
				}
			}
			else
			{
				this.titleBlock.Dock = DockArea.Left;
			}
			this.titleBlock.Flags |= AdornmentFlags2.NoPlacement;
		}

		internal void PaintSections(SeriesPainter painter)
		{
			HighlightState hsSection;
			HighlightState hsOther;
			
			if (this.sections == null)
			{
				return;
			}

			// Sections are not painted during detection; GetHitObject gets the hit section from
			// PaintAxis instead.
			if (painter.m_bDetecting)
			{
				return;
			}

			foreach (AxisSection axisSection in this.sections)
			{
				// The two calls run in this order because the first fills hsSection, which the
				// second receives.
				axisSection.GetHighlightStates(painter, out hsSection, out hsOther);
				axisSection.DrawSection(painter, this, hsSection);
			}
		}

		/// <summary>
		/// Calls to this method are compiled in only when the SERVER symbol is defined.
		/// </summary>
		[Conditional("SERVER")]
		void PaintAxisFrame(SeriesPainter painter, Rectangle[] rects, ref AxisPaintInfo info)
		{
			IGraphicsEx m_gx = painter.m_gx;

			if (this.sections == null || this.sections.Count == 0)
			{
				// CurrentObject is set to the axis around each transparent draw and reset to null
				// afterwards.
				m_gx.CurrentObject = this;

				if (painter.IsFlag(AttributesFlags.Show3D))
				{
					Point3D[] array =
						new Point3D[]
							{
								new Point3D(this.paintBounds.X, this.paintBounds.Y, info.zAxis), new Point3D(this.paintBounds.Right, this.paintBounds.Y, info.zAxis),
								new Point3D(this.paintBounds.Right, this.paintBounds.Bottom, info.zAxis), new Point3D(this.paintBounds.X, this.paintBounds.Bottom, info.zAxis)
							};
					painter.m_engine3D.Polygon3D(painter.m_gx, array, 4, Brushes.Transparent, null);
				}
				else
				{
					m_gx.FillRectangle(Brushes.Transparent, this.paintBounds);
				}

				m_gx.CurrentObject = null;
			}

			if (info.scrollBarVisible)
			{
				m_gx.CurrentObject = this;
				// rects must hold at least six entries; index 5 is passed as the scroll bar's
				// rectangle.
				this.PaintScrollBar(painter, rects[5], ref info);
				m_gx.CurrentObject = null;
			}
		}

		internal IUIObject GetHitObject(SeriesPainter painter, int x, int y, Rectangle[] rects, ref RepaintFlags repaintFlags, bool customGridOnly)
		{
			// The flag is reset on every call and set again only when the axis itself is returned
			// as an untargeted hit.
			this.isTracking = false;

			if (customGridOnly)
			{
				if (this.customGridLines == null)
				{
					return null;
				}
				return this.customGridLines.FindCheckedItem(painter, this, false);
			}

			AxisSection section;
			AxisPaint axisPaint = this.PaintAxis(painter, rects, ref repaintFlags, AxisPaint.Axis | AxisPaint.Grid | AxisPaint.Labels | AxisPaint.Title | AxisPaint.CustomGrid | AxisPaint.Before, out section);

			// Without Detected, After means the title was hit and Before means the axis area was
			// hit without a value.
			if ((axisPaint & AxisPaint.Detected) == 0)
			{
				if ((axisPaint & AxisPaint.After) != 0)
				{
					return this.titleBlock;
				}
				if ((axisPaint & AxisPaint.Before) != 0)
				{
					this.isTracking = true;
					return this;
				}
				return null;
			}

			int pixel = IsHorizontal(painter.m_scaleInfo) ? x : y;
			double value = PixelToValue(pixel);

			if (this.ShouldScroll(painter.m_scaleInfo.m_bUseXData))
			{
				value -= 0.5;
			}

			// The minor step is used when set, otherwise the major step. With logicalMin=0,
			// step=10 and value=23.7, (int)2.37 gives 2, so the candidate is 20.
			double interval = (minorStep != 0) ? minorStep : step;
			double snapped = (int)((value - logicalMin) / interval);
			snapped *= interval;
			snapped += logicalMin;

			// The snapped value is kept only if it maps to the same pixel as the click, so
			// snapping never moves the value off the clicked pixel.
			if (ValueToPixel(snapped) == pixel)
			{
				value = snapped;
			}

			this.contextValue = value;

			if (section == null)
			{
				return this;
			}
			return section;
		}

		internal double ValidatedMin
		{
			get
			{
				return logicalMin;
			}
		}

		internal double ValidatedMax
		{
			get
			{
				return currentValue;
			}
		}

		internal double LastHitValue
		{
			get
			{
				return this.contextValue;
			}
		}

		/// <summary>
		/// Exchanges collections: the caller gets the axis's current Labels and KeyLabels, and the
		/// axis takes the caller's; the temporaries are needed because the ref arguments are
		/// overwritten first.
		/// </summary>
		internal void SwapLabelCollections(ref ILabelCollection labels, ref ILabelCollection keyLabels)
		{
			ILabelCollection newLabels = labels;
			ILabelCollection newKeyLabels = keyLabels;
			labels = Labels;
			keyLabels = KeyLabels;
			this.labelItems = newLabels;
			this.keyLabelItems = newKeyLabels;
		}

		internal void DisposeSections()
		{
			if (this.sections != null)
			{
				((IDisposable)this.sections).Dispose();
				// Clearing the reference makes a second call do nothing and makes PaintSections
				// skip drawing.
				this.sections = null;
			}
		}

		internal bool YAxis
		{
			get
			{
				return IsYAxis;
			}
		}

		internal void ClearLabels()
		{
			if (this.labelItems != null)
			{
				this.labelItems.Clear();
				this.labelItems = null;
			}
			if (this.keyLabelItems != null)
			{
				this.keyLabelItems.Clear();
				this.keyLabelItems = null;
			}

			RepaintFlags repaintFlags = RepaintFlags.AxisLabelStrings;
		    
			// The primary axis adds extra repaint bits on top of the label strings.
			if (this.IsPrimaryAxis())
			{
				repaintFlags |= (RepaintFlags)0x11200;
			}
			Repaint(repaintFlags);
		}

		/// <summary>
		/// double.MaxValue and double.MinValue act as "not set" markers rather than real limits.
		/// </summary>
		private static bool IsValidValue(double value)
		{
			return value != double.MaxValue && value != double.MinValue;
		}
		
		[
			RefreshProperties(RefreshProperties.All),
			TypeConverter(typeof(MinMaxConverter)),
			EldevexDescription("Axis.Min"),
			NotifyParentProperty(true)
		]
		public double Min
		{
			get
			{
				return scaleMinimum;
			}
			set
			{
				// A real value fixes the minimum and turns automatic scaling off; a marker (for
				// example double.MinValue) stores double.MaxValue and turns AutoScale back on.
				if (IsValidValue(value))
				{
					scaleMinimum = value;
					axisStyles &= ~AxisStyles.AutoScale;
				}
				else
				{
					scaleMinimum = double.MaxValue;
					axisStyles |= AxisStyles.AutoScale;
				}

				// An immediate repaint happens only in design mode, but the margins are
				// invalidated on every set.
				if (Ambient != null && Ambient.DesignMode)
				{
					Repaint(RepaintFlags.AxisMinMax);
				}
				this.InvalidateMargins();
			}
		}
	}
}
