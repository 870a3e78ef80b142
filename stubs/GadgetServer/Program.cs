// The start of the gadget server stand-in (see GadgetServer.cs):
//   ValnoVo.GadgetServer.exe <folder> [port] [user password]
using System;
using System.Globalization;
using System.Threading;

[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("ValnoVo.Tests")]

namespace ValnoVo
{
    internal static class Program
    {
        [STAThread]
        private static int Main(string[] args)
        {
            if (args.Length < 1)
            {
                Console.Error.WriteLine("usage: ValnoVo.GadgetServer.exe <folder> [port] [user password]");
                return 1;
            }
            // the pages are ValnoVo's: its licence check stays in force here as in the presenter
            string licenseError = ChartLicense.EnsureLicensed(false);
            if (licenseError != null)
            {
                Console.Error.WriteLine(licenseError);
                return 2;
            }
            int port = args.Length > 1 ? int.Parse(args[1], CultureInfo.InvariantCulture) : 8080;
            using (new GadgetServer(args[0], port, args.Length > 3 ? args[2] : null, args.Length > 3 ? args[3] : null))
            {
                Console.WriteLine("serving {0} at http://localhost:{1}/", args[0], port);
                Thread.Sleep(Timeout.Infinite);
            }
            return 0;
        }
    }
}
