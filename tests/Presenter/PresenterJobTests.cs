using System;
using System.IO;
using System.Xml;
using ValnoVo.IPC;
using Xunit;

namespace ValnoVo.PresenterTests
{
	/// <summary>
	/// The presenter's jobs, each through the real classes: Out-Chart (run by the PowerShell
	/// stand-in) sends its spec over the "ValnoVo.Presenter" channel to a presenter the test
	/// started; gadget files are saved and opened again.
	/// </summary>
	[Collection("Presenter")]
	public class PresenterJobTests
	{
		private static string NewGroup()
		{
			return "g" + Guid.NewGuid().ToString("N").Substring(0, 8);
		}

		[Fact]
		public void AGadgetFromOutChartOpensInThePresenterAndASecondOfItsGroupJoinsIt()
		{
			Presenter presenter = PresenterHost.Presenter;
			string group = NewGroup();
			PresenterHost.Run("Out-Chart -Group " + group + " -Name first -Gallery Bar", "a", 1, "b", 5, "c", 3);
			Assert.True(PresenterHost.WaitFor(() => PresenterHost.FindGroup(group) != null), "no gadget window for the group");

			PresenterHost.Run("Out-Chart -Group " + group + " -Name second -Gallery Lines", "a", 2, "b", 4);
			Assert.True(PresenterHost.WaitFor(() => PresenterHost.FindGroup(group).GetGlobalInfo().Items.Count == 2),
				"the second gadget of the group did not join the window");
			int windows = PresenterHost.OnUi(() => presenter.ChartHolders.FindAll(f => string.Compare(f.GetGlobalInfo().Group, group, true) == 0).Count);
			Assert.Equal(1, windows);
		}

		[Fact]
		public void TheWindowOptionsOfTheCommandReachTheGadgetWindow()
		{
			Presenter presenter = PresenterHost.Presenter;
			string group = NewGroup();
			PresenterHost.Run("Out-Chart -Group " + group + " -Size 420,300 -Location 130,140 -TopMost -Floating -Caption Sales", "a", 1, "b", 5);
			Assert.True(PresenterHost.WaitFor(() => PresenterHost.FindGroup(group) != null), "no gadget window for the group");
			PresenterHost.OnUi(() =>
			{
				ChartForm form = PresenterHost.FindGroup(group);
				GlobalInfo info = form.GetGlobalInfo();
				Assert.True(info.TopMost);
				Assert.True(form.TopMost);
				Assert.Equal(new System.Drawing.Point(130, 140), form.Location);
				Assert.Equal(new System.Drawing.Size(420, 300), info.FormSize);
				Assert.Equal("Sales", form.Text);
				// A floating gadget has no frame.
				Assert.True(info.Floating);
				Assert.Equal(System.Windows.Forms.FormBorderStyle.None, form.FormBorderStyle);
				return true;
			});
		}

		[Fact]
		public void AGadgetHiddenFromAltTabOpensAsAToolWindow()
		{
			Presenter presenter = PresenterHost.Presenter;
			string group = NewGroup();
			PresenterHost.Run("Out-Chart -Group " + group + " -HideFromAltTab", "a", 1, "b", 5);
			Assert.True(PresenterHost.WaitFor(() => PresenterHost.FindGroup(group) != null), "no gadget window for the group");
			Assert.True(PresenterHost.OnUi(() => PresenterHost.FindGroup(group) is ToolWindowForm));
		}

		[Fact]
		public void CtrlShiftAOnAGadgetShowsTheAboutBoxWithTheTrialDaysLeft()
		{
			Presenter presenter = PresenterHost.Presenter;
			string group = NewGroup();
			PresenterHost.Run("Out-Chart -Group " + group, "a", 1, "b", 5);
			Assert.True(PresenterHost.WaitFor(() => PresenterHost.FindGroup(group) != null), "no gadget window for the group");
			// what a trial licence gives the About box to show (here set by the test alone)
			System.Type license = typeof(PresenterSpec).Assembly.GetType("ValnoVo.ChartLicense", true);
			System.Reflection.FieldInfo days = license.GetField("daysRemaining", System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic);
			object oldDays = days.GetValue(null);
			days.SetValue(null, 12);
			System.Drawing.Bitmap about = null;
			System.Threading.Thread watcher = new System.Threading.Thread(() =>
			{
				System.Windows.Forms.Form form = null;
				for (int i = 0; i < 100 && form == null; i++)
				{
					System.Threading.Thread.Sleep(100);
					form = System.Linq.Enumerable.FirstOrDefault(System.Linq.Enumerable.OfType<AboutForm>(System.Windows.Forms.Application.OpenForms));
				}
				if (form == null)
					return;
				System.Threading.Thread.Sleep(300);
				form.Invoke((Action)(() =>
				{
					about = new System.Drawing.Bitmap(form.Width, form.Height);
					form.DrawToBitmap(about, new System.Drawing.Rectangle(0, 0, form.Width, form.Height));
					form.Close();
				}));
			});
			watcher.IsBackground = true;
			watcher.Start();
			try
			{
				PresenterHost.OnUi(() =>
				{
					BaseInfo info = PresenterHost.FindGroup(group).GetGlobalInfo().m_currBaseInfo;
					info.OnKeyDown(info.m_control, new System.Windows.Forms.KeyEventArgs(System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.Shift | System.Windows.Forms.Keys.A));
					return true;
				});
			}
			finally
			{
				days.SetValue(null, oldDays);
			}
			watcher.Join(5000);
			Assert.NotNull(about);
			// the trial notice, in its red
			int red = 0;
			for (int y = 0; y < about.Height; y++)
				for (int x = 0; x < about.Width; x++)
					if (about.GetPixel(x, y).ToArgb() == System.Drawing.Color.FromArgb(214, 86, 86).ToArgb())
						red++;
			Assert.True(red > 10, "no trial notice in the About box");
		}

		[Fact]
		public void AGaugeFromOutGaugeOpensInThePresenter()
		{
			Presenter presenter = PresenterHost.Presenter;
			string group = NewGroup();
			PresenterHost.Run("Out-Gauge -Group " + group + " -Value Value", "a", 42);
			Assert.True(PresenterHost.WaitFor(() => PresenterHost.FindGroup(group) != null), "no gadget window for the group");
			Assert.True(PresenterHost.OnUi(() => PresenterHost.FindGroup(group).GetGlobalInfo().m_currBaseInfo is GaugeInfo));
			// the shown gauge draws its needle (the palette's orange red, as -Output draws it)
			int needle = PresenterHost.OnUi(() =>
			{
				System.Windows.Forms.Control gauge = ((GaugeInfo)PresenterHost.FindGroup(group).GetGlobalInfo().m_currBaseInfo).gauge;
				int n = 0;
				using (System.Drawing.Bitmap bitmap = new System.Drawing.Bitmap(gauge.Width, gauge.Height))
				{
					gauge.DrawToBitmap(bitmap, new System.Drawing.Rectangle(0, 0, gauge.Width, gauge.Height));
					for (int x = 0; x < bitmap.Width; x++)
						for (int y = 0; y < bitmap.Height; y++)
							if (bitmap.GetPixel(x, y).ToArgb() == System.Drawing.Color.FromArgb(255, 69, 0).ToArgb())
								n++;
				}
				return n;
			});
			Assert.True(needle > 20, "no needle: " + needle);
		}

		[Fact]
		public void HoveringAGaugeWithAnInnerGaugeOfAnotherKindGivesItsTooltip()
		{
			string group = NewGroup();
			PresenterHost.Run("Out-Gauge -Group " + group + " -Value Value", "a", 42);
			Assert.True(PresenterHost.WaitFor(() => PresenterHost.FindGroup(group) != null), "no gadget window for the group");
			string title = PresenterHost.OnUi(() =>
			{
				GaugeInfo info = (GaugeInfo)PresenterHost.FindGroup(group).GetGlobalInfo().m_currBaseInfo;
				DravoTec.WinForms.Gauge.InnerDigitalPanel inner = new DravoTec.WinForms.Gauge.InnerDigitalPanel();
				inner.DigitalPanel.ToolTip = "Inner";
				info.gauge.InnerGauges.Add(inner);
				return info.Detect(System.Drawing.Point.Empty, true).Title;
			});
			Assert.Contains("Inner", title);
		}

		[Fact]
		public void AMapFromOutMapOpensInThePresenterWithTheRegionsOfItsSvg()
		{
			Presenter presenter = PresenterHost.Presenter;
			string group = NewGroup();
			// the application folder as installed (the build output, with its Maps folder)
			typeof(Settings).GetField("appPath", System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic)
				.SetValue(null, Path.GetDirectoryName(typeof(Settings).Assembly.Location));
			string svg = OutMapOfTwoRegions(group);
			Assert.True(PresenterHost.WaitFor(() => PresenterHost.FindGroup(group) != null), "no gadget window for the group");
			Assert.True(PresenterHost.WaitFor(() => PresenterHost.OnUi(() =>
			{
				ChartInfo info = (ChartInfo)PresenterHost.FindGroup(group).GetGlobalInfo().m_currBaseInfo;
				DravoTec.WinForms.Maps.Map map = System.Linq.Enumerable.FirstOrDefault(System.Linq.Enumerable.OfType<DravoTec.WinForms.Maps.Map>(info.m_chart.Extensions));
				return map != null && map.FindMapRegion("a") != null && map.FindMapRegion("b") != null
					&& info.m_chart.GalleryAttributes is DravoTec.WinForms.Maps.MapGallery;
			})), "the gadget is not a map of the SVG's regions");
			File.Delete(svg);
		}

		[Fact]
		public void TwoGadgetsOfAGroupShowAsPagesAndTheSlideShowPlaysAndPauses()
		{
			Presenter presenter = PresenterHost.Presenter;
			string group = NewGroup();
			PresenterHost.Run("Out-Chart -Group " + group + " -Name one -Gallery Bar", "a", 1, "b", 2);
			Assert.True(PresenterHost.WaitFor(() => PresenterHost.FindGroup(group) != null));
			PresenterHost.Run("Out-Chart -Group " + group + " -Name two -Gallery Lines", "a", 3, "b", 4);
			Assert.True(PresenterHost.WaitFor(() => PresenterHost.FindGroup(group).GetGlobalInfo().Items.Count == 2));
			PresenterHost.OnUi(() =>
			{
				GlobalInfo info = PresenterHost.FindGroup(group).GetGlobalInfo();
				Assert.True(info.MultiUI is PaginationControl);
				info.SlideShowInterval = TimeSpan.FromMilliseconds(200);
				info.PlayPause();
				Assert.True(info.IsPlaying);
				return true;
			});
			int first = PresenterHost.OnUi(() => PresenterHost.FindGroup(group).GetGlobalInfo().CurrentChart);
			Assert.True(PresenterHost.WaitFor(() => PresenterHost.FindGroup(group).GetGlobalInfo().CurrentChart != first), "the slide show did not move on");
			Assert.True(PresenterHost.WaitFor(() => PresenterHost.FindGroup(group).GetGlobalInfo().CurrentChart == first), "the slide show did not come round");
			PresenterHost.OnUi(() =>
			{
				GlobalInfo info = PresenterHost.FindGroup(group).GetGlobalInfo();
				info.PlayPause();
				Assert.False(info.IsPlaying);
				return true;
			});
		}

		[Fact]
		public void ClosingAPageBeforeTheShownOneKeepsTheShownPage()
		{
			Presenter presenter = PresenterHost.Presenter;
			string group = NewGroup();
			PresenterHost.Run("Out-Chart -Group " + group + " -Name one -Gallery Bar", "a", 1, "b", 2);
			Assert.True(PresenterHost.WaitFor(() => PresenterHost.FindGroup(group) != null));
			PresenterHost.Run("Out-Chart -Group " + group + " -Name two -Gallery Lines", "a", 3, "b", 4);
			Assert.True(PresenterHost.WaitFor(() => PresenterHost.FindGroup(group).GetGlobalInfo().Items.Count == 2));
			PresenterHost.OnUi(() =>
			{
				GlobalInfo info = PresenterHost.FindGroup(group).GetGlobalInfo();
				info.CurrentChart = 1;
				// the close button of the first page's tab
				info.RemoveItem(0);
				Assert.Equal(1, info.Items.Count);
				Assert.Equal(0, info.CurrentChart);
				Assert.Equal("two", info.Items[info.CurrentChart].Name);
				return true;
			});
		}

		[Fact]
		public void AMovedGroupGadgetComesBackWhereTheUserLeftIt()
		{
			Presenter presenter = PresenterHost.Presenter;
			string group = NewGroup();
			PresenterHost.Run("Out-Chart -Group " + group + " -Gallery Bar", "a", 1, "b", 2);
			Assert.True(PresenterHost.WaitFor(() => PresenterHost.FindGroup(group) != null));
			PresenterHost.OnUi(() =>
			{
				ChartForm form = PresenterHost.FindGroup(group);
				form.Location = new System.Drawing.Point(210, 220);
				form.Close();
				return true;
			});
			Assert.True(PresenterHost.WaitFor(() => PresenterHost.FindGroup(group) == null));
			string personalization = BaseInfo.FixTemplatePath(group, SerializeFlags.Settings, null, false);
			Assert.True(File.Exists(personalization), "no personalization at " + personalization);

			PresenterHost.Run("Out-Chart -Group " + group + " -Gallery Bar", "a", 1, "b", 2);
			Assert.True(PresenterHost.WaitFor(() => PresenterHost.FindGroup(group) != null));
			Assert.Equal(new System.Drawing.Point(210, 220), PresenterHost.OnUi(() => PresenterHost.FindGroup(group).Location));
			File.Delete(personalization);
		}

		[Fact]
		public void AGadgetFileIsSavedAndOpenedAgainWithTheSameContent()
		{
			Presenter presenter = PresenterHost.Presenter;
			string group = NewGroup();
			string csv = Path.Combine(Path.GetTempPath(), group + ".csv");
			File.WriteAllText(csv, "Name,Value\nx,7\ny,9\n");
			PresenterHost.Run("Import-Csv '" + csv + "' | Out-Chart -Values Value -Label Name -Group " + group + " -Name saved -Gallery Bar -Refresh 1:0:0");
			Assert.True(PresenterHost.WaitFor(() => PresenterHost.FindGroup(group) != null));
			Assert.True(PresenterHost.WaitFor(() => Values(group) == "7|9"), "first data: " + PresenterHost.OnUi(() => Values(group)));

			string file = Path.Combine(Path.GetTempPath(), group + Settings.GadgetExtension);
			string saved = PresenterHost.OnUi(() =>
			{
				GlobalInfo info = PresenterHost.FindGroup(group).GetGlobalInfo();
				info.SavePGF(file);
				return info.SavePGF();
			});
			Assert.True(File.Exists(file));
			XmlDocument doc = new XmlDocument();
			doc.Load(file);
			Assert.Equal("ValnoVo.File", doc.DocumentElement.Name);
			Assert.NotNull(doc.DocumentElement["Items"]);

			// Opening the file with the presenter program (as a double-clicked .pgf does): it hands
			// the path, a spec too, to the presenter that runs, which opens a window of its own.
			// The user's own unsigned file opens under the policy RemoteSigned (set as the registry
			// value ExecutionPolicy would at the presenter's start; AllSigned shows the trust error).
			System.Reflection.FieldInfo policy = typeof(Settings).GetField("executionPolicy", System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic);
			policy.SetValue(null, ExecutionPolicy.RemoteSigned);
			int before = PresenterHost.OnUi(() => presenter.ChartHolders.Count);
			System.Diagnostics.ProcessStartInfo start = new System.Diagnostics.ProcessStartInfo("mono",
				"\"" + Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ValnoVo.Presenter.exe") + "\" \"" + file + "\"");
			start.UseShellExecute = false;
			using (System.Diagnostics.Process program = System.Diagnostics.Process.Start(start))
			{
				Assert.True(program.WaitForExit(30000), "the presenter program did not hand the file on");
				Assert.Equal(0, program.ExitCode);
			}
			Assert.True(PresenterHost.WaitFor(() => presenter.ChartHolders.Count == before + 1), "the gadget file did not open");
			string reloaded = PresenterHost.OnUi(() =>
			{
				ChartForm opened = presenter.ChartHolders[presenter.ChartHolders.Count - 1];
				Assert.Equal(group, opened.GetGlobalInfo().Group);
				return opened.GetGlobalInfo().SavePGF();
			});
			policy.SetValue(null, ExecutionPolicy.AllSigned);
			Assert.Equal(Items(saved), Items(reloaded));
			// the reopened gadget reads its data again through the pipeline it keeps
			Assert.True(PresenterHost.WaitFor(() => Values(presenter.ChartHolders[presenter.ChartHolders.Count - 1]) == "7|9"));
			File.Delete(file);
			File.Delete(csv);
		}

		[Fact]
		public void ARefreshingGadgetRerunsTheEarlierCommandsAndShowsTheChangedData()
		{
			Presenter presenter = PresenterHost.Presenter;
			string group = NewGroup();
			string csv = Path.Combine(Path.GetTempPath(), group + ".csv");
			File.WriteAllText(csv, "Name,Value\na,1\nb,2\nc,3\n");
			PresenterHost.Run("Import-Csv '" + csv + "' | Out-Chart -Values Value -Label Name -Group " + group + " -Refresh 0:0:1");
			Assert.True(PresenterHost.WaitFor(() => PresenterHost.FindGroup(group) != null), "no gadget window for the group");
			Assert.True(PresenterHost.WaitFor(() => Values(group) == "1|2|3"), "first data: " + PresenterHost.OnUi(() => Values(group)));

			File.WriteAllText(csv, "Name,Value\na,10\nb,20\nc,30\nd,40\n");
			Assert.True(PresenterHost.WaitFor(() => Values(group) == "10|20|30|40"), "after the change: " + PresenterHost.OnUi(() => Values(group)));

			// A read that waits for its data (as loading the gadget's settings does) while the
			// worker waits for the window's thread to take the refresh it has just read.
			File.WriteAllText(csv, "Name,Value\na,5\n");
			BaseInfo info = PresenterHost.OnUi(() => PresenterHost.FindGroup(group).GetGlobalInfo().m_currBaseInfo);
			System.Reflection.FieldInfo stateField = typeof(BaseInfo).GetField("m_dataState", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic);
			System.Threading.Thread reader = new System.Threading.Thread(() => PresenterHost.OnUi(() =>
			{
				LoadState state = (LoadState)stateField.GetValue(info);
				object shown = state.Result;
				info.Refresh(-1, 0);
				for (int i = 0; i < 100 && state.Result == shown; i++)
					System.Threading.Thread.Sleep(100);
				System.Threading.Thread.Sleep(500);
				info.Refresh(-1, AccessFlags.Read);
				return true;
			}));
			reader.IsBackground = true;
			reader.Start();
			bool ended = reader.Join(20000);
			// a hung window is let go, for the tests after this one
			if (!ended)
				((LoadState)stateField.GetValue(info)).CompletedEvent.Set();
			Assert.True(ended, "the read that waits for its data hung the window");
			Assert.True(PresenterHost.WaitFor(() => Values(group) == "5"), "after the read: " + PresenterHost.OnUi(() => Values(group)));
			File.Delete(csv);
		}

		[Fact]
		public void ADoubleClickOnAPointRunsTheDrillDownScriptWithThePointsParameters()
		{
			Presenter presenter = PresenterHost.Presenter;
			string group = NewGroup();
			string folder = Path.Combine(Path.GetTempPath(), group);
			Directory.CreateDirectory(folder);
			string csv = Path.Combine(folder, "main.csv");
			File.WriteAllText(csv, "Name,Value\na,1\nb,2\nc,3\n");
			File.WriteAllText(Path.Combine(folder, "b.csv"), "Name,Value\nb1,5\nb2,6\n");
			// The script ends with the point's parameters: ... '<folder>/' 'b.png' for point 1; the
			// first does not read the point.
			string picture = Path.Combine(folder, "b.png");
			string script = "& { Import-Csv '" + Path.Combine(folder, "b.csv") + "' | Out-Chart -Values Value -Label Name -Output (`$args[0] + `$args[1]) }";
			PresenterHost.Run("Import-Csv '" + csv + "' | Out-Chart -Values Value -Label Name -Group " + group
				+ " -DrillDown_Script \"" + script + "\" -DrillDown_Parameter \"'" + folder + "/'\", { $_.Name + '.png' }");
			Assert.True(PresenterHost.WaitFor(() => PresenterHost.FindGroup(group) != null), "no gadget window for the group");
			PresenterHost.OnUi(() =>
			{
				ChartInfo info = (ChartInfo)PresenterHost.FindGroup(group).GetGlobalInfo().m_currBaseInfo;
				DoubleClickPoint(info, 1);
				return true;
			});
			Assert.True(PresenterHost.WaitFor(() => File.Exists(picture)), "the drill-down script did not run");
		}

		/// <summary>What a double click on a data point of the gadget's chart hands to ChartInfo.</summary>
		private static void DoubleClickPoint(ChartInfo info, int point)
		{
			System.Type elementType = typeof(DravoTec.WinForms.Chart).Assembly.GetType("DravoTec.WinForms.PointHitElement", true);
			object element = System.Activator.CreateInstance(elementType, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic,
				null, new object[] { info.m_chart, 0, point, true, false }, null);
			DravoTec.WinForms.HitTestEventArgs hit = (DravoTec.WinForms.HitTestEventArgs)System.Activator.CreateInstance(typeof(DravoTec.WinForms.HitTestEventArgs),
				new object[] { new System.Windows.Forms.MouseEventArgs(System.Windows.Forms.MouseButtons.Left, 2, 10, 10, 0), info.m_chart, element });
			typeof(ChartInfo).GetMethod("MouseDoubleClick", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic)
				.Invoke(info, new object[] { info.m_chart, hit });
		}

		/// <summary>The values of the first series of the group's current chart.</summary>
		private static string Values(string group)
		{
			return Values(PresenterHost.FindGroup(group));
		}

		private static string Values(ChartForm form)
		{
			ChartInfo info = (ChartInfo)form.GetGlobalInfo().m_currBaseInfo;
			DravoTec.WinForms.Chart chart = info.m_chart;
			string text = "";
			for (int i = 0; i < chart.Data.Points; i++)
				text += (i == 0 ? "" : "|") + chart.Data[0, i].ToString(System.Globalization.CultureInfo.InvariantCulture);
			return text;
		}

		[Fact]
		public void ATemplateSavedFromAGadgetOpensInThePresenter()
		{
			Presenter presenter = PresenterHost.Presenter;
			string group = NewGroup();
			PresenterHost.Run("Out-Chart -Group " + group, "a", 1, "b", 5);
			Assert.True(PresenterHost.WaitFor(() => PresenterHost.FindGroup(group) != null));
			string template = Path.Combine(Path.GetTempPath(), group + Settings.TemplateExtension);
			PresenterHost.OnUi(() =>
			{
				PresenterHost.FindGroup(group).GetGlobalInfo().m_currBaseInfo.ExportTemplate(template, null, 0);
				return true;
			});
			XmlDocument doc = new XmlDocument();
			doc.Load(template);
			Assert.Equal("ValnoVo.Chart", doc.DocumentElement.Name);
			Assert.Equal("Bar", doc.DocumentElement["ALLSERIES"]["GALLERY"].InnerText);

			int before = PresenterHost.OnUi(() => presenter.ChartHolders.Count);
			Assert.Equal(string.Empty, PresenterHost.Send(template));
			Assert.True(PresenterHost.WaitFor(() => presenter.ChartHolders.Count == before + 1), "the template did not open");
			Assert.True(PresenterHost.OnUi(() => presenter.ChartHolders[presenter.ChartHolders.Count - 1].GetGlobalInfo().m_currBaseInfo is ChartInfo));
			File.Delete(template);
		}

		/// <summary>Out-Map of the group on a map of two regions, a and b; returns the SVG's path.</summary>
		private static string OutMapOfTwoRegions(string group)
		{
			string svg = Path.Combine(Path.GetTempPath(), group + ".svg");
			File.WriteAllText(svg, "<svg xmlns=\"http://www.w3.org/2000/svg\" viewBox=\"0 0 300 200\"><g>"
				+ "<g id=\"a\"><path d=\"M10 10 H290 V90 H10 z\"/><text transform=\"matrix(1 0 0 1 150 50)\"><tspan x=\"0\" y=\"0\">a</tspan></text></g>"
				+ "<g id=\"b\"><path d=\"M10 110 H290 V190 H10 z\"/><text transform=\"matrix(1 0 0 1 150 150)\"><tspan x=\"0\" y=\"0\">b</tspan></text></g>"
				+ "</g></svg>");
			PresenterHost.Run("Out-Map -Values Value -Label Name -Group " + group + " -MapSource '" + svg + "'", "a", 1, "b", 5);
			return svg;
		}

		[Fact]
		public void AMapSavedAsATemplateOpensInThePresenterAsAMap()
		{
			Presenter presenter = PresenterHost.Presenter;
			string group = NewGroup();
			string svg = OutMapOfTwoRegions(group);
			Assert.True(PresenterHost.WaitFor(() => PresenterHost.FindGroup(group) != null), "no gadget window for the group");
			string template = Path.Combine(Path.GetTempPath(), group + Settings.TemplateExtension);
			PresenterHost.OnUi(() =>
			{
				PresenterHost.FindGroup(group).GetGlobalInfo().m_currBaseInfo.ExportTemplate(template, null, 0);
				return true;
			});
			int before = PresenterHost.OnUi(() => presenter.ChartHolders.Count);
			Assert.Equal(string.Empty, PresenterHost.Send(template));
			Assert.True(PresenterHost.WaitFor(() => presenter.ChartHolders.Count == before + 1), "the template did not open");
			Assert.True(PresenterHost.WaitFor(() => PresenterHost.OnUi(() =>
			{
				DravoTec.WinForms.Chart chart = ((ChartInfo)presenter.ChartHolders[presenter.ChartHolders.Count - 1].GetGlobalInfo().m_currBaseInfo).m_chart;
				DravoTec.WinForms.Maps.Map map = (DravoTec.WinForms.Maps.Map)chart.Extensions.Find(typeof(DravoTec.WinForms.Maps.Map));
				return map != null && chart.GalleryAttributes is DravoTec.WinForms.Maps.MapGallery && map.FindMapRegion("b") != null;
			})), "the template is not a map of the SVG's regions");
			File.Delete(template);
			File.Delete(svg);
		}

		/// <summary>
		/// What the gadget file keeps of itself: the window settings and, for each item, its kind,
		/// name, gallery, border and its window block (fields, refresh, data source and the
		/// pipeline it reruns). The chart's data comes again from its source.
		/// </summary>
		private static string Items(string pgf)
		{
			XmlDocument doc = new XmlDocument();
			doc.LoadXml(pgf);
			XmlElement root = doc.DocumentElement;
			string text = root["Group"].InnerText + ";" + root["Guid"].InnerText + ";" + root["GadgetMode"].InnerText;
			foreach (XmlElement item in root["Items"].ChildNodes)
				text += ";" + item.Name + ":" + item.GetAttribute("Name") + ":" + item["ALLSERIES"]["GALLERY"].InnerText
					+ ":" + item["BORDER"].GetAttribute("type") + ":" + item["Window"].InnerXml;
			return text;
		}
	}
}
