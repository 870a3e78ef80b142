using System;

namespace DravoTec.WinForms
{
	public enum OpenHighLowClose
	{
		Close = 2,
		High = 3,
		Low = 0,
		Open = 1,
	}
}
