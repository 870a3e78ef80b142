using System;
using System.Data.Common;
using System.Data.Odbc;

namespace ValnoVo.Configuration.Data
{
	/// <summary>
	/// An ODBC data source: a DSN name or a driver connection string. SqlDataSource recognises
	/// its connection strings by the "ODBC;" prefix; the sign-in stays in its User/Password (the
	/// password is saved protected) and is added as UID/PWD when the connection is opened.
	/// </summary>
	internal class OdbcConnectionControl : ConnectionControlBase
	{
		private const string Prefix = "ODBC;";

		public OdbcConnectionControl(SqlServerSourceControl parent)
			: base(parent, "&Data source name (DSN) or connection string:", null)
		{
		}

		internal static string GetSqlProvider()
		{
			return "ODBC";
		}

		internal static bool IsODBC(string connectionString)
		{
			return connectionString != null && connectionString.StartsWith(Prefix, StringComparison.CurrentCultureIgnoreCase);
		}

		protected override string ProviderName
		{
			get { return GetSqlProvider(); }
		}

		protected override string BuildConnectionString(string source, string user, string password)
		{
			return Prefix + DriverString(source, null, null);
		}

		private static string DriverString(string source, string user, string password)
		{
			OdbcConnectionStringBuilder builder = new OdbcConnectionStringBuilder();
			// A bare name is a DSN; anything with '=' is a driver connection string.
			if (source.IndexOf('=') < 0)
				builder.Dsn = source;
			else
				builder.ConnectionString = source;
			if (user != null)
				builder["UID"] = user;
			if (password != null)
				builder["PWD"] = password;
			return builder.ConnectionString;
		}

		protected override string ReadSource(string connectionString)
		{
			OdbcConnectionStringBuilder builder = new OdbcConnectionStringBuilder(
				IsODBC(connectionString) ? connectionString.Substring(Prefix.Length) : connectionString);
			builder.Remove("UID");
			builder.Remove("PWD");
			if (builder.Count == 1 && builder.Dsn.Length != 0)
				return builder.Dsn;
			return builder.ConnectionString;
		}

		protected override DbConnection CreateConnection(string connectionString)
		{
			return new OdbcConnection(DriverString(IsODBC(connectionString) ? connectionString.Substring(Prefix.Length) : connectionString,
				UserName.Length != 0 ? UserName : null, PasswordText.Length != 0 ? PasswordText : null));
		}

		protected override void OnBrowse()
		{
		}
	}
}
