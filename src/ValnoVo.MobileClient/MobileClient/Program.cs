using System;
using System.Windows.Forms;

namespace ValnoVo.MobileClient
{
    static class Program
    {
        [STAThread]
        static void Main()
        {
            Application.AddMessageFilter(new CaptionOkButton());
            Application.Run(new MainForm());
        }
    }
}
