using System;

namespace DravoTec.WinForms
{
	/// <summary>
	/// The value of a data point a condition is tested against.
	/// </summary>
	public enum DataElement
	{
		YValue = 0,
		XValue = 1,
	}
}
