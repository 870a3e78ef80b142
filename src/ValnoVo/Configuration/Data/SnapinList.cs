using System.Collections.Specialized;

namespace ValnoVo.Configuration.Data
{
	/// <summary>
	/// Snap-in names in the form the runspace helpers take (CommandState.SnapIns): one string,
	/// names separated by '|'.
	/// </summary>
	internal static class SnapinList
	{
		internal static string Join(StringCollection snapins)
		{
			if (snapins == null || snapins.Count == 0)
				return null;
			string[] names = new string[snapins.Count];
			snapins.CopyTo(names, 0);
			return string.Join("|", names);
		}
	}
}
