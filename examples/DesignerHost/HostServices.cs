using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Data;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using DravoTec.Designer;

namespace DravoTec.Examples.DesignerHost
{
	/// <summary>
	/// Resolves types and assemblies as a project would: from the assemblies loaded in the host and
	/// those beside it. Assemblies the designer references are remembered as the project's
	/// references.
	/// </summary>
	public sealed class TypeResolutionService : ITypeResolutionService
	{
		readonly List<AssemblyName> references = new List<AssemblyName>();
		readonly string folder = AppDomain.CurrentDomain.BaseDirectory;

		/// <summary>The assemblies the designer added to the project.</summary>
		public IList<AssemblyName> References { get { return references; } }

		public Assembly GetAssembly(AssemblyName name)
		{
			return GetAssembly(name, false);
		}

		public Assembly GetAssembly(AssemblyName name, bool throwOnError)
		{
			foreach (Assembly loaded in AppDomain.CurrentDomain.GetAssemblies())
			{
				if (AssemblyName.ReferenceMatchesDefinition(name, loaded.GetName()))
					return loaded;
			}
			try
			{
				return Assembly.Load(name);
			}
			catch (Exception)
			{
				string file = Path.Combine(folder, name.Name + ".dll");
				if (File.Exists(file))
					return Assembly.LoadFrom(file);
				if (throwOnError)
					throw;
				return null;
			}
		}

		public string GetPathOfAssembly(AssemblyName name)
		{
			foreach (AssemblyName reference in references)
			{
				if (string.Equals(reference.Name, name.Name, StringComparison.OrdinalIgnoreCase))
				{
					Assembly assembly = GetAssembly(name, false);
					return assembly == null ? null : assembly.Location;
				}
			}
			return null;
		}

		public Type GetType(string name)
		{
			return GetType(name, false, false);
		}

		public Type GetType(string name, bool throwOnError)
		{
			return GetType(name, throwOnError, false);
		}

		public Type GetType(string name, bool throwOnError, bool ignoreCase)
		{
			Type type = Type.GetType(name, false, ignoreCase);
			if (type == null)
			{
				int comma = name.IndexOf(',');
				if (comma > 0)
				{
					Assembly assembly = GetAssembly(new AssemblyName(name.Substring(comma + 1).Trim()), false);
					if (assembly != null)
						type = assembly.GetType(name.Substring(0, comma).Trim(), false, ignoreCase);
				}
				else
				{
					foreach (Assembly loaded in AppDomain.CurrentDomain.GetAssemblies())
					{
						type = loaded.GetType(name, false, ignoreCase);
						if (type != null)
							break;
					}
				}
			}
			if (type == null && throwOnError)
				throw new TypeLoadException(name);
			return type;
		}

		public void ReferenceAssembly(AssemblyName name)
		{
			foreach (AssemblyName reference in references)
			{
				if (string.Equals(reference.Name, name.Name, StringComparison.OrdinalIgnoreCase))
					return;
			}
			references.Add(name);
		}
	}

	/// <summary>
	/// The host's user interface service: errors and messages in message boxes, dialogs owned by
	/// the host window. Everything shown is also kept in Messages.
	/// </summary>
	public sealed class UIService : IUIService
	{
		readonly System.Collections.Hashtable styles = new System.Collections.Hashtable();
		readonly List<string> messages = new List<string>();

		public UIService()
		{
			styles["DialogFont"] = Control.DefaultFont;
			styles["HighlightColor"] = SystemColors.Highlight;
		}

		/// <summary>The window dialogs are owned by.</summary>
		public IWin32Window Owner { get; set; }

		public IList<string> Messages { get { return messages; } }

		public System.Collections.IDictionary Styles { get { return styles; } }

		public bool CanShowComponentEditor(object component)
		{
			return false;
		}

		public IWin32Window GetDialogOwnerWindow()
		{
			return Owner;
		}

		public void SetUIDirty()
		{
		}

		public bool ShowComponentEditor(object component, IWin32Window parent)
		{
			return false;
		}

		public DialogResult ShowDialog(Form form)
		{
			return form.ShowDialog(Owner);
		}

		public void ShowError(string message)
		{
			messages.Add(message);
			MessageBox.Show(Owner, message, "Designer", MessageBoxButtons.OK, MessageBoxIcon.Error);
		}

		public void ShowError(Exception ex)
		{
			ShowError(ex.Message);
		}

		public void ShowError(Exception ex, string message)
		{
			ShowError(message + "\n" + ex.Message);
		}

		public void ShowMessage(string message)
		{
			ShowMessage(message, "Designer");
		}

		public void ShowMessage(string message, string caption)
		{
			messages.Add(message);
			MessageBox.Show(Owner, message, caption);
		}

		public DialogResult ShowMessage(string message, string caption, MessageBoxButtons buttons)
		{
			messages.Add(message);
			return MessageBox.Show(Owner, message, caption, buttons);
		}

		public bool ShowToolWindow(Guid toolWindow)
		{
			return false;
		}
	}

	/// <summary>
	/// What the chart designer asks of its host (ISFXDesignerHostService): the designer's default
	/// answers, with the product folder and the assembly folder set to where the host runs, and the
	/// wizard loaded when it is first shown rather than on a worker thread.
	/// </summary>
	public sealed class HostService : ISFXDesignerHostService
	{
		readonly ISFXDesignerHostService defaults = new ELDEVEXDesignerHostEmpty();
		readonly string folder = AppDomain.CurrentDomain.BaseDirectory;

		string basePath;

		/// <summary>
		/// The product folder (the registry's PathName, else the host's folder); the designer
		/// starts the resource center and finds the wizard's configuration under it.
		/// </summary>
		public string BasePath
		{
			get
			{
				if (basePath != null)
					return basePath;
				string path = defaults.BasePath;
				return string.IsNullOrEmpty(path) ? folder : path;
			}
			set { basePath = value; }
		}

		public string AssemblyFolder { get { return folder; } }

		public DesignerHostStyles Style { get { return DesignerHostStyles.DisableWizardInThread; } }

		public string ProjectPath { get { return folder; } }

		public DataTable BuildDesignHostDataTable(object id)
		{
			return defaults.BuildDesignHostDataTable(id);
		}

		public TypeConverter GetDataSourceTypeConverter(out bool createNew, out bool allowNone)
		{
			return defaults.GetDataSourceTypeConverter(out createNew, out allowNone);
		}

		public LicenseInfo ReadLicense()
		{
			return defaults.ReadLicense();
		}

		public Point ModifyWizardLocation(Point p)
		{
			return p;
		}

		public void OnCreatedPreviewControl(Control control)
		{
		}
	}

	/// <summary>
	/// The editor service a property grid gives a UITypeEditor: drop-downs open under the edited
	/// row in a borderless window until the editor closes them; dialogs are shown modally.
	/// </summary>
	public class DropDownEditorService : IWindowsFormsEditorService
	{
		Form dropDown;

		/// <summary>Where drop-downs open (screen coordinates).</summary>
		public Point Location { get; set; }

		public IWin32Window Owner { get; set; }

		public virtual void CloseDropDown()
		{
			if (dropDown != null)
				dropDown.Hide();
		}

		public virtual void DropDownControl(Control control)
		{
			dropDown = new Form();
			dropDown.FormBorderStyle = FormBorderStyle.None;
			dropDown.ShowInTaskbar = false;
			dropDown.StartPosition = FormStartPosition.Manual;
			dropDown.Location = Location;
			dropDown.ClientSize = new Size(Math.Max(control.Width, 160), Math.Max(control.Height, 20));
			control.Dock = DockStyle.Fill;
			dropDown.Controls.Add(control);
			dropDown.Deactivate += delegate { dropDown.Hide(); };
			dropDown.Show(Owner);
			while (dropDown.Visible)
			{
				Application.DoEvents();
				System.Threading.Thread.Sleep(10);
			}
			dropDown.Controls.Remove(control);
			dropDown.Dispose();
			dropDown = null;
		}

		public virtual DialogResult ShowDialog(Form dialog)
		{
			return dialog.ShowDialog(Owner);
		}
	}
}

namespace DravoTec.Examples.DesignerHost
{
	/// <summary>
	/// Names new components as a forms designer does: the type name with a lower-case first
	/// letter and the first free number (chart1, chart2, ...).
	/// </summary>
	public sealed class NameCreationService : System.ComponentModel.Design.Serialization.INameCreationService
	{
		public string CreateName(System.ComponentModel.IContainer container, System.Type dataType)
		{
			string stem = char.ToLowerInvariant(dataType.Name[0]) + dataType.Name.Substring(1);
			for (int n = 1; ; n++)
			{
				string name = stem + n;
				if (container == null || container.Components[name] == null)
					return name;
			}
		}

		public bool IsValidName(string name)
		{
			if (string.IsNullOrEmpty(name) || !(char.IsLetter(name[0]) || name[0] == '_'))
				return false;
			foreach (char c in name)
			{
				if (!char.IsLetterOrDigit(c) && c != '_')
					return false;
			}
			return true;
		}

		public void ValidateName(string name)
		{
			if (!IsValidName(name))
				throw new System.ArgumentException("'" + name + "' is not a valid component name.");
		}
	}
}
