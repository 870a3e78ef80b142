using System;

namespace DravoTec.WinForms.Internal
{
	/// <summary>
	/// Argument of GalleryAttribute.InfoString: the HitType of the element in the low bits, with
	/// XData and IniData above every HitType value.
	/// </summary>
	[Flags]
	public enum GalleryAttrFlag
	{
		XData	= 0x10000,
		IniData	= 0x20000,
	}
}
