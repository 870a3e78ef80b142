using System.Drawing;
using DravoTec.WinForms.Internal;

namespace DravoTec.WinForms.Statistical
{
	/// <summary>
	/// State of the limit markers and the normal curve of the interval charts with normal curve
	/// (the fields IntervalChartWithNormal.cs works with).
	/// </summary>
	public abstract partial class IntervalChartWithNormal
	{
		/// <summary>Interval boundary index of the left limit marker.</summary>
		internal int m_leftLimitIndex;
		/// <summary>Interval boundary index of the right limit marker.</summary>
		internal int m_rightLimitIndex;
		internal bool m_showLimits;
		internal bool m_showNormal;
		internal AmbientColor m_eLimitsColor;
		/// <summary>Plot rectangle of the last paint, where the limit markers are hit-tested.</summary>
		internal RECT m_rcChart;
		/// <summary>Share of the fitted normal distribution left of the left marker.</summary>
		internal double m_leftPercentage;
		/// <summary>Share of the fitted normal distribution right of the right marker.</summary>
		internal double m_rightPercentage;
		/// <summary>The limit marker being dragged.</summary>
		internal LimitsStatus m_sLimitSelected = LimitsStatus.Altro;
	}
}
