/*
 * Gives chart extensions a Chart property in the property grid, edited with DropDownEditor and
 * stored in the component's ILinkedExtension.Chart. Initialize records the component and
 * subscribes to component removal, so the link is cleared when the extension or its chart is
 * deleted. Setting Chart refreshes the chart designer's action list by reflection, raises a change
 * notification and refreshes the type descriptor, which re-runs PreFilterProperties. While
 * extended properties are on and no chart is linked, that filter reduces the grid to Chart plus a
 * few standard properties. CreateComponentsCore builds a new chart and extension pair, links them
 * and adds both to the designer container.
 */
namespace DravoTec.WinForms.Internal
{
	using System;
	using System.ComponentModel;
	using System.ComponentModel.Design;
	using System.Windows.Forms;
	using System.Windows.Forms.Design;
	using System.Drawing.Design;
	using System.Reflection;

	/// <summary>
	/// The extension designer responsible for Chart-Extension UI, if supported.
	/// </summary>
	public class LinkedExtensionDesigner : System.ComponentModel.Design.ComponentDesigner
	{
		const string RE_CHART = "Chart";
		const string ND_CHART = "Select a Chart";
		IComponent parent;
		

		public LinkedExtensionDesigner() : base()
		{
		}

		protected override void PreFilterProperties(System.Collections.IDictionary properties)
		{
			base.PreFilterProperties(properties);
			
			if (showExtendedProperties) 
			{
				// The standard properties are saved before the possible Clear so they survive it.
				// An unlinked extension then shows only these and Chart, while a linked one keeps
				// all of its properties.
				PropertyDescriptor[] propertyArray = new PropertyDescriptor[4];
				propertyArray[0] = (PropertyDescriptor) properties["Name"];
				propertyArray[1] = (PropertyDescriptor) properties["DynamicProperties"];
				propertyArray[2] = (PropertyDescriptor) properties["ID"];
				propertyArray[3] = (PropertyDescriptor) properties["EnableViewState"];
				ILinkedExtension le = this.parent as ILinkedExtension;
				if(le == null || le.Chart == null) 
				{
					properties.Clear();
				}
				// This swaps in the designer's own Chart property, which carries the placeholder
				// default and the drop-down editor, in place of the component's.
				properties[RE_CHART] = TypeDescriptor.GetProperties(this).Find(RE_CHART, false);
				foreach(PropertyDescriptor desc in propertyArray) 
				{
					if(desc != null) 
					{
						// Entries that are null, for properties the component lacks, are skipped.
						properties[desc.Name] = desc;
					}
				}
			} 
			else 
			{
				properties[RE_CHART] = TypeDescriptor.GetProperties(this).Find(RE_CHART, false);
			}
		}

		public override void Initialize(System.ComponentModel.IComponent component)
		{
			base.Initialize(component);
            IComponentChangeService svc = (IComponentChangeService)GetService(typeof(IComponentChangeService));
			if (svc != null)
				svc.ComponentRemoving += new ComponentEventHandler(OnComponentRemoving);
			parent = component;
		}

        void OnComponentRemoving(object sender, System.ComponentModel.Design.ComponentEventArgs e)
        {
            // Unlinks when either the extension or its chart leaves the form. The handler is
            // detached only when the extension itself leaves.
            if (e.Component == this.parent || e.Component == this.Chart)
            {
                this.Chart = null;
                IComponentChangeService svc = (IComponentChangeService)GetService(typeof(IComponentChangeService));
                if (svc != null && e.Component == this.parent)
                    svc.ComponentRemoving -= new ComponentEventHandler(OnComponentRemoving);
            }
        }

		/// <summary>
		/// Gets/Sets the Chart.
		/// </summary>
        [DefaultValue(ND_CHART)]
        [Editor(typeof(DropDownEditor), typeof(UITypeEditor))]
        public object Chart
        {
            get
            {
                ILinkedExtension le = parent as ILinkedExtension;
                object ret = (le != null) ? le.Chart : null;
                if (ret == null)
                {
                    // The placeholder text equals the DefaultValue, so an unlinked extension shows
                    // "Select a Chart" as its default rather than an empty value.
                    ret = ND_CHART;
                }
                return ret;
			}
			set
			{
                ILinkedExtension le = parent as ILinkedExtension;
				if (le == null)
				{
					// A component that is not an ILinkedExtension cannot hold a chart, so the
					// value is ignored after the warning.
					ShowChartWarning(true);
					return;
				}
                IComponentChangeService svc = (IComponentChangeService)parent.Site.GetService(typeof(IComponentChangeService));
				// A string means the placeholder, so the link is cleared. RefreshActionList reads
				// le.Chart, so it runs before clearing to reach the old chart's designer, and
				// after assigning to reach the new one.
				if (value is string) 
				{
					RefreshActionList();
					le.Chart = null;
				} else {
					// A value that is not a Chart becomes null here and also unlinks.
					le.Chart = value as Chart;
					RefreshActionList();
				}
                if (svc != null)
                {
                    // Null member and values report a change to the component as a whole.
                    svc.OnComponentChanged(parent, null, null, null);
                }
				// The refresh makes the grid re-query properties, so PreFilterProperties switches
				// between the reduced and full lists.
				TypeDescriptor.Refresh(parent);
			}
		}

        private void RefreshActionList()
		{
			const string MEMBER_NAME = "RefreshActionList";
			const BindingFlags InvokeFlags = BindingFlags.InvokeMethod;
			ILinkedExtension le = parent as ILinkedExtension;
			if (le == null)
				return;
			Chart chart = le.Chart;
			if (chart == null)
				return;
            IComponent chartComponent = chart;
			if (chartComponent == null)
				return;
            // The designer host is taken from the chart's site, so an unsited chart ends the
            // refresh early.
            IDesignerHost host = chartComponent.Site.GetService(typeof(IDesignerHost)) as IDesignerHost;
			if (host == null)
				return;

			IDesigner designer = host.GetDesigner(chartComponent);
			if (designer == null)
				return;
			// The method named RefreshActionList is invoked by reflection on whatever designer the
			// host returns for the chart.
			designer.GetType().InvokeMember( MEMBER_NAME, InvokeFlags, null, designer, new object[] {} );
		}
		
		internal static void ShowChartWarning( bool chartFound ) 
		{
			// The flag picks the text: true when a chart exists but cannot be attached or listed,
			// false when there is none.
			if(chartFound) 
			{
				MessageBox.Show(
					"A chart was found in your form but the extension can not attach to it.\nPlease close the project, re-open it and set the Chart property for this extension using the Property Editor.",
					"Warning ...",
					MessageBoxButtons.OK,
					MessageBoxIcon.Exclamation
					);
			} 
			else 
			{
				MessageBox.Show(
					"No chart was found in your form.\nPlease drop a Chart from the Toolbox in order to use this extension at design-time.",
					"Warning ...",
					MessageBoxButtons.OK,
					MessageBoxIcon.Exclamation
					);
			}
		}


		/// <summary>
		/// Returns an array with a new Chart and a new instance of the extension type linked to it.
		/// </summary>
		public static IComponent[] CreateComponentsCore( IDesignerHost host, Type extensionType)
		{
			// Without a type resolution service, no references are added and the compile-time
			// types are used directly.
			ITypeResolutionService tr = (ITypeResolutionService)host.GetService(typeof(ITypeResolutionService));
			if (tr != null) 
			{
				try 
				{
					// Adds the chart, the assembly of its adornments (built into the chart's own
					// assembly) and the extension assemblies to the project references. Any
					// failure here is ignored so that creation can go on.
					tr.ReferenceAssembly(typeof(Chart).Assembly.GetName());
					string asmShortName = typeof(Chart).Assembly.GetName().Name;
					Assembly asm = typeof(DravoTec.WinForms.Adornments.ImageBorder).Assembly;
					tr.ReferenceAssembly(asm.GetName());
					tr.ReferenceAssembly(extensionType.Assembly.GetName());
				} 
				catch {}
			} 
			// Types come through the project's type resolver when there is one, so the instances
			// match the assemblies the form references.
			Type chartType = (tr != null) ? tr.GetType(typeof(Chart).FullName) : typeof(Chart);
			// Both the chart type and the extension type need public parameterless constructors.
			IComponent chart = (IComponent)chartType.GetConstructor(System.Type.EmptyTypes).Invoke(null);
			extensionType = (tr != null) ? tr.GetType(extensionType.FullName) : extensionType;
			IComponent extension = (IComponent)extensionType.GetConstructor(System.Type.EmptyTypes).Invoke(null);
			try 
			{
				// The Chart property is set by reflection because the resolved extension type may
				// not be the compile-time type. If linking fails, both components are still
				// created, unlinked, after a warning.
				extensionType.InvokeMember("Chart", BindingFlags.SetProperty, null, extension, new object[] {chart});
			} catch { ShowChartWarning(true); }
			if (host.Container != null)
			{
				// Adding the components to the container sites them on the design surface; with no
				// container they are returned unsited.
				host.Container.Add(chart);
				host.Container.Add(extension);
			}
			return new IComponent[] {chart, extension};
		}


		#region Fields & Properties.
		/// <summary>
		/// When false, PreFilterProperties only injects the Chart property and never reduces the
		/// list.
		/// </summary>
		internal bool showExtendedProperties = true;
		#endregion




	}
}
