/*
 * Hosts the framework's design-time binding picker inside a gauge property drop-down and reaches
 * that picker only through reflection. BindingPickerBase hides two ways of driving it.
 * DesignBindingPickerAdapter uses a constructor that takes a context and two flags, plus Start,
 * SelectedItem and End. DefaultBindingPicker uses the parameterless constructor, an eight-argument
 * Pick and a private selectedItem field. EditorServiceProvider sits between the picker and the
 * real service provider and hands out its own IWindowsFormsEditorService, so the picker's
 * CloseDropDown call returns as an event that lets the drop-down read the choice and close itself.
 * GaugeTypeDescriptorContext makes the picker see the gauge's root component as the edited
 * instance.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Data;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;
using System.Windows.Forms.Design;

/// <summary>
/// An editor for the DataBinding functions of a gauge.
/// </summary>
internal partial class DataBindingDropDown : UserControl
{
    /// <summary>
    /// Background colour of the legend area, painted in panelLegend_Paint.
    /// </summary>
    private readonly static Color COLOR = SystemColors.Info;

    #region Fields (7) 

    /// <summary>
    /// This is the service that closes the whole drop-down; the picker is handed the wrapper
    /// service from EditorServiceProvider instead.
    /// </summary>
    private readonly IWindowsFormsEditorService _editorService;
    /// <summary>
    /// Chosen once in the constructor from the runtime version tag: 0 selects
    /// DesignBindingPickerAdapter, and any other value selects DefaultBindingPicker.
    /// </summary>
    private readonly BindingPickerBase _picker;
    private readonly DravoTec.Designer.Gauge.Services.IBaseGaugeCoreService _service;
    private string _labelString;
    /// <summary>
    /// Stays null until the picker signals a close, and is also null when the picker reports no
    /// selection.
    /// </summary>
    private DesignBindingWrapper _result;
    private Panel panelLegend;
    private Panel panelAddDataSource;
    private Panel panelTree;
    /// <summary>
    /// When false, SetLabel still stores and repaints the text but no longer resizes the control to
    /// fit it.
    /// </summary>
    private bool _showLegend = true;
    private System.ComponentModel.IContainer components = null;

    #endregion Fields 

    public bool GetShowLegend()
    {
        return _showLegend;
    }

    public void SetShowLegend(bool value)
    {
        _showLegend = value;
    }

    /// <summary>
    /// Clean up any resources being used.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
        if (disposing && components != null)
            components.Dispose();
        base.Dispose(disposing);
    }

    #region Nested Types (3) 

    /// <summary>
    /// Thrown by DropDownEditorService.DropDownControl when its provider is in NoDropDown mode.
    /// </summary>
    internal class DropDownNotSupportedException : Exception
    {
        public DropDownNotSupportedException() : base("This is a hack exception.")
        {
        }
    }

    /// <summary>
    /// Context that reports the gauge's root component as its instance.
    /// </summary>
    private class GaugeTypeDescriptorContext : ITypeDescriptorContext
    {
        private readonly ITypeDescriptorContext _context;
        private readonly DravoTec.Designer.Gauge.Services.IBaseGaugeCoreService _service;

        /// <summary>
        /// Looks up the gauge core service once, through a DesignSite built on the original
        /// context's instance; the Container and Instance getters below depend on that service.
        /// </summary>
        public GaugeTypeDescriptorContext(ITypeDescriptorContext context)
        {
            _context = context;
            DesignSite site = new DesignSite(_context.Instance);
            _service = (DravoTec.Designer.Gauge.Services.IBaseGaugeCoreService)site.GetService(typeof(DravoTec.Designer.Gauge.Services.IBaseGaugeCoreService));
        }

        IContainer ITypeDescriptorContext.Container
        {
            // The container comes from the root component's site, not from the wrapped context.
            get { return _service.RootComponent.Site.Container; }
        }

        object ITypeDescriptorContext.Instance
        {
            get { return _service.RootComponent; }
        }

        PropertyDescriptor ITypeDescriptorContext.PropertyDescriptor
        {
            // Reports no property descriptor, so consumers get no single property to work with.
            get { return null; }
        }

        void ITypeDescriptorContext.OnComponentChanged()
        {
            // Change notifications and service lookups still go to the wrapped context, so only
            // the reported instance and container differ from it.
            _context.OnComponentChanged();
        }

        bool ITypeDescriptorContext.OnComponentChanging()
        {
            return _context.OnComponentChanging();
        }

        object IServiceProvider.GetService(Type serviceType)
        {
            return ((IServiceProvider)_context).GetService(serviceType);
        }
    }

    /// <summary>
    /// Default lets the picker's DropDownControl call return quietly, while NoDropDown makes that
    /// call throw.
    /// </summary>
    internal enum PickerMode
    {
        Default = 0,
        NoDropDown = 1
    }

    /// <summary>
    /// An <see cref="IServiceProvider"/> wrapper that may be passed to the
    /// DataBindPicker in Start() or the ServiceProvider.
    /// </summary>
    internal class EditorServiceProvider : IServiceProvider
    {
        #region Fields (4) 

        /// <summary>
        /// Answers every service request except IWindowsFormsEditorService.
        /// </summary>
        private readonly IServiceProvider _serviceProvider;
        protected readonly PickerMode mode;
        /// <summary>
        /// Holds the combined delegate of the close handlers, which AddChangedHandler and
        /// RemoveChangedHandler add to and remove from.
        /// </summary>
        private EventHandler changed;
        #endregion Fields 

        #region Constructors (2) 

        public EditorServiceProvider(IServiceProvider serviceProvider) : this(serviceProvider, PickerMode.Default) { }

        public EditorServiceProvider(IServiceProvider serviceProvider, PickerMode type)
        {
            _serviceProvider = serviceProvider;
            mode = type;
        }

        #endregion Constructors 

        #region Events (1) 

        public void AddChangedHandler(EventHandler value)
        {
            changed += value;
        }

        public void RemoveChangedHandler(EventHandler value)
        {
            changed -= value;
        }

        #endregion Events 

        #region Methods (2) 

        private void OnChanged(EventArgs e)
        {
            if (changed != null)
                changed(this, e);
        }
        object IServiceProvider.GetService(Type serviceType)
        {
            // A fresh DropDownEditorService is returned for each request, but each one points back
            // to this provider, so all of them share its handlers and mode.
            if (serviceType == typeof(IWindowsFormsEditorService))
                return new DropDownEditorService(this);
            
            return _serviceProvider.GetService(serviceType);
        }

        #endregion Methods 

        #region Nested Types (1) 


        private class DropDownEditorService : IWindowsFormsEditorService
        {
            #region Fields (1) 

            private readonly EditorServiceProvider nullProvider;

            #endregion Fields 

            #region Constructors (1) 

            public DropDownEditorService(EditorServiceProvider nullProvider)
            {
                this.nullProvider = nullProvider;
            }

            #endregion Constructors 

            #region Methods (3) 

            void IWindowsFormsEditorService.CloseDropDown()
            {
                // The picker's CloseDropDown is its signal that a choice was made. It raises this
                // provider's handlers, which the drop-down uses to read the selection and close.
                nullProvider.OnChanged(EventArgs.Empty);
            }
            void IWindowsFormsEditorService.DropDownControl(Control control)
            {
                // Nothing is shown in Default mode, because the picker's control is already placed
                // in the drop-down panel.
                if (nullProvider.mode == PickerMode.NoDropDown)
                    throw new DropDownNotSupportedException();
            }

            DialogResult IWindowsFormsEditorService.ShowDialog(Form form)
            {
                // Dialogs are never supported through this service.
                throw new NotSupportedException();
            }

            #endregion Methods 
        }
        #endregion Nested Types 
    }

    /// <summary>
    /// This is the base for both DataBindPickers.
    /// </summary>
    internal abstract class BindingPickerBase
    {
        #region Methods (4) 

        /// <summary>
        /// Expected call order: GetControl to host the picker, then Pick to start it with the
        /// current binding, then, once the picker signals a close, GetSelectedItem followed by
        /// Finish.
        /// </summary>
        public abstract void Pick(ITypeDescriptorContext context, IServiceProvider serviceProvider, DesignBindingWrapper value);
	
        #region Properties (3) 
        
        public abstract Control GetControl();

        public abstract DesignBindingWrapper GetSelectedItem();

        /// <summary>
        /// Looks the picker type up by full name in the assembly returned by
        /// DesignerUtilities.GetAssembly(). Assembly.GetType returns null when the name is absent,
        /// and the constructors below then fail on that null.
        /// </summary>
        protected static Type GetPickerType()
        {
            return DesignerUtilities.GetAssembly().GetType("System.Windows.Forms.Design.DesignBindingPicker");
        }

        /// <summary>
        /// The base provider uses Default mode, in which DropDownControl returns without doing
        /// anything.
        /// </summary>
        public virtual EditorServiceProvider CreateServiceProvider(IServiceProvider serviceProvider)
        {
            return new EditorServiceProvider(serviceProvider);
        }

        #endregion Properties 

        public virtual void Finish()
        {
        }

        protected BindingPickerBase()
        {
        }
        #endregion Methods 
    }

    /// <summary>
    /// Winforms based version.
    /// </summary>
    internal class DesignBindingPickerAdapter : BindingPickerBase
    {
        #region Fields (1) 

        private readonly object _picker;
        
        #endregion Fields 

        #region Constructors (1) 

        /// <summary>
        /// Binds to the constructor that takes (ITypeDescriptorContext, bool, bool) and forwards
        /// both flags unchanged; the drop-down passes true and false.
        /// </summary>
        public DesignBindingPickerAdapter(ITypeDescriptorContext context, bool flag, bool flag2)
        {
            Type pickerType = BindingPickerBase.GetPickerType();
            ConstructorInfo  pickerConstructor = pickerType.GetConstructor(new Type[] { typeof(ITypeDescriptorContext), typeof(bool), typeof(bool) });
            _picker = pickerConstructor.Invoke(new object[] { context, flag, flag2 });

            // The border is removed only when the picker control is a TreeView; any other control
            // keeps its own border.
            SetBorderStyle(BorderStyle.None);
        }

        #endregion Constructors 

        #region Methods (3) 

		
        void SetBorderStyle(BorderStyle border)
        {
            Control ctrl = GetControl();
            if (ctrl is TreeView)
            {
                TreeView treeView = (TreeView)ctrl;
                treeView.BorderStyle = border;
            }
        }
        
        public override void Pick(ITypeDescriptorContext context, IServiceProvider serviceProvider, DesignBindingWrapper value)
        {
            // When serviceProvider is an EditorServiceProvider, this is its DropDownEditorService,
            // so the picker's later CloseDropDown reaches the drop-down's handler.
            IWindowsFormsEditorService editorService = (IWindowsFormsEditorService)serviceProvider.GetService(typeof(IWindowsFormsEditorService));
            MethodInfo startMethodInfo = _picker.GetType().GetMethod("Start");
            // Start receives the context, the wrapped editor service, null and the unwrapped
            // current binding. Value must not be null here, since GetBinding is called on it.
            startMethodInfo.Invoke(
                _picker, 
                new object[] {context, editorService, null, value.GetBinding() }
            );
        }
        #region Properties (3) 
        

        public override Control GetControl()
        {
            return (_picker as Control);
        }

        public override DesignBindingWrapper GetSelectedItem()
        {
            // Reads the public SelectedItem property; a null selection yields null rather than an
            // empty wrapper.
            PropertyInfo pi = _picker.GetType().GetProperty("SelectedItem");
            object ret = pi.GetValue(_picker, new object[0]);
            if (ret != null)
                return new DesignBindingWrapper(ret);
            return null;
        }

        #endregion Properties 

        public override void Finish()
        {
            // End is invoked with no arguments, after the selection has been read.
            MethodInfo mi = _picker.GetType().GetMethod("End");
            mi.Invoke(_picker, new object[0]);
        }
        #endregion Methods 
    }
    
    /// <summary>
    /// WebForms based version...
    /// </summary>
    internal class DefaultBindingPicker : BindingPickerBase
    {
        #region Fields (1) 

        private readonly object _picker;
        
        #endregion Fields 

        #region Constructors (1) 

        public DefaultBindingPicker()
        {
            Type pickerType = BindingPickerBase.GetPickerType();

            // Binds to the picker's parameterless constructor.
            ConstructorInfo pickerConstructor = pickerType.GetConstructor(new Type[] { } );
            _picker = pickerConstructor.Invoke(new object[] { });
        }

        #endregion Constructors 

        #region Methods (3) 

        #region Properties (3) 

        public override Control GetControl()
        {
            return (_picker as Control);
        }

        public override EditorServiceProvider CreateServiceProvider(IServiceProvider serviceProvider)
        {
            // NoDropDown mode makes the picker's DropDownControl request throw
            // DropDownNotSupportedException.
            return new EditorServiceProvider(serviceProvider, PickerMode.NoDropDown);
        }
        
        public override void Pick(ITypeDescriptorContext context, IServiceProvider serviceProvider, DesignBindingWrapper value)
        {
            // Passes true for bAllowParams and bAllowDataset, false for selectListMembers, null for the
            // object and an empty string.
            Pick(context, serviceProvider, true, true, false, null, String.Empty, value);
        }
        
        private void Pick(ITypeDescriptorContext context, IServiceProvider serviceProvider, bool bAllowParams, bool bAllowDataset, bool selectListMembers, object obj, string str, DesignBindingWrapper value)
        {
            MethodInfo mi = _picker.GetType().GetMethod("Pick");
            // Every exception from the reflected call is swallowed. If the picker requests
            // DropDownControl, the NoDropDown exception arrives here wrapped in
            // TargetInvocationException and just ends the call, which leaves the picker control
            // hosted in the panel.
            try
            {
                // A null wrapper is passed as a null binding.
                mi.Invoke(_picker, new object[] { 
                    context, 
                    serviceProvider, 
                    bAllowParams, 
                    bAllowDataset, 
                    selectListMembers, 
                    obj, 
                    str, 
                    value == null ? null : value.GetBinding() 
                });
            } catch
            {
            }
        }

        public override DesignBindingWrapper GetSelectedItem()
        {
            try 
            {
                // Reads the non-public instance field selectedItem. A missing field or any other
                // reflection failure yields null, the same result as no selection.
                FieldInfo fi = _picker.GetType().GetField("selectedItem", BindingFlags.Instance | BindingFlags.NonPublic);
                object ret = fi.GetValue(_picker);
                if (ret != null)
                    return new DesignBindingWrapper(ret);
            } catch { }
            return null;
        }

        #endregion Properties 
        #endregion Methods 
    }

    #endregion Nested Types 
}
