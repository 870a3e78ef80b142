/*
 * Rebuilds the main scale of a linear gauge from one of ten numbered vertical presets.
 * ConfigureVerticalScales first saves the value and range the user explicitly set and resets the
 * border. It then creates a blank LinearScale and passes it, with the gauge, to the preset method
 * chosen by the style number. Each preset sets the gauge font and border style, adds one indicator
 * to the scale, places the scale in the plot area and styles its major, medium and minor
 * tickmarks. The caller then puts the new scale in place of the first existing one and writes the
 * saved value and range back.
 */
using DravoTec.WinForms.Gauge;
using DravoTec.WinForms.Gauge.Internal;
using System.Drawing;
namespace ValnoVo
{
	internal partial class GaugeInfo : BaseInfo, IPathResolver
	{
		/// <summary>
		/// Applies the vertical preset numbered by style to gauge, which must be a LinearGauge or
		/// the cast below throws. Styles outside 0 to 9 return before anything is read or changed.
		/// Every style inside that range reaches one case of the switch, so a new scale is always
		/// installed.
		/// </summary>
		private static void ConfigureVerticalScales(BaseGauge gauge, int style, bool option)
		{
			if (style < 0 || style >= 10)
			{
				return;
			}
			LinearGauge linearGauge = (LinearGauge)gauge;
			// Null and NaN mark "not captured". Only properties that ShouldSerialize reports as
			// set are saved, so the new scale does not take on values that were never set.
			object mainValue = null;
			double min = double.NaN;
			double max = double.NaN;
			// Any exception while reading is swallowed. Whatever was captured before the failure
			// is still restored later, and the rest stays at its sentinel.
			try
			{
				if (linearGauge.ShouldSerializeMainValue())
				{
					mainValue = linearGauge.MainValue;
				}
				LinearScale mainScale = linearGauge.MainScale;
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
			LinearScale scale = null;
			// Glare is switched off before every preset, so a preset that wants glare must turn it
			// back on, as style 0 does.
			linearGauge.Border.Glare = false;
			linearGauge.Border.Visible = true;
			scale = new LinearScale();
			// The range check above ensures exactly one case matches. For example, style 3 gives
			// an 18-size bold font with LinearBorder07 and a Filler01 filler.
			switch (style)
			{
			case 0:
				ApplyLinearBorder18Preset(linearGauge, scale, option);
				break;
			case 1:
				ApplyLinearBorder01Preset(linearGauge, scale, option);
				break;
			case 2:
				ApplyRegularLinearBorder12Preset(linearGauge, scale, option);
				break;
			case 3:
				ApplyLinearBorder07Preset(linearGauge, scale, option);
				break;
			case 4:
				ApplyBoldLinearBorder12Preset(linearGauge, scale, option);
				break;
			case 5:
				ApplyVerticalRepeaterPreset(linearGauge, scale, option);
				break;
			case 6:
				ApplyMarker05Preset(linearGauge, scale, option);
				break;
			case 7:
				ApplyMarker07Preset(linearGauge, scale, option);
				break;
			case 8:
				ApplyLeftAnchoredPreset(linearGauge, scale, option);
				break;
			case 9:
				ApplyCenteredPlainPreset(linearGauge, scale, option);
				break;
			}
			if (scale != null)
			{
				// When scales already exist, the new scale goes in at index 0 and is flagged Main.
				// The former first scale, now pushed to index 1, is then removed, so [A, B]
				// becomes [new, B]. An empty collection just receives the new scale, without the
				// explicit Main flag.
				LinearScaleCollection scales = linearGauge.Scales;
				if (scales.Count != 0)
				{
					scales.Insert(0, scale);
					scale.Main = true;
					scales.RemoveAt(1);
				}
				else
				{
					scales.AddRange(new LinearScale[]
					{
						scale
					});
				}
			}
			// The saved value and range are written back only after the swap, so they land on the
			// newly installed scale. Max is restored before Min.
			if (mainValue != null)
			{
				linearGauge.MainValue = mainValue;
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
		/// Right-anchored preset with a Filler03 filler on a thin bar (size 0.65, thickness 0.1).
		/// Glare is enabled at the end.
		/// </summary>
		private static void ApplyLinearBorder18Preset(LinearGauge gauge, LinearScale scale, bool option)
		{
			Filler filler = new Filler();
			Tickmark major = scale.Tickmarks.Major;
			Tickmark medium = scale.Tickmarks.Medium;
			Tickmark minor = scale.Tickmarks.Minor;
			gauge.Font = CreateUiFont(GaugeFontSize.Size18, FontStyle.Regular);
			gauge.Border.Style = new LinearBorderStyle("LinearBorder18");
			filler.Style = new FillerStyle("Filler03");
			scale.Indicators.AddRange(new Indicator[]
			{
				filler
			});
			// The anchor is given as fractions of the plot area, with x 0.8 and y 0.55. Major
			// labels then take a positive custom offset of 3.
			scale.Layout.SerializableAnchorPoint = new GfxPointF(0.8f, 0.55f);
			scale.Layout.Target = LayoutTarget.PlotArea;
			scale.Size = 0.65f;
			scale.Thickness = 0.1f;
			major.Label.Position = Position.Custom;
			major.Label.PositionCustom = 3f;
			major.Position = Position.Outside;
			major.Style = new TickmarkStyle("Tickmark02_4");
			medium.Label.Position = Position.Custom;
			medium.Size = 1f;
			medium.Style = new TickmarkStyle("Tickmark01_1");
			// Minor tickmarks switch to a custom position but PositionCustom is not set here, so
			// the offset keeps whatever value the new scale already carries.
			minor.Label.Position = Position.Custom;
			minor.Position = Position.Custom;
			minor.Size = 0.2f;
			minor.Style = new TickmarkStyle("Tickmark01_4");
			// Overrides the Glare = false set by ConfigureVerticalScales just before the switch.
			gauge.Border.Glare = true;
		}
		/// <summary>
		/// Right-anchored preset with a bold font, LinearBorder01 and Filler05 on a wide bar
		/// (thickness 0.25). All three tickmark tiers share the Tickmark02_2 style and differ only
		/// in position and size.
		/// </summary>
		private static void ApplyLinearBorder01Preset(LinearGauge gauge, LinearScale scale, bool option)
		{
			Filler filler = new Filler();
			Tickmark major = scale.Tickmarks.Major;
			Tickmark medium = scale.Tickmarks.Medium;
			Tickmark minor = scale.Tickmarks.Minor;
			gauge.Font = CreateUiFont(GaugeFontSize.Size18, FontStyle.Bold);
			gauge.Border.Style = new LinearBorderStyle("LinearBorder01");
			filler.Style = new FillerStyle("Filler05");
			scale.Indicators.AddRange(new Indicator[]
			{
				filler
			});
			scale.Layout.SerializableAnchorPoint = new GfxPointF(0.79f, 0.5f);
			scale.Layout.Target = LayoutTarget.PlotArea;
			scale.Size = 0.7f;
			scale.Thickness = 0.25f;
			major.Label.Position = Position.Custom;
			major.Label.PositionCustom = 1.4f;
			major.Position = Position.Custom;
			major.PositionCustom = 0.02f;
			major.Style = new TickmarkStyle("Tickmark02_2");
			medium.Label.Position = Position.Custom;
			medium.Style = new TickmarkStyle("Tickmark02_2");
			minor.Label.Position = Position.Custom;
			minor.Position = Position.Custom;
			minor.Size = 0.5f;
			minor.Style = new TickmarkStyle("Tickmark02_2");
		}
		/// <summary>
		/// Regular-font variant of LinearBorder12 anchored at x 0.2. Major labels and ticks take
		/// negative custom offsets (-9 and -0.02), unlike the positive offsets of the presets
		/// anchored near x 0.8.
		/// </summary>
		private static void ApplyRegularLinearBorder12Preset(LinearGauge gauge, LinearScale scale, bool option)
		{
			Filler filler = new Filler();
			Tickmark major = scale.Tickmarks.Major;
			Tickmark medium = scale.Tickmarks.Medium;
			Tickmark minor = scale.Tickmarks.Minor;
			gauge.Border.Style = new LinearBorderStyle("LinearBorder12");
			gauge.Font = CreateUiFont(GaugeFontSize.Size18, FontStyle.Regular);
			filler.Style = new FillerStyle("Filler05");
			scale.Indicators.AddRange(new Indicator[]
			{
				filler
			});
			scale.Layout.SerializableAnchorPoint = new GfxPointF(0.2f, 0.48f);
			scale.Layout.Target = LayoutTarget.PlotArea;
			scale.Size = 0.7f;
			scale.Thickness = 0.06f;
			major.Label.Position = Position.Custom;
			major.Label.PositionCustom = -9f;
			major.Position = Position.Custom;
			major.PositionCustom = -0.02f;
			major.Size = 2.5f;
			major.Style = new TickmarkStyle("Tickmark04_1");
			medium.Label.Position = Position.Custom;
			medium.Style = new TickmarkStyle("Tickmark01_2");
			minor.Label.Position = Position.Custom;
		}
		/// <summary>
		/// Preset on LinearBorder07 with Filler01. The medium tier is fully configured but then
		/// hidden, so only major and minor ticks are drawn.
		/// </summary>
		private static void ApplyLinearBorder07Preset(LinearGauge gauge, LinearScale scale, bool option)
		{
			Filler filler = new Filler();
			Tickmark major = scale.Tickmarks.Major;
			Tickmark medium = scale.Tickmarks.Medium;
			Tickmark minor = scale.Tickmarks.Minor;
			gauge.Font = CreateUiFont(GaugeFontSize.Size18, FontStyle.Bold);
			gauge.Border.Style = new LinearBorderStyle("LinearBorder07");
			filler.Style = new FillerStyle("Filler01");
			scale.Indicators.AddRange(new Indicator[]
			{
				filler
			});
			// The scale is aligned MiddleRight against an anchor at x 0.89.
			scale.Layout.Alignment = ContentAlignment.MiddleRight;
			scale.Layout.SerializableAnchorPoint = new GfxPointF(0.89f, 0.52f);
			scale.Layout.Target = LayoutTarget.PlotArea;
			scale.Size = 0.7f;
			scale.Thickness = 0.25f;
			major.Label.Position = Position.Custom;
			major.Label.PositionCustom = 1.25f;
			major.Position = Position.Custom;
			major.PositionCustom = 0.13f;
			major.Size = 0.5f;
			major.Style = new TickmarkStyle("Tickmark06_4");
			medium.Label.Position = Position.Custom;
			medium.Label.PositionCustom = -5f;
			medium.Position = Position.Custom;
			medium.PositionCustom = 0.125f;
			medium.Size = 0.3f;
			medium.Style = new TickmarkStyle("Tickmark10_1");
			medium.Visible = false;
			minor.Label.Position = Position.Custom;
			minor.Position = Position.Custom;
			minor.PositionCustom = 0.125f;
			minor.Size = 0.3f;
			minor.Style = new TickmarkStyle("Tickmark02_3");
		}
		/// <summary>
		/// Bold, larger variant of LinearBorder12 anchored at x 0.24, with size 0.75 and thickness
		/// 0.25. Major labels sit at -3.5 and major ticks at -0.03.
		/// </summary>
		private static void ApplyBoldLinearBorder12Preset(LinearGauge gauge, LinearScale scale, bool option)
		{
			Filler filler = new Filler();
			Tickmark major = scale.Tickmarks.Major;
			Tickmark medium = scale.Tickmarks.Medium;
			Tickmark minor = scale.Tickmarks.Minor;
			gauge.Font = CreateUiFont(GaugeFontSize.Size18, FontStyle.Bold);
			gauge.Border.Style = new LinearBorderStyle("LinearBorder12");
			filler.Style = new FillerStyle("Filler05");
			scale.Indicators.AddRange(new Indicator[]
			{
				filler
			});
			scale.Layout.SerializableAnchorPoint = new GfxPointF(0.24f, 0.52f);
			scale.Layout.Target = LayoutTarget.PlotArea;
			scale.Size = 0.75f;
			scale.Thickness = 0.25f;
			major.Label.Position = Position.Custom;
			major.Label.PositionCustom = -3.5f;
			major.Position = Position.Custom;
			major.PositionCustom = -0.03f;
			major.Style = new TickmarkStyle("Tickmark03_3");
			medium.Label.Position = Position.Custom;
			medium.Style = new TickmarkStyle("Tickmark02_2");
			minor.Label.Position = Position.Custom;
		}
		/// <summary>
		/// Uses a Repeater05 filler style on LinearBorder02. The major tier keeps its labels but
		/// draws its marks with the "None" style, while the medium and minor tiers are hidden.
		/// </summary>
		private static void ApplyVerticalRepeaterPreset(LinearGauge gauge, LinearScale scale, bool option)
		{
			Filler filler = new Filler();
			Tickmark major = scale.Tickmarks.Major;
			Tickmark medium = scale.Tickmarks.Medium;
			Tickmark minor = scale.Tickmarks.Minor;
			gauge.Font = CreateUiFont(GaugeFontSize.Size18, FontStyle.Regular);
			gauge.Border.Style = new LinearBorderStyle("LinearBorder02");
			// The bar border is thinned to 0.01 and FillerVolume set to 0.7 before the filler is
			// added.
			scale.Bar.Border.Thickness = 0.01f;
			scale.FillerVolume = 0.7f;
			filler.Style = new FillerStyle("Repeater05");
			scale.Indicators.AddRange(new Indicator[]
			{
				filler
			});
			scale.Layout.SerializableAnchorPoint = new GfxPointF(0.79f, 0.5f);
			scale.Layout.Target = LayoutTarget.PlotArea;
			scale.Size = 0.7f;
			scale.Thickness = 0.25f;
			major.Label.Position = Position.Custom;
			major.Label.PositionCustom = 1.4f;
			major.Style = new TickmarkStyle("None");
			medium.Label.Position = Position.Custom;
			medium.Position = Position.Custom;
			medium.Style = new TickmarkStyle("Tickmark01_2");
			medium.Visible = false;
			minor.Label.Position = Position.Custom;
			minor.Position = Position.Custom;
			minor.Visible = false;
		}
		/// <summary>
		/// Marker preset in which a size-7 Marker05 takes the filler's place, with the scale
		/// anchored at x 0.23.
		/// </summary>
		private static void ApplyMarker05Preset(LinearGauge gauge, LinearScale scale, bool option)
		{
			Marker marker = new Marker();
			Tickmark major = scale.Tickmarks.Major;
			Tickmark medium = scale.Tickmarks.Medium;
			Tickmark minor = scale.Tickmarks.Minor;
			gauge.Font = CreateUiFont(GaugeFontSize.Size18, FontStyle.Regular);
			gauge.Border.Style = new LinearBorderStyle("LinearBorder06");
			marker.Size = 7f;
			marker.Style = new MarkerStyle("Marker05");
			scale.Indicators.AddRange(new Indicator[]
			{
				marker
			});
			scale.Layout.SerializableAnchorPoint = new GfxPointF(0.23f, 0.5f);
			scale.Layout.Target = LayoutTarget.PlotArea;
			scale.Size = 0.7f;
			scale.Thickness = 0.07f;
			major.Label.Position = Position.Custom;
			major.Label.PositionCustom = -9f;
			major.Position = Position.Custom;
			// All three tickmark tiers share the custom offset -0.15. Medium and minor shrink to
			// sizes 0.6 and 0.5.
			major.PositionCustom = -0.15f;
			major.Style = new TickmarkStyle("Tickmark01_3");
			medium.Label.Position = Position.Custom;
			medium.Position = Position.Custom;
			medium.PositionCustom = -0.15f;
			medium.Size = 0.6f;
			medium.Style = new TickmarkStyle("Tickmark01_4");
			minor.Label.Position = Position.Custom;
			minor.Position = Position.Custom;
			minor.PositionCustom = -0.15f;
			minor.Size = 0.5f;
			minor.Style = new TickmarkStyle("Tickmark10_1");
		}
		/// <summary>
		/// Marker preset with a small size-3 Marker07 on LinearBorder04, anchored at x 0.75. It is
		/// the one preset in this file that uses the 16-size font instead of 18.
		/// </summary>
		private static void ApplyMarker07Preset(LinearGauge gauge, LinearScale scale, bool option)
		{
			Marker marker = new Marker();
			Tickmark major = scale.Tickmarks.Major;
			Tickmark medium = scale.Tickmarks.Medium;
			Tickmark minor = scale.Tickmarks.Minor;
			gauge.Font = CreateUiFont(GaugeFontSize.Size16, FontStyle.Regular);
			gauge.Border.Style = new LinearBorderStyle("LinearBorder04");
			marker.Size = 3f;
			marker.Style = new MarkerStyle("Marker07");
			scale.Indicators.AddRange(new Indicator[]
			{
				marker
			});
			scale.Layout.SerializableAnchorPoint = new GfxPointF(0.75f, 0.5f);
			scale.Layout.Target = LayoutTarget.PlotArea;
			scale.Size = 0.75f;
			scale.Thickness = 0.07f;
			major.Label.Position = Position.Custom;
			major.Label.PositionCustom = 2f;
			// Major, medium and minor ticks all sit at custom offset 0.1. Major is enlarged to 2,
			// and minor shrinks to 0.2.
			major.Position = Position.Custom;
			major.PositionCustom = 0.1f;
			major.Size = 2f;
			major.Style = new TickmarkStyle("Tickmark04_2");
			medium.Label.Position = Position.Custom;
			medium.Position = Position.Custom;
			medium.PositionCustom = 0.1f;
			medium.Style = new TickmarkStyle("Tickmark12_3");
			minor.Label.Position = Position.Custom;
			minor.Position = Position.Custom;
			minor.PositionCustom = 0.1f;
			minor.Size = 0.2f;
			minor.Style = new TickmarkStyle("Tickmark10_1");
		}
	}
}
