/*
 * Works out how an axis turns data values into label steps and pixel positions. LayoutLabels picks
 * a range, and ComputeLabelStep divides it by how many measured labels fit in the available
 * pixels, rounding the result. When AutoLabelLayout is set, several label orientations are tried
 * and one with a smaller step is kept. UpdateScale stores pixels per scaled unit in pixelOffset,
 * which ValueToPixel and PixelToValue both use. ToScale and FromScale add the logarithmic
 * transform, and ExpandRange widens scaleMinimum and scaleMaximum as values arrive. Computed step
 * and minorStep values are stored negated.
 */
using DravoTec.WinForms.Internal;
using System;
using System.Drawing;

namespace DravoTec.WinForms
{
    public abstract partial class Axis : AxisSectionBase
    {
        /// <summary>
        /// Holds the flags chosen by UpdateAffectedMargins, so it keeps the old margin until that
        /// method has run.
        /// </summary>
        internal RepaintFlags AffectedMargins
        {
            get { return repaintFlags; }
        }

        internal void LayoutLabels(ScaleInfoBase scaleInfo, IGraphicsEx gForMeasure, int xyMarginSize, bool use3d)
        {
            // A negative minor step is reset to zero, so ComputeLabelStep computes it again,
            // because that method fills minorStep only when it is not positive. A positive value
            // is kept.
            if (minorStep <= 0)
                minorStep = 0;
            if ((axisStyles & AxisStyles.Hide) != 0)
                return;
            if (!IsAutoStep)
                return;
            if (!IsValidValue(logicalMin))
                return;

            // Logarithmic axes skip pixel fitting. For example, with base 10 and logicalMin 250,
            // ToScale gives about 2.39, the floor is 2, and step becomes -100.
            if (logBase != 0)
            {
                step = -Math.Pow(logBase, Math.Floor(ToScale(logicalMin)));
                return;
            }

            // In 3D the start and end padding are not available for labels, so they are taken off
            // the pixel budget.
            if (use3d)
                xyMarginSize -= startPadding + endPadding;

            // The branches below read the stored this.scaleInfo, not the parameter, so the field
            // is filled first when it is still null.
            if (this.scaleInfo == null)
                UpdateValueSource(scaleInfo);

            // Before initialization, when this.scaleInfo.IsEnabled() is true, the scale bounds give the
            // range. Once initialized, the visible span gives it. Otherwise the span from
            // logicalMin to currentValue is used.
            double range;
            if (this.scaleInfo.IsEnabled() && !isInitialized)
            {
                if (!IsValidValue(scaleMaximum) || !IsValidValue(scaleMinimum))
                    return;
                range = scaleMaximum - scaleMinimum;
            }
            else if (isInitialized)
                range = Math.Abs(visibleMax - visibleMin);
            else
                range = Math.Abs(currentValue - logicalMin);

            // With no room at all, the step is the whole range, which leaves a single interval.
            if (xyMarginSize < 0)
            {
                step = -Math.Abs(range);
                return;
            }

            range = ComputeStepValue(scaleInfo, range, xyMarginSize);
            if (range == 0)
            {
                step = 0;
                return;
            }

            // measure labels
            Size sz;
            ILabelCollection axisLabels = MeasureLabels(gForMeasure, false, out sz);
            bool hasLabels = !axisLabels.IsEmpty;

            // These snapshots let the method repaint only when the automatic layout really changed
            // the orientation.
            AxisStyles lastStyles = axisStyles;
            short lastAngle = labelAngle;

            // Plain horizontal labels are applied first, so the first ComputeLabelStep gives the
            // baseline step.
            if ((axisStyles & AxisStyles.AutoLabelLayout) != 0)
                ApplyLabelOrientation(AxisKind.Horizontal2);

            ComputeLabelStep(scaleInfo, range, xyMarginSize, sz, hasLabels);

            if (!IsHorizontal(scaleInfo) || (axisStyles & AxisStyles.AutoLabelLayout) == 0 || !hasLabels)
                return;

            // Each kind from TwoLevels to Vertical2 is tried in enum order. A kind becomes best
            // when its step is smaller than the smallest step found so far.
            AxisKind bestKind = AxisKind.Horizontal2;
            double bestStep = Math.Abs(step);
            for (AxisKind kind = AxisKind.TwoLevels; kind <= AxisKind.Vertical2; kind++)
            {
                ApplyLabelOrientation(kind);
                ComputeLabelStep(scaleInfo, range, xyMarginSize, sz, hasLabels);
                if (Math.Abs(step) < bestStep)
                {
                    bestStep = Math.Abs(step);
                    bestKind = kind;
                }
            }
            ApplyLabelOrientation(bestKind);
            ComputeLabelStep(scaleInfo, range, xyMarginSize, sz, hasLabels);

            if (axisStyles != lastStyles || labelAngle != lastAngle)
                Repaint(repaintFlags);
        }

        /// <summary>
        /// For example, with a range of 100, 400 pixels, a measured width of 30 and a font size of
        /// 10, each label needs 40 pixels. That gives 10 labels and a step of 10 before rounding.
        /// </summary>
        private void ComputeLabelStep(ScaleInfoBase scaleInfo, double range, int pixels, Size labelSize, bool hasLabels)
        {
            bool horizontal = IsHorizontal(scaleInfo);
            int fontSize = scaleInfo.LogicalToPhysical((int)Font.Size);

            // Two label levels give each label twice the room, so pixels double and the added font
            // gap halves.
            if ((axisStyles & AxisStyles.Show2Levels) != 0 && (!scaleInfo.m_rotatedView || !horizontal))
            {
                pixels *= 2;
                fontSize /= 2;
            }

            labelSize.Width += fontSize;
            labelSize.Height = (int)(labelSize.Height * labelOffset);

            if (labelAngle != 0)
                ApplyRotation(horizontal, ref labelSize, labelAngle);

            int labelCount;
            // In a rotated 3D view, the axis origin and its end point are projected and labels are
            // counted along the projected X extent. For vertical axes, or horizontal ones without
            // RotateText, the Y extent is also counted and the larger count is used.
            if (scaleInfo.m_rotatedView)
            {
                Point3D point = new Point3D();
                point.x = point.y = point.z = 0;
                Point origin = scaleInfo.m_engine3D.Project(ref point);
                if (horizontal)
                    point.x = pixels;
                else
                    point.y = pixels;
                Point end = scaleInfo.m_engine3D.Project(ref point);
                labelCount = Math.Abs(end.X - origin.X) / labelSize.Width;
                if (!horizontal || (axisStyles & AxisStyles.RotateText) == 0)
                {
                    int countY = Math.Abs(end.Y - origin.Y) / labelSize.Height;
                    labelCount = Math.Max(countY, labelCount);
                }
            }
            else
                labelCount = pixels / (horizontal ? labelSize.Width : labelSize.Height);

            // Max(labelCount, 1) avoids dividing by zero when one label is wider than the axis.
            // zoomStep sets a floor on the step.
            double stepValue = Math.Abs(range / Math.Max(labelCount, 1));
            stepValue = Math.Max(stepValue, zoomStep);
            double roundedStep = stepValue;

            // Step rounding through this.scaleInfo.ComputeTickStep only applies to numeric labels with RoundStep
            // set.
            if (!hasLabels && (axisStyles & AxisStyles.RoundStep) != 0)
                this.scaleInfo.ComputeTickStep(range, ref roundedStep, ref stepValue);

            // A zero rounded step marks both step and minorStep as -1.
            if (roundedStep == 0)
            {
                minorStep = step = -1;
                return;
            }

            // The step is rounded up to a multiple of roundingOffset. For example, 7.3 with an
            // offset of 5 becomes 10.
            if (roundingOffset != 1)
                roundedStep = GeometryMath.CeilingWithTolerance(roundedStep / roundingOffset) * roundingOffset;

            // With text labels, or when labelValue is not 1, the step is rounded up to a multiple
            // of labelValue. For example, 2.4 with labelValue 1 becomes 3.
            if (hasLabels || labelValue != 1)
                stepValue = roundedStep = GeometryMath.CeilingWithTolerance(roundedStep / labelValue) * labelValue;

            step = -roundedStep;
            if (minorStep <= 0)
                minorStep = -stepValue;
        }

        /// <summary>
        /// Each kind sets both the two-level flag and the angle. A kind that is not listed leaves
        /// both unchanged.
        /// </summary>
        private void ApplyLabelOrientation(AxisKind kind)
        {
            switch (kind)
            {
                case AxisKind.TwoLevels:
                    axisStyles |= AxisStyles.Show2Levels;
                    labelAngle = 0;
                    return;
                case AxisKind.Horizontal2:
                    axisStyles &= ~AxisStyles.Show2Levels;
                    labelAngle = 0;
                    return;
                case AxisKind.Diagonal:
                    axisStyles &= ~AxisStyles.Show2Levels;
                    labelAngle = 45;
                    return;
                case AxisKind.Vertical2:
                    axisStyles &= ~AxisStyles.Show2Levels;
                    labelAngle = 90;
                    return;
                default:
                    return;
            }
        }

        private void NormalizeRanges()
        {
            ChartUtils.FixMinMax(ref scaleMinimum, ref scaleMaximum);
            ChartUtils.FixMinMax(ref logicalMin, ref currentValue);
        }

        /// <summary>
        /// Works only with AutoScale set and ignores hidden values. It returns true when either
        /// bound moved. For example, with bounds 0 to 10, the value 12 moves the maximum to 12.
        /// </summary>
        internal bool ExpandRange(double value)
        {
            bool changed = false;
            if ((axisStyles & AxisStyles.AutoScale) == 0)
                return false;
            if (DataValues.IsHiddenValue(value))
                return false;

            // On inverted axes scaleMinimum holds the larger value. The pair is normalized first
            // when it is still in ascending order or scaleMinimum is still double.MaxValue.
            if ((axisStyles & AxisStyles.Inverted) != 0)
            {
                if (scaleMinimum < scaleMaximum || scaleMinimum == double.MaxValue)
                    NormalizeRanges();
                if (value < scaleMaximum)
                {
                    scaleMaximum = value;
                    changed = true;
                }
                if (value > scaleMinimum)
                {
                    scaleMinimum = value;
                    changed = true;
                }
            }
            else
            {
                if (value < scaleMinimum)
                {
                    scaleMinimum = value;
                    changed = true;
                }
                if (value > scaleMaximum)
                {
                    scaleMaximum = value;
                    changed = true;
                }
            }
            return changed;
        }

        /// <summary>
        /// The data format, when present, takes priority over the axis value format.
        /// </summary>
        internal ValueFormat GetValueFormat()
        {
            if (dataFormat == null)
                return valueFormat;
            return dataFormat;
        }

        /// <summary>
        /// Without conversion the raw scaled bounds are returned. With conversion they pass through
        /// FromScale and are ordered so that min is not above max, even on an inverted axis.
        /// </summary>
        internal void GetValueBounds(out double min, out double max, bool convert)
        {
            if (!convert)
            {
                min = visibleMin;
                max = visibleMax;
                return;
            }
            if (visibleMin < visibleMax)
            {
                min = FromScale(visibleMin);
                max = FromScale(visibleMax);
            }
            else
            {
                min = FromScale(visibleMax);
                max = FromScale(visibleMin);
            }
        }

        /// <summary>
        /// For example, 500 pixels over a visible span of 0 to 100 gives a pixelOffset of 5. An
        /// unset minimum or a zero span falls back to 1 to avoid dividing by zero.
        /// </summary>
        private void UpdateScale(int pixels, bool usePadding)
        {
            if (usePadding)
                pixels -= startPadding + endPadding;
            if (logicalMin == double.MaxValue || visibleMax == visibleMin)
                pixelOffset = 1;
            else
                pixelOffset = pixels / (visibleMax - visibleMin);
        }

        /// <summary>
        /// Needs pixelOffset from UpdateScale. For example, value 40 with visibleMin 0 and offset 5
        /// gives 200.5, which truncates to 200. Then startPadding is added and the result is
        /// applied from the margin origin in the axis sign direction.
        /// </summary>
        protected internal virtual int ValueToPixel(ScaleInfoBase scaleInfo, double dValue)
        {
            double pos = (ToScale(dValue) - visibleMin) * pixelOffset + 0.5;
            // Clamping to about plus or minus 2^30 keeps the int cast and the later additions
            // within int range for extreme values.
            if (pos > 1073741823)
                pos = 1073741823;
            else if (pos < -1073741824)
                pos = -1073741824;
            pos += startPadding;

            if (IsYAxis)
                return scaleInfo.m_minYPix + scaleInfo.m_ySign * (int)pos;
            return scaleInfo.m_minXPix + scaleInfo.m_xSign * (int)pos;
        }

        /// <summary>
        /// Reverses ValueToPixel in scaled units, then leaves the scale through FromScale.
        /// </summary>
        protected internal virtual double PixelToValue(ScaleInfoBase scaleInfo, int xyPixel)
        {
            double value;
            if (IsYAxis)
                value = (xyPixel - scaleInfo.m_minYPix - scaleInfo.m_ySign * startPadding) / (pixelOffset * scaleInfo.m_ySign) + visibleMin;
            else
                value = (xyPixel - scaleInfo.m_minXPix - scaleInfo.m_xSign * startPadding) / (pixelOffset * scaleInfo.m_xSign) + visibleMin;
            return FromScale(value);
        }

        /// <summary>
        /// A logBase of 0 means a linear axis, so values pass through unchanged.
        /// </summary>
        internal double FromScale(double value)
        {
            if (logBase == 0)
                return value;
            if (logBase == Math.E)
                return Math.Exp(value);
            return Math.Pow(logBase, value);
        }

        internal double ToScale(double value)
        {
            if (logBase == 0)
                return value;
            // A value that is zero or negative has no logarithm, so it maps to minus the value
            // format's decimal count.
            if (value <= 0)
                return -valueFormat.Decimals;
            if (logBase == 10)
                return Math.Log10(value);
            if (logBase == Math.E)
                return Math.Log(value);
            return ChartUtils.Log(value, logBase);
        }

        /// <summary>
        /// Horizontal axes on the far side use the top margin and vertical ones use the right
        /// margin. Near-side axes use bottom or left. Both formats get the same flags.
        /// </summary>
        internal void UpdateAffectedMargins(ScaleInfoBase scaleInfo)
        {
            bool horizontal = IsHorizontal(scaleInfo);
            bool farSide = IsOnFarSide(scaleInfo);

            if (farSide)
                repaintFlags = horizontal ? RepaintFlags.TopMargin : RepaintFlags.RightMargin;
            else
                repaintFlags = horizontal ? RepaintFlags.BottomMargin : RepaintFlags.LeftMargin;

            valueFormat.AffectedMargins = repaintFlags;
            if (dataFormat != null)
                dataFormat.AffectedMargins = repaintFlags;
        }

        private void SetPadding(int start, int end)
        {
            startPadding = start;
            endPadding = end;
        }

        /// <summary>
        /// Does nothing unless the axis margin is among the requested flags. Otherwise it grows the
        /// bounds by the measured axis size in that margin, and custom grid lines may adjust them
        /// further.
        /// </summary>
        internal void DrawAxis(ScaleInfoBase scaleInfo, IGraphicsEx g, ref Rectangle bounds, RepaintFlags flags)
        {
            UpdateAffectedMargins(scaleInfo);
            if ((repaintFlags & flags) == 0)
                return;

            ApplyScaleRange(scaleInfo);
            ChartUtils.AddToMargins(ref bounds, repaintFlags, MeasureAxisSize(scaleInfo, g));
            if (customGridLines != null)
                customGridLines.MeasureLabelBounds(scaleInfo, this, flags, ref bounds, g);
        }

        private void InvalidateMargins()
        {
            Repaint(repaintFlags | RepaintFlags.Layout | RepaintFlags.Paint);
        }

        /// <summary>
        /// A hidden axis takes no space. Otherwise the size comes from BuildPaintInfo, honoring the
        /// chart's 3D flag.
        /// </summary>
        internal int MeasureAxisSize(ScaleInfoBase scaleInfo, IGraphicsEx g)
        {
            if (!IsVisible())
                return 0;
            Rectangle[] margins = scaleInfo.GetMarginsArray();
            return BuildPaintInfo(scaleInfo, g, scaleInfo.IsFlag(AttributesFlags.Show3D), margins).adjustedSize;
        }

        /// <summary>
        /// Non-empty key labels take priority over regular labels, and IgnoreLabels disables both.
        /// The result is never null, because the shared empty collection stands in.
        /// </summary>
        internal ILabelCollection GetActiveLabels()
        {
            ILabelCollection labels = null;
            if ((axisStyles & AxisStyles.IgnoreLabels) == 0)
            {
                bool hasKeyLabels = false;
                labels = keyLabelItems;
                if (keyLabelItems != null)
                    hasKeyLabels = !keyLabelItems.IsEmpty;
                if (!hasKeyLabels)
                    labels = labelItems;
            }
            if (labels == null)
                labels = EmptyLabelCollection.GetInstance();
            return labels;
        }

        /// <summary>
        /// Text labels are measured directly, and numeric axes measure formatted bounds. Two pixels
        /// of width and one of height are added as padding.
        /// </summary>
        private ILabelCollection MeasureLabels(IGraphicsEx g, bool useDataFormat, out Size size)
        {
            ILabelCollection labels = GetActiveLabels();
            Size extent;
            if (!labels.IsEmpty)
            {
                bool truncated;
                extent = labels.GetTextExtent(g, Font, true, out truncated);
            }
            else
                extent = MeasureLabelArea(g, Font, useDataFormat);
            size = new Size(extent.Width + 2, extent.Height + 1);
            return labels;
        }

        /// <summary>
        /// An invalid value falls back to its paired scale bound, and when both are invalid the
        /// size is zero. The text is scaled by labelValue and divided by roundingOffset, as it
        /// would be shown.
        /// </summary>
        private Size MeasureValueText(IGraphicsEx g, Font font, double value, double fallback, ValueFormat format)
        {
            if (!IsValidValue(value))
                value = fallback;
            if (!IsValidValue(value))
                return new Size(0, 0);
            string text = format.FormatNumber(value * labelValue / roundingOffset);
            return g.MeasureString(text, font).ToSize();
        }

        /// <summary>
        /// Date-time formats go to the three-argument MeasureLabels. Numeric formats take the wider
        /// and taller of the measured maximum and minimum texts.
        /// </summary>
        internal Size MeasureLabelArea(IGraphicsEx g, Font font, bool useDataFormat)
        {
            ValueFormat format = useDataFormat ? GetValueFormat() : valueFormat;
            if (format.IsDateTime)
                return MeasureLabels(g, font, format);

            Size maxSize = MeasureValueText(g, font, currentValue, scaleMaximum, format);
            Size minSize = MeasureValueText(g, font, logicalMin, scaleMinimum, format);
            return new Size(Math.Max(minSize.Width, maxSize.Width), Math.Max(minSize.Height, maxSize.Height));
        }
    }
}
