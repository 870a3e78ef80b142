using System;

namespace DravoTec.WinForms.Internal
{
	/// <summary>
	/// An extension component that is linked to a chart at design time.
	/// </summary>
	public interface ILinkedExtension
	{
		Chart Chart { get; set; }
	}
}
