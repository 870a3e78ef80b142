/*
 * Print margins that read or write each of their four sides through IPersistable, with a default
 * of 50 for every side.
 */
using System.Drawing.Printing;
using DravoTec.WinForms;
using DravoTec.WinForms.Internal;

namespace DravoTec.WinForms
{
	//PrintMargins persist class
	internal class PrintMargins : System.Drawing.Printing.Margins, IPersistable
	{
		public PrintMargins(int left, int right, int top, int bottom) : base (left, right, top, bottom)
		{
		}

		public PrintMargins(System.Drawing.Printing.Margins margins) : base (margins.Left, margins.Right, margins.Top, margins.Bottom)
		{
		}

		void DravoTec.WinForms.Internal.IPersistable.Serialize(bool loading, IPersistBase persist)
		{
			// Each side is copied to a local, passed by ref so the persister can read or replace
			// it, and then written back; the same sequence runs whether loading or saving.
			int l = this.Left;
			persist.Serialize("Left", ref l, 50);
			this.Left = l;
			l = this.Right;
			persist.Serialize("Right", ref l, 50);
			this.Right = l;
			l = this.Top;
			persist.Serialize("Top", ref l, 50);
			this.Top = l;
			l = this.Bottom;
			persist.Serialize ("Bottom", ref l, 50);
			this.Bottom = l;
			}
	}

}
