using System;
using System.ComponentModel;
using System.Windows.Forms.Design;

namespace DravoTec.Designer {
	/// <summary>
	/// A drop-down control that ExternalEditor shows for one property: Init fills it from the
	/// current value before the drop-down opens, GetCurrentValue reads the choice after it closes.
	/// </summary>
	internal interface IExternalEditor {
		bool Init(ITypeDescriptorContext context, IWindowsFormsEditorService service, object value);
		object GetCurrentValue(ITypeDescriptorContext context, IServiceProvider provider, object value);
	}
}
