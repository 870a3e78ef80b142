using System;
using System.Reflection;
using DravoTec.WinForms;

namespace DravoTec.WinForms.Tests
{
	/// <summary>
	/// Tests begin behind the chart's licence check. Without a key the check stays in force: the
	/// chart takes the code's own keyless path (Chart.SetLicenseString installs the evaluation
	/// checker), whose charts show the licence message in place of the series. A test that needs
	/// the drawing behind that message calls Enter, which, here among the tests alone, puts the
	/// shared checker into the licensed state by reflection.
	/// </summary>
	public static class LicensedChart
	{
		public static void Enter()
		{
			Chart.SetLicenseString(string.Empty);
			Assembly core = typeof(Chart).Assembly;
			Type provider = core.GetType("DravoTec.WinForms.Internal.ChartLicenseProvider", true);
			object checker = provider.GetField("ActiveLicense", BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public).GetValue(null);
			checker.GetType().GetMethod("SetFlags", BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public)
				.Invoke(checker, new object[] { Enum.ToObject(core.GetType("DravoTec.WinForms.Internal.LicenseFlags", true), 0) });
		}

		/// <summary>Puts the shared checker back to the keyless evaluation state.</summary>
		public static void Leave()
		{
			Chart.SetLicenseString(null);
			Chart.SetLicenseString(string.Empty);
		}
	}
}
