using System;
using System.Collections.Generic;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using System.Management.Automation;
using System.Management.Automation.Runspaces;
using DravoTec.WinForms.Tests;

namespace ValnoVo.PresenterTests
{
	/// <summary>
	/// One presenter for the presenter tests, started in the test process on its own UI thread and
	/// serving the "ValnoVo.Presenter" channel that Out-Chart sends to. ValnoVo's licence check
	/// stays in force: Enter, here among the tests alone, puts it (and the chart's) into the
	/// licensed state by reflection, as a key would; no key is made.
	/// </summary>
	internal static class PresenterHost
	{
		private static Presenter presenter;
		private static Thread uiThread;
		private static readonly object sync = new object();

		internal static void EnterLicensed()
		{
			LicensedChart.Enter();
			Type license = typeof(Presenter).Assembly.GetType("ValnoVo.ChartLicense", false)
				?? typeof(PresenterSpec).Assembly.GetType("ValnoVo.ChartLicense", true);
			license.GetField("licenseChecked", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, true);
			license.GetField("licenseError", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null);
			license.GetField("licensed", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, true);
			// the settings the program's start reads (ChartLicense's static constructor: policy,
			// user folders), with the build output as the application folder
			Settings.Load(System.IO.Path.GetDirectoryName(typeof(PresenterSpec).Assembly.Location), 0);
		}

		/// <summary>The running presenter; started on first use.</summary>
		internal static Presenter Presenter
		{
			get
			{
				lock (sync)
				{
					if (presenter == null)
					{
						EnterLicensed();
						ManualResetEvent ready = new ManualResetEvent(false);
						uiThread = new Thread(delegate()
						{
							presenter = Presenter.Start("ValnoVo.Presenter");
							ready.Set();
							Application.Run();
						});
						uiThread.IsBackground = true;
						uiThread.SetApartmentState(ApartmentState.STA);
						uiThread.Start();
						ready.WaitOne();
						// The presenter ends with its last window; one gadget stays open while
						// the tests open and close theirs.
						Run("Out-Chart -Group keeper -Gallery Bar", "k", 1);
					}
					return presenter;
				}
			}
		}

		/// <summary>Runs code on the presenter's UI thread and returns its result.</summary>
		internal static T OnUi<T>(Func<T> func)
		{
			Form any = null;
			foreach (Form f in Presenter.ChartHolders)
			{
				any = f;
				break;
			}
			if (any == null)
				return func();
			return (T)any.Invoke(func);
		}

		/// <summary>Runs one pipeline of ValnoVo's cmdlets (through the PowerShell stand-in) on
		/// rows of Name/Value objects.</summary>
		internal static void Run(string script, params object[] namesAndValues)
		{
			// The presenter the gadget goes to (and the licensed state) comes first.
			Presenter.ToString();
			List<object> input = new List<object>();
			for (int i = 0; i + 1 < namesAndValues.Length; i += 2)
			{
				PSObject row = new PSObject();
				row.Properties.Add(new PSNoteProperty("Name", namesAndValues[i]));
				row.Properties.Add(new PSNoteProperty("Value", namesAndValues[i + 1]));
				input.Add(row);
			}
			Exception error = null;
			// The pipeline runs on a thread of its own, so that a presenter that does not answer
			// fails the test instead of holding it.
			Thread thread = new Thread(delegate()
			{
				try
				{
					RunspaceConfiguration configuration = RunspaceConfiguration.Create();
					PSSnapInException warning;
					configuration.AddPSSnapIn("ValnoVo", out warning);
					using (Runspace runspace = RunspaceFactory.CreateRunspace(configuration))
					{
						runspace.Open();
						Runspace.DefaultRunspace = runspace;
						using (Pipeline pipeline = runspace.CreatePipeline())
						{
							pipeline.Commands.AddScript(script);
							pipeline.Invoke(input);
						}
					}
				}
				catch (Exception e)
				{
					error = e;
				}
			});
			thread.IsBackground = true;
			thread.SetApartmentState(ApartmentState.STA);
			thread.Start();
			if (!thread.Join(60000))
				throw new TimeoutException("the pipeline did not end: " + script);
			if (error != null)
				throw new Exception(error.Message, error);
		}

		/// <summary>Sends a spec over the presenter's channel and returns the reply (30 s at most).</summary>
		internal static string Send(string spec)
		{
			Presenter.ToString();
			string reply = null;
			Exception error = null;
			Thread thread = new Thread(delegate()
			{
				try
				{
					using (ValnoVo.IPC.SharedMemoryClient client = new ValnoVo.IPC.SharedMemoryClient("ValnoVo.Presenter"))
					{
						client.Map();
						client.SendMessage(spec);
						reply = client.Receive();
					}
				}
				catch (Exception e)
				{
					error = e;
				}
			});
			thread.IsBackground = true;
			thread.Start();
			if (!thread.Join(30000))
				throw new TimeoutException("the presenter did not answer " + spec);
			if (error != null)
				throw new Exception(error.Message, error);
			return reply;
		}

		/// <summary>Waits (up to 20 s) until the condition holds on the UI thread.</summary>
		internal static bool WaitFor(Func<bool> condition)
		{
			for (int i = 0; i < 200; i++)
			{
				if (OnUi(condition))
					return true;
				Thread.Sleep(100);
			}
			return false;
		}

		/// <summary>The gadget window showing the given group, or null.</summary>
		internal static ChartForm FindGroup(string group)
		{
			foreach (ChartForm form in Presenter.ChartHolders.ToArray())
			{
				GlobalInfo info = form.GetGlobalInfo();
				if (info != null && string.Compare(info.Group, group, true) == 0)
					return form;
			}
			return null;
		}
	}
}
