using System;
using System.Drawing;

namespace DravoTec.WinForms.Internal
{
	/// <summary>
	/// Paints toolbar and menu commands.
	/// </summary>
	public interface ICommandPaint : IDisposable
	{
		CommandPaintStyle Style { get; set; }
		Font Font { get; set; }
		Size SizeFull { get; }
		Size SizeGap { get; }
		int SeparatorGap { get; }
		int SelectorBox { get; }
		void Paint(ICommandCollection cmds, IGraphicsEx gx, ref Rectangle r, CommandPaintFlags flags, ICommand cmd, HiliteFlags hiliteFlags, ref CommandPaint cmdPaint, int nCmd, int nExtra);
		void OnDrawItem(ICommandCollection cmds, DrawItemCmdEventArgs e, CommandPaintFlags flags, ICommand cmd, int nCmd);
		void OnMeasureItem(ICommandCollection cmds, MeasureItemCmdEventArgs e, CommandPaintFlags flags, ICommand cmd, int nCmd);
		void SetImage(Image img, int wImg, int hImg);
		void SyncSystem(bool force, CommandStyles style);
	}
}
