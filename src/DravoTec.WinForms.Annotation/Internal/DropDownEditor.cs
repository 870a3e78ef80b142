/*
 * Lists the Chart components found in the edited component's design container in a drop-down and
 * returns the one the user picks. EditValue gets the editor service, wraps the edited instance in
 * a DropDownListHost, and calls PopulateAndSelect before showing the drop-down. It then reads
 * GetEditedValue once the drop-down closes. A pick closes the drop-down through the service stored
 * during population. When no chart can be listed, a warning appears and the incoming value comes
 * back unchanged.
 */
namespace DravoTec.WinForms.Internal
{
	using System;
	using System.ComponentModel;
	using System.Drawing.Design;
	using System.Windows.Forms;
	using System.Windows.Forms.Design;

	/// <summary>
	/// Chart selection UI Type editor.
	/// </summary>
	public sealed class DropDownEditor : UITypeEditor 
	{
        public override object EditValue(ITypeDescriptorContext context, System.IServiceProvider provider, object value) 
		{
			IWindowsFormsEditorService svc = null;
			// Without an instance or a provider nothing is shown and the value passes through as
			// given.
			if (context != null && context.Instance != null && provider != null) {
				svc = (IWindowsFormsEditorService) provider.GetService(typeof(System.Windows.Forms.Design.IWindowsFormsEditorService));
				if (svc != null)
				{
					DropDownListHost ctrl = new DropDownListHost( (IComponent) context.Instance );
					// Population has to come before showing, because it fills the list, marks the
					// current value and hooks the close-on-select handler; false means the warning
					// was already shown.
					if ( ctrl.PopulateAndSelect(context, svc, value) == false ) 
						return value;
					ctrl.Height = 80;
					ctrl.Visible = true;
					// DropDownControl blocks until the drop-down closes, so the value read next
					// reflects the user's pick.
					svc.DropDownControl(ctrl);
                    value = ctrl.GetEditedValue(context, value);
                    ctrl.Dispose();
				}
			}
			return value;
		}

		public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context) 
		{
			// Only an edit with a real instance gets a drop-down button; otherwise the base style
			// applies.
			if (context != null && context.Instance != null)
				return UITypeEditorEditStyle.DropDown;
			return base.GetEditStyle (context);
		}
	}

	internal sealed class DropDownListHost : Control 
	{
		private object originalValue;
		private ListBox listBox;
		private IWindowsFormsEditorService editorService;
		private IComponent component;

		public DropDownListHost(IComponent c) : base()
        {
            listBox = new ListBox();
			listBox.Parent = this;
			component = c;
            InitializeListBox();
        }

		/// <summary>
		/// Gets the object of the selected chart.
		/// </summary>
        internal object GetEditedValue(ITypeDescriptorContext context, object value)
        {
			// With nothing selected, for example when the current value was the placeholder text
			// and the user closed the list, the original value is returned.
			object ret = originalValue;
			if (listBox.SelectedIndex != -1)
				ret = listBox.SelectedItem;
			return ret;
		}

		/// <summary>
		/// Fills the list with the Chart components detected in the container
		/// and selects the current value.
		/// </summary>
		internal bool PopulateAndSelect(ITypeDescriptorContext context, IWindowsFormsEditorService editorService, object value) 
		{
			bool chartFound = false;
			ListBox.ObjectCollection items = listBox.Items;
			// The component must be sited in a container, because the candidates are all
			// components on the same design surface.
			ComponentCollection components = component.Site.Container.Components;
			
			string chartTypeName = typeof(DravoTec.WinForms.Chart).FullName;
			foreach(object item in components) 
			{
				if (item is DravoTec.WinForms.Chart)
				{
					items.Add(item);
				}
				else if (item.GetType().FullName == chartTypeName) 
				{
					chartFound = true;
				}
			}
			
			int selectedIndex = -1;
			originalValue = value;
			int k = 0;
			foreach(object item in items)
			{
				// This is a reference comparison, so a placeholder string matches nothing and the
				// index stays at -1.
				if (item == originalValue)
					selectedIndex = k;
				k++;
			}
			listBox.SelectedIndex = selectedIndex;

			if (listBox.Items.Count == 0)
			{
				LinkedExtensionDesigner.ShowChartWarning( chartFound );
				return false;
			}
		
			this.editorService = editorService;
			// The handler is attached after the initial SelectedIndex is set, so marking the
			// current value does not close the drop-down at once.
			listBox.SelectedIndexChanged += new EventHandler(OnSelectionChanged);
			return true;
		}

		internal void OnSelectionChanged(object sender, EventArgs e)
        {
			if (editorService != null) {
				editorService.CloseDropDown();
			}
		}

		/// <summary>
		/// Configures the list box that shows the charts.
		/// </summary>
        private void InitializeListBox() 
		{
			listBox.Visible = true;
			listBox.Dock = DockStyle.Fill;
			// Turning off IntegralHeight lets the list fill the host's 80-pixel height exactly
			// instead of snapping to whole rows.
			listBox.IntegralHeight = false;
			listBox.BorderStyle = BorderStyle.None;
			listBox.Sorted = false;
		}
	}

}
