using System;
using System.Diagnostics;
using System.IO;
using System.Threading;

namespace DravoTec.WinForms.Tests.Files
{
	/// <summary>
	/// System.Drawing.Printing under Mono prints through CUPS and refuses to start a document (even
	/// into a PreviewPrintController) when no printer is installed. When the machine's CUPS has no
	/// printer, a private CUPS server is started here in a temporary folder, with one queue
	/// ("Files", Debian's cups-pdf PPD, device file:///dev/null), and CUPS_SERVER points this
	/// process at it; it is stopped when the tests end. Needs Debian's cups and
	/// printer-driver-cups-pdf.
	/// </summary>
	internal static class PrintQueue
	{
		private static readonly object sync = new object();
		private static bool ready;
		private static Process server;
		private static string folder;

		public static void Ensure()
		{
			lock (sync)
			{
				if (ready)
					return;
				ready = true;
				if (Environment.GetEnvironmentVariable("CUPS_SERVER") != null || Run("lpstat", "-p").Contains("printer "))
					return;
				folder = Path.Combine(Path.GetTempPath(), "files-cups-" + Guid.NewGuid().ToString("N"));
				foreach (string sub in new[] { "spool", "cache", "state", "tmp" })
					Directory.CreateDirectory(Path.Combine(folder, sub));
				string socket = Path.Combine(folder, "cups.sock");
				File.WriteAllText(Path.Combine(folder, "cupsd.conf"), "Listen " + socket + "\nDefaultAuthType None\n"
					+ "<Location />\n  Order allow,deny\n  Allow all\n</Location>\n<Location /admin>\n  Order allow,deny\n  Allow all\n</Location>\n");
				File.WriteAllText(Path.Combine(folder, "cups-files.conf"), "ServerRoot " + folder + "\nRequestRoot " + folder + "/spool\n"
					+ "CacheDir " + folder + "/cache\nStateDir " + folder + "/state\nTempDir " + folder + "/tmp\nServerBin /usr/lib/cups\n"
					+ "DataDir /usr/share/cups\nErrorLog " + folder + "/error_log\nAccessLog " + folder + "/access_log\n"
					+ "PageLog " + folder + "/page_log\nFileDevice Yes\n");
				server = Process.Start(new ProcessStartInfo("cupsd", "-f -c " + folder + "/cupsd.conf -s " + folder + "/cups-files.conf") { UseShellExecute = false });
				for (int i = 0; i < 50 && !File.Exists(socket); i++)
					Thread.Sleep(100);
				Run("lpadmin", "-h " + socket + " -p Files -v file:///dev/null -E -P /usr/share/ppd/cups-pdf/CUPS-PDF_opt.ppd");
				Run("lpadmin", "-h " + socket + " -d Files");
				Environment.SetEnvironmentVariable("CUPS_SERVER", socket);
				EventHandler stop = delegate
				{
					lock (sync)
					{
						if (server == null)
							return;
						server.Kill();
						server.WaitForExit(5000);
						server = null;
						Directory.Delete(folder, true);
					}
				};
				AppDomain.CurrentDomain.DomainUnload += stop;
				AppDomain.CurrentDomain.ProcessExit += stop;
			}
		}

		private static string Run(string command, string arguments)
		{
			ProcessStartInfo start = new ProcessStartInfo(command, arguments)
			{
				UseShellExecute = false,
				RedirectStandardOutput = true,
				RedirectStandardError = true,
			};
			using (Process process = Process.Start(start))
			{
				string output = process.StandardOutput.ReadToEnd();
				process.StandardError.ReadToEnd();
				process.WaitForExit();
				return output;
			}
		}
	}
}
