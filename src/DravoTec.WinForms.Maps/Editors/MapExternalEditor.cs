using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing.Design;
using System.IO;
using System.Windows.Forms;

namespace DravoTec.WinForms.Maps.Editors
{
	/// <summary>
	/// Design-time editor of Map.MapSource: picks an SVG map file, kept relative to the project
	/// folder when it lies inside it.
	/// </summary>
	public class MapExternalEditor : UITypeEditor
	{
		public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
		{
			return UITypeEditorEditStyle.Modal;
		}

		public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
		{
			using (OpenFileDialog dialog = new OpenFileDialog())
			{
				dialog.Filter = "SVG maps (*.svg)|*.svg|All files (*.*)|*.*";
				dialog.CheckFileExists = true;
				if (dialog.ShowDialog() != DialogResult.OK)
					return value;
				string file = dialog.FileName;
				string project = context != null && context.Instance is IComponent ? GetProjectPath(((IComponent)context.Instance).Site) : null;
				if (!string.IsNullOrEmpty(project))
				{
					string root = project.EndsWith(Path.DirectorySeparatorChar.ToString()) ? project : project + Path.DirectorySeparatorChar;
					if (file.StartsWith(root, StringComparison.OrdinalIgnoreCase))
						file = file.Substring(root.Length);
				}
				return file;
			}
		}

		/// <summary>
		/// The folder of the project the component is designed in: the folder of the designer
		/// host's root component file when the host names one, else the current folder.
		/// </summary>
		public static string GetProjectPath(ISite site)
		{
			if (site != null)
			{
				IDesignerHost host = site.GetService(typeof(IDesignerHost)) as IDesignerHost;
				if (host != null && host.RootComponent != null && host.RootComponent.Site != null)
				{
					string name = host.RootComponent.Site.Name;
					if (!string.IsNullOrEmpty(name) && File.Exists(name))
						return Path.GetDirectoryName(Path.GetFullPath(name));
				}
			}
			return Directory.GetCurrentDirectory();
		}
	}

	/// <summary>
	/// Design-time editor of Map.LabelLinkFile: picks a label-link XML file.
	/// </summary>
	public class LabelLinkEditor : UITypeEditor
	{
		public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
		{
			return UITypeEditorEditStyle.Modal;
		}

		public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
		{
			using (OpenFileDialog dialog = new OpenFileDialog())
			{
				dialog.Filter = "Label links (*.xml)|*.xml|All files (*.*)|*.*";
				dialog.CheckFileExists = true;
				if (dialog.ShowDialog() != DialogResult.OK)
					return value;
				return dialog.FileName;
			}
		}
	}
}
