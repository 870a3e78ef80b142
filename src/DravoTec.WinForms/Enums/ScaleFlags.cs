using System;

namespace DravoTec.WinForms.Internal
{
	[Flags]
	public enum ScaleFlags
	{
		AutoLoaded = 1,
		EvenSpacing = 2,
		Floor = 4,
		IgnoreInvalDraw = 8,
		InvalidGallery = 16,
		PersLoading = 32,
		Print = 64,
	}
}
