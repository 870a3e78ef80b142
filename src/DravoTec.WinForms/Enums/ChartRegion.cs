using System;

namespace DravoTec.WinForms.Internal
{
	/// <summary>
	/// Parts of a chart that Chart.ApplyUpdateFlags rebuilds or releases (data, series and point
	/// attributes, gridlines, sections, axes, panes, bars, extensions ...). Release, applied when
	/// the chart is disposed, covers every part, as All does.
	/// </summary>
	[Flags]
	public enum ChartRegion
	{
		a		= 0x0001,
		b		= 0x0002,
		c		= 0x0004,
		d		= 0x0008,
		e		= 0x0010,
		g		= 0x0020,
		h		= 0x0040,
		i		= 0x0080,
		k		= 0x0100,
		l		= 0x0200,
		m		= 0x0400,
		o		= 0x0800,
		p		= 0x1000,
		q		= 0x2000,
		All		= a | b | c | d | e | g | h | i | k | l | m | o | p | q,
		Release	= All,
	}
}
