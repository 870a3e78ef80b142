using DravoTec.WinForms.Internal;

namespace DravoTec.WinForms
{
	public partial class TitleDockable
	{
		/// <summary>
		/// The side of the chart the title is docked to (the wizard's titles page moves titles
		/// with it). The margins of the old and the new side are laid out again.
		/// </summary>
		public new DockArea Dock
		{
			get { return base.Dock; }
			set
			{
				if (base.Dock == value)
					return;
				UpdateMargin();
				base.Dock = value;
				UpdateMargin();
			}
		}
	}
}
