/*
 * Supplies the chart's license through the .NET LicenseProvider mechanism and keeps one shared
 * LicenseChecker in a static field for the whole process. GetLicense reuses that cached license or
 * builds a new one through ResourceRegistry under a lock. In design mode it also saves the license
 * key into the license context. The static helpers read a key from a text file, or from the
 * default value of a Licenses subkey under HKEY_CLASSES_ROOT, and report each failure through the
 * status flags.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Security;
using System.Text;
using System.Management;
using Microsoft.Win32;

namespace DravoTec.WinForms.Internal
{
	internal sealed class ChartLicenseProvider : LicenseProvider, ILicenseKeyProvider
	{
		internal static LicenseChecker ActiveLicense;

		private static object syncRoot = new object();

		public override System.ComponentModel.License GetLicense(System.ComponentModel.LicenseContext context, System.Type type, object instance, bool allowExceptions)
		{
			// The cached license is reused unless flag y is set while designing; in that case the
			// branch below builds a fresh one.
			if (ActiveLicense != null && !((ActiveLicense.GetStateFlags() & LicenseFlags.y) != 0 && context.UsageMode == LicenseUsageMode.Designtime))
			{
				if (context != null && context.UsageMode == LicenseUsageMode.Designtime)
				{
					context.SetSavedLicenseKey(type, ActiveLicense.LicenseKey);
				}
				else if ((ActiveLicense.GetStateFlags() & LicenseFlags.u) != 0)
				{
					LicenseChecker license = ActiveLicense;
					license.SetStateFlags(license.GetStateFlags() | LicenseFlags.aa);
					ActiveLicense = ActiveLicense.GetRegistered(true, false);
				}
			}
			else
			{
				lock (syncRoot)
				{
					// The condition is checked again inside the lock so that threads that waited
					// on it do not build the license a second time.
					if (ActiveLicense == null || ((ActiveLicense.GetStateFlags() & LicenseFlags.y) != 0 && context.UsageMode == LicenseUsageMode.Designtime))
					{
						ActiveLicense = ResourceRegistry.GetLicense(context, type, instance, allowExceptions, this);
					}
				}
			}
			ActiveLicense.ResolveCaller(type);
			return ActiveLicense;
		}

		private static string ReadLicenseFile(string path)
		{
			StreamReader reader = null;
			string text = null;
			StringBuilder builder;
			string line;

			if (!System.IO.File.Exists(path))
			{
				return null;
			}
			try
			{
				reader = File.OpenText(path);
				// Lines up to the first empty one are skipped, and the key is the block after it
				// joined with CRLF; for example, the lines Header, blank, K1, K2, blank give
				// "K1\r\nK2".
				text = reader.ReadLine();
				while (text.Length != 0)
				{
					text = reader.ReadLine();
				}
				builder = new StringBuilder();
				builder.Append(reader.ReadLine());
				line = reader.ReadLine();
				while (line != null && line.Length != 0)
				{
					builder.Append("\r\n");
					builder.Append(line);
					line = reader.ReadLine();
				}
				text = builder.ToString();
			}
			catch
			{
			}
			finally
			{
				if (reader != null)
				{
					reader.Close();
				}
			}
			if (ChartUtils.c(text))
			{
				return null;
			}
			return text;
		}

		string ILicenseKeyProvider.a(System.Type type, string subKeyName, ref LicenseFlags status)
		{
			string keyName = ResourceRegistry.GetResourceString(type, "License.txt");
			return ReadLicenseKeyFromRegistry(keyName, subKeyName, type, ref status);
		}

		internal static string ReadLicenseKeyFromRegistry(string keyName, string subKeyName, System.Type type, ref LicenseFlags status)
		{
			string keyPath;
			Microsoft.Win32.RegistryKey key;
			string value;

			// The path has the form Licenses\name\sub under HKEY_CLASSES_ROOT, and the key is read
			// from its default value; a security error, another open error, a missing key, a null
			// value and a read error each set their own status.
			keyPath = "Licenses\\" + keyName;
			key = null;
			if (subKeyName != null)
			{
				keyPath = keyPath + "\\" + subKeyName;
			}
			try
			{
				key = Registry.ClassesRoot.OpenSubKey(keyPath);
			}
			catch (Exception ex)
			{
				if (ex is SecurityException)
				{
					status = LicenseFlags.ae;
				}
				else
				{
					status = LicenseFlags.al;
				}
				return null;
			}
			if (key == null && (object)type != null)
			{
				status = LicenseFlags.u;
				return null;
			}
			try
			{
				value = (string)key.GetValue(null);
				key.Close();
				if (value != null)
				{
					return value;
				}
				status = LicenseFlags.am;
			}
			catch
			{
				status = LicenseFlags.an;
			}
			return null;
		}
	}
}
