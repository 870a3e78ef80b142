using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Drawing;
using System.Windows.Forms;
using Microsoft.Win32;

namespace ValnoVo.Configuration.Data
{
	/// <summary>
	/// Lets the user tick the PowerShell snap-ins the script needs. The list holds the snap-ins
	/// registered under HKLM\Software\Microsoft\Powershell\1\PowershellSnapins (ValnoVo's own is
	/// always loaded and not listed) and the ones already chosen.
	/// </summary>
	internal class SnapinPickerDialog : Form
	{
		private const string SnapinsKey = "Software\\Microsoft\\Powershell\\1\\PowershellSnapins";

		private CheckedListBox m_list;
		private Button m_buttonOK;
		private Button m_buttonCancel;
		private Label m_label;

		public SnapinPickerDialog(StringCollection selected)
		{
			InitializeComponent();

			List<string> names = new List<string>();
			try
			{
				using (RegistryKey key = Registry.LocalMachine.OpenSubKey(SnapinsKey))
				{
					if (key != null)
					{
						foreach (string name in key.GetSubKeyNames())
						{
							if (string.Compare(name, "ValnoVo", true) != 0)
								names.Add(name);
						}
					}
				}
			}
			catch
			{
			}
			if (selected != null)
			{
				foreach (string name in selected)
				{
					if (!names.Contains(name) && string.Compare(name, "ValnoVo", true) != 0)
						names.Add(name);
				}
			}
			names.Sort(StringComparer.OrdinalIgnoreCase);
			foreach (string name in names)
				m_list.Items.Add(name, selected != null && selected.Contains(name));
		}

		/// <summary>
		/// The ticked snap-ins, after OK.
		/// </summary>
		public string[] PowerShellSnapIns
		{
			get
			{
				string[] names = new string[m_list.CheckedItems.Count];
				for (int i = 0; i < names.Length; i++)
					names[i] = (string)m_list.CheckedItems[i];
				return names;
			}
		}

		private void InitializeComponent()
		{
			m_label = new Label();
			m_list = new CheckedListBox();
			m_buttonOK = new Button();
			m_buttonCancel = new Button();
			SuspendLayout();

			m_label.Text = "Snap-ins loaded before the script runs:";

			m_list.CheckOnClick = true;
			m_list.Size = new Size(300, 184);

			CertificatePickerDialog.LayOut(this, m_label, m_list, m_buttonOK, m_buttonCancel);
			Text = "PowerShell Snap-ins";
			ResumeLayout(false);
			PerformLayout();
		}
	}
}
