using System;
using System.Collections.Generic;
using System.Drawing;
using System.Management.Automation;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Windows.Forms;
using ValnoVo.Tests.Cmdlets;

namespace ValnoVo.SidebarTests
{
	/// <summary>
	/// Plays the Windows Sidebar for the tests, as examples/SidebarHost does: a window on a UI thread
	/// of its own, in which ActiveGadget (ValnoVo.SidebarGadget) is created as the HTML gadget
	/// creates it. ValnoVo's licence check stays in force; Enter, here among the tests alone, puts
	/// ValnoVo's check and the sidebar presenter's cached result (its static constructor's) into the
	/// licensed state by reflection; Leave runs the code's own check again. No key is made.
	/// </summary>
	internal static class SidebarHost
	{
		private static Form window;

		/// <summary>The exceptions the UI thread's handlers threw.</summary>
		internal static readonly List<Exception> Errors = new List<Exception>();
		private static readonly object sync = new object();

		internal static void Enter()
		{
			LicensedValnoVo.Enter();
			SetState(null);
		}

		internal static void Leave()
		{
			LicensedValnoVo.Leave();
			SetState(ChartLicense.EnsureLicensed(false));
		}

		private static void SetState(string error)
		{
			RuntimeHelpers.RunClassConstructor(typeof(SidebarPresenter).TypeHandle);
			// the install folder the registry names (PathName), here the build output
			if (Settings.AppPath == null)
				Settings.Load(System.IO.Path.GetDirectoryName(typeof(SidebarPresenter).Assembly.Location), 0);
			typeof(SidebarPresenter).GetField("m_assemblyState", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, error);
		}

		/// <summary>The sidebar's window, on its own UI thread; started on first use.</summary>
		private static Form Window
		{
			get
			{
				lock (sync)
				{
					if (window == null)
					{
						ManualResetEvent ready = new ManualResetEvent(false);
						Thread thread = new Thread(delegate()
						{
							// as a host does, an exception in a paint or event handler is kept and the
							// window lives on (Errors)
							Application.ThreadException += (sender, e) => Errors.Add(e.Exception);
							window = new Form();
							window.BackColor = Color.FromArgb(40, 48, 64);
							window.ClientSize = new Size(400, 400);
							window.Show();
							ready.Set();
							Application.Run(window);
						});
						thread.IsBackground = true;
						thread.SetApartmentState(ApartmentState.STA);
						thread.Start();
						ready.WaitOne();
					}
					return window;
				}
			}
		}

		internal static T OnUi<T>(Func<T> func)
		{
			return (T)Window.Invoke(func);
		}

		/// <summary>A new gadget control in the sidebar's window, as the HTML gadget creates it.</summary>
		internal static ActiveGadget Create()
		{
			return OnUi(() =>
			{
				ActiveGadget gadget = new ActiveGadget();
				gadget.Size = new Size(130, 120);
				Window.Controls.Add(gadget);
				((SidebarPresenter)gadget.Presenter).SetOwner(Window.Handle);
				return gadget;
			});
		}

		internal static void Close(ActiveGadget gadget)
		{
			OnUi(() =>
			{
				((SidebarPresenter)gadget.Presenter).CloseGadget();
				Window.Controls.Remove(gadget);
				gadget.Dispose();
				return true;
			});
		}

		/// <summary>Paints the gadget as ActiveGadget.OnPaint does, into a bitmap on the sidebar's colour.</summary>
		internal static Bitmap Paint(SidebarPresenter presenter, int width, int height)
		{
			return OnUi(() =>
			{
				Bitmap bitmap = new Bitmap(width, height);
				using (Graphics g = Graphics.FromImage(bitmap))
				{
					g.Clear(Window.BackColor);
					IntPtr hdc = g.GetHdc();
					presenter.PaintGadget(hdc, 0, 0, width, height, 5);
					g.ReleaseHdc(hdc);
				}
				return bitmap;
			});
		}

		/// <summary>Runs show (which opens modal windows) on the UI thread while a timer closes the
		/// topmost modal window each half second; returns the last of what look said of a window.</summary>
		internal static string ShowModal(Action show, Func<Form, string> look)
		{
			return OnUi(() =>
			{
				string seen = null;
				using (System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer())
				{
					timer.Interval = 500;
					timer.Tick += delegate
					{
						Form top = null;
						foreach (Form f in Application.OpenForms)
						{
							seen = look(f) ?? seen;
							if (f.Modal)
								top = f;
						}
						if (top != null)
							top.Close();
					};
					timer.Start();
					show();
				}
				return seen;
			});
		}

		internal static int CountNot(Bitmap bitmap, Color background)
		{
			int n = 0;
			for (int x = 0; x < bitmap.Width; x++)
				for (int y = 0; y < bitmap.Height; y++)
					if (bitmap.GetPixel(x, y).ToArgb() != background.ToArgb())
						n++;
			return n;
		}

		/// <summary>Runs a pipeline of ValnoVo's cmdlets on a thread of its own (as another process
		/// would), on rows of Name/Value objects.</summary>
		internal static List<object> Run(string script, params object[] namesAndValues)
		{
			List<object> input = new List<object>();
			for (int i = 0; i + 1 < namesAndValues.Length; i += 2)
				input.Add(CmdletHost.Row("Name", namesAndValues[i], "Value", namesAndValues[i + 1]));
			List<object> output = null;
			Exception error = null;
			Thread thread = new Thread(delegate()
			{
				try
				{
					using (CmdletHost host = new CmdletHost())
						output = host.RunClean(script, input);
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
			return output;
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
	}
}
