/*
 * A small modal box that tells the user why a data page cannot go on (a failed connection, a
 * query that returned no rows). The caller places it over the wizard and sets Font and Message
 * before ShowDialog; the OK button closes it.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel;
using DravoTec.Designer;
using DravoTec.Wizard.HelperControls;

namespace DravoTec.Wizard
{
	[ToolboxItem(false)]
	public class ErrorPopup : Form
	{
		private InfoLabel m_infoLabel;
		private Button m_buttonOk;

		public ErrorPopup()
		{
			SetStyle(ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer, true);

			this.m_infoLabel = new InfoLabel();
			this.m_buttonOk = new Button();
			this.SuspendLayout();

			this.m_infoLabel.Style = InfoLabelStyle.Error;
			this.m_infoLabel.Location = new Point(Utils.LogicalToPhysical(8), Utils.LogicalToPhysical(8));
			this.m_infoLabel.Size = new Size(Utils.LogicalToPhysical(304), Utils.LogicalToPhysical(72));
			this.m_infoLabel.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right | AnchorStyles.Bottom;

			this.m_buttonOk.Text = "OK";
			this.m_buttonOk.DialogResult = DialogResult.OK;
			this.m_buttonOk.Size = new Size(Utils.LogicalToPhysical(75), Utils.LogicalToPhysical(23));
			this.m_buttonOk.Location = new Point(Utils.LogicalToPhysical(237), Utils.LogicalToPhysical(88));
			this.m_buttonOk.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;

			this.ClientSize = new Size(Utils.LogicalToPhysical(320), Utils.LogicalToPhysical(119));
			this.Controls.Add(this.m_infoLabel);
			this.Controls.Add(this.m_buttonOk);
			this.AcceptButton = this.m_buttonOk;
			this.CancelButton = this.m_buttonOk;
			this.FormBorderStyle = FormBorderStyle.FixedDialog;
			this.ControlBox = false;
			this.ShowInTaskbar = false;
			this.StartPosition = FormStartPosition.Manual;
			this.Text = string.Empty;
			this.ResumeLayout(false);
		}

		/// <summary>The text shown next to the error sign.</summary>
		public string Message
		{
			get { return m_infoLabel.Text; }
			set { m_infoLabel.Text = value; }
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			using (Brush backgroundBrush = ShadowedForm.CreateBackgroundBrush(ClientRectangle))
				e.Graphics.FillRectangle(backgroundBrush, e.ClipRectangle);
		}
	}
}
