/*
 * Settings dialog that edits three persisted values: the DPI adjustment, the refresh age and the
 * preload style. The constructor describes each value as a Parameter, seeds it from the current
 * static Settings, and passes the list to the ParametersForm base through InitializeParameters.
 * When the dialog closes with OK, OnClosing copies the edited values back into Settings and saves
 * them to the registry. Any other result discards the edits.
 */
namespace ValnoVo.MobileClient
{
    using System;
    using System.Windows.Forms;
    using System.Globalization;
    using System.Collections.Generic;
    using System.ComponentModel;

    using OpenNETCF.Windows.Forms;
    using ValnoVo.Data;

    public partial class SettingsForm : ParametersForm
    {
        #region Members

        /// <summary>
        /// The order is fixed because OnClosing reads entries back by index 0, 1 and 2. Inserting
        /// or reordering parameters breaks the write-back.
        /// </summary>
        private List<Parameter> m_parameters;

        #endregion

        #region Constructors

        public SettingsForm()
        {
            InitializeComponent();

            m_parameters = new List<Parameter>();
            
            // AdjustDPI
            Parameter p = new Parameter();
            p.Name = Resources.AdjustDPI;
            p.DisplayName = p.Name;
            p.Type = typeof(float);
            // Limits the DPI adjustment to the range 0 through 1.
            p.Min = 0.0f;
            p.Max = 1.0f;
            p.ChangeValue(Settings.AdjustDPI, ParameterSource.Personalized);

            m_parameters.Add(p);

            // RefreshIfOlder
            p = new Parameter();
            p.Name = Resources.RefreshIfOlder;
            p.DisplayName = p.Name;
            p.Type = typeof(int);

            p.PredefinedItems = new List<PredefinedItem>();
            string mask = Resources.TimeMask;
            string mins = Resources.Minutes;
            // Each stored value is the listed minutes converted to seconds, so 5 minutes maps to
            // "300", which matches the Settings.RefreshIfOlder default.
            p.PredefinedItems.Add(new PredefinedItem(string.Format(mask, 1, Resources.Minute), "60"));
            p.PredefinedItems.Add(new PredefinedItem(string.Format(mask, 5, mins), "300"));
            p.PredefinedItems.Add(new PredefinedItem(string.Format(mask, 10, mins), "600"));
            p.PredefinedItems.Add(new PredefinedItem(string.Format(mask, 30, mins), "1800"));
            p.PredefinedOnly = true;
            p.ChangeValue(Settings.RefreshIfOlder, ParameterSource.Personalized);

            m_parameters.Add(p);

            // Preload
            p = new Parameter();
            p.Name = "Preload";
            p.DisplayName = p.Name;
            p.Type = typeof(int);

            p.PredefinedItems = new List<PredefinedItem>();
            // Values 0, 1 and 2 become PreloadStyle on close. That is why the current enum value
            // is passed below as an int.
            p.PredefinedItems.Add(new PredefinedItem("Never", "0"));
            p.PredefinedItems.Add(new PredefinedItem("Rotation", "1"));
            p.PredefinedItems.Add(new PredefinedItem("Rotation and Navigation", "2"));
            p.PredefinedOnly = true;
            p.ChangeValue((int)Settings.Preload, ParameterSource.Personalized);

            m_parameters.Add(p);

            InitializeParameters(m_parameters);

            // The designer title is kept for en-US, and every other UI culture gets the localized
            // title.
            if (CultureInfo.CurrentUICulture.Name != "en-US") this.Text = Resources.SettingsTitle;
        }

        #endregion
        
        #region Form overloads

        protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
        {
            base.OnClosing(e);
            // The base handler runs first. Values are written only when the dialog was accepted
            // with OK.
            if (this.DialogResult == DialogResult.OK)
            {
                Settings.AdjustDPI = (float)m_parameters[0].CurrentValue;
                Settings.RefreshIfOlder = (int)m_parameters[1].CurrentValue;
                Settings.Preload = (PreloadStyle)(int)m_parameters[2].CurrentValue;
                Settings.Save();
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                    components.Dispose();
            }
            base.Dispose(disposing);
        }

        #endregion
    }
}
