using System;
using System.Drawing;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using DravoTec.WinForms;
using DravoTec.WinForms.Internal;

namespace DravoTec.WinForms.Tests.Interaction
{
	/// <summary>
	/// What a user does to a chart in a shown form: mouse and keys as Windows Forms hands them
	/// to the chart's windows (the drawing surface and the bars' windows), commands pushed as the
	/// toolbar and menus push them, and the screen as it then looks.
	/// </summary>
	internal static class User
	{
		private const BindingFlags Any = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

		/// <summary>The chart's drawing surface.</summary>
		public static Control Surface(Chart chart)
		{
			return (Control)typeof(Chart).GetProperty("DrawWindow", Any).GetValue(chart, null);
		}

		/// <summary>The window of a docked bar (toolbar, legend box, data grid).</summary>
		public static Control Window(DockableBar bar)
		{
			return ((IDockableBar)bar).Control;
		}

		public static void Mouse(Control control, string name, MouseButtons button, Point p, int clicks = 1)
		{
			typeof(Control).GetMethod(name, Any).Invoke(control, new object[] { new MouseEventArgs(button, clicks, p.X, p.Y, 0) });
		}

		/// <summary>The pointer moves to p, the button goes down and up there: a click.</summary>
		public static void Click(Control control, Point p, MouseButtons button = MouseButtons.Left)
		{
			Mouse(control, "OnMouseMove", MouseButtons.None, p, 0);
			Mouse(control, "OnMouseDown", button, p);
			Mouse(control, "OnMouseUp", button, p);
			Mouse(control, "OnMouseClick", button, p);
			Settle();
		}

		/// <summary>A press at from, moves on the way and a release at to.</summary>
		public static void Drag(Control control, Point from, Point to)
		{
			Mouse(control, "OnMouseMove", MouseButtons.None, from, 0);
			Mouse(control, "OnMouseDown", MouseButtons.Left, from);
			for (int i = 1; i <= 4; i++)
				Mouse(control, "OnMouseMove", MouseButtons.Left, new Point(from.X + (to.X - from.X) * i / 4, from.Y + (to.Y - from.Y) * i / 4), 0);
			Mouse(control, "OnMouseUp", MouseButtons.Left, to);
			Settle();
		}

		public static void Key(Control control, Keys key)
		{
			typeof(Control).GetMethod("OnKeyDown", Any).Invoke(control, new object[] { new KeyEventArgs(key) });
			typeof(Control).GetMethod("OnKeyUp", Any).Invoke(control, new object[] { new KeyEventArgs(key) });
			Settle();
		}

		/// <summary>The toolbar button of a command, in the coordinates of the toolbar's window.</summary>
		public static Point Button(ToolBar bar, CommandId id)
		{
			int index = bar.FindCommand(id);
			if (index < 0)
				throw new ArgumentException("no toolbar button for " + id);
			Rectangle r = (Rectangle)typeof(ToolBarItem).GetProperty("Rect", Any).GetValue(bar[index], null);
			return new Point(r.X + r.Width / 2, r.Y + r.Height / 2);
		}

		/// <summary>Pushes a command as the toolbar and the menus do (its id and value reach the chart).</summary>
		public static void Execute(Chart chart, CommandId id)
		{
			ICommandCollection commands = chart.Commands;
			int index = commands.GetCommandIndexFromID((int)id);
			commands.PushCommand(Surface(chart), index, commands.GetCommandFromIndex(index), true, null);
			Settle();
		}

		/// <summary>Lets the form handle its pending messages (layout, paint).</summary>
		public static void Settle()
		{
			for (int i = 0; i < 3; i++)
			{
				Application.DoEvents();
				Thread.Sleep(20);
			}
		}

		/// <summary>What the screen shows of a control.</summary>
		public static Bitmap Screen(Control control)
		{
			Settle();
			Bitmap bitmap = new Bitmap(control.Width, control.Height);
			using (Graphics g = Graphics.FromImage(bitmap))
				g.CopyFromScreen(control.PointToScreen(Point.Empty), Point.Empty, bitmap.Size);
			string dump = Environment.GetEnvironmentVariable("CORE_TEST_PICTURES");
			if (!string.IsNullOrEmpty(dump))
				bitmap.Save(System.IO.Path.Combine(dump, new System.Diagnostics.StackTrace().GetFrame(1).GetMethod().Name + "-screen-" + Environment.TickCount + ".png"));
			return bitmap;
		}

		/// <summary>
		/// Runs open (which shows a modal dialog) while act works the dialog's controls once it is
		/// up; the dialog is closed afterwards in any case. Errors inside the dialog's message loop
		/// (its painting, act itself) are handed back to the test.
		/// </summary>
		public static void WithDialog(Action open, Action<Form> act)
		{
			Exception error = null;
			ThreadExceptionEventHandler caught = delegate(object sender, ThreadExceptionEventArgs e) { if (error == null) error = e.Exception; };
			Application.ThreadException += caught;
			System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer();
			timer.Interval = 200;
			int ticks = 0;
			timer.Tick += delegate
			{
				Form dialog = null;
				foreach (Form f in Application.OpenForms)
					if (f.Modal)
						dialog = f;
				if (dialog == null && ++ticks < 50)
					return;
				timer.Stop();
				try
				{
					if (dialog != null)
						act(dialog);
				}
				catch (Exception e)
				{
					error = e;
				}
				if (dialog != null && dialog.Visible)
					dialog.Close();
			};
			timer.Start();
			try
			{
				open();
			}
			finally
			{
				timer.Dispose();
				Application.ThreadException -= caught;
			}
			if (error != null)
				throw new Exception("in the dialog: " + error.Message, error);
		}

		/// <summary>The control of that name inside a form or control.</summary>
		public static T Find<T>(Control parent, string name) where T : Control
		{
			foreach (Control c in parent.Controls)
			{
				if (c.Name == name && c is T)
					return (T)c;
				T found = Find<T>(c, name);
				if (found != null)
					return found;
			}
			return null;
		}

		public static object Get(object o, string name)
		{
			for (Type t = o.GetType(); t != null; t = t.BaseType)
			{
				PropertyInfo p = t.GetProperty(name, Any | BindingFlags.DeclaredOnly);
				if (p != null)
					return p.GetValue(o, null);
				FieldInfo f = t.GetField(name, Any | BindingFlags.DeclaredOnly);
				if (f != null)
					return f.GetValue(o);
			}
			throw new MissingMemberException(o.GetType().Name, name);
		}
	}

	/// <summary>
	/// Keeps the context menu the chart builds when the user asks for one: the chart's own menu
	/// UI builds it (CommandCollection.CmdUI is the chart's hook for the menu UI), and the test
	/// picks its items as a user clicks them. Mono's popup is not shown (with it up, Mono's menu
	/// loop holds the X display in these tests).
	/// </summary>
	internal sealed class MenuRecorder : ICommandUI, IDisposable
	{
		private readonly ICommandUI original;

		public MenuRecorder(Chart chart)
		{
			// The chart sets up its commands, and with them the menu UI, on first use.
			chart.Commands.ToString();
			original = CommandCollection.CmdUI;
			CommandCollection.CmdUI = this;
		}

		public ContextMenu Menu { get; private set; }

		/// <summary>The item of a command in a menu (the items are drawn by the chart, so they carry no text).</summary>
		public static MenuItem Item(Menu menu, int commandId)
		{
			foreach (MenuItem item in menu.MenuItems)
			{
				ICommand command = (ICommand)User.Get(item, "command");
				if (command != null && command.ID == commandId)
					return item;
			}
			return null;
		}

		Font ICommandUI.MenuFont { get { return original.MenuFont; } }
		Size ICommandUI.MenuCheckSize { get { return original.MenuCheckSize; } }
		bool ICommandUI.IsClient { get { return original.IsClient; } }

		void ICommandUI.ShowMenu(object window, Point pt, ICommandCollection commands, ICommand root, CommandEventHandler entry, CommandMenuFlags flags, CommandEventHandler notify, IUIObject uiObject)
		{
			MethodInfo build = original.GetType().GetMethod("BuildCtxMenu", BindingFlags.Static | BindingFlags.NonPublic);
			Menu = (ContextMenu)build.Invoke(null, new object[] { commands, root, entry, flags, notify, uiObject });
		}

		public void Dispose()
		{
			CommandCollection.CmdUI = original;
		}
	}
}
