using System;
using System.Windows.Forms;
using Microsoft.Win32;

using DravoTec.WinForms;
using DravoTec.WinForms.Gauge;
using DravoTec.WinForms.Internal;

namespace ValnoVo
{
    /// <summary>
    /// Reads install settings and the license string from the registry once, in the static
    /// constructor, and keeps the license check result for the whole process.
    /// </summary>
    internal static class LicenseManager
    {
        /// <summary>
        /// Runs on the first access to any member, so Settings.Initialize has always been called
        /// before LicenseManager returns anything.
        /// </summary>
        static LicenseManager()
        {
            string rkey = Settings.RegistryKeyName;

            string pathname = null;
            // Stays 0 when the Flags value is missing or does not parse as AppFlags.
            AppFlags appflags = 0;
            RegistryKey krt = Registry.LocalMachine.OpenSubKey(rkey);
            if (krt != null)
            {
                // retrieve values
                pathname = krt.GetValue(PathName).ToString();

                object objFlags = krt.GetValue(Flags);
                if (objFlags != null)
                {
                    try
                    {
                        // A value that does not parse is ignored and leaves the flags at 0, so a
                        // bad registry entry never stops startup.
                        appflags = (AppFlags)Enum.Parse(typeof(AppFlags), objFlags.ToString());
                    }
                    catch
                    {
                    }
                }

                krt.Close();
            }

            // The default value of this key holds the license string; anything that is not a
            // string is ignored and leaves m_LicenseString null.
            krt = Registry.ClassesRoot.OpenSubKey("Licenses\\6D3D8287-5943-4ab1-8B67-2F0077F6EF81");
            try
            {
                if (krt != null)
                {
                    object obj = krt.GetValue(null);
                    string licstr = obj as string;
                    if (licstr != null)
                    {
                        m_LicenseString = licstr;
                    }
                }
            }
            finally
            {
                if (krt != null)
                {
                    krt.Close();
                }
            }

            // This runs even when both keys are absent, with a null path and flags of 0.
            Settings.Initialize(pathname, appflags);
        }
        /// <summary>
        /// Empty on purpose: calling it only forces the static constructor to run.
        /// </summary>
        internal static void Ping()
        {
        }

        /// <summary>
        /// Returns null on success, otherwise an error message. A missing Viewer extension is not
        /// an error; it only switches on viewer mode.
        /// </summary>
        private static string CheckLicense()
        {
            if (m_LicenseString == null)
            {
                return "ValnoVo License Not Found";
            }

            Chart.SetLicenseString(m_LicenseString);
            // Creates a chart only to read the license it was given; it is disposed once the
            // checks pass.
            Chart key = new Chart();
            IContainerX cond = key;
            ILicense license = cond.License;
            m_licSerial = license.Serial;
            // Reset to 0 so that non-trial licenses always report 0 days.
            m_daysRemaining = 0;

            if (license.Trial)
            {
                m_daysRemaining = license.DaysRemaining;
                if (license.Expired)
                {
                    return "ValnoVo Trial License has Expired";
                }
            }

            string key2;
            LicenseTypes result = cond.CheckExtension("Viewer", out key2);
            if (result != LicenseTypes.Valid)
            {
                m_viewerMode = true;
            }
            
            key.Dispose();
            return null;
        }
        internal static bool IsUnlicensed
        {
            get
            {
                return m_viewerMode;
            }
        }
        internal static string Serial
        {
            get
            {
                return m_licSerial;
            }
        }
        internal static int DaysRemaining
        {
            get
            {
                return m_daysRemaining;
            }
        }

        /// <summary>
        /// The check runs only once; later calls return the cached message. With showIfNotLicensed
        /// set, every call throws while the message is non-null.
        /// </summary>
        internal static string GetLicenseError(bool showIfNotLicensed)
        {
            if (!m_LicenseChecked)
            {
                m_LicenseChecked = true;
                m_licCheckString = CheckLicense();
            }

            if (showIfNotLicensed && m_licCheckString != null)
            {
                throw new LicenseException(m_licCheckString);
            }

            return m_licCheckString;
        }

        public static void RegisterChartLicense()
        {
            string licDravoTec = "CHART-LICENSE-PLACEHOLDER";
            BaseGauge.SetLicenseString(licDravoTec);
        }

        private static bool m_viewerMode;
        private static bool m_LicenseChecked = false;
        private static string m_licSerial;
        private static string m_licCheckString;
        private static int m_daysRemaining;

        private static string m_LicenseString;

        private const string PathName = "PathName";
        private const string Flags = "Flags";
    }
}
