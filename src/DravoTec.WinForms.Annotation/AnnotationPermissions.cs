using System;

namespace DravoTec.WinForms.Annotation
{
	/// <summary>
	/// What the end user may do with an annotation object. b is Move (AllowMove, also the resize
	/// handles), c is Modify (AllowModify); d, the default, allows everything.
	/// </summary>
	[Flags]
	public enum AnnotationPermissions
	{
		Modify				= 0x1,
		c					= Modify,
		Move				= 0x2,
		b					= Move,
		Resize				= Move,
		ShowControlPoint	= 0x4,
		d					= Modify | Move | ShowControlPoint,
	}
}
