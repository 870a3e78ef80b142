/*
 * Lists the names of the enum type of the component's Gallery property and preselects the current
 * value by comparing names. A changed choice is parsed back into that enum type. Both methods find
 * the property again through reflection on context.Instance.
 */
using System;
using System.ComponentModel;
using System.Reflection;
using System.Windows.Forms.Design;

namespace DravoTec.Designer {
	sealed class GalleryEditor : DropDownListControl, IExternalEditor {
		public GalleryEditor() : base(false) { }

		bool IExternalEditor.Init(ITypeDescriptorContext context, IWindowsFormsEditorService service, object value) {
			object instance = context.Instance;
			Type t = instance.GetType();
			var propertyInfo = t.GetProperty("Gallery");
			var enumType = propertyInfo.PropertyType;
			var enumArray = Enum.GetNames(enumType);
			// The current value is matched by its ToString form, which equals an enum name when
			// the value is a defined member.
			var currentValue = propertyInfo.GetValue(instance, null).ToString();

			// If no name matches, -1 is kept and the list opens with nothing selected.
			MethodInvoker = -1; // not found yet
			foreach (var enumName in enumArray) {
				if (currentValue == enumName) {
					MethodInvoker = listBox.Items.Add(enumName);
				}
				else {
					listBox.Items.Add(enumName);
				}
			}
			// Set what should be selected in the listbox
			listBox.SelectedIndex = MethodInvoker;
			return StartEditing(context, service, value);
		}

		object IExternalEditor.GetCurrentValue(ITypeDescriptorContext context, IServiceProvider provider, object value) {
			// An unchanged selection returns null, which ExternalEditor reads as keep the old
			// value.
			if (MethodInvoker != listBox.SelectedIndex) {
				object instance = context.Instance;
				Type t = instance.GetType();
				var propertyInfo = t.GetProperty("Gallery");
				var enumType = propertyInfo.PropertyType;
				return Enum.Parse(enumType, listBox.SelectedItem.ToString());
			}
			return null;
		}
	}
}
