/*
 * Offers a fixed list of palette names and preselects the one equal to the current string value.
 * Unlike the other list editors, it returns the original value rather than null when nothing
 * changed.
 */
using System;
using System.ComponentModel;
using System.Reflection;
using System.Windows.Forms.Design;

namespace DravoTec.Designer {
	sealed class SchemeEditor : DropDownListControl, IExternalEditor {
		public SchemeEditor() : base(true) { }

		bool IExternalEditor.Init(ITypeDescriptorContext context, IWindowsFormsEditorService service, object value) {
			// Prevent sorting when manually specifying scheme items
			listBox.Sorted = false;

			// Add items to listbox
			System.Windows.Forms.ListBox.ObjectCollection items = listBox.Items;
			items.Add("Default");
			items.Add("DravoTec6.DravoTec6");
			items.Add("DravoTec6.EarthTones");
			items.Add("DravoTec6.ModernBusiness");
			items.Add("DravoTec6.Alternate");
			items.Add("Nature.Sky");
			items.Add("Mesa.Mesa");
			items.Add("Nature.Adventure");
			items.Add("HighContrast.HighContrast");
			items.Add("DarkPastels.Pastels");
			items.Add("DarkPastels.AltPastels");
			items.Add("DravoTec5.DravoTec5");
			items.Add("Schemes.Colorful");
			items.Add("Schemes.Classic");
			items.Add("Schemes.Professional");
			items.Add("Schemes2.Autumn");
			items.Add("Schemes2.Oceanica");
			items.Add("Schemes2.Brown Sugar");
			items.Add("Schemes2.Slate");
			items.Add("Schemes3.Sand & Sky");
			items.Add("Schemes3.Rainy Day");
			items.Add("Schemes3.Snowy Pine");
			items.Add("Schemes3.Lilacs in Mist");
			items.Add("Schemes4.Mocha");
			items.Add("Schemes4.Black & Blue 1");
			// Index 0, Default, is selected when the value matches no entry.
			MethodInvoker = 0;

			// Find the item to select
			int count = items.Count;
			for (int i = 0; i < count; i++) {
				// The comparison is an exact, case-sensitive string match.
				if ((string)items[i] == (string)value) {
					MethodInvoker = i;
					break;
				}
			}

			// Set what should be selected in the listbox
			listBox.SelectedIndex = MethodInvoker;

			base.Height = 160;
			return StartEditing(context, service, value);
		}

		object IExternalEditor.GetCurrentValue(ITypeDescriptorContext context, IServiceProvider provider, object value) {
			// Returning value here gives the same result as null would, because ExternalEditor
			// returns currentValue unchanged for this property.
			if (MethodInvoker == listBox.SelectedIndex) {
				return value;
			}
			return (string)listBox.SelectedItem;
		}
	}
}
