using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using DravoTec.Examples.DesignerHost;
using DravoTec.WinForms;

namespace DravoTec.Designer.Tests
{
	/// <summary>
	/// A window the designer opened while a step ran: its type, caption and (for message boxes)
	/// the message.
	/// </summary>
	internal sealed class SeenWindow
	{
		public Form Form;
		public string TypeName;
		public string Caption;
		public string Message;

		public override string ToString()
		{
			return TypeName + " '" + Caption + "' " + Message;
		}
	}

	/// <summary>
	/// Runs a designer step that may open modal windows (dialogs, message boxes): every window that
	/// opens is recorded and handed to a callback, which acts on it as a user would; unless the
	/// callback closes it, it is closed (Cancel) after a short while.
	/// </summary>
	internal static class Modal
	{
		public static List<SeenWindow> Run(Action step, Func<SeenWindow, bool> onWindow = null, int closeAfterTicks = 5)
		{
			List<SeenWindow> seen = new List<SeenWindow>();
			HashSet<Form> before = new HashSet<Form>();
			foreach (Form f in Application.OpenForms)
				before.Add(f);
			Dictionary<Form, int> age = new Dictionary<Form, int>();
			Timer timer = new Timer();
			timer.Interval = 100;
			timer.Tick += delegate
			{
				foreach (Form f in OpenForms())
				{
					if (before.Contains(f) || !f.Visible)
						continue;
					if (!age.ContainsKey(f))
					{
						SeenWindow w = Describe(f);
						seen.Add(w);
						age[f] = 0;
						if (onWindow != null && onWindow(w))
							continue;
					}
					else if (++age[f] >= closeAfterTicks && !f.IsDisposed)
					{
						ForgetUnboundGrids(f);
						if (f.DialogResult == DialogResult.None)
							f.DialogResult = DialogResult.Cancel;
						f.Close();
					}
				}
			};
			timer.Start();
			try
			{
				step();
			}
			finally
			{
				timer.Stop();
				timer.Dispose();
			}
			return seen;
		}

		/// <summary>
		/// Mono's DataGrid.OnLeave ends the edit of its list manager, which a grid without a data
		/// source lacks (NullReferenceException; .NET checks for it). The wizard's data page leaves
		/// its column grid unbound for a chart without a data source, and closing the wizard
		/// takes the focus off it: so that no Leave reaches such a grid, the containers forget it
		/// as their active control (Mono's field) before the window closes.
		/// </summary>
		public static void ForgetUnboundGrids(Control parent)
		{
			List<ContainerControl> chain = new List<ContainerControl>();
			Control active = parent;
			while (active is ContainerControl)
			{
				chain.Add((ContainerControl)active);
				active = ((ContainerControl)active).ActiveControl;
			}
			System.Windows.Forms.DataGrid grid = active as System.Windows.Forms.DataGrid;
			if (grid != null && grid.DataSource == null)
			{
				FieldInfo field = typeof(ContainerControl).GetField("active_control", BindingFlags.Instance | BindingFlags.NonPublic);
				foreach (ContainerControl container in chain)
					field.SetValue(container, null);
			}
			foreach (Control child in parent.Controls)
				ForgetUnboundGrids(child);
		}

		static List<Form> OpenForms()
		{
			List<Form> forms = new List<Form>();
			foreach (Form f in Application.OpenForms)
				forms.Add(f);
			return forms;
		}

		static SeenWindow Describe(Form f)
		{
			SeenWindow w = new SeenWindow();
			w.Form = f;
			w.TypeName = f.GetType().Name;
			w.Caption = f.Text;
			FieldInfo text = f.GetType().GetField("msgbox_text", BindingFlags.Instance | BindingFlags.NonPublic);
			if (text != null)
				w.Message = (string)text.GetValue(f);
			return w;
		}
	}

	/// <summary>
	/// The host example's design surface with a chart dropped on it (charts are made through the
	/// chart's keyless path, Chart.SetLicenseString's evaluation checker).
	/// </summary>
	internal sealed class DesignedChart : IDisposable
	{
		public DesignedChart(string basePath = null)
		{
			Chart.SetLicenseString(string.Empty);
			Host = new ChartDesignHost();
			if (basePath != null)
				Host.HostService.BasePath = basePath;
			Chart = Host.DropChart(new Point(8, 8));
		}

		public ChartDesignHost Host { get; private set; }

		public Chart Chart { get; private set; }

		public WinFormsDesigner Designer
		{
			get { return (WinFormsDesigner)Host.GetDesigner(Chart); }
		}

		public void Dispose()
		{
			Host.Dispose();
		}

		public static string BinFolder
		{
			get { return AppDomain.CurrentDomain.BaseDirectory; }
		}

		/// <summary>Reads a non-public field along the type's bases.</summary>
		public static object Field(object target, string name)
		{
			for (Type type = target.GetType(); type != null; type = type.BaseType)
			{
				FieldInfo field = type.GetField(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly);
				if (field != null)
					return field.GetValue(target);
			}
			throw new MissingFieldException(target.GetType().Name, name);
		}

		/// <summary>Calls a non-public method by name and argument count.</summary>
		public static object Call(object target, string method, params object[] args)
		{
			Type type = target as Type ?? target.GetType();
			object instance = target is Type ? null : target;
			for (; type != null; type = type.BaseType)
			{
				foreach (MethodInfo candidate in type.GetMethods(BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (candidate.Name == method && candidate.GetParameters().Length == args.Length)
					{
						try
						{
							return candidate.Invoke(instance, args);
						}
						catch (TargetInvocationException e)
						{
							System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException).Throw();
						}
					}
				}
			}
			throw new MissingMethodException(target.ToString(), method);
		}

		/// <summary>The first control of a type inside a control.</summary>
		public static T Find<T>(Control parent) where T : Control
		{
			foreach (Control child in parent.Controls)
			{
				T found = child as T ?? Find<T>(child);
				if (found != null)
					return found;
			}
			return null;
		}
	}

	/// <summary>
	/// An editor service that hands each drop-down to a callback (which picks as a user would)
	/// instead of showing it.
	/// </summary>
	internal sealed class PickingEditorService : DropDownEditorService
	{
		public Action<Control> Pick;
		public int DropDowns;
		public int Closed;

		public override void DropDownControl(Control control)
		{
			DropDowns++;
			control.CreateControl();
			if (Pick != null)
				Pick(control);
		}

		public override void CloseDropDown()
		{
			Closed++;
		}

		public override DialogResult ShowDialog(Form dialog)
		{
			dialog.CreateControl();
			if (Pick != null)
				Pick(dialog);
			return dialog.DialogResult == DialogResult.None ? DialogResult.OK : dialog.DialogResult;
		}
	}
}
