namespace ValnoVo
{
    using System.Drawing;
    using System.Windows.Forms;

    /// <summary>
    /// Told when the licence is a viewer licence and a template was to be configured
    /// (AppHelpers.ShowViewer): the message with the application icon and an OK button.
    /// </summary>
    internal class ViewerForm : Form
    {
        public ViewerForm()
        {
            Text = "ValnoVo";
            Icon = AppHelpers.GetMainIcon();
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MinimizeBox = false;
            MaximizeBox = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            ClientSize = new Size(380, 120);

            PictureBox picture = new PictureBox();
            picture.Location = new Point(12, 12);
            picture.Size = new Size(32, 32);
            picture.Image = SystemIcons.Information.ToBitmap();
            Controls.Add(picture);

            Label message = new Label();
            message.Location = new Point(56, 12);
            message.Size = new Size(312, 60);
            message.Text = Resources.Viewer_Message;
            Controls.Add(message);

            Button ok = new Button();
            ok.Text = "OK";
            ok.DialogResult = DialogResult.OK;
            ok.Location = new Point(293, 85);
            Controls.Add(ok);
            AcceptButton = ok;
            CancelButton = ok;
        }
    }
}
