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
using MainForm = mobile::ValnoVo.MobileClient.MainForm;
using SettingsForm = mobile::ValnoVo.MobileClient.SettingsForm;
using AboutForm = mobile::ValnoVo.MobileClient.AboutForm;
using MobileComboBox = mobile::ValnoVo.MobileClient.MobileComboBox;
using TouchListBox = mobile::ValnoVo.MobileClient.TouchListBox;
using ParametersForm = mobile::ValnoVo.MobileClient.ParametersForm;
using DisplayFormPending = mobile::ValnoVo.MobileClient.DisplayFormPending;
using GadgetPageItem = mobile::ValnoVo.GadgetPageItem;
using MobileParameter = mobile::ValnoVo.Data.Parameter;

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

        MobileGadget AddGadget(string file = "sales.pgf")
        {
            MobileGadget gadget = new MobileGadget();
            gadget.URL = m_url + "reports/" + file;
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

        /// <summary>The longest run of bar-coloured pixels down any column and across any row.</summary>
        static Size LongestBarRuns(Image image)
        {
            Bitmap bitmap = (Bitmap)image;
            int down = 0, across = 0;
            for (int x = 0; x < bitmap.Width; x++)
                for (int y = 0, run = 0; y < bitmap.Height; y++)
                {
                    Color c = bitmap.GetPixel(x, y);
                    run = c.B > 150 && c.R < 100 ? run + 1 : 0;
                    down = Math.Max(down, run);
                }
            for (int y = 0; y < bitmap.Height; y++)
                for (int x = 0, run = 0; x < bitmap.Width; x++)
                {
                    Color c = bitmap.GetPixel(x, y);
                    run = c.B > 150 && c.R < 100 ? run + 1 : 0;
                    across = Math.Max(across, run);
                }
            return new Size(across, down);
        }

        static Point LongestRowMiddle(Image image)
        {
            Bitmap bitmap = (Bitmap)image;
            Point best = Point.Empty;
            int longest = 0;
            for (int y = 0; y < bitmap.Height; y++)
                for (int x = 0, run = 0; x < bitmap.Width; x++)
                {
                    Color c = bitmap.GetPixel(x, y);
                    run = c.B > 150 && c.R < 100 ? run + 1 : 0;
                    if (run > longest)
                    {
                        longest = run;
                        best = new Point(x - run / 2, y);
                    }
                }
            return best;
        }

        [Fact]
        public void RotateShowsThePageTurnedAtTheScreensSizeAndKeepsIt()
        {
            MobileGadget gadget = AddGadget();
            using (DisplayForm form = new DisplayForm(gadget))
            {
                form.Show();
                Assert.True(Pump(() => Page(form) != null), "the page did not come");
                Size upright = LongestBarRuns(Page(form));
                Assert.True(upright.Height > upright.Width, "the bars do not stand");
                Image before = Page(form);
                Menu(form, "OnRotate");
                Assert.True(Pump(() => Page(form) != before), "the turned page did not come");
                Assert.Equal(form.ClientSize, Page(form).Size);
                Size turned = LongestBarRuns(Page(form));
                Assert.True(turned.Width > turned.Height, "the bars do not lie");
                // the tap map turned with the page: a tap on the longest lying bar gives its value
                Point tip = LongestRowMiddle(Page(form));
                Tap(form, tip.X, tip.Y);
                Assert.True(Pump(() => Field(form, "m_tooltip") != null, 5), "no tool tip");
                Assert.Contains("40", (string)Field(form, "m_tooltip"));
                // away from the points, the status runs down the right edge in turned text
                Tap(form, 3, form.ClientSize.Height - 3);
                Assert.True(Pump(() => Field(form, "m_tooltip") == null, 5), "the tool tip stayed");
                Tap(form, 3, form.ClientSize.Height - 3);
                Assert.True(Pump(() => (bool)Field(form, "m_showingStatus"), 5), "no status");
                using (Bitmap screen = new Bitmap(form.ClientSize.Width, form.ClientSize.Height))
                {
                    using (Graphics g = Graphics.FromImage(screen))
                        Call(form, "OnPaintBackground", new PaintEventArgs(g, form.ClientRectangle));
                    Rectangle text = Rectangle.Empty;
                    Color fore = DeviceSettings.Instance.StatusForeground;
                    for (int y = 0; y < screen.Height; y++)
                        for (int x = screen.Width - (int)(MobileSettings.DPI * 0.4f) + 2; x < screen.Width; x++)
                            if (screen.GetPixel(x, y).ToArgb() == fore.ToArgb())
                                text = text.IsEmpty ? new Rectangle(x, y, 1, 1) : Rectangle.Union(text, new Rectangle(x, y, 1, 1));
                    Assert.True(text.Height > 3 * MobileSettings.DPI * 0.4f && text.Width < MobileSettings.DPI * 0.4f, "the status text is not turned: " + text);
                }
                Assert.True(File.Exists(CacheFile(gadget, "0PR")));
                form.Close();
            }
            Assert.True(gadget.Rotate);
            Assert.Contains("<Rotate>True</Rotate>", File.ReadAllText(Path.Combine(m_appData, "ValnoVo", "gadget" + gadget.ID + ".xml")), StringComparison.OrdinalIgnoreCase);
        }

        [Fact]
        public void PreloadFetchesTheTurnedPageWhichThenShowsWithoutTheServer()
        {
            MobileSettings.Preload = PreloadStyle.Rotation;
            MobileGadget gadget = AddGadget();
            using (DisplayForm form = new DisplayForm(gadget))
            {
                form.Show();
                Assert.True(Pump(() => Page(form) != null), "the page did not come");
                Assert.True(Pump(() => File.Exists(CacheFile(gadget, "0PR"))), "the turned page was not preloaded");
                Thread.Sleep(200);
                m_server.Dispose();
                Image before = Page(form);
                Menu(form, "OnRotate");
                Assert.True(Pump(() => Page(form) != before), "the preloaded page did not show");
                Assert.Null(Field(form, "m_errorMessage"));
                Assert.True(LongestBarRuns(Page(form)).Width > LongestBarRuns(Page(form)).Height);
            }
        }

        [Fact]
        public void AGadgetOpenedAgainShowsItsCachedPage()
        {
            MobileGadget gadget = AddGadget();
            int bars;
            using (DisplayForm form = new DisplayForm(gadget))
            {
                form.Show();
                Assert.True(Pump(() => Page(form) != null), "the page did not come");
                bars = BluePixels(Page(form));
                form.Close();
            }
            m_server.Dispose();
            using (DisplayForm form = new DisplayForm(gadget))
            {
                form.Show();
                Assert.True(Pump(() => Page(form) != null), "the cached page did not show");
                Pump(() => false, 1);
                Assert.Null(Field(form, "m_errorMessage"));
                Assert.Equal(bars, BluePixels(Page(form)));
            }
        }

        [Fact]
        public void TheRefreshTimerOfTheChartReloadsThePage()
        {
            SaveGadget(Path.Combine(m_folder, "reports", "live.pgf"), TimeSpan.FromSeconds(2));
            MobileGadget gadget = AddGadget("live.pgf");
            Assert.True(gadget.Pages[0].RefreshEnabled);
            Assert.Equal(2000, gadget.Pages[0].RefreshMilliseconds);
            using (DisplayForm form = new DisplayForm(gadget))
            {
                form.Show();
                Assert.True(Pump(() => Page(form) != null), "the page did not come");
                System.Windows.Forms.Timer timer = (System.Windows.Forms.Timer)Field(form, "m_timer");
                Assert.Equal(2000, timer.Interval);
                Image before = Page(form);
                Assert.True(Pump(() => Page(form) != before, 10), "the timer did not reload the page");
            }
        }

        [Fact]
        public void ATapAwayFromThePointsShowsTheStatusAndASecondTapHidesIt()
        {
            MobileGadget gadget = AddGadget();
            using (DisplayForm form = new DisplayForm(gadget))
            {
                form.Show();
                Assert.True(Pump(() => Page(form) != null), "the page did not come");
                Tap(form, form.ClientSize.Width - 3, 3);
                Assert.True(Pump(() => (bool)Field(form, "m_showingStatus"), 5), "no status");
                Assert.Null(Field(form, "m_tooltip"));
                using (Bitmap screen = new Bitmap(form.ClientSize.Width, form.ClientSize.Height))
                {
                    using (Graphics g = Graphics.FromImage(screen))
                        Call(form, "OnPaintBackground", new PaintEventArgs(g, form.ClientRectangle));
                    Assert.Equal(DeviceSettings.Instance.StatusBackground.ToArgb(), screen.GetPixel(2, 2).ToArgb());
                }
                Tap(form, form.ClientSize.Width - 3, 3);
                Assert.True(Pump(() => !(bool)Field(form, "m_showingStatus"), 5), "the status stayed");
            }
        }

        [Fact]
        public void KeysPageTheGadgetAndAKeyedInCodeReloadsIt()
        {
            MobileGadget gadget = AddGadget();
            using (DisplayForm form = new DisplayForm(gadget))
            {
                form.Show();
                Assert.True(Pump(() => Page(form) != null), "the page did not come");
                Call(form, "OnKeyDown", new KeyEventArgs(Keys.Right));
                Assert.True(Pump(() => Page(form) != null), "the next page did not come");
                Assert.Equal("Costs", form.Text);
                Call(form, "OnKeyDown", new KeyEventArgs(Keys.Left));
                Assert.True(Pump(() => Page(form) != null), "the previous page did not come");
                Assert.Equal("Sales", form.Text);
                // digits ended by Return, as a scanner or the keypad gives them
                Image before = Page(form);
                foreach (Keys key in new[] { Keys.D4, Keys.D2, Keys.Return })
                    Call(form, "OnKeyDown", new KeyEventArgs(key));
                Assert.True(Pump(() => Page(form) != before), "the keyed-in code did not reload the page");
            }
        }

        [Fact]
        public void EditRenamesAGadgetAndDeleteRemovesTheCheckedOneWithItsFiles()
        {
            MobileGadget kept = AddGadget();
            MobileGadget dropped = AddGadget();
            kept.Caption = "Sales";
            dropped.Caption = "Old sales";
            MobileGadget.SaveList();
            string folder = Path.Combine(m_appData, "ValnoVo");
            Assert.True(File.Exists(Path.Combine(folder, "gadget" + dropped.ID + ".xml")));
            using (MainForm main = new MainForm())
            {
                main.Show();
                var list = (mobile::ValnoVo.MobileClient.GadgetListBox)Field(main, "m_gadgetList");
                Assert.Equal(2, list.Items.Count);
                Menu(main, "OnEdit");
                // a tap on the check mark of the second row checks it, Delete removes it
                Rectangle row = list.GetItemBounds(1);
                Call(list, "OnTappedItem", 1, new Point(row.Right - 2, row.Top + row.Height / 2));
                Menu(main, "OnList");
                Assert.Single(list.Items);
                // a tap on the row while editing opens the gadget's settings; its caption's ok keeps the new name
                Menu(main, "OnEdit");
                list.SelectedIndex = 0;
                Modal.Run(() => Call(list, "OnTappedItem", 0, new Point(2, list.GetItemBounds(0).Top + 2)), w =>
                {
                    if (!(w.Form is AddForm))
                        return false;
                    ((TextBox)Field(w.Form, "m_textName")).Text = "Sales by region";
                    w.Form.DialogResult = DialogResult.OK;
                    return true;
                });
                Menu(main, "OnOptions");
                main.Close();
            }
            string saved = File.ReadAllText(Path.Combine(folder, "gadgets.xml"));
            Assert.Contains("<Caption>Sales by region</Caption>", saved);
            Assert.DoesNotContain("Old sales", saved);
            Assert.False(File.Exists(Path.Combine(folder, "gadget" + dropped.ID + ".xml")));
            ArrayList listed = new ArrayList();
            MobileGadget.Load(listed);
            Assert.Equal("Sales by region", ((MobileGadget)Assert.Single(listed)).Caption);
        }

        [Fact]
        public void TheSettingsFormKeepsItsValuesInTheRegistry()
        {
            MobileSettings.AdjustDPI = 1;
            MobileSettings.RefreshIfOlder = 300;
            MobileSettings.Preload = PreloadStyle.Rotation;
            Modal.Run(() => { using (SettingsForm form = new SettingsForm()) form.ShowDialog(); }, w =>
            {
                if (!(w.Form is SettingsForm))
                    return false;
                List<Control> values = (List<Control>)Field(Field(w.Form, "m_paramUI"), "m_values");
                ((TrackBar)values[0]).Value = 50;
                ((MobileComboBox)values[1]).SelectedIndex = 3;
                ((MobileComboBox)values[2]).SelectedIndex = 2;
                w.Form.DialogResult = DialogResult.OK;
                return true;
            });
            RegistryKey key = Registry.CurrentUser.CreateSubKey("ValnoVo");
            Assert.Equal("0.5", key.GetValue("AdjustDPI"));
            Assert.Equal("1800", key.GetValue("RefreshIfOlder"));
            Assert.Equal("RotationAndNavigation", key.GetValue("Preload"));
            MobileSettings.Preload = PreloadStyle.Never;
            MobileSettings.Load();
            Assert.Equal(0.5f, MobileSettings.AdjustDPI);
            Assert.Equal(1800, MobileSettings.RefreshIfOlder);
            Assert.Equal(PreloadStyle.RotationAndNavigation, MobileSettings.Preload);
        }

        [Fact]
        public void TheAboutFormShowsTheLinesOfAboutXmlAndTheVersion()
        {
            Directory.CreateDirectory(Path.Combine(m_appData, "ValnoVo"));
            File.WriteAllText(Path.Combine(m_appData, "ValnoVo", "about.xml"),
                "<About><Line>Northwind field office</Line><Line>Help desk 555-0100</Line></About>");
            List<string> texts = new List<string>();
            using (AboutForm form = new AboutForm())
            {
                form.Show();
                foreach (Control c in form.Controls)
                    if (c is Label)
                    {
                        texts.Add(c.Text);
                        // each line is drawn, in the large font the form applies (light on dark)
                        int light = 0;
                        using (Bitmap bitmap = new Bitmap(c.Width, c.Height))
                        {
                            c.DrawToBitmap(bitmap, new Rectangle(0, 0, c.Width, c.Height));
                            for (int x = 0; x < bitmap.Width; x++)
                                for (int y = 0; y < bitmap.Height; y++)
                                    if (bitmap.GetPixel(x, y).GetBrightness() > 0.6f)
                                        light++;
                        }
                        Assert.True(light > 20, "no text drawn: " + c.Text);
                    }
            }
            Assert.Equal("Northwind field office", texts[0]);
            Assert.Equal("Help desk 555-0100", texts[1]);
            Assert.Contains(typeof(AboutForm).Assembly.GetName().Version.ToString(), texts);
        }

        [Fact]
        public void OkOnTheParametersKeepsAStoredDate()
        {
            DateTime day = new DateTime(2024, 3, 5);
            List<MobileParameter> parameters = new List<MobileParameter> { new MobileParameter("From", typeof(DateTime), day) };
            bool changed = true;
            Modal.Run(() => changed = ParametersForm.ShowParameters(parameters), w =>
            {
                if (!(w.Form is ParametersForm))
                    return false;
                w.Form.DialogResult = DialogResult.OK;
                return true;
            });
            Assert.False(changed);
            Assert.Equal(day, parameters[0].CurrentValue);
        }

        [Fact]
        public void ADrillDownGadgetClosedBeforeItCameClosesCleanly()
        {
            MobileGadget parent = new MobileGadget();
            parent.URL = m_url + "reports/sales.pgf";
            GadgetPageItem item = new GadgetPageItem();
            typeof(GadgetPageItem).GetField("m_drillDownTarget", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(item, "sales.pgf");
            DisplayFormPending pending = new DisplayFormPending();
            pending.GadgetParent = parent;
            pending.GadgetPageItem = item;
            Exception error = null;
            ThreadExceptionEventHandler caught = (sender, e) => error = e.Exception;
            Application.ThreadException += caught;
            try
            {
                using (DisplayForm form = new DisplayForm(pending))
                {
                    form.Show();
                    form.Close();
                    // the download's late reply is ignored
                    Pump(() => false, 1);
                }
            }
            finally
            {
                Application.ThreadException -= caught;
            }
            Assert.Null(error);
            Assert.Null(item.DrillDownGadget);
        }
    }
}
