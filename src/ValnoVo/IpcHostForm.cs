using System;
using System.Drawing;
using System.Windows.Forms;
using ValnoVo.IPC;
namespace ValnoVo
{
    /// <summary>
    /// Hidden host window that receives chart requests from other processes and forwards them to
    /// the UI thread.
    /// </summary>
    internal class IpcHostForm : ChartForm, IIpcClient
    {
        private IpcCallback addToChartHolders;

        public IpcHostForm(IpcCallback addToChartHolders)
        {
            this.addToChartHolders = addToChartHolders;
            Visible = false;
            WindowState = FormWindowState.Minimized;
            ShowInTaskbar = false;
            ControlBox = false;
            FormBorderStyle = FormBorderStyle.None;
            Size = new Size(0, 0);
        }

        protected override void OnVisibleChanged(EventArgs e)
        {
            // Any attempt to show this form is reverted at once, so it never appears on screen.
            if (Visible)
                Visible = false;
        }

        string IIpcClient.NewChart(string configuration)
        {
            // IPC calls arrive on another thread, and Invoke runs the callback on the form's UI
            // thread and waits for its result.
            return (string)Invoke(addToChartHolders, configuration);
        }

        void IIpcClient.Close()
        {
            // An empty configuration string is how Close is passed through the same callback.
            Invoke(addToChartHolders, "");
        }
    }
}
