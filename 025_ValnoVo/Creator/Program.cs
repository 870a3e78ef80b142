using System;
using System.Windows.Forms;
using ValnoVo.Configuration;

namespace ValnoVo
{
    /// <summary>
    /// The Creator: opens the designer on the gadget named by the command line (a presenter spec,
    /// as Out-Chart -Configure passes it, or a gadget file), or on a new gadget. With a viewer-only
    /// licence only the viewer message is shown, as for -Configure.
    /// </summary>
    internal static class Program
    {
        [STAThread]
        private static void Main(string[] args)
        {
            string licenseError = ChartLicense.EnsureLicensed(false);
            if (licenseError != null)
            {
                MessageBox.Show(licenseError, Settings.CreatorName);
                return;
            }
            if (ChartLicense.IsLicensed())
            {
                AppHelpers.ShowViewer(null);
                return;
            }
            Application.EnableVisualStyles();
            GadgetFileEntry entry = args.Length > 0 ? GadgetFileEntry.Parse(args[args.Length - 1]) : new GadgetFileEntry();
            entry.Actions |= PresenterActions.Config;
            Application.Run(new GadgetDesignerForm(entry));
        }
    }
}
