extern alias mobile;

using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using System.Xml;
using ValnoVo;
using ValnoVo.Tests.Cmdlets;
using Xunit;
using MobileGadget = mobile::ValnoVo.Gadget;
using MobileSettings = mobile::ValnoVo.Settings;
using DeviceSettings = mobile::ValnoVo.DeviceSettings;
using GadgetEventArgs = mobile::ValnoVo.GadgetEventArgs;
using ImageOutput = mobile::ValnoVo.ImageOutput;
using DisplayForm = mobile::ValnoVo.MobileClient.DisplayForm;
using AddForm = mobile::ValnoVo.MobileClient.AddForm;
using DravoTec.Designer.Tests;
using PageMap = mobile::ValnoVo.PageMap;
using PageMapItem = mobile::ValnoVo.PageMapItem;

namespace MobileClientTests
{
    /// <summary>
    /// The client against the gadget server stand-in (stubs/GadgetServer), which serves a folder
    /// holding a gadget file made by ValnoVo and renders its page with ValnoVo's code.
    /// </summary>
    [Collection("MobileClient")]
    public class GadgetServerTests : IDisposable
    {
        readonly string m_folder;
        readonly string m_appData;

        public GadgetServerTests()
        {
            m_folder = Path.Combine(Path.GetTempPath(), "gadget-server-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Path.Combine(m_folder, "reports"));
            m_appData = Path.Combine(m_folder, "device");
            Directory.CreateDirectory(m_appData);
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", m_appData);
            DeviceSettings.Initialize();
            MobileSettings.UseMaps = true;
            MobileSettings.AdjustDPI = 0;
            MobileGadget.Load(new ArrayList());
            LicensedValnoVo.Enter();
            // a gadget of three bars from a script, built and saved as the Creator does
            GlobalInfo info = new GlobalInfo(new PresenterSpec(), null);
            ValnoVo.Commands.PowershellSource source = new ValnoVo.Commands.PowershellSource();
            source.PrevCommands = "10, 40, 25";
            info.Init("Chart", source);
            info.SavePGF(Path.Combine(m_folder, "reports", "sales.pgf"));
            // a gadget that drills down in place: its script runs again with the point's value
            info = new GlobalInfo(new PresenterSpec(), null);
            source = new ValnoVo.Commands.PowershellSource();
            source.PrevCommands = "& { (10, 40, 25) + $args }";
            source.DrillDownParameters = new[] { "$_" };
            info.Init("Chart", source);
            info.SavePGF(Path.Combine(m_folder, "reports", "drill.pgf"));
        }

        public void Dispose()
        {
            LicensedValnoVo.Leave();
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", null);
            try { Directory.Delete(m_folder, true); } catch (IOException) { }
        }

        static int FreePort()
        {
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return port;
        }

        [Fact]
        public void ClientBrowsesAddsAndViewsAGadgetRenderedByTheServer()
        {
            int port = FreePort();
            using (new GadgetServer(m_folder, port, null, null))
            {
                string url = "http://localhost:" + port + "/reports";
                GadgetEventArgs args = GadgetRequestTests.Run((owner, handler) => MobileGadget.BeginDownloadFolder(url, owner, handler));
                Assert.Null(args.Exception);
                XmlElement entry = (XmlElement)((XmlDocument)args.Result).DocumentElement.FirstChild;
                Assert.Equal("sales.pgf", entry.GetAttribute("name"));
                Assert.Equal("Chart", entry.GetAttribute("mainPage"));

                MobileGadget gadget = new MobileGadget();
                gadget.URL = url + "/sales.pgf";
                args = GadgetRequestTests.Run((owner, handler) => gadget.BeginUpdate(owner, handler));
                Assert.Null(args.Exception);
                Assert.Equal("Sales", gadget.Caption);
                Assert.Equal("Chart", gadget.Pages[0].Type);
                gadget.UpdateID();
                MobileGadget.Add(gadget);

                args = GadgetRequestTests.Run((owner, handler) => gadget.BeginGetImage(0, new Size(240, 200), false, 96, owner, handler, null));
                Assert.Null(args.Exception);
                ImageOutput output = (ImageOutput)args.Result;
                Assert.Equal(new Size(240, 200), output.Image.Size);
                // the tallest bar's tool tip is found where the page shows it
                PageMapItem tallest = null;
                foreach (PageMap map in output.Maps)
                    for (int y = 0; y < 200 && tallest == null; y += 2)
                        for (int x = 0; x < 240 && tallest == null; x += 2)
                        {
                            PageMapItem item = map.Detect(new Point(x, y), 0);
                            if (item != null && item.Title.Contains("40"))
                                tallest = item;
                        }
                Assert.NotNull(tallest);
                // the core's default mask: an empty point label leaves no separator behind
                Assert.Equal("Value\n40", tallest.Title);
            }
        }

        /// <summary>A gadget of the server, added and shown in the gadget window once its page came.</summary>
        static DisplayForm ShowGadget(int port, string file)
        {
            MobileSettings.BinaryMaps = true;
            MobileGadget gadget = new MobileGadget();
            gadget.URL = "http://localhost:" + port + "/reports/" + file;
            Assert.Null(GadgetRequestTests.Run((owner, handler) => gadget.BeginUpdate(owner, handler)).Exception);
            gadget.UpdateID();
            MobileGadget.Add(gadget);
            DisplayForm form = new DisplayForm(gadget);
            form.Show();
            Assert.True(Pump(() => Field(form, "m_image") != null), "the page did not come");
            return form;
        }

        static List<string> Titles(DisplayForm form)
        {
            List<string> titles = new List<string>();
            List<PageMap> maps = (List<PageMap>)Field(form, "m_maps");
            if (maps != null)
                foreach (PageMap map in maps)
                    foreach (PageMapItem item in (IEnumerable<PageMapItem>)typeof(PageMap).GetField("m_items", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(map))
                        titles.Add(item.Title);
            titles.Sort();
            return titles;
        }

        [Fact]
        public void ADoubleTapOnAPointDrillsDownWithItsValue()
        {
            int port = FreePort();
            using (new GadgetServer(m_folder, port, null, null))
            using (DisplayForm form = ShowGadget(port, "drill.pgf"))
            {
                TapTallestBar(form, 2);
                // the script ran again with the tapped point's value: 10, 40, 25 and 40
                Assert.True(Pump(() => Titles(form).Count == 4), "no drill-down: " + string.Join("|", Titles(form)));
                Assert.Equal(new[] { "Value\n10", "Value\n25", "Value\n40", "Value\n40" }, Titles(form));
                Assert.Equal("40", ((MobileGadget)Field(form, "m_gadget")).Parameters[0].CurrentValue);
            }
        }

        [Fact]
        public void AParameterSetInTheParametersFormChangesTheServedPage()
        {
            int port = FreePort();
            using (new GadgetServer(m_folder, port, null, null))
            using (DisplayForm form = ShowGadget(port, "drill.pgf"))
            {
                Assert.Equal(3, Titles(form).Count);
                // the client's main form takes the screen's DPI before it opens any other
                if (MobileSettings.DPI == 0)
                    using (Bitmap screen = new Bitmap(1, 1))
                    using (Graphics g = Graphics.FromImage(screen))
                        MobileSettings.DPI = g.DpiY;
                MethodInfo parameters = typeof(DisplayForm).GetMethod("OnParameters", BindingFlags.Instance | BindingFlags.NonPublic);
                Modal.Run(() => parameters.Invoke(form, new object[] { form, EventArgs.Empty }), w =>
                {
                    TextBox box = Find<TextBox>(w.Form);
                    box.Text = "7";
                    w.Form.DialogResult = DialogResult.OK;
                    w.Form.Close();
                    return true;
                });
                Assert.True(Pump(() => Titles(form).Count == 4), "the page did not change: " + string.Join("|", Titles(form)));
                Assert.Contains("Value\n7", Titles(form));
            }
        }

        static T Find<T>(Control parent) where T : Control
        {
            foreach (Control child in parent.Controls)
            {
                T found = child as T ?? Find<T>(child);
                if (found != null)
                    return found;
            }
            return null;
        }

        [Fact]
        public void TheGadgetWindowShowsTheServersPageAndATapShowsThePointsToolTip()
        {
            int port = FreePort();
            using (new GadgetServer(m_folder, port, null, null))
            {
                using (DisplayForm form = ShowGadget(port, "sales.pgf"))
                {
                    Image page = (Image)Field(form, "m_image");
                    Assert.Equal(form.ClientSize, page.Size);
                    // a tap on the tallest bar shows its tool tip
                    TapTallestBar(form, 1);
                    Assert.True(Pump(() => Field(form, "m_tooltip") != null), "no tool tip");
                    Assert.Contains("40", (string)Field(form, "m_tooltip"));
                }
            }
        }

        static object Field(object target, string name)
        {
            return target.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(target);
        }

        static bool Pump(Func<bool> done)
        {
            DateTime limit = DateTime.Now.AddSeconds(20);
            while (!done() && DateTime.Now < limit)
            {
                Application.DoEvents();
                Thread.Sleep(10);
            }
            return done();
        }

        /// <summary>Taps the tallest bar of the page shown (its highest coloured pixel) once or twice.</summary>
        static void TapTallestBar(DisplayForm form, int taps)
        {
            Point top = TallestBar((Bitmap)Field(form, "m_image"));
            MethodInfo down = typeof(Control).GetMethod("OnMouseDown", BindingFlags.Instance | BindingFlags.NonPublic);
            MethodInfo up = typeof(Control).GetMethod("OnMouseUp", BindingFlags.Instance | BindingFlags.NonPublic);
            MouseEventArgs tap = new MouseEventArgs(MouseButtons.Left, 1, top.X, top.Y + 3, 0);
            for (int i = 0; i < taps; i++)
            {
                down.Invoke(form, new object[] { tap });
                up.Invoke(form, new object[] { tap });
            }
        }

        static Point TallestBar(Bitmap page)
        {
            for (int y = 0; y < page.Height; y++)
                for (int x = 0; x < page.Width * 2 / 3; x++)
                {
                    Color c = page.GetPixel(x, y);
                    if (c.B > 150 && c.R < 100)
                        return new Point(x, y);
                }
            throw new InvalidOperationException("no bar");
        }

        [Fact]
        public void AddingAGadgetOfAServerWithAUserAsksForTheUserThenLoadsIt()
        {
            int port = FreePort();
            // the client's main form takes the screen's DPI before it opens any other
            if (MobileSettings.DPI == 0)
                using (Bitmap screen = new Bitmap(1, 1))
                using (Graphics g = Graphics.FromImage(screen))
                    MobileSettings.DPI = g.DpiY;
            using (new GadgetServer(m_folder, port, "ann", "secret"))
            using (AddForm form = new AddForm())
            {
                form.Show();
                MethodInfo next = typeof(AddForm).GetMethod("OnNext", BindingFlags.Instance | BindingFlags.NonPublic);
                ((TextBox)Field(form, "m_textboxURL")).Text = "http://localhost:" + port + "/reports/sales.pgf";
                List<SeenWindow> seen = Modal.Run(() =>
                {
                    next.Invoke(form, new object[] { form, EventArgs.Empty });
                    Assert.True(Pump(() => ((TextBox)Field(form, "m_textUser")).Visible), "the user was not asked for");
                });
                Assert.Contains(seen, w => w.Message == "Please provide User Info");

                ((TextBox)Field(form, "m_textUser")).Text = "ann";
                ((TextBox)Field(form, "m_textPassword")).Text = "secret";
                next.Invoke(form, new object[] { form, EventArgs.Empty });
                Assert.True(Pump(() => ((TextBox)Field(form, "m_textName")).Visible), "the gadget did not load");
                Assert.Equal("Chart", form.Item.Pages[0].Type);
                Assert.Equal("Sales", ((TextBox)Field(form, "m_textName")).Text);
            }
        }
    }
}
