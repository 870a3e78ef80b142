using System;

namespace DravoTec.WinForms
{
	/// <summary>
	/// Formats of Chart.Import and Chart.Export, in the order of the import and export filters:
	/// Binary 0, Text 1, Xml 2, Bitmap 4 (ValnoVo's .bmp), Metafile 5 (ValnoVo's .wmf, the wizard
	/// reads it as a Metafile); BinaryTemplate is 3. ValnoVo's template export is (FileFormat)2 and
	/// is read back as an XML document.
	/// </summary>
	public enum FileFormat
	{
		Binary			= 0,
		Text			= 1,
		Xml				= 2,
		BinaryTemplate	= 3,
		DesignerWithData	= Xml,
		Bitmap			= 4,
		Metafile		= 5,
	}
}
