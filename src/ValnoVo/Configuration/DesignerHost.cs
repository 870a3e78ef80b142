/*
 * Hosts a single component for editing in a PropertyGrid with Windows Forms designer support. It
 * does so by acting as its own container, designer host and service provider: designers that ask
 * GetService for the listed services get this object back. Grid edits flow from
 * OnPropertyValueChanged out through the ComponentChanged event. Property lists pass through
 * FilterProperties, which applies the component's designer filter, strips hidden names and hands
 * the result to the settings store. Designers, hidden names and assemblies must be registered
 * through CreateControlDesigner, InitializeHiddenNames and AddAssembly before filtering or type
 * lookups can use them, and many interface members throw NotSupportedException or do nothing.
 */
using DravoTec.Designer;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing.Design;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using System.Windows.Forms.Design;

namespace ValnoVo.Configuration
{
    /// <summary>
    /// One instance implements every service interface, so a service request answered with this
    /// returns the same object whichever interface was asked for.
    /// </summary>
    internal class DesignerHost : Component, IContainer, IDesignerHost, ITypeDescriptorFilterService, ITypeResolutionService, IComponentChangeService, ISelectionService, IUIService
    {
        /// <summary>
        /// Holds only the component given to the constructor; IContainer.Add and Remove do nothing,
        /// so this collection never changes.
        /// </summary>
        private ComponentCollection components;
        /// <summary>
        /// Maps a control to the designer built for it by CreateControlDesigner; looking up a
        /// component with no entry yields null.
        /// </summary>
        private Hashtable designers;
        /// <summary>
        /// Searched in the order assemblies were added, and the first match wins; null entries are
        /// skipped during lookups.
        /// </summary>
        private List<Assembly> assemblies;
        private PropertyGrid propertyGrid;
        private ISettingsStore settingsStore;
        /// <summary>
        /// Set by the constructor and by SelectComponent; grid edits are reported against this
        /// component, and SetSelectedComponents compares against it to skip reselecting the same
        /// object.
        /// </summary>
        private IComponent selectedComponent;
        /// <summary>
        /// Null when the settings store does not implement ISFXDesignerHostService, and GetService
        /// then returns that null.
        /// </summary>
        private ISFXDesignerHostService hostService;
        /// <summary>
        /// Filled by InitializeHiddenNames; FilterProperties removes every name listed here, even
        /// names that also appear in excludedProperties.
        /// </summary>
        private StringCollection hiddenProperties;
        /// <summary>
        /// Any property whose Category equals one of these names is removed by FilterProperties,
        /// unless its name is in excludedProperties.
        /// </summary>
        private StringCollection hiddenCategories;
        private ObjectType objectType;
        /// <summary>
        /// Starts empty; callers fill it through ExcludedProperties() to keep chosen properties
        /// that belong to a hidden category.
        /// </summary>
        private StringCollection excludedProperties;
        private BaseInfo info;

        /// <summary>
        /// Backing delegate for IComponentChangeService.ComponentChanged, which is the only change
        /// event of that interface that keeps its handlers.
        /// </summary>
        private event ComponentChangedEventHandler componentChanged;

        event ComponentChangedEventHandler IComponentChangeService.ComponentChanged
        {
            // Synchronized locks this instance during add and remove, so two concurrent Combine or
            // Remove calls cannot lose a handler.
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                this.componentChanged = (ComponentChangedEventHandler)Delegate.Combine(this.componentChanged, value);
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                this.componentChanged = (ComponentChangedEventHandler)Delegate.Remove(this.componentChanged, value);
            }
        }

        /// <summary>
        /// The hidden and excluded lists start empty, so nothing is hidden until
        /// InitializeHiddenNames runs; the grid subscription made here routes each later edit to
        /// OnPropertyValueChanged.
        /// </summary>
        public DesignerHost(BaseInfo info, Component component, ObjectType objectType, PropertyGrid propertyGrid, ISettingsStore settingsStore)
        {
            this.info = info;
            this.components = new ComponentCollection(new IComponent[] { component });
            this.selectedComponent = component;
            this.propertyGrid = propertyGrid;
            this.settingsStore = settingsStore;
            this.hostService = settingsStore as ISFXDesignerHostService;
            this.objectType = objectType;
            this.designers = new Hashtable();
            this.assemblies = new List<Assembly>();
            this.hiddenProperties = new StringCollection();
            this.hiddenCategories = new StringCollection();
            this.excludedProperties = new StringCollection();
            propertyGrid.PropertyValueChanged += new PropertyValueChangedEventHandler(this.OnPropertyValueChanged);
        }

        /// <summary>
        /// Reports each grid edit as a ComponentChanged event for the selected component, using the
        /// changed item's descriptor, the value before the edit and the item's current value.
        /// </summary>
        private void OnPropertyValueChanged(object sender, PropertyValueChangedEventArgs e)
        {
            this.settingsStore.IsDirty();
            this.RaiseComponentChanged(this.selectedComponent, e.ChangedItem.PropertyDescriptor, e.OldValue, e.ChangedItem.Value);
        }

        /// <summary>
        /// Does nothing when no handler is subscribed.
        /// </summary>
        private void RaiseComponentChanged(object component, MemberDescriptor member, object oldValue, object newValue)
        {
            if (this.componentChanged != null)
            {
                this.componentChanged(this, new ComponentChangedEventArgs(component, member, oldValue, newValue));
            }
        }

        /// <summary>
        /// Affects only filtering done afterwards; calling it twice adds each name a second time.
        /// </summary>
        public void InitializeHiddenNames()
        {
            this.hiddenProperties.Add("RightToLeft");
            this.hiddenProperties.Add("Enabled");
            this.hiddenProperties.Add("Cursor");
            this.hiddenProperties.Add("UseWaitCursor");
            this.hiddenProperties.Add("AllowDrop");
            this.hiddenProperties.Add("ImeMode");
            this.hiddenProperties.Add("TabIndex");
            this.hiddenProperties.Add("TabStop");
            this.hiddenProperties.Add("Visible");
            this.hiddenProperties.Add("ContextMenuStrip");
            this.hiddenCategories.Add("Layout");
            this.hiddenCategories.Add("Accessibility");
            this.hiddenCategories.Add("Design");
            this.hiddenCategories.Add("Focus");
            this.hiddenCategories.Add("Data");
        }

        public StringCollection HiddenProperties()
        {
            return this.hiddenProperties;
        }

        public StringCollection ExcludedProperties()
        {
            return this.excludedProperties;
        }

        /// <summary>
        /// Assemblies added earlier are searched first by ITypeResolutionService.GetType.
        /// </summary>
        public void AddAssembly(Assembly assembly)
        {
            this.assemblies.Add(assembly);
        }

        /// <summary>
        /// Returns the list field itself, so assemblies added later are visible through the
        /// returned collection.
        /// </summary>
        public ICollection Assemblies()
        {
            return this.assemblies;
        }

        /// <summary>
        /// TypeDescriptor.CreateDesigner picks the designer from the control's designer attribute;
        /// when none is found nothing is stored. Without an entry, the filter methods skip designer
        /// filtering and FilterProperties also skips hidden-name removal. Calling it again for the
        /// same control replaces the stored designer.
        /// </summary>
        public void CreateControlDesigner(Control control)
        {
            IDesigner designer = TypeDescriptor.CreateDesigner(control, typeof(IDesigner));
            if (designer != null)
            {
                designer.Initialize(control);
                this.designers[control] = designer;
            }
        }

        /// <summary>
        /// The grid is given the object before the settings store loads values for it, and both
        /// happen on every call.
        /// </summary>
        private void SelectComponent(IComponent component)
        {
            this.selectedComponent = component;
            this.propertyGrid.SelectedObject = component;
            this.settingsStore.Load(component);
        }

        public IDesigner GetControlDesigner(Control control)
        {
            return this.designers[control] as IDesigner;
        }

        /// <summary>
        /// Returns null both when the control has no ControlDesigner and when its action list
        /// collection is null or empty, so callers see a list only when it has at least one entry.
        /// </summary>
        public DesignerActionListCollection GetControlActionLists(Control control)
        {
            ControlDesigner designer = this.designers[control] as ControlDesigner;
            if (designer != null)
            {
                DesignerActionListCollection actionLists = designer.ActionLists;
                if ((actionLists != null) && (actionLists.Count > 0))
                {
                    return designer.ActionLists;
                }
            }
            return null;
        }

        /// <summary>
        /// Adding is ignored, so the container keeps just the component passed to the constructor.
        /// </summary>
        void IContainer.Add(IComponent component, string name)
        {
        }

        void IContainer.Add(IComponent component)
        {
        }

        ComponentCollection IContainer.Components
        {
            get { return this.components; }
        }

        /// <summary>
        /// Removing is ignored as well, keeping the single component in place.
        /// </summary>
        void IContainer.Remove(IComponent component)
        {
        }

        /// <summary>
        /// Calls made through IDisposable end here and release nothing.
        /// </summary>
        void IDisposable.Dispose()
        {
        }

        /// <summary>
        /// This and the other members that throw NotSupportedException fail on any use, so
        /// designers hosted here must not call them.
        /// </summary>
        void IDesignerHost.Activate()
        {
            throw new NotSupportedException();
        }

        event EventHandler IDesignerHost.Activated
        {
            add { throw new NotSupportedException(); }
            remove { throw new NotSupportedException(); }
        }

        IContainer IDesignerHost.Container
        {
            get { throw new NotSupportedException(); }
        }

        IComponent IDesignerHost.CreateComponent(Type componentClass, string name)
        {
            throw new NotSupportedException();
        }

        IComponent IDesignerHost.CreateComponent(Type componentClass)
        {
            throw new NotSupportedException();
        }

        DesignerTransaction IDesignerHost.CreateTransaction(string description)
        {
            throw new NotSupportedException();
        }

        DesignerTransaction IDesignerHost.CreateTransaction()
        {
            throw new NotSupportedException();
        }

        event EventHandler IDesignerHost.Deactivated
        {
            add { throw new NotSupportedException(); }
            remove { throw new NotSupportedException(); }
        }

        void IDesignerHost.DestroyComponent(IComponent component)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Returns null for a component that has no designer from CreateControlDesigner.
        /// </summary>
        IDesigner IDesignerHost.GetDesigner(IComponent component)
        {
            return this.designers[component] as IDesigner;
        }

        Type IDesignerHost.GetType(string typeName)
        {
            throw new NotSupportedException();
        }

        bool IDesignerHost.InTransaction
        {
            get { throw new NotSupportedException(); }
        }

        event EventHandler IDesignerHost.LoadComplete
        {
            add { throw new NotSupportedException(); }
            remove { throw new NotSupportedException(); }
        }

        bool IDesignerHost.Loading
        {
            get { throw new NotSupportedException(); }
        }

        /// <summary>
        /// The host itself is reported as the root component, not the component being edited.
        /// </summary>
        IComponent IDesignerHost.RootComponent
        {
            get { return this; }
        }

        string IDesignerHost.RootComponentClassName
        {
            get { throw new NotSupportedException(); }
        }

        event DesignerTransactionCloseEventHandler IDesignerHost.TransactionClosed
        {
            add { throw new NotSupportedException(); }
            remove { throw new NotSupportedException(); }
        }

        event DesignerTransactionCloseEventHandler IDesignerHost.TransactionClosing
        {
            add { throw new NotSupportedException(); }
            remove { throw new NotSupportedException(); }
        }

        string IDesignerHost.TransactionDescription
        {
            get { throw new NotSupportedException(); }
        }

        event EventHandler IDesignerHost.TransactionOpened
        {
            add { throw new NotSupportedException(); }
            remove { throw new NotSupportedException(); }
        }

        event EventHandler IDesignerHost.TransactionOpening
        {
            add { throw new NotSupportedException(); }
            remove { throw new NotSupportedException(); }
        }

        /// <summary>
        /// Services cannot be registered; GetService answers only from its fixed list below.
        /// </summary>
        void IServiceContainer.AddService(Type serviceType, ServiceCreatorCallback callback, bool promote)
        {
            throw new NotSupportedException();
        }

        void IServiceContainer.AddService(Type serviceType, ServiceCreatorCallback callback)
        {
            throw new NotSupportedException();
        }

        void IServiceContainer.AddService(Type serviceType, object serviceInstance, bool promote)
        {
            throw new NotSupportedException();
        }

        void IServiceContainer.AddService(Type serviceType, object serviceInstance)
        {
            throw new NotSupportedException();
        }

        void IServiceContainer.RemoveService(Type serviceType, bool promote)
        {
            throw new NotSupportedException();
        }

        void IServiceContainer.RemoveService(Type serviceType)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Requests for any type not listed, including IServiceContainer and IContainer, return
        /// null; the ISFXDesignerHostService answer may also be null.
        /// </summary>
        object IServiceProvider.GetService(Type serviceType)
        {
            if (serviceType == typeof(IUIService))
            {
                return this;
            }
            if (serviceType == typeof(ISFXDesignerHostService))
            {
                return this.hostService;
            }
            if (serviceType == typeof(ITypeDescriptorFilterService))
            {
                return this;
            }
            if (serviceType == typeof(IComponentChangeService))
            {
                return this;
            }
            if (serviceType == typeof(ITypeResolutionService))
            {
                return this;
            }
            if (serviceType == typeof(IDesignerHost))
            {
                return this;
            }
            if (serviceType == typeof(ISelectionService))
            {
                return this;
            }
            return null;
        }

        /// <summary>
        /// Runs the designer's attribute pre-filter and then its post-filter; the result, true only
        /// when a designer exists, tells TypeDescriptor whether it may cache the filtered set.
        /// </summary>
        public bool FilterAttributes(IComponent component, IDictionary attributes)
        {
            IDesigner designer = ((IDesignerHost)this).GetDesigner(component);
            IDesignerFilter filter = designer as IDesignerFilter;
            if (filter != null)
            {
                filter.PreFilterAttributes(attributes);
                filter.PostFilterAttributes(attributes);
            }
            return (designer != null);
        }

        /// <summary>
        /// Same pattern as FilterAttributes but for events; components without a designer keep
        /// their events unfiltered.
        /// </summary>
        public bool FilterEvents(IComponent component, IDictionary events)
        {
            IDesigner designer = ((IDesignerHost)this).GetDesigner(component);
            IDesignerFilter filter = designer as IDesignerFilter;
            if (filter != null)
            {
                filter.PreFilterEvents(events);
                filter.PostFilterEvents(events);
            }
            return (designer != null);
        }

        /// <summary>
        /// Example: with a designer present, a property named Dock in category Layout is removed
        /// unless Dock is excluded, while a property in category Appearance stays. Names are
        /// gathered first and removed afterwards, because removing entries while enumerating
        /// properties.Values would break the enumeration. Bind is called for every component, and
        /// without a designer it receives the dictionary unfiltered.
        /// </summary>
        public bool FilterProperties(IComponent component, IDictionary properties)
        {
            StringCollection collection;
            IDesigner designer = ((IDesignerHost)this).GetDesigner(component);
            IDesignerFilter filter = designer as IDesignerFilter;
            if (filter != null)
            {
                filter.PreFilterProperties(properties);
                filter.PostFilterProperties(properties);
                collection = new StringCollection();
                if (properties != null)
                {
                    foreach (PropertyDescriptor descriptor in properties.Values)
                    {
                        // StringCollection.Contains compares strings exactly, so a category must
                        // match a hidden name including case.
                        if (this.hiddenCategories.Contains(descriptor.Category) && !this.excludedProperties.Contains(descriptor.Name))
                        {
                            collection.Add(descriptor.Name);
                        }
                    }
                    // Hidden property names are added without checking whether they exist in this
                    // dictionary.
                    foreach (string str in this.hiddenProperties)
                    {
                        collection.Add(str);
                    }
                    foreach (string propertyName in collection)
                    {
                        properties.Remove(propertyName);
                    }
                }
            }
            this.settingsStore.Bind(component, properties);
            return (designer != null);
        }

        Assembly ITypeResolutionService.GetAssembly(AssemblyName name, bool throwOnError)
        {
            throw new NotSupportedException();
        }

        Assembly ITypeResolutionService.GetAssembly(AssemblyName name)
        {
            throw new NotSupportedException();
        }

        string ITypeResolutionService.GetPathOfAssembly(AssemblyName name)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// A name without a comma is looked up in each registered assembly in order. A name with a
        /// comma is split at its first comma into a type name and an assembly name, and only an
        /// assembly whose FullName equals that assembly name exactly is searched. When nothing
        /// matches, Type.GetType gets the rebuilt name. throwOnError reaches only that final call,
        /// because the assembly lookups pass false.
        /// </summary>
        Type ITypeResolutionService.GetType(string name, bool throwOnError, bool ignoreCase)
        {
            Type type;
            int index = name.IndexOf(',');
            if (index == -1)
            {
                foreach (Assembly current in this.assemblies)
                {
                    if (current != null)
                    {
                        type = current.GetType(name, false, ignoreCase);
                        if (type != null)
                        {
                            return type;
                        }
                    }
                }
            }
            else
            {
                string typeName = name.Substring(0, index);
                // Example: "Ns.Widget, Lib" gives typeName "Ns.Widget" and assemblyName "Lib";
                // because FullName carries version, culture and key, a bare "Lib" never equals it
                // and falls through to Type.GetType.
                string assemblyName = name.Substring(index + 1).Trim();
                // Short DravoTec references get the missing Culture and PublicKeyToken parts
                // appended, so that they can equal an assembly's FullName and be found by
                // Type.GetType. Any other assembly name is left as written.
                if (assemblyName.StartsWith("DravoTec"))
                {
                    if (!assemblyName.Contains("Culture"))
                    {
                        assemblyName = assemblyName + ", Culture=neutral";
                    }
                    if (!assemblyName.Contains("PublicKeyToken"))
                    {
                        assemblyName = assemblyName + ", PublicKeyToken=a1878e2052c08dce";
                    }
                }
                // The rebuilt name joins the parts with a bare comma, which still parses as an
                // assembly-qualified name.
                name = typeName + "," + assemblyName;
                foreach (Assembly assembly in this.assemblies)
                {
                    if ((assembly != null) && (assembly.FullName == assemblyName))
                    {
                        type = assembly.GetType(typeName, false, ignoreCase);
                        if (type != null)
                        {
                            return type;
                        }
                    }
                }
            }
            return Type.GetType(name, throwOnError, ignoreCase);
        }

        /// <summary>
        /// Resolves with ignoreCase set to false.
        /// </summary>
        Type ITypeResolutionService.GetType(string name, bool throwOnError)
        {
            return ((ITypeResolutionService)this).GetType(name, throwOnError, false);
        }

        /// <summary>
        /// Resolves with both throwOnError and ignoreCase false, so an unknown name yields null.
        /// </summary>
        Type ITypeResolutionService.GetType(string name)
        {
            return ((ITypeResolutionService)this).GetType(name, false, false);
        }

        /// <summary>
        /// Does nothing; AddAssembly is the only way to add an assembly to the search list.
        /// </summary>
        void ITypeResolutionService.ReferenceAssembly(AssemblyName name)
        {
        }

        /// <summary>
        /// Handlers given to this and the other empty accessors are dropped, so subscribers never
        /// receive these events.
        /// </summary>
        event ComponentEventHandler IComponentChangeService.ComponentAdded
        {
            add { }
            remove { }
        }

        event ComponentEventHandler IComponentChangeService.ComponentAdding
        {
            add { }
            remove { }
        }

        event ComponentChangingEventHandler IComponentChangeService.ComponentChanging
        {
            add { }
            remove { }
        }

        event ComponentEventHandler IComponentChangeService.ComponentRemoved
        {
            add { }
            remove { }
        }

        event ComponentEventHandler IComponentChangeService.ComponentRemoving
        {
            add { }
            remove { }
        }

        event ComponentRenameEventHandler IComponentChangeService.ComponentRename
        {
            add { }
            remove { }
        }

        /// <summary>
        /// Returns early unless the settings store reports a change. The event is raised here only
        /// when the member, old value or new value is null. The info object is then asked whether
        /// the change needs a grid refresh; this happens whether or not the event was raised.
        /// </summary>
        void IComponentChangeService.OnComponentChanged(object component, MemberDescriptor member, object oldValue, object newValue)
        {
            if (!this.settingsStore.IsDirty())
            {
                return;
            }
            if ((member == null) || (oldValue == null) || (newValue == null))
            {
                this.RaiseComponentChanged(component, member, oldValue, newValue);
            }
            if (this.info.OnComponentChanged(member, oldValue, newValue))
            {
                this.propertyGrid.Refresh();
            }
        }

        /// <summary>
        /// Changing notifications are ignored, so nothing can cancel or prepare a change.
        /// </summary>
        void IComponentChangeService.OnComponentChanging(object component, MemberDescriptor member)
        {
        }

        /// <summary>
        /// Compares by reference against the grid's selected objects, so an equal but distinct
        /// object counts as unselected.
        /// </summary>
        bool ISelectionService.GetComponentSelected(object component)
        {
            foreach (object selected in this.propertyGrid.SelectedObjects)
            {
                if (component == selected)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Returns the grid's selected objects as the selection.
        /// </summary>
        ICollection ISelectionService.GetSelectedComponents()
        {
            return this.propertyGrid.SelectedObjects;
        }

        /// <summary>
        /// Reads the first entry of the grid's selected objects.
        /// </summary>
        object ISelectionService.PrimarySelection
        {
            get { return this.propertyGrid.SelectedObjects[0]; }
        }

        event EventHandler ISelectionService.SelectionChanged
        {
            add { throw new NotSupportedException(); }
            remove { throw new NotSupportedException(); }
        }

        event EventHandler ISelectionService.SelectionChanging
        {
            add { throw new NotSupportedException(); }
            remove { throw new NotSupportedException(); }
        }

        /// <summary>
        /// Reports the length of the grid's selected objects.
        /// </summary>
        int ISelectionService.SelectionCount
        {
            get { return this.propertyGrid.SelectedObjects.Length; }
        }

        /// <summary>
        /// Only the first element is used and selectionType is ignored. The collection must hold at
        /// least one element, because index 0 is read unconditionally. An element that is not an
        /// IComponent reaches SelectComponent as null.
        /// </summary>
        void ISelectionService.SetSelectedComponents(ICollection components, SelectionTypes selectionType)
        {
            object[] array = new object[components.Count];
            components.CopyTo(array, 0);
            if (array[0] != this.selectedComponent)
            {
                this.SelectComponent(array[0] as IComponent);
            }
        }

        /// <summary>
        /// Forwards with SelectionTypes.Click, which the overload above ignores.
        /// </summary>
        void ISelectionService.SetSelectedComponents(ICollection components)
        {
            ((ISelectionService)this).SetSelectedComponents(components, SelectionTypes.Click);
        }

        bool IUIService.CanShowComponentEditor(object component)
        {
            throw new NotSupportedException();
        }

        IWin32Window IUIService.GetDialogOwnerWindow()
        {
            throw new NotSupportedException();
        }

        void IUIService.SetUIDirty()
        {
            throw new NotSupportedException();
        }

        bool IUIService.ShowComponentEditor(object component, IWin32Window parent)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// The dialog is shown without an owner window.
        /// </summary>
        DialogResult IUIService.ShowDialog(Form form)
        {
            return form.ShowDialog();
        }

        /// <summary>
        /// The exception text becomes the box text and message becomes the caption.
        /// </summary>
        void IUIService.ShowError(Exception ex, string message)
        {
            MessageBox.Show(ex.Message, message);
        }

        void IUIService.ShowError(Exception ex)
        {
            MessageBox.Show(ex.Message);
        }

        void IUIService.ShowError(string message)
        {
            MessageBox.Show(message);
        }

        /// <summary>
        /// Returns the button the user pressed.
        /// </summary>
        DialogResult IUIService.ShowMessage(string message, string caption, MessageBoxButtons buttons)
        {
            return MessageBox.Show(message, caption, buttons);
        }

        void IUIService.ShowMessage(string message, string caption)
        {
            MessageBox.Show(message, caption);
        }

        void IUIService.ShowMessage(string message)
        {
            MessageBox.Show(message);
        }

        bool IUIService.ShowToolWindow(Guid toolWindow)
        {
            throw new NotSupportedException();
        }

        IDictionary IUIService.Styles
        {
            get { throw new NotSupportedException(); }
        }
    }
}
