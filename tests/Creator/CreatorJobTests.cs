using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using ValnoVo.Configuration;
using ValnoVo.Configuration.Data;
using ValnoVo.Data;
using Xunit;

namespace ValnoVo.CreatorTests
{
	/// <summary>
	/// The Creator's jobs through its real classes: the designer form (GadgetDesignerForm on
	/// ConfigurationFormBase) opens a new gadget, saves it and opens the file again; the data
	/// wizard holds the type page, the source chooser and each source's pages; the security dialog
	/// keeps the chosen way of protecting passwords, and a protected password round-trips.
	/// </summary>
	[Collection("Creator")]
	public class CreatorJobTests : IDisposable
	{
		private readonly IDisposable dataSettings, securitySettings;

		public CreatorJobTests()
		{
			CreatorHost.EnterLicensed();
			dataSettings = CreatorHost.KeepUserSettings(Settings.DataSettingsName);
			securitySettings = CreatorHost.KeepUserSettings(Settings.SecuritySettingsName);
		}

		public void Dispose()
		{
			dataSettings.Dispose();
			securitySettings.Dispose();
		}

		private static GadgetDesignerForm NewDesigner(string path)
		{
			GadgetFileEntry entry = path == null ? new GadgetFileEntry() : GadgetFileEntry.Parse(path);
			entry.Actions |= PresenterActions.Config;
			return new GadgetDesignerForm(entry);
		}

		[Fact]
		public void ANewGadgetIsChangedSavedAndOpenedAgain()
		{
			string path = Path.Combine(Path.GetTempPath(), "creator-" + Guid.NewGuid().ToString("N") + ".pgf");
			try
			{
				using (GadgetDesignerForm designer = NewDesigner(null))
				{
					ConfigurationFormBase form = designer;
					Assert.NotNull(form.CurrentItem);
					Assert.Same(form.CurrentItem.m_control.Parent, CreatorHost.Field(designer, "m_designPanel").GetValue(designer));
					form.GlobalInfo.Caption = "Sales by region";
					CreatorHost.Field(designer, "m_fileName").SetValue(designer, path);
					Assert.Equal(true, CreatorHost.Call(designer, "SaveFile"));
				}
				Assert.True(File.Exists(path));

				using (GadgetDesignerForm designer = NewDesigner(path))
				{
					ConfigurationFormBase form = designer;
					Assert.Equal("Sales by region", form.GlobalInfo.Caption);
					Assert.Equal(1, form.GlobalInfo.NumCharts);
					Assert.StartsWith(Path.GetFileNameWithoutExtension(path), designer.Text);
					// opened without edits: nothing to save
					Assert.Equal(false, CreatorHost.Call(designer, "NeedsToSave"));
				}
			}
			finally
			{
				File.Delete(path);
			}
		}

		[Fact]
		public void TheChartIsDesignedInTheTaskPaneWithItsWizardAndFilteredProperties()
		{
			using (GadgetDesignerForm designer = NewDesigner(null))
			{
				ConfigurationFormBase form = designer;
				Control chart = form.CurrentItem.m_control;
				Assert.True(chart.Site.DesignMode);
				TaskPane pane = ((Control)CreatorHost.Field(designer, "m_propertyGridForm").GetValue(designer)).Controls.OfType<TaskPane>().Single();
				WizardPanel wizard = Assert.IsType<WizardPanel>(pane.CurrentPanel);
				Assert.Contains(wizard.TaskControls, c => (string)c.Tag == "SelectGallery");

				// the grid shows what the designer and the host's hidden names leave, and the
				// item's name (a property of the gadget item) under the chart's Name
				System.ComponentModel.PropertyDescriptorCollection shown = System.ComponentModel.TypeDescriptor.GetProperties(chart);
				Assert.NotNull(shown.Find("Series", false));
				Assert.Null(shown.Find("AccessibleName", false));
				Assert.Null(shown.Find("TabIndex", false));
				shown.Find("Name", false).SetValue(chart, "Sales by region");
				Assert.Equal("Sales by region", form.CurrentItem.Name);
				Assert.NotEqual("Sales by region", chart.Name);
			}
		}

		/// <summary>
		/// Runs the Creator's start (its Main) in this process; each window it opens is handed to
		/// seen, then closed.
		/// </summary>
		private static void RunCreator(string[] args, Action<Form> seen)
		{
			RunCreator(args, delegate (Form open) { seen(open); return true; });
		}

		/// <summary>As above; a window for which seen answers false stays open till a later tick.</summary>
		private static void RunCreator(string[] args, Func<Form, bool> seen)
		{
			System.Reflection.Assembly creator = System.Reflection.Assembly.LoadFrom(
				Path.Combine(Path.GetDirectoryName(typeof(PresenterSpec).Assembly.Location), "ValnoVo.Creator.exe"));
			using (Timer closer = new Timer())
			{
				closer.Interval = 300;
				closer.Tick += delegate
				{
					foreach (Form open in Application.OpenForms.Cast<Form>().ToArray())
					{
						if (!seen(open))
							continue;
						// closed without the question whether to save
						if (open is ConfigurationFormBase)
							CreatorHost.Field(open, "m_dirty").SetValue(open, false);
						open.Close();
					}
				};
				closer.Start();
				creator.GetType("ValnoVo.Program", true).GetMethod("Main", System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic)
					.Invoke(null, new object[] { args });
			}
		}

		[Fact]
		public void WithAViewerOnlyLicenceTheCreatorShowsOnlyTheViewerMessage()
		{
			System.Reflection.FieldInfo viewerOnly = typeof(PresenterSpec).Assembly.GetType("ValnoVo.ChartLicense", true)
				.GetField("licensed", System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic);
			List<string> shown = new List<string>();
			viewerOnly.SetValue(null, true);
			try
			{
				RunCreator(new string[0], delegate (Form open) { shown.Add(open.GetType().Name); });
			}
			finally
			{
				viewerOnly.SetValue(null, false);
			}
			Assert.Equal(new[] { "ViewerForm" }, shown);
		}

		/// <summary>
		/// What BaseCommand hands the Creator for -Configure: the gadget (here on the script
		/// "12, 7, 9") saved to a file, in a spec.
		/// </summary>
		private static string CmdletSpec(out string saved)
		{
			GlobalInfo cmdlet = new GlobalInfo();
			cmdlet.Init();
			ValnoVo.Commands.PowershellSource pipeline = new ValnoVo.Commands.PowershellSource();
			pipeline.PrevCommands = "12, 7, 9";
			cmdlet.m_currBaseInfo.DataSource = pipeline;
			saved = Path.GetTempFileName();
			cmdlet.m_currBaseInfo.Save(saved, null);
			return PresenterSpec.Serialize(cmdlet, cmdlet.m_currBaseInfo, saved, PresenterActions.Config);
		}

		[Fact]
		public void TheChartOfOutChartConfigureOpensAsANewGadgetWithItsData()
		{
			string saved;
			string spec = CmdletSpec(out saved);

			string title = null;
			int points = -1;
			bool unsaved = false;
			List<double> values = new List<double>();
			RunCreator(new[] { "/namedpipes", spec }, delegate (Form open)
			{
				GadgetDesignerForm designer = open as GadgetDesignerForm;
				if (designer == null)
					return;
				title = designer.Text;
				DravoTec.WinForms.Chart chart = (DravoTec.WinForms.Chart)((ConfigurationFormBase)designer).CurrentItem.m_control;
				points = chart.Data.Points;
				for (int i = 0; i < points; i++)
					values.Add(chart.Data[0, i]);
				unsaved = (bool)CreatorHost.Call(designer, "NeedsToSave");
			});
			File.Delete(saved);
			Assert.StartsWith("Untitled", title);
			Assert.Equal(3, points);
			// the pipeline's values, not random data; a new document, not saved yet
			Assert.Equal(new[] { 12.0, 7.0, 9.0 }, values);
			Assert.True(unsaved);
		}

		[Fact]
		public void ASecondOutChartConfigureOpensInTheRunningCreator()
		{
			// the Creator runs on a chart a cmdlet saved; Out-Chart -Configure then finds its
			// channel, sends its chart there and starts no second Creator (nor waits for one)
			string saved;
			string spec = CmdletSpec(out saved);

			System.Threading.Thread cmdlet = null;
			Exception error = null;
			TimeSpan took = TimeSpan.Zero;
			List<string> values = new List<string>();
			DateTime start = DateTime.Now;
			RunCreator(new[] { "/namedpipes", spec }, delegate (Form open)
			{
				if (cmdlet == null)
				{
					cmdlet = new System.Threading.Thread(delegate ()
					{
						System.Diagnostics.Stopwatch watch = System.Diagnostics.Stopwatch.StartNew();
						try
						{
							using (ValnoVo.Tests.Cmdlets.CmdletHost host = new ValnoVo.Tests.Cmdlets.CmdletHost())
								host.RunClean("Out-Chart -Values Sales -Label Region -Gallery Area -Configure", ValnoVo.Tests.Cmdlets.CmdletHost.Sales());
						}
						catch (Exception e)
						{
							error = e;
						}
						took = watch.Elapsed;
					});
					cmdlet.IsBackground = true;
					cmdlet.Start();
				}
				// -Configure first shows the chart's settings on the cmdlet's thread
				if (open.InvokeRequired)
				{
					open.BeginInvoke(new MethodInvoker(open.Close));
					return false;
				}
				if (cmdlet.IsAlive && DateTime.Now - start < TimeSpan.FromSeconds(30))
					return false;
				GadgetDesignerForm designer = open as GadgetDesignerForm;
				if (designer != null)
				{
					DravoTec.WinForms.Chart chart = (DravoTec.WinForms.Chart)((ConfigurationFormBase)designer).CurrentItem.m_control;
					// each chart with its values: the script's, and the objects piped to Out-Chart
					string line = chart.Gallery.ToString();
					for (int i = 0; i < chart.Data.Points; i++)
						line += " " + chart.AxisX.Labels[i] + chart.Data[0, i];
					values.Add(line);
				}
				return true;
			});
			File.Delete(saved);
			Assert.Null(error);
			values.Sort();
			Assert.Equal(new[] { "Area North30 Middle50 South20", "Bar 12 7 9" }, values);
			Assert.True(took < TimeSpan.FromSeconds(4), "Out-Chart -Configure took " + took);
		}

		[Fact]
		public void TheDataWizardHoldsTheTypePageTheChooserAndEachSourcesPages()
		{
			GlobalInfo info = new GlobalInfo();
			PropertySheetHost sheet = new PropertySheetHost();
			GadgetSelection selection = new GadgetSelection(info);
			sheet.AddPage(new GadgetTypePage(false));
			selection.AddPages(sheet);

			IPropertySheet pages = sheet;
			Assert.Same(selection, pages.ReturnValue);
			Assert.Same(info, selection.GetGlobalInfo());
			Assert.Equal(Settings.ChartIdentifier, selection.ControlType);
			// type page, chooser, PowerShell script, SQL connection and statement, web service
			Assert.Equal(6, pages.Pages);
		}

		[Fact]
		public void TheSqlPageOpensTheOdbcConnectionForAnOdbcSource()
		{
			GlobalInfo info = new GlobalInfo();
			PropertySheetHost sheet = new PropertySheetHost();
			GadgetSelection selection = new GadgetSelection(info);
			((IPropertySheet)sheet).ReturnValue = selection;
			SqlDataSource source = new SqlDataSource();
			source.ConnectionString = "ODBC;DSN=valnovo";
			selection.DataSource = source;

			using (SqlServerSourceControl control = new SqlServerSourceControl(sheet))
			{
				object current = CreatorHost.Field(control, "m_currentIDatabaseControl").GetValue(control);
				Assert.IsType<OdbcConnectionControl>(current);
				Assert.Equal("valnovo", ((ISqlConfig)current).Editor.Text);
			}
		}

		[Fact]
		public void ThePowerShellPageBuildsASourceWhoseScriptReturnsTheRows()
		{
			PropertySheetHost sheet = new PropertySheetHost();
			GadgetSelection selection = new GadgetSelection(new GlobalInfo());
			((IPropertySheet)sheet).ReturnValue = selection;
			using (PowerShellSourceControl control = new PowerShellSourceControl(sheet))
			{
				control.ScriptEditor.Text = "$a = 4; 3, $a, 5";
				Assert.True(control.HasScript());
				ValnoVo.Commands.PowershellSource source = control.BuildSource();
				Assert.NotNull(source);
				Assert.Equal("$a = 4; 3, $a, 5", source.PrevCommands);

				DravoTec.WinForms.Internal.IDataProvider rows = (DravoTec.WinForms.Internal.IDataProvider)((IDataSource)source).GetData(null);
				Assert.Equal(3, rows.Count);
			}
		}

		[Fact]
		public void TheOdbcPageConnectsToAPostgreSqlTableAndTheStatementReturnsItsRows()
		{
			SqlDataSource source = new SqlDataSource();
			using (OdbcConnectionControl control = new OdbcConnectionControl(null))
			{
				((System.Windows.Forms.TextBox)CreatorHost.Field(control, "m_textSource").GetValue(control)).Text = PostgresServer.DriverString;
				((System.Windows.Forms.TextBox)CreatorHost.Field(control, "m_textUser").GetValue(control)).Text = PostgresServer.User;
				((System.Windows.Forms.TextBox)CreatorHost.Field(control, "m_textPassword").GetValue(control)).Text = PostgresServer.Password;
				Assert.True(((ISqlConfig)control).IsConfigured());
				Assert.True(((ISqlConfig)control).Validate());
				((ISqlConfig)control).Apply(source, new Dictionary<string, string>());
			}
			// the sign-in is not in the saved string; opening the source adds it (';' quoted the ODBC way)
			Assert.DoesNotContain("pwd", source.ConnectionString.ToLowerInvariant());

			PropertySheetHost sheet = new PropertySheetHost();
			GadgetSelection selection = new GadgetSelection(new GlobalInfo());
			selection.DataSource = source;
			((IPropertySheet)sheet).ReturnValue = selection;
			using (SqlStatementControl statement = new SqlStatementControl(sheet))
			{
				((System.Windows.Forms.TextBox)CreatorHost.Field(statement, "textStatement").GetValue(statement)).Text =
					"select name, amount from regions order by amount";
				statement.ApplyToDataSource(source);
				DravoTec.WinForms.Internal.IDataProvider rows = (DravoTec.WinForms.Internal.IDataProvider)((IDataSource)source).GetData(null);
				Assert.Equal(3, rows.Count);
			}
		}

		[Fact]
		public void AWebServiceSourceReadsItsRowsFromTheSoapServiceItsWsdlDescribes()
		{
			string csv = Path.Combine(Path.GetTempPath(), "sales-" + Guid.NewGuid().ToString("N") + ".csv");
			File.WriteAllText(csv, "Name,Amount,Region\nNorth,12,EU\nSouth,7,US\nEast,9,EU\nWest,4,EU\n");
			try
			{
				using (ValnoVo.SoapServer.SalesService service = new ValnoVo.SoapServer.SalesService(csv, 57000 + new Random().Next(2000)))
				{
					WebServiceSource source = new WebServiceSource();
					source.Wsdl = service.Url + "?wsdl";
					using (ComboBox methods = new ComboBox())
					{
						source.PopulateMethods(methods);
						Assert.Contains("GetSales", methods.Items.Cast<object>().Select(o => o.ToString()));
					}
					source.Method = "GetSales";
					// the page converts each typed input to its parameter's type
					source.Parameters = new object[] { WebServiceSource.ConvertArgument("EU", typeof(string)), WebServiceSource.ConvertArgument("2", typeof(int)) };

					DravoTec.WinForms.Internal.IDataProvider rows = (DravoTec.WinForms.Internal.IDataProvider)((IDataSource)source).GetData(null);
					Assert.Equal(2, rows.Count);

					// the page opened again on the source: Finish is on; the WSDL edited, the
					// method is picked again (twice) and the page keeps it
					PropertySheetHost sheet = new PropertySheetHost();
					GadgetSelection selection = new GadgetSelection(new GlobalInfo());
					selection.DataSource = source;
					((IPropertySheet)sheet).ReturnValue = selection;
					using (WebServiceSourceControl page = new WebServiceSourceControl(sheet))
					{
						Assert.True(page.IsComplete());
						TextBox wsdl = (TextBox)CreatorHost.Field(page, "m_textWSDL").GetValue(page);
						ComboBox method = (ComboBox)CreatorHost.Field(page, "m_comboMethod").GetValue(page);
						wsdl.Text = service.Url + "?WSDL";
						Assert.False(page.IsComplete());
						method.SelectedIndex = -1;
						method.SelectedIndex = method.Items.IndexOf("GetSales");
						Assert.True(page.IsComplete());
						Assert.Equal("GetSales", page.BuildSource().Method);
					}
				}
			}
			finally
			{
				File.Delete(csv);
			}
		}

		[Fact]
		public void AGadgetSavedWithTheChosenCertificateIsSigned()
		{
			string folder = Path.Combine(Path.GetTempPath(), "creator-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(folder);
			try
			{
				// a publisher certificate with its key, as the certificate dialog lists them
				System.Diagnostics.ProcessStartInfo start = new System.Diagnostics.ProcessStartInfo("sh", "-c \"openssl req -x509 -newkey rsa:2048 -nodes"
					+ " -keyout k.pem -out c.pem -subj /CN=Creator-Publisher -days 2 && openssl pkcs12 -export -out c.pfx -inkey k.pem -in c.pem"
					+ " -passout pass:t -certpbe PBE-SHA1-3DES -keypbe PBE-SHA1-3DES -macalg sha1\"");
				start.WorkingDirectory = folder;
				start.UseShellExecute = false;
				start.RedirectStandardError = true;
				using (System.Diagnostics.Process openssl = System.Diagnostics.Process.Start(start))
				{
					openssl.StandardError.ReadToEnd();
					openssl.WaitForExit();
				}
				var certificate = new System.Security.Cryptography.X509Certificates.X509Certificate2(Path.Combine(folder, "c.pfx"), "t");

				string path = Path.Combine(folder, "signed.pgf");
				using (GadgetDesignerForm designer = NewDesigner(null))
				{
					CreatorHost.Field(designer, "m_gadgetCert").SetValue(designer, new CAPICOM.CertificateClass(certificate));
					CreatorHost.Field(designer, "m_fileName").SetValue(designer, path);
					Assert.Equal(true, CreatorHost.Call(designer, "SaveFile"));
				}
				object signer;
				string subject;
				// the signature holds (a plain save is Unsigned); the publisher's root is not trusted here
				Assert.Equal(SignatureStatus.Unknown, AppHelpers.VerifySignature(path, out signer, out subject));
			}
			finally
			{
				Directory.Delete(folder, true);
			}
		}

		[Fact]
		public void TheSecurityDialogKeepsTheChosenProtection()
		{
			GlobalInfo info = new GlobalInfo();
			info.m_nextSecureText = new ClearText();
			using (SecuritySettingsDialog dialog = new SecuritySettingsDialog(info))
			{
				IconSelector selector = (IconSelector)CreatorHost.Field(dialog, "selector").GetValue(dialog);
				Assert.Equal(0, selector.SelectedIndex);
				selector.SelectedIndex = 1;
				CreatorHost.Call(dialog, "OnOkClick", dialog, EventArgs.Empty);
			}
			Assert.IsType<DpapiText>(info.NextSecureText);
			Assert.Equal(typeof(DpapiText).FullName, AppHelpers.ReadUserSetting("Type", null, "SecuritySettings"));
		}

		[Fact]
		public void EachNewGadgetOfASessionSavesItsPasswordProtectedAsTheDefaultSays()
		{
			// no protection chosen yet: the code's default (DPAPI) applies
			using (Microsoft.Win32.RegistryKey key = Microsoft.Win32.Registry.CurrentUser.CreateSubKey(Settings.RegistryKeyName + "\\" + Settings.SecuritySettingsName))
				key.DeleteValue("Type", false);
			string first = Path.GetTempFileName(), second = Path.GetTempFileName();
			List<string> shown = new List<string>();
			try
			{
				using (GadgetDesignerForm designer = NewDesigner(null))
				using (Timer closer = new Timer())
				{
					foreach (string path in new[] { first, second })
					{
						if (path == second)
						{
							// File > New; the wizard (and any error) is closed
							closer.Interval = 300;
							closer.Tick += delegate
							{
								foreach (Form open in Application.OpenForms.Cast<Form>().Where(f => f != designer).ToArray())
								{
									shown.Add(open.GetType().Name);
									open.Close();
								}
							};
							closer.Start();
							CreatorHost.Call(designer, "OnNewFileMenuClick", null, EventArgs.Empty);
						}
						SqlDataSource source = new SqlDataSource();
						source.ConnectionString = "ODBC;Driver={PostgreSQL Unicode};Server=localhost;Port=1;Database=sales";
						source.User = "reader";
						source.Password = "s3cret-" + Path.GetFileName(path);
						source.Sql = "select name, amount from regions";
						((ConfigurationFormBase)designer).ApplyDataSource(source);
						CreatorHost.Field(designer, "m_fileName").SetValue(designer, path);
						Assert.Equal(true, CreatorHost.Call(designer, "SaveFile"));
						string text = File.ReadAllText(path);
						Assert.Contains("<SecureText>" + typeof(DpapiText).FullName, text);
						Assert.DoesNotContain("s3cret", text);
					}
				}
				Assert.DoesNotContain(shown, name => name.Contains("Message"));
			}
			finally
			{
				File.Delete(first);
				File.Delete(second);
			}
		}

		[Fact]
		public void APasswordProtectedForTheUserRoundTripsThroughTheGadgetFile()
		{
			string path = Path.Combine(Path.GetTempPath(), "creator-" + Guid.NewGuid().ToString("N") + ".pgf");
			try
			{
				using (GadgetDesignerForm designer = NewDesigner(null))
				{
					ConfigurationFormBase form = designer;
					SqlDataSource source = new SqlDataSource();
					source.Server = "127.0.0.1,1";
					source.Database = "sales";
					source.User = "reader";
					source.Password = "s3cret;x";
					source.Sql = "select name, amount from regions";
					form.ApplyDataSource(source);
					CreatorHost.Field(designer, "m_fileName").SetValue(designer, path);
					Assert.Equal(true, CreatorHost.Call(designer, "SaveFile"));

					// the protection is changed after a first save, as a user does from File > Security Settings
					using (SecuritySettingsDialog dialog = new SecuritySettingsDialog(form.GlobalInfo))
					{
						((IconSelector)CreatorHost.Field(dialog, "selector").GetValue(dialog)).SelectedIndex = 1;
						CreatorHost.Call(dialog, "OnOkClick", dialog, EventArgs.Empty);
					}
					Assert.Equal(true, CreatorHost.Call(designer, "SaveFile"));
				}
				string text = File.ReadAllText(path);
				Assert.Contains("<SecureText>" + typeof(DpapiText).FullName, text);
				Assert.DoesNotContain("s3cret", text);

				using (GadgetDesignerForm designer = NewDesigner(path))
				{
					SqlDataSource source = Assert.IsType<SqlDataSource>(((ConfigurationFormBase)designer).CurrentItem.DataSource);
					Assert.Equal("reader", source.User);
					Assert.Equal("s3cret;x", source.Password);
				}
			}
			finally
			{
				File.Delete(path);
			}
		}
	}
}
