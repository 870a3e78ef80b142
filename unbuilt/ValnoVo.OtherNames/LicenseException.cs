using System;

namespace ValnoVo
{
    /// <summary>
    /// Carries the license check message unchanged so callers can show it as it is.
    /// </summary>
    internal class LicenseException : Exception
    {
        public LicenseException(string message)
            : base(message)
        {
        }

    }
}
