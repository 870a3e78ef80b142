/*
 * Edits a collection property whose element type is known only through reflection on the
 * collection type given to the constructor. The element type comes from the return type of the
 * indexer getter. On commit, the collection is cleared and refilled through its own Clear and Add
 * methods. An EndEdit method is then invoked on a sibling Internal interface, and the designer's
 * change service is told that the component changed.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Reflection;

namespace DravoTec.Designer {
	public sealed class CfxCollectionEditor : CollectionEditor {
		Type m_Type;

		// Mono's CollectionEditor constructor asks for the item type before m_Type is set.
		[ThreadStatic]
		static Type s_Constructing;

		public CfxCollectionEditor(Type type)
			: base(Constructing(type)) {
			m_Type = type;
		}

		/// <summary>
		/// Runs before the base constructor, so the type is parked in a thread-static field for
		/// CreateCollectionItemType to read while m_Type is still null; the base constructor itself
		/// receives typeof(CollectionBase).
		/// </summary>
		static Type Constructing(Type type) {
			s_Constructing = type;
			return typeof(CollectionBase);
		}

		protected override object SetItems(object editValue, object[] value) {
			IComponent comp = null;

			// Clear runs before the re-adds, so the collection ends holding exactly the edited
			// items in array order; an empty array leaves it empty.
			var clearMethodInfo= m_Type.GetMethod("Clear");
			clearMethodInfo.Invoke(editValue, new object[] { });
			var addMethodInfo = m_Type.GetMethod("Add");
			var args = new object[1];
			for (int i = 0; i < value.Length; i++) {
				args[0] = value[i];
				addMethodInfo.Invoke(editValue, args);
			}
			// For a collection type named X.Y.Items this builds X.Y.Internal.ICollectionEditable.
			int itemsIndex = m_Type.FullName.LastIndexOf('.');
			string interfaceName = String.Format("{0}.Internal.ICollectionEditable", m_Type.FullName.Substring(0, itemsIndex));
			ChartHelpers.InvokeInterfaceMethod(editValue, interfaceName, "EndEdit", new object[] { });
			// Raising OnComponentChanged lets the designer see the property as modified.
			if ((Context != null)) {
				comp = Context.Instance as IComponent;
				if ((comp != null)) {
					IComponentChangeService changeService = (IComponentChangeService)comp.Site.GetService(typeof(IComponentChangeService));
					if ((changeService != null)) {
						changeService.OnComponentChanged(comp, Context.PropertyDescriptor, null, null);
					}
				}
			}
			return editValue;
		}

		protected override Type CreateCollectionItemType() {
			// get_Item is the compiled indexer getter, so its return type is the element type.
			var methodInfo = (m_Type ?? s_Constructing).GetMethod("get_Item");
			return methodInfo.ReturnType;
		}
	}
}
