extern alias mobile;

using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Windows.Forms;
using mobile::ValnoVo;
using mobile::ValnoVo.Data;
using Xunit;

namespace MobileClientTests
{
    /// <summary>
    /// The client against a gadget server on loopback: the definition request, the page request
    /// and its query, the three reply forms, the page cache and deleting a gadget's files.
    /// </summary>
    [Collection("MobileClient")]
    public class GadgetRequestTests : IDisposable
    {
        const string Definition = "<ValnoVo><Caption>ValnoVo</Caption><Modified>77</Modified>" +
            "<Parameters><Count>2</Count>" +
            "<Parameter0><Name>region</Name><Type>System.String</Type><DefaultValue>All</DefaultValue></Parameter0>" +
            "<Parameter1><Name>top</Name><Type>System.Int32</Type></Parameter1></Parameters>" +
            "<Pages><Count>1</Count><Page0><Type>Chart</Type><PageTitle>Sales</PageTitle>" +
            "<ParameterCount>2</ParameterCount><Parameter1>1</Parameter1></Page0></Pages></ValnoVo>";

        readonly string m_appData;
        readonly LoopbackServer m_server;

        public GadgetRequestTests()
        {
            m_appData = Path.Combine(Path.GetTempPath(), "mobile-tests-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(m_appData);
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", m_appData);
            DeviceSettings.Initialize();
            Settings.UseMaps = true;
            Settings.BinaryMaps = true;
            Settings.ShowTime = true;
            Settings.UseCoherence = true;
            Settings.AdjustDPI = 1;
            Gadget.Load(new ArrayList());
            m_server = new LoopbackServer();
        }

        public void Dispose()
        {
            m_server.Dispose();
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", null);
            try { Directory.Delete(m_appData, true); } catch (IOException) { }
        }

        internal static byte[] Png(int width, int height)
        {
            using (Bitmap bmp = new Bitmap(width, height))
            {
                using (Graphics g = Graphics.FromImage(bmp))
                    g.Clear(Color.SteelBlue);
                MemoryStream ms = new MemoryStream();
                bmp.Save(ms, ImageFormat.Png);
                return ms.ToArray();
            }
        }

        /// <summary>
        /// Runs one request of the client and pumps the UI thread until its handler ran.
        /// </summary>
        internal static GadgetEventArgs Run(Func<Control, GadgetEventHandler, IAsyncResult> start)
        {
            GadgetEventArgs result = null;
            using (Control owner = new Control())
            {
                owner.CreateControl();
                IntPtr unused = owner.Handle;
                start(owner, (sender, args) => result = args);
                DateTime limit = DateTime.Now.AddSeconds(20);
                while (result == null && DateTime.Now < limit)
                {
                    Application.DoEvents();
                    Thread.Sleep(10);
                }
            }
            Assert.NotNull(result);
            return result;
        }

        Gadget Subscribe(string path)
        {
            m_server.Reply = ctx => LoopbackServer.Send(ctx, "text/xml", System.Text.Encoding.UTF8.GetBytes(Definition));
            Gadget gadget = new Gadget();
            gadget.URL = m_server.Url + path;
            GadgetEventArgs args = Run((owner, handler) => gadget.BeginUpdate(owner, handler));
            Assert.Null(args.Exception);
            gadget.UpdateID();
            Gadget.Add(gadget);
            return gadget;
        }

        [Fact]
        public void DefinitionRequestAsksForTheGlobalGadgetAndLoadsItsPages()
        {
            Gadget gadget = Subscribe("/g/sales.pgf");

            Assert.Equal("/g/sales.pgf?global=yes&lang=" + DeviceSettings.Language, m_server.Requests.Last());
            // The server's default caption gives way to the file name.
            Assert.Equal("Sales", gadget.Caption);
            Assert.Equal(77, gadget.Modified);
            Assert.Single(gadget.Pages);
            Assert.Equal("Chart", gadget.MainPage);
            Assert.Equal(new[] { "region", "top" }, gadget.Pages[0].UsedParameters(gadget).Select(p => p.Name).ToArray());
        }

        [Fact]
        public void FolderUrlIsBrowsedThroughItsCatalogue()
        {
            m_server.Reply = ctx => LoopbackServer.Send(ctx, "text/xml",
                System.Text.Encoding.UTF8.GetBytes("<ValnoVoBrowse><Item name='a.pgf' mainPage='Chart'/></ValnoVoBrowse>"));
            GadgetEventArgs args = Run((owner, handler) => Gadget.BeginDownloadFolder(m_server.Url + "/g/reports", owner, handler));

            Assert.Equal("/g/reports/__browse.pgf?global=yes&lang=" + DeviceSettings.Language, m_server.Requests.Last());
            Assert.Equal("ValnoVoBrowse", ((System.Xml.XmlDocument)args.Result).DocumentElement.Name);
        }

        [Fact]
        public void PageRequestCarriesSizeDeviceRotationAndChosenParameters()
        {
            Gadget gadget = Subscribe("/g/sales.pgf");
            gadget.Parameters[0].ChangeValue("North & South", ParameterSource.UserInput);
            gadget.Parameters[1].ChangeValue(5, ParameterSource.DefaultValue);
            byte[] png = Png(240, 268);
            m_server.Reply = ctx => LoopbackServer.Send(ctx, "image/png", png);
            Settings.AdjustDPI = 0.5f;

            GadgetEventArgs args = Run((owner, handler) => gadget.BeginGetImage(0, new Size(240, 268), true, 192, owner, handler, null));
            Assert.Null(args.Exception);

            string url = m_server.Requests.Last();
            Assert.StartsWith("/g/sales.pgf?page=0&W=240&H=268&lastmodified=77&deviceDpi=192&deviceID=" + DeviceSettings.DeviceID, url);
            Assert.Contains("&map=binary", url);
            Assert.Contains("&rotate=yes", url);
            // Only the part above 96 DPI is scaled: 96 + (192 - 96) * 0.5.
            Assert.Contains("&dpi=144&", url);
            Assert.Contains("&p_region=North%20%26%20South", url);
            // A value that is only the default is left to the server.
            Assert.DoesNotContain("p_top", url);
        }

        [Fact]
        public void BinaryReplyGivesImageAndMapsAndFillsTheCache()
        {
            Gadget gadget = Subscribe("/g/sales.pgf");
            byte[] png = Png(240, 268);
            byte[] map = PageMapTests.BinaryMap();
            MemoryStream body = new MemoryStream();
            BinaryWriter w = new BinaryWriter(body);
            w.Write(png.Length); w.Write(png); w.Write(1); w.Write(map); w.Write(0); w.Flush();
            m_server.Reply = ctx =>
            {
                ctx.Response.AddHeader("pg-coherenceID", "c42");
                LoopbackServer.Send(ctx, "application/octet-stream", body.ToArray());
            };

            GadgetEventArgs args = Run((owner, handler) => gadget.BeginGetImage(0, new Size(240, 268), true, 96, owner, handler, null));
            Assert.Null(args.Exception);
            ImageOutput output = (ImageOutput)args.Result;
            Assert.Equal(new Size(240, 268), output.Image.Size);
            Assert.Equal("West: 42", output.Maps.Single().Detect(new Point(30, 30), 24).Title);
            Assert.Equal("c42", gadget.Pages[0].Coherence);

            // Portrait (240 x 268) and rotated: Img{ID}-{page}PR.png and the map beside it.
            string cache = Path.Combine(m_appData, "ValnoVo", "Cache");
            Assert.True(File.Exists(Path.Combine(cache, "Img" + gadget.ID + "-0PR.png")));
            Assert.True(File.Exists(Path.Combine(cache, "Map" + gadget.ID + "-0PR.bin")));
            Assert.Equal(new Size(240, 268), gadget.LoadCachedImage(0, false, true).Size);
            Assert.Null(gadget.LoadCachedImage(0, false, false));
            Assert.Null(gadget.LoadCachedImage(0, true, true));
            Assert.Equal("East: 17", gadget.LoadCachedMap(0, false, true).Single().Detect(new Point(156, 50), 24).Title);
            // The page now counts as fresh for this orientation only.
            Assert.NotEqual(DateTime.MinValue, gadget.Pages[0].LastUpdated(false, true));
            Assert.Equal(DateTime.MinValue, gadget.Pages[0].LastUpdated(true, true));
        }

        [Fact]
        public void XmlReplyGivesTheBase64ImageAndCompactMaps()
        {
            Gadget gadget = Subscribe("/g/sales.pgf");
            string xml = "<ValnoVo><Maps><map id='item1' left='0' top='0' width='240' height='200'>" +
                "<rect title='Tip' l='0' t='0' w='50' h='50'/></map></Maps>" +
                "<Image>" + Convert.ToBase64String(Png(200, 100)) + "</Image></ValnoVo>";
            m_server.Reply = ctx => LoopbackServer.Send(ctx, "text/xml; charset=utf-8", System.Text.Encoding.UTF8.GetBytes(xml));

            GadgetEventArgs args = Run((owner, handler) => gadget.BeginGetImage(0, new Size(300, 200), false, 96, owner, handler, null));
            Assert.Null(args.Exception);
            ImageOutput output = (ImageOutput)args.Result;
            Assert.Equal(new Size(200, 100), output.Image.Size);
            Assert.Equal("Tip", output.Maps.Single().Detect(new Point(10, 10), 24).Title);
            // Landscape (300 x 200), not rotated.
            Assert.Equal(new Size(200, 100), gadget.LoadCachedImage(0, true, false).Size);
        }

        [Fact]
        public void LicenceFailureOfTheServerBecomesALicenceError()
        {
            Gadget gadget = Subscribe("/g/sales.pgf");
            m_server.Reply = ctx =>
            {
                ctx.Response.StatusCode = 500;
                ctx.Response.StatusDescription = "pgl-3-expired";
                ctx.Response.Close();
            };
            GadgetEventArgs args = Run((owner, handler) => gadget.BeginGetImage(0, new Size(240, 268), false, 96, owner, handler, null));
            Assert.IsType<PGLicenseException>(args.Exception);
            Assert.Equal("License Error: 3", args.Exception.Message);
        }

        [Fact]
        public void DeletingAGadgetRemovesOnlyItsOwnFiles()
        {
            Gadget first = Subscribe("/g/sales.pgf");
            string cache = Path.Combine(m_appData, "ValnoVo", "Cache");
            Directory.CreateDirectory(cache);
            string own = Path.Combine(cache, "Img" + first.ID + "-0P.png");
            string other = Path.Combine(cache, "Img" + first.ID + "2-0P.png");
            string otherMap = Path.Combine(cache, "Map" + first.ID + "2-0P.bin");
            File.WriteAllBytes(own, Png(2, 2));
            File.WriteAllBytes(other, Png(2, 2));
            File.WriteAllBytes(otherMap, new byte[4]);
            first.Save();
            Assert.True(File.Exists(Path.Combine(m_appData, "ValnoVo", "gadget" + first.ID + ".xml")));

            first.Delete();

            Assert.False(File.Exists(own));
            Assert.False(File.Exists(Path.Combine(m_appData, "ValnoVo", "gadget" + first.ID + ".xml")));
            Assert.True(File.Exists(other));
            Assert.True(File.Exists(otherMap));
            Assert.Null(Gadget.Find(first.ID));
        }

        [Fact]
        public void DeletingAGadgetThatWasNeverShownWorksWithoutACache()
        {
            Gadget gadget = Subscribe("/g/sales.pgf");
            gadget.Delete();
            Assert.Null(Gadget.Find(gadget.ID));
        }
    }

    /// <summary>
    /// A gadget server on a free loopback port: it records each request's path and query and
    /// answers with the test's reply.
    /// </summary>
    sealed class LoopbackServer : IDisposable
    {
        readonly HttpListener m_listener;
        readonly Thread m_thread;
        public readonly List<string> Requests = new List<string>();
        public Action<HttpListenerContext> Reply;
        public readonly string Url;

        public LoopbackServer()
        {
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            Url = "http://127.0.0.1:" + port;
            m_listener = new HttpListener();
            m_listener.Prefixes.Add(Url + "/");
            m_listener.Start();
            m_thread = new Thread(Serve) { IsBackground = true };
            m_thread.Start();
        }

        void Serve()
        {
            while (m_listener.IsListening)
            {
                HttpListenerContext ctx;
                try { ctx = m_listener.GetContext(); }
                catch (HttpListenerException) { return; }
                catch (ObjectDisposedException) { return; }
                lock (Requests)
                    Requests.Add(ctx.Request.RawUrl);
                Reply(ctx);
            }
        }

        public static void Send(HttpListenerContext ctx, string contentType, byte[] body)
        {
            ctx.Response.ContentType = contentType;
            ctx.Response.ContentLength64 = body.Length;
            ctx.Response.OutputStream.Write(body, 0, body.Length);
            ctx.Response.Close();
        }

        public void Dispose()
        {
            m_listener.Stop();
            m_listener.Close();
        }
    }
}
