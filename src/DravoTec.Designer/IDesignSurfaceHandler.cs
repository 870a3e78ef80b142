/*
 * Declares what a design surface offers its callers: naming, resolving and typing components,
 * applying property values with optional notification and undo, serializing components to memory
 * streams and back, and reaching the host service, designer, root and selected components, bounds,
 * host form and change service.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

namespace DravoTec.Designer {

	internal interface IDesignSurfaceHandler {
		string GetSourceName();
		void Reset();
		string[] GetComponentNames();
		void RefreshActionList();
		/// <summary>
		/// The created argument is passed by reference beside the create flag.
		/// </summary>
		object Resolve(bool create, ref bool created);
		void ApplyProperty(IComponent component, bool notify, string propertyName, object value, bool undoable);
		void SetComponentName(IComponent component, string name);
		string GetComponentTypeName(IComponent component, Type type);
		void OnSelectionChanged(object sender, EventArgs e);
		MemoryStream SerializeComponent(IComponent component, Type type);
		void DeserializeComponent(IComponent component, Type type, MemoryStream stream);
		ISFXDesignerHostService GetHostService();
		ComponentDesigner GetDesigner();
		IComponent GetRootComponent();
		IComponent GetSelectedComponent();
		Rectangle GetBounds();
		Form GetHostForm();
		bool TryGetChangeService(PropertyDescriptor descriptor, out IComponentChangeService changeService);
		void ReportError(Exception exception);
	}
}
