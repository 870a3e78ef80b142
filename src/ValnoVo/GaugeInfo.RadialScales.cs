/*
 * Supplies this gauge-backed item's hit-test tooltip, its default size and scale margin for each
 * gauge kind, and rebuilds a radial gauge's main scale from a numbered style preset.
 * ConfigureRadialScales saves the gauge's non-default main value and scale range, builds a fresh
 * RadialScale, lets one preset method style it, swaps it in as the first scale, then restores the
 * saved values. Tooltip text flows from Detect into AppendGaugeTooltips, which walks scales and
 * indicators, formats each entry with FormatToolTip and joins entries with AppendLineBreak. It
 * then recurses through AppendInnerGauge into visible inner gauges, and every step writes into one
 * shared StringBuilder.
 */
namespace ValnoVo
{
    internal partial class GaugeInfo : BaseInfo, IPathResolver
    {
        /// <summary>
        /// Hit testing gives the same combined tooltip for every point; the resulting item is never
        /// enabled and is the default only when it is not asked for a tooltip.
        /// </summary>
        public override ItemSettings Detect(System.Drawing.Point point, bool forTooltip)
        {
            // A new ItemSettings is built on each call, so nothing carries over between hits. The
            // title is the whole tooltip text gathered from the instance's gauge field; for
            // example, two needles with no tooltip of their own and values 42 and 17 give
            // "42<br/>17".
            ItemSettings settings;
            settings = new ItemSettings();
            settings.IsDefault = !forTooltip;
            settings.IsEnabled = false;
            System.Text.StringBuilder builder;
            builder = new System.Text.StringBuilder();
            // The builder starts empty, so the first entry appended gets no leading separator.
            this.AppendGaugeTooltips(gauge, builder);
            settings.Title = builder.ToString();
            return settings;
        }
        public override System.Drawing.Size DefaultSize
        {
            get
            {
                // Sizes are width by height: a radial gauge is square at 180 by 180, a vertical
                // one is tall at 108 wide and 180 high, and horizontal and digital ones are wide
                // at 180 by 108.
                switch (this.gaugeType)
                {
                    case GaugeType.Radial:
                    {
                        return new System.Drawing.Size(180, 180);
                    }
                    case GaugeType.Vertical:
                    {
                        return new System.Drawing.Size(108, 180);
                    }
                    case GaugeType.Horizontal:
                    {
                        return new System.Drawing.Size(180, 108);
                    }
                    case GaugeType.Digital:
                    {
                        return new System.Drawing.Size(180, 108);
                    }
                }
                // Any gauge type not listed above keeps the base class size.
                return base.DefaultSize;
            }
        }
        internal int ScaleMargin
        {
            get
            {
                // Each listed gauge type has a fixed margin, and any other type gets 0.
                switch (this.gaugeType)
                {
                    case GaugeType.Radial:
                    {
                        return 13;
                    }
                    case GaugeType.Vertical:
                    {
                        return 10;
                    }
                    case GaugeType.Horizontal:
                    {
                        return 10;
                    }
                    case GaugeType.Digital:
                    {
                        return 9;
                    }
                }
                return 0;
            }
        }
        private static void ConfigureRadialScales(DravoTec.WinForms.Gauge.BaseGauge baseGauge, int style, bool flag)
        {
            // Styles are numbered 0 through 12, matching the thirteen cases below. Any other
            // number returns before the cast or any read, leaving the gauge untouched. For a valid
            // style, the cast throws InvalidCastException if the gauge is not a RadialGauge.
            if (style < 0 || style >= 13)
            {
                return;
            }
            DravoTec.WinForms.Gauge.RadialGauge radialGauge;
            radialGauge = (DravoTec.WinForms.Gauge.RadialGauge)baseGauge;
            // Null and NaN mark values that were not saved, so the restore steps at the end skip
            // them.
            object mainValue = null;
            double min = double.NaN;
            double max = double.NaN;
            // Any exception while reading is swallowed. Values read before it stay saved and the
            // rest stay null or NaN, so restyling still goes ahead.
            try
            {
                // Only values the gauge would serialize, which under the ShouldSerialize
                // convention means ones changed from their defaults, are kept. A gauge still at
                // its default range therefore takes whatever range the new scale has.
                if (radialGauge.ShouldSerializeMainValue())
                {
                    mainValue = radialGauge.MainValue;
                }
                DravoTec.WinForms.Gauge.RadialScale mainScale = radialGauge.MainScale;
                if (mainScale.ShouldSerializeMin())
                {
                    min = mainScale.Min;
                }
                if (mainScale.ShouldSerializeMax())
                {
                    max = mainScale.Max;
                }
            }
            catch
            {
            }
            // A brand-new scale is built rather than editing the current one. Bar and Cap start
            // visible, and the preset chosen below may switch them off again.
            DravoTec.WinForms.Gauge.RadialScale scale = new DravoTec.WinForms.Gauge.RadialScale();
            scale.Bar.Visible = true;
            scale.Cap.Visible = true;
            // Each case hands the same gauge, new scale and flag to one preset. Presets set
            // gauge-wide parts such as font and border on the gauge itself, and scale parts on the
            // new scale.
            switch (style)
            {
                case 0:
                {
                    ApplyDefaultCircularStyle(radialGauge, scale, flag);
                    break;
                }
                case 1:
                {
                    ApplyRectangularStyle(radialGauge, scale, flag);
                    break;
                }
                case 2:
                {
                    ApplyLargeCircularStyle(radialGauge, scale, flag);
                    break;
                }
                case 3:
                {
                    ApplyCircular06Layout(radialGauge, scale, flag);
                    break;
                }
                case 4:
                {
                    ApplyCircular18Layout(radialGauge, scale, flag);
                    break;
                }
                case 5:
                {
                    ApplyCircular15Layout(radialGauge, scale, flag);
                    break;
                }
                case 6:
                {
                    ApplyCircular03Layout(radialGauge, scale, flag);
                    break;
                }
                case 7:
                {
                    ApplyCircular10Layout(radialGauge, scale, flag);
                    break;
                }
                case 8:
                {
                    ApplySemiCircular04Layout(radialGauge, scale, flag);
                    break;
                }
                case 9:
                {
                    ApplyRectangular02Layout(radialGauge, scale, flag);
                    break;
                }
                case 10:
                {
                    ApplySemiCircular07Layout(radialGauge, scale, flag);
                    break;
                }
                case 11:
                {
                    ApplyCircular19Layout(radialGauge, scale, flag);
                    break;
                }
                case 12:
                {
                    ApplyCircular12Layout(radialGauge, scale, flag);
                    break;
                }
            }
            // With no scales, the new one is simply added. Otherwise it is inserted at index 0 and
            // marked Main, and the previous first scale, now shifted to index 1, is removed, so
            // any later scales keep their places: [A, B] becomes [new, B].
            if (radialGauge.Scales.Count == 0)
            {
                radialGauge.Scales.AddRange(new DravoTec.WinForms.Gauge.RadialScale[1]
                {
                    scale
                });
            }
            else
            {
                radialGauge.Scales.Insert(0, scale);
                scale.Main = true;
                radialGauge.Scales.RemoveAt(1);
            }
            // Restoring comes after the swap, so the gauge's main value and the new scale's range
            // match what was set before restyling. Anything not saved keeps what the preset left,
            // and the max is set before the min.
            if (mainValue != null)
            {
                radialGauge.MainValue = mainValue;
            }
            if (!double.IsNaN(max))
            {
                scale.Max = max;
            }
            if (!double.IsNaN(min))
            {
                scale.Min = min;
            }
        }
        /// <summary>
        /// Circular preset: it hides the bar, uses a 0.15 cap and a needle of size 0.9, and puts
        /// major labels inside. Major and medium ticks share the 0.08 custom position, while minor
        /// ticks sit at 0.1 with size 0.3.
        /// </summary>
        private static void ApplyDefaultCircularStyle(DravoTec.WinForms.Gauge.RadialGauge radialGauge, DravoTec.WinForms.Gauge.RadialScale scale, bool flag)
        {
            DravoTec.WinForms.Gauge.Needle needle = new DravoTec.WinForms.Gauge.Needle();
            DravoTec.WinForms.Gauge.Tickmark major = scale.Tickmarks.Major;
            DravoTec.WinForms.Gauge.Tickmark medium = scale.Tickmarks.Medium;
            DravoTec.WinForms.Gauge.Tickmark minor = scale.Tickmarks.Minor;
            radialGauge.Font = CreateUiFont(DravoTec.WinForms.Gauge.GaugeFontSize._16, System.Drawing.FontStyle.Regular);
            radialGauge.Border.Style = new DravoTec.WinForms.Gauge.RadialBorderStyle("CircularBorder03");
            scale.Bar.Visible = false;
            scale.Cap.Size = 0.15f;
            scale.Cap.Style = new DravoTec.WinForms.Gauge.RadialCapStyle("Cap07");
            needle.Size = 0.9f;
            needle.Style = new DravoTec.WinForms.Gauge.NeedleStyle("ThickNeedle01");
            // Adding the needle to the new scale's Indicators makes it one of the entries
            // AppendGaugeTooltips later reports with its value.
            scale.Indicators.AddRange(new DravoTec.WinForms.Gauge.Indicator[1]
            {
                needle
            });
            scale.Thickness = 0.22f;
            major.Label.Position = DravoTec.WinForms.Gauge.Position.Inside;
            major.Position = DravoTec.WinForms.Gauge.Position.Custom;
            major.PositionCustom = 0.08f;
            major.Size = 0.5f;
            major.Style = new DravoTec.WinForms.Gauge.TickmarkStyle("Tickmark02_4");
            medium.Position = DravoTec.WinForms.Gauge.Position.Custom;
            medium.PositionCustom = 0.08f;
            medium.Size = 0.5f;
            medium.Style = new DravoTec.WinForms.Gauge.TickmarkStyle("Tickmark01_2");
            minor.Position = DravoTec.WinForms.Gauge.Position.Custom;
            minor.PositionCustom = 0.1f;
            minor.Size = 0.3f;
            minor.Style = new DravoTec.WinForms.Gauge.TickmarkStyle("Tickmark02_3");
        }
        /// <summary>
        /// Same tick positions as the circular preset, but on a rectangular border. The cap is
        /// sized and then hidden, the needle is longer at 1.2, and major labels sit at custom
        /// offset 5. Medium ticks are thinner at 0.2 with another style, and minor ticks are set up
        /// but hidden.
        /// </summary>
        private static void ApplyRectangularStyle(DravoTec.WinForms.Gauge.RadialGauge radialGauge, DravoTec.WinForms.Gauge.RadialScale scale, bool flag)
        {
            DravoTec.WinForms.Gauge.Needle needle = new DravoTec.WinForms.Gauge.Needle();
            DravoTec.WinForms.Gauge.Tickmark major = scale.Tickmarks.Major;
            DravoTec.WinForms.Gauge.Tickmark medium = scale.Tickmarks.Medium;
            DravoTec.WinForms.Gauge.Tickmark minor = scale.Tickmarks.Minor;
            radialGauge.Font = CreateUiFont(DravoTec.WinForms.Gauge.GaugeFontSize._16, System.Drawing.FontStyle.Regular);
            radialGauge.Border.Style = new DravoTec.WinForms.Gauge.RadialBorderStyle("RectangularBorder04");
            scale.Bar.Visible = false;
            scale.Cap.Size = 0.15f;
            scale.Cap.Style = new DravoTec.WinForms.Gauge.RadialCapStyle("Cap07");
            scale.Cap.Visible = false;
            needle.Size = 1.2f;
            needle.Style = new DravoTec.WinForms.Gauge.NeedleStyle("ThickNeedle01");
            scale.Indicators.AddRange(new DravoTec.WinForms.Gauge.Indicator[1]
            {
                needle
            });
            scale.Thickness = 0.22f;
            major.Label.Position = DravoTec.WinForms.Gauge.Position.Custom;
            major.Label.PositionCustom = 5f;
            major.Position = DravoTec.WinForms.Gauge.Position.Custom;
            major.PositionCustom = 0.08f;
            major.Size = 0.5f;
            major.Style = new DravoTec.WinForms.Gauge.TickmarkStyle("Tickmark02_4");
            medium.Position = DravoTec.WinForms.Gauge.Position.Custom;
            medium.PositionCustom = 0.08f;
            medium.Size = 0.2f;
            medium.Style = new DravoTec.WinForms.Gauge.TickmarkStyle("Tickmark10_1");
            minor.Position = DravoTec.WinForms.Gauge.Position.Custom;
            minor.PositionCustom = 0.1f;
            minor.Size = 0.3f;
            minor.Style = new DravoTec.WinForms.Gauge.TickmarkStyle("Tickmark02_3");
            minor.Visible = false;
        }
        /// <summary>
        /// Uses the larger _20 font member, a 0.3 cap with another cap style, and full-size major
        /// ticks at 1 with labels at custom offset 3. Unlike the rectangular preset, minor ticks
        /// stay visible.
        /// </summary>
        private static void ApplyLargeCircularStyle(DravoTec.WinForms.Gauge.RadialGauge radialGauge, DravoTec.WinForms.Gauge.RadialScale scale, bool flag)
        {
            DravoTec.WinForms.Gauge.Needle needle = new DravoTec.WinForms.Gauge.Needle();
            DravoTec.WinForms.Gauge.Tickmark major = scale.Tickmarks.Major;
            DravoTec.WinForms.Gauge.Tickmark medium = scale.Tickmarks.Medium;
            DravoTec.WinForms.Gauge.Tickmark minor = scale.Tickmarks.Minor;
            radialGauge.Font = CreateUiFont(DravoTec.WinForms.Gauge.GaugeFontSize._20, System.Drawing.FontStyle.Regular);
            radialGauge.Border.Style = new DravoTec.WinForms.Gauge.RadialBorderStyle("CircularBorder17");
            scale.Bar.Visible = false;
            scale.Cap.Size = 0.3f;
            scale.Cap.Style = new DravoTec.WinForms.Gauge.RadialCapStyle("Cap06");
            needle.Size = 0.9f;
            needle.Style = new DravoTec.WinForms.Gauge.NeedleStyle("ThickNeedle08");
            scale.Indicators.AddRange(new DravoTec.WinForms.Gauge.Indicator[1]
            {
                needle
            });
            scale.Thickness = 0.22f;
            major.Label.Position = DravoTec.WinForms.Gauge.Position.Custom;
            major.Label.PositionCustom = 3f;
            major.Position = DravoTec.WinForms.Gauge.Position.Custom;
            major.PositionCustom = 0.08f;
            major.Size = 1f;
            major.Style = new DravoTec.WinForms.Gauge.TickmarkStyle("Tickmark08_3");
            medium.Position = DravoTec.WinForms.Gauge.Position.Custom;
            medium.PositionCustom = 0.08f;
            medium.Size = 0.3f;
            medium.Style = new DravoTec.WinForms.Gauge.TickmarkStyle("Tickmark10_1");
            minor.Position = DravoTec.WinForms.Gauge.Position.Custom;
            minor.PositionCustom = 0.1f;
            minor.Size = 0.3f;
            minor.Style = new DravoTec.WinForms.Gauge.TickmarkStyle("Tickmark02_4");
        }
        /// <summary>
        /// Chooses among three texts. With no tooltip set it returns the bare value. When the
        /// tooltip holds the "%v" placeholder and the target implements IHitTestTarget, it returns
        /// the target's DisplayedToolTip. Otherwise it uses the tooltip as a label, so "Speed" with
        /// value "42" gives "Speed: 42".
        /// </summary>
        private static string FormatToolTip(string value, string toolTip, object target)
        {
            if (string.IsNullOrEmpty(toolTip))
            {
                return value;
            }
            DravoTec.WinForms.Gauge.HitDetection.IHitTestTarget hitTarget = target as DravoTec.WinForms.Gauge.HitDetection.IHitTestTarget;
            // A "%v" tooltip on a target without IHitTestTarget falls through to the label form,
            // placeholder included, giving for example "%v: 42".
            if (hitTarget != null && toolTip.Contains("%v"))
            {
                return hitTarget.DisplayedToolTip;
            }
            return string.Format("{0}: {1}", toolTip, value);
        }
        /// <summary>
        /// Unwraps an inner gauge to the gauge it holds and feeds that back into
        /// AppendGaugeTooltips, which makes the walk recursive through nested inner gauges. An
        /// inner gauge of any other kind adds nothing.
        /// </summary>
        private void AppendInnerGauge(DravoTec.WinForms.Gauge.InnerBaseGauge innerGauge, System.Text.StringBuilder builder)
        {
            if (innerGauge is DravoTec.WinForms.Gauge.InnerDigitalPanel)
            {
                this.AppendGaugeTooltips((innerGauge as DravoTec.WinForms.Gauge.InnerDigitalPanel).DigitalPanel, builder);
                return;
            }
            if (innerGauge is DravoTec.WinForms.Gauge.InnerVerticalGauge)
            {
                this.AppendGaugeTooltips((innerGauge as DravoTec.WinForms.Gauge.InnerVerticalGauge).VerticalGauge, builder);
                return;
            }
            if (innerGauge is DravoTec.WinForms.Gauge.InnerRadialGauge)
            {
                this.AppendGaugeTooltips((innerGauge as DravoTec.WinForms.Gauge.InnerRadialGauge).RadialGauge, builder);
                return;
            }
            if (innerGauge is DravoTec.WinForms.Gauge.InnerHorizontalGauge)
            {
                this.AppendGaugeTooltips((innerGauge as DravoTec.WinForms.Gauge.InnerHorizontalGauge).HorizontalGauge, builder);
            }
        }
        /// <summary>
        /// Puts "&lt;br/&gt;" only between entries: "A" in an empty builder gives "A", then "B"
        /// gives "A&lt;br/&gt;B". The check looks at the whole builder, so text already written for
        /// an outer gauge also triggers a separator.
        /// </summary>
        private static void AppendLineBreak(System.Text.StringBuilder builder, string text)
        {
            if (builder.Length > 0)
            {
                builder.Append("<br/>");
            }
            builder.Append(text);
        }
        /// <summary>
        /// Builds one tooltip line per indicator on every scale, or one line for a digital panel,
        /// then recurses into each visible inner gauge. The cast follows the passed gauge's type.
        /// </summary>
        private void AppendGaugeTooltips(DravoTec.WinForms.Gauge.BaseGauge baseGauge, System.Text.StringBuilder builder)
        {
            // The overall value is formatted once but used only in the digital case. Inner digital
            // panels reached by recursion get this same value, since it comes from this info
            // object rather than from the panel.
            string value = this.GetGaugeValue().ToString();
            // Kind comes from the runtime type first. Every LinearGauge maps to Vertical, which
            // shares its branch with Horizontal, and only a gauge of none of the three types falls
            // back to the stored gaugeType.
            switch (baseGauge is DravoTec.WinForms.Gauge.RadialGauge ? GaugeType.Radial : baseGauge is DravoTec.WinForms.Gauge.LinearGauge ? GaugeType.Vertical : baseGauge is DravoTec.WinForms.Gauge.DigitalPanel ? GaugeType.Digital : this.gaugeType)
            {
                case GaugeType.Radial:
                {
                    DravoTec.WinForms.Gauge.RadialGauge radialGauge = (DravoTec.WinForms.Gauge.RadialGauge)baseGauge;
                    // Every indicator on every scale gets its own entry, in scale order and then
                    // indicator order.
                    foreach (DravoTec.WinForms.Gauge.RadialScale scale in radialGauge.Scales)
                    {
                        foreach (DravoTec.WinForms.Gauge.Indicator indicator in scale.Indicators)
                        {
                            AppendLineBreak(builder, FormatToolTip(indicator.Value.ToString(), indicator.ToolTip, indicator));
                        }
                    }
                    break;
                }
                case GaugeType.Vertical:
                case GaugeType.Horizontal:
                {
                    DravoTec.WinForms.Gauge.LinearGauge linearGauge = (DravoTec.WinForms.Gauge.LinearGauge)baseGauge;
                    foreach (DravoTec.WinForms.Gauge.LinearScale scale in linearGauge.Scales)
                    {
                        foreach (DravoTec.WinForms.Gauge.Indicator indicator in scale.Indicators)
                        {
                            AppendLineBreak(builder, FormatToolTip(indicator.Value.ToString(), indicator.ToolTip, indicator));
                        }
                    }
                    break;
                }
                case GaugeType.Digital:
                {
                    DravoTec.WinForms.Gauge.DigitalPanel digitalPanel = (DravoTec.WinForms.Gauge.DigitalPanel)baseGauge;
                    AppendLineBreak(builder, FormatToolTip(value, digitalPanel.ToolTip, digitalPanel));
                    break;
                }
            }
            // Inner gauges are visited after the gauge's own entries. A hidden inner gauge is
            // skipped along with everything nested inside it.
            foreach (DravoTec.WinForms.Gauge.InnerBaseGauge innerGauge in baseGauge.InnerGauges)
            {
                if (innerGauge.Visible)
                {
                    this.AppendInnerGauge(innerGauge, builder);
                }
            }
        }
    }
}
