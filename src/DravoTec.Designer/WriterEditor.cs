/*
 * Lets the user pick an output writer name from three built-in entries plus any names registered
 * as subkeys under an OutputWriters registry key. Init records how many entries are built in and
 * preselects a case-insensitive match of the current string. GetCurrentValue returns the chosen
 * name, and for a registered writer it also asks the designer's type resolution service to
 * reference an assembly named after it.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Globalization;
using System.Reflection;
using System.Windows.Forms.Design;
using Microsoft.Win32;

namespace DravoTec.Designer {
	sealed class WriterEditor : DropDownListControl, IExternalEditor {
		/// <summary>
		/// Set to 3 once the built-in entries exist; indices 0 to 2 are built-in and 3 upward are
		/// registry names.
		/// </summary>
		int m_ItemCount = Int32.MaxValue;
		string m_Value;

		public WriterEditor() : base(false) { }

		bool IExternalEditor.Init(ITypeDescriptorContext context, IWindowsFormsEditorService service, object value) {
			listBox.Items.Add("Auto");
			listBox.Items.Add(".NET");
			listBox.Items.Add("Image");
			m_ItemCount = listBox.Items.Count;
			// A missing key returns null, and then only the built-in entries are listed.
			RegistryKey rkWriters = Registry.LocalMachine.OpenSubKey(String.Format(CultureInfo.InvariantCulture, @"{0}\OutputWriters", ProductInfo.RegistryPath));

			if ((rkWriters != null)) {
				string[] names = rkWriters.GetSubKeyNames();
				foreach (string name in names) {
					listBox.Items.Add(name);
				}
				rkWriters.Close();
			}
			MethodInvoker = -1;
			m_Value = (string)value;

			int index = 0;
			foreach (string itemName in listBox.Items) {
				// The match ignores case, so a stored value of auto selects Auto.
				if (String.Compare(itemName, m_Value, true) == 0) {
					MethodInvoker = index;
					break;
				}

				index++;
			}
			listBox.SelectedIndex = MethodInvoker;
			base.Height = 70;
			return StartEditing(context, service, value);
		}

		object IExternalEditor.GetCurrentValue(ITypeDescriptorContext context, IServiceProvider provider, object value) {
			int index = listBox.SelectedIndex;
			// With nothing selected, the string captured in Init is returned unchanged.
			if (index == -1) {
				return m_Value;
			}
			string writerName = (string)listBox.SelectedItem;
			if (index < m_ItemCount) {
				return writerName;
			}
			if ((provider == null)) {
				return writerName;
			}

			IComponent comp = null;
			// From a smart-tag action list the component is taken from the list; otherwise the
			// instance itself must be a component.
			if ((context.Instance is DesignerActionList)) {
				comp = ((DesignerActionList)context.Instance).Component;
			}
			else {
				comp = context.Instance as IComponent;
			}

			if ((comp != null)) {
				ITypeResolutionService resolutionService = (ITypeResolutionService)comp.Site.GetService(typeof(ITypeResolutionService));
				// The assembly name is a fixed prefix followed by the writer name, so a registry
				// subkey named Foo references an assembly whose name ends in Writer.Foo.
				resolutionService.ReferenceAssembly(new AssemblyName("DravoTec.WebForms.Writer." + writerName));
			}

			return writerName;
		}
	}
}
