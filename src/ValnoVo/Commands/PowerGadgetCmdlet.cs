/*
 * Base class of the ValnoVo cmdlets that do not build a gadget (Send-Mail). It is a plain
 * PowerShell cmdlet: the processing steps, WriteError and CommandRuntime are Cmdlet's own.
 */
using System.Management.Automation;

namespace ValnoVo.Commands
{
	public abstract class PowerGadgetCmdlet : Cmdlet
	{
	}
}
