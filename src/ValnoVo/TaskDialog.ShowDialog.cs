/*
 * The rest of TaskDialog: its construction, the button and icon types it takes, and ShowDialog(owner),
 * which lays the settings out in a modal form (icon, main instruction, content, expandable details,
 * radio buttons, verification box, command buttons, footer) and returns the id of the button that
 * closed it.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace ValnoVo
{
	public enum TaskDialogIcon
	{
		None = 0,
		Information = 1,
		Warning = 2,
		Error = 3,
		Shield = 4,
		/// <summary>CustomMainIcon is shown instead of a stock icon.</summary>
		CustomMainIconSet = 5
	}

	/// <summary>
	/// The common buttons; each one returns its dialog-result id (OK 1, Cancel 2, Retry 4, Yes 6, No 7, Close 8).
	/// </summary>
	[Flags]
	public enum TaskDialogButtons
	{
		None = 0,
		OK = 1,
		Yes = 2,
		No = 4,
		Cancel = 8,
		Retry = 0x10,
		Close = 0x20
	}

	public class TaskDialogButton
	{
		private string m_text;
		private int m_id;

		public TaskDialogButton(string text, int id)
		{
			m_text = text;
			m_id = id;
		}

		public string Text
		{
			get { return m_text; }
			set { m_text = value; }
		}

		public int Id
		{
			get { return m_id; }
			set { m_id = value; }
		}
	}

	/// <summary>
	/// The window a TaskDialog builds when shown; disposing it releases the window.
	/// </summary>
	internal sealed class TaskDialogConfiguration : IDisposable
	{
		private Form m_form;

		internal Form Form
		{
			get { return m_form; }
			set
			{
				if (m_form != null && m_form != value) m_form.Dispose();
				m_form = value;
			}
		}

		public void Dispose()
		{
			Form = null;
		}
	}

	public partial class TaskDialog
	{
		private TaskDialogButtons m_buttons;
		private bool m_verificationChecked;
		private int m_radioButtonResult;

		public TaskDialog()
		{
			m_config = new TaskDialogConfiguration();
			m_customButtons = new List<TaskDialogButton>();
			m_radioButtons = new List<TaskDialogButton>();
		}

		public TaskDialogButtons Buttons
		{
			get { return m_buttons; }
			set { m_buttons = value; }
		}

		public int DefaultButtonId
		{
			get { return m_defaultButtonId; }
			set { m_defaultButtonId = value; }
		}

		public bool VerificationChecked
		{
			get { return m_verificationChecked; }
		}

		public int RadioButtonResult
		{
			get { return m_radioButtonResult; }
		}

		private static Icon StockIcon(TaskDialogIcon icon, Icon custom)
		{
			switch (icon)
			{
				case TaskDialogIcon.Information: return SystemIcons.Information;
				case TaskDialogIcon.Warning: return SystemIcons.Warning;
				case TaskDialogIcon.Error: return SystemIcons.Error;
				case TaskDialogIcon.Shield: return SystemIcons.Shield;
				case TaskDialogIcon.CustomMainIconSet: return custom;
				default: return null;
			}
		}

		private static Label AddLabel(Control parent, string text, Font font, int width)
		{
			Label label = new Label();
			label.AutoSize = true;
			label.MaximumSize = new Size(width, 0);
			label.Text = text;
			if (font != null) label.Font = font;
			label.Margin = new Padding(0, 0, 0, 8);
			parent.Controls.Add(label);
			return label;
		}

		public int ShowDialog(IWin32Window owner)
		{
			const int textWidth = 360;
			int result = 2;
			Form form = new Form();
			m_config.Form = form;
			form.Text = m_title ?? string.Empty;
			form.FormBorderStyle = FormBorderStyle.FixedDialog;
			form.MinimizeBox = false;
			form.MaximizeBox = false;
			form.ShowInTaskbar = false;
			form.StartPosition = owner != null ? FormStartPosition.CenterParent : FormStartPosition.CenterScreen;
			form.AutoSize = true;
			form.AutoSizeMode = AutoSizeMode.GrowAndShrink;

			TableLayoutPanel body = new TableLayoutPanel();
			body.AutoSize = true;
			body.ColumnCount = 2;
			body.Padding = new Padding(10);
			form.Controls.Add(body);

			Icon mainIcon = StockIcon(m_mainIcon, m_customMainIcon);
			PictureBox picture = new PictureBox();
			picture.Size = new Size(32, 32);
			if (mainIcon != null) picture.Image = mainIcon.ToBitmap();
			body.Controls.Add(picture, 0, 0);

			FlowLayoutPanel text = new FlowLayoutPanel();
			text.FlowDirection = FlowDirection.TopDown;
			text.AutoSize = true;
			text.WrapContents = false;
			body.Controls.Add(text, 1, 0);

			if (!string.IsNullOrEmpty(m_mainInstruction))
				AddLabel(text, m_mainInstruction, new Font(form.Font.FontFamily, form.Font.Size * 1.4f, FontStyle.Bold), textWidth);
			if (!string.IsNullOrEmpty(m_content))
				AddLabel(text, m_content, null, textWidth);

			Label expanded = null;
			if (!string.IsNullOrEmpty(m_expandedInformation))
			{
				expanded = AddLabel(text, m_expandedInformation, null, textWidth);
				expanded.Visible = false;
			}

			List<RadioButton> radios = new List<RadioButton>();
			foreach (TaskDialogButton button in m_radioButtons)
			{
				RadioButton radio = new RadioButton();
				radio.AutoSize = true;
				radio.Text = button.Text;
				radio.Tag = button.Id;
				radio.Checked = radios.Count == 0;
				text.Controls.Add(radio);
				radios.Add(radio);
			}

			FlowLayoutPanel buttons = new FlowLayoutPanel();
			buttons.FlowDirection = FlowDirection.RightToLeft;
			buttons.AutoSize = true;
			buttons.Dock = DockStyle.Fill;
			body.Controls.Add(buttons, 0, 1);
			body.SetColumnSpan(buttons, 2);

			List<KeyValuePair<string, int>> commands = new List<KeyValuePair<string, int>>();
			foreach (TaskDialogButton button in m_customButtons)
				commands.Add(new KeyValuePair<string, int>(button.Text, button.Id));
			if ((m_buttons & TaskDialogButtons.OK) != 0) commands.Add(new KeyValuePair<string, int>("OK", 1));
			if ((m_buttons & TaskDialogButtons.Yes) != 0) commands.Add(new KeyValuePair<string, int>("&Yes", 6));
			if ((m_buttons & TaskDialogButtons.No) != 0) commands.Add(new KeyValuePair<string, int>("&No", 7));
			if ((m_buttons & TaskDialogButtons.Retry) != 0) commands.Add(new KeyValuePair<string, int>("&Retry", 4));
			if ((m_buttons & TaskDialogButtons.Cancel) != 0) commands.Add(new KeyValuePair<string, int>("Cancel", 2));
			if ((m_buttons & TaskDialogButtons.Close) != 0) commands.Add(new KeyValuePair<string, int>("&Close", 8));
			if (commands.Count == 0) commands.Add(new KeyValuePair<string, int>("OK", 1));

			// RightToLeft flow: add in reverse so the first command stands leftmost.
			for (int i = commands.Count - 1; i >= 0; i--)
			{
				Button b = new Button();
				b.AutoSize = true;
				b.Text = commands[i].Key;
				int id = commands[i].Value;
				b.Click += delegate { result = id; form.Close(); };
				buttons.Controls.Add(b);
				if (id == m_defaultButtonId || (m_defaultButtonId == 0 && i == 0)) form.AcceptButton = b;
				if (id == 2) form.CancelButton = b;
			}

			if (expanded != null)
			{
				Button details = new Button();
				details.AutoSize = true;
				details.Text = m_collapsedControlText ?? "Show details";
				details.Click += delegate
				{
					expanded.Visible = !expanded.Visible;
					details.Text = expanded.Visible ? (m_expandedControlText ?? "Hide details")
						: (m_collapsedControlText ?? "Show details");
				};
				buttons.Controls.Add(details);
			}

			CheckBox verification = null;
			if (!string.IsNullOrEmpty(m_verificationText))
			{
				verification = new CheckBox();
				verification.AutoSize = true;
				verification.Text = m_verificationText;
				body.Controls.Add(verification, 0, 2);
				body.SetColumnSpan(verification, 2);
			}

			if (!string.IsNullOrEmpty(m_footer))
			{
				Label footer = new Label();
				footer.AutoSize = true;
				footer.MaximumSize = new Size(textWidth + 40, 0);
				footer.Text = m_footer;
				Icon footerIcon = StockIcon(m_footerIcon, m_customFooterIcon);
				if (footerIcon != null)
				{
					footer.Image = new Bitmap(footerIcon.ToBitmap(), 16, 16);
					footer.ImageAlign = ContentAlignment.MiddleLeft;
					footer.Padding = new Padding(20, 0, 0, 0);
				}
				body.Controls.Add(footer, 0, 3);
				body.SetColumnSpan(footer, 2);
			}

			form.HandleCreated += delegate { m_handle = form.Handle; };
			try
			{
				form.ShowDialog(owner);
			}
			finally
			{
				m_handle = IntPtr.Zero;
			}
			m_verificationChecked = verification != null && verification.Checked;
			foreach (RadioButton radio in radios)
				if (radio.Checked) m_radioButtonResult = (int)radio.Tag;
			return result;
		}
	}
}
