using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Drawing;
using System.Windows.Forms;
using ValnoVo.Data;

namespace ValnoVo.Configuration.Data
{
	/// <summary>
	/// The connection page shared by the Access, OLE DB and ODBC providers of SqlServerSourceControl:
	/// one source field (file, connection string or DSN) with a helper button, and the sign-in group
	/// whose controls SqlServerSourceControl finds by name (m_groupAuthentication, m_textPassword,
	/// m_warningLabel, m_warningLink). The last choices are kept in the "DataSettings" section under
	/// the provider's name.
	/// </summary>
	internal abstract class ConnectionControlBase : UserControl, ISqlConfig
	{
		private SqlServerSourceControl m_parent;

		protected Label m_labelSource;
		protected TextBox m_textSource;
		protected Button m_buttonSource;
		private GroupBox m_groupAuthentication;
		private Label m_labelUser;
		private TextBox m_textUser;
		private Label m_labelPassword;
		private TextBox m_textPassword;
		private Label m_warningLabel;
		private LinkLabel m_warningLink;

		protected ConnectionControlBase(SqlServerSourceControl parent, string sourceLabel, string buttonText)
		{
			m_parent = parent;
			InitializeComponent(sourceLabel, buttonText);
		}

		/// <summary>The name written as the "SqlProvider" setting.</summary>
		protected abstract string ProviderName { get; }

		/// <summary>The connection string SqlDataSource opens for this source and sign-in.</summary>
		protected abstract string BuildConnectionString(string source, string user, string password);

		/// <summary>The source field's text for an existing connection string.</summary>
		protected abstract string ReadSource(string connectionString);

		/// <summary>A new connection for the connection string, to test it.</summary>
		protected abstract DbConnection CreateConnection(string connectionString);

		/// <summary>The helper button: pick a file, build a string ...</summary>
		protected abstract void OnBrowse();

		protected string UserName
		{
			get { return m_textUser.Text; }
		}

		protected string PasswordText
		{
			get { return m_textPassword.Text; }
		}

		private void TellParentValidateChanged()
		{
			if (m_parent != null)
				m_parent.UpdateWizardButtons();
		}

		public void Attach(SqlDataSource info)
		{
			if (info == null || string.IsNullOrEmpty(info.ConnectionString))
			{
				m_textSource.Text = AppHelpers.ReadUserSetting(ProviderName + "Source", string.Empty, Settings.DataSettingsName);
				m_textUser.Text = AppHelpers.ReadUserSetting(ProviderName + "User", string.Empty, Settings.DataSettingsName);
				return;
			}
			m_textSource.Text = ReadSource(info.ConnectionString);
			m_textUser.Text = info.User;
			m_textPassword.Text = info.Password;
		}

		void ISqlConfig.Apply(SqlDataSource info, Dictionary<string, string> settingsDictionary)
		{
			// The server fields belong to the SQL Server page; the connection string decides here.
			info.Server = null;
			info.Database = null;
			string user = string.IsNullOrEmpty(m_textUser.Text) ? null : m_textUser.Text;
			string password = string.IsNullOrEmpty(m_textPassword.Text) ? null : m_textPassword.Text;
			info.ConnectionString = BuildConnectionString(m_textSource.Text, user, password);
			info.User = user;
			info.Password = password;

			GadgetHelper.SetSetting(settingsDictionary, "SqlProvider", ProviderName);
			GadgetHelper.SetSetting(settingsDictionary, ProviderName + "Source", m_textSource.Text);
			// The password is never saved.
			GadgetHelper.SetSetting(settingsDictionary, ProviderName + "User", m_textUser.Text);
		}

		bool ISqlConfig.IsConfigured()
		{
			return !string.IsNullOrEmpty(m_textSource.Text);
		}

		/// <summary>
		/// Opens a connection with the composed string; a failure is shown and keeps the page.
		/// </summary>
		bool ISqlConfig.Validate()
		{
			string user = string.IsNullOrEmpty(m_textUser.Text) ? null : m_textUser.Text;
			string password = string.IsNullOrEmpty(m_textPassword.Text) ? null : m_textPassword.Text;
			try
			{
				Cursor = Cursors.WaitCursor;
				using (DbConnection connection = CreateConnection(BuildConnectionString(m_textSource.Text, user, password)))
				{
					connection.Open();
				}
				return true;
			}
			catch (Exception e)
			{
				AppHelpers.ShowError(null, m_parent, e, ProviderName + " Connection");
				return false;
			}
			finally
			{
				Cursor = Cursors.Default;
			}
		}

		Control ISqlConfig.Editor
		{
			get { return m_textSource; }
		}

		private void OnSourceChanged(object sender, EventArgs e)
		{
			TellParentValidateChanged();
		}

		private void OnButtonClick(object sender, EventArgs e)
		{
			OnBrowse();
		}

		private void InitializeComponent(string sourceLabel, string buttonText)
		{
			m_labelSource = new Label();
			m_textSource = new TextBox();
			m_buttonSource = new Button();
			m_groupAuthentication = new GroupBox();
			m_labelUser = new Label();
			m_textUser = new TextBox();
			m_labelPassword = new Label();
			m_textPassword = new TextBox();
			m_warningLabel = new Label();
			m_warningLink = new LinkLabel();
			m_groupAuthentication.SuspendLayout();
			SuspendLayout();

			m_labelSource.AutoSize = true;
			m_labelSource.Location = new Point(36, 8);
			m_labelSource.Name = "m_labelSource";
			m_labelSource.Text = sourceLabel;

			m_textSource.Location = new Point(39, 26);
			m_textSource.Name = "m_textSource";
			m_textSource.Size = new Size(250, 20);
			m_textSource.TabIndex = 10;
			m_textSource.TextChanged += new EventHandler(OnSourceChanged);

			m_buttonSource.Location = new Point(296, 24);
			m_buttonSource.Name = "m_buttonSource";
			m_buttonSource.Size = new Size(75, 23);
			m_buttonSource.TabIndex = 11;
			m_buttonSource.Text = buttonText;
			m_buttonSource.Visible = buttonText != null;
			m_buttonSource.Click += new EventHandler(OnButtonClick);

			m_labelUser.AutoSize = true;
			m_labelUser.Location = new Point(16, 26);
			m_labelUser.Name = "m_labelUser";
			m_labelUser.Text = "&User name:";

			m_textUser.Location = new Point(100, 23);
			m_textUser.Name = "m_textUser";
			m_textUser.Size = new Size(210, 20);
			m_textUser.TabIndex = 1;

			m_labelPassword.AutoSize = true;
			m_labelPassword.Location = new Point(16, 55);
			m_labelPassword.Name = "m_labelPassword";
			m_labelPassword.Text = "&Password:";

			m_textPassword.Location = new Point(100, 52);
			m_textPassword.Name = "m_textPassword";
			m_textPassword.Size = new Size(210, 20);
			m_textPassword.TabIndex = 2;
			m_textPassword.UseSystemPasswordChar = true;

			m_warningLabel.Location = new Point(16, 84);
			m_warningLabel.Name = "m_warningLabel";
			m_warningLabel.Size = new Size(300, 44);
			m_warningLabel.Visible = false;

			m_warningLink.AutoSize = true;
			m_warningLink.Location = new Point(16, 132);
			m_warningLink.Name = "m_warningLink";
			m_warningLink.TabIndex = 3;
			m_warningLink.TabStop = true;
			m_warningLink.Text = "Security settings";
			m_warningLink.Visible = false;

			m_groupAuthentication.Controls.Add(m_labelUser);
			m_groupAuthentication.Controls.Add(m_textUser);
			m_groupAuthentication.Controls.Add(m_labelPassword);
			m_groupAuthentication.Controls.Add(m_textPassword);
			m_groupAuthentication.Controls.Add(m_warningLabel);
			m_groupAuthentication.Controls.Add(m_warningLink);
			m_groupAuthentication.Location = new Point(39, 62);
			m_groupAuthentication.Name = "m_groupAuthentication";
			m_groupAuthentication.Size = new Size(332, 161);
			m_groupAuthentication.TabIndex = 12;
			m_groupAuthentication.TabStop = false;
			m_groupAuthentication.Text = "Log on to the data source";

			AutoScaleDimensions = new SizeF(6F, 13F);
			AutoScaleMode = AutoScaleMode.Font;
			Controls.Add(m_labelSource);
			Controls.Add(m_textSource);
			Controls.Add(m_buttonSource);
			Controls.Add(m_groupAuthentication);
			Size = new Size(400, 320);
			m_groupAuthentication.ResumeLayout(false);
			m_groupAuthentication.PerformLayout();
			ResumeLayout(false);
			PerformLayout();
		}
	}
}
