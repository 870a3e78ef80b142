/*
 * Runs a stored SQL statement and hands its first result table to the chart as a DravoTec
 * DataTableProvider. The settings choose the provider: a set Server means SQL Server built from
 * Server and Database. Otherwise ConnectionString is opened through ODBC when it starts with
 * "ODBC;" and through OLE DB when it does not. LoadData opens the connection once and keeps it,
 * rebuilding only the command after Sql changes; Dispose or Close releases both. The editor shows
 * the current statement in a read-only text box.
 */
using ValnoVo;
using System;
using System.Data;
using System.Data.Common;
using System.Data.SqlClient;
using System.Data.OleDb;
using System.Data.Odbc;
using System.Drawing;
using System.Windows.Forms;

namespace ValnoVo.Data {
    /// <summary>
    /// SQL DataSource. To use it, for example, at least set Sql field to a SQL statement.
    /// </summary>
    public sealed class SqlDataSource : IDataSourceWithReader, IPersistableWrapper, IDisposable {
        private string server;
        private string database;
        private string sql;
        private string user;
        private string password;
        private string connectionString;
        private IDataSourceHost host;
        private IDataSourceEditor editor;
        /// <summary>
        /// Opened on the first LoadData and reused by every later command until Dispose.
        /// </summary>
        private DbConnection dbconn;
        /// <summary>
        /// Null until LoadData builds it. The Sql setter and Dispose reset it so the next LoadData
        /// rebuilds it.
        /// </summary>
        private DbCommand dbSelect;
        private bool ODBCConnection;   // connection string is ODBC

        /// <summary>
        /// SQL Server name. When set, a SQL Server connection is used.
        /// </summary>
        public string Server {
            get { return server; }
            set { server = value; Dispose(); }
        }

        /// <summary>
        /// Database used together with Server.
        /// </summary>
        public string Database {
            get { return database; }
            set { database = value; }
        }

        /// <summary>
        /// SQL statement to run. Assigning it discards the current command.
        /// </summary>
        public string Sql {
            get { return sql; }
            set {
                this.sql = value;
                // The next LoadData then builds a command with the new text on the connection that
                // is already open.
                DisposeCommand();
            }
        }

        /// <summary>
        /// Optional name for connection.
        /// </summary>
        public string User {
            get { return this.user; }
            set { this.user = value; }
        }
        /// <summary>
        /// Optional password for connection.
        /// </summary>
        public string Password {
            get { return this.password; }
            set { this.password = value; }
        }

        /// <summary>
        /// Generic ODBC/OLEDB connection string, used when Server is not set.
        /// A string starting with "ODBC;" is opened through ODBC, any other through OLEDB.
        /// </summary>
        public string ConnectionString
        {
            get { return connectionString; }
            set
            {
                connectionString = value;
                Dispose();
                // Computed once here so that EnsureSelectCommand and Fill can branch on the flag;
                // a null string counts as OLE DB.
                ODBCConnection = connectionString != null &&
                    connectionString.StartsWith("ODBC;", StringComparison.CurrentCultureIgnoreCase);

            }
        }

        /// <summary>
        /// Appends credentials to the string passed by reference. With no User it returns false and
        /// leaves the string unchanged. For example, User "u" without Password turns
        /// "server=s;database=d" into "server=s;database=d;User ID=u".
        /// </summary>
        private bool FillAuthentication(ref String connection) {
            if (this.user == null) {
                return false;
            }
            // The builder quotes the values, so a ';' or '=' in them stays part of the value.
            DbConnectionStringBuilder credentials = new DbConnectionStringBuilder();
            credentials["User ID"] = this.user;
            if (this.password != null) {
                credentials["password"] = this.password;
            }
            connection += ";" + credentials.ConnectionString;

            return true;
        }

        private void DisposeCommand() {
            if (dbSelect != null) {
                dbSelect.Dispose();
                dbSelect = null;
            }
        }

        /// <summary>
        /// Uses the same test order as Fill, so the adapter cast there matches the command type
        /// built here.
        /// </summary>
        private void EnsureSelectCommand() {
            string cs = connectionString;

            // Server is tested first, so a set Server takes priority over any ConnectionString.
            if (server != null) {
                if (dbconn == null) {
                    cs = String.Format("server={0};database={1}", server, database);
                    // Without a User, the SQL Server connection falls back to Windows integrated
                    // login.
                    if (!FillAuthentication(ref cs)) {
                        cs += ";Trusted_Connection=true";
                    }

                    SqlConnection sqlConnection = new SqlConnection(cs);
                    sqlConnection.Open();
                    dbconn = sqlConnection;
                }
                dbSelect = new SqlCommand(sql, (SqlConnection)dbconn);
            }
            else if (!ODBCConnection)
            {
                if (dbconn == null) {
                    // The return value is ignored: OLE DB gets credentials only when User is set,
                    // and no fallback login is added.
                    this.FillAuthentication(ref cs);
                    OleDbConnection oleDbConnection = new OleDbConnection(cs);
                    oleDbConnection.Open();
                    dbconn = oleDbConnection;
                }
                dbSelect = new OleDbCommand(sql, (OleDbConnection)dbconn);
            }
            else {
                // ODBC strings are used exactly as given; User and Password are never appended.
                if (dbconn == null) {
                    OdbcConnection odbcConnection = new OdbcConnection(cs);
                    odbcConnection.Open();
                    dbconn = odbcConnection;
                }
                dbSelect = new OdbcCommand(sql, (OdbcConnection)dbconn);
            }
        }

        /// <summary>
        /// Wraps dbSelect in the adapter type that matches the chosen provider and adds the query's
        /// result tables to ds.
        /// </summary>
        private void Fill(DataSet ds) {
            // A null DataSet skips the query, but LoadData has already opened the connection and
            // built the command by this point.
            if (ds == null) {
                return;
            }

            DbDataAdapter da;
            if (server != null) {
                da = new SqlDataAdapter((SqlCommand)dbSelect);
            }
            else if (!ODBCConnection) {
                da = new OleDbDataAdapter((OleDbCommand)dbSelect);
            }
            else {
                da = new OdbcDataAdapter((OdbcCommand)dbSelect);
            }
            da.Fill(ds);
        }



        /// <summary>
        /// Builds the command on first use or after Sql changed, then runs it into ds.
        /// </summary>
        internal void LoadData(DataSet ds) {
            if (dbSelect == null) {
                EnsureSelectCommand();
            }
            Fill(ds);
            return;
        }



        #region IDataSource Members

        IDataSourceHost IDataSource.Host {
            get { return host; }
            set { host = value; }
        }

        /// <summary>
        /// Always reports data as available, whether or not Sql is set.
        /// </summary>
        bool IDataSource.HasData { get { return true; } }

        /// <summary>
        /// Runs the query into a fresh DataSet on every call and wraps only the first table; any
        /// further result sets are dropped.
        /// </summary>
        object IDataSource.GetData(object dataBlob) {
            DataSet ds = new DataSet();
            LoadData(ds);
            return new DravoTec.WinForms.DataProviders.DataTableProvider(ds.Tables[0]);
        }

        void IDataSource.ApplyKnowledge(ref string[] rows, ref string rowTitle, ref string[] columns, ref string columnTitle) { }
        /// <summary>
        /// No drill-down is offered, which matches DrillDown returning null.
        /// </summary>
        DrillDownFlags IDataSource.DrillDownFlags {  get { return 0; } }

		object IDataSource.DrillDown(int series, Control control, ExceptionHandler handler)
        {
			return null;
        }

        /// <summary>
        /// No blob is kept, and writes are ignored.
        /// </summary>
        object IDataSource.DataBlob {
            get { return null; }
            set { }
        }

        /// <summary>
        /// The editor is created on first access and then kept, so its text box survives being
        /// removed and added again.
        /// </summary>
        IDataSourceEditor IDataSource.Editor {
            get {
                if (editor == null) {
                    editor = new SqlDataSourceEditor(this);
                }

                return editor;
            }
        }

        /// <summary>
        /// Releases the command and the connection; a later LoadData reopens them.
        /// </summary>
        void IDataSource.Close() {
            Dispose();
        }

        #endregion

        #region IDataSourceWithReader
        /// <summary>
        /// Reuses the dbSelect built by an earlier LoadData; it is null before that and after Sql
        /// is set or Dispose is called.
        /// </summary>
        object IDataSourceWithReader.CreateReader() {
            return dbSelect.ExecuteReader();
        }
        #endregion

        #region IPersistableWrapper Members

        /// <summary>
        /// The same calls read and write each field by reference under fixed keys; only the
        /// password goes through SerializeSecure.
        /// </summary>
        void IPersistableWrapper.Serialize(bool serializationRead, IPersistWrapper iPersistWrapper) {
            iPersistWrapper.Serialize("Data.Server", ref server);
            iPersistWrapper.Serialize("Data.Database", ref database);
            iPersistWrapper.Serialize("Data.SQL", ref sql);
            iPersistWrapper.Serialize("Data.User", ref user);
            iPersistWrapper.SerializeSecure("Data.Password", ref password);
            iPersistWrapper.Serialize("Data.ConnectionString", ref connectionString);
            // Assigning fields by reference skips the ConnectionString setter, so the ODBC flag is
            // worked out again here when serializationRead is false.
            if(!serializationRead) {
                ODBCConnection = connectionString != null &&
                    connectionString.StartsWith("ODBC;", StringComparison.CurrentCultureIgnoreCase);
            }
        }

        #endregion

        #region IDisposable Members

        /// <summary>
        /// The command is disposed before its connection is closed, and both are set to null so
        /// that LoadData starts over.
        /// </summary>
        public void Dispose() {
            if (dbSelect != null) {
                dbSelect.Dispose();
                dbSelect = null;
            }
            if (dbconn != null) {
                dbconn.Close();
                dbconn = null;
            }
        }

        #endregion
    }

    /// <summary>
    /// Editor page that shows the source's SQL statement for viewing only.
    /// </summary>
    internal class SqlDataSourceEditor : IDataSourceEditor {
        private SqlDataSource sqlSource;
        private TextBox sqlStatement;

        public SqlDataSourceEditor(SqlDataSource source) {
            this.sqlSource = source;
        }

        #region IDataSourceEditor Members

        string IDataSourceEditor.Title {
            get { return "SQL Statement:"; }
        }

        void IDataSourceEditor.AddControls(Control editParent, Rectangle pos) {
            // The text box is built only once and reused on every AddControls call.
            if (sqlStatement == null) {
                sqlStatement = new TextBox();
                sqlStatement.Font = new Font(Settings.FontMonospaced, 8.0f);
                sqlStatement.Anchor = AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
                sqlStatement.Multiline = true;
                sqlStatement.ScrollBars = ScrollBars.Vertical;
                sqlStatement.ReadOnly = true;
            }
            // Refreshed on every AddControls, so a Sql changed while the page was hidden is shown.
            UpdateControls2();
            sqlStatement.Location = new Point(pos.X, pos.Y + 2);
            // The height is fixed at 80 pixels and the width follows the page; the bottom, left
            // and right anchoring lets it stretch with the parent.
            sqlStatement.Size = new Size(pos.Width, 80);
            editParent.Controls.Add(sqlStatement);
        }

        void IDataSourceEditor.RemoveControls(Control editParent) {
            editParent.Controls.Remove(sqlStatement);
        }

        void IDataSourceEditor.UpdateControls() {
            UpdateControls2();
        }

        /// <summary>
        /// Depends on the text box that AddControls creates; it copies Sql into it, and Sql may be
        /// null.
        /// </summary>
        private void UpdateControls2()
        {
            sqlStatement.Text = sqlSource.Sql;
        }

        #endregion
    }
}
