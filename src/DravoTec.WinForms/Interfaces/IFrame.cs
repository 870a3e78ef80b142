using System;
using System.Drawing;

namespace DravoTec.WinForms.Internal
{
	/// <summary>
	/// The chart's frame: border and background adornments around the docked bars and the
	/// client (plot) area.
	/// </summary>
	public interface IFrame : IDisposable
	{
		IAdornment Border { get; set; }
		IAdornment Background { get; set; }
		bool FullBorder { get; }
		bool HasSize { get; set; }
		RECT Gaps { get; }
		int IgnoreLayout { get; set; }
		Rectangle InsideRectangle { get; }
		Point Origin { get; }
		void Add(IDockableBar bar, bool designMode);
		void PostAdd(IDockableBar bar);
		void RemoveBar(IDockableBar bar);
		void DeleteAll(bool disposing, object controlMain);
		void AddObjectToShow(object objToShow);
		void SendBarEvent(BarEvent barEvent, object objParam);
		void RecalcLayout(IGraphicsEx gx, LayoutFlag flags);
		PaintBar Paint(IGraphicsEx gx, ref Rectangle r, PaintBar paintBarBase);
		void BeginPaint(IGraphicsEx gx, ref Rectangle r, PaintBar paintBar, out LayoutFlag layoutPaint, out LayoutFlag layoutReset);
		void DoPaint(IGraphicsEx gx, ref Rectangle r, PaintBar paintBar, LayoutFlag layoutPaint);
		void EndPaint(IGraphicsEx gx, LayoutFlag layoutReset);
	}
}
