using System;

namespace DravoTec.WinForms.Annotation
{
	public enum AnnotationMode
	{
		Modify = 0,
	}
}
