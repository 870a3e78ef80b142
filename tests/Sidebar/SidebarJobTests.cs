using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using Microsoft.Win32;
using ValnoVo.Commands;
using ValnoVo.Configuration;
using Xunit;

namespace ValnoVo.SidebarTests
{
	/// <summary>
	/// The sidebar gadget's jobs, through the code the sidebar reaches: ActiveGadget
	/// (ValnoVo.SidebarGadget) loads the presenter from ValnoVo.SidebarPresenter.dll, the tests call
	/// it as the HTML gadget does, and Out-Chart (through the PowerShell stand-in) sends to its IPC
	/// service.
	/// </summary>
	[Collection("Sidebar")]
	public class SidebarJobTests
	{
		private static string NewName()
		{
			return "sb" + Guid.NewGuid().ToString("N").Substring(0, 8);
		}

		/// <summary>A docked gadget of that name, showing a bar chart Out-Chart -Sidebar sent.</summary>
		private static SidebarPresenter GadgetWithChart(string name, out ActiveGadget gadget)
		{
			gadget = SidebarHost.Create();
			SidebarPresenter presenter = (SidebarPresenter)gadget.Presenter;
			SidebarHost.OnUi(() => { presenter.OnDock(name); return true; });
			SidebarHost.Run("Out-Chart -Sidebar " + name + " -Name first -Gallery Bar", "a", 10, "b", 50, "c", 30);
			Assert.True(SidebarHost.WaitFor(() => presenter.ItemsCount == 1 && presenter.GadgetIdentifier == "Chart"), "the chart did not reach the gadget");
			return presenter;
		}

		[Fact]
		public void WithoutALicenceTheGadgetPaintsTheLicenceMessage()
		{
			SidebarHost.Leave();
			ActiveGadget gadget = SidebarHost.Create();
			try
			{
				SidebarPresenter presenter = (SidebarPresenter)gadget.Presenter;
				SidebarHost.OnUi(() => { presenter.ShowEmpty(); return true; });
				Bitmap bitmap = SidebarHost.Paint(presenter, 130, 120);
				// the message alone is drawn, in white, on the sidebar's colour (no chart fills it)
				int white = 0;
				for (int x = 0; x < bitmap.Width; x++)
					for (int y = 0; y < bitmap.Height; y++)
						if (bitmap.GetPixel(x, y).GetBrightness() > 0.9f)
							white++;
				Assert.True(white > 50, "no message painted: " + white);
				Assert.True(SidebarHost.CountNot(bitmap, Color.FromArgb(40, 48, 64)) < 130 * 120 / 4);
				Assert.Equal(0, presenter.ItemsCount);
			}
			finally
			{
				SidebarHost.Close(gadget);
			}
		}

		[Fact]
		public void OutChartSidebarSendsTheChartToTheNamedGadgetWhichTheGadgetsQueryLists()
		{
			SidebarHost.Enter();
			string name = NewName();
			ActiveGadget gadget;
			SidebarPresenter presenter = GadgetWithChart(name, out gadget);
			try
			{
				// Tab completion of -Sidebar asks the service "*gadgets"
				string[] names = BaseCommand.TabCompletion("Out-Chart", "Out-Chart -Sidebar ", "");
				Assert.Contains(name, names);
				// the gadget paints the bars
				Bitmap bitmap = SidebarHost.Paint(presenter, 130, 120);
				Assert.True(SidebarHost.CountNot(bitmap, Color.FromArgb(40, 48, 64)) > 2000);
			}
			finally
			{
				SidebarHost.Close(gadget);
				SidebarHost.Leave();
			}
		}
	
		[Fact]
		public void OutChartSidebarJoinsAGadgetShownEmpty()
		{
			SidebarHost.Enter();
			string name = NewName();
			ActiveGadget gadget = SidebarHost.Create();
			SidebarPresenter presenter = (SidebarPresenter)gadget.Presenter;
			try
			{
				// the host started without a file shows the empty chart, then the chart is sent
				SidebarHost.OnUi(() => { presenter.OnDock(name); presenter.ShowEmpty(); return true; });
				SidebarHost.Run("Out-Chart -Sidebar " + name + " -Gallery Bar", "a", 10, "b", 50, "c", 30);
				Assert.True(SidebarHost.WaitFor(() => presenter.ItemsCount == 2 && presenter.CurrentIndex == 1), "the chart did not reach the gadget");
				DravoTec.WinForms.Chart chart = ((ChartInfo)presenter.globalInfo.m_currBaseInfo).m_chart;
				Assert.Equal("10|50|30", string.Join("|", new[] { chart.Data[0, 0], chart.Data[0, 1], chart.Data[0, 2] }));
			}
			finally
			{
				SidebarHost.Close(gadget);
				SidebarHost.Leave();
			}
		}

		/// <summary>
		/// The host example as `ValnoVo.SidebarHost --file script.pgf --png out.png --exit [more]` starts
		/// it, on a gadget whose three bars come from the script, saved as the Creator does. A designer
		/// the host opens (--settings) is handed to designer five seconds after it shows, then closed.
		/// Returns the blue pixels (the bars) of the picture the host saved.
		/// </summary>
		private static int HostBars(string script, Action<ConfigurationFormBase> designer, params string[] more)
		{
			SidebarHost.Enter();
			string folder = Path.Combine(Path.GetTempPath(), NewName());
			Directory.CreateDirectory(folder);
			string file = Path.Combine(folder, "script.pgf"), png = Path.Combine(folder, "out.png");
			// the host records the install folder, as the installer does; what was there is put back
			const string install = "Software\\ValnoVo, LLC\\ValnoVo\\1.0";
			RegistryKey before = Registry.LocalMachine.OpenSubKey(install);
			object pathName = before == null ? null : before.GetValue("PathName");
			try
			{
				GlobalInfo info = new GlobalInfo(new PresenterSpec(), null);
				PowershellSource source = new PowershellSource();
				source.PrevCommands = script;
				info.Init("Chart", source);
				info.SavePGF(file);
				Assembly host = Assembly.LoadFrom(Path.Combine(Path.GetDirectoryName(typeof(SidebarPresenter).Assembly.Location), "ValnoVo.SidebarHost.exe"));
				Exception error = null;
				Thread thread = new Thread(delegate()
				{
					try { host.EntryPoint.Invoke(null, new object[] { new[] { "--name", NewName(), "--file", file, "--png", png, "--exit" }.Concat(more).ToArray() }); }
					catch (Exception e) { error = e; }
				});
				thread.SetApartmentState(ApartmentState.STA);
				thread.Start();
				DateTime shown = DateTime.MaxValue;
				for (DateTime end = DateTime.Now.AddSeconds(60); !thread.Join(200) && DateTime.Now < end; )
					foreach (System.Windows.Forms.Form form in new System.Collections.ArrayList(System.Windows.Forms.Application.OpenForms))
						if (form is ConfigurationFormBase && form.Visible)
						{
							if (shown == DateTime.MaxValue)
								shown = DateTime.Now;
							else if (DateTime.Now - shown > TimeSpan.FromSeconds(5))
								form.Invoke(new Action(delegate { designer((ConfigurationFormBase)form); form.Close(); }));
						}
				Assert.False(thread.IsAlive, "the host did not exit");
				Assert.Null(error);
				int blue = 0;
				using (Bitmap bitmap = new Bitmap(png))
					for (int x = 0; x < bitmap.Width; x++)
						for (int y = 0; y < bitmap.Height; y++)
							if (bitmap.GetPixel(x, y).B > bitmap.GetPixel(x, y).R + 80)
								blue++;
				return blue;
			}
			finally
			{
				if (before == null)
					Registry.LocalMachine.DeleteSubKeyTree(install, false);
				else
					using (RegistryKey key = Registry.LocalMachine.CreateSubKey(install))
						if (pathName == null)
							key.DeleteValue("PathName", false);
						else
							key.SetValue("PathName", pathName);
				Directory.Delete(folder, true);
				SidebarHost.Leave();
			}
		}

		[Fact]
		public void TheHostSavesThePictureOnceTheGadgetHasItsData()
		{
			// the picture holds the blue bars, not the "Waiting for data..." message
			int blue = HostBars("10, 40, 25", null);
			Assert.True(blue > 200, "no bars in the picture: " + blue);
		}

		[Fact]
		public void SettingsOpenedWhileTheGadgetReadsItsDataShowTheData()
		{
			// --settings opens the designer while the host window loads, with the read still running
			// (an Out-Chart -Configure gadget first looks up its session's snap-in; here the script
			// takes its time): the designer, and the host after it, get the bars
			bool waiting = true;
			int blue = HostBars("1..200000 | Out-Null; 10, 40, 25", d => waiting = d.CurrentItem.IsWaitingForData, "--settings");
			Assert.False(waiting, "the designer waits for data");
			Assert.True(blue > 200, "no bars in the picture: " + blue);
		}

		[Fact]
		public void TheGadgetResizesAndAnswersClicksAndFlyout()
		{
			SidebarHost.Enter();
			ActiveGadget gadget;
			SidebarPresenter presenter = GadgetWithChart(NewName(), out gadget);
			try
			{
				// the flyout: the text of the bar under the mouse (the tallest, met first from the
				// top), then the host's PostFlyout
				string text = SidebarHost.OnUi(() =>
				{
					gadget.Refresh();
					System.Windows.Forms.Application.DoEvents();
					for (int y = 10; y < 120; y += 5)
						for (int x = 10; x < 130; x += 5)
						{
							string t = presenter.Detect(x, y, true);
							if (!string.IsNullOrEmpty(t))
								return t;
						}
					return null;
				});
				Assert.Contains("50", text);
				SidebarHost.OnUi(() => { presenter.PostFlyout(false); return true; });

				int resized = 0;
				gadget.GadgetResize += delegate { resized++; };
				string before = SidebarHost.OnUi(() => presenter.UndockedSizeInfo);
				SidebarHost.OnUi(() => { presenter.globalInfo.PredefinedSize = PredefinedSize.Medium; return true; });
				Assert.Equal(1, resized);
				Assert.NotEqual(before, SidebarHost.OnUi(() => presenter.UndockedSizeInfo));

				// the play button of the strip (index 1) starts and stops the slide show
				bool playing = presenter.IsPlaying;
				Assert.Equal(1, SidebarHost.OnUi(() => presenter.GadgetMouseUp(42, 70)));
				Assert.NotEqual(playing, presenter.IsPlaying);
				Assert.Equal(-1, SidebarHost.OnUi(() => presenter.GadgetMouseMove(5, 5)));
			}
			finally
			{
				SidebarHost.Close(gadget);
				SidebarHost.Leave();
			}
		}

		[Fact]
		public void TwoChartsMakeASlideShowThatMovesAndPlays()
		{
			SidebarHost.Enter();
			string name = NewName();
			ActiveGadget gadget;
			SidebarPresenter presenter = GadgetWithChart(name, out gadget);
			try
			{
				SidebarHost.Run("Out-Chart -Sidebar " + name + " -Name second -Gallery Lines", "a", 1, "b", 2);
				Assert.True(SidebarHost.WaitFor(() => presenter.ItemsCount == 2), "the second chart did not join");
				Assert.True(presenter.IsGadgetGroup);
				// the new chart shows; moving on from the last wraps to the first
				Assert.Equal(1, presenter.CurrentIndex);
				Assert.Equal(0, SidebarHost.OnUi(() => presenter.MoveCurrent(1)));
				Assert.Equal(0, presenter.CurrentIndex);
				// the group's strip sits at the bottom (24 px); its previous button goes back (from
				// the first to the last)
				int strip = int.Parse(presenter.RequiredHeight.Replace("px", "")) - 20;
				Assert.Equal(0, SidebarHost.OnUi(() => presenter.GadgetMouseUp(20, strip)));
				Assert.Equal(1, presenter.CurrentIndex);
				presenter.SlideShowSeconds = 7;
				Assert.Equal(7, presenter.SlideShowSeconds);
				SidebarHost.OnUi(() => { presenter.PlayPause(); return true; });
				Assert.True(presenter.IsPlaying);
				SidebarHost.OnUi(() => { presenter.PlayPause(); return true; });
				Assert.False(presenter.IsPlaying);
			}
			finally
			{
				SidebarHost.Close(gadget);
				SidebarHost.Leave();
			}
		}

		[Fact]
		public void ASavedGadgetLoadsInANewGadgetAndIsARecentFile()
		{
			SidebarHost.Enter();
			ActiveGadget gadget, second = null;
			SidebarPresenter presenter = GadgetWithChart(NewName(), out gadget);
			string file = Path.Combine(Path.GetTempPath(), NewName() + ".pgf");
			try
			{
				presenter.OnModified();
				string local = SidebarHost.OnUi(() => presenter.GetPersistentName());
				Assert.True(File.Exists(local));
				File.Copy(local, file);

				second = SidebarHost.Create();
				SidebarPresenter loaded = (SidebarPresenter)second.Presenter;
				SidebarHost.OnUi(() => { loaded.OnDock(NewName()); return loaded.LoadPersistentName(null, file, true); });
				Assert.Equal(1, loaded.ItemsCount);
				Assert.Equal("Chart", loaded.GadgetIdentifier);
				Assert.Equal(file, loaded.OriginalFile);
				Assert.NotEqual(file, loaded.CurrentFile);
				Assert.Equal(GadgetNameMode.Named, loaded.NameMode);
				// the loaded file changed the mask: its URL once (a transparent chart's mask is the
				// PNG the painter made of it), then "" until the next change
				string mask = SidebarHost.OnUi(() => loaded.MaskUrl);
				Assert.StartsWith("url('file://", mask);
				using (Image image = Image.FromFile(mask.Substring(12, mask.Length - 14)))
					Assert.Equal(130, image.Width);
				Assert.Equal("", SidebarHost.OnUi(() => loaded.MaskUrl));
				Assert.Equal(file, SidebarHost.OnUi(() => loaded.FilesMRU(0)));
				Bitmap bitmap = SidebarHost.Paint(loaded, 130, 120);
				Assert.True(SidebarHost.CountNot(bitmap, Color.FromArgb(40, 48, 64)) > 2000);
			}
			finally
			{
				SidebarHost.Close(gadget);
				if (second != null)
					SidebarHost.Close(second);
				File.Delete(file);
				SidebarHost.Leave();
			}
		}

		[Fact]
		public void SavedDataLoadsIntoANewGadget()
		{
			SidebarHost.Enter();
			ActiveGadget gadget, second = null;
			SidebarPresenter presenter = GadgetWithChart(NewName(), out gadget);
			try
			{
				// the gadget's file is named (as the host asks it first), then its data saved
				SidebarHost.OnUi(() => presenter.GetPersistentName());
				string saved = SidebarHost.OnUi(() => presenter.SaveData());
				second = SidebarHost.Create();
				SidebarPresenter loaded = (SidebarPresenter)second.Presenter;
				SidebarHost.OnUi(() => { loaded.OnDock(NewName()); loaded.LoadData(saved); return true; });
				Assert.Equal(1, loaded.ItemsCount);
				Assert.Equal("Chart", loaded.GadgetIdentifier);
				DravoTec.WinForms.Chart chart = ((ChartInfo)loaded.globalInfo.m_currBaseInfo).m_chart;
				Assert.Equal(DravoTec.WinForms.Gallery.Bar, chart.Gallery);
				Assert.Equal("10|50|30", string.Join("|", new[] { chart.Data[0, 0], chart.Data[0, 1], chart.Data[0, 2] }));
			}
			finally
			{
				SidebarHost.Close(gadget);
				if (second != null)
					SidebarHost.Close(second);
				SidebarHost.Leave();
			}
		}

		[Fact]
		public void TheSettingsOpenTheDesignerOnTheGadget()
		{
			SidebarHost.Enter();
			string name = NewName();
			ActiveGadget gadget;
			SidebarPresenter presenter = GadgetWithChart(name, out gadget);
			try
			{
				// the designer opens on the gadget, without the new gadget's prompt
				List<string> seen = new List<string>();
				SidebarHost.ShowModal(() => presenter.ShowConfig(name, null),
					f => { if (f.Modal && !seen.Contains(f.Text)) seen.Add(f.Text); return null; });
				Assert.Equal(name, string.Join("|", seen));
				// the chart is back in the gadget afterwards, with its bars
				Assert.Equal(1, presenter.ItemsCount);
				Assert.True(SidebarHost.CountNot(SidebarHost.Paint(presenter, 130, 120), Color.FromArgb(40, 48, 64)) > 2000);
			}
			finally
			{
				SidebarHost.Close(gadget);
				SidebarHost.Leave();
			}
		}
			[Fact]
		public void TheDesktopViewOpensTheChartInAFixedSizeWindow()
		{
			SidebarHost.Enter();
			ActiveGadget gadget;
			SidebarPresenter presenter = GadgetWithChart(NewName(), out gadget);
			try
			{
				string seen = SidebarHost.ShowModal(() => presenter.OpenDesktop(), f =>
				{
					ChartForm form = f as ChartForm;
					if (form == null || !form.Modal)
						return null;
					return form.FormBorderStyle + " " + (form.GetGlobalInfo().m_currBaseInfo.m_control.Parent == form);
				});
				Assert.Equal("FixedSingle True", seen);
				// the chart is back in the gadget afterwards
				Bitmap bitmap = SidebarHost.Paint(presenter, 130, 120);
				Assert.True(SidebarHost.CountNot(bitmap, Color.FromArgb(40, 48, 64)) > 2000);
			}
			finally
			{
				SidebarHost.Close(gadget);
				SidebarHost.Leave();
			}
		}

		[Fact]
		public void RegisteringTheControlDoesNotMarkItSafeForScripting()
		{
			// as regasm registers it, over a registration that claimed safe for scripting
			string clsid = "CLSID\\{3fd421d0-0253-4eb2-aa64-c239f0f3c9fb}";
			Registry.ClassesRoot.CreateSubKey(clsid + "\\InprocServer32").Close();
			Registry.ClassesRoot.CreateSubKey(clsid + "\\Implemented Categories\\{7DD95801-9882-11CF-9FA9-00AA006C42C4}").Close();
			try
			{
				ActiveGadget.RegisterClass("HKEY_CLASSES_ROOT\\" + clsid);
				using (RegistryKey key = Registry.ClassesRoot.OpenSubKey(clsid))
				{
					Assert.NotNull(key.OpenSubKey("Control"));
					Assert.Empty(key.OpenSubKey("Implemented Categories").GetSubKeyNames());
				}
			}
			finally
			{
				Registry.ClassesRoot.DeleteSubKeyTree(clsid);
			}
		}
	}
}
