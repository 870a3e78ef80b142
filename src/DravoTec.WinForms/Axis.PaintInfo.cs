/*
 * Sizes, rotates and clips an axis's tick labels, and gathers the layout of ticks, wall, gap,
 * scroll-bar padding and title into one AxisPaintInfo record. It also turns the logical range, the
 * step and the physical length into a scroll position and step count, and turns those back into a
 * visible range. BuildPaintInfo measures the labels, clips them with ClipLabelWidth, rotates them,
 * and then sums every part into adjustedSize. UpdateScale must run UpdateScaleRange before
 * UpdateDetectedRange, because the second reads the scrollBarPosition and scrollBarSteps that the
 * first sets. HitTest tests the paint bounds first, then the title, then the axis sections.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Xml.Schema;
using DravoTec.WinForms.Adornments;
using DravoTec.WinForms.Internal;
using DravoTec.WinForms.Internal.Highlight;

namespace DravoTec.WinForms
{
	/// <summary>
	/// Axis class.
	/// </summary>
	public abstract partial class Axis : AxisSectionBase, IPersistable, ILegendItemCollection, IScrollBarContainer, 
                                 IUIObjPaint, IUIObjectTrack, IHighlightObject, IRequiresAmbient, IRequiresIndex, IDisposable
	{
        #region Methods: Internal non-overridable

		/// <summary>
		/// Returns a rectangle of the given size, offset so that the anchor point sits at the
		/// requested alignment; Near leaves the offset at 0. For example, Center/Center with 40x10
		/// gives X = -20 and Y = -10/2 + 1 = -4.
		/// </summary>
		private static System.Drawing.Rectangle ComputeAlignedRect(StringAlignment horzAlign, StringAlignment vertAlign, System.Drawing.Size rect)
		{
			System.Drawing.Rectangle rectRet = new System.Drawing.Rectangle (0, 0, rect.Width, rect.Height);

			switch (vertAlign)
			{
				case StringAlignment.Near:
					break;
				case StringAlignment.Center:
					rectRet.Y = -rect.Height / 2 + 1;
					break;
				case StringAlignment.Far:
					rectRet.Y = -rect.Height;
					break;
			}
			switch (horzAlign)
			{
				case StringAlignment.Near:
					break;
				case StringAlignment.Center:
					rectRet.X = -rect.Width / 2;
					break;
				case StringAlignment.Far:
					rectRet.X = -rect.Width;
					break;
			}
			return rectRet;
		}

		/// <summary>
		/// When align3 is false the measured size is returned unchanged. Otherwise the pixel
		/// distance of |rotate| (doubled when align1) replaces the width (align2) or the height,
		/// and the result is rotated by labelAngle.
		/// </summary>
		private System.Drawing.Size ComputeLabelSize(double rotate, bool align3, bool align2, bool align1,
			System.Drawing.Size sizeOriginal)
		{
			if (! align3)
				return sizeOriginal;

			int nHeight = System.Math.Abs (DistanceToPixel (System.Math.Abs (rotate)));

			if (align1)
				nHeight *= 2;

			System.Drawing.Size ret = new System.Drawing.Size(0, 0);
			if (align2)
			{
				ret.Width = nHeight;
				ret.Height = sizeOriginal.Height;
			}
			else
			{
				ret.Height = nHeight;
				ret.Width = sizeOriginal.Width;
			}

			ApplyRotation(align2, ref ret, labelAngle);

			return ret;
		}

		/// <summary>
		/// Replaces the size with the extent of the text turned by angle; an angle of 0 leaves it
		/// as it is. For example, with align2, 100x20 at 30 degrees gives a width of min(86 + 10,
		/// 20 / 0.5) = 40 and a height of 50 + 20 * 0.866 / 2 = 58.
		/// </summary>
		private static void ApplyRotation(bool align2, ref System.Drawing.Size ret, int angle)
		{
			if (angle != 0)
			{
				double dAngle = GeometryMath.DegreesToRadians(angle);

				double dSine = System.Math.Abs (System.Math.Sin (dAngle));
				double dCosine = System.Math.Abs (System.Math.Cos (dAngle));

				if (align2)
				{
					int nWidthTemp = (int)(ret.Width * dCosine + ret.Height * dSine);
					// The threshold keeps the division from blowing up when the sine is almost
					// zero; the limit caps the width at the length of the text's slanted height.
					if (dSine > 1e-13)
					{
						int nLimit = (int)(ret.Height / dSine);
						if (nLimit < nWidthTemp)
							nWidthTemp = nLimit;
					}
					ret.Height = (int)(ret.Width * dSine + ret.Height * dCosine / 2d);
					ret.Width = nWidthTemp;
				}
				else
				{
					int nHeightTemp = (int)(ret.Width * dSine + ret.Height * dCosine);
					if (dCosine > 1e-13)
					{
						int nLimit = (int)(ret.Height / dCosine);
						if (nLimit < nHeightTemp)
							nHeightTemp = nLimit;
					}

					ret.Width = (int)(ret.Width * dCosine + ret.Height * dSine);
					ret.Height = nHeightTemp;
				}
			}
		}

		private AxisPaintInfo BuildPaintInfo(ScaleInfoBase scaleInfoBase, IGraphicsEx graphics, bool is3D, System.Drawing.Rectangle[] rectParts)
		{
			AxisPaintInfo axisPaintInfo = new AxisPaintInfo();

			axisPaintInfo.gx = graphics;
			axisPaintInfo.is3D = is3D;
			axisPaintInfo.axisPaintRet = AxisPaint.None;
			axisPaintInfo.bAxis2 = (axisPosition == AxisPosition.Far);
			axisPaintInfo.bHorz = IsHorizontal(scaleInfoBase);
			axisPaintInfo.scrollBarVisible = this.ShowsScrollBar(scaleInfoBase);

			// The scroll bar is embedded in the wall only for the first axis, in 3D, on the near
			// side, with the ScrollBars style.
			axisPaintInfo.bEmbeddedScroll = axisPaintInfo.scrollBarVisible
				&& is3D
				&& scaleInfoBase.IsStyle(ChartStyles.ScrollBars)
				&& ! axisPaintInfo.bAxis2
				&& IsFirstAxis();

			axisPaintInfo.nGap = scaleInfoBase.LogicalToPhysical(1);
			axisPaintInfo.nSeparation = scaleInfoBase.LogicalToPhysical(labelCount);

			// Non-embedded scroll bars reserve 8 pixels. This value does not pass through
			// LogicalToPhysical, unlike the tick and wall sizes.
			int padding;
			if (! axisPaintInfo.scrollBarVisible)
				padding = 0;
			else padding = 8;

			int nOffset;
			if (axisPaintInfo.bEmbeddedScroll)
				nOffset = 0;
			else nOffset = padding;

			int nWidth = scaleInfoBase.LogicalToPhysical(scaleInfoBase.m_wallWidth);

			// An embedded scroll bar needs a wall at least 8 logical units thick and draws no
			// ticks.
			if (is3D && axisPaintInfo.bEmbeddedScroll)
			{
				axisPaintInfo.nTick = 0;
				axisPaintInfo.nWall = scaleInfoBase.LogicalToPhysical(System.Math.Max(scaleInfoBase.m_wallWidth, 8));
			}
			else if (is3D)
			{
				axisPaintInfo.nWall = nWidth;
				// A 3D axis with no wall falls back to 6-unit ticks.
				if (axisPaintInfo.nWall == 0)
					axisPaintInfo.nTick = scaleInfoBase.LogicalToPhysical(6);
				else
					axisPaintInfo.nTick = 0;
			}
			else
			{
				axisPaintInfo.nWall = 0;
				axisPaintInfo.nTick = scaleInfoBase.LogicalToPhysical(6);
			}
			axisPaintInfo.rightAligned = false;
			// The axis line sits on the inner edge of one of the surrounding rectangles (1 top, 3
			// bottom, 2 right-side, 0 left-side) and is moved outward by nOffset to make room for
			// the scroll bar.
			if (axisPaintInfo.bHorz)
			{
				if (axisPaintInfo.bAxis2)
				{
					axisPaintInfo.zAxis = scaleInfoBase.m_zWall;
					axisPaintInfo.nTick = - axisPaintInfo.nTick;
					axisPaintInfo.nRectangleIndex = 1;
					axisPaintInfo.xyAxis = rectParts[axisPaintInfo.nRectangleIndex].Bottom - nOffset;
				}
				else
				{
					if (scaleInfoBase.HasFloor)
					{
						axisPaintInfo.zAxis = scaleInfoBase.m_zSig > 0 ? 0 : scaleInfoBase.m_zMax;
					}
					else
					{
						axisPaintInfo.zAxis = scaleInfoBase.m_zWall;
					}

					axisPaintInfo.nRectangleIndex = 3;
					axisPaintInfo.xyAxis = rectParts[axisPaintInfo.nRectangleIndex].Top + nOffset;
				}
			}
			else
			{
				if (axisPaintInfo.bAxis2)
				{
					axisPaintInfo.xyAxis = rectParts[2].Left + nOffset;
					axisPaintInfo.nTick = - axisPaintInfo.nTick;
					axisPaintInfo.nRectangleIndex = 2;
				}
				else
				{
					axisPaintInfo.xyAxis = rectParts[0].Right - nOffset;
					axisPaintInfo.nRectangleIndex = 0;
				}
				// rightAligned is computed from the raw far flag before IsOnFarSide replaces it,
				// so these two lines must stay in this order.
				axisPaintInfo.rightAligned = ! (axisPaintInfo.bAxis2 == (scaleInfoBase.m_zSig < 0));
				axisPaintInfo.bAxis2 = IsOnFarSide(scaleInfoBase);
				axisPaintInfo.zAxis = scaleInfoBase.m_x3DSig > 0 != axisPaintInfo.bAxis2 ? scaleInfoBase.m_zMax : 0;
			}
			axisPaintInfo.nGap = axisPaintInfo.nTick < 0 ? - axisPaintInfo.nGap : axisPaintInfo.nGap;
			if (this.titleBlock == null)
				axisPaintInfo.sizeTitle = 0;
			else axisPaintInfo.sizeTitle = this.titleBlock.GetTextHeight(graphics);

			axisPaintInfo.useTwoLevels = ! ((axisStyles & AxisStyles.Show2Levels) == 0);
			// Labels are clipped unless NotClipped is set, and only when the step is fixed or
			// custom ticks exist.
			axisPaintInfo.clipped = (((axisStyles & AxisStyles.NotClipped) == 0) && (!IsAutoStep || (customTicks != null)));
			axisPaintInfo.iDir = axisPaintInfo.bAxis2 ? -1 : 1;

			// The order is measure, clip and then rotate, so the width limit applies to the
			// unrotated text.
			axisPaintInfo.pLabel = MeasureLabels(graphics, false, out axisPaintInfo.szLabel);

			ClipLabelWidth(rectParts, ref axisPaintInfo);

			if (this.labelAngle != 0)
				ApplyRotation(axisPaintInfo.bHorz, ref axisPaintInfo.szLabel, this.labelAngle);

			axisPaintInfo.hasLabels =!axisPaintInfo.pLabel.IsEmpty;
			axisPaintInfo.labelPixels = axisPaintInfo.bHorz ? axisPaintInfo.szLabel.Height : axisPaintInfo.szLabel.Width;
			axisPaintInfo.lastLabelIndex = -1;
			// The point axis counts its default labels on by the points real-time scrolling moved out.
			axisPaintInfo.labelOffset = ShouldScroll(scaleInfoBase.m_bUseXData) ? scaleInfoBase.m_data.RealTimeLabelOffset : 0;
			// Taking the smaller bound lets an inverted range still paint from its low end.
			axisPaintInfo.paintMin = (logicalMin < currentValue) ? logicalMin : currentValue;
			axisPaintInfo.yGap = axisPaintInfo.xGap = 0;
			axisPaintInfo.gridOffset = 0;
			axisPaintInfo.dataOffset = 0;
			// adjustedSize is the axis's total thickness across the plot. For example, 12-pixel
			// labels with Show2Levels become 24, and a non-embedded scroll bar makes 32, before
			// separation, |gap|, |tick| and title are added.
			axisPaintInfo.adjustedSize = axisPaintInfo.labelPixels;

			if (! ((axisStyles & AxisStyles.HideText) == 0))
			{
				axisPaintInfo.adjustedSize = 0;
			}
			if (! ((axisStyles & AxisStyles.Show2Levels) == 0))
			{
				axisPaintInfo.adjustedSize = axisPaintInfo.adjustedSize * 2;
			}
			if (! axisPaintInfo.bEmbeddedScroll && axisPaintInfo.scrollBarVisible)
			{
				axisPaintInfo.adjustedSize = axisPaintInfo.adjustedSize + padding;
			}
			axisPaintInfo.adjustedSize = axisPaintInfo.adjustedSize + axisPaintInfo.nSeparation + System.Math.Abs(axisPaintInfo.nGap) + System.Math.Abs(axisPaintInfo.nTick) + axisPaintInfo.sizeTitle;

			return axisPaintInfo;
		}

		private void ClipLabelWidth(System.Drawing.Rectangle[] rects, ref AxisPaintInfo axisPaintInfo)
		{
			// labelPrecision is a percentage of the client rectangle (rects[4]) measured across
			// the axis; 100 turns the limit off. For example, a client width of 400 at 25 gives
			// 100, so a 130-pixel label is cut to 100 and marked clipped unless NotClipped is set.
			if (labelPrecision != 100)
			{
				System.Drawing.Rectangle clientRect = rects[4];

				int nTextWidth = (axisPaintInfo.bHorz ? clientRect.Height : clientRect.Width) * labelPrecision / 100;

				if (axisPaintInfo.szLabel.Width > nTextWidth)
				{
					axisPaintInfo.szLabel.Width = nTextWidth;
					axisPaintInfo.clipped = (axisStyles & AxisStyles.NotClipped) == 0;
				}

				// An empty client rectangle asks the ambient for a repaint with repaintFlags.
				if (clientRect.IsEmpty && (Ambient != null))
				{
					Ambient.Repaint(repaintFlags);
				}
			}
		}

		/// <summary>
		/// The first X axis without X data spans point slots. The minimum is 1 when AutoScale is
		/// set, otherwise scaleMinimum; it is lowered by 0.5, and the maximum adds the point count.
		/// For example, 10 points give 0.5..10.5, so each point is centred on an integer. Every
		/// other axis takes scaleMinimum and scaleMaximum directly.
		/// </summary>
		internal void ApplyScaleRange(ScaleInfoBase scaleInfoBase)
		{
			if (IsPrimaryAxis() && ! scaleInfoBase.m_bUseXData)
			{
				if (this.AutoScale)
				{
					this.logicalMin = 1;
				}
				else
				{
					this.logicalMin = scaleMinimum;
				}

				this.logicalMin -= 0.5;
				this.currentValue = this.logicalMin + scaleInfoBase.m_pointCount;

				if ((axisStyles & AxisStyles.Inverted) != 0)
				{
					ChartUtils.FixMinMax(ref logicalMin, ref currentValue);
				}
			}
			else
			{
				this.logicalMin = scaleMinimum;
				this.currentValue = scaleMaximum;
			}
		}

		private bool IsVisible()
		{
			// The axis is hidden by the Hide style, or when either bound still holds the extreme
			// value compared here.
			if (((axisStyles & AxisStyles.Hide) != 0) 
				|| (logicalMin == double.MaxValue) || (currentValue == double.MinValue))
			{
				return false;
			}

			return true;
		}

		private bool HasUnsetRange()
		{
			// Reports false when the minimum is double.MaxValue, true when it is the negative
			// extreme, and otherwise true only when the minimum exceeds the maximum.
			if (logicalMin == double.MaxValue)
			{
				return false;
			}

			if (logicalMin == -1.79769313486231E+308)
			{
				return true;
			}

			return logicalMin > currentValue;
		}

		/// <summary>
		/// Verifies if this axis is horizontal.
		/// </summary>
		protected internal bool IsHorizontal(ScaleInfoBase scaleInfo)
		{
			// On a chart with m_bHorizontal set, the Y axes run horizontally; otherwise the X axes
			// do.
			if (scaleInfo.m_bHorizontal)
				return IsYAxis;

			return ! IsYAxis;
		}

		private bool ShouldScroll(bool useXData)
		{
			return (! useXData) && IsPrimaryAxis();
		}

		private bool IsPrimaryAxis()
		{
			return ! IsYAxis && IsFirstAxis();
		}

		private bool IsOnFarSide(ScaleInfoBase scaleInfoBase)
		{
			// Vertical axes swap sides when m_zSig is negative.
			bool bFar = axisPosition == AxisPosition.Far;

			if (! IsHorizontal(scaleInfoBase) && scaleInfoBase.m_zSig < 0)
				bFar = ! bFar;

			return bFar;
		}

		protected internal bool IsY()
		{
			return IsYAxis;
		}
#endregion

        #region Util methods

		private bool IsFirstAxis()
		{
			return AxisIndex == 0;
		}

		internal virtual Pane GetPane()
		{
			return null;
		}

		internal bool ShouldBreakAtZero()
		{
			// This is true only with BreakZero set and bounds strictly on both sides of zero:
			// -5..10 gives true, while 0..10 gives false.
			double dMin, dMax;

			if ((axisStyles & AxisStyles.BreakZero) == 0)
			{
				return false;
			}

			GetValueBounds(out dMin, out dMax, true);

			if (dMin < 0)
			{
				return dMax > 0;
			}
			return false;
		}
        #endregion
        #region Properties: Possibly internal and/or dynamically changed

		internal int Index
		{
			get { return AxisIndex; }
		}
		internal bool IsAutoStep
		{
			// A step of zero or less means automatic stepping; CurrentStep still returns its
			// magnitude.
			get { return step <= 0d; } 
		}

		internal double CurrentStep
		{
			get { return System.Math.Abs(step); } 
		}
		
		/// <summary>
		/// A zoom range needs the Axis gallery property, scrolling allowed or a visible scroll bar,
		/// and a nonzero autoScrollExtent.
		/// </summary>
		private bool HasZoomRange(ScaleInfoBase scaleInfo)
		{
			if ((scaleInfo.m_dwTypeProp & GalleryProp.Axis) == 0)
				return false;

			if (scaleInfo.IsStyle(ChartStyles.AllowScroll) == false && isScrollBarVisible == false)
				return false;

			return ! (this.autoScrollExtent == 0.0);
		}

		internal bool Zoomed
		{
			get { return isScrollBarVisible; }      
		}

		internal bool CalculateScrollFromMinMax
		{
			get { return isInitialized; }
		}
#endregion
#region Methods

		internal void RoundScaleStep()
		{
			// Rounds pixelOffset toward zero, within tolerance.
			if (pixelOffset > 0)
			{
				pixelOffset = GeometryMath.FloorWithTolerance(pixelOffset);
			}
			else
			{
				pixelOffset = GeometryMath.CeilingWithTolerance(pixelOffset);
			}
		}

		/// <summary>
		/// Works in ToScale units. For example, with range 0..100, step 10 and a visible range of
		/// 20..50, the position is floor(20/10) = 2 and the step count is 2 + ceil(50/10) = 7;
		/// autoScrollExtent becomes (physicalSize - 8) / 30. When not initialized, the step count
		/// comes from CountVisibleSteps and the position is capped at it.
		/// </summary>
		private void UpdateScaleRange(ScaleInfoBase scaleInfoBase, int physicalSize, bool withPadding)
		{
			if (withPadding)
			{
				physicalSize -= this.startPadding + this.endPadding;
			}

			// No usable length resets the scroll state; a zero step leaves it untouched.
			if (physicalSize <= 0)
			{
				scrollBarPosition = scrollBarSteps = 0;
				return;
			}

			double d = this.GetCurrentStep();
			if (d == 0d)
			{
				return;
			}

			int nOldSteps = scrollBarSteps;

			if (isInitialized)
			{
				scrollBarPosition = (int)GeometryMath.FloorWithTolerance(System.Math.Abs((visibleMin - ToScale(logicalMin)) / ToScale(d)));
				scrollBarSteps = scrollBarPosition + (int)GeometryMath.CeilingWithTolerance(System.Math.Abs(ToScale(currentValue) - visibleMax) / ToScale(d));

				autoScrollExtent = (physicalSize - 8) / System.Math.Abs(visibleMax - visibleMin);
			}
			else
			{
				scrollBarSteps = CountVisibleSteps(scaleInfoBase, physicalSize, d);
				scrollBarPosition = System.Math.Min(scrollBarPosition, scrollBarSteps);
			}

			// Repaints only when the step count changes between zero and nonzero, that is, when
			// the scroll bar appears or disappears.
			if ((scrollBarSteps != 0) != (nOldSteps != 0))
			{
				Repaint(repaintFlags);
			}
		}

		/// <summary>
		/// Does the inverse of UpdateScaleRange. With the example above, visibleMin = 0 + 2*10 = 20
		/// and visibleMax = 100 - (7 - 2)*10 = 50. The step is negated for inverted ranges, and a
		/// zero step shows the whole range.
		/// </summary>
		private void UpdateDetectedRange(ScaleInfoBase scaleInfoBase)
		{
			double d = this.GetCurrentStep();

			if (this.logicalMin > this.currentValue)
			{
				d = -d;
			}

			if (d == 0d)
			{
				this.visibleMin = ToScale(logicalMin);
				this.visibleMax = ToScale(currentValue);
				return;
			}

			this.visibleMin = ToScale(logicalMin) + scrollBarPosition * ToScale(d);
			this.visibleMax = ToScale(currentValue) - (scrollBarSteps - scrollBarPosition) * ToScale(d);

			// Only the first X axis without X data scrolls the data window.
			if (this.ShouldScroll(scaleInfoBase.m_bUseXData))
			{
				scaleInfoBase.ScrollDataTo((int)(this.visibleMin - this.logicalMin));
			}
		}
		
		/// <summary>
		/// Prefers the minor step and falls back to the main step; it returns 0 when both are zero.
		/// </summary>
		private double GetCurrentStep()
		{
			double d = System.Math.Abs(minorStep);

			if (d == 0d)
			{
				d = System.Math.Abs(step);
			}

			return d;
		}

		internal void UpdateScale(ScaleInfoBase scaleInfoBase, int physicalSize, bool withPadding)
		{
			this.UpdateScaleRange(scaleInfoBase, physicalSize, withPadding);
			this.UpdateDetectedRange(scaleInfoBase);
		}

		/// <summary>
		/// Resets the visible range to the whole axis.
		/// </summary>
		private void SyncDetectedRange()
		{
			this.visibleMax = currentValue;
			this.visibleMin = logicalMin;
		}
		
		private AxisPaint HitTest (SeriesPainter painter, ref AxisPaintInfo axisPaintInfo, ref AxisSection axisSection)
		{
			// A point outside the paint bounds misses the axis entirely; a point on the title
			// reports After.
			if (! this.paintBounds.Contains(painter.m_xDetect, painter.m_yDetect))
			{
				return AxisPaint.None;
			}

			if (titleBlock != null)
			{
				System.Drawing.Rectangle rect = ComputeTitleBounds(painter, this.paintBounds, ref axisPaintInfo);

				if (rect.Contains(painter.m_xDetect, painter.m_yDetect))
				{
					return AxisPaint.After;
				}
			}

			// axisSection is overwritten even when no section is found, and a found section has
			// its highlight suppressed.
			axisSection = this.FindSectionAt(painter, painter.m_xDetect, painter.m_yDetect);
			if (axisSection != null)
			{
				axisSection.highlightSuppressed = true;
			}

			return AxisPaint.Detected;
		}
		#endregion
	}
}
