using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing.Design;
using System.Reflection;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using Xunit;

namespace DravoTec.Designer.Gauge.Tests
{
	/// <summary>
	/// A designer host for the gauge tests: a DesignSurface with a form, gauges created on it
	/// through the host (so each gets its designer), and the services a property grid gives an
	/// editor. The editor service hands every drop-down and dialog to a callback, which acts on it
	/// as a user would.
	/// </summary>
	internal sealed class GaugeDesignHost : IDisposable
	{
		private readonly DesignSurface surface;

		/// <param name="designTimeBinding">
		/// Also offer IHelpService, as Visual Studio does; the gauge editors bind data at design
		/// time only then.
		/// </param>
		public GaugeDesignHost(bool designTimeBinding = false)
		{
			surface = new DesignSurface();
			surface.BeginLoad(typeof(Form));
			EditorService = new FakeEditorService();
			UIService = new FakeUIService();
			IServiceContainer services = (IServiceContainer)surface.GetService(typeof(IServiceContainer));
			services.AddService(typeof(IUIService), UIService);
			if (designTimeBinding)
				services.AddService(typeof(IHelpService), new FakeHelpService());
		}

		public IDesignerHost Host
		{
			get { return (IDesignerHost)surface.GetService(typeof(IDesignerHost)); }
		}

		public FakeEditorService EditorService { get; private set; }

		public FakeUIService UIService { get; private set; }

		/// <summary>The editor of the property being edited.</summary>
		public UITypeEditor CurrentEditor { get; private set; }

		public T Create<T>(string name = null) where T : IComponent
		{
			return (T)(name == null ? Host.CreateComponent(typeof(T)) : Host.CreateComponent(typeof(T), name));
		}

		/// <summary>
		/// Edits a property of an object as the property grid does: the property's editor gets a
		/// context on the object, and the value it returns is set on the property.
		/// </summary>
		public object Edit(object instance, string propertyName, Action<Control> interact)
		{
			PropertyDescriptor property = TypeDescriptor.GetProperties(instance)[propertyName];
			UITypeEditor editor = (UITypeEditor)property.GetEditor(typeof(UITypeEditor));
			Assert.NotNull(editor);
			Context context = new Context(this, instance, property);
			EditorService.Interact = interact;
			object old = property.GetValue(instance);
			CurrentEditor = editor;
			object result = editor.EditValue(context, context, old);
			// like the property grid, a value handed back unchanged is not set again
			if (!property.IsReadOnly && !object.Equals(result, old))
				property.SetValue(instance, result);
			return result;
		}

		public void Dispose()
		{
			surface.Dispose();
		}

		/// <summary>Calls a non-public instance method (a control's mouse handler, for example).</summary>
		public static object Call(object target, string method, params object[] args)
		{
			for (Type type = target.GetType(); type != null; type = type.BaseType)
			{
				foreach (MethodInfo candidate in type.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (candidate.Name == method && candidate.GetParameters().Length == args.Length)
						return candidate.Invoke(target, args);
				}
			}
			throw new MissingMethodException(target.GetType().Name, method);
		}

		/// <summary>DesignSite(instance).GetService(designer contract), as the gauge editors call it.</summary>
		public static object GetGaugeService(object instance, string contract)
		{
			Assembly designer = typeof(DravoTec.Designer.Gauge.Services.DesignerServiceProvider).Assembly;
			Type site = designer.GetType("DesignSite", true);
			object designSite = Activator.CreateInstance(site, instance);
			Type type = designer.GetType("DravoTec.Designer.Gauge.Services." + contract, true);
			return site.GetMethod("GetService").Invoke(designSite, new object[] { type });
		}

		/// <summary>Calls a member of a designer contract on a service got from GetGaugeService.</summary>
		public static object InvokeContract(object service, string contract, string method, object[] args)
		{
			Assembly designer = typeof(DravoTec.Designer.Gauge.Services.DesignerServiceProvider).Assembly;
			Type type = designer.GetType("DravoTec.Designer.Gauge.Services." + contract, true);
			try
			{
				return type.GetMethod(method).Invoke(service, args);
			}
			catch (TargetInvocationException e)
			{
				throw e.InnerException;
			}
		}

		/// <summary>The first control of a type inside a control.</summary>
		public static T Find<T>(Control parent) where T : Control
		{
			foreach (Control child in parent.Controls)
			{
				T found = child as T ?? Find<T>(child);
				if (found != null)
					return found;
			}
			return null;
		}

		/// <summary>Reads a non-public field.</summary>
		public static object Field(object target, string name)
		{
			for (Type type = target.GetType(); type != null; type = type.BaseType)
			{
				FieldInfo field = type.GetField(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly);
				if (field != null)
					return field.GetValue(target);
			}
			throw new MissingFieldException(target.GetType().Name, name);
		}

		private sealed class Context : ITypeDescriptorContext
		{
			private readonly GaugeDesignHost owner;
			private readonly object instance;
			private readonly PropertyDescriptor property;

			public Context(GaugeDesignHost owner, object instance, PropertyDescriptor property)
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
				return owner.Host.GetService(serviceType);
			}
		}
	}

	internal sealed class FakeEditorService : IWindowsFormsEditorService
	{
		public Action<Control> Interact;
		public int Closed;

		public void CloseDropDown()
		{
			Closed++;
		}

		public void DropDownControl(Control control)
		{
			control.CreateControl();
			if (Interact != null)
				Interact(control);
		}

		public DialogResult ShowDialog(Form dialog)
		{
			dialog.CreateControl();
			if (Interact != null)
				Interact(dialog);
			return dialog.DialogResult == DialogResult.None ? DialogResult.OK : dialog.DialogResult;
		}
	}

	internal sealed class FakeHelpService : IHelpService
	{
		public void AddContextAttribute(string name, string value, HelpKeywordType keywordType) { }
		public void ClearContextAttributes() { }
		public IHelpService CreateLocalContext(HelpContextType contextType) { return this; }
		public void RemoveContextAttribute(string name, string value) { }
		public void RemoveLocalContext(IHelpService localContext) { }
		public void ShowHelpFromKeyword(string helpKeyword) { }
		public void ShowHelpFromUrl(string helpUrl) { }
	}

	internal sealed class FakeUIService : IUIService
	{
		public Action<Form> Interact;
		public Form LastDialog;

		public DialogResult ShowDialog(Form form)
		{
			LastDialog = form;
			form.CreateControl();
			if (Interact != null)
				Interact(form);
			return DialogResult.OK;
		}

		public System.Collections.IDictionary Styles { get { return new System.Collections.Hashtable(); } }
		public bool CanShowComponentEditor(object component) { return false; }
		public IWin32Window GetDialogOwnerWindow() { return null; }
		public void SetUIDirty() { }
		public bool ShowComponentEditor(object component, IWin32Window parent) { return false; }
		public void ShowError(Exception ex) { }
		public void ShowError(string message) { }
		public void ShowError(Exception ex, string message) { }
		public void ShowMessage(string message) { }
		public void ShowMessage(string message, string caption) { }
		public DialogResult ShowMessage(string message, string caption, MessageBoxButtons buttons) { return DialogResult.OK; }
		public bool ShowToolWindow(Guid toolWindow) { return false; }
	}
}
