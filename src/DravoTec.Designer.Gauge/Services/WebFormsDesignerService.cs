using System;
using System.Collections;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing;
using System.IO;

namespace DravoTec.Designer.Gauge.Services
{
	/// <summary>
	/// The designer's help to a web gauge's control designer: the design-time HTML (a picture of
	/// the gauge), the verbs, and the renaming of properties in the property grid.
	/// </summary>
	internal class WebFormsDesignerService : IWebFormsGaugeControlDesignerService
	{
		private readonly IComponent component;
		private GaugeDesignerHelper helper;

		public WebFormsDesignerService(IComponent component)
		{
			this.component = component;
		}

		/// <summary>The inner HTML is kept as the control persists it.</summary>
		string IWebFormsGaugeControlDesignerService.GetPersistInnerHtml(string sBase)
		{
			return sBase;
		}

		void IWebFormsGaugeControlDesignerService.ReleaseResources()
		{
			helper = null;
		}

		/// <summary>An img element holding a PNG picture of the gauge.</summary>
		string IWebFormsGaugeControlDesignerService.GetDesignTimeHtml()
		{
			IBaseGaugeCoreService core = (IBaseGaugeCoreService)new DesignSite(component).GetService(typeof(IBaseGaugeCoreService));
			if (core == null)
				return string.Empty;
			Size size = core.Size;
			using (MemoryStream stream = new MemoryStream())
			{
				core.ExportToPng(stream, size);
				return string.Format("<img width=\"{0}\" height=\"{1}\" src=\"data:image/png;base64,{2}\" />", size.Width, size.Height, Convert.ToBase64String(stream.ToArray()));
			}
		}

		void IWebFormsGaugeControlDesignerService.AppendVerbs(DesignerVerbCollection verbs)
		{
			if (helper == null)
				helper = new GaugeDesignerHelper(component);
			helper.AppendVerbs(verbs);
		}

		/// <summary>
		/// Replaces the property sName of the designer's property table by one named sNewName (the
		/// same property when the name stays), with the extra attributes and, if asked, its own.
		/// </summary>
		void IWebFormsGaugeControlDesignerService.ReplaceProperty(object objDesigner, IDictionary properties, string sName, Attribute[] attrExtra, bool bCopyAttributes, string sNewName)
		{
			PropertyDescriptor old = properties[sName] as PropertyDescriptor;
			if (old == null)
				return;
			ArrayList attributes = new ArrayList();
			if (bCopyAttributes)
			{
				foreach (Attribute attribute in old.Attributes)
					attributes.Add(attribute);
			}
			if (attrExtra != null)
				attributes.AddRange(attrExtra);
			PropertyDescriptor replacement = TypeDescriptor.CreateProperty(objDesigner.GetType(), old, (Attribute[])attributes.ToArray(typeof(Attribute)));
			properties.Remove(sName);
			properties[string.IsNullOrEmpty(sNewName) ? sName : sNewName] = replacement;
		}
	}
}
