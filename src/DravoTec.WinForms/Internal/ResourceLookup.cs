using System;
using System.ComponentModel;
using System.Resources;

namespace DravoTec.WinForms.Internal
{
	/// <summary>
	/// Reads control properties from a dialog layout resource set, in the Windows Forms resource
	/// naming: "&lt;control&gt;.&lt;Property&gt;" for a control and "$this.&lt;Property&gt;" for
	/// the form itself. ChangeScope picks the control; a missing entry reads as null. Without a
	/// resource set, the layout resources of the owning type are used.
	/// </summary>
	internal sealed class ResourceLookup
	{
		private ResourceSet resources;
		private ComponentResourceManager typeResources;
		private string scope;

		public ResourceLookup(ResourceSet resources, Type owner)
		{
			this.resources = resources;
			if (resources == null && owner != null)
				this.typeResources = new ComponentResourceManager(owner);
		}

		/// <summary>
		/// Makes name the control whose entries the next reads return.
		/// </summary>
		public void ChangeScope(string name)
		{
			scope = name;
		}

		/// <summary>
		/// Name of the control in scope: its ">>name.Name" entry, else the scope name itself.
		/// </summary>
		public string FindName
		{
			get
			{
				string name = Lookup(">>" + scope + ".Name") as string;
				return name != null ? name : scope;
			}
		}

		public object ApplyResource(string property)
		{
			return Lookup(scope + "." + property);
		}

		public string ApplyString(string property)
		{
			return Lookup(scope + "." + property) as string;
		}

		private object Lookup(string key)
		{
			if (resources != null)
				return resources.GetObject(key);
			if (typeResources != null)
			{
				try
				{
					return typeResources.GetObject(key);
				}
				catch (MissingManifestResourceException)
				{
				}
			}
			return null;
		}
	}
}
