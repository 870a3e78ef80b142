using System;

namespace DravoTec.WinForms.Internal
{
	public interface ILicenseKeyProvider
	{
		string a(Type type, string subKeyName, ref LicenseFlags status);
	}
}
