using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using ValnoVo.IPC;

[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("ValnoVo.Tests")]

namespace ValnoVo
{
    /// <summary>
    /// The presenter process: a hidden IpcHostForm serves the channel named after the program
    /// ("ValnoVo.Presenter"); each presenter spec it receives, or the one on the command line
    /// ("/namedpipes spec", or a gadget file), opens a gadget window. A spec whose group is already
    /// shown joins that window as another chart. When a presenter runs already, the command line
    /// goes to it. The process ends with its last window, or on "/Close".
    /// </summary>
    internal static class Program
    {
        [STAThread]
        private static void Main(string[] args)
        {
            string channel = Assembly.GetEntryAssembly().GetName().Name;
            string spec = args.Length > 0 ? args[args.Length - 1] : null;
            // A presenter that runs already takes the spec (or "/Close") over its channel.
            using (SharedMemoryClient client = new SharedMemoryClient(channel))
            {
                if (client.TryMap())
                {
                    if (spec != null)
                    {
                        client.SendMessage(spec);
                        if (spec != Settings.CloseArgument)
                            client.Receive();
                    }
                    return;
                }
            }
            if (spec == Settings.CloseArgument)
                return;

            string licenseError = ChartLicense.EnsureLicensed(false);
            if (licenseError != null)
            {
                MessageBox.Show(licenseError, Settings.PresenterName);
                return;
            }
            Application.EnableVisualStyles();
            Presenter presenter = Presenter.Start(channel);
            if (spec != null)
                presenter.AddToChartHolders(spec);
            if (presenter.Count > 0 || spec == null)
                Application.Run();
        }
    }

    /// <summary>
    /// The gadget windows of one presenter process and the channel that feeds them.
    /// </summary>
    internal sealed class Presenter : IIpcHandler
    {
        private readonly List<ChartForm> chartHolders = new List<ChartForm>();
        private IpcHostForm host;

        /// <summary>
        /// Creates the hidden host window on this (UI) thread and registers the channel.
        /// </summary>
        internal static Presenter Start(string channel)
        {
            Presenter presenter = new Presenter();
            presenter.host = new IpcHostForm(new IpcCallback(presenter.AddToChartHolders));
            // Requests arrive on channel threads and are invoked on the host's thread, which needs
            // its window handle for that.
            IntPtr handle = presenter.host.Handle;
            IpcChannel.RegisterService(presenter, channel);
            return presenter;
        }

        internal int Count { get { return chartHolders.Count; } }

        internal List<ChartForm> ChartHolders { get { return chartHolders; } }

        string IIpcHandler.OnCallback(string str)
        {
            IIpcClient client = host;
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

        /// <summary>
        /// Runs on the UI thread: an empty configuration closes every window and ends the process;
        /// otherwise the spec is shown and the reply is empty (taken).
        /// </summary>
        internal string AddToChartHolders(string configuration)
        {
            if (string.IsNullOrEmpty(configuration))
            {
                foreach (ChartForm form in chartHolders.ToArray())
                    form.Close();
                host.Dispose();
                Application.ExitThread();
                return null;
            }

            try
            {
                PresenterSpec spec = PresenterSpec.Parse(configuration);
                if (!string.IsNullOrEmpty(spec.Group))
                {
                    foreach (ChartForm holder in chartHolders)
                    {
                        GlobalInfo info = holder.GetGlobalInfo();
                        if (info != null && string.Compare(info.Group, spec.Group, true) == 0)
                        {
                            info.CurrentChart = info.AddFile(spec, null);
                            holder.Activate();
                            return string.Empty;
                        }
                    }
                }

                // A gadget file (identifier "File") is loaded whole; a single gadget that a cmdlet
                // saved (identifier Chart, Map or a gauge type), or a template, is loaded into a new
                // gadget, with its window settings (size, location, floating, top-most ...), before
                // the window takes them.
                bool tool = (spec.Actions & PresenterActions.Tool) != 0;
                ChartForm chartForm;
                if (string.Compare(spec.Identifier, Settings.FileIdentifier, true) == 0)
                {
                    // A gadget file runs the data sources it holds: under the execution policy
                    // AllSigned (the default) one that no trusted publisher signed shows the trust
                    // error (unsigned, unknown publisher, changed since signed). Its Close refuses
                    // the file; Review (not for a changed file) opens it without running its data.
                    // A publisher is trusted when its certificate is in the user's Root and
                    // TrustedPublisher stores (AppHelpers.VerifySignature).
                    object signer;
                    string subject;
                    SignatureStatus status;
                    if (Settings.ExecutionPolicy == ExecutionPolicy.AllSigned && spec.Source != null
                        && (status = AppHelpers.VerifySignature(spec.Source, out signer, out subject)) != SignatureStatus.Trusted)
                    {
                        using (TrustErrorForm error = new TrustErrorForm(status, spec.Source, subject, status != SignatureStatus.Invalid))
                        {
                            error.ShowDialog();
                            if (!error.ReviewRequested)
                                return string.Empty;
                        }
                        spec.Actions |= PresenterActions.NoData;
                    }
                    if (tool)
                    {
                        chartForm = new ToolWindowForm();
                        new GlobalInfo(spec, chartForm);
                    }
                    else
                    {
                        chartForm = new ChartForm(spec);
                    }
                }
                else
                {
                    string source = spec.Source;
                    spec.Source = null;
                    GlobalInfo info = new GlobalInfo(spec, null);
                    spec.Source = source;
                    BaseInfo baseInfo = BaseInfo.BuildSpecific(info, spec.Identifier, info.m_currBaseInfo);
                    if (baseInfo.m_control == null)
                        baseInfo.CreateControl();
                    info.m_currBaseInfo = baseInfo;
                    // A template (.pgt) is imported; anything else is a gadget saved by a cmdlet.
                    if (string.Compare(Path.GetExtension(spec.Source), Settings.TemplateExtension, true) == 0)
                        baseInfo.ImportTemplate(spec.Source, 0);
                    else
                        baseInfo.Load(spec.Source, null, spec.Name, true, true);
                    chartForm = tool ? new ToolWindowForm() : new ChartForm();
                    info.AssignForm(chartForm, true, false, false);
                }
                chartHolders.Add(chartForm);
                chartForm.FormClosed += OnFormClosed;
                chartForm.Show();
            }
            catch (Exception e)
            {
                AppHelpers.ShowError(null, null, e, Settings.PresenterName);
            }
            return string.Empty;
        }

        private void OnFormClosed(object sender, FormClosedEventArgs e)
        {
            chartHolders.Remove((ChartForm)sender);
            if (chartHolders.Count == 0)
                AddToChartHolders(string.Empty);
        }
    }
}
