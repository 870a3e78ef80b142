using System.Management.Automation;

namespace ValnoVo.Configuration.Data
{
	/// <summary>
	/// A script block is stored in a gadget as its text (PowershellSource.SerializeScript); the
	/// page checks a new script that way before it builds the source.
	/// </summary>
	internal static class PowershellHelper
	{
		internal static string Serialize(ScriptBlock script)
		{
			return script.ToString();
		}
	}
}
