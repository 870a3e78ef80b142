using System;

namespace DravoTec.WinForms.Internal
{
	/// <summary>
	/// Kind of a licence key, a bit set: a Standard key counts as both Developer and Server.
	/// </summary>
	[Flags]
	public enum LicenseKind
	{
		Unknown		= 0,
		Developer	= 1,
		Server		= 2,
		Standard	= Developer | Server,
	}
}
