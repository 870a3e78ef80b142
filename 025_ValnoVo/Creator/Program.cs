using System;
using System.IO;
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
            bool cmdletItem = entry.Source != null && string.Compare(entry.Identifier, Settings.FileIdentifier, true) != 0;
            if (cmdletItem)
                entry.Source = ToGadgetFile(entry);
            GadgetDesignerForm form = new GadgetDesignerForm(entry);
            // The chart of a pipeline is a new document: Save asks where to keep it.
            if (cmdletItem)
            {
                form.FileName = null;
                File.Delete(entry.Source);
            }
            Application.Run(form);
        }

        /// <summary>
        /// A single gadget a cmdlet saved (Out-Chart -Configure: identifier Chart, Map or a gauge
        /// type), or a template, is loaded into a new gadget as the presenter loads it, and handed
        /// to the designer as a gadget file.
        /// </summary>
        private static string ToGadgetFile(GadgetFileEntry entry)
        {
            string source = entry.Source;
            entry.Source = null;
            GlobalInfo info = new GlobalInfo(entry, null);
            BaseInfo item = BaseInfo.BuildSpecific(info, entry.Identifier, info.m_currBaseInfo);
            if (item.m_control == null)
                item.CreateControl();
            info.m_currBaseInfo = item;
            if (string.Compare(Path.GetExtension(source), Settings.TemplateExtension, true) == 0)
                item.ImportTemplate(source, 0);
            else
                item.Load(source, null, entry.Name, true, true);
            string file = Path.Combine(Path.GetTempPath(), Path.GetFileNameWithoutExtension(source) + Settings.GadgetExtension);
            info.SavePGF(file);
            entry.Identifier = Settings.FileIdentifier;
            return file;
        }
    }
}
