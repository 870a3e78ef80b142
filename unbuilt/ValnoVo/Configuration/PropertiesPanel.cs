/*
 * Hosts a PropertyGrid inside a styled panel and supplies a minimal design-time host so the grid
 * can edit one component through its designer. DesignerHost answers the grid's service requests
 * itself: it looks up designers it created, strips hidden categories and names from the property
 * list and binds the rest to the config store, resolves type names against registered assemblies,
 * and routes selection and change notifications between the grid, the config store and BaseInfo.
 * Designer-interface members it does not use either do nothing or throw NotSupportedException. A
 * converter at the end offers a standard-values hook with no values.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using DravoTec.Designer;
using ValnoVo.Data;
using ValnoVo.DesignHelper;
using System.Reflection;
using System.Drawing.Design;
using System.Collections;
using System.ComponentModel.Design;
using System.Collections.Specialized;
using System.Resources;
using System.Management.Automation;

namespace ValnoVo.Configuration
{
    /// <summary>
    /// Frames a PropertyGrid with the color scheme's background and a gradient strip painted along
    /// the bottom edge.
    /// </summary>
    internal class PropertyGridPanel : UserControl
    {
        private ColorScheme _ColorScheme;
        private PropertyGrid _PropertyGrid;
        private System.ComponentModel.IContainer components;

        public PropertyGridPanel()
        {
            InitializeComponent();
            // The double-buffered user-paint flags let OnPaint draw the gradient without flicker,
            // and ResizeRedraw repaints the whole surface each time the size changes so the strip
            // follows the bottom edge.
            this.SetStyle(ControlStyles.UserPaint | ControlStyles.ResizeRedraw | ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer, true);
        }

        /// <summary>
        /// Chains to the parameterless constructor first, so InitializeComponent and the paint
        /// styles are in place before the grid is added.
        /// </summary>
        public PropertyGridPanel(ColorScheme colorScheme, PropertyGrid propertyGrid)
            : this()
        {
            _ColorScheme = colorScheme;
            _PropertyGrid = propertyGrid;
            // Placing the grid one pixel outside the client area and making it two pixels larger
            // pushes its border past the panel edges on every side, and the four-way anchor keeps
            // that overhang as the panel resizes.
            propertyGrid.Location = new Point(-1, -1);
            propertyGrid.Size = new Size(this.ClientSize.Width + 2, this.ClientSize.Height + 2);
            propertyGrid.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.Controls.Add(propertyGrid);
            // Hiding the toolbar, help pane and command pane leaves only the property list
            // visible.
            propertyGrid.ToolbarVisible = false;
            propertyGrid.HelpVisible = false;
            propertyGrid.CommandsVisibleIfAvailable = false;
            this.BackColor = _ColorScheme.TasksBackground;
            this.Font = Settings.FontUIRegular;
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            Graphics g = e.Graphics;
            Image image = _ColorScheme.GradientBottom;
            // The image is drawn at its own size with its bottom flush against the client area's
            // bottom; a panel shorter than the image gets a negative y and shows only the image's
            // lower part.
            g.DrawImageUnscaled(image, 0, this.ClientSize.Height - image.Height);
        }
 
        /// <summary>
        /// Lets callers repaint the grid after values change outside it.
        /// </summary>
        internal void RefreshPropertyGrid()
        {
            _PropertyGrid.Refresh();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            this.AutoScaleMode = AutoScaleMode.Font;
        }
    }

    /// <summary>
    /// Acts as designer host, service provider and several design services at once for a single
    /// main component, so a PropertyGrid showing that component asks this object for designers,
    /// filtering, type lookup, change events, selection and message boxes.
    /// </summary>
    internal class DesignerHost : System.ComponentModel.Component, IContainer, 
        IDesignerHost, ITypeDescriptorFilterService, ITypeResolutionService, IComponentChangeService, ISelectionService, 
        IUIService
    {
        /// <summary>
        /// Holds only the main component given to the constructor; the IContainer Add and Remove
        /// members leave it unchanged.
        /// </summary>
        ComponentCollection _components;
        /// <summary>
        /// Maps each control passed to CreateControlDesigner to its initialized designer; lookups
        /// of unknown keys return null.
        /// </summary>
        Hashtable _designers;
        /// <summary>
        /// Searched in insertion order by the type resolution members and filled only through
        /// AddAssembly.
        /// </summary>
        List<Assembly> _Assemblies;
        PropertyGrid _propertyGrid;
        IConfigStore _configStore;
        IComponent _selectedComponent;
        ISFXDesignerHostService _hostSvc;
        /// <summary>
        /// Despite the name, holds property names that FilterProperties removes outright;
        /// GetHiddenProperties returns this same live collection.
        /// </summary>
        StringCollection _ControlCategories;
        /// <summary>
        /// Category names whose properties FilterProperties removes unless the property's name is
        /// in _Include.
        /// </summary>
        StringCollection _ComponentCategories;
        ObjectType _type;
        /// <summary>
        /// Starts empty; callers fill it through the reference returned by GetAllowedProperties to
        /// keep chosen properties from the hidden categories.
        /// </summary>
        StringCollection _Include;
        BaseInfo _BaseInfo;
        /// <summary>
        /// Backs the explicitly implemented ComponentChanged event, the only change event whose
        /// handlers are stored.
        /// </summary>
        ComponentChangedEventHandler _componentChanged;

        public DesignerHost(BaseInfo info, Component mainComponent, ObjectType type, PropertyGrid propertyGrid, IConfigStore configStore)
        {
            _BaseInfo = info;
            _components = new ComponentCollection(new IComponent[] { mainComponent });
            _selectedComponent = mainComponent;
            _propertyGrid = propertyGrid;
            _configStore = configStore;
            // Null when the config store does not implement the DravoTec host service, and
            // GetService then returns null for that type.
            _hostSvc = configStore as ISFXDesignerHostService;
            _type = type;
            _designers = new Hashtable();
            _Assemblies = new List<Assembly>();
            _ControlCategories = new StringCollection();
            _ComponentCategories = new StringCollection();
            _Include = new StringCollection();
            // Edits made in the grid reach the config store and ComponentChanged subscribers
            // through this handler.
            propertyGrid.PropertyValueChanged += new PropertyValueChangedEventHandler(propertyGrid_PropertyValueChanged);
        }

        private void propertyGrid_PropertyValueChanged(object s, PropertyValueChangedEventArgs e)
        {
            // Calls HasChanges on the store before announcing the edit, then raises
            // ComponentChanged against the remembered selected component with the grid's old value
            // and the changed item's new value.
            _configStore.HasChanges();
            OnComponentChanged(_selectedComponent, e.ChangedItem.PropertyDescriptor, e.OldValue, e.ChangedItem.Value);
        }

        private void OnComponentChanged(object obj, MemberDescriptor memberDescriptor, object oldValue, object newValue)
        {
            // With no subscribers nothing is raised, and the event arguments are built only when a
            // handler is attached.
            if (_componentChanged != null)
            {
                ComponentChangedEventArgs ea = new ComponentChangedEventArgs(obj, memberDescriptor, oldValue, newValue);
                _componentChanged(this, ea);
            }
        }

        /// <summary>
        /// Appends without clearing, so repeated calls add duplicate entries; it has to run before
        /// the grid filters properties for these lists to take effect.
        /// </summary>
        public void InitializeHiddenLists()
        {
            // These are property names, removed whatever their category and even when listed in
            // _Include.
            _ControlCategories.Add("RightToLeft");
            _ControlCategories.Add("Enabled");
            _ControlCategories.Add("Cursor");
            _ControlCategories.Add("UseWaitCursor");
            _ControlCategories.Add("AllowDrop");
            _ControlCategories.Add("ImeMode");
            _ControlCategories.Add("TabIndex");
            _ControlCategories.Add("TabStop");
            _ControlCategories.Add("Visible");
            _ControlCategories.Add("ContextMenuStrip");

            // These are category names; a property whose Category matches one is removed unless
            // its name is listed in _Include.
            _ComponentCategories.Add("Layout");
            _ComponentCategories.Add("Accessibility");
            _ComponentCategories.Add("Design");
            _ComponentCategories.Add("Focus");
            _ComponentCategories.Add("Data");
        }

        public StringCollection GetHiddenProperties()
        {
            return _ControlCategories;
        }

        /// <summary>
        /// Returns the live collection, so names a caller adds change every later FilterProperties
        /// call.
        /// </summary>
        public StringCollection GetAllowedProperties()
        {
            return _Include;
        }

        public void AddAssembly(Assembly assembly)
        {
            _Assemblies.Add(assembly);
        }

        public ICollection GetAssemblies()
        {
            return _Assemblies;
        }

        /// <summary>
        /// TypeDescriptor picks the designer type for the control; a control with no designer is
        /// not registered, so FilterProperties later skips the hiding step for it but still binds
        /// its properties to the config store.
        /// </summary>
        public void CreateControlDesigner(Control control)
        {
            IDesigner dsgr = TypeDescriptor.CreateDesigner(control, typeof(IDesigner));
            if (dsgr != null)
            {
                dsgr.Initialize(control);
                _designers[control] = dsgr;
            }
        }

        /// <summary>
        /// Records the new selection, shows it in the grid and has the config store load it; later
        /// grid edits are reported against this component.
        /// </summary>
        private void SelectComponent(IComponent c)
        {
            _selectedComponent = c;
            _propertyGrid.SelectedObject = c;
            _configStore.Load(c);
        }

        public IDesigner GetControlDesigner(Control c)
        {
            return _designers[c] as IDesigner;
        }

        /// <summary>
        /// Returns null rather than an empty collection when the control has no ControlDesigner or
        /// that designer offers no action lists.
        /// </summary>
        public DesignerActionListCollection GetActionLists(Control c)
        {
            ControlDesigner designer = _designers[c] as ControlDesigner;
            if ((designer != null) && (designer.ActionLists != null) && (designer.ActionLists.Count > 0))
                return designer.ActionLists;
            else
                return null;
        }

        #region IContainer Members

        /// <summary>
        /// Adding and removing are ignored, so the container keeps reporting just the main
        /// component.
        /// </summary>
        void IContainer.Add(IComponent component, string name)
        {
        }

        void IContainer.Add(IComponent component)
        {
        }

        ComponentCollection IContainer.Components
        {
            get { return _components; }
        }

        void IContainer.Remove(IComponent component)
        {
        }

        /// <summary>
        /// Disposal through the IDisposable interface does nothing here.
        /// </summary>
        void IDisposable.Dispose()
        {
        }

        #endregion IContainer Members

        #region IDesignerHost Members

        /// <summary>
        /// Only the host members the grid and designers use are implemented; the others throw
        /// NotSupportedException.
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

        IComponent IDesignerHost.CreateComponent(Type componentType, string name)
        {
            throw new NotSupportedException();
        }

        IComponent IDesignerHost.CreateComponent(Type componentType)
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
        /// Used by the three filter methods; returns null for a component without a registered
        /// designer.
        /// </summary>
        IDesigner IDesignerHost.GetDesigner(IComponent component)
        {
            return _designers[component] as IDesigner;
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
        /// Reports the host itself as the root component, not the main component held in
        /// _components.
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

        #endregion IDesignerHost Members

        #region IServiceContainer Members

        /// <summary>
        /// Services cannot be added or removed; GetService answers from its fixed list.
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

        #endregion IServiceContainer Members

        #region IServiceProvider Members

        /// <summary>
        /// Every service is answered by this object except the DravoTec host service, which comes
        /// from the config store; it is null when the store does not implement that interface.
        /// Unknown types also return null, so callers fall back to their defaults.
        /// </summary>
        object IServiceProvider.GetService(Type serviceType)
        {
            if (serviceType == typeof(IDesignerHost))
                return this;
            if (serviceType == typeof(ITypeDescriptorFilterService))
                return this;
            if (serviceType == typeof(ITypeResolutionService))
                return this;
            if (serviceType == typeof(IComponentChangeService))
                return this;
            if (serviceType == typeof(ISelectionService))
                return this;
            if (serviceType == typeof(IUIService))
                return this;
            if (serviceType == typeof(ISFXDesignerHostService))
                return _hostSvc;

            return null;
        }

        #endregion IServiceProvider Members

        #region ITypeDescriptorFilterService Members

        /// <summary>
        /// Runs the designer's pre- and post-filter steps in place on the dictionary and returns
        /// true only when a designer is registered for the component.
        /// </summary>
        public bool FilterAttributes(IComponent c, IDictionary attributes)
        {
            IDesigner dsgr = ((IDesignerHost)this).GetDesigner(c);
            IDesignerFilter filter = dsgr as IDesignerFilter;
            if (filter != null)
            {
                filter.PreFilterAttributes(attributes);
                filter.PostFilterAttributes(attributes);
            }
            return dsgr != null;
        }

        public bool FilterEvents(IComponent c, IDictionary events)
        {
            IDesigner dsgr = ((IDesignerHost)this).GetDesigner(c);
            IDesignerFilter filter = dsgr as IDesignerFilter;
            if (filter != null)
            {
                filter.PreFilterEvents(events);
                filter.PostFilterEvents(events);
            }
            return dsgr != null;
        }

        public bool FilterProperties(IComponent c, IDictionary properties)
        {
            IDesigner dsgr = ((IDesignerHost)this).GetDesigner(c);
            IDesignerFilter filter = dsgr as IDesignerFilter;

            // Hiding applies only when the component's designer is an IDesignerFilter; otherwise
            // the dictionary reaches Bind unchanged.
            if (filter != null)
            {
                filter.PreFilterProperties(properties);

                filter.PostFilterProperties(properties);

                // Names are gathered first and removed after the loop, since removing entries from
                // a dictionary while enumerating its Values would invalidate the enumerator.
                StringCollection toRemove = new StringCollection();
                if (properties != null)
                {
                    foreach (PropertyDescriptor pr in properties.Values)
                    {
                        // For example, a property in the "Layout" category is dropped unless its
                        // name was added to _Include, while a property in any unlisted category
                        // stays.
                        if ((_ComponentCategories.Contains(pr.Category)) 
                            && (!_Include.Contains(pr.Name)))
                        {
                            toRemove.Add(pr.Name);
                        }
                    }

                    // Every fixed name is queued whether or not the dictionary holds it.
                    foreach (string str in _ControlCategories)
                    {
                        toRemove.Add(str);
                    }

                    foreach (string prName in toRemove)
                    {
                        properties.Remove(prName);
                    }

                }

            }

            // Bind receives the dictionary on every call, including when no designer exists or
            // properties is null.
            _configStore.Bind(c, properties);

            return dsgr != null;
        }
        #endregion ITypeDescriptorFilterService Members

        #region ITypeResolutionService Members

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
        /// Resolves a possibly assembly-qualified name by splitting at the first comma, searching
        /// the registered assemblies, and finally falling back to Type.GetType with the rebuilt
        /// name.
        /// </summary>
        Type ITypeResolutionService.GetType(string name, bool throwOnError, bool ignoreCase)
        {
            Type result;

            // For example, "Ns.Gauge, SomeLib" splits into typeName "Ns.Gauge" and, after
            // trimming, assemblyName "SomeLib".
            int index = name.IndexOf(',');
            if (index != -1)
            {
                string typeName = name.Substring(0, index);
                string assemblyName = name.Substring(index + 1).Trim();

                // DravoTec names are completed with Culture and PublicKeyToken so that a partial
                // name such as "DravoTec.WinForms, Version=..." can match an assembly's full name.
                // The comparison is character by character, so the spacing after each comma has to
                // match the FullName format.
                if (assemblyName.StartsWith("DravoTec"))
                {
                    if (!assemblyName.Contains("Culture"))
                    {
                        assemblyName += ", Culture=neutral";
                    }

                    if (!assemblyName.Contains("PublicKeyToken"))
                    {
                        assemblyName += ", PublicKeyToken=a1878e2052c08dce";
                    }
                }

                // The rebuilt name has no space after the first comma and carries any added
                // Culture and PublicKeyToken parts into the Type.GetType fallback.
                name = typeName + "," + assemblyName;

                foreach (Assembly assembly in _Assemblies)
                {
                    // Only an assembly whose FullName equals the completed name exactly is
                    // searched, so a bare name such as "SomeLib" never matches here and resolution
                    // falls through to Type.GetType.
                    if ((assembly != null) && (assembly.FullName == assemblyName))
                    {
                        // throwOnError is not passed to these lookups; only the final Type.GetType
                        // call can throw.
                        result = assembly.GetType(typeName, false, ignoreCase);
                        if (result != null)
                        {
                            return result;
                        }
                    }
                }

            }
            else
            {
                // An unqualified name is tried in each registered assembly in insertion order, and
                // the first match is returned.
                foreach (Assembly assembly in _Assemblies)
                {
                    if (assembly != null)
                    {
                        result = assembly.GetType(name, false, ignoreCase);
                        if (result != null)
                        {
                            return result;
                        }
                    }
                }
            }

            return Type.GetType(name, throwOnError, ignoreCase);
        }

        Type ITypeResolutionService.GetType(string name, bool throwOnError)
        {
            // Both shorter overloads forward with case-sensitive matching.
            return ((ITypeResolutionService)this).GetType(name, throwOnError, false);
        }

        Type ITypeResolutionService.GetType(string name)
        {
            return ((ITypeResolutionService)this).GetType(name, false, false);
        }

        /// <summary>
        /// Referenced assemblies are not recorded; only AddAssembly extends the search list.
        /// </summary>
        void ITypeResolutionService.ReferenceAssembly(AssemblyName name)
        {
        }

        #endregion ITypeResolutionService Members

        #region IComponentChangeService Members

        /// <summary>
        /// Only ComponentChanged keeps its handlers; subscriptions to the other change events are
        /// accepted and dropped.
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

        event ComponentChangedEventHandler IComponentChangeService.ComponentChanged
        {
            add { _componentChanged += value; }
            remove { _componentChanged -= value; }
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
        /// Designers report changes here; nothing happens unless the config store reports changes.
        /// </summary>
        void IComponentChangeService.OnComponentChanged(object component, MemberDescriptor member, object oldValue, object newValue)
        {
            if (!_configStore.HasChanges())
                return;
            // Subscribers hear designer-reported changes only when the member or either value is
            // null; other changes skip the event but still reach BaseInfo.
            if ((member == null) || (oldValue == null) || (newValue == null))
            {
                OnComponentChanged(component, member, oldValue, newValue);
            }

            // BaseInfo decides whether the change affects other displayed values, and a true
            // result repaints the grid.
            if (_BaseInfo.OnComponentChanged(member, oldValue, newValue))
                _propertyGrid.Refresh();
        }

        void IComponentChangeService.OnComponentChanging(object component, MemberDescriptor member)
        {
        }

        #endregion IComponentChangeService Members

        #region ISelectionService Members

        /// <summary>
        /// Compares by reference against the grid's selected objects.
        /// </summary>
        bool ISelectionService.GetComponentSelected(object component)
        {
            foreach (object c in _propertyGrid.SelectedObjects)
            {
                if (component == c)
                    return true;
            }
            return false;
        }

        ICollection ISelectionService.GetSelectedComponents()
        {
            return _propertyGrid.SelectedObjects;
        }

        /// <summary>
        /// Reads the first of the grid's selected objects.
        /// </summary>
        object ISelectionService.PrimarySelection
        {
            get { return _propertyGrid.SelectedObjects[0]; }
        }

        /// <summary>
        /// Selection events are not supported; adding or removing a handler throws.
        /// </summary>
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

        int ISelectionService.SelectionCount
        {
            get { return _propertyGrid.SelectedObjects.Length; }
        }

        /// <summary>
        /// Only the first component in the collection is used and the selection type is ignored;
        /// selecting the component already current returns early, so the store does not reload it.
        /// </summary>
        void ISelectionService.SetSelectedComponents(ICollection components, SelectionTypes selectionType)
        {
            object[] ar = new object[components.Count];
            components.CopyTo(ar, 0);
            if (ar[0] == _selectedComponent)
                return;

            SelectComponent(ar[0] as IComponent);
        }

        /// <summary>
        /// Defaults to a click selection.
        /// </summary>
        void ISelectionService.SetSelectedComponents(ICollection components)
        {
            ((ISelectionService)this).SetSelectedComponents(components, SelectionTypes.Click);
        }

        #endregion ISelectionService Members

        #region IUIService Members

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
        /// Shows the form modally without passing an owner window.
        /// </summary>
        DialogResult IUIService.ShowDialog(Form form)
        {
            return form.ShowDialog();
        }

        /// <summary>
        /// The exception's message is shown as the text and the given message as the caption.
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

        #endregion IUIService Members
    }

    /// <summary>
    /// Reports that standard values are supported, while GetStandardValues returns null instead of
    /// a collection of values.
    /// </summary>
    internal class NoStandardValuesConverter : TypeConverter
    {
        public override bool GetStandardValuesSupported(ITypeDescriptorContext context)
        {
            return (true);
        }

        public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
        {
            return null;
        }
    }
}
