using System;
using System.Text;
using System.Windows.Forms;
using System.Drawing;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Reflection;
using Microsoft.Win32;

namespace ValnoVo
{
    [ClassInterface(ClassInterfaceType.AutoDual)]  
    [ProgId("ValnoVo.SidebarGadget")]
    [Guid("3fd421d0-0253-4eb2-aa64-c239f0f3c9fb")]
    [ComSourceInterfaces(typeof(ChartEvents))]
    public class ActiveGadget : System.Windows.Forms.UserControl
    {
        private object presenter;
        private static string pathName;
        private MethodInfo parentShouldPaint;
        private MethodInfo paintGadget;
        private object[] boxedArgs;
        private System.ComponentModel.IContainer components;

        public delegate void GadgetResizeHandler();
        public event GadgetResizeHandler GadgetResize;


        public ActiveGadget()
        {
            InitializeComponent();

            CreateGadget(null);
        }


        static ActiveGadget()
        {
            pathName = "";

            // The general gadget registry key
             RegistryKey generalKey = Registry.LocalMachine.OpenSubKey("Software\\ValnoVo, LLC\\ValnoVo\\1.0");
            if (generalKey != null)
            {
                pathName = generalKey.GetValue("PathName").ToString().Replace('\\', '/');
                if ( ! pathName.EndsWith("/") )
                    pathName += "/";
                generalKey.Close();
            }
        }


        // Make the presenter render the gadget to the device context
        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);

            // Make sure we should paint the frame for the gadget
            if ( (bool)parentShouldPaint.Invoke(presenter, null) )
            {
                if (paintGadget == null)
                {
                    paintGadget = presenter.GetType().GetMethod("PaintGadget");
                    boxedArgs = new object[6];
                }

                Graphics g = e.Graphics;
                IntPtr dc = g.GetHdc();
                boxedArgs[0] = dc;
                boxedArgs[1] = 0;
                boxedArgs[2] = 0;
                boxedArgs[3] = this.Width;
                boxedArgs[4] = this.Height;
                boxedArgs[5] = 5;
                paintGadget.Invoke(presenter, boxedArgs); // Paint the sidebar Gadget
                g.ReleaseHdc(dc);
            }
        }


        protected override void OnHandleCreated(EventArgs e)
        {
            base.OnHandleCreated(e);
        }


        private void CreateGadget(string licensekey)
        {
            
            AssemblyName name = new AssemblyName();
			name.Name = "ValnoVo.SidebarPresenter";
			name.CodeBase = "file://" + pathName + "ValnoVo.SidebarPresenter.dll";

			Assembly asm = Assembly.Load(name);
            if (asm == null)
            {
                MessageBox.Show("NULL");
                return;
            }

            Type presenterType = asm.GetType("ValnoVo.SidebarPresenter");
            presenter = presenterType.GetConstructor(Type.EmptyTypes).Invoke(null);
            MethodInfo createGadget = presenterType.GetMethod("CreateGadget");
            createGadget.Invoke(presenter, new object[] { this, licensekey, true });

            EventInfo resizeEvent = presenterType.GetEvent("GadgetResize");
            resizeEvent.AddEventHandler(presenter, new EventHandler(GadgetResized));

            PropertyInfo parentShouldPaintProperty = presenterType.GetProperty("ParentShouldPaint");
            parentShouldPaint = parentShouldPaintProperty.GetGetMethod();
        }

        private void GadgetResized(object sender, EventArgs e)
        {
            if (GadgetResize != null)
                GadgetResize();
        }


        [ComRegisterFunction()]
        public static void RegisterClass(string key)
        {
            // Strip off HKEY_CLASSES_ROOT\ from the passed key as I don't need it
            StringBuilder sb = new StringBuilder(key);
            sb.Replace("HKEY_CLASSES_ROOT\\", "");

            // Open the CLSID\{guid} key for write access
            RegistryKey k = Registry.ClassesRoot.OpenSubKey(sb.ToString(), true);

            // And create the 'Control' key - this allows it to show up in 
            // the ActiveX control container 
            RegistryKey ctrl = k.CreateSubKey("Control");
            ctrl.Close();

            // Leave safe for scripting and safe for initialization out of the
            // implemented categories (removing any an earlier registration left),
            // so that only trusted hosts such as the sidebar can script the control
            RegistryKey impl = k.OpenSubKey("Implemented Categories", true);
            impl.DeleteSubKey("{7DD95801-9882-11CF-9FA9-00AA006C42C4}", false);
            impl.DeleteSubKey("{7DD95802-9882-11CF-9FA9-00AA006C42C4}", false);
            impl.Close();

            // Next create the CodeBase entry - needed if not string named and GACced.
            RegistryKey inproc = k.OpenSubKey("InprocServer32", true);
            inproc.SetValue("CodeBase", Assembly.GetExecutingAssembly().CodeBase);
            inproc.Close();

            k.Close();

        }


        [ComUnregisterFunction()]
        public static void UnregisterClass(string key)
        {
            StringBuilder sb = new StringBuilder(key);
            sb.Replace("HKEY_CLASSES_ROOT\\", "");

            // Open HKCR\CLSID\{guid} for write access
            RegistryKey k = Registry.ClassesRoot.OpenSubKey(sb.ToString(), true);
            k.DeleteSubKey("Control", false);

            // Next open up InprocServer32
            RegistryKey inprocServer = k.OpenSubKey("InprocServer32", true);
            if (inprocServer != null)
            {
                inprocServer.DeleteValue("CodeBase", false);
                inprocServer.Close();
            }

            k.Close();
        
        }


        public object Presenter
        {
            get { return presenter; }
        }


        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose( bool disposing )
        {
			if ( disposing )
			{
				if ( components != null) 
				{
					components.Dispose ();
				}
			}
			base.Dispose ( disposing );
        }


		#region Component Designer generated code
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container ();
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
		}
		#endregion


    }

}
