/*
 * Host-side settings and hooks the designer uses: paths, a data table per id, a data-source
 * converter with out flags, license info, style, wizard placement and preview-control creation.
 */
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Windows.Forms;

namespace DravoTec.Designer {
	public interface ISFXDesignerHostService {
		string BasePath { get; }
		DataTable BuildDesignHostDataTable(object id);
		TypeConverter GetDataSourceTypeConverter(out bool createNew, out bool allowNone);
		LicenseInfo ReadLicense();
		string AssemblyFolder { get; }
		DesignerHostStyles Style { get; }
		Point ModifyWizardLocation(Point p);
		void OnCreatedPreviewControl(Control control);
		string ProjectPath { get; }
	}
}
