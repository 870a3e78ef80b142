using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using ValnoVo.Configuration;
using ValnoVo.IPC;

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
            // Out-Chart -Configure sends its spec to a running Creator over the channel named after
            // the program ("ValnoVo.Creator") and starts the program only when none serves it.
            Creator creator = Creator.Start(typeof(Program).Assembly.GetName().Name);
            creator.OpenDesigner(args.Length > 0 ? args[args.Length - 1] : null);
            Application.Run();
        }

        /// <summary>
        /// The designer on a presenter spec or gadget file, or on a new gadget (null).
        /// </summary>
        internal static GadgetDesignerForm CreateDesigner(string spec)
        {
            GadgetFileEntry entry = spec != null ? GadgetFileEntry.Parse(spec) : new GadgetFileEntry();
            entry.Actions |= PresenterActions.Config;
            bool cmdletItem = entry.Source != null && string.Compare(entry.Identifier, Settings.FileIdentifier, true) != 0;
            MemoryStream data = null;
            if (cmdletItem)
                entry.Source = ToGadgetFile(entry, out data);
            GadgetDesignerForm form = new GadgetDesignerForm(entry);
            // The chart of a pipeline is a new document: Save asks where to keep it.
            if (cmdletItem)
            {
                form.FileName = null;
                File.Delete(entry.Source);
                // The gadget file holds the chart's template, not the piped values: they come
                // from the data and text (the axis labels) sections of the cmdlet's chart.
                DravoTec.WinForms.Chart chart = form.CurrentItem.m_control as DravoTec.WinForms.Chart;
                if (data != null && chart != null)
                    chart.Import(DravoTec.WinForms.FileFormat.Binary, data);
            }
            return form;
        }

        /// <summary>
        /// A single gadget a cmdlet saved (Out-Chart -Configure: identifier Chart, Map or a gauge
        /// type), or a template, is loaded into a new gadget as the presenter loads it, and handed
        /// to the designer as a gadget file; data holds the chart's values and labels (binary).
        /// </summary>
        private static string ToGadgetFile(GadgetFileEntry entry, out MemoryStream data)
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
            data = null;
            DravoTec.WinForms.Chart chart = item.m_control as DravoTec.WinForms.Chart;
            if (chart != null)
            {
                DravoTec.WinForms.FileContents contents = chart.FileContents;
                chart.FileContents = DravoTec.WinForms.FileContents.Data | DravoTec.WinForms.FileContents.Text;
                data = new MemoryStream();
                chart.Export(DravoTec.WinForms.FileFormat.Binary, data);
                data.Position = 0;
                chart.FileContents = contents;
            }
            string file = Path.Combine(Path.GetTempPath(), Path.GetFileNameWithoutExtension(source) + Settings.GadgetExtension);
            info.SavePGF(file);
            entry.Identifier = Settings.FileIdentifier;
            return file;
        }
    }

    /// <summary>
    /// The designer windows of one Creator process and the channel that feeds them, as the
    /// presenter's: each spec received opens another designer; the process ends with its last
    /// window, or on "/Close".
    /// </summary>
    internal sealed class Creator : IIpcHandler
    {
        // Main may run more than once in a process (the tests run it in theirs); the channel is
        // registered once and serves the latest start.
        private static Creator running;
        private IpcHostForm host;
        private int count;

        internal static Creator Start(string channel)
        {
            bool register = running == null;
            Creator creator = new Creator();
            creator.host = new IpcHostForm(new IpcCallback(creator.AddDesigner));
            // Requests arrive on channel threads and are invoked on the host's thread.
            IntPtr handle = creator.host.Handle;
            running = creator;
            if (register)
                IpcChannel.RegisterService(creator, channel);
            return creator;
        }

        string IIpcHandler.OnCallback(string str)
        {
            IIpcClient client = running.host;
            if (str == Settings.CloseArgument)
            {
                client.Close();
                return null;
            }
            return client.NewChart(str);
        }

        void IIpcHandler.OnPeekMessage()
        {
        }

        internal void OpenDesigner(string spec)
        {
            GadgetDesignerForm form = Program.CreateDesigner(spec);
            count++;
            form.FormClosed += delegate
            {
                if (--count == 0)
                    AddDesigner(string.Empty);
            };
            form.Show();
        }

        /// <summary>
        /// Runs on the UI thread: an empty spec closes every window and ends the process; otherwise
        /// the spec opens a designer and the reply is empty (taken).
        /// </summary>
        private string AddDesigner(string spec)
        {
            if (string.IsNullOrEmpty(spec))
            {
                foreach (Form form in new List<Form>(Application.OpenForms.OfType<GadgetDesignerForm>()))
                    form.Close();
                host.Dispose();
                Application.ExitThread();
                return null;
            }
            try
            {
                OpenDesigner(spec);
            }
            catch (Exception e)
            {
                AppHelpers.ShowError(null, null, e, Settings.CreatorName);
            }
            return string.Empty;
        }
    }
}
