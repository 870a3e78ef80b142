// Stand-in for the Windows host's System.EnterpriseServices.Internal.Publish, which Mono does not
// implement. GacInstall and GacRemove hand on to Mono's gacutil; the environment variable
// SYSAVO_GAC_ROOT, when set, names the GAC root folder that gacutil works in.
namespace System.EnterpriseServices.Internal
{
  using System;
  using System.Diagnostics;

  public class Publish
  {
    public void GacInstall(string AssemblyPath)
    {
      RunGacUtil("-i \"" + AssemblyPath + "\"");
    }

    public void GacRemove(string AssemblyPath)
    {
      RunGacUtil("-u \"" + AssemblyPath + "\"");
    }

    static void RunGacUtil(string arguments)
    {
      string root = Environment.GetEnvironmentVariable("SYSAVO_GAC_ROOT");
      if (!string.IsNullOrEmpty(root))
        arguments += " -root \"" + root + "\"";

      ProcessStartInfo info = new ProcessStartInfo("gacutil", arguments);
      info.UseShellExecute = false;
      info.RedirectStandardOutput = true;
      info.RedirectStandardError = true;

      using (Process process = Process.Start(info))
      {
        string output = process.StandardOutput.ReadToEnd() + process.StandardError.ReadToEnd();
        process.WaitForExit();
        // gacutil answers 0 for an assembly it did not find to remove; its message tells.
        if (process.ExitCode != 0 || output.Contains("No assemblies found"))
          throw new InvalidOperationException(output);
      }
    }
  }
}
