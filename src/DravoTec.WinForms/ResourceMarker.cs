using System;

namespace DravoTec.WinForms
{
	/// <summary>
	/// State bits of DataValues. The enum's namespace is also the prefix of every chart resource
	/// name (Chart.GetResourceName), so it must stay in DravoTec.WinForms.
	/// c marks real (not sample) data; b or f keep RandomIfNeeded from generating sample data
	/// unless g asks for it; k, l and m back InitializeHidden, AggressiveAllocation and
	/// InterpolateHidden. o is the empty set a new instance starts with.
	/// </summary>
	[Flags]
	internal enum ResourceMarker
	{
		o = 0,
		b = 0x0001,
		c = 0x0002,
		d = 0x0004,
		e = 0x0008,
		f = 0x0010,
		g = 0x0020,
		h = 0x0040,
		i = 0x0080,
		j = 0x0100,
		k = 0x0200,
		l = 0x0400,
		m = 0x0800,
		n = 0x1000,
	}
}
