/*
 * Holds static presets that each give a radial gauge and its scale one named look. Every method
 * picks a font size and border style, sets cap and needle appearance, adds one newly created
 * needle to the scale's indicators, and sets the scale's radius, thickness and, for some presets,
 * its angular span and pivot. It then styles the major, medium and minor tickmarks. The tickmark
 * objects are taken from the scale itself, so changes land on the scale directly, while the needle
 * only takes part once it is added. Nothing here resets earlier state, so any property a method
 * leaves unset keeps whatever the gauge or scale already held.
 */
using System.Collections.Generic;
using System.Windows.Forms;
using DravoTec.WinForms.Adornments;
using DravoTec.WinForms.Gauge;

namespace ValnoVo {
	internal partial class GaugeInfo : BaseInfo, IPathResolver {
		
		/// <summary>
		/// Applies the CircularBorder06 look; no start or sweep angle is assigned, so the scale
		/// keeps the span it already has.
		/// </summary>
		private static void ApplyCircular06Layout(RadialGauge gauge, RadialScale scale, bool design) {
			Needle needle = new Needle();
			// The three tickmark levels are references into scale.Tickmarks, so every assignment
			// below changes the scale itself with no write-back needed.
			Tickmark major = scale.Tickmarks.Major;
			Tickmark medium = scale.Tickmarks.Medium;
			Tickmark minor = scale.Tickmarks.Minor;
			// The font comes from CreateUiFont with a size bucket; the presets here use Medium,
			// Large or Larger, always in regular style.
			gauge.Font = CreateUiFont(GaugeFontSize.Large, System.Drawing.FontStyle.Regular);
			gauge.Border.Style = new RadialBorderStyle("CircularBorder06");
			// Cap size and style are set even though the cap is hidden just after, so they only
			// show if Cap.Visible is later switched on.
			scale.Cap.Size = 0.2f;
			scale.Cap.Style = new RadialCapStyle("Cap14");
			scale.Cap.Visible = false;
			needle.Size = 0.9f;
			needle.Style = new NeedleStyle("ThickNeedle12");
			// Wrapping the single needle in an array adds exactly one indicator; the collection is
			// not emptied first, so applying a preset twice to one scale leaves two needles.
			scale.Indicators.AddRange(new Indicator[] {
									needle});
			scale.Radius = 0.62f;
			scale.Thickness = 0.12f;
			major.Label.Position = Position.TopOutside;
			major.Label.PositionCustom = 10f;
			major.Position = Position.TopOutside;
			major.Size = 0.5f;
			major.Style = new TickmarkStyle("Tickmark02_4");
			medium.Position = Position.TopOutside;
			medium.Size = 0.5f;
			medium.Style = new TickmarkStyle("Tickmark01_2");
			minor.Position = Position.TopOutside;
			minor.Size = 0.3f;
			minor.Style = new TickmarkStyle("Tickmark02_3");
			// Minor tickmarks get a size and style but stay hidden, so those values only matter if
			// Visible is later set to true.
			minor.Visible = false;
		}
		
		/// <summary>
		/// Full-circle preset; no needle style is assigned, so the needle keeps whatever style a
		/// new Needle starts with.
		/// </summary>
		private static void ApplyCircular18Layout(RadialGauge gauge, RadialScale scale, bool design) {
			Needle needle = new Needle();
			Tickmark major = scale.Tickmarks.Major;
			Tickmark medium = scale.Tickmarks.Medium;
			Tickmark minor = scale.Tickmarks.Minor;
			gauge.Font = CreateUiFont(GaugeFontSize.Medium, System.Drawing.FontStyle.Regular);
			gauge.Border.Style = new RadialBorderStyle("CircularBorder18");
			// The bar is hidden here; presets that never touch Bar.Visible leave it as the scale
			// had it.
			scale.Bar.Visible = false;
			scale.Cap.Style = new RadialCapStyle("Cap13");
			needle.Size = 0.9f;
			scale.Indicators.AddRange(new Indicator[] {
									needle});
			scale.Radius = 0.87f;
			// Start 90 with sweep -360 covers a whole turn: the end angle is 90 + (-360) = -270,
			// the same direction as 90, so the scale ends where it starts.
			scale.StartAngle = 90f;
			scale.SweepAngle = -360f;
			scale.Thickness = 0.22f;
			major.Label.Position = Position.TopOutside;
			major.Label.PositionCustom = -4f;
			major.Position = Position.TopOutside;
			// Major and medium share an offset of 0.08 while minor uses 0.1, so the minor level is
			// placed slightly differently from the other two.
			major.PositionCustom = 0.08f;
			major.Size = 0.7f;
			major.Style = new TickmarkStyle("Tickmark05_4");
			medium.Position = Position.TopOutside;
			medium.PositionCustom = 0.08f;
			medium.Size = 0.5f;
			medium.Style = new TickmarkStyle("Tickmark05_3");
			minor.Position = Position.TopOutside;
			minor.PositionCustom = 0.1f;
			minor.Size = 0.3f;
			minor.Style = new TickmarkStyle("Tickmark05_2");
		}
		
		/// <summary>
		/// Same structure as the CircularBorder06 preset but with the Larger font, radius 0.8
		/// instead of 0.62, thickness 0.2 and major tick size 0.8.
		/// </summary>
		private static void ApplyCircular15Layout(RadialGauge gauge, RadialScale scale, bool design) {
			Needle needle = new Needle();
			Tickmark major = scale.Tickmarks.Major;
			Tickmark medium = scale.Tickmarks.Medium;
			Tickmark minor = scale.Tickmarks.Minor;
			gauge.Font = CreateUiFont(GaugeFontSize.Larger, System.Drawing.FontStyle.Regular);
			gauge.Border.Style = new RadialBorderStyle("CircularBorder15");
			scale.Cap.Size = 0.2f;
			scale.Cap.Style = new RadialCapStyle("Cap14");
			scale.Cap.Visible = false;
			needle.Size = 0.9f;
			needle.Style = new NeedleStyle("ThickNeedle12");
			scale.Indicators.AddRange(new Indicator[] {
									needle});
			scale.Radius = 0.8f;
			scale.Thickness = 0.2f;
			major.Label.Position = Position.TopOutside;
			major.Label.PositionCustom = 3f;
			major.Position = Position.TopOutside;
			major.Size = 0.8f;
			major.Style = new TickmarkStyle("Tickmark02_4");
			medium.Position = Position.TopOutside;
			medium.Size = 0.5f;
			medium.Style = new TickmarkStyle("Tickmark01_2");
			minor.Position = Position.TopOutside;
			minor.Size = 0.3f;
			minor.Style = new TickmarkStyle("Tickmark02_3");
			minor.Visible = false;
		}
		
		/// <summary>
		/// Full-circle preset at radius 1; the 90/-360 angle pair is the same whole-turn span
		/// traced under CircularBorder18.
		/// </summary>
		private static void ApplyCircular03Layout(RadialGauge gauge, RadialScale scale, bool design) {
			Needle needle = new Needle();
			Tickmark major = scale.Tickmarks.Major;
			Tickmark medium = scale.Tickmarks.Medium;
			Tickmark minor = scale.Tickmarks.Minor;
			gauge.Font = CreateUiFont(GaugeFontSize.Medium, System.Drawing.FontStyle.Regular);
			gauge.Border.Style = new RadialBorderStyle("CircularBorder03");
			scale.Bar.Visible = false;
			scale.Cap.Size = 0.05f;
			scale.Cap.Style = new RadialCapStyle("Cap09");
			needle.Size = 0.9f;
			needle.Style = new NeedleStyle("Needle16");
			scale.Indicators.AddRange(new Indicator[] {
									needle});
			scale.Radius = 1f;
			scale.StartAngle = 90f;
			scale.SweepAngle = -360f;
			scale.Thickness = 0.13f;
			major.Label.Position = Position.TopOutside;
			major.Label.PositionCustom = -8f;
			major.Position = Position.TopOutside;
			major.Size = 0.4f;
			major.Style = new TickmarkStyle("Tickmark10_2");
			medium.Position = Position.TopOutside;
			medium.Size = 0.5f;
			medium.Style = new TickmarkStyle("Tickmark04_2");
			minor.Position = Position.TopOutside;
			// Minor ticks are not hidden in this preset, so they draw at the small size 0.08
			// alongside the other levels.
			minor.Size = 0.08f;
			minor.Style = new TickmarkStyle("Tickmark10_1");
		}
		
		/// <summary>
		/// Only major ticks remain visible after this preset; medium and minor are configured and
		/// then hidden.
		/// </summary>
		private static void ApplyCircular10Layout(RadialGauge gauge, RadialScale scale, bool design) {
			Needle needle = new Needle();
			Tickmark major = scale.Tickmarks.Major;
			Tickmark medium = scale.Tickmarks.Medium;
			Tickmark minor = scale.Tickmarks.Minor;
			gauge.Font = CreateUiFont(GaugeFontSize.Large, System.Drawing.FontStyle.Regular);
			gauge.Border.Style = new RadialBorderStyle("CircularBorder10");
			scale.Cap.Size = 0.05f;
			scale.Cap.Style = new RadialCapStyle("Cap09");
			scale.Cap.Visible = false;
			needle.Size = 0.9f;
			needle.Style = new NeedleStyle("ThickNeedle03");
			scale.Indicators.AddRange(new Indicator[] {
									needle});
			scale.Radius = 1f;
			scale.Thickness = 0.11f;
			major.Label.Position = Position.TopOutside;
			major.Label.PositionCustom = 5f;
			major.Position = Position.TopOutside;
			major.Size = 1f;
			major.Style = new TickmarkStyle("Tickmark01_2");
			medium.Label.Position = Position.TopOutside;
			medium.Label.PositionCustom = 5f;
			medium.Label.Visible = true;
			medium.Position = Position.TopOutside;
			medium.PositionCustom = 0.1f;
			medium.Size = 0.2f;
			medium.Style = new TickmarkStyle("Tickmark04_2");
			medium.Visible = false;
			minor.Position = Position.TopOutside;
			minor.PositionCustom = 0.1f;
			minor.Size = 0.08f;
			minor.Style = new TickmarkStyle("Tickmark10_1");
			minor.Visible = false;
		}
		
		/// <summary>
		/// Start 210 with sweep -240 ends at 210 - 240 = -30 degrees; both ends lie 120 degrees
		/// from 90, so the arc is symmetric about 90 and leaves a 120 degree gap.
		/// </summary>
		private static void ApplySemiCircular04Layout(RadialGauge gauge, RadialScale scale, bool design) {
			Needle needle = new Needle();
			Tickmark major = scale.Tickmarks.Major;
			Tickmark medium = scale.Tickmarks.Medium;
			Tickmark minor = scale.Tickmarks.Minor;
			gauge.Font = CreateUiFont(GaugeFontSize.Large, System.Drawing.FontStyle.Regular);
			gauge.Border.Style = new RadialBorderStyle("SemiCircularBorder04");
			scale.Bar.Visible = false;
			scale.Cap.Size = 0.15f;
			scale.Cap.Style = new RadialCapStyle("Cap07");
			needle.Size = 0.9f;
			scale.Indicators.AddRange(new Indicator[] {
									needle});
			scale.Radius = 0.84f;
			// The pivot is moved off the origin by -0.03 on its second coordinate; every preset
			// here that assigns a partial sweep uses this same offset.
			scale.SerializablePivot = new DravoTec.WinForms.Gauge.Internal.GfxPointF(0f, -0.03f);
			scale.StartAngle = 210f;
			scale.SweepAngle = -240f;
			scale.Thickness = 0.22f;
			// Major labels use Position.Inside with no custom offset, as in the CircularBorder19
			// preset, whereas the other presets place them TopOutside.
			major.Label.Position = Position.Inside;
			major.Position = Position.TopOutside;
			major.PositionCustom = 0.08f;
			major.Size = 0.5f;
			major.Style = new TickmarkStyle("Tickmark02_4");
			medium.Position = Position.TopOutside;
			medium.PositionCustom = 0.08f;
			medium.Size = 0.5f;
			medium.Style = new TickmarkStyle("Tickmark01_2");
			minor.Position = Position.TopOutside;
			minor.PositionCustom = 0.1f;
			minor.Size = 0.3f;
			minor.Style = new TickmarkStyle("Tickmark02_3");
		}
		
		/// <summary>
		/// Rectangular border on a radial scale: the arc uses the same 210/-240 span and pivot as
		/// SemiCircularBorder04, with radius 1 and a thin 0.07 band.
		/// </summary>
		private static void ApplyRectangular02Layout(RadialGauge gauge, RadialScale scale, bool design) {
			Needle needle = new Needle();
			Tickmark major = scale.Tickmarks.Major;
			Tickmark medium = scale.Tickmarks.Medium;
			Tickmark minor = scale.Tickmarks.Minor;
			gauge.Font = CreateUiFont(GaugeFontSize.Large, System.Drawing.FontStyle.Regular);
			gauge.Border.Style = new RadialBorderStyle("RectangularBorder02");
			scale.Bar.Visible = false;
			scale.Cap.Size = 0.18f;
			scale.Cap.Style = new RadialCapStyle("Cap16");
			needle.Size = 1f;
			needle.Style = new NeedleStyle("ThickNeedle02");
			scale.Indicators.AddRange(new Indicator[] {
									needle});
			scale.Radius = 1f;
			scale.SerializablePivot = new DravoTec.WinForms.Gauge.Internal.GfxPointF(0f, -0.03f);
			scale.StartAngle = 210f;
			scale.SweepAngle = -240f;
			scale.Thickness = 0.07f;
			major.Label.Position = Position.TopOutside;
			major.Label.PositionCustom = -10f;
			major.Position = Position.TopOutside;
			major.Size = 0.8f;
			major.Style = new TickmarkStyle("Tickmark01_4");
			medium.Position = Position.TopOutside;
			// medium.Size is not assigned, so medium ticks keep the size the scale already had.
			medium.Style = new TickmarkStyle("Tickmark01_2");
			minor.Position = Position.TopOutside;
			minor.PositionCustom = 0.1f;
			minor.Size = 0.3f;
			minor.Style = new TickmarkStyle("Tickmark02_3");
			minor.Visible = false;
		}
		
		/// <summary>
		/// Radius is not assigned in this preset, so the scale keeps its current radius while the
		/// needle is shortened to 0.7.
		/// </summary>
		private static void ApplySemiCircular07Layout(RadialGauge gauge, RadialScale scale, bool design) {
			Needle needle = new Needle();
			Tickmark major = scale.Tickmarks.Major;
			Tickmark medium = scale.Tickmarks.Medium;
			Tickmark minor = scale.Tickmarks.Minor;
			gauge.Font = CreateUiFont(GaugeFontSize.Medium, System.Drawing.FontStyle.Regular);
			gauge.Border.Style = new RadialBorderStyle("SemiCircularBorder07");
			scale.Cap.Size = 0.24f;
			scale.Cap.Style = new RadialCapStyle("Cap18");
			needle.Size = 0.7f;
			needle.Style = new NeedleStyle("ThickNeedle06");
			scale.Indicators.AddRange(new Indicator[] {
									needle});
			scale.SerializablePivot = new DravoTec.WinForms.Gauge.Internal.GfxPointF(0f, -0.03f);
			// Start 180 with sweep -180 ends at 0 degrees, a half circle whose midpoint is at 90.
			scale.StartAngle = 180f;
			scale.SweepAngle = -180f;
			scale.Thickness = 0.13f;
			major.Label.Position = Position.TopOutside;
			major.Label.PositionCustom = -5f;
			major.Position = Position.TopOutside;
			major.Size = 1f;
			major.Style = new TickmarkStyle("Tickmark02_4");
			medium.Position = Position.TopOutside;
			medium.Size = 0.6f;
			medium.Style = new TickmarkStyle("Tickmark01_2");
			minor.Position = Position.TopOutside;
			minor.Size = 0.5f;
			minor.Style = new TickmarkStyle("Tickmark02_3");
		}
		
		/// <summary>
		/// Needle05 style with the cap hidden and the bar turned off; the layout otherwise mirrors
		/// SemiCircularBorder04, including its tick offsets and sizes.
		/// </summary>
		private static void ApplyCircular19Layout(RadialGauge gauge, RadialScale scale, bool design) {
			Needle needle = new Needle();
			Tickmark major = scale.Tickmarks.Major;
			Tickmark medium = scale.Tickmarks.Medium;
			Tickmark minor = scale.Tickmarks.Minor;
			gauge.Font = CreateUiFont(GaugeFontSize.Large, System.Drawing.FontStyle.Regular);
			gauge.Border.Style = new RadialBorderStyle("CircularBorder19");
			scale.Bar.Visible = false;
			scale.Cap.Size = 0.21f;
			scale.Cap.Style = new RadialCapStyle("Cap14");
			scale.Cap.Visible = false;
			needle.Size = 0.9f;
			needle.Style = new NeedleStyle("Needle05");
			scale.Indicators.AddRange(new Indicator[] {
									needle});
			scale.Radius = 0.84f;
			scale.SerializablePivot = new DravoTec.WinForms.Gauge.Internal.GfxPointF(0f, -0.03f);
			// Start 250 with sweep -320 ends at -70 degrees; each end is 160 degrees from 90,
			// giving an arc symmetric about 90 with a 40 degree gap.
			scale.StartAngle = 250f;
			scale.SweepAngle = -320f;
			scale.Thickness = 0.22f;
			major.Label.Position = Position.Inside;
			major.Position = Position.TopOutside;
			major.PositionCustom = 0.08f;
			major.Size = 0.5f;
			major.Style = new TickmarkStyle("Tickmark02_4");
			medium.Position = Position.TopOutside;
			medium.PositionCustom = 0.08f;
			medium.Size = 0.5f;
			medium.Style = new TickmarkStyle("Tickmark01_2");
			minor.Position = Position.TopOutside;
			minor.PositionCustom = 0.1f;
			minor.Size = 0.3f;
			minor.Style = new TickmarkStyle("Tickmark02_3");
		}
		
		/// <summary>
		/// No needle style is assigned, so the needle keeps its initial style; the thickness of
		/// 0.25 is the widest band among these presets.
		/// </summary>
		private static void ApplyCircular12Layout(RadialGauge gauge, RadialScale scale, bool design) {
			Needle needle = new Needle();
			Tickmark major = scale.Tickmarks.Major;
			Tickmark medium = scale.Tickmarks.Medium;
			Tickmark minor = scale.Tickmarks.Minor;
			gauge.Font = CreateUiFont(GaugeFontSize.Medium, System.Drawing.FontStyle.Regular);
			gauge.Border.Style = new RadialBorderStyle("CircularBorder12");
			scale.Bar.Visible = false;
			scale.Cap.Size = 0.21f;
			scale.Cap.Style = new RadialCapStyle("Cap14");
			scale.Cap.Visible = false;
			needle.Size = 0.9f;
			scale.Indicators.AddRange(new Indicator[] {
									needle});
			scale.Radius = 1f;
			scale.SerializablePivot = new DravoTec.WinForms.Gauge.Internal.GfxPointF(0f, -0.03f);
			// Start 220 with sweep -260 ends at -40 degrees; each end is 130 degrees from 90,
			// leaving a 100 degree gap.
			scale.StartAngle = 220f;
			scale.SweepAngle = -260f;
			scale.Thickness = 0.25f;
			major.Label.Position = Position.TopOutside;
			major.Label.PositionCustom = 5f;
			major.Position = Position.TopOutside;
			// All three tick levels share the custom offset -0.3, so they are placed alike and
			// differ only in size (0.4, 0.2, 0.1) and style.
			major.PositionCustom = -0.3f;
			major.Size = 0.4f;
			major.Style = new TickmarkStyle("Tickmark01_3");
			medium.Position = Position.TopOutside;
			medium.PositionCustom = -0.3f;
			medium.Size = 0.2f;
			medium.Style = new TickmarkStyle("Tickmark01_3");
			minor.Position = Position.TopOutside;
			minor.PositionCustom = -0.3f;
			minor.Size = 0.1f;
			minor.Style = new TickmarkStyle("Tickmark10_1");
		}
	}
}
