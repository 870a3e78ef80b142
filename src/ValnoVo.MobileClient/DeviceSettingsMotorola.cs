/*
 * Default device profile. It is used for any OEM string Initialize does not recognize and is the
 * base of the ES400 and MC75A profiles. Every member returns a fixed value: the Tahoma family at
 * 16, 12 and 10 points, fixed RGB colors, no scroll bar and a shown header. Images are looked up
 * by name in the YellowResources set.
 */
using System.Drawing;
using ValnoVo.MobileClient;

namespace ValnoVo
{
    class DeviceSettingsMotorola : DeviceSettingsBase
    {
        public override string FontName
        {
            get { return "Tahoma"; }
        }

        /// <summary>
        /// At 96 DPI the LOGFONT-based getters in DeviceSettings turn 16 and 12 points into heights
        /// of 21 and 16 pixels.
        /// </summary>
        public override int FontSize
        {
            get { return 16; }
        }

        public override int FontMediumSize
        {
            get { return 12; }
        }

        public override int FontSmallSize
        {
            get { return 10; }
        }

        public override Color Background
        {
            get { return Color.FromArgb(49, 48, 49); }
        }

        public override Color Foreground
        {
            get { return Color.White; }
        }

        /// <summary>
        /// Same color value as StatusBackground.
        /// </summary>
        public override Color SelectedBackground
        {
            get { return Color.FromArgb(247, 190, 74); }
        }

        public override Color SelectedForeground
        {
            get { return Color.Black; }
        }

        public override Color EditBackground
        {
            get { return Color.FromArgb(74, 77, 74); }
        }

        public override Color EditForeground
        {
            get { return Color.White; }
        }

        public override Color LineTop
        {
            get { return Color.Black; }
        }

        public override Color LineBottom
        {
            get { return Color.FromArgb(99, 101, 99); }
        }

        public override Color StatusBackground
        {
            get { return Color.FromArgb(247, 190, 74); }
        }

        public override Color StatusForeground
        {
            get { return Color.Black; }
        }

        public override Color TipBackground
        {
            get { return Color.Black; }
        }

        public override Color TipForeground
        {
            get { return Color.White; }
        }

        public override Color TipBorder
        {
            get { return Color.White; }
        }

        public override float MinHeight
        {
            get { return 0.47f; }
        }

        public override bool ViewScrollBar
        {
            get { return false; }
        }

        public override bool ShowHeader
        {
            get { return true; }
        }

        public override Image GetImage(string name)
        {
            // ResourceManager.GetObject returns null for an unknown name, and the cast passes that
            // null through, so callers must handle a missing image.
            return (Image)YellowResources.ResourceManager.GetObject(name, YellowResources.Culture);
        }
    }
}
