using System.Drawing;
using System.Text;

namespace DravoTec.WinForms.Internal
{
	/// <summary>
	/// Layout of one pane as computed by the scale info: its bounds and how many series, clusters
	/// (depth) and side-by-side slots its series take.
	/// </summary>
	public struct PaneScaleInfo
	{
		public Rectangle bounds;
		public int seriesCount;
		public int depth;
		public int sideBySide;
	}

	/// <summary>
	/// Per-pane cursor of a paint pass: the side-by-side slot and cluster reached in that pane, kept
	/// while the painter moves to series of other panes.
	/// </summary>
	public struct PaneData
	{
		public int side;
		public int cluster;
	}

	/// <summary>
	/// Working data of percentage labels (pie, doughnut, pyramid): the shared text builder, the
	/// number format, the category labels and the measured size of a sample label.
	/// </summary>
	public sealed class PercLabelInfo
	{
		public StringBuilder m_sb;
		public string m_sFormat;
		public ILabelCollection m_pLabel;
		public int m_nLabelCount;
		public Size m_szSizeLabel;
	}
}
