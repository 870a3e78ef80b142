using System.Drawing;
using DravoTec.WinForms.Internal.Highlight;

namespace DravoTec.WinForms.Internal
{
	/// <summary>
	/// Working record of one axis paint pass (Axis.BuildPaintInfo fills it, the tick, label,
	/// grid and title steps read and update it by reference).
	/// </summary>
	public struct AxisPaintInfo
	{
		// pass
		public IGraphicsEx gx;
		public bool is3D;
		public bool back;
		public AxisPaint axisPaintRet;
		public HighlightState highlightGridState;
		public AxisSection axisSection;

		// placement
		public bool bAxis2;
		public bool bHorz;
		public bool bFirstInGroup;
		public bool scrollBarVisible;
		public bool bEmbeddedScroll;
		public bool clipped;
		public bool rightAligned;
		public int xyAxis;
		public int zAxis;
		public int iDir;
		public int nWall;
		public int nRectangleIndex;

		// sizes
		public int nGap;
		public int nTick;
		public int nSeparation;
		public int sizeTitle;
		public int labelPixels;
		public int adjustedSize;
		public int xGap;
		public int yGap;
		public int xAct;
		public int yAct;

		// labels
		public ILabelCollection pLabel;
		public Size szLabel;
		public Rectangle rcLabel;
		public StringAlignment alignment;
		public StringAlignment lineAlignment;
		public bool hasLabels;
		public bool useTwoLevels;
		public int labelOffset;
		public int lastLabelIndex;
		public double paintMin;
		public double dataOffset;
		public double gridOffset;
	}
}
