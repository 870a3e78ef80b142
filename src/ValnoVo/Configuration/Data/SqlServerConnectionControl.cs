/*
 * Lets the user pick a SQL Server, a sign-in mode and a database, and turns those choices into a
 * SqlDataSource and saved settings. The server list comes from a single network enumeration on the
 * first drop-down. The database list comes from querying the server's sysdatabases table over a
 * connection built from the current fields. The m_databasesListed flag links the parts: filling the
 * database list sets it, edits to the server or credentials clear it, and Validate uses it to
 * choose between a live test query and a lookup in the list. Most field changes notify the parent
 * so it can refresh the wizard buttons.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Data.Sql;
using System.Data.SqlClient;
using System.Windows.Forms;
using ValnoVo.Data;

namespace ValnoVo.Configuration.Data
{
    internal class SqlServerConnectionControl : UserControl, ISqlConfig
    {
        /// <summary>
        /// Set on the first server drop-down and never cleared here, so the network enumeration
        /// runs at most once per control.
        /// </summary>
        private bool m_isBuiltOnce;
        /// <summary>
        /// True once the database list has been filled for the current server and login, even if
        /// the connection failed and the list is empty. Server, auth, user and password edits clear
        /// it.
        /// </summary>
        private bool m_databasesListed;
        /// <summary>
        /// Null when the parameterless constructor is used; TellParentValidateChanged then does
        /// nothing.
        /// </summary>
        private SqlServerSourceControl m_parent;

        private IContainer components;
        private ComboBox m_comboServerName;
        private Button m_buttonRefresh;
        private GroupBox m_groupAuthentication;
        private RadioButton m_radioWinAuth;
        private RadioButton m_radioSqlAuth;
        private Label m_labelUser;
        private TextBox m_textUser;
        private Label m_labelPassword;
        private TextBox m_textPassword;
        private ComboBox m_comboDatabase;
        private PictureBox m_pictureDatabase;
        private PictureBox m_pictureAuthentication;
        private PictureBox m_pictureServer;
        private Label m_labelDatabase;
        private Label m_labelServer;
        private LinkLabel m_warningLink;
        private Label m_warningLabel;

        public SqlServerConnectionControl()
        {
            InitializeComponent();
            // Raises CheckedChanged, so AdjustUserControls disables the user and password fields.
            // This runs inside this(), before m_parent is set, so no parent notification happens
            // yet.
            m_radioWinAuth.Checked = true;
        }

        public SqlServerConnectionControl(SqlServerSourceControl parent)
            : this()
        {
            m_parent = parent;
        }

        /// <summary>
        /// Written as the "SqlProvider" setting in Apply.
        /// </summary>
        static internal string Editor
        {
            get
            {
                return "SqlServer";
            }
        }

        private void TellParentValidateChanged()
        {
            if (m_parent != null)
            {
                m_parent.UpdateWizardButtons();
            }
        }

        private void m_comboServerName_DropDown(object sender, EventArgs e)
        {
            if (m_isBuiltOnce)
            {
                return;
            }

            // GetDataSources blocks the UI thread while it waits for servers on the network to
            // answer, so the wait cursor is shown meanwhile.
            Cursor = Cursors.WaitCursor;
            m_isBuiltOnce = true;
            // A new server list may lead to a new server, so the database list must be rebuilt on
            // its next drop-down.
            m_databasesListed = false;

            DataTable dataTable = SqlDataSourceEnumerator.Instance.GetDataSources();
            // Only the ServerName column is copied; the combo is Sorted, so the names appear in
            // alphabetical order.
            int nameIndex = dataTable.Columns.IndexOf("ServerName");

            m_comboServerName.BeginUpdate();
            ComboBox.ObjectCollection items = m_comboServerName.Items;
            foreach (DataRow row in dataTable.Rows)
            {
                items.Add(row[nameIndex].ToString());
            }
            m_comboServerName.EndUpdate();

            Cursor = Cursors.Default;
        }

        private SqlDataReader GetDsTable(string table, bool addNameEquals, SqlConnection connection)
        {
            string tableList = "select name from " + table;
            if (addNameEquals)
            {
                tableList += " where name=@name";
            }
            SqlCommand sqlCommand = new SqlCommand(tableList, connection);
            if (addNameEquals)
            {
                sqlCommand.Parameters.AddWithValue("@name", m_comboDatabase.Text);
            }
            return sqlCommand.ExecuteReader(CommandBehavior.CloseConnection);
        }

        // If throwOnErrors is false, than can return null on exception.
        private SqlDataReader GetDs(bool addNameEquals, bool throwOnErrors)
        {
            string serverName = m_comboServerName.Text;
            // No server typed means no connection is attempted. Callers treat null as "nothing to
            // show" or "not valid".
            if (string.IsNullOrEmpty(serverName))
            {
                return null;
            }

            // Example: server "SRV1" with SQL auth, user "u1" and an empty password gives
            // "server=SRV1;User ID=u1"; with Windows auth it gives
            // "server=SRV1;Trusted_Connection=true".
            string connectionString = string.Format("server={0}", serverName);
            if (m_radioSqlAuth.Checked)
            {
                SqlConnectionStringBuilder credentials = new SqlConnectionStringBuilder();
                credentials.UserID = m_textUser.Text;
                string password = m_textPassword.Text;
                if (!string.IsNullOrEmpty(password))
                {
                    credentials.Password = password;
                }
                connectionString += ";" + credentials.ConnectionString;
            }
            else
            {
                connectionString += ";Trusted_Connection=true";
            }

            try
            {
                SqlConnection connection = new SqlConnection(connectionString);
                connection.Open();
                try
                {
                    return GetDsTable("sysdatabases", addNameEquals, connection);
                }
                catch
                {
                    // Try again: "sysdatabases" sometimes changed to "sys.sysdatabases"
                    // The failed reader closed the connection (CloseConnection), so it is reopened.
                    if (connection.State != ConnectionState.Open)
                        connection.Open();
                    return GetDsTable("sys.sysdatabases", addNameEquals, connection);
                }
            }
            catch
            {
                if (throwOnErrors)
                {
                    throw;
                }
            }

            return null;
        }

        private void m_comboDatabase_DropDown(object sender, EventArgs e)
        {
            // The list is already current for this server and login, so opening the drop-down
            // again does not reconnect.
            if (m_databasesListed)
            {
                return;
            }

            this.m_comboDatabase.BeginUpdate();

            ComboBox.ObjectCollection items = m_comboDatabase.Items;
            items.Clear();
            // Errors are swallowed here, so a failed connection leaves an empty list. The flag is
            // still set below, so no retry happens until the server or credentials change.
            SqlDataReader r = GetDs(false, false);
            if (r != null)
            {
                while (r.Read())
                {
                    items.Add(r.GetString(0));
                }
                r.Close();
            }

            m_databasesListed = true;
            this.m_comboDatabase.EndUpdate();
        }

        private void ResetOptions()
        {
            m_databasesListed = false;
        }

        private void m_comboServerName_TextChanged(object sender, EventArgs e)
        {
            ResetOptions();
            TellParentValidateChanged();
        }

        private void AdjustUserControls()
        {
            bool newenabled = m_radioSqlAuth.Checked;
            m_textUser.Enabled = newenabled;
            m_textPassword.Enabled = newenabled;
            m_labelUser.Enabled = newenabled;
            m_labelPassword.Enabled = newenabled;

            ResetOptions();
            TellParentValidateChanged();
        }

        private void m_radioSqlAuth_CheckedChanged(object sender, EventArgs e)
        {
            AdjustUserControls();
        }

        private void m_radioWinAuth_CheckedChanged(object sender, EventArgs e)
        {
            AdjustUserControls();
        }

        private void m_textUser_TextChanged(object sender, EventArgs e)
        {
            ResetOptions();
            TellParentValidateChanged();
        }

        private void m_textPassword_TextChanged(object sender, EventArgs e)
        {
            // Only the flag is reset; IsConfigured does not read the password, so the wizard
            // buttons need not be rechecked.
            ResetOptions();
        }

        private void m_comboDatabase_TextChanged(object sender, EventArgs e)
        {
            // Database edits leave m_databasesListed alone, because the list depends only on the server
            // and login.
            TellParentValidateChanged();
        }

        private void m_comboDatabase_SelectedIndexChanged(object sender, EventArgs e)
        {
            TellParentValidateChanged();
        }

        // Validate combo has connect, else offer warning message box
        bool ISqlConfig.Validate()
        {
            // With no current list, the server is asked directly whether a database with this
            // exact name exists. With GetDs(true, true), null only comes back for an empty server
            // name, and connection errors reach the catch below.
            if (!m_databasesListed)
            {
                // Test query
                try
                {
                    SqlDataReader r = GetDs(true, true);
                    if (r == null)
                    {
                        return false;
                    }
                    // No row means the query ran but no database of that name exists on the
                    // server.
                    if (!r.Read())
                    {
                        r.Close();
                        Exception ex = new Exception("Failed to connect to database " + m_comboDatabase.Text);
                        AppHelpers.ShowError(null, m_parent, ex, "SQLServer Connection");
                        return false;
                    }
                    r.Close();
                }
                catch (Exception e)
                {
                    AppHelpers.ShowError(null, m_parent, e, "SQLServer Connection");
                    return false;
                }
            }
            else
            {
                string dbname = m_comboDatabase.Text;
                if (string.IsNullOrEmpty(dbname))
                {
                    return false;
                }
                bool found = false;
                // The comparison ignores case, so "Northwind" matches a listed "northwind". An
                // empty list after a failed connection always fails here.
                foreach (string dbItem in m_comboDatabase.Items)
                {
                    if (string.Compare(dbItem, dbname, true) == 0)
                    {
                        found = true;
                        break;
                    }
                }
                if (!found)
                {
                    return false;
                }
            }

            return true;
        }

        void ISqlConfig.Apply(SqlDataSource info, Dictionary<string, string> settingsDictionary)
        {
            // Clears any earlier connection string so the server, database and login fields below
            // define the connection.
            info.ConnectionString = null;
            info.Server = m_comboServerName.Text;
            info.Database = m_comboDatabase.Text;
            if (m_radioSqlAuth.Checked)
            {
                info.User = m_textUser.Text;
                string password = m_textPassword.Text;
                // An empty password leaves info.Password unchanged instead of clearing it.
                if (!string.IsNullOrEmpty(password))
                {
                    info.Password = password;
                }
            }
            else
            {
                info.User = null;
                info.Password = null;
            }

            if (settingsDictionary != null)
            {
                GadgetHelper.SetSetting(settingsDictionary, "SqlProvider", Editor);
                GadgetHelper.SetSetting(settingsDictionary, "SqlServer", m_comboServerName.Text);
                GadgetHelper.SetSetting(settingsDictionary, "SqlServerDatabase", this.m_comboDatabase.Text);
                // The password is never saved. Under Windows auth an empty user is stored, which
                // Attach reads back as Windows auth.
                GadgetHelper.SetSetting(settingsDictionary, "SqlServerUser", m_radioSqlAuth.Checked ? m_textUser.Text : string.Empty);
            }
        }

        /// <summary>
        /// With no source, restores the last saved choices from the "DataSettings" section;
        /// otherwise copies the source's fields. Each assignment raises the change handlers, which
        /// reset m_databasesListed and notify the parent.
        /// </summary>
        public void Attach(SqlDataSource info)
        {
            if (info == null)
            {
                m_comboServerName.Text = AppHelpers.ReadUserSetting("SqlServer", string.Empty, "DataSettings");
                m_comboDatabase.Text = AppHelpers.ReadUserSetting("SqlServerDatabase", string.Empty, "DataSettings");
                string userName = AppHelpers.ReadUserSetting("SqlServerUser", null, "DataSettings");
                if (string.IsNullOrEmpty(userName))
                {
                    m_radioWinAuth.Checked = true;
                }
                else
                {
                    m_radioSqlAuth.Checked = true;
                    m_textUser.Text = userName;
                }
            }
            else
            {
                m_comboServerName.Text = info.Server;
                if (string.IsNullOrEmpty(info.User))
                {
                    m_radioWinAuth.Checked = true;
                }
                else
                {
                    m_radioSqlAuth.Checked = true;
                    m_textUser.Text = info.User;
                    m_textPassword.Text = info.Password;
                }
                m_comboDatabase.Text = info.Database;
            }
        }

        /// <summary>
        /// Checks only that the fields are filled in, without connecting. The password is optional;
        /// the user name is required only for SQL auth.
        /// </summary>
        bool ISqlConfig.IsConfigured()
        {
            if (string.IsNullOrEmpty(m_comboServerName.Text))
            {
                return false;
            }
            if (m_radioSqlAuth.Checked && string.IsNullOrEmpty(m_textUser.Text))
            {
                return false;
            }
            if (string.IsNullOrEmpty(m_comboDatabase.Text))
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Returns the server combo, not the whole user control.
        /// </summary>
        Control ISqlConfig.Editor
        {
            get
            {
                return m_comboServerName;
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Creates and lays out the child controls and wires the combo, radio and text change
        /// handlers used above. Tab order runs server combo (10), refresh button (11), sign-in
        /// group (12), database combo (14).
        /// </summary>
        private void InitializeComponent()
        {
            this.m_comboServerName = new ComboBox();
            this.m_buttonRefresh = new Button();
            this.m_groupAuthentication = new GroupBox();
            this.m_radioWinAuth = new RadioButton();
            this.m_radioSqlAuth = new RadioButton();
            this.m_labelUser = new Label();
            this.m_textUser = new TextBox();
            this.m_labelPassword = new Label();
            this.m_textPassword = new TextBox();
            this.m_comboDatabase = new ComboBox();
            this.m_pictureDatabase = new PictureBox();
            this.m_pictureAuthentication = new PictureBox();
            this.m_pictureServer = new PictureBox();
            this.m_labelDatabase = new Label();
            this.m_labelServer = new Label();
            this.m_warningLink = new LinkLabel();
            this.m_warningLabel = new Label();
            this.m_groupAuthentication.SuspendLayout();
            ((ISupportInitialize)this.m_pictureDatabase).BeginInit();
            ((ISupportInitialize)this.m_pictureAuthentication).BeginInit();
            ((ISupportInitialize)this.m_pictureServer).BeginInit();
            this.SuspendLayout();
            // 
            // m_comboServerName
            // 
            this.m_comboServerName.FormattingEnabled = true;
            this.m_comboServerName.Location = new System.Drawing.Point(40, 21);
            this.m_comboServerName.Name = "m_comboServerName";
            this.m_comboServerName.Size = new System.Drawing.Size(251, 21);
            this.m_comboServerName.Sorted = true;
            this.m_comboServerName.TabIndex = 10;
            this.m_comboServerName.TextChanged += new EventHandler(this.m_comboServerName_TextChanged);
            this.m_comboServerName.DropDown += new EventHandler(this.m_comboServerName_DropDown);
            // 
            // m_buttonRefresh
            // 
            this.m_buttonRefresh.Location = new System.Drawing.Point(297, 19);
            this.m_buttonRefresh.Name = "button1";
            this.m_buttonRefresh.Size = new System.Drawing.Size(75, 23);
            this.m_buttonRefresh.TabIndex = 11;
            this.m_buttonRefresh.Text = "Refresh";
            this.m_buttonRefresh.UseVisualStyleBackColor = true;
            // 
            // m_groupAuthentication
            // 
            this.m_groupAuthentication.Controls.Add(this.m_warningLink);
            this.m_groupAuthentication.Controls.Add(this.m_warningLabel);
            this.m_groupAuthentication.Controls.Add(this.m_radioWinAuth);
            this.m_groupAuthentication.Controls.Add(this.m_radioSqlAuth);
            this.m_groupAuthentication.Controls.Add(this.m_labelUser);
            this.m_groupAuthentication.Controls.Add(this.m_textUser);
            this.m_groupAuthentication.Controls.Add(this.m_labelPassword);
            this.m_groupAuthentication.Controls.Add(this.m_textPassword);
            this.m_groupAuthentication.Location = new System.Drawing.Point(39, 62);
            this.m_groupAuthentication.Name = "m_groupAuthentication";
            this.m_groupAuthentication.Size = new System.Drawing.Size(332, 161);
            this.m_groupAuthentication.TabIndex = 12;
            this.m_groupAuthentication.TabStop = false;
            this.m_groupAuthentication.Text = "Log on to the server";
            // 
            // m_radioWinAuth
            // 
            this.m_radioWinAuth.AutoSize = true;
            this.m_radioWinAuth.Location = new System.Drawing.Point(15, 19);
            this.m_radioWinAuth.Name = "m_radioWinAuth";
            this.m_radioWinAuth.Size = new System.Drawing.Size(162, 17);
            this.m_radioWinAuth.TabIndex = 0;
            this.m_radioWinAuth.Text = "Use &Windows Authentication";
            this.m_radioWinAuth.UseVisualStyleBackColor = true;
            this.m_radioWinAuth.CheckedChanged += new EventHandler(this.m_radioWinAuth_CheckedChanged);
            // 
            // m_radioSqlAuth
            // 
            this.m_radioSqlAuth.AutoSize = true;
            this.m_radioSqlAuth.Location = new System.Drawing.Point(15, 42);
            this.m_radioSqlAuth.Name = "m_radioSqlAuth";
            this.m_radioSqlAuth.Size = new System.Drawing.Size(173, 17);
            this.m_radioSqlAuth.TabIndex = 1;
            this.m_radioSqlAuth.Text = "Use S&QL Server Authentication";
            this.m_radioSqlAuth.UseVisualStyleBackColor = true;
            this.m_radioSqlAuth.CheckedChanged += new EventHandler(this.m_radioSqlAuth_CheckedChanged);
            // 
            // m_labelUser
            // 
            this.m_labelUser.AutoSize = true;
            this.m_labelUser.Location = new System.Drawing.Point(26, 68);
            this.m_labelUser.Name = "m_labelUser";
            this.m_labelUser.Size = new System.Drawing.Size(61, 13);
            this.m_labelUser.TabIndex = 2;
            this.m_labelUser.Text = "&User name:";
            // 
            // m_textUser
            // 
            this.m_textUser.Location = new System.Drawing.Point(93, 65);
            this.m_textUser.Name = "m_textUser";
            this.m_textUser.Size = new System.Drawing.Size(158, 20);
            this.m_textUser.TabIndex = 3;
            this.m_textUser.TextChanged += new EventHandler(this.m_textUser_TextChanged);
            // 
            // m_labelPassword
            // 
            this.m_labelPassword.AutoSize = true;
            this.m_labelPassword.Location = new System.Drawing.Point(26, 94);
            this.m_labelPassword.Name = "m_labelPassword";
            this.m_labelPassword.Size = new System.Drawing.Size(56, 13);
            this.m_labelPassword.TabIndex = 4;
            this.m_labelPassword.Text = "&Password:";
            // 
            // m_textPassword
            // 
            this.m_textPassword.Location = new System.Drawing.Point(93, 91);
            this.m_textPassword.Name = "m_textPassword";
            this.m_textPassword.Size = new System.Drawing.Size(158, 20);
            this.m_textPassword.TabIndex = 5;
            this.m_textPassword.UseSystemPasswordChar = true;
            this.m_textPassword.TextChanged += new EventHandler(this.m_textPassword_TextChanged);
            // 
            // m_comboDatabase
            // 
            this.m_comboDatabase.FormattingEnabled = true;
            this.m_comboDatabase.Location = new System.Drawing.Point(42, 247);
            this.m_comboDatabase.Name = "m_comboDatabase";
            this.m_comboDatabase.Size = new System.Drawing.Size(248, 21);
            this.m_comboDatabase.Sorted = true;
            this.m_comboDatabase.TabIndex = 14;
            this.m_comboDatabase.SelectedIndexChanged += new EventHandler(this.m_comboDatabase_SelectedIndexChanged);
            this.m_comboDatabase.TextChanged += new EventHandler(this.m_comboDatabase_TextChanged);
            this.m_comboDatabase.DropDown += new EventHandler(this.m_comboDatabase_DropDown);
            // 
            // m_pictureDatabase
            // 
            this.m_pictureDatabase.Image = Resources.sqlPage_Databasename;
            this.m_pictureDatabase.Location = new System.Drawing.Point(7, 231);
            this.m_pictureDatabase.Name = "pictureBox3";
            this.m_pictureDatabase.Size = new System.Drawing.Size(24, 24);
            this.m_pictureDatabase.TabIndex = 17;
            this.m_pictureDatabase.TabStop = false;
            // 
            // m_pictureAuthentication
            // 
            this.m_pictureAuthentication.Image = Resources.sqlPage_userAuthentication;
            this.m_pictureAuthentication.Location = new System.Drawing.Point(5, 62);
            this.m_pictureAuthentication.Name = "pictureBox2";
            this.m_pictureAuthentication.Size = new System.Drawing.Size(24, 24);
            this.m_pictureAuthentication.TabIndex = 16;
            this.m_pictureAuthentication.TabStop = false;
            // 
            // m_pictureServer
            // 
            this.m_pictureServer.Image = Resources.sqlPage_serverName;
            this.m_pictureServer.Location = new System.Drawing.Point(5, 5);
            this.m_pictureServer.Name = "pictureBox1";
            this.m_pictureServer.Size = new System.Drawing.Size(24, 24);
            this.m_pictureServer.TabIndex = 15;
            this.m_pictureServer.TabStop = false;
            // 
            // m_labelDatabase
            // 
            this.m_labelDatabase.AutoSize = true;
            this.m_labelDatabase.Location = new System.Drawing.Point(39, 231);
            this.m_labelDatabase.Name = "label2";
            this.m_labelDatabase.Size = new System.Drawing.Size(87, 13);
            this.m_labelDatabase.TabIndex = 13;
            this.m_labelDatabase.Text = "Database Name:";
            // 
            // m_labelServer
            // 
            this.m_labelServer.AutoSize = true;
            this.m_labelServer.Location = new System.Drawing.Point(40, 5);
            this.m_labelServer.Name = "label1";
            this.m_labelServer.Size = new System.Drawing.Size(72, 13);
            this.m_labelServer.TabIndex = 9;
            this.m_labelServer.Text = "&Server Name:";
            // 
            // m_warningLink
            // 
            this.m_warningLink.AutoSize = true;
            this.m_warningLink.Location = new System.Drawing.Point(278, 122);
            this.m_warningLink.Name = "m_warningLink";
            this.m_warningLink.Size = new System.Drawing.Size(45, 13);
            this.m_warningLink.TabIndex = 11;
            this.m_warningLink.TabStop = true;
            this.m_warningLink.Text = "Settings";
            // 
            // m_warningLabel
            // 
            this.m_warningLabel.Location = new System.Drawing.Point(9, 122);
            this.m_warningLabel.Name = "m_warningLabel";
            this.m_warningLabel.Size = new System.Drawing.Size(263, 30);
            this.m_warningLabel.TabIndex = 10;
            this.m_warningLabel.Text = "label3";
            // 
            // SqlServerConnectionControl
            // 
            this.AccessibleName = "SqlServerInfo";
            this.AutoScaleDimensions = new System.Drawing.SizeF(6f, 13f);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Controls.Add(this.m_comboServerName);
            this.Controls.Add(this.m_buttonRefresh);
            this.Controls.Add(this.m_groupAuthentication);
            this.Controls.Add(this.m_comboDatabase);
            this.Controls.Add(this.m_pictureDatabase);
            this.Controls.Add(this.m_pictureAuthentication);
            this.Controls.Add(this.m_pictureServer);
            this.Controls.Add(this.m_labelDatabase);
            this.Controls.Add(this.m_labelServer);
            this.Name = "SqlServerInfo";
            this.Size = new System.Drawing.Size(398, 278);
            this.m_groupAuthentication.ResumeLayout(false);
            this.m_groupAuthentication.PerformLayout();
            ((ISupportInitialize)this.m_pictureDatabase).EndInit();
            ((ISupportInitialize)this.m_pictureAuthentication).EndInit();
            ((ISupportInitialize)this.m_pictureServer).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
