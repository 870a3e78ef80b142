/*
 * Shows the source's command text in a read-only, multiline, monospaced text box inside the editor
 * area. The box is created on the first AddControls and reused afterwards, placed 2 pixels below
 * the top of bounds at full width and 80 pixels high. UpdateControls copies PrevCommands into it,
 * so it needs AddControls to have run at least once.
 */
using System.Windows.Forms;
using System.Drawing;
using ValnoVo.Data;

namespace ValnoVo.Commands
{
	class PowershellSourceEditor : IDataSourceEditor
	{
		PowershellSource pshell;

        TextBox textBox;

		public PowershellSourceEditor(PowershellSource pshell)
		{
			this.pshell = pshell;
		}

		#region IDataSourceEditor Members

		string IDataSourceEditor.Title
		{
			get { return "PowerShell Script:"; }
		}

		void IDataSourceEditor.AddControls(Control parent, Rectangle bounds)
		{
             if(textBox == null)
             {
                textBox = new TextBox();
                textBox.Font = new System.Drawing.Font(Settings.FontMonospaced, 8.0F);
                textBox.Anchor = AnchorStyles.Left | AnchorStyles.Right | AnchorStyles.Bottom;
                textBox.BackColor = System.Drawing.Color.FromArgb(0x01, 0x24, 0x56);
                textBox.ForeColor = System.Drawing.Color.White;
                textBox.Multiline = true;
                textBox.ScrollBars = ScrollBars.Vertical;
                textBox.ReadOnly = true;
             }
             textBox.Location = new Point(bounds.X, bounds.Y + 2);
             textBox.Size = new System.Drawing.Size(bounds.Width, 80);
             UpdateControls();
			 parent.Controls.Add(textBox);
		}

		void IDataSourceEditor.RemoveControls(Control parent)
		{
			// The box is kept after removal and reused by the next AddControls.
			parent.Controls.Remove(textBox);
		}

        void IDataSourceEditor.UpdateControls()
        {
            UpdateControls();
        }

        void UpdateControls()
        { 
            textBox.Text = pshell.PrevCommands;
        }

		#endregion

	}
}
