using System;

namespace DravoTec.WinForms
{
	/// <summary>
	/// What a mouse press on an annotation object hit and what the drag does. The low four bits
	/// are the index into the annotations' cursor table (1 size-all, 2 west-east, 3 north-south,
	/// 4 and 5 the diagonals, 6 cross, 7 I-beam): Hit is the size-all cursor, OverText the I-beam,
	/// and handles OR in their cursor code. The masks in the code fix the rest: the start handle
	/// of an arrow is 1350 (SizeLeft | SizeUp | Handle | cross), the end handle 2630 (SizeRight |
	/// SizeDown | Handle | cross) and a new shape starts as 2662 (the end handle, selected on the
	/// press; Capture, which holds the gesture over several presses, is ORed in by a polygon).
	/// HitResize is the bottom-right resize that CreateAnnotation gives a shape of its given size.
	/// MoveAll and InArea are the names the base object's hit test uses for Move and Modify (it
	/// adds them for the Move and Modify permissions, as the text object adds Move and Modify).
	/// OverText, the text object's hit on its text, also carries Select and Activate: BeginDrag
	/// selects the object and opens its editor, or drags it when it was already selected.
	/// </summary>
	[Flags]
	public enum HitFlag
	{
		NoHit		= 0,
		None		= NoHit,
		Hit			= 0x00001,
		OverText	= 0x04027,
		Move		= 0x00010,
		MoveAll		= Move,
		Capture		= 0x00080,
		Handle		= 0x00040,
		Select		= 0x00020,
		SizeUp		= 0x00100,
		SizeDown	= 0x00200,
		SizeLeft	= 0x00400,
		SizeRight	= 0x00800,
		Modify		= 0x01000,
		InArea		= Modify,
		Multi		= 0x02000,
		Activate	= 0x04000,
		HitResize	= SizeRight | SizeDown,
		HitVertex0	= 0x10000,
	}
}
