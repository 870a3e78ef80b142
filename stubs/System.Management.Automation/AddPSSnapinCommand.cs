// Stands in for Windows PowerShell's Add-PSSnapin (Microsoft.PowerShell.Core): adds registered
// snap-ins to the running session, whose commands can be used from the next statement on. ValnoVo
// starts its drill-down and refresh runners with "add-pssnapin <the snap-ins of the recorded
// pipeline>".
namespace System.Management.Automation
{
  using System;
  using System.Management.Automation.Runspaces;

  [Cmdlet("Add", "PSSnapin")]
  internal sealed class AddPSSnapinCommand : Cmdlet
  {
    [Parameter(Position = 0, Mandatory = true)]
    public string[] Name { get; set; }

    protected override void ProcessRecord()
    {
      Runspace runspace = ((InternalHost)CommandRuntime.Host).Context.CurrentRunspace;
      RunspaceConfiguration configuration = runspace.RunspaceConfiguration;
      foreach (string name in Name)
      {
        int before = 0;
        foreach (AssemblyConfigurationEntry entry in configuration.Assemblies)
          before++;
        PSSnapInException warning;
        configuration.AddPSSnapIn(name, out warning);
        if (warning != null)
        {
          WriteWarning(warning.Message);
          continue;
        }
        int index = 0;
        foreach (AssemblyConfigurationEntry entry in configuration.Assemblies)
        {
          if (index++ >= before)
            runspace.Commands.Add(entry);
        }
      }
    }
  }
}
