// Stands in for the Windows Mobile device calls (coredll.dll: GetDeviceUniqueID, the OEM-info
// query of SystemParametersInfo, GetSystemMetrics) that the mobile client reaches through its
// ValnoVo.NativeMethods class, which is not in the repository. Compiled into ValnoVo.MobileClient.
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Windows.Forms;

namespace ValnoVo
{
    internal static class NativeMethods
    {
        internal enum SM
        {
            CXVSCROLL = 2
        }

        internal static int GetSystemMetrics(SM index)
        {
            switch (index)
            {
                case SM.CXVSCROLL:
                    return SystemInformation.VerticalScrollBarWidth;
                default:
                    throw new ArgumentOutOfRangeException("index");
            }
        }

        /// <summary>
        /// Like GetDeviceUniqueID: a hash of the machine's identity and the application's data,
        /// so each application gets its own stable ID for this device.
        /// </summary>
        internal static string GetDeviceID(string applicationData)
        {
            string machine = ReadFirstLine("/etc/machine-id") ?? Environment.MachineName;
            byte[] input = Encoding.UTF8.GetBytes(machine + applicationData);
            byte[] hash;
            using (SHA1 sha = SHA1.Create())
            {
                hash = sha.ComputeHash(input);
            }
            StringBuilder sb = new StringBuilder(hash.Length * 2);
            foreach (byte b in hash)
                sb.Append(b.ToString("X2"));
            return sb.ToString();
        }

        /// <summary>
        /// The maker and model of the machine, as the device's OEM info string names them.
        /// </summary>
        internal static string GetOEMInfo()
        {
            string vendor = ReadFirstLine("/sys/class/dmi/id/sys_vendor");
            string product = ReadFirstLine("/sys/class/dmi/id/product_name");
            if (vendor == null && product == null)
                return Environment.MachineName;
            return ((vendor ?? "") + " " + (product ?? "")).Trim();
        }

        private static string ReadFirstLine(string path)
        {
            try
            {
                if (!File.Exists(path))
                    return null;
                using (StreamReader reader = new StreamReader(path))
                {
                    string line = reader.ReadLine();
                    return string.IsNullOrEmpty(line) ? null : line.Trim();
                }
            }
            catch (IOException)
            {
                return null;
            }
            catch (UnauthorizedAccessException)
            {
                return null;
            }
        }
    }
}
