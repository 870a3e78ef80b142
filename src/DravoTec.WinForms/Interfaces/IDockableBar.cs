using System;
using System.Windows.Forms;

namespace DravoTec.WinForms.Internal
{
	/// <summary>
	/// A bar (legend box, data grid, toolbar) docked in the chart's frame.
	/// </summary>
	public interface IDockableBar
	{
		Control Control { get; }
		DockableFrameCore Frame { get; }
		DockArea Dock { get; }
		int ExternalGap { get; }
		bool Visible { get; set; }
		int ZOrder { get; }
		void AddToFrame(DockableFrameCore frame);
		int BarEvent(BarEvent barEvent, object param);
		bool PaintTest(LayoutFlag flags);
		bool PaintTest(PaintBar paint);
		void RecalcLayout(BarLayoutEventArgs args);
		void Paint(PaintBar paint, ref PaintInfo paintInfo);
	}
}
