/*
 * Supplies a designer host service that answers most queries with a neutral result: no data table,
 * no type converter, no host styles, no assembly folder, an unchanged wizard location and an empty
 * project path. Only the base path and the license come from ProductInfo, the license taking its
 * company and user names from the machine configuration.
 */
using System;
using System.Windows.Forms;
using System.ComponentModel;
using System.Data;
using System.ComponentModel.Design.Data;
using System.Drawing;

using DravoTec.WinForms.Internal;

namespace DravoTec.Designer
{
	public class ELDEVEXDesignerHostEmpty : ISFXDesignerHostService
	{
		#region ISFXDesignerHostService Members

		string ISFXDesignerHostService.BasePath
		{
			get	{ return ProductInfo.GetSubdirectory(null); }
		}

		DataTable ISFXDesignerHostService.BuildDesignHostDataTable(object component)
		{ return null; }

		TypeConverter ISFXDesignerHostService.GetDataSourceTypeConverter(out bool ShowTables, out bool ShowProcedures)
		{
			ShowTables = ShowProcedures = false;
			return null;
		}

		LicenseInfo ISFXDesignerHostService.ReadLicense()
		{
			LicenseInfo rc = new LicenseInfo();
			IPersistBase cfg = ProductInfo.ReadMachineConfiguration(null);
			string str = null;
			// The one str variable is passed by ref to each Serialize call, and its value is
			// copied into the license straight after, before the next call reuses it.
			cfg.Serialize("CompanyName", ref str);	rc.Company = str;
			cfg.Serialize("UserName", ref str);		rc.UserName = str;
			cfg.Dispose();
			return rc;
		}

		string ISFXDesignerHostService.AssemblyFolder
		{
			get	{ return null; }
		}

		DesignerHostStyles ISFXDesignerHostService.Style
		{
			get	{ return DesignerHostStyles.None; }
		}

		Point ISFXDesignerHostService.ModifyWizardLocation(Point pt)
		{
			return pt;
		}

		void ISFXDesignerHostService.OnCreatedPreviewControl(System.Windows.Forms.Control ctl)
		{}
		string ISFXDesignerHostService.ProjectPath
		{
			get { return String.Empty; }
		}

		#endregion
	}
}
