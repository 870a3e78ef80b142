/*
 * Registers the PowerShell snap-in for installers, and the overridden properties give the name,
 * vendor and description shown for it.
 */
using System.ComponentModel;
using System.Management.Automation;
using DravoTec.WinForms;
using DravoTec.WinForms.Maps;
using ValnoVo;

namespace ValnoVo.Commands {
	[RunInstaller(true)]
	public class ValnoVo : PSSnapIn {
		public ValnoVo() {}

		// Set PowerShell snapin info
		public override string Name { get { return "ValnoVo"; } }
		public override string Vendor { get { return "ValnoVo, LLC"; } }
		public override string Description { get { return "Generates Charts"; } }
	}
}
