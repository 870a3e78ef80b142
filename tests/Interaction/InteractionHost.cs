using System;
using System.Drawing;
using System.Reflection;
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
				System.Threading.Thread.Sleep(20);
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
}
