// Command line of the SMTP receiver stand-in (see SmtpReceiver.cs):
//   ValnoVo.SmtpReceiver.exe [--host ADDRESS] [--port N] [--store FOLDER]
// --host  the address to listen on; default: the Server of ValnoVo's mail setting
//         (<send-mail><Server> in GlobalSettings.xml of the user's ValnoVo folder), else 127.0.0.1
// --port  default 25, the port Send-Mail's SmtpClient uses (the setting names only the host)
// --store the folder for the messages, one NNNN.eml file each; default ./mail
// It runs until Enter is pressed (or the process is stopped).
using System;
using System.IO;
using System.Net;
using System.Xml;

namespace ValnoVo.Stubs.Smtp
{
	internal static class Program
	{
		private static int Main(string[] args)
		{
			string host = null;
			int port = 25;
			string store = "mail";
			try
			{
				for (int i = 0; i < args.Length; i++)
				{
					switch (args[i])
					{
					case "--host": host = args[++i]; break;
					case "--port": port = int.Parse(args[++i]); break;
					case "--store": store = args[++i]; break;
					default: throw new ArgumentException("Unknown option " + args[i]);
					}
				}
			}
			catch (Exception e)
			{
				Console.Error.WriteLine(e.Message);
				Console.Error.WriteLine("usage: ValnoVo.SmtpReceiver [--host ADDRESS] [--port N] [--store FOLDER]");
				return 2;
			}
			if (host == null)
				host = SettingServer() ?? "127.0.0.1";
			IPAddress address;
			if (!IPAddress.TryParse(host, out address))
				address = Dns.GetHostAddresses(host)[0];
			using (SmtpReceiver receiver = new SmtpReceiver(address, port, Path.GetFullPath(store)))
			{
				receiver.Log = Console.Out;
				receiver.Start();
				Console.WriteLine("SMTP receiver on {0}, messages in {1}; Enter stops it.", receiver.EndPoint, Path.GetFullPath(store));
				if (Console.In.ReadLine() == null)
					System.Threading.Thread.Sleep(System.Threading.Timeout.Infinite);
			}
			return 0;
		}

		/// <summary>The mail server ValnoVo's Settings reads (GlobalSettings.xml, element send-mail/Server).</summary>
		private static string SettingServer()
		{
			string file = Path.Combine(Path.Combine(Path.Combine(
				Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "ValnoVo, LLC"), "ValnoVo"), "GlobalSettings.xml");
			if (!File.Exists(file))
				return null;
			XmlReaderSettings settings = new XmlReaderSettings();
			settings.DtdProcessing = DtdProcessing.Prohibit;
			settings.XmlResolver = null;
			XmlDocument document = new XmlDocument();
			using (XmlReader reader = XmlReader.Create(file, settings))
				document.Load(reader);
			XmlNode server = document.SelectSingleNode("/*/send-mail/Server");
			return server == null || server.InnerText.Trim().Length == 0 ? null : server.InnerText.Trim();
		}
	}
}
