using System;
using System.Data.Common;
using System.Data.OleDb;
using System.Windows.Forms;

namespace ValnoVo.Configuration.Data
{
	/// <summary>
	/// An Access database file, opened through the Jet OLE DB provider.
	/// </summary>
	internal class AccessConnectionControl : ConnectionControlBase
	{
		private const string JetProvider = "Microsoft.Jet.OLEDB.4.0";

		public AccessConnectionControl(SqlServerSourceControl parent)
			: base(parent, "&Database file:", "&Browse...")
		{
		}

		internal static string GetSqlProvider()
		{
			return "Access";
		}

		/// <summary>
		/// An OLE DB connection string whose provider is Jet or ACE (the Access engines).
		/// </summary>
		internal static bool IsAccess(string connectionString)
		{
			try
			{
				DbConnectionStringBuilder builder = new DbConnectionStringBuilder();
				builder.ConnectionString = connectionString;
				object value;
				string provider = builder.TryGetValue("Provider", out value) ? value.ToString() : string.Empty;
				return provider.IndexOf("Jet.OLEDB", StringComparison.OrdinalIgnoreCase) >= 0
					|| provider.IndexOf("ACE.OLEDB", StringComparison.OrdinalIgnoreCase) >= 0;
			}
			catch (ArgumentException)
			{
				return false;
			}
		}

		protected override string ProviderName
		{
			get { return GetSqlProvider(); }
		}

		protected override string BuildConnectionString(string source, string user, string password)
		{
			DbConnectionStringBuilder builder = new DbConnectionStringBuilder();
			builder["Provider"] = JetProvider;
			builder["Data Source"] = source;
			return builder.ConnectionString;
		}

		protected override string ReadSource(string connectionString)
		{
			DbConnectionStringBuilder builder = new DbConnectionStringBuilder();
			builder.ConnectionString = connectionString;
			object value;
			return builder.TryGetValue("Data Source", out value) ? value.ToString() : string.Empty;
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
			using (OpenFileDialog dialog = new OpenFileDialog())
			{
				dialog.Filter = "Access databases (*.mdb;*.accdb)|*.mdb;*.accdb|All files (*.*)|*.*";
				dialog.FileName = m_textSource.Text;
				if (dialog.ShowDialog(this) == DialogResult.OK)
					m_textSource.Text = dialog.FileName;
			}
		}
	}
}
