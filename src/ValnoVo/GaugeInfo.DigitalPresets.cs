/*
 * Holds preset styling routines for linear gauges and digital panels, a resolver that turns names
 * into gauge objects, and helper types for gauge data items and ambient colours.
 * ConfigureDigitalPanel picks one of nine digital presets by number and keeps the panel's value
 * across the change. Each linear-gauge preset creates a new indicator, hands it to the scale, and
 * sets the scale's layout and tickmarks. IPathResolver.Load maps a case-insensitive name to a new
 * indicator, inner gauge or image depending on the requested type, or to a number or string for
 * Value properties, and returns Medium on a match and Low otherwise. AmbientDisplay reads colours
 * from tables indexed by a palette index it finds once at construction, and the static constructor
 * fills the palette name list those indices refer to.
 */
using System;
using DravoTec.WinForms.Gauge;
using DravoTec.WinForms;
using DravoTec.WinForms.Internal;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Design;
using System.ComponentModel.Design;
using DravoTec.WinForms.Gauge.Primitives;
using DravoTec.WinForms.Gauge.Internal;
using DravoTec.WinForms.Adornments;
using System.Reflection;

namespace ValnoVo
{
    internal partial class GaugeInfo : BaseInfo, IPathResolver
    {
        /// <summary>
        /// Marker preset with a large bold font and the scale shrunk to 0.7, anchored at (0.46,
        /// 0.25) against the border. All three tickmark groups sit inside with an offset of -0.15.
        /// Every call creates a fresh Marker and passes it to scale.Indicators.AddRange.
        /// </summary>
        private static void StyleLinearGaugeMarker05(LinearGauge gauge, LinearScale scale, bool designMode)
        {
            Marker marker = new Marker();
            Tickmark major = scale.Tickmarks.Major;
            Tickmark medium = scale.Tickmarks.Medium;
            Tickmark minor = scale.Tickmarks.Minor;
            // Border and font are set on the gauge itself; everything after the marker setup goes
            // to the scale and its tickmark groups.
            gauge.Border.Style = new LinearBorderStyle("LinearBorder06");
            gauge.Font = CreateUiFont(GaugeFontSize.Large, FontStyle.Bold);
            marker.Size = 7f;
            marker.Style = new MarkerStyle("Marker05");
            scale.Indicators.AddRange(new Indicator[] { marker });
            scale.Layout.SerializableAnchorPoint = new GfxPointF(0.46f, 0.25f);
            scale.Layout.Target = LayoutTarget.Border;
            scale.Size = 0.7f;
            scale.Thickness = 0.07f;
            major.Label.Position = Position.Inside;
            // Labels get their own offset, -5, separate from the -0.15 tickmark offset set on the
            // next lines.
            major.Label.PositionCustom = -5f;
            major.Position = Position.Inside;
            major.PositionCustom = -0.15f;
            major.Style = new TickmarkStyle("Tickmark01_3");
            medium.Label.Position = Position.Inside;
            medium.Position = Position.Inside;
            medium.PositionCustom = -0.15f;
            medium.Style = new TickmarkStyle("Tickmark01_3");
            minor.Label.Position = Position.Inside;
            minor.Position = Position.Inside;
            minor.PositionCustom = -0.15f;
            // Only minor ticks are resized here, to 0.6; major and medium ticks keep whatever size
            // they already had.
            minor.Size = 0.6f;
            minor.Style = new TickmarkStyle("Tickmark10_1");
        }

        /// <summary>
        /// Marker preset with a medium regular font and the scale anchored at (0.5, 0.7). Unlike
        /// the Marker05 preset it leaves scale.Size unchanged, and it places tickmarks inside with
        /// a positive offset of 0.1 and major labels at 3.
        /// </summary>
        private static void StyleLinearGaugeMarker07(LinearGauge gauge, LinearScale scale, bool designMode)
        {
            Marker marker = new Marker();
            Tickmark major = scale.Tickmarks.Major;
            Tickmark medium = scale.Tickmarks.Medium;
            Tickmark minor = scale.Tickmarks.Minor;
            gauge.Border.Style = new LinearBorderStyle("LinearBorder04");
            gauge.Font = CreateUiFont(GaugeFontSize.Medium, FontStyle.Regular);
            marker.Size = 3f;
            marker.Style = new MarkerStyle("Marker07");
            scale.Indicators.AddRange(new Indicator[] { marker });
            scale.Layout.SerializableAnchorPoint = new GfxPointF(0.5f, 0.7f);
            scale.Layout.Target = LayoutTarget.Border;
            scale.Thickness = 0.07f;
            major.Label.Position = Position.Inside;
            major.Label.PositionCustom = 3f;
            major.Position = Position.Inside;
            major.PositionCustom = 0.1f;
            // Major ticks are set to 2 and minor ticks to 0.2, while medium ticks keep their
            // current size, so the three levels differ clearly in length.
            major.Size = 2f;
            major.Style = new TickmarkStyle("Tickmark04_2");
            medium.Label.Position = Position.Inside;
            medium.Position = Position.Inside;
            medium.PositionCustom = 0.1f;
            medium.Style = new TickmarkStyle("Tickmark12_3");
            minor.Label.Position = Position.Inside;
            minor.Position = Position.Inside;
            minor.PositionCustom = 0.1f;
            minor.Size = 0.2f;
            minor.Style = new TickmarkStyle("Tickmark10_1");
        }

        /// <summary>
        /// Filler preset: hides the border, centres a full-size scale (size 1, thickness 0.5) at
        /// (0.5, 0.5), and ends by hiding all tickmarks. The tickmark settings made before that
        /// last step only show if Tickmarks.Visible is set back to true.
        /// </summary>
        private static void StyleLinearGaugeFiller(LinearGauge gauge, LinearScale scale, bool designMode)
        {
            Filler filler = new Filler();
            Tickmark major = scale.Tickmarks.Major;
            Tickmark medium = scale.Tickmarks.Medium;
            Tickmark minor = scale.Tickmarks.Minor;
            gauge.Border.Style = new LinearBorderStyle("LinearBorder17");
            // The border style is assigned even though the border is hidden, so turning Visible
            // back on shows LinearBorder17 rather than the previous style.
            gauge.Border.Visible = false;
            gauge.Font = CreateUiFont(GaugeFontSize.Medium, FontStyle.Regular);
            scale.Indicators.AddRange(new Indicator[] { filler });
            scale.Layout.SerializableAnchorPoint = new GfxPointF(0.5f, 0.5f);
            scale.Layout.Target = LayoutTarget.Border;
            scale.Size = 1f;
            scale.Thickness = 0.5f;
            major.Label.Position = Position.Inside;
            major.Label.PositionCustom = 1.1f;
            // Major labels are hidden on their own as well, so they stay hidden even if the
            // tickmark collection is made visible again.
            major.Label.Visible = false;
            major.Position = Position.Inside;
            major.Size = 1.3f;
            major.Style = new TickmarkStyle("Tickmark03_1");
            medium.Label.Position = Position.Inside;
            medium.Label.PositionCustom = -5f;
            medium.Position = Position.Inside;
            medium.Style = new TickmarkStyle("Tickmark03_1");
            minor.Label.Position = Position.Inside;
            minor.Position = Position.Inside;
            minor.Size = 0.5f;
            // This runs last, after every tickmark property has been set, so the group is hidden
            // no matter what the earlier lines chose.
            scale.Tickmarks.Visible = false;
        }

        /// <summary>
        /// Applies one of the preset digital-panel looks selected by style. Only 0 to 8 map to a
        /// preset; any other style returns before the panel is touched.
        /// </summary>
        private static void ConfigureDigitalPanel(BaseGauge gauge, int style, bool designMode)
        {
            // Example: style 9 or -1 returns here before the cast, so an out-of-range style never
            // fails even when the gauge is not a DigitalPanel.
            if (style < 0 || style >= 9)
            {
                return;
            }

            // For an in-range style, a gauge that is not a DigitalPanel throws
            // InvalidCastException here, before any property is changed.
            DigitalPanel panel = (DigitalPanel) gauge;
            // The current value is read first so it can be put back after styling. If the getter
            // throws, the exception is swallowed and value stays null, so styling still goes
            // ahead.
            object value = null;
            try
            {
                value = panel.Value;
            }
            catch
            {
            }

            // Glare is switched on for every preset before the switch, and only the
            // FourteenSegments02Glare preset turns it off again inside its method. Moving this
            // line after the switch would undo that.
            panel.Border.Glare = true;
            switch (style)
            {
                case 0:
                    StyleDigitalFourteenSegments02Glow(panel, designMode);
                    break;

                case 1:
                    StyleDigitalFourteenSegments02Glare(panel, designMode);
                    break;

                case 2:
                    StyleDigitalFourteenSegments05(panel, designMode);
                    break;

                case 3:
                    StyleDigitalSevenSegments02(panel, designMode);
                    break;

                case 4:
                    StyleDigitalLed01(panel, designMode);
                    break;

                case 5:
                    StyleDigitalLed04(panel, designMode);
                    break;

                case 6:
                    StyleDigitalLed07(panel, designMode);
                    break;

                case 7:
                    StyleDigitalLed02(panel, designMode);
                    break;

                case 8:
                    StyleDigitalFourteenSegments08(panel, designMode);
                    break;
            }

            // The value captured before styling is written back afterwards. A null value, from an
            // unset panel or a failed read, is not written back, so the panel keeps whatever the
            // style step left.
            if (value != null)
            {
                panel.Value = value;
            }
        }

        /// <summary>
        /// Each digital preset method sets the same four things: off-digit transparency, character
        /// size, character style and border style. The presets differ only in the values, plus the
        /// glare change in the next method.
        /// </summary>
        private static void StyleDigitalFourteenSegments02Glow(DigitalPanel panel, bool designMode)
        {
            panel.Appearance.OffDigitTransparency = 40;
            panel.Appearance.Size = 0.9f;
            panel.Appearance.Style = new DigitalCharacterStyle("FourteenSegments02");
            panel.Border.Style = new LinearBorderStyle("LinearBorder18");
        }

        /// <summary>
        /// Same character settings as the Glow preset, but with a different border and glare turned
        /// off after ConfigureDigitalPanel has turned it on.
        /// </summary>
        private static void StyleDigitalFourteenSegments02Glare(DigitalPanel panel, bool designMode)
        {
            panel.Appearance.OffDigitTransparency = 40;
            panel.Appearance.Size = 0.9f;
            panel.Appearance.Style = new DigitalCharacterStyle("FourteenSegments02");
            panel.Border.Style = new LinearBorderStyle("LinearBorder01");
            panel.Border.Glare = false;
        }

        private static void StyleDigitalFourteenSegments05(DigitalPanel panel, bool designMode)
        {
            panel.Appearance.OffDigitTransparency = 15;
            panel.Appearance.Size = 0.9f;
            panel.Appearance.Style = new DigitalCharacterStyle("FourteenSegments05");
            panel.Border.Style = new LinearBorderStyle("LinearBorder12");
        }

        private static void StyleDigitalSevenSegments02(DigitalPanel panel, bool designMode)
        {
            panel.Appearance.OffDigitTransparency = 15;
            panel.Appearance.Size = 0.8f;
            panel.Appearance.Style = new DigitalCharacterStyle("SevenSegments02");
            panel.Border.Style = new LinearBorderStyle("LinearBorder11");
        }

        private static void StyleDigitalLed01(DigitalPanel panel, bool designMode)
        {
            panel.Appearance.OffDigitTransparency = 0;
            panel.Appearance.Size = 0.8f;
            panel.Appearance.Style = new DigitalCharacterStyle("Led01");
            panel.Border.Style = new LinearBorderStyle("LinearBorder17");
        }

        private static void StyleDigitalLed04(DigitalPanel panel, bool designMode)
        {
            panel.Appearance.OffDigitTransparency = 1;
            panel.Appearance.Size = 0.8f;
            panel.Appearance.Style = new DigitalCharacterStyle("Led04");
            panel.Border.Style = new LinearBorderStyle("LinearBorder03");
        }

        private static void StyleDigitalLed07(DigitalPanel panel, bool designMode)
        {
            panel.Appearance.OffDigitTransparency = 0;
            // Led07 is the only digital preset with character size 1; the others use 0.8 or 0.9.
            panel.Appearance.Size = 1f;
            panel.Appearance.Style = new DigitalCharacterStyle("Led07");
            panel.Border.Style = new LinearBorderStyle("LinearBorder02");
        }

        private static void StyleDigitalLed02(DigitalPanel panel, bool designMode)
        {
            panel.Appearance.OffDigitTransparency = 30;
            panel.Appearance.Size = 0.8f;
            panel.Appearance.Style = new DigitalCharacterStyle("Led02");
            panel.Border.Style = new LinearBorderStyle("LinearBorder06");
        }

        private static void StyleDigitalFourteenSegments08(DigitalPanel panel, bool designMode)
        {
            panel.Appearance.OffDigitTransparency = 20;
            panel.Appearance.Size = 0.8f;
            panel.Appearance.Style = new DigitalCharacterStyle("FourteenSegments08");
            panel.Border.Style = new LinearBorderStyle("LinearBorder04");
        }

        /// <summary>
        /// Resolves a name to an object for the requested type and stores it in result. It returns
        /// Medium when something was produced and Low otherwise. On every Low path result keeps the
        /// value it came in with, and name is never reassigned.
        /// </summary>
        LookupKind IPathResolver.Load(ref string name, Type type, string propertyName, ref object result)
        {
            // The name is lowercased once so the switch cases match case-insensitively. This uses
            // the current culture, and a null name throws NullReferenceException here whatever the
            // type.
            string lowerName = name.ToLower();
            if (type == typeof(Indicator))
            {
                switch (lowerName)
                {
                    case "needle":
                        {
                            result = new Needle();
                            return LookupKind.Medium;
                        }
                    case "marker":
                        {
                            result = new Marker();
                            return LookupKind.Medium;
                        }
                    case "filler":
                        {
                            result = new Filler();
                            return LookupKind.Medium;
                        }
                    default:
                        {
                            // For an unknown indicator name, the public static properties of
                            // FillerStyle are searched by name, ignoring case. A match builds a
                            // Filler from that property's value, with the getter invoked without a
                            // target because the property is static.
                            PropertyInfo[] properties = typeof(FillerStyle).GetProperties(BindingFlags.Static | BindingFlags.Public);
                            PropertyInfo property;
                            int index;
                            for (index = 0; index < properties.Length; index++)
                            {
                                property = properties[index];
                                if (String.Compare(property.Name, name, true) == 0)
                                {
                                    result = new Filler((FillerStyle) property.GetGetMethod().Invoke(null, null));
                                    return LookupKind.Medium;
                                }
                            }
                            // No FillerStyle property matched, so the name is not an indicator
                            // this resolver knows.
                            return LookupKind.Low;
                        }
                }
            }
            else if (type == typeof(InnerBaseGauge))
            {
                switch (lowerName)
                {
                    case "vertical":
                        {
                            result = new InnerVerticalGauge();
                            return LookupKind.Medium;
                        }
                    case "horizontal":
                        {
                            result = new InnerHorizontalGauge();
                            return LookupKind.Medium;
                        }
                    case "radial":
                        {
                            result = new InnerRadialGauge();
                            return LookupKind.Medium;
                        }
                    case "digital":
                        {
                            result = new InnerDigitalPanel();
                            return LookupKind.Medium;
                        }
                    default:
                        {
                            return LookupKind.Low;
                        }
                }
            }
            else if (type == typeof(BaseImage))
            {
                switch (lowerName)
                {
                    case "vector":
                        {
                            result = new VectorImage();
                            return LookupKind.Medium;
                        }
                    case "bitmap":
                        {
                            result = new BitmapImage();
                            return LookupKind.Medium;
                        }
                    default:
                        {
                            return LookupKind.Low;
                        }
                }
            }
            else if (type == typeof(object))
            {
                // Only property names Value or MainValue, in any case, are handled for type
                // object; any other property name falls through to the final Low.
                if (string.Compare(propertyName, "Value", true) == 0 || string.Compare(propertyName, "MainValue", true) == 0)
                {
                    double number;
                    // Example: "42.5" gives the double 42.5 and "abc" gives the string "abc", and
                    // both return Medium. No format provider is passed, so the decimal separator
                    // follows the current culture.
                    if (!double.TryParse(name, out number))
                    {
                        result = name;
                    }
                    else
                    {
                        result = number;
                    }
                    return LookupKind.Medium;
                }
            }
            // Reached for types not handled above and for object-typed properties other than Value
            // and MainValue.
            return LookupKind.Low;
        }

        internal partial class GaugeMultiData : DataItem
        {
            /// <summary>
            /// Name, data and owner go to the DataItem base; the item keeps its gauge type and
            /// starts out transparent.
            /// </summary>
            public GaugeMultiData(GaugeInfo owner, string name, object data, GaugeType type) : base(name, data, owner)
            {
                gaugeType = type;
                isTransparent = true;
            }

            public GaugeType GetGaugeType()
            {
                return gaugeType;
            }

            /// <summary>
            /// Caption, Version and GetPreferredSize all read gaugeType on each call, so changing
            /// the type here changes what they report.
            /// </summary>
            public void SetGaugeType(GaugeType type)
            {
                gaugeType = type;
            }

            /// <summary>
            /// The caption is the GaugeType member name, so it follows the enum's spelling.
            /// </summary>
            public override string Caption
            {
                get { return gaugeType.ToString(); }
            }

            /// <summary>
            /// Version reports the value GetDefaultPadding gives for the current gauge type.
            /// </summary>
            public override int Version
            {
                get { return GaugeInfo.GetDefaultPadding(gaugeType); }
            }

            /// <summary>
            /// The preferred size comes from the predefined size table for this gauge type, not
            /// from the data.
            /// </summary>
            public override Size GetPreferredSize(PredefinedSize size)
            {
                return GaugeInfo.GetPredefinedSizeFor(size, gaugeType);
            }
        }

        internal partial class AmbientDisplay : IAmbientDisplay
        {
            /// <summary>
            /// The palette index is looked up once here; later palette changes on the gauge are not
            /// picked up by this instance.
            /// </summary>
            internal AmbientDisplay(BaseGauge gauge)
            {
                this.gauge = gauge;
                paletteIndex = GaugeInfo.FindPaletteIndex(gauge);
                // A palette not in the list gives -1, which falls back to the first entry of the
                // colour tables.
                if (paletteIndex < 0)
                    paletteIndex = 0;
            }

            Font IAmbientDisplay.AmbientFont
            {
                // The font is read from the gauge on every access, so it follows later font
                // changes.
                get { return gauge.Font; }
            }

            /// <summary>
            /// Most elements are looked up in per-palette tables using paletteIndex, which the
            /// constructor keeps at 0 or above.
            /// </summary>
            System.Drawing.Color IAmbientDisplay.GetElementColor(ElementColor element)
            {
                switch (element)
                {
                    case ElementColor.Axis:
                        {
                            // The colour tables are all indexed by the same palette index, one
                            // entry per name in paletteNames.
                            return GaugeInfo.PaletteColors[
                                this.paletteIndex];
                        }
                    case ElementColor.DataColorAlt:
                        {
                            return alternateColors[
                                this.paletteIndex];
                        }
                    // These four data colour kinds return black for every palette; they do not
                    // read any table.
                    case ElementColor.DataColor:
                    case ElementColor.DataColor3DSideBright:
                    case ElementColor.DataColor3DSideDark:
                    case ElementColor.DataColorShade25:
                        {
                            return Color.Black;
                        }
                    case ElementColor.Text:
                        {
                            return textColors[
                                this.paletteIndex];
                        }
                    case ElementColor.Background:
                        {
                            return backgroundColors[
                                this.paletteIndex];
                        }
                    case ElementColor.Border:
                        {
                            return borderColors[
                                this.paletteIndex];
                        }
                    // Any element not listed above also gets black.
                    default:
                        {
                            return Color.Black;
                        }
                }
            }

            /// <summary>
            /// Values pass through unchanged; no conversion from logical to physical units is made.
            /// </summary>
            int IAmbientDisplay.LogicalToPhysical(int value)
            {
                return value;
            }

            /// <summary>
            /// Layout, repaint and context-menu requests from the host have no effect here; each
            /// call returns at once.
            /// </summary>
            void IAmbientDisplay.RecalcLayout()
            {
            }

            void IAmbientDisplay.Repaint()
            {
            }

            void IAmbientDisplay.ShowContextMenu(Point point, IUIObject obj, bool keyboard)
            {
            }
        }

        /// <summary>
        /// The static constructor runs once, before any static member of GaugeInfo is first used,
        /// so paletteNames is filled before the palette lookup and the colour tables need it.
        /// </summary>
        static GaugeInfo()
        {
            // The 25 names take positions 0 to 24, and each position is the index into the colour
            // tables. Example: Mesa is at position 6. Inserting or reordering names shifts every
            // later index, so the colour tables have to change in step.
            String[] names = new String[] { "BlackForest", "HighContrast", "Professional", "EarthTones", "ModernBusiness", "NatureSky", "Mesa", "BrownSugar", "NatureAdventure", "SandAndSky", "Colorful", "BrownSugar", "DarkPastels", "Vivid", "Classic", "Autumn", "Oceanica", "Slate", "SnowyPine", "LilacsInMist", "RainyDay", "Alternate", "Simple", "Windows", "DravoTec6" };
            paletteNames = names;
        }

    }
}
