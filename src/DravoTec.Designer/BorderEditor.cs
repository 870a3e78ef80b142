using System;
using System.Windows.Forms.Design;

namespace DravoTec.Designer {
	sealed class BorderEditor : DropDownListControl, IExternalEditor {
		public BorderEditor() : base(false) { }

		// Init is a function we must implement from the IExternalEditor interface. When the Border editor starts,
		// it will call this function and give us a reference to the edit service along with the current value and
		// component.
		bool IExternalEditor.Init(System.ComponentModel.ITypeDescriptorContext context, IWindowsFormsEditorService service, object value) {
			// Simple Border is the default selection unless the current value is an ImageBorder.
			MethodInvoker = listBox.Items.Add("Simple Border");
			int imageIndex = listBox.Items.Add("Image Skin");
			if (value.GetType().Name == "ImageBorder") {
				MethodInvoker = imageIndex;
			}
			// Set what should be selected in the listbox
			listBox.SelectedIndex = MethodInvoker;
			return StartEditing(context, service, value);
		}

		object IExternalEditor.GetCurrentValue(System.ComponentModel.ITypeDescriptorContext context, IServiceProvider provider, object value) {
			// Returns a type name only when the selection moved from the starting index; null
			// tells the caller to keep the current object.
			if (MethodInvoker != listBox.SelectedIndex) {
				var item = listBox.SelectedItem as string;
				// Only Image Skin maps to ImageBorder; any other item gives SimpleBorder.
				if (item == "Image Skin") {
					return "DravoTec.WinForms.Adornments.ImageBorder";
				}
				else {
					return "DravoTec.WinForms.Adornments.SimpleBorder";
				}
			}
			return null;
		}
	}
}
