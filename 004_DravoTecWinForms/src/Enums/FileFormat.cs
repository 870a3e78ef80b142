using System;

namespace DravoTec.WinForms
{
	/// <summary>
	/// Formats of Chart.Import and Chart.Export, in the order of the import and export filters:
	/// Binary 0, Text 1, Xml 3, Bitmap 4, Metafile 5; BinaryTemplate is 2.
	/// </summary>
	public enum FileFormat
	{
		Binary			= 0,
		Text			= 1,
		BinaryTemplate	= 2,
		Xml				= 3,
		DesignerWithData	= Xml,
		Bitmap			= 4,
		Metafile		= 5,
	}
}
