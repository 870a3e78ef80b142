using System.Data.Common;
using System.Data.OleDb;

namespace ValnoVo.Configuration.Data
{
	/// <summary>
	/// Any OLE DB provider: the connection string is typed in or built with the Data Link dialog
	/// (OleDBHelper).
	/// </summary>
	internal class OleDbConnectionControl : ConnectionControlBase
	{
		public OleDbConnectionControl(SqlServerSourceControl parent)
			: base(parent, "&Connection string:", "B&uild...")
		{
		}

		internal static string GetSqlProvider()
		{
			return "OleDB";
		}

		protected override string ProviderName
		{
			get { return GetSqlProvider(); }
		}

		protected override string BuildConnectionString(string source, string user, string password)
		{
			return source;
		}

		protected override string ReadSource(string connectionString)
		{
			return connectionString;
		}

		protected override DbConnection CreateConnection(string connectionString)
		{
			if (UserName.Length != 0)
			{
				DbConnectionStringBuilder credentials = new DbConnectionStringBuilder();
				credentials["User ID"] = UserName;
				connectionString += ";" + credentials.ConnectionString;
			}
			return new OleDbConnection(connectionString);
		}

		protected override void OnBrowse()
		{
			string connectionString = OleDBHelper.BuildConnectionString(this);
			// Null when the dialog was cancelled.
			if (connectionString != null)
				m_textSource.Text = connectionString;
		}
	}
}
