// ValnoVo.SidebarHost: plays the Windows Sidebar's part for ValnoVo's sidebar gadget, as its HTML
// gadget does: it creates the ActiveX control ActiveGadget (ProgId ValnoVo.SidebarGadget; the
// control loads ValnoVo.SidebarPresenter.dll from the install path in the registry), hands it a
// window and then calls the presenter by name (late bound, as the script does): dock, load, size,
// paint, mouse, flyout and settings.
//
//   ValnoVo.SidebarHost [--name GADGET] [--file GADGET.pgf] [--png OUT.png] [--settings] [--exit]
//
// The window holds the control (the undocked, interactive gadget: a chart control of Large size)
// and below it the docked sidebar's picture of the gadget, which the presenter paints
// (PaintGadget). --png saves that picture to OUT.png once the gadget has its data; --settings opens the
// gadget's designer (ShowConfig); --exit closes the window after the calls and the data, otherwise it
// stays until closed. While it is open,
// `Out-Chart -Sidebar GADGET` sends a chart to it.
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using Microsoft.Win32;
using ValnoVo;

static class Program
{
    static object presenter;

    // The script's late-bound call: a method or a property by name.
    static object Call(string name, params object[] args)
    {
        object result = presenter.GetType().InvokeMember(name,
            BindingFlags.InvokeMethod | BindingFlags.GetProperty | BindingFlags.Public | BindingFlags.Instance,
            null, presenter, args);
        Console.WriteLine("{0}({1}) = {2}", name, string.Join(", ", args), result);
        return result;
    }

    static void Set(string name, object value)
    {
        presenter.GetType().GetProperty(name).SetValue(presenter, value, null);
        Console.WriteLine("{0} := {1}", name, value);
    }

    static Bitmap Paint(Size size, Color back)
    {
        Bitmap bitmap = new Bitmap(size.Width, size.Height);
        using (Graphics g = Graphics.FromImage(bitmap))
        {
            g.Clear(back);
            IntPtr hdc = g.GetHdc();
            Call("PaintGadget", hdc, 0, 0, size.Width, size.Height, 5);
            g.ReleaseHdc(hdc);
        }
        return bitmap;
    }

    [STAThread]
    static void Main(string[] args)
    {
        string name = null, file = null, png = null;
        bool settings = false, exit = false;
        for (int i = 0; i < args.Length; i++)
        {
            switch (args[i])
            {
                case "--name": name = args[++i]; break;
                case "--file": file = Path.GetFullPath(args[++i]); break;
                case "--png": png = Path.GetFullPath(args[++i]); break;
                case "--settings": settings = true; break;
                case "--exit": exit = true; break;
            }
        }

        // The installer's record of the install folder, read by ActiveGadget and by ValnoVo.
        using (RegistryKey key = Registry.LocalMachine.CreateSubKey("Software\\ValnoVo, LLC\\ValnoVo\\1.0"))
            key.SetValue("PathName", AppDomain.CurrentDomain.BaseDirectory);

        Form sidebar = new Form();
        sidebar.Text = "Sidebar";
        sidebar.BackColor = Color.FromArgb(40, 48, 64);
        sidebar.ClientSize = new Size(160, 280);

        // The HTML gadget's <object classid=...>: the control creates the presenter.
        ActiveGadget gadget = new ActiveGadget();
        presenter = gadget.Presenter;
        gadget.Location = new Point(15, 10);
        gadget.Size = new Size(130, 120);
        sidebar.Controls.Add(gadget);
        // the docked sidebar's picture of the gadget, painted by the presenter (PaintGadget)
        PictureBox docked = new PictureBox();
        docked.Location = new Point(15, 150);
        docked.Size = new Size(130, 120);
        sidebar.Controls.Add(docked);
        // --png and --exit wait for the gadget's data: the presenter's repaint (GadgetDirty) after
        // the calls below, or ten seconds when none comes (a gadget whose file holds its data)
        Timer waitForData = new Timer();
        waitForData.Interval = 10000;
        EventHandler finish = delegate
        {
            if (!waitForData.Enabled)
                return;
            waitForData.Stop();
            if (png != null)
                docked.Image.Save(png, ImageFormat.Png);
            if (exit)
                sidebar.BeginInvoke(new MethodInvoker(sidebar.Close));
        };
        waitForData.Tick += finish;
        presenter.GetType().GetEvent("GadgetDirty").AddEventHandler(presenter,
            new EventHandler(delegate { gadget.Invalidate(true); docked.Image = Paint(docked.Size, sidebar.BackColor); finish(null, null); }));
        gadget.GadgetResize += delegate { Console.WriteLine("GadgetResize"); };

        sidebar.Load += delegate
        {
            Call("SetOwner", sidebar.Handle);
            Call("OnDock", name);
            if (file != null)
                Call("LoadPersistentName", null, file, true);
            else
                Call("ShowEmpty");

            // size: the undocked size and the mask the sidebar frames the gadget with
            Call("UndockedSizeInfo");
            Call("MaskUrl");
            string height = (string)Call("RequiredHeight");
            gadget.Height = int.Parse(height.Replace("px", ""));

            // paint, as ActiveGadget.OnPaint does it, into the docked picture
            docked.Image = Paint(docked.Size, sidebar.BackColor);

            // mouse: over and on the strip's buttons (previous, play, next), then out
            Call("GadgetMouseMove", 20, 70);
            Call("GadgetMouseDown", 42, 70);
            Call("GadgetMouseUp", 42, 70);
            Call("GadgetMouseOut");
            Call("IsPlaying");

            // flyout: what lies under the mouse
            object text = Call("Detect", 60, 60, true);
            if (text != null)
            {
                Set("FlyoutResult", text);
                Call("PostFlyout", true);
            }

            // settings
            Call("GadgetName");
            Set("SlideShowSeconds", 5);
            Call("FilesMRUCount");
            // the designer and the gadget's file the sidebar keeps in its settings, once a chart
            // is loaded
            if ((int)Call("ItemsCount") > 0)
            {
                if (settings)
                    Call("ShowConfig", Call("GadgetName"), Call("CurrentFile"));
                Call("GetPersistentName");
            }

            if (png != null || exit)
                waitForData.Start();
        };
        sidebar.FormClosed += delegate { Call("CloseGadget"); };
        Application.Run(sidebar);
    }
}
