/*
 * The keys of the designer (GadgetDesignerForm and its dialogs) and of the data-source wizard
 * pages (Configuration/Data). They live in their own resource set "ValnoVo.Configuration.Resources"
 * (Configuration/Resources.resx).
 */
namespace ValnoVo
{
	internal partial class Resources
	{
		private static System.Resources.ResourceManager configurationResourceMan;

		/// <summary>
		/// The cached ResourceManager of this assembly's "ValnoVo.Configuration.Resources" set.
		/// </summary>
		internal static System.Resources.ResourceManager ConfigurationResourceManager {
			get {
				if (object.ReferenceEquals(configurationResourceMan, null)) {
					configurationResourceMan = new System.Resources.ResourceManager("ValnoVo.Configuration.Resources", typeof(Resources).Assembly);
				}
				return configurationResourceMan;
			}
		}

		/// <summary>Looks up a localized string similar to: Add Gadget</summary>
		internal static string AddGadget {
			get { return ConfigurationResourceManager.GetString("AddGadget", resourceCulture); }
		}

		/// <summary>Looks up a localized string similar to: Build Gadget</summary>
		internal static string BuildGadget {
			get { return ConfigurationResourceManager.GetString("BuildGadget", resourceCulture); }
		}

		/// <summary>Looks up a localized string similar to: Connect Gadget to Data</summary>
		internal static string ConnectGadget {
			get { return ConfigurationResourceManager.GetString("ConnectGadget", resourceCulture); }
		}

		/// <summary>Looks up a localized string similar to: Enter the SQL statement that returns the data</summary>
		internal static string Database_Sql_Text {
			get { return ConfigurationResourceManager.GetString("Database_Sql_Text", resourceCulture); }
		}

		/// <summary>Looks up a localized string similar to: SQL Statement</summary>
		internal static string Database_Sql_Title {
			get { return ConfigurationResourceManager.GetString("Database_Sql_Title", resourceCulture); }
		}

		/// <summary>Looks up a localized string similar to: Read data from a database</summary>
		internal static string Database_Text {
			get { return ConfigurationResourceManager.GetString("Database_Text", resourceCulture); }
		}

		/// <summary>Looks up a localized string similar to: Database</summary>
		internal static string Database_Title {
			get { return ConfigurationResourceManager.GetString("Database_Title", resourceCulture); }
		}

		/// <summary>Looks up a localized string similar to: Delete Gadget</summary>
		internal static string DeleteGadget {
			get { return ConfigurationResourceManager.GetString("DeleteGadget", resourceCulture); }
		}

		/// <summary>Looks up a localized string similar to: (no certificate selected)</summary>
		internal static string DigitalSignatureEmpty {
			get { return ConfigurationResourceManager.GetString("DigitalSignatureEmpty", resourceCulture); }
		}

		/// <summary>Looks up a localized string similar to: Certificate: {0}</summary>
		internal static string DigitalSignatureSelected {
			get { return ConfigurationResourceManager.GetString("DigitalSignatureSelected", resourceCulture); }
		}

		/// <summary>Looks up a localized string similar to: Confidential information is encrypted and the gadget is signed with a certificate. {0}</summary>
		internal static string DigitalSignature_Text {
			get { return ConfigurationResourceManager.GetString("DigitalSignature_Text", resourceCulture); }
		}

		/// <summary>Looks up a localized string similar to: Create the First Gadget</summary>
		internal static string FirstGadget {
			get { return ConfigurationResourceManager.GetString("FirstGadget", resourceCulture); }
		}

		/// <summary>Looks up a localized string similar to: Image files (*.png;*.jpg;*.gif;*.bmp)|*.png;*.jpg;*.gif;*.bmp|All files (*.*)|*.*</summary>
		internal static string ImageFilter {
			get { return ConfigurationResourceManager.GetString("ImageFilter", resourceCulture); }
		}

		/// <summary>Looks up a localized string similar to: The gadget is signed with a certificate whose private key is not available; it will be saved unsigned.</summary>
		internal static string MissingPrivateKey {
			get { return ConfigurationResourceManager.GetString("MissingPrivateKey", resourceCulture); }
		}

		/// <summary>Looks up a localized string similar to: Run a PowerShell script that returns the data</summary>
		internal static string PowerShell_Text {
			get { return ConfigurationResourceManager.GetString("PowerShell_Text", resourceCulture); }
		}

		/// <summary>Looks up a localized string similar to: PowerShell</summary>
		internal static string PowerShell_Title {
			get { return ConfigurationResourceManager.GetString("PowerShell_Title", resourceCulture); }
		}

		/// <summary>Looks up a localized string similar to: Sidebar gadget packages (*.gadget)|*.gadget|All files (*.*)|*.*</summary>
		internal static string SidebarFilter {
			get { return ConfigurationResourceManager.GetString("SidebarFilter", resourceCulture); }
		}

		/// <summary>Looks up a localized string similar to: SQL Statement Error</summary>
		internal static string SqlError {
			get { return ConfigurationResourceManager.GetString("SqlError", resourceCulture); }
		}

		/// <summary>Looks up a localized string similar to: Call a web service method described by a WSDL document</summary>
		internal static string WebService_Text {
			get { return ConfigurationResourceManager.GetString("WebService_Text", resourceCulture); }
		}

		/// <summary>Looks up a localized string similar to: Web Service</summary>
		internal static string WebService_Title {
			get { return ConfigurationResourceManager.GetString("WebService_Title", resourceCulture); }
		}

		internal static System.Drawing.Bitmap Access {
			get { return (System.Drawing.Bitmap)ConfigurationResourceManager.GetObject("Access", resourceCulture); }
		}

		internal static System.Drawing.Bitmap Database_Icon {
			get { return (System.Drawing.Bitmap)ConfigurationResourceManager.GetObject("Database_Icon", resourceCulture); }
		}

		internal static System.Drawing.Bitmap Database_IconDisabled {
			get { return (System.Drawing.Bitmap)ConfigurationResourceManager.GetObject("Database_IconDisabled", resourceCulture); }
		}

		internal static System.Drawing.Bitmap ODBC {
			get { return (System.Drawing.Bitmap)ConfigurationResourceManager.GetObject("ODBC", resourceCulture); }
		}

		internal static System.Drawing.Bitmap OleDB {
			get { return (System.Drawing.Bitmap)ConfigurationResourceManager.GetObject("OleDB", resourceCulture); }
		}

		internal static System.Drawing.Bitmap PowerShell_Icon {
			get { return (System.Drawing.Bitmap)ConfigurationResourceManager.GetObject("PowerShell_Icon", resourceCulture); }
		}

		internal static System.Drawing.Bitmap PowerShell_IconDisabled {
			get { return (System.Drawing.Bitmap)ConfigurationResourceManager.GetObject("PowerShell_IconDisabled", resourceCulture); }
		}

		internal static System.Drawing.Bitmap SQLServer {
			get { return (System.Drawing.Bitmap)ConfigurationResourceManager.GetObject("SQLServer", resourceCulture); }
		}

		internal static System.Drawing.Bitmap SidebarImage {
			get { return (System.Drawing.Bitmap)ConfigurationResourceManager.GetObject("SidebarImage", resourceCulture); }
		}

		internal static System.Drawing.Bitmap WebService_Icon {
			get { return (System.Drawing.Bitmap)ConfigurationResourceManager.GetObject("WebService_Icon", resourceCulture); }
		}

		internal static System.Drawing.Bitmap WebService_IconDisabled {
			get { return (System.Drawing.Bitmap)ConfigurationResourceManager.GetObject("WebService_IconDisabled", resourceCulture); }
		}

		internal static System.Drawing.Bitmap sqlPage_Databasename {
			get { return (System.Drawing.Bitmap)ConfigurationResourceManager.GetObject("sqlPage_Databasename", resourceCulture); }
		}

		internal static System.Drawing.Bitmap sqlPage_serverName {
			get { return (System.Drawing.Bitmap)ConfigurationResourceManager.GetObject("sqlPage_serverName", resourceCulture); }
		}

		internal static System.Drawing.Bitmap sqlPage_userAuthentication {
			get { return (System.Drawing.Bitmap)ConfigurationResourceManager.GetObject("sqlPage_userAuthentication", resourceCulture); }
		}
	}
}
