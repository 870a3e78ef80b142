extern alias mobile;

using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using Microsoft.Win32;
using mobile::ValnoVo;
using Parameter = mobile::ValnoVo.Data.Parameter;
using Xunit;

namespace MobileClientTests
{
    /// <summary>
    /// What the client keeps between runs: its settings under HKCU\ValnoVo, the gadget list in
    /// gadgets.xml with one gadget{ID}.xml per gadget, and the password only in protected form.
    /// </summary>
    [Collection("MobileClient")]
    public class PersistenceTests : IDisposable
    {
        static readonly string[] SettingNames = { "AdjustDPI", "RefreshIfOlder", "Preload" };
        readonly object[] m_savedSettings = new object[SettingNames.Length];
        readonly string m_appData;

        public PersistenceTests()
        {
            // left open: on Mono, closing a key closes the client's own handle on it too
            RegistryKey key = Registry.CurrentUser.CreateSubKey("ValnoVo");
            for (int i = 0; i < SettingNames.Length; i++)
                m_savedSettings[i] = key.GetValue(SettingNames[i]);
            m_appData = Path.Combine(Path.GetTempPath(), "mobile-tests-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(m_appData);
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", m_appData);
            DeviceSettings.Initialize();
        }

        public void Dispose()
        {
            RegistryKey key = Registry.CurrentUser.CreateSubKey("ValnoVo");
            for (int i = 0; i < SettingNames.Length; i++)
            {
                if (m_savedSettings[i] == null)
                    key.DeleteValue(SettingNames[i], false);
                else
                    key.SetValue(SettingNames[i], m_savedSettings[i]);
            }
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", null);
            try { Directory.Delete(m_appData, true); } catch (IOException) { }
        }

        [Fact]
        public void SettingsComeBackAfterSaveAndLoad()
        {
            Settings.AdjustDPI = 0.75f;
            Settings.RefreshIfOlder = 1800;
            Settings.Preload = PreloadStyle.RotationAndNavigation;
            Settings.Save();

            Settings.AdjustDPI = 1;
            Settings.RefreshIfOlder = 300;
            Settings.Preload = PreloadStyle.Never;
            Settings.Load();

            Assert.Equal(0.75f, Settings.AdjustDPI);
            Assert.Equal(1800, Settings.RefreshIfOlder);
            Assert.Equal(PreloadStyle.RotationAndNavigation, Settings.Preload);
        }

        [Fact]
        public void GadgetListAndPasswordSurviveARestart()
        {
            Gadget.Load(new ArrayList());
            Gadget gadget = new Gadget();
            gadget.URL = "http://127.0.0.1:1/g/sales.pgf";
            gadget.Caption = "Sales";
            gadget.User = "joe";
            gadget.Password = "s3cr3t-pw";
            gadget.Pages.Add(new GadgetPage());
            gadget.ForceDirty();
            gadget.UpdateID();
            Gadget.Add(gadget);
            Gadget.SaveList();

            string folder = Path.Combine(m_appData, "ValnoVo");
            string own = File.ReadAllText(Path.Combine(folder, "gadget" + gadget.ID + ".xml"));
            Assert.Contains("<User>joe</User>", own);
            Assert.Contains("<Password>", own);
            Assert.DoesNotContain("s3cr3t-pw", own);
            Assert.Contains("<Caption>Sales</Caption>", File.ReadAllText(Path.Combine(folder, "gadgets.xml")));

            ArrayList list = new ArrayList();
            Gadget.Load(list);
            Gadget loaded = (Gadget)Assert.Single(list);
            Assert.Equal("Sales", loaded.Caption);
            Assert.Equal(gadget.ID, loaded.ID);
            loaded.Load();
            Assert.Equal("http://127.0.0.1:1/g/sales.pgf", loaded.URL);
            Assert.Equal("joe", loaded.User);
            Assert.Equal("s3cr3t-pw", loaded.Password);

            // A new gadget gets an ID above every stored one.
            Gadget next = new Gadget();
            next.UpdateID();
            Assert.True(next.ID > gadget.ID);
        }

        [Fact]
        public void ADateParameterComesBackAfterSaveAndLoad()
        {
            Gadget.Load(new ArrayList());
            Gadget gadget = new Gadget();
            gadget.URL = "http://127.0.0.1:1/g/sales.pgf";
            gadget.Pages.Add(new GadgetPage());
            DateTime day = new DateTime(2024, 3, 5);
            List<Parameter> parameters = new List<Parameter> { new Parameter("From", typeof(DateTime), day) };
            typeof(Gadget).GetField("m_parameters", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(gadget, parameters);
            gadget.ForceDirty();
            gadget.UpdateID();
            Gadget.Add(gadget);
            Gadget.SaveList();

            ArrayList list = new ArrayList();
            Gadget.Load(list);
            Gadget loaded = (Gadget)Assert.Single(list);
            loaded.Load();
            Assert.Equal(day, loaded.Parameters[0].CurrentValue);
        }
    }
}
