/*
 * Plain data holder for license details filled in by host services.
 */
namespace DravoTec.Designer
{
	public class LicenseInfo
	{
		public string		UserName;
		public string		Company;
		public string		Message;
		public string		Serial;

		public LicenseInfo()
		{
		}
	}
}
