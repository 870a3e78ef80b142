/*
 * Backs the drop-down for picking a background kind among solid color, gradient and image. Init
 * fills three fixed entries, preselects the one that matches the runtime type name of the current
 * value, and hands off to StartEditing. After the drop-down closes, GetCurrentValue turns a
 * changed choice into a full type name string for ExternalEditor to instantiate.
 */
using System;
using System.Windows.Forms.Design;

namespace DravoTec.Designer {
	sealed class BackgroundEditor : DropDownListControl, IExternalEditor {
		public BackgroundEditor() : base(false) { }

		bool IExternalEditor.Init(System.ComponentModel.ITypeDescriptorContext context, IWindowsFormsEditorService service, object value) {
			// Index 0 is both the Solid Color entry and the fallback selection, so any value whose
			// type is neither GradientBackground nor ImageBackground shows Solid Color.
			MethodInvoker = listBox.Items.Add("Solid Color");
			int index = listBox.Items.Add("Gradient");
			if (value.GetType().Name == "GradientBackground") {
				MethodInvoker = index;
			}
			index = listBox.Items.Add("Image");
			if (value.GetType().Name == "ImageBackground") {
				MethodInvoker = index;
			}
			// Set what should be selected in the listbox
			listBox.SelectedIndex = MethodInvoker;

			return StartEditing(context, service, value);
		}

		object IExternalEditor.GetCurrentValue(System.ComponentModel.ITypeDescriptorContext context, IServiceProvider provider, object value) {
			// Returns null when the selection still equals the index chosen in Init, which tells
			// ExternalEditor to keep the old value.
			if (MethodInvoker != listBox.SelectedIndex) {
				var item = listBox.SelectedItem as string;
				if (item == "Image") {
					return "DravoTec.WinForms.Adornments.ImageBackground";
				}
				else if (item == "Gradient") {
					return "DravoTec.WinForms.Adornments.GradientBackground";
				}
				else {
					return "DravoTec.WinForms.Adornments.SolidBackground";
				}
			}
			return null;
		}
	}
}
