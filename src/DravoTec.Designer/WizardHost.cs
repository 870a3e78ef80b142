/*
 * Loads a wizard object by reflection from a separate assembly and drives it from a design
 * surface, moving the root component into the wizard and back. WizardLoader wraps the late-bound
 * instance, turning each property and method into a reflection call that does nothing when the
 * instance or member is missing. WizardHost creates the loader lazily, either on a background
 * thread or on the first show, then serialises the component into the wizard's preview, shows the
 * dialog, deserialises the result and notifies the change service. A WinForms timer disposes an
 * idle loader, and the shared locker guards creation, use and disposal. InitializeTimer has to run
 * before any show or start, because those paths use the timer.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Reflection;
using System.Drawing;
using System.IO;
using System.Threading;
using System.Windows.Forms;

namespace DravoTec.Designer
{
	internal class WizardHost
	{
		/// <summary>
		/// Every accessor goes through PropGet, PropSet or GetMethod, so a missing member reads as
		/// null (false for the bool properties) and writes are dropped.
		/// </summary>
		private class WizardLoader : IDisposable
		{
			private readonly object instance;
			public WizardLoader(object host, string platform)
			{
				if (String.IsNullOrEmpty(platform))
					platform = "DravoTec";
				const string SHORT = "Wizard";
				// Worked example: with the default platform, fn is "DravoTec.Wizard" and nm is
				// "DravoTec.Wizard.Wizard".
				string fn	= String.Format("{0}.{1}", platform, SHORT);
				string nm	= String.Format("{0}.{1}.{2}", platform, SHORT, SHORT);
				// The first attempt loads the assembly with the same version as the executing one,
				// and the second loads the DLL from the install path. If both fail, the instance
				// stays null and a message is shown, so the constructor never throws. If Load
				// succeeds but CreateInstance returns null, the instance stays null with no
				// fallback and no message.
				try
				{
					AssemblyName an = new AssemblyName(fn);
					an.Version = Assembly.GetExecutingAssembly().GetName().Version;
					Assembly a = Assembly.Load(an);
					instance = a.CreateInstance(nm);
				}
				catch
				{
					try
					{
						Assembly a = Assembly.LoadFrom(ProductInfo.ResolveInstallPath(fn + ".dll"));
						instance = a.CreateInstance(nm);
						// Throwing here sends a type that can't be created into the catch, so the
						// user sees the message.
						if (instance == null)
							throw new System.Exception();
					}
					catch
					{
						instance = null;
						MessageBox.Show(String.Format("Can not load {0} {1} assembly.", platform, SHORT));
					}
				}
				if (instance != null)
					SetPrefix(platform);
				// The host is handed to the wizard unless it is the empty stub; PropSet ignores
				// the call when no instance was created.
				if (!(host is ELDEVEXDesignerHostEmpty))
					PropSet("ELDEVEXDesignerHost", host);
			}

			public object Instance
			{
				get { return instance; }
			}

			/// <summary>
			/// Disposes the wrapped wizard only if it implements IDisposable.
			/// </summary>
			public void Dispose()
			{
				IDisposable disposable = instance as IDisposable;
				if (disposable != null)
					disposable.Dispose();
			}

			public object ComponentDesigner
			{
				get { return PropGet("ComponentDesigner"); }
				set { PropSet("ComponentDesigner", value); }
			}

			public object FinalState
			{
				get { return PropGet("FinalState"); }
			}
			/// <summary>
			/// A null read gives false; a value of another type would fail the cast.
			/// </summary>
			public bool ShowNumbers
			{
				get
				{
					object v = PropGet("ShowNumbers");
					if (v == null) return false;
					return (bool)v;
				}
				set	{ PropSet("ShowNumbers", value); }
			}
			public string InitDataString
			{
				get	{
					object v = PropGet("InitDataString");
					return (string)v;
				}
				set	{ PropSet("InitDataString", value); }
			}
			public bool MinimizeBox
			{
				get
				{
					object v = PropGet("MinimizeBox");
					if (v == null) return false;
					return (bool)v;
				}
				set	{ PropSet("MinimizeBox", value); }
			}
			public bool UsingCrossTab
			{
				get
				{
					object v = PropGet("UsingCrossTab");
					if (v == null) return false;
					return (bool)v;
				}
				set	{ PropSet("UsingCrossTab", value); }
			}
			public object DataSource
			{
				get { return PropGet("DataSource"); }
				set { PropSet("DataSource", value); }
			}
			public IComponent DesignTimeComponent
			{
				get { return (IComponent)PropGet("DesignTimeComponent"); }
				set { PropSet("DesignTimeComponent", value); }
			}
			public string ComponentPlatform
			{
				get { return (string)PropGet("ComponentPlatform"); }
				set { PropSet("ComponentPlatform", value); }
			}
			public void SetComponentRectangle(Rectangle rect)
			{
				PropSet("ComponentRectangle", rect);
			}
			public void SetLocation(Point pt)
			{
				PropSet("Location", pt);
			}

			public string StartNodeName
			{
				get { return (string)PropGet("StartNodeName"); }
				set { PropSet("StartNodeName", value); }
			}

			public void InitializeForm(Form form)
			{
				MethodInfo mi = GetMethod("Initialize",
					new Type[] {typeof(Form)});
				if (mi == null) return;
				mi.Invoke(instance, new object[] { form });
			}

			public bool RaiseComponentChanged(DialogResult dr)
			{
				MethodInfo mi = GetMethod("RaiseComponentChanged",
					new Type[] {typeof(DialogResult)});
				if (mi == null) return false;
				return (bool)mi.Invoke(instance, new object[] { dr });
			}

			public void SetPrefix(string prefix)
			{
				MethodInfo mi = GetMethod("SetPrefix",
					new Type[] {typeof(string)});
				if (mi == null) return;
				mi.Invoke(instance, new object[] { prefix });
			}

			public void SetExtensions(string[] ex)
			{
				MethodInfo mi = GetMethod("SetExtensions",
					new Type[] {typeof(string[])});
				if (mi == null) return;
				mi.Invoke(instance, new object[] { ex });
			}

			public void LoadConfigFile(string cfg, string bsepath)
			{
				MethodInfo mi = GetMethod("LoadConfigFile",
					new Type[] {typeof(string), typeof(string)});
				if (mi == null) return;
				mi.Invoke(instance, new object[] { cfg, bsepath });
			}

			public void LoadPreview(MemoryStream memory, string reg, EventHandler OnComponentChanged)
			{
				MethodInfo mi = GetMethod("LoadPreview",
					new Type[] {typeof(MemoryStream), typeof(string), typeof(EventHandler)});
				if (mi == null) return;
				mi.Invoke(instance, new object[]{memory, reg, OnComponentChanged});
			}

			/// <summary>
			/// Returns Abort when no wizard or method exists, and RunWizardDialog passes that
			/// result on to UnloadPreview.
			/// </summary>
			public DialogResult ShowDialog(IWin32Window owner)
			{
				string methodName = "ShowDialog";
				MethodInfo mi = GetMethod(methodName, new Type[] {typeof(IWin32Window)});
				if (mi == null) return DialogResult.Abort;
				return (DialogResult)mi.Invoke(instance, new object[] { owner });
			}

			public MemoryStream UnloadPreview(DialogResult dr)
			{
				// Looks the wizard method up as UnLoadPreview; GetMethod matches names
				// case-sensitively, so this casing must match the wizard's.
				MethodInfo mi = GetMethod("UnLoadPreview",
					new Type[] {typeof(DialogResult)});
				if (mi == null) return null;
				return (MemoryStream)mi.Invoke(instance, new object[]{dr});
			}

			public void ReloadCurrentPage()
			{
				const string methodName = "ReloadCurrentPage";
				MethodInfo mi = GetMethod(methodName, Type.EmptyTypes);
				if (mi != null) mi.Invoke(instance, null);
			}

			/// <summary>
			/// Matches only an overload with exactly these parameter types.
			/// </summary>
			private MethodInfo GetMethod(string name, Type[] types)
			{
				if (instance == null) return null;
				return instance.GetType().GetMethod(name, types);
			}

			private object PropGet(string name)
			{
				PropertyInfo pi = null;
				if (instance != null) pi = instance.GetType().GetProperty(name);
				if (pi == null) return null;
				return pi.GetValue(instance, null);
			}

			private void PropSet(string name, object val)
			{
				PropertyInfo pi = null;
				if (instance != null) pi = instance.GetType().GetProperty(name);
				if (pi == null) return;
				pi.SetValue(instance, val, null);
			}

			public void CloseComponentPreview()
			{
				const string methodName = "CloseComponentPreview";
				MethodInfo mi = GetMethod(methodName, Type.EmptyTypes);
				if (mi != null) mi.Invoke(instance, null);
			}
		}

		/// <summary>
		/// Created lazily by EnsureWizard and set back to null by DisposeWizard; the locker guards
		/// every change.
		/// </summary>
		private WizardLoader wizard;
		private System.Windows.Forms.Timer timer;
		private IDesignSurfaceHandler dsgn;
		private readonly object locker = new object();
		/// <summary>
		/// Cached for a single wizard run and cleared at the start of each one.
		/// </summary>
		private IWin32Window owner;

		public WizardHost(IDesignSurfaceHandler _dsgn)
		{
			dsgn = _dsgn;
		}

		private IComponent Component
		{
			get	{ return dsgn.GetSelectedComponent(); }
		}

		internal void InitializeTimer()
		{
			this.timer			= new System.Windows.Forms.Timer();
			// 20000 ms, so a wizard left unused for 20 seconds after loading or after a dialog
			// closes is disposed.
			this.timer.Interval = 20000;
			this.timer.Tick	   += new System.EventHandler(OnWizardTimeout);
		}

		private void LoadWizardConfig(ISFXDesignerHostService serv)
		{
			// For a source name "X" this loads "X.Wizard.Config.xml" relative to the service's
			// base path.
			wizard.LoadConfigFile(dsgn.GetSourceName() + ".Wizard.Config.xml", serv.BasePath);
		}

		internal bool TryShowWizard(string prefix)
		{
			object obj;
			return ShowWizardCore(prefix, Rectangle.Empty, false, out obj);
		}

		internal bool TryShowWizardAt(string prefix, Rectangle rect)
		{
			object obj;
			return ShowWizardCore(prefix, rect, false, out obj);
		}

		/// <summary>
		/// Returns true only when a change service exists and the wizard reports a change; the
		/// component is then marked changed and the surface reset. An empty prefix gives false, and
		/// exceptions are reported instead of rethrown.
		/// </summary>
		internal bool ShowWizardCore(string prefix, Rectangle rect, bool useCrossTab, out object final)
		{
			final = null;
			if (String.IsNullOrEmpty(prefix))
				return false;
			try
			{
				IComponentChangeService changeService;
				if (dsgn.TryGetChangeService(null, out changeService))
				{
					if (RunWizardDialog(prefix, rect, useCrossTab, out final))
					{
						changeService.OnComponentChanged(this.Component, null, null, null);
						dsgn.Reset();
						dsgn.RefreshActionList();
						return true;
					}
				}
				return false;
			}
			catch (System.Exception e)
			{
				// A wizard may not exist here, because failures before EnsureWizard leave it null.
				if (wizard != null)
					wizard.CloseComponentPreview();
				dsgn.ReportError(e);
			}
			return false;
		}

		private bool RunWizardDialog(string prefix, Rectangle rect, bool useCrossTab, out object final)
		{
			final = null;
			// The root component is serialised into the wizard, while the selected component is
			// passed as DesignTimeComponent.
			IComponent oldcomp = dsgn.GetRootComponent();
			if (oldcomp == null)
				return false;
			lock (locker)
			{
				// Clearing owner makes GetParentWindow pick up the currently active window on each
				// run.
				owner = null;
				// The modal dialog still pumps timer messages, and the lock is re-entrant on this
				// thread. Stopping the timer keeps the idle timeout from disposing the wizard in
				// the middle of a run.
				timer.Stop();
				Type t = oldcomp.GetType();
				string platform = ResolveDesignerName(dsgn.GetSourceName(), t);
				bool isWinForms = platform == "WinForms";
				// Also re-initialises an existing wizard with the host form.
				EnsureWizard();
				wizard.ComponentPlatform = platform;
				wizard.DesignTimeComponent = dsgn.GetSelectedComponent();
				wizard.ComponentDesigner = dsgn.GetDesigner();
				wizard.SetExtensions(dsgn.GetComponentNames());
				wizard.StartNodeName = prefix;

				IWin32Window parent = PlaceWizard(rect, isWinForms);
				// Must come before SetDesignerState, which reads the wizard's UsingCrossTab after
				// the preview has loaded.
				UpdateDataSource(oldcomp, t);//Load data in wizard
				SetDesignerState(isWinForms);

				DialogResult dr = wizard.ShowDialog(parent);
				MemoryStream memory = wizard.UnloadPreview(dr);

				// A null or empty stream leaves the component untouched.
				if (memory != null && memory.Length > 0)
				{
					if (useCrossTab)
						final = wizard.FinalState;
					// Rewinds the stream, because the wizard may return it positioned at its end.
					memory.Seek(0, SeekOrigin.Begin);
					dsgn.DeserializeComponent(oldcomp, t, memory);
					dsgn.SetComponentName(oldcomp, wizard.InitDataString);
					// The wizard's data source is used unless the host service builds a table; the
					// empty host returns null, so the wizard's value is kept.
					object inittree = wizard.DataSource;
					ISFXDesignerHostService serv = dsgn.GetHostService();
					if (serv != null)
					{
						object hostTable = serv.BuildDesignHostDataTable(null);
						if (hostTable != null)
							inittree = hostTable;
					}
					dsgn.ApplyProperty(oldcomp, isWinForms, platform, inittree, wizard.UsingCrossTab);
				}

				timer.Start();
				// Its result decides whether ShowWizardCore raises the change notification, and it
				// is false when the method is missing.
				return wizard.RaiseComponentChanged(dr);
			}
		}

		internal void ReloadWizardPage()
		{
			if (wizard != null)
				wizard.ReloadCurrentPage();
		}

		/// <summary>
		/// Only repositions the existing wizard and takes the web branch of GetLocation; no dialog
		/// is shown.
		/// </summary>
		internal void ShowDefaultWizard()
		{
			if (wizard != null)
				PlaceWizard(Rectangle.Empty, false);
		}

		/// <summary>
		/// Returns null when there is no active window, and the wizard's location is then left as
		/// it was.
		/// </summary>
		private IWin32Window PlaceWizard(Rectangle rect, bool isWinForms)
		{
			Point pt;
			IWin32Window parent = GetParentWindow(out pt);
			if (parent == null)
				return null;
			ISFXDesignerHostService serv = dsgn.GetHostService();
			if (serv != null)
				pt = serv.ModifyWizardLocation(pt);
			wizard.SetLocation(pt);
			if (rect.IsEmpty)
				wizard.SetComponentRectangle(GetLocation(isWinForms, pt));
			else
				wizard.SetComponentRectangle(rect);
			return parent;
		}

		private void UpdateDataSource(IComponent comp, Type type)
		{
			string s			= dsgn.GetComponentTypeName(comp, type);
			MemoryStream memory = dsgn.SerializeComponent(comp, type);
			wizard.LoadPreview(memory, s, new EventHandler(dsgn.OnSelectionChanged));
			// The stream is closed as soon as LoadPreview returns, so anything the wizard needs
			// from it has to be read during that call.
			memory.Close();
		}

		private void SetDesignerState(bool isWinForms)
		{
			bool usingCrossTab = wizard.UsingCrossTab;
			// Resolve may change the cross-tab flag through ref, and the changed value is written
			// back to the wizard.
			object dataSource = dsgn.Resolve(isWinForms, ref usingCrossTab);
			wizard.UsingCrossTab = usingCrossTab;
			wizard.DataSource = dataSource;
		}

		/// <summary>
		/// Walks up the base types until one full name yields a segment, and returns null if none
		/// does.
		/// </summary>
		internal static string ResolveDesignerName(string nameSpace, Type type)
		{
			string name;
			do
			{
				name = ExtractNamespaceSegment(nameSpace, type.FullName);
				type = type.BaseType;
			}
			while (name == null && type != null);
			return name;
		}

		/// <summary>
		/// For nameSpace "A.B" and "A.B.WinForms.Grid", start is 4 and the next dot is at 12,
		/// giving "WinForms".
		/// </summary>
		internal static string ExtractNamespaceSegment(string nameSpace, string fullName)
		{
			if (!fullName.StartsWith(nameSpace))
				return null;
			int start = nameSpace.Length + 1;
			int end = fullName.IndexOf('.', start);
			// A type directly in the namespace, such as "A.B.Grid", has no further dot and gives
			// null, so the caller tries the base type.
			if (end < 0)
				return null;
			return fullName.Substring(start, end - start);
		}

		/// <summary>
		/// Runs on the UI thread or on the background thread from StartWizardThread, and the lock
		/// ensures only one loader is created.
		/// </summary>
		private void EnsureWizard()
		{
			lock (locker)
			{
				if (wizard == null)
				{
					ISFXDesignerHostService serv = dsgn.GetHostService();
					wizard = new WizardLoader(serv, dsgn.GetSourceName());
					LoadWizardConfig(serv);
				}
				wizard.InitializeForm(dsgn.GetHostForm());
			}
		}

		/// <summary>
		/// The unlocked check is a quick exit, and the check inside the lock prevents a second
		/// loader thread. The timer then disposes a preloaded wizard that goes unused for 20
		/// seconds.
		/// </summary>
		internal void StartWizardThread()
		{
			if (wizard != null)
				return;
			ISFXDesignerHostService serv = dsgn.GetHostService();
			if (serv != null && (serv.Style & DesignerHostStyles.DisableWizardInThread) != 0)
				return;
			lock (locker)
			{
				if (wizard == null)
				{
					Thread thread = new Thread(new ThreadStart(EnsureWizard));
					thread.Name = "InitWizard";
					thread.Start();
					timer.Start();
				}
			}
		}

		/// <summary>
		/// Does nothing when no wizard exists, so the timer and callers can call it repeatedly.
		/// </summary>
		internal void DisposeWizard()
		{
			lock (locker)
			{
				if (wizard != null)
				{
					wizard.Dispose();
					wizard = null;
					timer.Stop();
				}
			}
		}

		private void OnWizardTimeout(object sender, EventArgs e)
		{
			DisposeWizard();
		}

		/// <summary>
		/// A zero handle gives a null owner and Point.Empty; otherwise pt is the window's top-left
		/// corner in screen coordinates.
		/// </summary>
		private IWin32Window GetParentWindow(out Point pt)
		{
			WindowRect rect = default(WindowRect);
			IntPtr h = IntPtr.Zero;
			if (owner == null)
			{
				h = NativeMethods.GetActiveWindow();
				owner = new WindowHandleAdapter(h);
			}
			else
				h = owner.Handle;
			if (h == IntPtr.Zero)
			{
				pt = Point.Empty;
				return null;
			}
			NativeMethods.GetWindowRect(h, ref rect);
			pt = new Point(rect.Left, rect.Top);
			return owner;
		}

		private class WindowHandleAdapter : IWin32Window
		{
			private IntPtr handle;
			public WindowHandleAdapter(IntPtr handle)
			{	this.handle = handle;	}
			IntPtr IWin32Window.Handle { get { return handle; } }
		}

		/// <summary>
		/// The dialog branch uses the WinForms root control's size and screen position. The other
		/// branch uses the surface bounds, or else the web control's size placed relative to pt;
		/// with pt at (100,50) and a width of 200, the point is (-96,59).
		/// </summary>
		private Rectangle GetLocation(bool dialog, Point pt)
		{
			Size size;
			Point point;
			if (dialog)
			{
				Control c = dsgn.GetRootComponent() as Control;
				size	= c.Size;
				point	= c.Parent.PointToScreen(c.Location);
			}
			else
			{
				System.Web.UI.WebControls.WebControl c = dsgn.GetRootComponent() as System.Web.UI.WebControls.WebControl;
				Rectangle r = dsgn.GetBounds();
				if (!r.IsEmpty)
				{
					size = r.Size;
					point = r.Location;
				}
				else
				{
					// Unit values are truncated to whole pixels.
					size = new Size((int)c.Width.Value, (int)c.Height.Value);
					point = new Point(pt.X - size.Width + 4, pt.Y + 9);
				}
			}
			return new Rectangle(point, size);
		}
	}
}
