using System.ComponentModel;

namespace DravoTec.WinForms
{
	public partial class Chart
	{
		/// <summary>
		/// The first pane, which holds the main Y axis (the wizard's panes pages edit it).
		/// </summary>
		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public Pane MainPane
		{
			get { return panes[0]; }
		}

		/// <summary>
		/// Sets every chart property back to its default (the chart's own properties only: the
		/// control's size, position and docking stay as they are).
		/// </summary>
		public void Reset()
		{
			foreach (PropertyDescriptor property in TypeDescriptor.GetProperties(this))
			{
				if (property.IsReadOnly || property.ComponentType.Assembly != typeof(Chart).Assembly)
					continue;
				if (property.CanResetValue(this))
					property.ResetValue(this);
			}
		}
	}
}
