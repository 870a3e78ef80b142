/*
 * Design-time helpers for chart components. An adapter presents a designer object, whose type is
 * known only at run time, through IExternalDesigner. A static helper set rewrites property
 * descriptor tables and links a chart to its owner control. It also builds an assembly query
 * string, calls members by name and loads embedded images. Reflection by member name runs through
 * nearly all of it, and several helpers catch failures and return null or an empty string.
 * RefreshChartComponents wraps each chart update in component change notifications, so the
 * designer host records the change.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Text;
using System.Web.UI;
using System.Windows.Forms.Design;
using System.ComponentModel.Design;
using System.Reflection;

namespace DravoTec.Designer
{
    /// <summary>
    /// Marker attribute for properties only; it carries no data, so only its presence matters.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public sealed class NoDocCollectionAttribute : Attribute
    {
        public NoDocCollectionAttribute()
        {
        }
    }

	/// <summary>
	/// Exposes a designer object whose type is only known at run time through the IExternalDesigner
	/// interface, forwarding every member by reflection.
	/// </summary>
	internal sealed class ExternalDesignerAdapter: IExternalDesigner
	{
		/// <summary>
		/// Each forwarding member looks up this object's runtime type again on every call and
		/// invokes the member by name.
		/// </summary>
		private object m_designer;
		public ExternalDesignerAdapter(object designer)
		{
            this.m_designer = designer;
		}
		DesignerVerbCollection IExternalDesigner.Verbs
		{
			get
			{
                // The result is cast directly, so a wrapped type whose Verbs returns some other
                // type throws InvalidCastException here.
                return (DesignerVerbCollection)(this.m_designer.GetType().InvokeMember("Verbs", BindingFlags.GetProperty, null, this.m_designer, null));
			}
		}

		IComponent IExternalDesigner.Component 
		{
			set
			{
				this.m_designer.GetType().InvokeMember("Component", BindingFlags.SetProperty, null, this.m_designer, new object[] {value});
			}
			get
			{
                return (IComponent)(this.m_designer.GetType().InvokeMember("Component", BindingFlags.GetProperty, null, this.m_designer, null));
			}
		}

		ComponentDesigner IExternalDesigner.Designer
		{
			set
			{
				this.m_designer.GetType().InvokeMember("Designer", BindingFlags.SetProperty, null, this.m_designer, new object[] {value});
			}
			get
			{
                return (ComponentDesigner)(this.m_designer.GetType().InvokeMember("Designer", BindingFlags.GetProperty, null, this.m_designer, null));
			}
		}

		DesignerActionListCollection IExternalDesigner.GetActionLists(IList components)
		{
            return (DesignerActionListCollection)(this.m_designer.GetType().InvokeMember("GetActionLists", BindingFlags.InvokeMethod, null, this.m_designer, new object[] { components }));
		}

		void IExternalDesigner.RefreshActionList()
		{
			// An empty argument array matches the parameterless RefreshActionList on the wrapped
			// object.
			this.m_designer.GetType().InvokeMember("RefreshActionList", BindingFlags.InvokeMethod, null, this.m_designer, new object[0]);
		}
	}

	internal struct ChartHelpers
	{
		/// <summary>
		/// Same value as double.MaxValue.
		/// </summary>
		internal const double MaxValue = 1.7976931348623157E+308;
		internal static string ExtractSegment(string text, string before, char delim)
		{	int start = 0, end;
			if(before!=null)
			{
				if((start = text.IndexOf(before))==-1) return string.Empty;
				start+=before.Length;
			}
			if((end = text.IndexOf(delim, start))==-1) return text.Substring(start);
			return text.Substring(start, end-start);
		}

		/// <summary>
		/// Components without a site get no change notifications but are still updated and
		/// refreshed.
		/// </summary>
		static internal void RefreshChartComponents(IComponent[] components, object owner)
		{
            for (int i=0; i<components.Length; ++i)
			{	IComponent comp = components[i];
				System.ComponentModel.Design.IComponentChangeService changeService = null;
				if(comp.Site!=null)
				{
					ISite site = comp.Site;
					changeService = (IComponentChangeService)site.GetService(typeof(IComponentChangeService));
				}
				if(changeService!=null)
				{
					changeService.OnComponentChanging(comp, null);
				}
				RefreshChart(comp, owner);

				// Clears cached descriptor information so property grids re-read the component
				// after its owner link changed.
				TypeDescriptor.Refresh(comp);

				if(changeService!=null)
				{
					changeService.OnComponentChanged(comp, null, null, null);
				}
			}
		}
		/// <summary>
		/// Sets the chart's Chart property to the owner. If that throws MissingMethodException and
		/// the owner is a web Control, it sets ChartId to the owner's ID instead. Otherwise it does
		/// nothing, and other exceptions propagate.
		/// </summary>
		static void RefreshChart(object chart, object owner)
		{
			try 
			{
				chart.GetType().InvokeMember("Chart", BindingFlags.SetProperty, null, chart, new object[] { owner });
			}
			catch(MissingMethodException)
			{			
				System.Web.UI.Control c = owner as System.Web.UI.Control;
				if(c !=null)
				{
					try 
					{
						chart.GetType().InvokeMember("ChartId", BindingFlags.SetProperty, null, chart, new object[] { c.ID });
					}
					catch(MissingMethodException)
					{}
				}
			}
		}
		static internal string GetAssemblyFileVersion(string assemblyPartialName)
		{	try 
			{
				string fileName = ProductInfo.ResolveInstallPath(assemblyPartialName);
				fileName = fileName + ".dll";
				// now try to get the version from disk
				System.Diagnostics.FileVersionInfo info = System.Diagnostics.FileVersionInfo.GetVersionInfo(fileName);
				return string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0}.{1}.{2}.{3}", info.FileMajorPart, info.FileMinorPart, info.FileBuildPart, info.FilePrivatePart);
			}
			catch
			{	return ""; }
		}
		static internal string BuildAssemblyQuery(object owner)
		{	Assembly asm;
			if(owner!=null)
				asm = owner.GetType().Assembly;
			else
				asm = Assembly.GetExecutingAssembly();
			StringBuilder sb = new StringBuilder();
			string fullName = asm.FullName;
			string name = ExtractSegment(fullName, null, ',');
			sb.Append("Assembly=");
			sb.Append(name);
			sb.Append("&AssemblyVersion=");
			sb.Append(ExtractSegment(fullName, "Version=", ','));
			sb.Append("&Version=");
			sb.Append(GetAssemblyFileVersion(name));
			return sb.ToString();
		}
		/// <summary>
		/// Navigate with newWindow true opens the URL in a separate browser window; the control
		/// itself is never shown.
		/// </summary>
		static internal void OpenInWebBrowser(string url)
		{
			System.Windows.Forms.WebBrowser browser = new System.Windows.Forms.WebBrowser();
			browser.Navigate(url, true);
		}

		static public void ReplaceProperty(string propertyName, object obj, IDictionary propertyTable)
		{
			ReplacePropertyNamed(propertyName, obj, propertyTable, null, ScanOptions.Primary);
		}

		static public void ReplacePropertyNamed(string propertyName, object obj, IDictionary propertyTable, string categoryName, ScanOptions setBrowsableState)
		{			
			ReplacePropertyWithAttributes(propertyName, obj, propertyTable, categoryName, setBrowsableState, null);
		}
		/// <summary>
		/// Replaces the entry of a named property within the property table with a descriptor created for the
		/// property named by categoryName (or by propertyName when categoryName is null).
		/// </summary>
		/// <param name="propertyName">Key of the entry to replace</param>
		/// <param name="obj">Owner of the property</param>
		/// <param name="propertyTable">IDictionary to update</param>
		/// <param name="categoryName">Name of the property that takes the entry's place; null keeps the same name</param>
		/// <param name="setBrowsableState">Primary removes the old entry when the name changes, Secondary makes the first Browsable attribute true, Tertiary starts from the existing descriptor's attributes</param>
		/// <param name="addAttributeObjects">Additional attributes to set for this property when starting from the existing descriptor</param>
		static public void ReplacePropertyWithAttributes(string propertyName, object obj, IDictionary propertyTable, string categoryName, ScanOptions setBrowsableState, Attribute[] addAttributeObjects)
		{
			// pd is null when propertyName is not a key, and only the Tertiary branch reads it.
			PropertyDescriptor pd = (PropertyDescriptor)propertyTable[propertyName];
			Type tp = obj.GetType();
			Attribute[] attr;
			int length = 0;
			if(categoryName==null)
				categoryName = propertyName;
			// pi supplies the property type and, outside Tertiary, the attributes; categoryName
			// must name a public property of obj's type.
			PropertyInfo pi = tp.GetProperty(categoryName);
			if((setBrowsableState&ScanOptions.Tertiary)!=0)
			{
				if(addAttributeObjects!=null)
					length = addAttributeObjects.Length;
				System.ComponentModel.AttributeCollection ac = pd.Attributes;
				attr = new Attribute[ac.Count+length];
				ac.CopyTo(attr, 0);
				if(length!=0)
					addAttributeObjects.CopyTo(attr, ac.Count);
			}
			else
			{
				// Only attributes declared directly on the property are copied, because inherit is
				// false.
				object[] orgAttr = pi.GetCustomAttributes(false);
				attr = new Attribute[orgAttr.Length];
				orgAttr.CopyTo(attr, 0);
			}
			// Secondary replaces only the first BrowsableAttribute found with Browsable(true); if
			// there is none, no Browsable attribute is added.
			if((setBrowsableState&ScanOptions.Secondary)!=0)
			{
				for(int i=0;i<attr.Length;++i)
				{
					BrowsableAttribute ba = attr[i] as BrowsableAttribute;
					if(ba!=null)
					{
						attr[i] = new BrowsableAttribute(true);
						break;
					}
				}
			}
			pd = TypeDescriptor.CreateProperty(obj.GetType(), categoryName, pi.PropertyType, attr);
			// E.g. propertyName "A", categoryName "B": with Primary the table ends with only "B",
			// and without Primary it keeps both "A" and "B".
			if(categoryName!=propertyName && (setBrowsableState&ScanOptions.Primary)!=0)
				propertyTable.Remove(propertyName);
			propertyTable[categoryName] = pd;
		}

		/// <summary>
		/// Uses the getter even when it is non-public; any failure returns null, which can't be
		/// told apart from a null property value.
		/// </summary>
		static public object GetPropertyValue(object obj, string propName)
		{
			try
			{
				Type type = obj.GetType();
				PropertyInfo propInfo = type.GetProperty(propName);
				System.Reflection.MethodInfo MI = propInfo.GetGetMethod(true);
				return MI.Invoke(obj, new object[]{});
			}
			catch
			{
				return null;
			}
		}

		/// <summary>
		/// The interface name is matched case-insensitively, and propertyName is looked up as a
		/// method on that interface. A missing interface, missing method or thrown exception all
		/// return null, as does a void method.
		/// </summary>
		static public object InvokeInterfaceMethod(object obj, string interfaceName, string propertyName, object[] arguments)
		{
			object ret = null;
			try
			{
				Type type = obj.GetType();
				Type intfType = type.GetInterface(interfaceName, true);
				System.Reflection.MethodInfo MI = intfType.GetMethod(propertyName);
				if(MI!=null) ret = MI.Invoke(obj, arguments);
				else ret = null;
			}
			catch
			{
				ret = null;
			}
			return ret;
		}

		/// <summary>
		/// Looks up a public method by name only, so overloaded names fail and return null like any
		/// other error.
		/// </summary>
		static public object InvokeObjectMethod(object obj, string methodName, object[] arguments)
		{
			object ret = null;
			try
			{
				Type type = obj.GetType();
				System.Reflection.MethodInfo MI = type.GetMethod(methodName);
				if(MI!=null) ret = MI.Invoke(obj, arguments);
				else ret = null;
			}
			catch
			{
				ret = null;
			}
			return ret;
		}

		/// <summary>
		/// The resource is looked up under the namespace of the type from GetResourceInfo, e.g.
		/// "logo.bmp" becomes "Res.logo.bmp" in that namespace.
		/// </summary>
		static public Bitmap GetResourceBitmap(string partialName)
		{
			Type tp;
			string folder;
			GetResourceInfo(out tp, out folder);
			return new Bitmap(tp, folder+partialName);
		}

		static public Icon GetResourceIcon(string partialName)
		{
			Type tp;
			string folder;
			GetResourceInfo(out tp, out folder);
			return new Icon(tp, folder+partialName);
		}

		/// <summary>
		/// Shared by the bitmap and icon loaders so both resolve embedded resources against the
		/// same type and folder prefix.
		/// </summary>
		static private void GetResourceInfo(out Type type, out string folder)
		{
			type = typeof(AboutForm);
			folder = "Res.";
		}
	}
}
