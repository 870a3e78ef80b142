/*
 * Serves as the property-grid editor for several properties and chooses a list control by the name
 * of the property being edited. The chosen control is initialised, then shown through the editor
 * service's DropDownControl, which returns once the drop-down closes. The control is read and then
 * disposed. A null result keeps the old value. For Border and Background the returned string is a
 * type name; it is adjusted to the component's namespace segment, resolved to a type, and a new
 * instance is built with that type's parameterless constructor.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing.Design;
using System.Reflection;
using System.Windows.Forms;
using System.Windows.Forms.Design;

namespace DravoTec.Designer {
	public sealed class ExternalEditor : UITypeEditor {
		#region Constructors

		// Constructors
		public ExternalEditor() {
		}

		#endregion

		#region Private Methods

		private IExternalEditor GetEditorControl(object control) {
			return control as IExternalEditor;
		}

		#endregion

		#region Startup

		/// <summary>
		/// Returns the value unchanged when there is no context or provider, and defers to the base
		/// editor when there is no instance or no editor service.
		/// </summary>
		public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value) {
			if (context != null) {
				if (provider == null) {
					return value;

				}
				if (context.Instance == null) {
					return base.EditValue(context, provider, value);

				}
				IWindowsFormsEditorService service = (IWindowsFormsEditorService)provider.GetService(typeof(IWindowsFormsEditorService));
				if (service == null)
					return base.EditValue(context, provider, value);

				PropertyDescriptor pd = context.PropertyDescriptor;
				Type propertyType = pd.PropertyType;
				
				Control control = null;
				// Gallery and GalleryAttributes both open GalleryEditor; any property name not
				// handled here leaves control null and falls back to the base editor.
				string stcomponentName = pd.Name;
				if ((stcomponentName != "Background")) {
					if ((stcomponentName != "Border")) {
						if ((stcomponentName != "Gallery")) {
							if ((stcomponentName != "GalleryAttributes")) {
								if ((stcomponentName != "Palette")) {
									if ((stcomponentName == "RenderFormat")) {
										control = new WriterEditor();
									}

								}
								else {
									control = new SchemeEditor();
								}

							}
							else {
								control = new GalleryEditor();
							}

						}
						else {
							control = new GalleryEditor();
						}

					}
					else {
						control = new BorderEditor();
					}

				}
				else {
					control = new BackgroundEditor();
				}

				if ((control == null))
					return base.EditValue(context, provider, value);

				IExternalEditor editor = this.GetEditorControl(control);
				if ((editor == null))
					return base.EditValue(context, provider, value);

				// Init must come before DropDownControl because it fills and sizes the list that
				// the drop-down shows.
				editor.Init(context, service, value);
				control.Visible = true;
				object currentValue;
				try {
					service.DropDownControl(control);
					currentValue = editor.GetCurrentValue(context, provider, value);
				}
				finally {
					// Disposal happens in finally, after GetCurrentValue has already read the
					// selection.
					control.Dispose();
				}
				// A child editor returns null when the selection did not change (Gallery, Border,
				// Background): the old value is kept.
				if (currentValue == null)
					return value;

				// For these two properties the child editor returns a type name string.
				if ((stcomponentName == "Border") || (stcomponentName == "Background")) {
					string typeName = (string)currentValue;
					IComponent comp = context.Instance as IComponent;
					ICustomTypeDescriptor customTypeDescriptor = context.Instance as ICustomTypeDescriptor;
					string assemblyFilter;
					if (customTypeDescriptor != null) {
						// When the segment found is not WinForms, that word in the type name is
						// replaced; with a segment X, a name containing
						// WinForms.Adornments.ImageBorder becomes X.Adornments.ImageBorder.
						assemblyFilter = WizardHost.ExtractNamespaceSegment("DravoTec", customTypeDescriptor.GetClassName());
					}
					else {
						assemblyFilter = WizardHost.ResolveDesignerName("DravoTec", context.Instance.GetType());
					}
					if (assemblyFilter != "WinForms")
						typeName = typeName.Replace("WinForms", assemblyFilter);

					string assemblyName;
					ITypeResolutionService typeResolutionService =
						(ITypeResolutionService)comp.Site.GetService(typeof(ITypeResolutionService));
					// comp.Site is used here, so the instance must be a sited component for these
					// two properties.
					if ((typeResolutionService != null)) {
						assemblyName = typeResolutionService.GetType(typeName).Assembly.FullName;
					}
					else {
						// Without a resolution service the namespace part is used as the assembly
						// name, e.g. "DravoTec.WinForms.Adornments".
						assemblyName = typeName.Substring(0, typeName.LastIndexOf('.'));
					}
					Type valueType = NativeMethods.GetType(typeName, assemblyName, typeResolutionService, comp.GetType().Assembly);
					// The resolved type needs a public parameterless constructor, because the new
					// value is built with no arguments.
					ConstructorInfo constructor = valueType.GetConstructor(Type.EmptyTypes);
					currentValue = constructor.Invoke(null);
					// Refreshing the component makes the property grid re-read its properties,
					// since the new object may have a different type.
					TypeDescriptor.Refresh(comp);
				}
				return currentValue;
			}
			return value;
		}

		/// <summary>
		/// Lets the user resize the drop-down.
		/// </summary>
		public override bool IsDropDownResizable {
			get {
				return true;
			}
		}
		#endregion

		/// <summary>
		/// Drop-down style is offered only when there is an instance, the same condition EditValue
		/// needs before it opens a control.
		/// </summary>
		public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context) {
			if (context != null)
				return context.Instance != null ? UITypeEditorEditStyle.DropDown : base.GetEditStyle(context);
			return base.GetEditStyle(context);
		}
	}
}
