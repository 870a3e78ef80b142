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
using DravoTec.Designer.Tests;
using Microsoft.Win32;
using ValnoVo;
using ValnoVo.Tests.Cmdlets;
using Xunit;
using MobileGadget = mobile::ValnoVo.Gadget;
using MobileSettings = mobile::ValnoVo.Settings;
using DeviceSettings = mobile::ValnoVo.DeviceSettings;
using PreloadStyle = mobile::ValnoVo.PreloadStyle;
using DisplayForm = mobile::ValnoVo.MobileClient.DisplayForm;
using AddForm = mobile::ValnoVo.MobileClient.AddForm;
using BrowseForm = mobile::ValnoVo.MobileClient.BrowseForm;
using Form1 = mobile::ValnoVo.MobileClient.Form1;
using SettingsForm = mobile::ValnoVo.MobileClient.SettingsForm;
using AboutForm = mobile::ValnoVo.MobileClient.AboutForm;
using MobileComboBox = mobile::ValnoVo.MobileClient.MobileComboBox;
using TouchListBox = mobile::ValnoVo.MobileClient.TouchListBox;

namespace MobileClientTests
{
    /// <summary>
    /// The client's jobs driven through its forms as a user would, against the gadget server
    /// stand-in serving a folder with a gadget of two charts (sales.pgf, in reports/).
    /// </summary>
    [Collection("MobileClient")]
    public class ClientJobTests : IDisposable
    {
        static readonly string[] SettingNames = { "AdjustDPI", "RefreshIfOlder", "Preload", "LastDomain" };
        readonly object[] m_savedSettings = new object[SettingNames.Length];
        readonly string m_folder;
        readonly string m_appData;
        readonly GadgetServer m_server;
        readonly string m_url;

        public ClientJobTests()
        {
            // left open: on Mono, closing a key closes the client's own handle on it too
            RegistryKey key = Registry.CurrentUser.CreateSubKey("ValnoVo");
            for (int i = 0; i < SettingNames.Length; i++)
                m_savedSettings[i] = key.GetValue(SettingNames[i]);
            m_folder = Path.Combine(Path.GetTempPath(), "mobile-jobs-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Path.Combine(m_folder, "reports"));
            m_appData = Path.Combine(m_folder, "device");
            Directory.CreateDirectory(m_appData);
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", m_appData);
            DeviceSettings.Initialize();
            MobileSettings.UseMaps = true;
            MobileSettings.AdjustDPI = 0;
            MobileSettings.RefreshIfOlder = 300;
            MobileSettings.Preload = PreloadStyle.Never;
            if (MobileSettings.DPI == 0)
                MobileSettings.DPI = 96;
            MobileGadget.Load(new ArrayList());
            LicensedValnoVo.Enter();
            SaveGadget(Path.Combine(m_folder, "reports", "sales.pgf"), TimeSpan.Zero);
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            m_server = new GadgetServer(m_folder, port, null, null);
            m_url = "http://localhost:" + port + "/";
        }

        public void Dispose()
        {
            m_server.Dispose();
            LicensedValnoVo.Leave();
            RegistryKey key = Registry.CurrentUser.CreateSubKey("ValnoVo");
            for (int i = 0; i < SettingNames.Length; i++)
            {
                if (m_savedSettings[i] == null)
                    key.DeleteValue(SettingNames[i], false);
                else
                    key.SetValue(SettingNames[i], m_savedSettings[i]);
            }
            MobileSettings.Preload = PreloadStyle.Never;
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", null);
            try { Directory.Delete(m_folder, true); } catch (IOException) { }
        }

        /// <summary>A gadget file of two charts from scripts (three bars, then four), saved as the Creator does.</summary>
        static void SaveGadget(string path, TimeSpan refresh)
        {
            GlobalInfo info = new GlobalInfo(new PresenterSpec(), null);
            info.Init("Chart", Script("10, 40, 25"));
            info.m_currBaseInfo.RefreshInterval = refresh;
            info.m_currBaseInfo.RefreshEnabled = refresh > TimeSpan.Zero;
            // no window: the layout of several charts is not asked for
            info.Configure = true;
            PresenterSpec second = new PresenterSpec();
            second.Identifier = "Chart";
            second.Actions = PresenterActions.Add;
            info.LoadMulti(info.AddFile(second, null), 0);
            info.m_currBaseInfo.DataSource = Script("5, 5, 50, 5");
            info.m_currBaseInfo.Name = "Costs";
            info.SavePGF(path);
        }

        static ValnoVo.Commands.PowershellSource Script(string script)
        {
            ValnoVo.Commands.PowershellSource source = new ValnoVo.Commands.PowershellSource();
            source.PrevCommands = script;
            return source;
        }

        MobileGadget AddGadget()
        {
            MobileGadget gadget = new MobileGadget();
            gadget.URL = m_url + "reports/sales.pgf";
            Assert.Null(GadgetRequestTests.Run((owner, handler) => gadget.BeginUpdate(owner, handler)).Exception);
            gadget.UpdateID();
            MobileGadget.Add(gadget);
            return gadget;
        }

        static object Field(object target, string name)
        {
            for (Type t = target.GetType(); t != null; t = t.BaseType)
            {
                FieldInfo f = t.GetField(name, BindingFlags.Instance | BindingFlags.NonPublic);
                if (f != null)
                    return f.GetValue(target);
            }
            throw new MissingFieldException(name);
        }

        static void Call(object target, string name, params object[] args)
        {
            for (Type t = target.GetType(); t != null; t = t.BaseType)
                foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.DeclaredOnly))
                    if (m.Name == name && m.GetParameters().Length == args.Length)
                    {
                        m.Invoke(target, args);
                        return;
                    }
            throw new MissingMethodException(name);
        }

        static void Menu(object target, string handler)
        {
            Call(target, handler, (object)target, EventArgs.Empty);
        }

        static bool Pump(Func<bool> done, int seconds = 20)
        {
            DateTime limit = DateTime.Now.AddSeconds(seconds);
            while (!done() && DateTime.Now < limit)
            {
                Application.DoEvents();
                Thread.Sleep(10);
            }
            return done();
        }

        static Image Page(DisplayForm form)
        {
            return (Image)Field(form, "m_image");
        }

        static void Tap(Control control, int x, int y)
        {
            MouseEventArgs tap = new MouseEventArgs(MouseButtons.Left, 1, x, y, 0);
            Call(control, "OnMouseDown", tap);
            Call(control, "OnMouseUp", tap);
        }

        static int BluePixels(Image image)
        {
            Bitmap bitmap = (Bitmap)image;
            int count = 0;
            for (int y = 0; y < bitmap.Height; y += 2)
                for (int x = 0; x < bitmap.Width; x += 2)
                {
                    Color c = bitmap.GetPixel(x, y);
                    if (c.B > 150 && c.R < 100)
                        count++;
                }
            return count;
        }

        string CacheFile(MobileGadget gadget, string suffix)
        {
            return Path.Combine(m_appData, "ValnoVo", "Cache", "Img" + gadget.ID + "-" + suffix + ".png");
        }

        [Fact]
        public void AFolderUrlOpensTheBrowserWhichWalksIntoAFolderAndPicksTheGadget()
        {
            using (AddForm form = new AddForm(null))
            {
                form.Show();
                ((TextBox)Field(form, "m_textboxURL")).Text = m_url;
                List<string> rows = new List<string>();
                Modal.Run(() =>
                {
                    Menu(form, "OnNext");
                    Assert.True(Pump(() => ((TextBox)Field(form, "m_textName")).Visible), "the picked gadget did not load");
                }, w =>
                {
                    BrowseForm browse = w.Form as BrowseForm;
                    if (browse == null)
                        return false;
                    TouchListBox list = (TouchListBox)Field(browse, "m_list");
                    rows.Add(Name(list.Items[0]));
                    // a tap on the folder opens it; a tap on the gadget selects it, the caption's ok picks it
                    list.SelectedIndex = 0;
                    Call(browse, "OnTappedItem", (object)list, EventArgs.Empty);
                    Assert.True(Pump(() => Name(list.Items[0]) != "reports"), "the folder did not open");
                    rows.Add(Name(list.Items[0]));
                    list.SelectedIndex = 0;
                    browse.DialogResult = DialogResult.OK;
                    return true;
                }, 300);
                Assert.Equal(new[] { "reports", "sales.pgf" }, rows);
                Assert.Equal(m_url + "reports/sales.pgf", form.Item.URL);
                Assert.Equal("Sales", ((TextBox)Field(form, "m_textName")).Text);
                Assert.Equal(2, form.Item.Pages.Count);
            }
        }

        static string Name(object folderItem)
        {
            return (string)folderItem.GetType().GetProperty("Name").GetValue(folderItem, null);
        }

        [Fact]
        public void NextAndPreviousPageThroughTheGadgetsTwoCharts()
        {
            MobileGadget gadget = AddGadget();
            using (DisplayForm form = new DisplayForm(gadget))
            {
                form.Show();
                Assert.True(Pump(() => Page(form) != null), "the first page did not come");
                int first = BluePixels(Page(form));
                Menu(form, "OnNext");
                Assert.Null(Page(form));
                Assert.True(Pump(() => Page(form) != null), "the second page did not come");
                Assert.Equal("Costs", form.Text);
                // the second chart has one tall bar among three short ones: less of the bar colour
                Assert.True(BluePixels(Page(form)) < first, "the second page shows the first chart");
                // from the first page, previous wraps round to the last
                Menu(form, "OnPrevious");
                Assert.True(Pump(() => Page(form) != null));
                Assert.Equal(first, BluePixels(Page(form)));
                Menu(form, "OnPrevious");
                Assert.True(Pump(() => Page(form) != null));
                Assert.Equal(1, (int)Field(form, "m_position"));
            }
        }
    }
}
