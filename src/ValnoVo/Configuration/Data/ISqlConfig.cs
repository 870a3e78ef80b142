using System.Collections.Generic;
using System.Windows.Forms;
using ValnoVo.Data;

namespace ValnoVo.Configuration.Data
{
	/// <summary>
	/// One provider's connection page inside SqlServerSourceControl (SQL Server, Access, OLE DB,
	/// ODBC): fills itself from a source or the saved choices, says whether it is filled in and
	/// whether it connects, and writes the connection into a SqlDataSource.
	/// </summary>
	internal interface ISqlConfig
	{
		void Attach(SqlDataSource info);
		void Apply(SqlDataSource info, Dictionary<string, string> settingsDictionary);
		bool IsConfigured();
		bool Validate();
		Control Editor { get; }
	}
}
