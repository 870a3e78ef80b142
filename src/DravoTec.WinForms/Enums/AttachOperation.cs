using System;

namespace DravoTec.WinForms.Internal
{
	/// <summary>
	/// Direction of IContainerX.SolveAttach: Forward maps chart values to a pixel position,
	/// Reverse maps a pixel position back to chart values.
	/// </summary>
	public enum AttachOperation
	{
		Forward = 0,
		Reverse = 1,
	}
}
