/*
 * Builds a machine fingerprint from WMI data and compares it with the fingerprint stored in a
 * license. GetMachineId runs four queries in turn through RunQuery, which appends each property
 * followed by '?' so that every value keeps its position. Optional handlers filter rows or capture
 * a value, and the Windows directory returned by the third query picks the drive for the fourth.
 * ValidateLicense then matches the two fingerprints: the MAC group needs one shared entry, and the
 * later fields must agree in order.
 */
using System;
using System.Globalization;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Management;

namespace DravoTec.WinForms.Internal
{
	internal struct HardwareIdentifier
	{
		private class WmiEventArgs : EventArgs
		{
			internal ManagementObject Target;

			internal bool IsVirtual;

			internal object Result;
		}

		private delegate void WmiResultHandler(HardwareIdentifier.WmiEventArgs args);

		private enum QueryOptions
		{
			Plain = 0,
			Optional = 1,
			Trimmed = 2
		}

		/// <summary>
		/// A value that is missing or fails to read or trim adds nothing, but the '?' is still
		/// appended so that later fields do not shift.
		/// </summary>
		private static void AppendProperty(ManagementObject source, string propertyName, StringBuilder builder, HardwareIdentifier.QueryOptions options)
		{
			try
			{
				string value;
				value = ((string)source[propertyName]);
				if ((options & QueryOptions.Trimmed) != 0)
					value = value.Trim();
				builder.Append(value);
			}
			catch
			{
			}
			builder.Append("?");
		}

		private static object RunQuery(string query, string propertyName, string secondPropertyName, StringBuilder builder, HardwareIdentifier.QueryOptions options, HardwareIdentifier.WmiResultHandler handler)
		{
			ManagementObjectSearcher searcher;
			HardwareIdentifier.WmiEventArgs args;

			searcher = new ManagementObjectSearcher("root\\cimv2", query);
			args = null;
			if (handler != null)
			{
				args = new WmiEventArgs();
			}
			// Plain and Trimmed stop after the first accepted object; Optional takes all of them
			// and closes the list with an extra '?', which leaves an empty token that ends the
			// group.
			using (ManagementObjectCollection.ManagementObjectEnumerator enumerator = searcher.Get().GetEnumerator())
			{
				while (enumerator.MoveNext())
				{
					ManagementObject current = (ManagementObject)enumerator.Current;
					if (handler != null)
					{
						// The same args object serves every row, so IsVirtual keeps its last value
						// unless the handler sets it again.
						args.Target = current;
						handler(args);
						if (args.IsVirtual)
						{
							continue;
						}
					}
					AppendProperty(current, propertyName, builder, options);
					if (secondPropertyName != null)
					{
						AppendProperty(current, secondPropertyName, builder, options);
					}
					if ((options & HardwareIdentifier.QueryOptions.Optional) == 0)
					{
						break;
					}
				}
			}
			if ((options & HardwareIdentifier.QueryOptions.Optional) != 0)
			{
				builder.Append("?");
			}
			searcher.Dispose();
			if (handler != null)
			{
				return args.Result;
			}
			return null;
		}

		private static void DetectVirtualAdapter(HardwareIdentifier.WmiEventArgs args)
		{
			string manufacturer;
			string macAddress;
			try
			{
				manufacturer = ((string)args.Target["Manufacturer"]);
				macAddress = ((string)args.Target["MACAddress"]);
			}
			catch
			{
				args.IsVirtual = true;
				return;
			}
			// Rows with no manufacturer or no MAC address, or whose manufacturer starts with
			// VMware, are skipped, as is any row whose properties cannot be read.
			args.IsVirtual = (manufacturer == null || manufacturer.Length == 0 || macAddress == null || macAddress.Length == 0 || manufacturer.StartsWith("VMware"));
		}

		private static void CaptureWindowsDirectory(HardwareIdentifier.WmiEventArgs args)
		{
			try
			{
				args.Result = ((string)args.Target["WindowsDirectory"]);
			} catch
			{
			}
		}

		internal static string GetEdition()
		{
			return "Web";
		}

		internal static string GetMachineId()
		{
			StringBuilder builder;
			string windowsDirectory;

			windowsDirectory = null;
			builder = new StringBuilder();
			try
			{
				// With adapters A and B the fingerprint becomes A?B??Mfr?Model?Serial?Date?Vol?,
				// where the double '?' marks the end of the adapter group.
				RunQuery("select MACAddress,Manufacturer from win32_networkadapter where Manufacturer<>'Microsoft'", "MACAddress", null, builder, HardwareIdentifier.QueryOptions.Optional, new HardwareIdentifier.WmiResultHandler(HardwareIdentifier.DetectVirtualAdapter));

				RunQuery("select Manufacturer,Model from win32_computersystem", "Manufacturer", "Model", builder, HardwareIdentifier.QueryOptions.Trimmed, null);

				windowsDirectory = (string)RunQuery("select WindowsDirectory,SerialNumber,InstallDate from win32_operatingsystem", "SerialNumber", "InstallDate", builder, HardwareIdentifier.QueryOptions.Plain, new HardwareIdentifier.WmiResultHandler(HardwareIdentifier.CaptureWindowsDirectory));

				if (windowsDirectory != null)
				{
					// The drive name is the first two characters of the Windows directory; for
					// example, C:\Windows gives C:.
					string query = string.Format(CultureInfo.CurrentCulture, "select VolumeSerialNumber from win32_logicaldisk where DriveType=3 and Name='{0}{1}'", windowsDirectory[0], windowsDirectory[1]);
					RunQuery(query, "VolumeSerialNumber", null, builder, HardwareIdentifier.QueryOptions.Plain, null);
				}
				return builder.ToString();
			}
			catch
			{
				return null;
			}
		}

		/// <summary>
		/// returns true if a current license is valid
		/// </summary>
		/// <param name="flags"></param>
		/// <param name="licenseInfo"></param>
		/// <param name="status"></param>
		/// <returns></returns>
		internal static bool ValidateLicense(LicenseFlags flags, string licenseInfo, ref LicenseFlags status)
		{
			string currentSysInfo = null;
			if ((flags & LicenseFlags.s) != 0)
			{
				currentSysInfo = HardwareIdentifier.GetEdition();
			}
			else
			{
				currentSysInfo = HardwareIdentifier.GetMachineId();
			}
			if (currentSysInfo == null)
			{
				// When no fingerprint can be built, the outcome rests only on flag t: the license
				// is valid when that flag is clear.
				return (flags & LicenseFlags.t) == 0;
			}
			if (currentSysInfo == licenseInfo)
			{
				return true;
			}

			string[] licSysInfoArray = licenseInfo.Split(new char[] { '?' });
			string[] currSysInfoArray = currentSysInfo.Split(new char[] { '?' });

			// count the tokens, a trailing empty token excluded
			int licSisInfoLength = licSysInfoArray.Length - 1;
			// For example, A?B??Mfr?Model?Serial?Date?Vol? splits into nine tokens with the last
			// one empty, so the count is eight.
			if (licSysInfoArray[licSisInfoLength].Length != 0)
			{
				licSisInfoLength++;
			}

			int currSysInfoLength = currSysInfoArray.Length - 1;
			if (currSysInfoArray[currSysInfoLength].Length != 0)
			{
				currSysInfoLength++;
			}

			// locate the end of the first group in both arrays
			int l1 = 0, l2 = 0;
			// In that example l1 is 2, so tokens 0 and 1 form the MAC group; if there is no empty
			// token, l1 stays 0.
			for (int i = 0; i < licSisInfoLength; ++i)
			{
				if (licSysInfoArray[i].Length == 0)
				{
					l1 = i;
					break;
				}
			}
			for (int j = 0; j < currSysInfoLength; ++j)
			{
				if (currSysInfoArray[j].Length == 0)
				{
					l2 = j;
					break;
				}
			}

			// valid if both first groups share an info
			for (int i = 0; i < l1; ++i)
			{
				string licInfo = licSysInfoArray[i];
				for (int j = 0; j < l2; ++j)
				{
					if (licInfo == currSysInfoArray[j])
					{
						return true;
					}
				}
			}

			// compare the remaining infos one by one
			int line = 1;
			for (int i = l1 + 1, j = l2 + 1; i < licSisInfoLength && j < currSysInfoLength; ++i, ++j, ++line)
			{
				if (string.Compare(licSysInfoArray[i], currSysInfoArray[j], true, CultureInfo.InvariantCulture) != 0)
				{
					status = (LicenseFlags)((int)status | line << 20);
					return false;
				}
			}

			return true;
		}
	}
}
