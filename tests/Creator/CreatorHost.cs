using System;
using System.IO;
using System.Reflection;
using DravoTec.WinForms.Tests;

namespace ValnoVo.CreatorTests
{
	/// <summary>
	/// The Creator's tests begin behind ValnoVo's licence check: Enter, here among the tests alone,
	/// puts it (and the chart's) into the licensed state by reflection, as a key would; no key is
	/// made. The application folder (the installed PathName, which the data wizard reads its page
	/// list from) is the build output.
	/// </summary>
	internal static class CreatorHost
	{
		internal static void EnterLicensed()
		{
			LicensedChart.Enter();
			Type license = typeof(PresenterSpec).Assembly.GetType("ValnoVo.ChartLicense", true);
			license.GetField("licenseChecked", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, true);
			license.GetField("licenseError", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null);
			if (Settings.AppPath == null)
				Settings.Load(Path.GetDirectoryName(typeof(PresenterSpec).Assembly.Location), 0);
		}

		/// <summary>
		/// Puts the user's settings under the given section (HKCU, ValnoVo's key) back as they were
		/// when disposed, so a test's choices do not become the next Creator's defaults.
		/// </summary>
		internal static IDisposable KeepUserSettings(string section)
		{
			string name = Settings.RegistryKeyName + "\\" + section;
			System.Collections.Generic.Dictionary<string, object> kept = new System.Collections.Generic.Dictionary<string, object>();
			using (Microsoft.Win32.RegistryKey key = Microsoft.Win32.Registry.CurrentUser.CreateSubKey(name))
				foreach (string value in key.GetValueNames())
					kept[value] = key.GetValue(value);
			return new Restorer(delegate
			{
				using (Microsoft.Win32.RegistryKey key = Microsoft.Win32.Registry.CurrentUser.CreateSubKey(name))
				{
					foreach (string value in key.GetValueNames())
						if (!kept.ContainsKey(value))
							key.DeleteValue(value);
					foreach (System.Collections.Generic.KeyValuePair<string, object> pair in kept)
						key.SetValue(pair.Key, pair.Value);
				}
			});
		}

		private sealed class Restorer : IDisposable
		{
			private readonly Action restore;
			internal Restorer(Action restore) { this.restore = restore; }
			public void Dispose() { restore(); }
		}

		/// <summary>Calls a method of the object or one of its bases, public or not.</summary>
		internal static object Call(object target, string name, params object[] args)
		{
			for (Type t = target.GetType(); t != null; t = t.BaseType)
			{
				MethodInfo method = t.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly);
				if (method != null)
					return method.Invoke(target, args);
			}
			throw new MissingMethodException(target.GetType().Name, name);
		}

		/// <summary>A field of the object or one of its bases, public or not.</summary>
		internal static FieldInfo Field(object target, string name)
		{
			for (Type t = target.GetType(); t != null; t = t.BaseType)
			{
				FieldInfo field = t.GetField(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly);
				if (field != null)
					return field;
			}
			throw new MissingFieldException(target.GetType().Name, name);
		}
	}
}
