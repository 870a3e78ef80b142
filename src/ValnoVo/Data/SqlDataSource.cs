/*
 * Wraps one SQL query as a data source: it picks SQL Server, ODBC or OLE DB from its settings,
 * opens and caches one connection and one command, and fills a DataSet whose first table is handed
 * out through a DataTableProvider. Setting Server or ConnectionString closes the cached connection
 * and command, while setting Sql drops only the command; the next LoadData rebuilds whatever is
 * missing. CreateReader runs the command a prior load left in place. The password is persisted
 * through SerializeSecure, and SqlDataSourceEditor shows the current SQL read-only.
 */
using System;
using System.Data;
using System.Data.Common;
using System.Data.Odbc;
using System.Data.SqlClient;
using System.Windows.Forms;
using System.Drawing;
using DravoTec.WinForms.DataProviders;
using System.Data.OleDb;

namespace ValnoVo.Data
{
	public sealed class SqlDataSource : IDataSourceWithReader, IPersistableWrapper, IDisposable
	{
		#region Constructors

		public SqlDataSource()
		{
		}

		#endregion

		#region Properties

		public string Server {
			get { return server; }
			// Dispose drops both command and connection, so the next load connects to the new
			// server; changing Database, User or Password leaves any open connection in use.
			set { server = value; Dispose(); }
		}

		public string Database {
			get { return database; }
			set { database = value; }
		}

		public string Sql {
			get { return sql; }
			set { 
				sql = value;				
				// Only the command is dropped; the cached connection stays open and is reused by
				// the next OpenConnection.
				DisposeCommand();
			}
		}

		public string User {
			get { return user; }
			set { user = value; }
		}

		public string Password {
			get { return password; }
			set { password = value; }
		}

		public string ConnectionString {
			get { return connectionString; }
			set { 
				connectionString = value;
				// The old connection is closed before the ODBC flag is recomputed for the new
				// string.
				Dispose();
				CheckODBC();
			}
		}

		#endregion

		#region Members

		string	server;
		string	database;
		string	sql;
		string	user;
		string	password;
		string	connectionString;
		IDataSourceHost	host;
		IDataSourceEditor	editor;
		private DbConnection connection;
		private DbCommand command;
		private bool isODBC;

		#endregion

		#region Methods	
		
		private void CheckODBC()
		{
			// For example "odbc;DSN=x" sets the flag, since the prefix test ignores case.
			isODBC = connectionString != null && connectionString.StartsWith("ODBC;", StringComparison.CurrentCultureIgnoreCase);
		}

		/// <summary>
		/// Returns false and leaves the string unchanged when no user is set; otherwise appends
		/// User ID, plus password if set, and returns true.
		/// </summary>
		private bool ComposeConnectionString(ref string connectionString)
		{
			if (user == null)
				return false;

			// The builder quotes the values, so a ';' or '=' in them stays part of the value.
			DbConnectionStringBuilder credentials = new DbConnectionStringBuilder();
			credentials["User ID"] = user;

			if (password != null)
				credentials["password"] = password;
			connectionString += ";" + credentials.ConnectionString;

			return true;
		}

		void DisposeCommand()
		{
			if (command != null)
			{
				command.Dispose();
				command = null;
			}
		}

		void OpenConnection()
		{			
			string connectionString = this.connectionString;
			// Server wins over ConnectionString: when it is set, the SQL Server connection is
			// built from Server and Database alone.
			if (server != null)
			{
				if (this.connection == null)
				{
					SqlConnection	sqlConnection;

					// With server "db1", database "sales" and no user, this ends as
					// "server=db1;database=sales;Trusted_Connection=true".
					connectionString = string.Format("server={0};database={1}", server, database);

					if (!ComposeConnectionString(ref connectionString))
						connectionString += ";Trusted_Connection=true";

					sqlConnection = new SqlConnection(connectionString);
					sqlConnection.Open();
					this.connection = sqlConnection;
				}

				// The cast relies on the cached connection being a SqlConnection, which holds
				// because setting Server or ConnectionString discards it.
				command = new SqlCommand(sql, (SqlConnection)this.connection);
				return;
			}
		
			if (isODBC)
			{
				if (this.connection == null)
				{
					OdbcConnection	odbcConnection;

					// "ODBC;" only marks the string as ODBC; the driver manager gets what follows, with
					// User and Password as UID/PWD when a user is set.
					OdbcConnectionStringBuilder builder = new OdbcConnectionStringBuilder(connectionString.Substring("ODBC;".Length));
					if (user != null)
					{
						builder["UID"] = user;
						if (password != null)
							builder["PWD"] = password;
					}
					odbcConnection = new OdbcConnection(builder.ConnectionString);
					odbcConnection.Open();
					this.connection = odbcConnection;
				}

				command = new OdbcCommand(sql, (OdbcConnection)this.connection);
				return;
			}

			{
				if (this.connection == null)
				{
					OleDbConnection	oleDbConnection;

					// The result is ignored here: without a user the connection string is passed
					// to OLE DB unchanged.
					ComposeConnectionString(ref connectionString);

					oleDbConnection = new OleDbConnection(connectionString);
					oleDbConnection.Open();
					this.connection = oleDbConnection;
				}

				command = new OleDbCommand(sql, (OleDbConnection)this.connection);
			}
		}

		void UseSql(DataSet data)
		{
			DbDataAdapter	adapter = null;

			if (data == null)
				return;
			
			// The same test order as OpenConnection is used, so each cast matches the command type
			// created there.
			if (server != null)
				adapter = new SqlDataAdapter((SqlCommand)command);
			else if (isODBC)
				adapter = new OdbcDataAdapter((OdbcCommand)command);
			else
				adapter = new OleDbDataAdapter((OleDbCommand)command);

			adapter.Fill(data);
		}

		internal void LoadData(DataSet data)
		{
			// A command left by an earlier load is reused, so repeated loads run the same query on
			// the same connection.
			if (command == null)
				OpenConnection();

			UseSql(data);
		}

		#endregion

		#region IDataSource Members

		IDataSourceHost IDataSource.Host
		{
			get { return host; }
			set { host = value; }
		}

		bool IDataSource.HasData
		{
			get { return true; }
		}

		object IDataSource.GetData(object arguments)
		{
			DataSet	data;

			data = new DataSet();		
			LoadData(data);		
			// Only the first result table is exposed; any further tables the query returns are
			// dropped.
			return new DataTableProvider(data.Tables[0]);
		}

		void IDataSource.ApplyKnowledge(
			ref string[] categories, ref string xFieldsOfInterest,
			ref string[] categories2, ref string yFieldsOfInterest)
		{
		}

		DrillDownFlags IDataSource.DrillDownFlags
		{
			get { return DrillDownFlags.None; }
		}

		object IDataSource.DrillDown(int index, Control parent, ExceptionHandler handler)
		{
			return null;
		}

		object IDataSource.DataBlob
		{
			get { return null; }
			set { }
		}

		IDataSourceEditor IDataSource.Editor
		{
			get 
			{
				// Created on first use and kept, so the same editor and its text box serve every
				// later request.
				if (editor == null)
					editor = new SqlDataSourceEditor(this);
				return editor; 
			}
		}

		void IDataSource.Close()
		{
			Dispose();
		}

		#endregion

		#region IDataSourceWithReader Members

		object IDataSourceWithReader.CreateReader()
		{
			return command.ExecuteReader();
		}

		#endregion

		#region IPersistableWrapper Members

		void IPersistableWrapper.Serialize(bool save, IPersistWrapper serializer)
		{
			serializer.Serialize("Data.Server", ref server);
			serializer.Serialize("Data.Database", ref database);
			serializer.Serialize("Data.SQL", ref sql);
			serializer.Serialize("Data.User", ref user);
			serializer.SerializeSecure("Data.Password", ref password);
			serializer.Serialize("Data.ConnectionString", ref connectionString);

			// Loading writes the fields directly, bypassing the setters, so the ODBC flag is
			// recomputed here and no open connection is closed.
			if (!save)
				CheckODBC();
		}

		#endregion

		#region IDisposable Membres

		/// <summary>
		/// Safe to repeat: both references are nulled, and a later LoadData reopens from the
		/// current settings.
		/// </summary>
		public void Dispose()
		{
			if (command != null)
			{
				command.Dispose();
				command = null;
			}

			if (connection != null)
			{
				connection.Close();
				connection = null;
			}
		}

		#endregion
	}

	internal class SqlDataSourceEditor : IDataSourceEditor
	{
		SqlDataSource	dataSource;
		TextBox			sqlControl;

		public SqlDataSourceEditor(SqlDataSource dataSource)
		{
			this.dataSource = dataSource;
		}

		string IDataSourceEditor.Title { get { return "SQL Statement:"; } }

		void IDataSourceEditor.AddControls(Control parent, Rectangle bounds)
		{
			// The text box is built once; later calls only refresh its text, position and size.
			if (sqlControl == null)
			{
				sqlControl = new TextBox();
				sqlControl.Font = new Font(ValnoVo.Settings.FontMonospaced, 8);
				sqlControl.Anchor = AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
				sqlControl.Multiline = true;
				sqlControl.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
				sqlControl.ReadOnly = true;								
			}

			UpdateSQLControl();

			sqlControl.Location = new Point(bounds.X, bounds.Y + 2);
			// Fixed at 80 pixels high, spanning the given width, 2 pixels below the top of the
			// bounds.
			sqlControl.Size = new Size(bounds.Width, 80);
			parent.Controls.Add(sqlControl);
		}

		void IDataSourceEditor.RemoveControls(Control parent)
		{
			parent.Controls.Remove(sqlControl);
		}

		void IDataSourceEditor.UpdateControls()
		{
			UpdateSQLControl();
		}

		void UpdateSQLControl()
		{
			sqlControl.Text = dataSource.Sql;
		}
	}
}
