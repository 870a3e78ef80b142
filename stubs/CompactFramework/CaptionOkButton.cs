// Stands in for the caption "ok" button of the .NET Compact Framework (Windows Mobile): a dialog
// whose control box shows closes from its caption with DialogResult.OK, where the desktop would
// close it with Cancel. On the desktop the caption's close request (WM_CLOSE from the window
// manager) takes that part. Compiled into ValnoVo.MobileClient; Main installs it.
using System.Windows.Forms;

namespace ValnoVo.MobileClient
{
    internal sealed class CaptionOkButton : IMessageFilter
    {
        private const int WM_CLOSE = 0x0010;

        public bool PreFilterMessage(ref Message m)
        {
            if (m.Msg != WM_CLOSE)
                return false;
            Form form = Control.FromHandle(m.HWnd) as Form;
            // Only a close request not already answered by the form (as its Cancel menu does).
            if (form == null || !form.Modal || !form.ControlBox || form.DialogResult != DialogResult.None)
                return false;
            form.DialogResult = DialogResult.OK;
            return true;
        }
    }
}
