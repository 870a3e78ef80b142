using System;

namespace DravoTec.WinForms.Internal
{
	public interface ILicense
	{
		bool Expired { get; }
		bool Trial { get; }
		int DaysRemaining { get; }
		string Serial { get; }
		string Message { get; }
		string Extra { get; }
	}
}
