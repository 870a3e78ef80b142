/*
 * Installs an assembly into, or removes it from, the global assembly cache using the Publish class
 * from System.EnterpriseServices.Internal. Main checks the switch, then passes the second argument
 * to one of two wrappers, which report any exception and set exit code 1.
 */
namespace SysaVo.GacUtil
{
  using System;
  using System.EnterpriseServices.Internal;

  internal class Program
  {
    static void Main(string[] args)
    {
      // Too few arguments, or a switch other than exactly "/i" or "/u" (case-sensitive), prints
      // usage but leaves the exit code at 0. Arguments after the second are ignored.
      if ((args.Length < 2) || ((args[0] != ("/i")) && (args[0] != ("/u"))))
      {
        Console.Write("Invalid use. You need to specify either /i (install) or /u (uninstall) and an assembly name");

        return;
      }

      if (args[0] == ("/i"))
      {
        GacInstall(args[1]);
      }
      else
      {
        GacRemove(args[1]);
      }
    }

    static void GacInstall(string assemblyName)
    {
      Publish objPub = new Publish();

      // Any failure is reported with the exception detail and the process exits with a failure
      // code.
      try
      {
        objPub.GacInstall(assemblyName);
      }
      catch (Exception ex)
      {
        Console.Write("Error trying to install the assembly into the GAC: " + ex.Message);
        Environment.ExitCode = 1;
      }
    }

    static void GacRemove(string assemblyName)
    {
      Publish objPub = new Publish();

      try
      {
        objPub.GacRemove(assemblyName);
      }
      catch (Exception ex)
      {
        Console.Write("Error trying to remove the assembly from the GAC: " + ex.Message);
        Environment.ExitCode = 1;
      }
    }
  }
}
