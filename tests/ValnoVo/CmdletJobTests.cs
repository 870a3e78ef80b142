using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Management.Automation;
using System.Net;
using System.Reflection;
using System.Text;
using System.Xml;
using DravoTec.WinForms;
using DravoTec.WinForms.Maps;
using ValnoVo.Commands;
using ValnoVo.Stubs.Smtp;
using Xunit;

namespace ValnoVo.Tests.Cmdlets
{
	/// <summary>The licence check stays in force: with no licence the commands stop with the code's message.</summary>
	[Collection("ValnoVo cmdlets")]
	public class LicenceTests
	{
		[Fact]
		public void WithoutALicenceOutChartAndOutGaugeStopWithTheCodesMessage()
		{
			using (Microsoft.Win32.RegistryKey key = Microsoft.Win32.Registry.ClassesRoot.OpenSubKey("Licenses\\6D3D8287-5943-4ab1-8B67-2F0077F6EF81"))
				Assert.Null(key);
			LicensedValnoVo.Leave();
			using (CmdletHost host = new CmdletHost())
			{
				foreach (string script in new string[] { "Out-Chart -Values Sales -Output chart.png", "Out-Gauge -Value Sales -Output gauge.png" })
				{
					Exception e = Record.Exception(() => host.Run(script, CmdletHost.Sales()));
					Assert.NotNull(e);
					string messages = "";
					for (; e != null; e = e.InnerException)
						messages += e.Message + "\n";
					Assert.Contains("ValnoVo License Not Found", messages);
				}
				Assert.False(File.Exists(host.PathOf("chart.png")));
				Assert.False(File.Exists(host.PathOf("gauge.png")));
			}
		}
	}

	/// <summary>One test per job, through the cmdlets as the host runs them, behind the licence check.</summary>
	[Collection("ValnoVo cmdlets")]
	public class CmdletJobTests : IDisposable
	{
		private readonly CmdletHost host = new CmdletHost();

		public CmdletJobTests()
		{
			LicensedValnoVo.Enter();
		}

		public void Dispose()
		{
			host.Dispose();
		}

		[Fact]
		public void OutChartWritesThePipelineToAPngFile()
		{
			host.RunClean("Probe-Chart -Values Sales -Label Region -Gallery Bar -Output chart.png", CmdletHost.Sales());
			Chart chart = ProbeChartCommand.Last.m_chart;
			Assert.Equal(3, chart.Data.Points);
			Assert.Equal(50.0, chart.Data[0, 1]);
			Assert.Equal("Middle", chart.AxisX.Labels[1]);
			using (Bitmap png = CmdletHost.Load(host.PathOf("chart.png")))
			{
				Assert.True(png.Width > 100 && png.Height > 100);
				// the bars are drawn in the colour of the series
				Assert.True(CmdletHost.Count(png, chart.Series[0].Color) > 5000, "no bars of the series colour in the picture");
			}
		}

		[Fact]
		public void OutChartWritesABmpFile()
		{
			// the chart's own picture export (FileFormat.Bitmap) to a .bmp file: a Windows bitmap
			host.RunClean("Out-Chart -Values Sales -Label Region -Output chart.bmp", CmdletHost.Sales());
			byte[] bytes = File.ReadAllBytes(host.PathOf("chart.bmp"));
			Assert.Equal("BM", System.Text.Encoding.ASCII.GetString(bytes, 0, 2));
			using (Bitmap bmp = CmdletHost.Load(host.PathOf("chart.bmp")))
			{
				Assert.True(bmp.Width > 100);
				// the bars, not the "No data" message of a chart left in its serializing state
				Assert.True(CmdletHost.Count(bmp, Color.FromArgb(31, 119, 180)) > 5000, "no bars of the series colour in the picture");
			}
		}

		[Fact(Skip = "Mono's libgdiplus records no metafile: Chart.CreateMetafile (new Metafile(stream, hdc, ...)) leaves the .wmf empty")]
		public void OutChartWritesAWmfFile()
		{
			host.RunClean("Out-Chart -Values Sales -Label Region -Output chart.wmf", CmdletHost.Sales());
			byte[] bytes = File.ReadAllBytes(host.PathOf("chart.wmf"));
			Assert.True(bytes.Length > 100);
		}

		[Fact]
		public void OutChartPipesABitmapToSendMail()
		{
			IPAddress address = CmdletHost.LoopbackAddress();
			using (SmtpReceiver receiver = new SmtpReceiver(address, 25, host.PathOf("mail")))
			{
				receiver.Start();
				host.RunClean("Out-Chart -Values Sales -Label Region | Send-Mail boss@example.com 'Sales chart' 'see the chart' -Server " + address + " -From me@example.com", CmdletHost.Sales());
				Assert.True(receiver.WaitForMessages(1, TimeSpan.FromSeconds(10)));
				ReceivedMessage message = receiver.Messages[0];
				Assert.Equal("me@example.com", message.From);
				Assert.Equal(new string[] { "boss@example.com" }, message.Recipients.ToArray());
				Assert.Contains("Subject: Sales chart", message.Data);
				Assert.True(File.Exists(message.Path));
				using (Bitmap picture = MailTests.ImagePart(message.Data))
				{
					Assert.True(picture.Width > 100);
					// the bars of the data, in the series colour
					Assert.True(CmdletHost.Count(picture, Color.FromArgb(31, 119, 180)) > 5000, "no bars in the mailed picture");
				}
			}
		}

		[Fact]
		public void AModalChartReturnsTheDoubleClickedPointsObjectToThePipeline()
		{
			// With a command after it, Out-Chart shows a modal window; a double click on a point
			// closes it and hands that point's object on. A watcher double-clicks the second bar
			// (or, failing that, closes the window so the test ends).
			System.Threading.Thread watcher = new System.Threading.Thread(() =>
			{
				System.Windows.Forms.Form form = null;
				for (int i = 0; i < 300 && form == null; i++)
				{
					System.Threading.Thread.Sleep(100);
					form = System.Windows.Forms.Application.OpenForms.Cast<System.Windows.Forms.Form>().FirstOrDefault(f => f is ChartForm && f.Visible);
				}
				if (form == null)
					return;
				System.Threading.Thread.Sleep(500);
				form.Invoke((Action)(() => DoubleClickPoint(form, 1)));
				for (int i = 0; i < 30 && !form.IsDisposed && form.Visible; i++)
					System.Threading.Thread.Sleep(100);
				if (!form.IsDisposed && form.Visible)
					form.BeginInvoke((Action)form.Close);
			});
			watcher.IsBackground = true;
			watcher.Start();
			string text = string.Concat(host.RunClean("Out-Chart -Values Sales -Label Region -Gallery Bar | Out-String", CmdletHost.Sales()));
			watcher.Join(5000);
			// the row of the second point alone: Region Middle, Sales 50
			Assert.Contains("Middle", text);
			Assert.Contains("50", text);
			Assert.DoesNotContain("North", text);
		}

		/// <summary>A left double click of the mouse on the chart where it shows the given point of series 0.</summary>
		private static void DoubleClickPoint(System.Windows.Forms.Control form, int point)
		{
			Chart chart = Descendants(form).OfType<Chart>().First();
			System.Windows.Forms.Control surface = chart.Controls.Cast<System.Windows.Forms.Control>().First(c => c.GetType().Name == "ChartSurface");
			for (int y = 0; y < surface.Height; y += 3)
				for (int x = 0; x < surface.Width; x += 3)
				{
					HitTestEventArgs hit = chart.HitTest(x, y);
					if (hit.HitType == HitType.Point && hit.Point == point)
					{
						typeof(System.Windows.Forms.Control).GetMethod("OnMouseDoubleClick", BindingFlags.Instance | BindingFlags.NonPublic)
							.Invoke(surface, new object[] { new System.Windows.Forms.MouseEventArgs(System.Windows.Forms.MouseButtons.Left, 2, x, y, 0) });
						return;
					}
				}
		}

		private static IEnumerable<System.Windows.Forms.Control> Descendants(System.Windows.Forms.Control parent)
		{
			foreach (System.Windows.Forms.Control child in parent.Controls)
			{
				yield return child;
				foreach (System.Windows.Forms.Control grandChild in Descendants(child))
					yield return grandChild;
			}
		}

		[Fact]
		public void SendMailSendsTheTableAndAttachmentsToTheServerOfTheMailSetting()
		{
			IPAddress address = CmdletHost.LoopbackAddress();
			MailSettings mail = Settings.CurrentInstance.Mail;
			string server = mail.Server, from = mail.From;
			string notes = host.Write("notes.txt", "quarterly notes");
			try
			{
				mail.Server = address.ToString();
				mail.From = "Reports <reports@example.com>";
				using (SmtpReceiver receiver = new SmtpReceiver(address, 25, null))
				{
					receiver.Start();
					host.RunClean("Send-Mail 'a@example.com;b@example.com' Figures 'the figures' -Attachments '" + notes + "'", CmdletHost.Sales());
					Assert.True(receiver.WaitForMessages(1, TimeSpan.FromSeconds(10)));
					ReceivedMessage message = receiver.Messages[0];
					Assert.Equal("reports@example.com", message.From);
					Assert.Equal(new string[] { "a@example.com", "b@example.com" }, message.Recipients.ToArray());
					string text = MailTests.Decoded(message.Data);
					Assert.Contains("the figures", text);
					foreach (string region in new string[] { "North", "Middle", "South" })
						Assert.Contains(region, text);
					Assert.Contains("quarterly notes", text);
				}
			}
			finally
			{
				mail.Server = server;
				mail.From = from;
			}
		}

		[Fact]
		public void TabCompletionOffersParametersAndValues()
		{
			string[] names = BaseCommand.TabCompletion("Out-Chart", "Out-Chart -Gal", "-Gal");
			Assert.Contains("-Gallery", names);
			Assert.Contains("-Values", BaseCommand.TabCompletion("Out-Chart", "Out-Chart -Val", "-Val"));
			Assert.Contains("-ColorFrom", BaseCommand.TabCompletion("Out-Map", "Out-Map -Col", "-Col"));
			string[] galleries = BaseCommand.TabCompletion("Out-Chart", "Out-Chart -Gallery P", "P");
			Assert.Contains("Pie", galleries);
			Assert.All(galleries, g => Assert.StartsWith("P", g, StringComparison.OrdinalIgnoreCase));
			string[] sizes = BaseCommand.TabCompletion("Out-Chart", "Out-Chart -Size ", "");
			Assert.Equal("Icon", sizes[0]);
			Assert.Equal("400,300", sizes[sizes.Length - 1]);
			Assert.Null(BaseCommand.TabCompletion("Out-Chart", "Out-Chart -Zzz", "-Zzz"));
		}

		[Theory]
		[InlineData("Radial")]
		[InlineData("Vertical")]
		[InlineData("Horizontal")]
		[InlineData("Digital")]
		public void OutGaugeWritesAGaugeOfTheValueToAPng(string type)
		{
			host.RunClean("Out-Gauge -Value CPU -Type " + type + " -Palette Mesa -Output gauge.png", new object[] { CmdletHost.Row("CPU", 42) });
			using (Bitmap png = CmdletHost.Load(host.PathOf("gauge.png")))
			{
				Assert.True(png.Width > 50 && png.Height > 20);
				Assert.True(CmdletHost.Colours(png) > 3, "blank gauge picture");
			}
		}

		[Fact]
		public void OutMapColoursTheRegionsOfAnSvgOfItsOwn()
		{
			MapFolder.Prepare(host);
			host.RunClean("Probe-Map -MapSource Test -Values Sales -Label Region -ColorFrom Red -ColorTo Blue -Steps 3 -Output map.png", CmdletHost.Sales());
			Chart chart = ProbeMapCommand.Last.m_chart;
			Map map = ProbeMapCommand.Last.Map;
			Assert.Equal(3, map.VisibleMapRegions.Cast<MapRegion>().Count());
			using (Bitmap png = CmdletHost.Load(host.PathOf("map.png")))
			{
				Assert.True(png.Width > 100);
				Assert.True(CmdletHost.Colours(png) > 3);
			}
		}

		[Fact]
		public void OutMapListsTheRegionsOfTheMap()
		{
			MapFolder.Prepare(host);
			List<object> regions = host.RunClean("Out-Map -MapSource Test -ListObjects", CmdletHost.Sales());
			Assert.Equal(new string[] { "Middle", "North", "South" }, regions.Select(r => r.ToString()).OrderBy(r => r).ToArray());
		}

		[Fact]
		public void OutMapFindsItsBuiltInMapInTheMapsFolderOfTheInstallation()
		{
			// the installed layout is the build output (the PathName the installer writes): Out-Map
			// without -MapSource takes the US states map from its Maps folder
			typeof(Settings).GetField("appPath", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, Path.GetDirectoryName(typeof(Settings).Assembly.Location));
			MapGallery.DefaultBasePath = Settings.MapsPath;
			List<object> regions = host.RunClean("Out-Map -ListObjects", CmdletHost.Sales());
			Assert.Contains("TX", regions.Select(r => r.ToString()));
		}

		[Fact]
		public void OutMapColoursTheBuiltInMapsStatesAsTheReadmeStartsIt()
		{
			// The README's commands in the environment its Programs section exports (not the
			// test run's own): --install, then Out-Map on the built-in US map in a host process.
			string root = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, ".."));
			System.Diagnostics.ProcessStartInfo start = new System.Diagnostics.ProcessStartInfo("mono") { UseShellExecute = false, WorkingDirectory = root };
			start.EnvironmentVariables.Remove("MONO_IOMAP");
			string readme = File.ReadAllText(Path.Combine(root, "README.md"));
			string programs = readme.Substring(readme.IndexOf("## Programs"));
			foreach (System.Text.RegularExpressions.Match m in System.Text.RegularExpressions.Regex.Matches(programs.Substring(0, programs.IndexOf("\n## ", 3)), @"export (\w+)=(\S+?)`"))
				start.EnvironmentVariables[m.Groups[1].Value] = m.Groups[2].Value;
			string csv = host.Write("states.csv", "State,Sales\nTX,30\nCA,50\nNY,20\n");
			foreach (string arguments in new string[] { "bin/ValnoVo.PSHost.exe --install",
				"bin/ValnoVo.PSHost.exe --assembly bin/ValnoVo.dll --assembly bin/ValnoVo.Tests.dll --csv " + csv + " --typed Enter-Licensed | Out-Map -Values Sales -Label State -ColorFrom Red -ColorTo Blue -Steps 3 -Output " + host.PathOf("m.png") })
			{
				start.Arguments = arguments;
				using (System.Diagnostics.Process process = System.Diagnostics.Process.Start(start))
				{
					Assert.True(process.WaitForExit(120000), arguments);
					Assert.Equal(0, process.ExitCode);
				}
			}
			Assert.True(File.Exists(host.PathOf("m.png")), "no picture");
			using (Bitmap png = CmdletHost.Load(host.PathOf("m.png")))
			{
				// CA (50) blue, NY (20) red
				Assert.True(CmdletHost.Count(png, Color.FromArgb(0, 0, 255)) > 500, "CA is not coloured");
				Assert.True(CmdletHost.Count(png, Color.FromArgb(255, 0, 0)) > 100, "NY is not coloured");
			}
		}

		[Fact]
		public void OutMapWritesALabelLinkFile()
		{
			MapFolder.Prepare(host);
			string links = host.PathOf("links.xml");
			List<object> said = host.RunClean("Out-Map -MapSource Test -CreateLabelLinkFile '" + links + "'", CmdletHost.Sales());
			Assert.Single(said);
			XmlDocument document = new XmlDocument();
			document.Load(links);
			string[] texts = document.SelectNodes("/LabelLinks/LabelLink/DataText").Cast<XmlNode>().Select(n => n.InnerText).OrderBy(t => t).ToArray();
			Assert.Equal(new string[] { "Middle", "North", "South" }, texts);
			Assert.Equal(3, document.SelectNodes("/LabelLinks/LabelLink/SvgText").Count);
		}
	}

	/// <summary>The application folder with the tests' own map in Maps (the folder the code looks maps up in).</summary>
	internal static class MapFolder
	{
		public const string Svg = @"<?xml version=""1.0"" encoding=""utf-8""?>
<svg xmlns=""http://www.w3.org/2000/svg"" viewBox=""0 0 300 300"">
  <g style=""font-family:Arial;font-size:10"">
    <g id=""North""><path d=""M10 10 H290 V95 H10 z"" style=""fill:#CCCCCC""/><text transform=""matrix(1 0 0 1 150 50)""><tspan x=""0"" y=""0"">North</tspan></text></g>
    <g id=""Middle""><path d=""M10 105 H290 V195 H10 z"" style=""fill:#CCCCCC""/><text transform=""matrix(1 0 0 1 150 150)""><tspan x=""0"" y=""0"">Middle</tspan></text></g>
    <g id=""South""><path d=""M10 205 H290 V290 H10 z"" style=""fill:#CCCCCC""/><text transform=""matrix(1 0 0 1 150 250)""><tspan x=""0"" y=""0"">South</tspan></text></g>
  </g>
</svg>";

		/// <summary>
		/// Writes Maps/Test.svg under the host's folder and makes that folder the application's
		/// (Settings.AppPath, which the installer's PathName value gives the code; no install here).
		/// </summary>
		public static void Prepare(CmdletHost host)
		{
			Directory.CreateDirectory(host.PathOf("Maps"));
			File.WriteAllText(Path.Combine(host.PathOf("Maps"), "Test.svg"), Svg);
			typeof(Settings).GetField("appPath", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, host.Folder);
			// Out-Map sets the map gallery's base path once per process
			MapGallery.DefaultBasePath = Settings.MapsPath;
		}
	}

	internal static class MailTests
	{
		/// <summary>The message with its base64 and quoted-printable parts decoded.</summary>
		public static string Decoded(string data)
		{
			StringBuilder text = new StringBuilder(data);
			foreach (string part in Base64Parts(data))
				text.Append('\n').Append(Encoding.UTF8.GetString(part == null ? new byte[0] : Convert.FromBase64String(part)));
			return text.ToString();
		}

		/// <summary>The first part of type image/... decoded as a picture.</summary>
		public static Bitmap ImagePart(string data)
		{
			int at = data.IndexOf("content-type: image/", StringComparison.OrdinalIgnoreCase);
			Assert.True(at >= 0, "no image part in the message");
			string body = Base64Body(data, at);
			using (MemoryStream stream = new MemoryStream(Convert.FromBase64String(body)))
			using (Bitmap picture = new Bitmap(stream))
				return new Bitmap(picture);
		}

		private static IEnumerable<string> Base64Parts(string data)
		{
			int at = 0;
			while ((at = data.IndexOf("content-transfer-encoding: base64", at, StringComparison.OrdinalIgnoreCase)) >= 0)
			{
				yield return Base64Body(data, at);
				at++;
			}
		}

		/// <summary>The base64 lines after the blank line that ends the part's header at or after 'at'.</summary>
		private static string Base64Body(string data, int at)
		{
			int start = data.IndexOf("\r\n\r\n", at, StringComparison.Ordinal) + 4;
			StringBuilder body = new StringBuilder();
			foreach (string line in data.Substring(start).Split(new string[] { "\r\n" }, StringSplitOptions.None))
			{
				if (line.Length == 0 || line.StartsWith("--", StringComparison.Ordinal))
					break;
				body.Append(line.Trim());
			}
			return body.ToString();
		}
	}
}
