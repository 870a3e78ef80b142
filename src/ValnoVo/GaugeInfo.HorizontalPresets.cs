/*
 * Builds a new LinearScale for a horizontal linear gauge from one of ten numbered styles and puts
 * it in place of the gauge's first scale. ConfigureHorizontalScales first captures the gauge's
 * main value and the main scale's Min and Max, but only when they differ from defaults. It then
 * resets the border glare and visibility and hands the gauge and the blank scale to a preset
 * chosen by style number. Each preset sets the font, border style, filler indicator, anchor point,
 * size, thickness and tickmarks. Finally the scale is installed as main and the captured values
 * are written back. The presets share no state: each creates its own Filler, and none of the shown
 * presets reads the preview flag.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using DravoTec.WinForms.Gauge;
using DravoTec.WinForms.Gauge.Internal;

namespace ValnoVo
{
	partial class GaugeInfo : BaseInfo, IPathResolver
	{
        /// <summary>
        /// Near copy of ApplyMidPlainPreset with the scale anchored left of centre (x = 0.35) and a
        /// different major label offset. Major tickmarks keep their default Position, while medium
        /// and minor are set Inside. Scale.Size is not set, so the scale keeps its default length.
        /// </summary>
        private static void ApplyLeftAnchoredPreset(LinearGauge gauge, LinearScale scale, bool preview)
        {
            Filler filler = new DravoTec.WinForms.Gauge.Filler();
            Tickmark major = scale.Tickmarks.Major;
            Tickmark medium = scale.Tickmarks.Medium;
            Tickmark minor = scale.Tickmarks.Minor;
            gauge.Font = CreateUiFont(GaugeFontSize.Large, FontStyle.Regular);
            gauge.Border.Style = new LinearBorderStyle("LinearBorder17");
            scale.Indicators.AddRange(new DravoTec.WinForms.Gauge.Indicator[] { filler });
            scale.Layout.SerializableAnchorPoint = new GfxPointF(0.35f, 0.5f);
            scale.Layout.Target = LayoutTarget.Container;
            scale.Thickness = 0.5f;
            major.Label.Position = Position.Inside;
            // Major labels get a negative custom offset and medium labels a positive one, so the
            // two label sets are shifted in opposite directions from the inside position.
            major.Label.PositionCustom = -2.3f;
            major.Size = 1;
            major.Style = new TickmarkStyle("Tickmark03_1");
            medium.Label.Position = Position.Inside;
            medium.Label.PositionCustom = 1.2f;
            medium.Position = Position.Inside;
            medium.Size = 0.8f;
            medium.Style = new TickmarkStyle("Tickmark03_1");
            minor.Label.Position = Position.Inside;
            minor.Position = Position.Inside;
            minor.Size = 0.5f;
        }

        /// <summary>
        /// Minimal preset with no border and no tick marks, leaving only the bar and a
        /// default-styled filler centred in the gauge. It is not reached from ConfigureHorizontalScales.
        /// </summary>
        private static void ApplyCenteredPlainPreset(LinearGauge gauge, LinearScale scale, bool preview)
        {
            Filler filler = new DravoTec.WinForms.Gauge.Filler();

            gauge.Font = CreateUiFont(GaugeFontSize.Large, FontStyle.Regular);
            gauge.Border.Style = new LinearBorderStyle("LinearBorder17");
            gauge.Border.Visible = false;
            scale.Indicators.AddRange(new DravoTec.WinForms.Gauge.Indicator[] { filler });
            scale.Layout.SerializableAnchorPoint = new GfxPointF(0.5f, 0.5f);
            // Size 1 gives the full length, where most other presets use 0.7 or 0.8.
            scale.Size = 1;
            scale.Thickness = 0.5f;
            scale.Tickmarks.Visible = false;
        }

        /// <summary>
        /// Style numbers outside 0 to 9 return before anything on the gauge is read or changed. Any
        /// other style requires the gauge to be a LinearGauge, or the cast below throws
        /// InvalidCastException.
        /// </summary>
        private static void ConfigureHorizontalScales(BaseGauge gauge, int style, bool preview)
        {
            if (style < 0 || style >= 10)
            {
                return;
            }
            LinearGauge linearGauge = (LinearGauge)gauge;
            // NaN marks "not captured". For example, if only Max was set to 200, myMin stays NaN
            // and the new scale keeps its own default Min while its Max becomes 200.
            object mainValue = null;
            double myMin = double.NaN;
            double myMax = double.NaN;
            LinearScale mainScale;
            // Any exception while reading is swallowed, and values captured before the failure are
            // still restored later. mainScale is only used inside this block.
            try
            {
                // Only values that ShouldSerialize reports as non-default are carried over, so a
                // gauge still on defaults takes the new scale's own defaults.
                if (linearGauge.ShouldSerializeMainValue())
                {
                    mainValue = linearGauge.MainValue;
                }
                mainScale = linearGauge.MainScale;
                if (mainScale.ShouldSerializeMin())
                {
                    myMin = mainScale.Min;
                }
                if (mainScale.ShouldSerializeMax())
                {
                    myMax = mainScale.Max;
                }
            }
            catch
            {
            }

            // Resetting before the preset runs means presets that do not touch these properties
            // end up with glare off and the border shown. ApplyFilledBottomPreset relies on
            // running after this line to turn glare back on.
            linearGauge.Border.Glare = false;
            linearGauge.Border.Visible = true;
            // The presets configure this brand-new scale, not the existing one. Settings from the
            // previous style therefore do not leak into the new style, except through the
            // gauge-level border and font.
            LinearScale linearScale = new LinearScale();

            switch (style)
            {
                case 0:
                    ApplyFilledBottomPreset(linearGauge, linearScale, preview);
                    break;
                case 1:
                    ApplyBoldFilledPreset(linearGauge, linearScale, preview);
                    break;
                case 2:
                    ApplyTopFilledPreset(linearGauge, linearScale, preview);
                    break;
                case 3:
                    ApplyMidPlainPreset(linearGauge, linearScale, preview);
                    break;
                case 4:
                    ApplyBottomFillerPreset(linearGauge, linearScale, preview);
                    break;
                case 5:
                    ApplyOffsetTopPreset(linearGauge, linearScale, preview);
                    break;
                case 6:
                    ApplyHorizontalRepeaterPreset(linearGauge, linearScale, preview);
                    break;
                case 7:
                    StyleLinearGaugeMarker05(linearGauge, linearScale, preview);
                    break;
                case 8:
                    StyleLinearGaugeMarker07(linearGauge, linearScale, preview);
                    break;
                case 9:
                    StyleLinearGaugeFiller(linearGauge, linearScale, preview);
                    break;
            }

            LinearScaleCollection scales = linearGauge.Scales;
            if (scales.Count != 0)
            {
                // The new scale is inserted in front and marked main, and then the old first
                // scale, now shifted to index 1, is removed. For example, [A, B] becomes [new, A,
                // B] and then [new, B], so any extra scales after the first survive.
                scales.Insert(0, linearScale);
                linearScale.Main = true;
                scales.RemoveAt(1);
            }
            else
            {
                // With an empty collection the scale is appended and Main is not set explicitly
                // here.
                scales.AddRange(new LinearScale[] { linearScale });
            }
            // The main value is written back only after the new scale is in place.
            if (mainValue != null)
            {
                linearGauge.MainValue = mainValue;
            }
            // Min and Max are restored only when they were captured, and Max is applied before
            // Min.
            if (!double.IsNaN(myMax))
            {
                linearScale.Max = myMax;
            }
            if (!double.IsNaN(myMin))
            {
                linearScale.Min = myMin;
            }
        }

        /// <summary>
        /// Every preset builds its font through this helper, so the UI font family comes from
        /// Settings.FontUI and only the size and style vary per preset.
        /// </summary>
        private static GaugeFont CreateUiFont(GaugeFontSize size, FontStyle style)
        {
            return new GaugeFont(Settings.FontUI, size, style);
        }

        /// <summary>
        /// Style 0 puts a thin bar (thickness 0.12) low in the container, at y = 0.78, with major
        /// tickmarks Outside and medium and minor tickmarks Inside. It is the only shown preset
        /// that turns the border glare on.
        /// </summary>
        private static void ApplyFilledBottomPreset(LinearGauge gauge, LinearScale scale, bool preview)
        {
            Filler filler = new DravoTec.WinForms.Gauge.Filler();
            Tickmark major = scale.Tickmarks.Major;
            Tickmark medium = scale.Tickmarks.Medium;
            Tickmark minor = scale.Tickmarks.Minor;
            
            gauge.Border.Style = new LinearBorderStyle("LinearBorder18");
            gauge.Font = CreateUiFont(GaugeFontSize.ExtraLarge, FontStyle.Regular);
            filler.Style = new FillerStyle("Filler03");
            scale.Indicators.AddRange(new DravoTec.WinForms.Gauge.Indicator[] { filler });
            scale.Layout.SerializableAnchorPoint = new GfxPointF(0.5f, 0.78f);
            scale.Layout.Target = LayoutTarget.Container;
            scale.Size = 0.8f;
            scale.Thickness = 0.12f;
            major.Label.Position = Position.Inside;
            major.Label.PositionCustom = 4f;
            major.Position = Position.Outside;
            major.Size = 1;
            major.Style = new TickmarkStyle("Tickmark02_4");
            medium.Label.Position = Position.Inside;
            medium.Position = Position.Inside;
            medium.Size = 1;
            medium.Style = new TickmarkStyle("Tickmark01_1");
            minor.Label.Position = Position.Inside;
            minor.Position = Position.Inside;
            minor.Size = 0.2f;
            // Glare is set last so it overrides the false that ConfigureHorizontalScales sets before
            // calling the preset.
            gauge.Border.Glare = true;
        }

        /// <summary>
        /// Style 1 anchors the bar at y = 0.7 with thickness 0.25 and a bold font. It nudges major
        /// tickmarks by a small custom offset of 0.035. Medium tickmark size is left at its
        /// default.
        /// </summary>
        private static void ApplyBoldFilledPreset(LinearGauge gauge, LinearScale scale, bool preview)
        {
            Filler filler = new DravoTec.WinForms.Gauge.Filler();
            Tickmark major = scale.Tickmarks.Major;
            Tickmark medium = scale.Tickmarks.Medium;
            Tickmark minor = scale.Tickmarks.Minor;

            gauge.Border.Style = new LinearBorderStyle("LinearBorder01");
            gauge.Font = CreateUiFont(GaugeFontSize.ExtraLarge, FontStyle.Bold);
            filler.Style = new FillerStyle("Filler05");
            scale.Indicators.AddRange(new DravoTec.WinForms.Gauge.Indicator[] { filler });
            scale.Layout.SerializableAnchorPoint = new GfxPointF(0.5f, 0.7f);
            scale.Layout.Target = LayoutTarget.Container;
            scale.Size = 0.7f;
            scale.Thickness = 0.25f;
            major.Label.Position = Position.Inside;
            major.Label.PositionCustom = 2f;
            major.Position = Position.Inside;
            major.PositionCustom = 0.035f;
            major.Style = new TickmarkStyle("Tickmark02_2");
            medium.Label.Position = Position.Inside;
            medium.Position = Position.Inside;
            medium.Style = new TickmarkStyle("Tickmark03_2");
            minor.Label.Position = Position.Inside;
            minor.Position = Position.Inside;
            minor.Size = 0.5f;
        }
       
        /// <summary>
        /// Style 2 anchors a very thin bar (0.08) in the upper part, at y = 0.3. Major tickmarks
        /// are enlarged to 2.5 and shifted by a negative offset, and their labels by -4.
        /// </summary>
        private static void ApplyTopFilledPreset(LinearGauge gauge, LinearScale scale, bool preview)
        {
            Filler filler = new DravoTec.WinForms.Gauge.Filler();
            Tickmark major = scale.Tickmarks.Major;
            Tickmark medium = scale.Tickmarks.Medium;
            Tickmark minor = scale.Tickmarks.Minor;
            
            gauge.Border.Style = new LinearBorderStyle("LinearBorder12");
            gauge.Font = CreateUiFont(GaugeFontSize.Large, FontStyle.Bold);
            filler.Style = new FillerStyle("Filler05");
            scale.Indicators.AddRange(new DravoTec.WinForms.Gauge.Indicator[] { filler });
            scale.Layout.SerializableAnchorPoint = new GfxPointF(0.5f, 0.3f);
            scale.Layout.Target = LayoutTarget.Container;
            scale.Size = 0.7f;
            scale.Thickness = 0.08f;
            major.Label.Position = Position.Inside;
            major.Label.PositionCustom = -4f;
            major.Position = Position.Inside;
            major.PositionCustom = -0.03f;
            major.Size = 2.5f;
            major.Style = new TickmarkStyle("Tickmark03_4");
            medium.Label.Position = Position.Inside;
            medium.Position = Position.Inside;
            medium.Style = new TickmarkStyle("Tickmark01_2");
            minor.Label.Position = Position.Inside;
            minor.Position = Position.Inside;
        }

        /// <summary>
        /// Style 3 adds a filler with no FillerStyle, so the indicator uses its default look.
        /// Scale.Size is left at its default.
        /// </summary>
        private static void ApplyMidPlainPreset(LinearGauge gauge, LinearScale scale, bool preview)
        {
            Filler filler = new DravoTec.WinForms.Gauge.Filler();
            Tickmark major = scale.Tickmarks.Major;
            Tickmark medium = scale.Tickmarks.Medium;
            Tickmark minor = scale.Tickmarks.Minor;

            gauge.Border.Style = new LinearBorderStyle("LinearBorder17");
            gauge.Font = CreateUiFont(GaugeFontSize.Large, FontStyle.Regular);
            scale.Indicators.AddRange(new DravoTec.WinForms.Gauge.Indicator[] { filler });
            // Anchored slightly above centre (y = 0.45), unlike the left-anchored variant above,
            // which uses (0.35, 0.5).
            scale.Layout.SerializableAnchorPoint = new GfxPointF(0.5f, 0.45f);
            scale.Layout.Target = LayoutTarget.Container;
            scale.Thickness = 0.5f;
            major.Label.Position = Position.Inside;
            major.Label.PositionCustom = -1.7f;
            major.Position = Position.Inside;
            major.Size = 1;
            major.Style = new TickmarkStyle("Tickmark03_1");
            medium.Label.Position = Position.Inside;
            medium.Label.PositionCustom = 1.2f;
            medium.Position = Position.Inside;
            medium.Size = 0.8f;
            medium.Style = new TickmarkStyle("Tickmark03_1");
            minor.Label.Position = Position.Inside;
            minor.Position = Position.Inside;
            minor.Size = 0.5f;
        }

		/// <summary>
		/// Style 4 anchors the bar lowest of all the presets (y = 0.84) and hides the bar's own
		/// border. All three tickmark levels share a custom position of 0.125.
		/// </summary>
		private static void ApplyBottomFillerPreset(LinearGauge gauge, LinearScale scale, bool preview)
        {

            Filler filler = new DravoTec.WinForms.Gauge.Filler();
            Tickmark major = scale.Tickmarks.Major;
            Tickmark medium = scale.Tickmarks.Medium;
            Tickmark minor = scale.Tickmarks.Minor;

            gauge.Border.Style = new LinearBorderStyle("LinearBorder08");
            gauge.Font = CreateUiFont(GaugeFontSize.ExtraLarge, FontStyle.Bold);
            scale.Bar.Border.Visible = false;
            filler.Style = new FillerStyle("Filler01");
            scale.Indicators.AddRange(new DravoTec.WinForms.Gauge.Indicator[] { filler });
            scale.Layout.SerializableAnchorPoint = new GfxPointF(0.5f, 0.84f);
            scale.Layout.Target = LayoutTarget.Container;
            scale.Size = 0.7f;
            scale.Thickness = 0.22f;
            major.Label.Position = Position.Inside;
            major.Label.PositionCustom = 5f;
            major.Position = Position.Inside;
            major.PositionCustom = 0.125f;
            major.Size = 0.5f;
            major.Style = new TickmarkStyle("Tickmark06_4");
            medium.Label.Position = Position.Inside;
            // Medium tickmarks are fully configured here but hidden below, so only major and minor
            // tickmarks draw. Making them visible again would show them with these settings.
            medium.Label.PositionCustom = -5f;
            medium.Position = Position.Inside;
            medium.PositionCustom = 0.125f;
            medium.Size = 0.2f;
            medium.Style = new TickmarkStyle("Tickmark10_1");
            medium.Visible = false;
            minor.Label.Position = Position.Inside;
            minor.Position = Position.Inside;
            minor.PositionCustom = 0.125f;
            minor.Size = 0.3f;
            minor.Style = new TickmarkStyle("Tickmark02_3");
        }

        /// <summary>
        /// Style 5 anchors the bar slightly left of centre and high (0.45, 0.3). Scale.Size is not
        /// set, so the scale keeps its default length.
        /// </summary>
        private static void ApplyOffsetTopPreset(LinearGauge gauge, LinearScale scale, bool preview)
        {
            Filler filler = new DravoTec.WinForms.Gauge.Filler();
            Tickmark major = scale.Tickmarks.Major;
            Tickmark medium = scale.Tickmarks.Medium;
            Tickmark minor = scale.Tickmarks.Minor;

            gauge.Border.Style = new LinearBorderStyle("LinearBorder12");
            gauge.Font = CreateUiFont(GaugeFontSize.ExtraLarge, FontStyle.Bold);
            filler.Style = new FillerStyle("Filler05");
            scale.Indicators.AddRange(new DravoTec.WinForms.Gauge.Indicator[] { filler });
            scale.Layout.SerializableAnchorPoint = new GfxPointF(0.45f, 0.3f);
            scale.Layout.Target = LayoutTarget.Container;
            scale.Thickness = 0.25f;
            major.Label.Position = Position.Inside;
            major.Label.PositionCustom = -2.5f;
            major.Position = Position.Inside;
            major.PositionCustom = -0.02f;
            major.Style = new TickmarkStyle("Tickmark04_1");
            medium.Label.Position = Position.Inside;
            medium.Position = Position.Inside;
            medium.Style = new TickmarkStyle("Tickmark01_2");
            minor.Label.Position = Position.Inside;
            minor.Position = Position.Inside;
        }

		/// <summary>
		/// Style 6 uses a repeater-styled filler in place of a solid one and sets FillerVolume to
		/// 0.7. Major tickmarks use style "None" while keeping their labels. Medium and minor
		/// tickmarks are hidden, so the visible scale is the filler plus major labels.
		/// </summary>
		private static void ApplyHorizontalRepeaterPreset(LinearGauge gauge, LinearScale scale, bool preview)
        {
            Filler filler = new DravoTec.WinForms.Gauge.Filler();
            Tickmark major = scale.Tickmarks.Major;
            Tickmark medium = scale.Tickmarks.Medium;
            Tickmark minor = scale.Tickmarks.Minor;
            gauge.Border.Style = new LinearBorderStyle("LinearBorder02");
            gauge.Font = CreateUiFont(GaugeFontSize.ExtraLarge, FontStyle.Regular);
            // Gives the bar a very thin outline rather than hiding it, as ApplyBottomFillerPreset
            // does.
            scale.Bar.Border.Thickness = 0.01f;
            scale.FillerVolume = 0.7f;
            filler.Style = new FillerStyle("Repeater05");
            scale.Indicators.AddRange(new DravoTec.WinForms.Gauge.Indicator[] { filler });
            scale.Layout.SerializableAnchorPoint = new GfxPointF(0.5f, 0.7f);
            scale.Layout.Target = LayoutTarget.Container;
            scale.Size = 0.7f;
            scale.Thickness = 0.25f;
            major.Label.Position = Position.Inside;
            major.Label.PositionCustom = 2f;
            major.Position = Position.Inside;
            major.Style = new TickmarkStyle("None");
            medium.Label.Position = Position.Inside;
            medium.Position = Position.Inside;
            medium.Style = new TickmarkStyle("Tickmark01_2");
            medium.Visible = false;
            minor.Label.Position = Position.Inside;
            minor.Position = Position.Inside;
            minor.Visible = false;
        }
	}
}
