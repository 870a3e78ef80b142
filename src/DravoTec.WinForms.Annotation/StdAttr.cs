using System;

namespace DravoTec.WinForms.Annotation
{
	public enum StdAttr
	{
		Border = 0,
		BorderColor = 1,
		BorderStyle = 2,
		BorderWidth = 3,
		Color = 4,
		Enable = 5,
		Link = 6,
		Pattern = 7,
		Visible = 8,
	}
}
