/*
 * Picks a device profile from the OEM string reported at startup and exposes its fonts, colors and
 * flags to the rest of the UI. DeviceSettingsBase declares what a profile must supply.
 * DeviceSettings.Initialize chooses the concrete subclass once and stores it in a static field
 * that every other member reads. Fonts are built lazily on first access from the profile's point
 * sizes and Settings.DPI, then cached. CustomizeForm walks a form's controls and applies the
 * profile colors and an optional font. Initialize must run before any font getter or
 * CustomizeForm.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Windows.Forms;
using Microsoft.WindowsCE.Forms;
using OpenNETCF.Drawing;
using OpenNETCF.Net;
using OpenNETCF.Windows.Forms;
using System.Globalization;
using System.Net.NetworkInformation;
using System.Media;
using ValnoVo.MobileClient;


namespace ValnoVo
{
    /// <summary>
    /// Contract for a per-device profile. Font sizes are in points, which the DeviceSettings font
    /// getters scale by Settings.DPI / 72.
    /// </summary>
    abstract class DeviceSettingsBase
    {
        public abstract string FontName {get;}
        public abstract int FontSize { get; }
        public abstract int FontMediumSize { get; }
        public abstract int FontSmallSize { get; }
        public abstract Color Background { get; }
        public abstract Color Foreground { get; }
        public abstract Color SelectedBackground { get; }
        public abstract Color SelectedForeground { get; }
        public abstract Color EditBackground { get; }
        public abstract Color EditForeground { get; }
        public abstract Color LineTop { get; }
        public abstract Color LineBottom { get; }
        public abstract Color StatusBackground { get; }
        public abstract Color StatusForeground { get; }
        public abstract Color TipBackground { get; }
        public abstract Color TipForeground { get; }
        public abstract Color TipBorder { get; }

        public abstract float MinHeight { get; }
        public abstract bool ViewScrollBar { get; }
        public abstract bool ShowHeader { get; }

        public abstract Image GetImage(string name);
            
        /// <summary>
        /// These default to false and true. DeviceSettingsES400 and DeviceSettingsMC75A each
        /// override one of them.
        /// </summary>
        public virtual bool HasAccelerometer { get { return false; } }
        public virtual bool SupportsRotatedText { get { return true; } }
    }

    static class DeviceSettings
    {
        /// <summary>
        /// Set only by Initialize. Until then it is null, so members that dereference it throw
        /// NullReferenceException.
        /// </summary>
        static DeviceSettingsBase m_instance;

        /// <summary>
        /// Each font is built on first read and then reused, so later changes to Settings.DPI do
        /// not reach a font that already exists.
        /// </summary>
        static Font g_font;
        static Font g_fontBold;
        static Font g_mediumFont;
        static Font g_smallFont;
        static Font g_fontVertical;
        static Font g_smallFontVertical;
        /// <summary>
        /// Captured by Initialize. DeviceInfo and Language are stored percent-encoded.
        /// </summary>
        static string g_deviceID;
        static string g_deviceInfo;
        static string g_language;

        public static void Initialize()
        {
            g_deviceID = NativeMethods.GetDeviceID("ValnoVo");
            string deviceInfo = NativeMethods.GetOEMInfo();
            // Only the exact strings "Motorola ES400" and "MOTOROLA MC75A" select a specialized
            // profile. Any other OEM string, including a different capitalization, goes to the
            // generic fallback below.
            switch (deviceInfo)
            {
                case "Motorola ES400":
                    m_instance = new DeviceSettingsES400();
                    break;
                case "MOTOROLA MC75A":
                    m_instance = new DeviceSettingsMC75A();
                    break;
            }

            // Percent-encoded for use inside a URI, so "Motorola ES400" becomes
            // "Motorola%20ES400".
            g_deviceInfo = Uri.EscapeDataString(deviceInfo);
            g_language = Uri.EscapeDataString(CultureInfo.CurrentCulture.Name);

            if (m_instance == null)
                m_instance = new DeviceSettingsMotorola();
        }

        public static string DeviceID
        {
            get
            {
                return g_deviceID;
            }
        }

        public static string DeviceInfo
        {
            get
            {
                return g_deviceInfo;
            }
        }

        public static string Language
        {
            get
            {
                return g_language;
            }
        }

        public static Font Font
        {
            get
            {
                if (g_font == null)
                {
                    Microsoft.WindowsCE.Forms.LogFont lf = new Microsoft.WindowsCE.Forms.LogFont();
                    // Converts points to pixels. With DPI 96 and FontSize 16, 96 * 16 / 72 =
                    // 21.33, which truncates to 21. A positive LOGFONT height is matched against
                    // the cell height, internal leading included.
                    lf.Height = (int)(Settings.DPI * m_instance.FontSize / 72);
                    lf.Quality = Microsoft.WindowsCE.Forms.LogFontQuality.ClearType;
                    lf.Weight = Microsoft.WindowsCE.Forms.LogFontWeight.Normal;
                    lf.FaceName = m_instance.FontName;
                    g_font = Compatibility.FontFromLogFont(lf);
                }
                return g_font;
            }
        }

        public static Font FontBold
        {
            get
            {
                if (g_fontBold == null)
                {
                    Microsoft.WindowsCE.Forms.LogFont lf = new Microsoft.WindowsCE.Forms.LogFont();
                    // Same height as Font, differing only in weight.
                    lf.Height = (int)(Settings.DPI * m_instance.FontSize / 72);
                    lf.Quality = Microsoft.WindowsCE.Forms.LogFontQuality.ClearType;
                    lf.Weight = Microsoft.WindowsCE.Forms.LogFontWeight.Bold;
                    lf.FaceName = m_instance.FontName;
                    g_fontBold = Compatibility.FontFromLogFont(lf);
                }
                return g_fontBold;
            }
        }

        public static Font FontMedium
        {
            get
            {
                if (g_mediumFont == null)
                {
                    Microsoft.WindowsCE.Forms.LogFont lf = new Microsoft.WindowsCE.Forms.LogFont();
                    // At DPI 96 and size 12 this gives 96 * 12 / 72 = 16 pixels.
                    lf.Height = (int)(Settings.DPI * m_instance.FontMediumSize / 72);
                    lf.Quality = Microsoft.WindowsCE.Forms.LogFontQuality.ClearType;
                    lf.Weight = Microsoft.WindowsCE.Forms.LogFontWeight.Normal;
                    lf.FaceName = m_instance.FontName;
                    g_mediumFont = Compatibility.FontFromLogFont(lf);
                }
                return g_mediumFont;
            }
        }

        public static Font FontSmall
        {
            get
            {
                if (g_smallFont == null)
                {
                    // Unlike the other fonts, this one comes straight from the point size through
                    // the Font constructor rather than a LOGFONT, so it skips the explicit DPI
                    // scaling and the ClearType quality setting.
                    g_smallFont = new Font(m_instance.FontName, m_instance.FontSmallSize, FontStyle.Regular);
                }
                return g_smallFont;
            }
        }

        public static Font FontVertical
        {
            get
            {
                if (g_fontVertical == null)
                {
                    Microsoft.WindowsCE.Forms.LogFont lf = new Microsoft.WindowsCE.Forms.LogFont();
                    lf.Height = (int)(Settings.DPI * m_instance.FontSize / 72);
                    lf.Quality = Microsoft.WindowsCE.Forms.LogFontQuality.ClearType;
                    lf.Weight = Microsoft.WindowsCE.Forms.LogFontWeight.Normal;
                    // Escapement and orientation are in tenths of a degree, so 2700 turns the
                    // baseline and glyphs 270 degrees counterclockwise.
                    lf.Escapement = 2700;
                    lf.Orientation = 2700;
                    lf.FaceName = m_instance.FontName;
                    g_fontVertical = Compatibility.FontFromLogFont(lf);
                }
                return g_fontVertical;
            }
        }

        public static Font FontSmallVertical
        {
            get
            {
                if (g_smallFontVertical == null)
                {
                    Microsoft.WindowsCE.Forms.LogFont lf = new Microsoft.WindowsCE.Forms.LogFont();
                    // Here the height is negative, so it is matched against character height
                    // without internal leading, unlike the positive cell heights above. Example:
                    // DPI 96 and size 10 give -(int)13.33 = -13.
                    lf.Height = -(int)(Settings.DPI * m_instance.FontSmallSize / 72);
                    lf.Quality = Microsoft.WindowsCE.Forms.LogFontQuality.ClearType;
                    lf.Weight = Microsoft.WindowsCE.Forms.LogFontWeight.Normal;
                    lf.Escapement = 2700;
                    lf.Orientation = 2700;
                    lf.FaceName = m_instance.FontName;
                    g_smallFontVertical = Compatibility.FontFromLogFont(lf);
                }
                return g_smallFontVertical;
            }
        }

        public static DeviceSettingsBase Instance
        {
            get
            {
                return m_instance;
            }
        }

        /// <summary>
        /// Applies profile colors, and the font when one is given, to the child controls. Panel
        /// children are skipped entirely, including their own children. Only GroupBox children are
        /// descended into. Each control is styled by the first type test it matches.
        /// </summary>
        static void CustomizeChildren(Control parent, Font font)
        {
            foreach (Control child in parent.Controls)
            {
                Panel panel = child as Panel;
                if (panel == null)
                {
                    // A null font leaves fonts unchanged while colors are still applied. A
                    // TrackBar always keeps its own font.
                    if (font != null && !(child is TrackBar))
                        child.Font = font;

                    Label label = child as Label;
                    if (label != null)
                    {
                        label.ForeColor = m_instance.Foreground;
                    }
                    else
                    {
                        TextBox edit = child as TextBox;
                        if (edit != null)
                        {
                            edit.BackColor = m_instance.EditBackground;
                            edit.ForeColor = m_instance.EditForeground;
                        }
                        else
                        {
                            CheckBox check = child as CheckBox;
                            if (check != null)
                            {
                                check.ForeColor = m_instance.Foreground;
                            }
                            else
                            {
                                // Inside namespace ValnoVo this name resolves to ValnoVo.GroupBox,
                                // a plain Control subclass. Its background is set before its
                                // children are styled.
                                GroupBox groupBox=child as GroupBox;
                                if (groupBox != null)
                                {
                                    groupBox.BackColor=m_instance.Background;
                                    CustomizeChildren(groupBox, font);
                                }
                                else
                                {
                                    // MobileComboBox is tested before ComboBox, and both receive
                                    // the edit colors.
                                    MobileComboBox combobox = child as MobileComboBox;
                                    if (combobox != null)
                                    {
                                        combobox.BackColor = m_instance.EditBackground;
                                        combobox.ForeColor = m_instance.EditForeground;
                                    }
                                    else
                                    {
                                        ComboBox combobox2 = child as ComboBox;
                                        if (combobox2 != null)
                                        {
                                            combobox2.BackColor = m_instance.EditBackground;
                                            combobox2.ForeColor = m_instance.EditForeground;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Only controls already added when this runs are styled, so call it after the form's
        /// controls exist.
        /// </summary>
        public static void CustomizeForm(Form form, Font font)
        {
            form.BackColor = m_instance.Background;
            CustomizeChildren(form, font);
        }
    }
}
