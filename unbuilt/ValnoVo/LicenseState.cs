using System;
using System.Security.Cryptography;
using System.Windows.Forms;
using Microsoft.Win32;
using ValnoVo.Data;

namespace ValnoVo
{
    static class LicenseState
    {
        static bool sLicenseChecked;
        static string sLicenseErrMsg;
        static string sError;
        static bool sHasViewerLicense;
        static string sSerial;
        static int sDaysRemaining;

        /// <summary>
        /// Reads install path and flags from HKLM, and the licence string from HKCR, before
        /// anything can ask for the licence state.
        /// </summary>
        static LicenseState()
        {
            string key = Settings.RegistryKeyName;
            string path=null;
            AppFlags flags=(AppFlags)0;

            using (RegistryKey rk = Registry.LocalMachine.OpenSubKey(key))
            {
                if (rk != null)
                {
                    // Assumes PathName exists whenever the key does; a missing value throws here,
                    // inside the static constructor.
                    path = rk.GetValue("PathName").ToString();
                    object val = rk.GetValue("Flags");
                    if (val != null)
                    {
                        try
                        {
                            // An unparsable Flags value leaves flags at zero rather than failing
                            // startup.
                            flags = (AppFlags)Enum.Parse(typeof(AppFlags), val.ToString());
                        }
                        catch
                        {
                            // Not important if we can't read the Flags setting
                        }
                    }
                }
            }

            using (RegistryKey sk = Registry.ClassesRoot.OpenSubKey("Licenses\\6D3D8287-5943-4ab1-8B67-2F0077F6EF81"))
            {
                if (sk != null)
                {
                    object val = sk.GetValue(null);
                    if (val is string) sError = (string)val;
                }
            }

            // Runs even when the registry key is absent, passing a null path and zero flags.
            Settings.SetInitValues(path, flags);
        }

        internal static void Initialize()
        {
            // Ensure static constructor is called (to initialize sError, SetInitValues, etc.)
        }

        /// <summary>
        /// Returns null on success or an error message; a trial that has not expired still counts
        /// as success and only records the days left.
        /// </summary>
        private static string DoLicenseCheck()
        {
            if (sError == null) return "ValnoVo License Not Found";
            DravoTec.WinForms.Chart.SetLicenseString(sError);
            DravoTec.WinForms.Chart chart = new DravoTec.WinForms.Chart();
            DravoTec.WinForms.Internal.IContainerX cx = chart;
            DravoTec.WinForms.Internal.ILicense dl = cx.License;

            // Reading Serial and DaysRemaining needs a chart built after the licence string is
            // set.
            sSerial = dl.Serial;
            sDaysRemaining = 0;
            if (dl.Trial)
            {
                sDaysRemaining = dl.DaysRemaining;
                if (dl.Expired)
                {
                    return "ValnoVo Trial License has Expired";
                }
            }

            string info;
            DravoTec.WinForms.Internal.LicenseTypes lt = cx.CheckExtension("Viewer", out info);
            if (lt != DravoTec.WinForms.Internal.LicenseTypes.None)
            {
                sHasViewerLicense = true;
            }

            // Skipped on the expired-trial return, so that chart is not disposed.
            chart.Dispose();
            return null;
        }

        /// <summary>
        /// Returns true when the Viewer extension is licensed.
        /// </summary>
        internal static bool IsUnlicensed { get { return sHasViewerLicense; } }
        internal static string Serial { get { return sSerial; } }
        internal static int DaysRemaining { get { return sDaysRemaining; } }

        /// <summary>
        /// Runs the check once per process; later calls reuse the cached message, so a licence
        /// change needs a restart.
        /// </summary>
        internal static string CheckLicense(bool beFatal)
        {
            if (!sLicenseChecked)
            {
                sLicenseChecked = true;
                sLicenseErrMsg = DoLicenseCheck();
            }

            if (beFatal && sLicenseErrMsg != null) throw new LicenseException(sLicenseErrMsg);
            return sLicenseErrMsg;
        }

        public static void SetLicenseKey()
        {
            string s = "YOUR_GAUGE_LICENSE_KEY";
            DravoTec.WinForms.Gauge.BaseGauge.SetLicenseString(s);
        }
    }

    class LicenseException : Exception
    {
        public LicenseException(string message) : base(message) { }
    }
}
