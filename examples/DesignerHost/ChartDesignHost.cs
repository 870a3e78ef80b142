using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing;
using System.Drawing.Design;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using DravoTec.Designer;
using DravoTec.WinForms;

namespace DravoTec.Examples.DesignerHost
{
	/// <summary>
	/// One smart-tag item with the action list that owns it.
	/// </summary>
	public sealed class SmartTagItem
	{
		public SmartTagItem(DesignerActionList list, DesignerActionItem item)
		{
			List = list;
			Item = item;
		}

		public DesignerActionList List { get; private set; }

		public DesignerActionItem Item { get; private set; }

		public string MemberName
		{
			get
			{
				DesignerActionMethodItem method = Item as DesignerActionMethodItem;
				if (method != null)
					return method.MemberName;
				DesignerActionPropertyItem property = Item as DesignerActionPropertyItem;
				return property != null ? property.MemberName : null;
			}
		}

		public bool IsProperty { get { return Item is DesignerActionPropertyItem; } }

		/// <summary>The property behind a property item (on the action list).</summary>
		public PropertyDescriptor Property
		{
			get { return IsProperty ? TypeDescriptor.GetProperties(List)[MemberName] : null; }
		}

		/// <summary>
		/// Runs a method item: calls the action list's method of that name (Mono's
		/// DesignerActionMethodItem.Invoke is not implemented).
		/// </summary>
		public void Run()
		{
			System.Reflection.MethodInfo method = List.GetType().GetMethod(MemberName,
				System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic,
				null, Type.EmptyTypes, null);
			if (method == null)
				throw new MissingMethodException(List.GetType().FullName, MemberName);
			try
			{
				method.Invoke(List, null);
			}
			catch (System.Reflection.TargetInvocationException e)
			{
				throw e.InnerException;
			}
		}

		public override string ToString()
		{
			return Item.Category + ": " + Item.DisplayName;
		}
	}

	/// <summary>
	/// A Windows Forms design surface holding a form, with the services the chart designer uses
	/// that Mono's surface does not give: type resolution, the user interface service and the
	/// designer's host service. Mono has no working DesignerActionService, so the host reads the
	/// designers' smart-tag lists itself (GetSmartTagItems) and runs their items (Invoke).
	/// </summary>
	public sealed class ChartDesignHost : IDisposable
	{
		readonly DesignSurface surface;

		public ChartDesignHost()
		{
			surface = new DesignSurface();
			surface.BeginLoad(typeof(Form));
			IServiceContainer services = (IServiceContainer)surface.GetService(typeof(IServiceContainer));
			TypeResolution = new TypeResolutionService();
			UI = new UIService();
			HostService = new HostService();
			EditorService = new DropDownEditorService();
			services.AddService(typeof(ITypeResolutionService), TypeResolution);
			services.AddService(typeof(IUIService), UI);
			services.AddService(typeof(ISFXDesignerHostService), HostService);
			services.AddService(typeof(System.ComponentModel.Design.Serialization.INameCreationService), new NameCreationService());
			RootForm.Text = "Form1";
			RootForm.ClientSize = new Size(640, 420);
		}

		public IDesignerHost Host
		{
			get { return (IDesignerHost)surface.GetService(typeof(IDesignerHost)); }
		}

		public Form RootForm
		{
			get { return (Form)Host.RootComponent; }
		}

		/// <summary>The surface's view of the form being designed.</summary>
		public Control View
		{
			get { return (Control)surface.View; }
		}

		public ISelectionService Selection
		{
			get { return (ISelectionService)surface.GetService(typeof(ISelectionService)); }
		}

		public TypeResolutionService TypeResolution { get; private set; }

		public UIService UI { get; private set; }

		public HostService HostService { get; private set; }

		public DropDownEditorService EditorService { get; set; }

		/// <summary>
		/// Drops a component as a toolbox does: the type's toolbox item (its [ToolboxItem]) creates
		/// the components through the host, which sites them and creates their designers; the
		/// first is placed on the form at the point and selected.
		/// </summary>
		public IComponent Drop(Type type, Point location)
		{
			ToolboxItem item = null;
			ToolboxItemAttribute named = (ToolboxItemAttribute)TypeDescriptor.GetAttributes(type)[typeof(ToolboxItemAttribute)];
			if (named != null && named.ToolboxItemType != null)
			{
				// A toolbox item without a (Type) constructor is made empty and given the type.
				if (named.ToolboxItemType.GetConstructor(new Type[] { typeof(Type) }) != null)
					item = (ToolboxItem)Activator.CreateInstance(named.ToolboxItemType, new object[] { type });
				else
				{
					item = (ToolboxItem)Activator.CreateInstance(named.ToolboxItemType, true);
					item.Initialize(type);
				}
			}
			IComponent[] created = item != null ? item.CreateComponents(Host) : new IComponent[] { Host.CreateComponent(type) };
			IComponent component = created[0];
			Control control = component as Control;
			if (control != null)
			{
				control.Location = location;
				control.Size = new Size(360, 260);
				RootForm.Controls.Add(control);
			}
			Selection.SetSelectedComponents(new object[] { component });
			return component;
		}

		public Chart DropChart(Point location)
		{
			return (Chart)Drop(typeof(Chart), location);
		}

		public ComponentDesigner GetDesigner(IComponent component)
		{
			return (ComponentDesigner)Host.GetDesigner(component);
		}

		public DesignerVerbCollection GetVerbs(IComponent component)
		{
			return GetDesigner(component).Verbs;
		}

		/// <summary>The component's smart-tag items, list by list, in the order each list sorts them.</summary>
		public List<SmartTagItem> GetSmartTagItems(IComponent component)
		{
			List<SmartTagItem> items = new List<SmartTagItem>();
			foreach (DesignerActionList list in GetDesigner(component).ActionLists)
			{
				foreach (DesignerActionItem item in list.GetSortedActionItems())
					items.Add(new SmartTagItem(list, item));
			}
			return items;
		}

		public SmartTagItem FindSmartTagItem(IComponent component, string memberName)
		{
			foreach (SmartTagItem item in GetSmartTagItems(component))
			{
				if (item.MemberName == memberName)
					return item;
			}
			return null;
		}

		/// <summary>Runs a smart-tag method item (a link in the smart-tag panel).</summary>
		public void Invoke(IComponent component, string memberName)
		{
			SmartTagItem item = FindSmartTagItem(component, memberName);
			if (item == null || item.IsProperty)
				throw new ArgumentException("No smart-tag action " + memberName, "memberName");
			item.Run();
		}

		/// <summary>Runs a verb by its text.</summary>
		public void InvokeVerb(IComponent component, string text)
		{
			foreach (DesignerVerb verb in GetVerbs(component))
			{
				if (verb.Text == text)
				{
					verb.Invoke();
					return;
				}
			}
			throw new ArgumentException("No verb " + text, "text");
		}

		/// <summary>
		/// Edits a property as a property grid row does: the property's editor gets a context on
		/// the object and this host's editor service, and the value it returns is set.
		/// </summary>
		public object EditProperty(object instance, string propertyName)
		{
			PropertyDescriptor property = TypeDescriptor.GetProperties(instance)[propertyName];
			UITypeEditor editor = (UITypeEditor)property.GetEditor(typeof(UITypeEditor));
			if (editor == null)
				throw new InvalidOperationException(propertyName + " has no editor");
			EditorContext context = new EditorContext(this, instance, property);
			object old = property.GetValue(instance);
			object result = editor.EditValue(context, context, old);
			if (!property.IsReadOnly && !object.Equals(result, old))
			{
				IComponentChangeService changes = (IComponentChangeService)surface.GetService(typeof(IComponentChangeService));
				IComponent owner = instance as IComponent;
				if (owner != null)
					changes.OnComponentChanging(owner, property);
				property.SetValue(instance, result);
				if (owner != null)
					changes.OnComponentChanged(owner, property, old, result);
			}
			return result;
		}

		/// <summary>The designer's code for the form (see ChartCodeWriter).</summary>
		public string WriteCode(string className)
		{
			return new ChartCodeWriter(Host).WriteCSharp("DesignedForms", className);
		}

		public void Dispose()
		{
			surface.Dispose();
		}

		sealed class EditorContext : ITypeDescriptorContext
		{
			readonly ChartDesignHost owner;
			readonly object instance;
			readonly PropertyDescriptor property;

			public EditorContext(ChartDesignHost owner, object instance, PropertyDescriptor property)
			{
				this.owner = owner;
				this.instance = instance;
				this.property = property;
			}

			public IContainer Container { get { return owner.Host.Container; } }
			public object Instance { get { return instance; } }
			public PropertyDescriptor PropertyDescriptor { get { return property; } }

			public void OnComponentChanged()
			{
			}

			public bool OnComponentChanging()
			{
				return true;
			}

			public object GetService(Type serviceType)
			{
				if (serviceType == typeof(IWindowsFormsEditorService))
					return owner.EditorService;
				return owner.surface.GetService(serviceType);
			}
		}
	}
}
