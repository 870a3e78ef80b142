/*
 * Shows a fixed, centred dialog built from a resource set loaded through the chart, with four
 * message labels, two radio choices and an OK button. OK stays disabled until either radio button
 * is clicked. Clicking OK copies whether the more-info choice is checked into MoreInfoSelected,
 * sets an OK result and closes, so callers read MoreInfoSelected once the dialog returns.
 */
using System;
using System.Windows.Forms;
using System.Drawing;

namespace DravoTec.WinForms.Internal.UI
{
	/// <summary>
	/// Summary description for Prompt.
	/// </summary>
	internal sealed class ChartPromptDialog : System.Windows.Forms.Form
	{
		private RadioButton rbMakeChart;
		private RadioButton rbMoreInfo;
		private Button btOk;
		/// <summary>
		/// Set only when OK is clicked: true when the more-info radio button was checked at that
		/// moment, otherwise left at its default false.
		/// </summary>
		public Boolean MoreInfoSelected;

		public ChartPromptDialog(Chart Chart1)
		{
			System.Resources.ResourceSet res = Chart1.LoadResourceSet("UI.DevStudioPrompt", typeof(ResourceSetOptimized));
			ResourceLookup h = new ResourceLookup(res, typeof(ChartPromptDialog));
			ControlFactory.ApplyFormProperties(h, this);
			this.FormBorderStyle = FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.ShowInTaskbar = false;
			this.StartPosition = FormStartPosition.CenterParent;
			this.SuspendLayout();
			// Labels are looked up by the keys lbMsg1 to lbMsg4, formatted with the invariant
			// culture so the key never depends on the user's locale.
			for( int i = 1 ; i <= 4 ; i++ )
				Controls.Add( ControlFactory.CreateLabel( h, String.Format( System.Globalization.CultureInfo.InvariantCulture, "lbMsg{0}", i ) ) );
			this.rbMakeChart = ControlFactory.CreateRadioButton( h, "rbShowChart" );
			this.rbMoreInfo = ControlFactory.CreateRadioButton( h, "rbMoreInfo" );
			this.btOk = ControlFactory.CreateButton( h, "" );
			this.btOk.Enabled = false;

			EventHandler CheckEnable = new EventHandler(OnEnableCheck);
			this.rbMakeChart.Click += CheckEnable;
			this.rbMoreInfo.Click += CheckEnable;
			this.btOk.Click += new EventHandler( this.btOk_Click );

			this.Controls.AddRange(new Control[] {
													 this.rbMakeChart,
													 this.rbMoreInfo,
													 this.btOk});
			this.ResumeLayout();
		}

		/// <summary>
		/// Both radio buttons share this handler, so a click on either choice enables OK, and
		/// nothing disables it again.
		/// </summary>
		private void OnEnableCheck(object sender, EventArgs e)
		{
			this.btOk.Enabled = true;
		}

		private void btOk_Click( object sender, EventArgs e )
		{
			this.MoreInfoSelected = this.rbMoreInfo.Checked;
			this.DialogResult = DialogResult.OK;
			this.Close();
		}

		#region Windows Form Designer generated code
		private void InitializeComponent()
		{
			this.SuspendLayout();
			this.ClientSize = new Size(292, 266);
			this.ControlBox = false;
			this.FormBorderStyle = FormBorderStyle.FixedDialog;
			this.Name = "DevStudioPrompt";
			this.Opacity = 0.75;
			this.ShowInTaskbar = false;
			this.ResumeLayout(false);
		}
		#endregion
	}
}
