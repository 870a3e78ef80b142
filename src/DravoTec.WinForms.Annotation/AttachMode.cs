using System;

namespace DravoTec.WinForms.Annotation
{
	public enum AttachMode
	{
		None = 0,
		Elastic = 1,
		Point = 2,
	}
}
