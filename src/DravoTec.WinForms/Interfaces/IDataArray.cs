using System;

namespace DravoTec.WinForms
{
	public interface IDataArray
	{
		double this[int series, int point] { get; set; }
		double this[int point] { get; set; }
		bool HasData { get; }
		bool Shared { get; set; }
	}
}
