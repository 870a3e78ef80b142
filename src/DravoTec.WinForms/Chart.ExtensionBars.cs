using DravoTec.WinForms.Internal;

namespace DravoTec.WinForms
{
	public partial class Chart
	{
		/// <summary>
		/// Docks a bar that an extension owns (the annotation toolbar, the statistics legend) in
		/// the chart's frame, as the chart's own bars are docked.
		/// </summary>
		void IContainerX.AddBar(IDockableBar bar, bool designMode)
		{
			frame.Add(bar, designMode || IsDesignMode);
			if ((chartStyles & ChartStyles.DoubleBuffer) == 0)
				bar.BarEvent(BarEvent.SetDoubleBuffer, false);
			if ((internalFlags & ChartFlags.Disposing) == 0)
				frame.PostAdd(bar);
		}

		/// <summary>
		/// Takes an extension's bar out of the frame again; the bar is not disposed.
		/// </summary>
		void IContainerX.RemoveBar(IDockableBar bar)
		{
			if (frame != null)
				frame.RemoveBar(bar);
		}
	}
}
