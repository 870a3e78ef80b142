using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing.Design;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using DravoTec.Designer.Gauge.Services;

namespace DravoTec.Designer.Gauge
{
	/// <summary>Opens the tool-tip dialog (text with macros and its preview) for a tool-tip property.</summary>
	public class ToolTipEditor : UITypeEditor
	{
		public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
		{
			if (context != null)
				return UITypeEditorEditStyle.Modal;
			return base.GetEditStyle(context);
		}

		public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
		{
			if (context != null && provider != null)
			{
				IWindowsFormsEditorService edSvc = (IWindowsFormsEditorService)provider.GetService(typeof(IWindowsFormsEditorService));
				if (edSvc != null)
				{
					using (ToolTipDialog dialog = new ToolTipDialog(new DesignSite(context.Instance)))
					{
						dialog.EditedText = value as string ?? string.Empty;
						if (edSvc.ShowDialog(dialog) == DialogResult.OK)
							return dialog.EditedText;
					}
					return value;
				}
			}
			return base.EditValue(context, provider, value);
		}
	}

	/// <summary>
	/// Drops down the list of standard formats for a value-format property, each shown with the
	/// gauge's value formatted by it.
	/// </summary>
	public class ValueFormatEditor : UITypeEditor
	{
		public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
		{
			if (context != null)
				return UITypeEditorEditStyle.DropDown;
			return base.GetEditStyle(context);
		}

		public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
		{
			if (context != null && provider != null)
			{
				IWindowsFormsEditorService edSvc = (IWindowsFormsEditorService)provider.GetService(typeof(IWindowsFormsEditorService));
				if (edSvc != null)
				{
					DesignSite editCtx = new DesignSite(context.Instance);
					IBaseGaugeCoreService coreService = (IBaseGaugeCoreService)editCtx.GetService(typeof(IBaseGaugeCoreService));
					PickWatcher watcher = new PickWatcher(edSvc);
					using (ValueFormatDialog dialog = new ValueFormatDialog(GetSampleValue(editCtx), coreService.Culture, watcher))
					{
						if (value is string)
							dialog.SelectedFormat = (string)value;
						edSvc.DropDownControl(dialog);
						// the dialog closes itself when a format is picked; closed otherwise, the value stays
						if (!watcher.Picked)
							return value;
						return dialog.SelectedFormat ?? value;
					}
				}
			}
			return base.EditValue(context, provider, value);
		}

		/// <summary>Passes the editor service on and notes whether the dialog closed itself.</summary>
		private sealed class PickWatcher : IWindowsFormsEditorService
		{
			private readonly IWindowsFormsEditorService inner;
			public bool Picked;

			public PickWatcher(IWindowsFormsEditorService inner)
			{
				this.inner = inner;
			}

			public void CloseDropDown()
			{
				Picked = true;
				inner.CloseDropDown();
			}

			public void DropDownControl(Control control)
			{
				inner.DropDownControl(control);
			}

			public DialogResult ShowDialog(Form dialog)
			{
				return inner.ShowDialog(dialog);
			}
		}

		/// <summary>The value the samples show: the digital panel's value or the gauge's main value.</summary>
		private static object GetSampleValue(DesignSite site)
		{
			IDigitalGaugeCoreService digital = (IDigitalGaugeCoreService)site.GetService(typeof(IDigitalGaugeCoreService));
			if (digital != null && digital.Value != null && (GaugeDesignerHelpers.IsNumericType(digital.Value.GetType()) || digital.Value is DateTime))
				return digital.Value;
			IGaugeCoreService core = (IGaugeCoreService)site.GetService(typeof(IGaugeCoreService));
			if (core != null && core.MainIndicator != null)
				return core.MainValue;
			return 1234.5;
		}
	}

	/// <summary>Drops down the style picker for a style property.</summary>
	public class StyleEditor : UITypeEditor
	{
		public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
		{
			if (context != null && context.PropertyDescriptor != null)
				return UITypeEditorEditStyle.DropDown;
			return base.GetEditStyle(context);
		}

		public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
		{
			if (context == null || provider == null || context.PropertyDescriptor == null)
				return base.EditValue(context, provider, value);
			IWindowsFormsEditorService edSvc = (IWindowsFormsEditorService)provider.GetService(typeof(IWindowsFormsEditorService));
			if (edSvc == null)
				return value;
			TypeConverter converter = context.PropertyDescriptor.Converter;
			if (converter == null || !converter.GetStandardValuesSupported(context))
				return value;
			ArrayList keys = new ArrayList();
			NamedItemKey focused = null;
			foreach (object style in converter.GetStandardValues(context))
			{
				NamedItemKey key = new NamedItemKey(style);
				keys.Add(key);
				if (value != null && style.Equals(value))
					focused = key;
			}
			IStyleEditorAttribute attribute = FindAttribute(context.PropertyDescriptor);
			DesignSite editCtx = new DesignSite(context.Instance);
			using (StyleEditorScrollableControl picker = new StyleEditorScrollableControl((NamedItemKey[])keys.ToArray(typeof(NamedItemKey)), focused, editCtx, edSvc, attribute))
			{
				bool confirmed = false;
				picker.SelectionConfirmed += delegate { confirmed = true; edSvc.CloseDropDown(); };
				picker.SelectionChanged += delegate { edSvc.CloseDropDown(); };
				edSvc.DropDownControl(picker);
				if (confirmed && picker.IsModified && picker.StyleEditor.SelectedStyle != null)
					return picker.StyleEditor.SelectedStyle;
			}
			return value;
		}

		/// <summary>The property's style-editor attribute (found by its interface name), in its proxy.</summary>
		private static IStyleEditorAttribute FindAttribute(PropertyDescriptor property)
		{
			foreach (Attribute attribute in property.Attributes)
			{
				Type[] found = GaugeDesignerHelpers.FindInterfacesNamed(attribute.GetType(), "IStyleEditorAttribute");
				if (found.Length > 0)
					return new StyleEditorAttributeProxy(attribute, found[0]);
			}
			return null;
		}
	}
}
