/*
 * The host of the configuration panes (task pane, gadget panel, gauge type picker): it knows the
 * gadget being configured, tells the panes when the layout or the gauge changed, follows the
 * links of the task pane and names the palettes a gadget can use. The palette names are the
 * display names of the chart palettes in ChartInfo.PaletteNames (and of the gauge palettes in
 * GaugeInfo.paletteNames), solid ones first: the position of a name across both lists is the
 * index into those tables. "&&" stands for a literal "&" (menu text).
 */
namespace ValnoVo.Configuration
{
    using System;
    using System.Collections.Generic;

    internal class ConfigHost
    {
        private static readonly string[] solidPaletteNames = new string[] {
            "Default", "High Contrast", "Professional", "Earth Tones", "Modern Business", "Nature Sky",
            "Mesa", "Mocha", "Nature Adventure", "Sand && Sky", "Colorful", "Brown Sugar", "Dark Pastels" };
        private static readonly string[] gradientPaletteNames = new string[] {
            "Vivid", "Classic", "Autumn", "Oceanica", "Slate", "Snowy Pine", "Lilacs in Mist", "Rainy Day",
            "Alternate", "Simple", "Windows", "Web" };

        private GlobalInfo globalInfo;
        private bool secured;
        private EventHandler gaugeChanged;
        private EventHandler layoutChanged;
        private EventHandler objectTypeChanged;
        private Action<string> navigate;

        /// <summary>
        /// globalInfo is the gadget being configured; secured tells whether its data connection
        /// may be edited here (a signed or trusted gadget). The configuration window passes what
        /// it does when the panes change their layout, when the data page is chosen and when a
        /// task link is followed.
        /// </summary>
        public ConfigHost(GlobalInfo globalInfo, bool secured, EventHandler layoutChanged, EventHandler objectTypeChanged, Action<string> navigate)
        {
            this.globalInfo = globalInfo;
            this.secured = secured;
            this.layoutChanged = layoutChanged;
            this.objectTypeChanged = objectTypeChanged;
            this.navigate = navigate;
        }

        internal static IList<string> SolidPaletteNames
        {
            get { return solidPaletteNames; }
        }

        internal static IList<string> GradientPaletteNames
        {
            get { return gradientPaletteNames; }
        }

        /// <summary>
        /// Whether the data connection of the gadget may be edited (GadgetConfigPanel.Secured).
        /// </summary>
        internal bool IsSecured()
        {
            return secured;
        }

        /// <summary>
        /// A pane changed its layout or the gadget its size: the host lays its panes out again.
        /// </summary>
        internal void OnLayoutChanged()
        {
            if (layoutChanged != null)
                layoutChanged(this, EventArgs.Empty);
        }

        /// <summary>
        /// Whether the gadget panel shows the navigation box: only a gadget holding more than one
        /// chart has charts to step through.
        /// </summary>
        internal bool ShowsNavigation()
        {
            return globalInfo != null && globalInfo.NumCharts > 1;
        }

        internal void AddGaugeChangedHandler(EventHandler handler)
        {
            gaugeChanged += handler;
        }

        /// <summary>
        /// Gives the gauge another type (radial, vertical, horizontal, digital) and tells every
        /// pane that shows the gauge.
        /// </summary>
        internal void ChangeGaugeType(GaugeInfo gauge, GaugeType type)
        {
            if (gauge == null || gauge.gaugeType == type)
                return;
            gauge.gaugeType = type;
            gauge.CreateControl();
            gauge.Dirty = true;
            if (gaugeChanged != null)
                gaugeChanged(gauge, EventArgs.Empty);
        }

        /// <summary>
        /// The task pane followed a link: the tag names the page to show.
        /// </summary>
        internal void PushLink(string tag)
        {
            if (navigate != null)
                navigate(tag);
        }

        /// <summary>
        /// The task pane switched to the data page: the panes that depend on the kind of object
        /// configured (chart, gauge, map) are told.
        /// </summary>
        internal void ChangeObjectType(object sender, EventArgs e)
        {
            if (objectTypeChanged != null)
                objectTypeChanged(sender, e);
        }
    }
}
