// Command line of the stand-ins in this folder (see ExtensionServer.cs and Setup.cs):
//   DravoTec.ExtensionService.exe [--url URL] [--data extensions.xml] [--install FOLDER] [--path PATHNAME] [--no-serve]
// --install writes the installer's registry entries for the extensions found in FOLDER and the
// service URL; unless --no-serve, the service then answers at URL until Enter is pressed or the
// process is stopped.
using System;
using System.IO;
using System.Threading;

namespace DravoTec.Stubs.ExtensionService
{
	internal static class Program
	{
		internal const string DefaultUrl = "http://127.0.0.1:8765/ExtensionService/WebService.asmx";

		static int Main(string[] args)
		{
			string url = DefaultUrl;
			string data = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ExtensionService.extensions.xml");
			string install = null, pathName = null;
			bool serve = true;
			for (int i = 0; i < args.Length; i++)
			{
				switch (args[i])
				{
				case "--url": url = args[++i]; break;
				case "--data": data = args[++i]; break;
				case "--install": install = args[++i]; break;
				case "--path": pathName = args[++i]; break;
				case "--no-serve": serve = false; break;
				default:
					Console.Error.WriteLine("usage: DravoTec.ExtensionService.exe [--url URL] [--data FILE] [--install FOLDER] [--path PATHNAME] [--no-serve]");
					return 2;
				}
			}
			if (install != null || pathName != null)
			{
				foreach (Setup.InstalledExtension x in Setup.Install(install, url, pathName))
					Console.WriteLine("installed extension {0} (DravoTec.WinForms.{1}, DravoTec.WinForms.{2})", x.Name, x.ClassName, x.Assembly);
				Console.WriteLine("service URL {0} written to HKLM\\{1}\\Extensions", url, Setup.ProductKey);
			}
			if (!serve)
				return 0;
			using (ExtensionServer server = new ExtensionServer(url, ExtensionServer.Load(data)))
			{
				server.Start();
				Console.WriteLine("extension service at {0} ({1})", url, data);
				if (Console.IsInputRedirected)
					Thread.Sleep(Timeout.Infinite);
				Console.ReadLine();
			}
			return 0;
		}
	}
}
