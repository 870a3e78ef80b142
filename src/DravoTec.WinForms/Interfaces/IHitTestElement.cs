using System;

namespace DravoTec.WinForms.Internal
{
	/// <summary>
	/// What a hit test found: the kind of object and the object itself (ContextData).
	/// </summary>
	public interface IHitTestElement
	{
		HitType HitType { get; }
		object ContextData { get; }
	}
}
