using System;
using System.Collections;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Globalization;
using System.IO;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using DravoTec.Designer.Gauge.Services;

namespace DravoTec.Designer.Gauge
{
	/// <summary>
	/// The designer's actions on a gauge: its verbs (templates, About) and the Template property,
	/// which gives the gauge the settings of another gauge on the same form.
	/// </summary>
	internal class GaugeDesignerHelper
	{
		private readonly IComponent component;
		private IComponent template;

		public GaugeDesignerHelper(IComponent component)
		{
			this.component = component;
		}

		private IBaseGaugeCoreService CoreService
		{
			get { return (IBaseGaugeCoreService)new DesignSite(component).GetService(typeof(IBaseGaugeCoreService)); }
		}

		/// <summary>
		/// The gauge whose settings this one took last. Setting it copies that gauge's settings
		/// into this gauge as a template.
		/// </summary>
		public IComponent Template
		{
			get { return template; }
			set
			{
				if (value != null && value != component)
				{
					IBaseGaugeCoreService core = CoreService;
					if (core == null || !core.IsTypeBaseGauge(value.GetType()))
						throw new ArgumentException("The template must be a gauge.");
					using (MemoryStream stream = new MemoryStream())
					{
						core.ExportTemplate(value, stream);
						stream.Position = 0;
						DesignerUtilities.SetTransactionState(new DesignSite(component), ChangeKind.BeginComponentChange);
						core.ImportTemplate(component, stream);
						DesignerUtilities.SetTransactionState(new DesignSite(component), ChangeKind.Refresh2);
					}
				}
				template = value;
			}
		}

		public void AppendVerbs(DesignerVerbCollection verbs)
		{
			verbs.Add(new DesignerVerb("Import Template...", new EventHandler(OnImportTemplate)));
			verbs.Add(new DesignerVerb("Export Template...", new EventHandler(OnExportTemplate)));
			verbs.Add(new DesignerVerb("About...", new EventHandler(OnAbout)));
		}

		private DialogResult ShowDialog(Form form)
		{
			IUIService ui = component.Site == null ? null : (IUIService)component.Site.GetService(typeof(IUIService));
			if (ui != null)
				return ui.ShowDialog(form);
			return form.ShowDialog();
		}

		private void OnImportTemplate(object sender, EventArgs e)
		{
			using (OpenFileDialog dialog = new OpenFileDialog())
			{
				dialog.Filter = "Gauge templates (*.xml)|*.xml|All files (*.*)|*.*";
				if (dialog.ShowDialog() != DialogResult.OK)
					return;
				ImportTemplate(dialog.FileName);
			}
		}

		internal void ImportTemplate(string fileName)
		{
			using (FileStream stream = new FileStream(fileName, FileMode.Open, FileAccess.Read))
			{
				DesignerUtilities.SetTransactionState(new DesignSite(component), ChangeKind.BeginComponentChange);
				CoreService.ImportTemplate(component, stream);
				DesignerUtilities.SetTransactionState(new DesignSite(component), ChangeKind.Refresh2);
			}
		}

		private void OnExportTemplate(object sender, EventArgs e)
		{
			using (SaveFileDialog dialog = new SaveFileDialog())
			{
				dialog.Filter = "Gauge templates (*.xml)|*.xml|All files (*.*)|*.*";
				if (dialog.ShowDialog() != DialogResult.OK)
					return;
				using (FileStream stream = new FileStream(dialog.FileName, FileMode.Create, FileAccess.Write))
					CoreService.ExportTemplate(component, stream);
			}
		}

		private void OnAbout(object sender, EventArgs e)
		{
			using (AboutBox about = new AboutBox(component))
				ShowDialog(about);
		}
	}

	/// <summary>Lists the other gauges of the form for the Template property, by name.</summary>
	internal class GaugeTemplateConverter : TypeConverter
	{
		private static IComponent[] GetGauges(ITypeDescriptorContext context)
		{
			ArrayList gauges = new ArrayList();
			if (context == null || context.Container == null)
				return new IComponent[0];
			IComponent self = GetComponent(context);
			IBaseGaugeCoreService core = self == null ? null : (IBaseGaugeCoreService)new DesignSite(self).GetService(typeof(IBaseGaugeCoreService));
			foreach (IComponent candidate in context.Container.Components)
			{
				if (candidate == self || core == null)
					continue;
				if (core.IsTypeBaseGauge(candidate.GetType()) && candidate.GetType() == self.GetType())
					gauges.Add(candidate);
			}
			return (IComponent[])gauges.ToArray(typeof(IComponent));
		}

		private static IComponent GetComponent(ITypeDescriptorContext context)
		{
			ComponentDesigner designer = context.Instance as ComponentDesigner;
			if (designer != null)
				return designer.Component;
			return context.Instance as IComponent;
		}

		public override bool GetStandardValuesSupported(ITypeDescriptorContext context)
		{
			return true;
		}

		public override bool GetStandardValuesExclusive(ITypeDescriptorContext context)
		{
			return true;
		}

		public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
		{
			ArrayList values = new ArrayList(GetGauges(context));
			values.Insert(0, null);
			return new StandardValuesCollection(values);
		}

		public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
		{
			return sourceType == typeof(string) || base.CanConvertFrom(context, sourceType);
		}

		public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
		{
			string name = value as string;
			if (name == null)
				return base.ConvertFrom(context, culture, value);
			if (name.Length == 0 || name == "(none)")
				return null;
			foreach (IComponent gauge in GetGauges(context))
			{
				if (gauge.Site != null && gauge.Site.Name == name)
					return gauge;
			}
			throw new ArgumentException(string.Format("There is no gauge named '{0}' to take as a template.", name));
		}

		public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
		{
			if (destinationType == typeof(string))
			{
				IComponent component = value as IComponent;
				if (component == null)
					return "(none)";
				return component.Site != null ? component.Site.Name : component.ToString();
			}
			return base.ConvertTo(context, culture, value, destinationType);
		}
	}
}
