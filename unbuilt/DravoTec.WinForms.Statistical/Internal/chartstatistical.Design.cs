/*
 * Design-time support that lets a linked extension component pick a chart from the same form in
 * the property grid. DropDownEditor wraps the edited component in a DropDownEditorControl, fills
 * its list box with the Chart components of the component's site container, shows it through
 * IWindowsFormsEditorService and returns the chosen item. LinkedExtensionDesigner swaps in its own
 * Chart property, which reads and writes the component's chart through ILinkedExtension, trims the
 * other grid properties, refreshes the chart designer's action list and drops the link when the
 * extension or its chart is removed. CreateComponentsCore builds a new chart and extension pair,
 * links them and adds both to the designer container. PopulateListControl must run before the
 * drop-down is shown, because it stores the editor service and wires the handler that closes it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Reflection;
using System.Windows.Forms.Design;
using System.Drawing.Design;
using System.Windows.Forms;




namespace DravoTec.WinForms.Internal
{
    // DropDown editor requires a control
    internal sealed class DropDownEditorControl : System.Windows.Forms.Control
    {
        // Private Members
        private object m_CurrentObject;
        /// <summary>
        /// Holds the Chart components found in the container, unsorted so their order follows the
        /// container.
        /// </summary>
        private System.Windows.Forms.ListBox m_ListBox;
        /// <summary>
        /// Stays null until PopulateListControl succeeds; while null, a selection change does not
        /// close the drop-down.
        /// </summary>
        private IWindowsFormsEditorService m_EditorService;
        /// <summary>
        /// The component being edited; its Site and Site.Container are dereferenced without checks
        /// in PopulateListControl, so it must be sited.
        /// </summary>
        private System.ComponentModel.IComponent m_ParentComponent;

        // Constructor
        public DropDownEditorControl(System.ComponentModel.IComponent parentComponent)
        {
            // Create the listbox to get displayed in the property editor DropDownControl
            m_ListBox = new System.Windows.Forms.ListBox();

            // Make the listbox a child of the DropDownEditorControl.
            m_ListBox.Parent = this;
            m_ParentComponent = parentComponent;
            this.InitializeControl();
        }

        // Private helper methods
        private void InitializeControl()
        {
            // 
            // m_ListBox
            // 

            m_ListBox.Visible = true;	// Needs to be made Visible
            m_ListBox.Dock = System.Windows.Forms.DockStyle.Fill;	// Gets the default dock style of Fill
            m_ListBox.IntegralHeight = false;	// Needs to be false so the bottom does not get clipped. The height of the ListBox will match the required height
            m_ListBox.BorderStyle = System.Windows.Forms.BorderStyle.None;	// Needs to be None
            m_ListBox.Sorted = false;		// The order of the list box needs to match the order of the charts in the parent Windows Form
        }

        internal bool PopulateListControl(System.ComponentModel.ITypeDescriptorContext context,
            IWindowsFormsEditorService edSvcArg,
            object objValue)
        {
            System.Windows.Forms.ListBox.ObjectCollection listBoxItems = m_ListBox.Items;
            IContainer formContainer = m_ParentComponent.Site.Container;
            ComponentCollection formContainerCollection = formContainer.Components;
            int index = 0;
            // A component whose type has Chart's full name but fails the "is Chart" test is a
            // different Type with the same name, such as one loaded from another assembly; it is
            // not listed but sets isChart so the warning says a chart exists but cannot be
            // attached.
            string s = typeof(Chart).FullName;
            bool isChart = false;

            foreach (object cmp in formContainerCollection)
            {
                if (cmp is Chart)
                    listBoxItems.Add(cmp);
                else if (cmp.GetType().FullName == s)
                    isChart = true;
            }

            // Select the current chart, if it is in the list.
            index = -1;
            m_CurrentObject = objValue;

            // Reference search for the current value: with three charts and objValue the second,
            // index ends at 1; the placeholder string "Select a Chart" matches nothing and leaves
            // -1, so no row is selected.
            int position = 0;
            foreach (object item in listBoxItems)
            {
                if (item == m_CurrentObject)
                    index = position;
                position++;
            }

            // Set before the handler is attached below, so this initial selection does not close
            // the drop-down.
            m_ListBox.SelectedIndex = index;

            // With no charts, a warning is shown and false tells EditValue to skip showing the
            // drop-down.
            if (m_ListBox.Items.Count == 0)
            {
                LinkedExtensionDesigner.ShowMessage(isChart);
                return false;
            }

            m_EditorService = edSvcArg;

            // EditValue creates a new control for each edit, so the handler is attached once per
            // control.
            m_ListBox.SelectedIndexChanged += new System.EventHandler(this.OnSelectedIndexChanged);
            return true;
        }

        /// <summary>
        /// With no selection, returns the value passed to PopulateListControl, leaving the property
        /// unchanged; otherwise returns the selected chart.
        /// </summary>
        internal object GetObject(System.ComponentModel.ITypeDescriptorContext context, object objOldValue)
        {
            object returnValue = objOldValue;

            if (m_ListBox.SelectedIndex == -1)
                returnValue = m_CurrentObject;
            else
                returnValue = m_ListBox.SelectedItem;

            return returnValue;
        }

        /// <summary>
        /// Closing the drop-down lets the blocking DropDownControl call in EditValue return.
        /// </summary>
        internal void OnSelectedIndexChanged(object sender, System.EventArgs e)
        {
            if (m_EditorService != null)
                m_EditorService.CloseDropDown();
        }
    }

    // DropDownEditor
    public sealed class DropDownEditor : UITypeEditor
    {
        /// <summary>
        /// Returns the value unchanged unless context, its Instance, provider and the editor
        /// service are all present; Instance must be an IComponent or the cast throws.
        /// </summary>
        public override object EditValue(ITypeDescriptorContext context,
            IServiceProvider provider,
            object value)
        {
            if (context != null && context.Instance != null && provider != null)
            {
                IWindowsFormsEditorService service = (IWindowsFormsEditorService)provider.GetService(typeof(IWindowsFormsEditorService));
                if (service != null)
                {
                    DropDownEditorControl myControl = new DropDownEditorControl((System.ComponentModel.IComponent)context.Instance);
                    if (myControl.PopulateListControl(context, service, value) == true)
                    {
                        // Fixed 80-pixel height; the list box fills it because it is docked to
                        // Fill.
                        myControl.Height = 80;
                        myControl.Visible = true;
                        // Blocks until the drop-down closes, by a selection or by the user
                        // clicking away, then reads the result.
                        service.DropDownControl(myControl);
                        value = myControl.GetObject(context, value);
                    }
                    // Disposed whether or not the list was shown.
                    myControl.Dispose();
                }
            }

            return value;
        }

        /// <summary>
        /// Offers the drop-down only when there is an instance to edit; otherwise the base style
        /// applies.
        /// </summary>
        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
        {
            if ((context != null) && (context.Instance != null))
                return System.Drawing.Design.UITypeEditorEditStyle.DropDown;
            return base.GetEditStyle(context);
        }
    }


    public class LinkedExtensionDesigner : System.ComponentModel.Design.ComponentDesigner
    {
        #region Member Variables

        private const string c_MessageTitleText = "Chart";
        /// <summary>
        /// Placeholder returned by Chart when nothing is linked; as the DefaultValue it also counts
        /// as the unchanged state in the grid.
        /// </summary>
        private const string c_NoChartExistingText = "Select a Chart";
        private IComponent m_ParentComponent = null;
        /// <summary>
        /// When false, PreFilterProperties only swaps in the designer's Chart property and leaves
        /// the rest as they are.
        /// </summary>
        internal bool showProperties = true;

        #endregion

        // Public Methods
        public LinkedExtensionDesigner()
        {
            // Nothing to do here.
        }

        /// <summary>
        /// Descriptors for Name, DynamicProperties, ID and EnableViewState are captured before a
        /// possible Clear and put back afterwards, so an unlinked extension shows only those plus
        /// Chart; names absent from the dictionary give null entries that are skipped.
        /// </summary>
        protected override void PreFilterProperties(IDictionary properties)
        {
            base.PreFilterProperties(properties);

            PropertyDescriptor[] properties_to_keep = null;
            if (showProperties)
            {
                properties_to_keep = new PropertyDescriptor[]{
					(PropertyDescriptor)properties["Name"],
					(PropertyDescriptor)properties["DynamicProperties"],
					(PropertyDescriptor)properties["ID"],
					(PropertyDescriptor)properties["EnableViewState"]
				};
                ILinkedExtension p = m_ParentComponent as ILinkedExtension;
                if (p == null || p.Chart == null)
                    properties.Clear();
            }
            else
            {
                // Replaces the component's own Chart descriptor with the designer's object-typed
                // one, which uses DropDownEditor.
                properties["Chart"] = TypeDescriptor.GetProperties(this).Find("Chart", false);
                return;
            }

            // this is a shortcut for an user-friendly Chart property
            properties["Chart"] = TypeDescriptor.GetProperties(this).Find("Chart", false);

            if (properties_to_keep != null)
                foreach (PropertyDescriptor p1 in properties_to_keep)
                    if (p1 != null)
                        properties[p1.Name] = p1;
        }

        public override void Initialize(System.ComponentModel.IComponent component)
        {
            base.Initialize(component);
            // Attach to Component Removing
            IComponentChangeService changeSvc = (IComponentChangeService)
            GetService(typeof(IComponentChangeService));
            if (changeSvc != null)
            {
                // Watching removals lets m_ParentChanged drop the chart link when the extension or
                // its chart is deleted.
                changeSvc.ComponentRemoving += new ComponentEventHandler(m_ParentChanged);
            }
            m_ParentComponent = component;
        }

        // Delegate handler for ComponentRemoving notification
        private void m_ParentChanged(object sender, ComponentEventArgs ce)
        {
            // Removing either the extension or its chart detaches the chart. The handler is
            // unsubscribed only when the extension itself is removed.
            if (ce.Component == m_ParentComponent || ce.Component == this.Chart)
            {
                // Null is not a string, so the setter stores null as the chart and UpdateDesigner
                // finds no chart to refresh.
                this.Chart = null;
                IComponentChangeService changeSvc = (IComponentChangeService)this.GetService(typeof(IComponentChangeService));
                // A new delegate for the same target and method compares equal, so this removes
                // the subscription made in Initialize.
                if (changeSvc != null && ce.Component == m_ParentComponent)
                    changeSvc.ComponentRemoving -= new ComponentEventHandler(m_ParentChanged);
            }
        }

        [
        DefaultValue(c_NoChartExistingText),
        Editor(typeof(DropDownEditor), typeof(System.Drawing.Design.UITypeEditor))
        ]
        public object Chart
        {
            // Typed as object so the placeholder string can stand in when no chart is linked.
            get
            {
                ILinkedExtension p = m_ParentComponent as ILinkedExtension;
                Chart _chart = (p != null) ? p.Chart : null;
                if (_chart != null)
                    return _chart;
                return c_NoChartExistingText;
            }
            set
            {
                ILinkedExtension p = m_ParentComponent as ILinkedExtension;
                if (p != null)
                {
                    System.ComponentModel.Design.IComponentChangeService changeService = null;
                    changeService = (System.ComponentModel.Design.IComponentChangeService)m_ParentComponent.Site.GetService(typeof(System.ComponentModel.Design.IComponentChangeService));

                    // The placeholder string means detach; UpdateDesigner runs before clearing so
                    // the old chart's designer refreshes, while in the other branch it runs after
                    // assigning so the new chart's designer refreshes.
                    if (value is string)
                    {
                        UpdateDesigner();
                        p.Chart = null;
                    } // if
                    else
                    {
                        // Any value that is not a Chart becomes null through the "as" cast.
                        p.Chart = value as Chart;
                        UpdateDesigner();
                    } // else

                    // Reports the change so the designer records it, then Refresh makes the grid
                    // query properties again, rerunning PreFilterProperties with the new link.
                    if (changeService != null)
                        changeService.OnComponentChanged(m_ParentComponent, null, null, null);
                    TypeDescriptor.Refresh(m_ParentComponent);
                } // if
                else
                {
                    // The edited component does not implement ILinkedExtension, so nothing is
                    // stored.
                    ShowMessage(true);
                } // else
            }
        }

        /// <summary>
        /// Calls RefreshActionList on the linked chart's designer by reflection; the chart must be
        /// sited, and InvokeMember throws if the designer has no such member.
        /// </summary>
        private void UpdateDesigner()
        {
            ILinkedExtension p = m_ParentComponent as ILinkedExtension;
            if (p != null)
            {
                Chart c = p.Chart;
                if (c != null)
                {
                    IDesignerHost host = c.Site.GetService(typeof(IDesignerHost)) as IDesignerHost;
                    if (host != null)
                    {
                        IComponent comp = c as IComponent;
                        System.ComponentModel.Design.IDesigner designer = host.GetDesigner(comp);
                        if (designer != null)
                            designer.GetType().InvokeMember("RefreshActionList", BindingFlags.InvokeMethod, null, designer, new object[] { });
                    }
                }
            }
        }

        /// <summary>
        /// True picks the chart-found-but-not-attachable text, false the no-chart text.
        /// </summary>
        internal static void ShowMessage(bool b)
        {
            if (b)
            {
                MessageBox.Show("A chart was found in your form but the extension can not attach to it.\n" +
                    "Please close the project, re-open it and set the Chart property for this extension using the Property Editor.",
                    "Warning ...", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
            }
            else
            {
                MessageBox.Show("No chart was found in your form.\n" +
                    "Please drop a Chart from the Toolbox in order to use this extension at design-time.", "Warning ...", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
            }
        }


        /// <summary>
        /// Both types are resolved through the type resolution service when present, built with
        /// parameterless constructors, linked through the extension's Chart property and added to
        /// the container chart first; failures while referencing assemblies, including loading the
        /// ".Adornments" assembly, are ignored.
        /// </summary>
        public static System.ComponentModel.IComponent[] CreateComponentsCore(System.ComponentModel.Design.IDesignerHost host, Type extensionType)
        {
            System.ComponentModel.IComponent chart, extension;
            ITypeResolutionService typeSvc = (ITypeResolutionService)host.GetService(typeof(ITypeResolutionService));
            if (typeSvc != null)
            {
                try
                {
                    typeSvc.ReferenceAssembly(typeof(DravoTec.WinForms.Chart).Assembly.GetName());
                    typeSvc.ReferenceAssembly(extensionType.Assembly.GetName());
                    string name = typeof(DravoTec.WinForms.Chart).Assembly.GetName().Name;
                    Assembly adornmentAssembly = Assembly.Load(name + ".Adornments");
                    typeSvc.ReferenceAssembly(adornmentAssembly.GetName());
                }
                catch { }
            }

            // Falls back to the compiled-in Chart type when there is no service or it resolves
            // nothing.
            Type chartType = (typeSvc != null ? typeSvc.GetType(typeof(DravoTec.WinForms.Chart).FullName) : null) ?? typeof(DravoTec.WinForms.Chart);
            chart = (System.ComponentModel.IComponent)chartType.GetConstructor(Type.EmptyTypes).Invoke(null);

            extensionType = (typeSvc != null ? typeSvc.GetType(extensionType.FullName) : null) ?? extensionType;
            extension = (System.ComponentModel.IComponent)extensionType.GetConstructor(Type.EmptyTypes).Invoke(null);

            try
            {
                // Extension types without a settable Chart property that accepts the chart land in
                // the catch, which shows a warning but still returns both components.
                extensionType.InvokeMember("Chart", BindingFlags.SetProperty, null, extension, new object[] { chart });
            }
            catch { ShowMessage(true); }

            // Adding to the container sites and names both components; without a container they
            // are returned unsited.
            if (host.Container != null)
            {
                host.Container.Add(chart);
                host.Container.Add(extension);
            }

            return new System.ComponentModel.IComponent[] { chart, extension };
        }
    }
}
