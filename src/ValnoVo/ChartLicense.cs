/*
 * Reads the install path, option flags and a license string from the registry once, in the static
 * constructor, then passes the path and flags to Settings.Load. EnsureLicensed runs CheckLicense
 * on its first call and caches the resulting message. IsLicensed, GetSerial and GetDaysRemaining
 * report the values CheckLicense stored, so they are only filled after that first call. A failed
 * check becomes a LicenseException when the caller asks for one.
 */
using System;
using Microsoft.Win32;

namespace ValnoVo
{
	internal static class ChartLicense
	{
		private static bool licenseChecked;
		private static string licenseString;
		private static string licenseError;
		private static bool licensed;
		private static string serial;
		private static int daysRemaining;

		static ChartLicense()
		{
			string pathName = null;
			AppFlags appFlags = 0;
			RegistryKey controlKey = Registry.LocalMachine.OpenSubKey(Settings.RegistryKeyName);
			if (controlKey != null)
			{
				pathName = controlKey.GetValue("PathName").ToString();
				object flags = controlKey.GetValue("Flags");
				if (flags != null)
				{
					try
					{
						// A Flags value that fails to parse is ignored, and appFlags stays zero.
						appFlags = (AppFlags)Enum.Parse(typeof(AppFlags), flags.ToString());
					}
					catch
					{
					}
				}
				controlKey.Close();
			}
			controlKey = Registry.ClassesRoot.OpenSubKey("Licenses\\6D3D8287-5943-4ab1-8B67-2F0077F6EF81");
			try
			{
				if (controlKey != null)
				{
					// This reads the key's default value. A missing or non-string value leaves
					// licenseString null, so CheckLicense reports the license as not found.
					string value = controlKey.GetValue(String.Empty) as String;
					if (value != null)
					{
						licenseString = value;
					}
				}
			}
			finally
			{
				if (controlKey != null)
				{
					controlKey.Close();
				}
			}
			Settings.Load(pathName, appFlags);
		}

		/// <summary>
		/// The body is empty; calling it only makes the static constructor run.
		/// </summary>
		internal static void Initialize()
		{
		}

		private static string CheckLicense()
		{
			if (licenseString != null)
			{
				DravoTec.WinForms.Chart.SetLicenseString(licenseString);
				using (DravoTec.WinForms.Chart chart = new DravoTec.WinForms.Chart())
				{
					DravoTec.WinForms.Internal.IContainerX containerX;
					DravoTec.WinForms.Internal.ILicense license;
					DravoTec.WinForms.Internal.LicenseTypes exists;
					string path;
					containerX = chart;
					license = containerX.License;
					serial = license.Serial;
					// Licenses that are not trials keep zero days remaining.
					daysRemaining = 0;
					if (license.Trial)
					{
						daysRemaining = license.DaysRemaining;
						if (license.Expired)
						{
							return "ValnoVo Trial License has Expired";
						}
					}
					// 'licensed' is the viewer mode (IsLicensed: viewer only): a licence without a
					// valid Viewer extension (MSN = full) only views gadgets, it does not design them.
					exists = containerX.CheckExtension("Viewer", out path);
					if (exists != DravoTec.WinForms.Internal.LicenseTypes.MSN)
					{
						licensed = true;
					}
					return null;
				}
			}
			return "ValnoVo License Not Found";
		}

		internal static bool IsLicensed()
		{
			return licensed;
		}

		internal static string GetSerial()
		{
			return serial;
		}

		internal static int GetDaysRemaining()
		{
			return daysRemaining;
		}

		internal static string EnsureLicensed(bool throwOnError)
		{
			if (!licenseChecked)
			{
				// The flag is set before checking, so CheckLicense runs at most once and later
				// calls return the cached message.
				licenseChecked = true;
				licenseError = CheckLicense();
			}
			if (licenseError != null && throwOnError)
			{
				throw new LicenseException(licenseError);
			}
			return licenseError;
		}

		public static void ApplyLicenseKey()
		{
			string key = "GAUGE_LICENSE_KEY_PLACEHOLDER";
			// This sets the gauge license only; the cached chart license fields are left
			// unchanged.
			DravoTec.WinForms.Gauge.BaseGauge.SetLicenseString(key);
		}
	}

	internal class LicenseException : Exception
	{
		public LicenseException(string message) : base(message)
		{
		}
	}
}
