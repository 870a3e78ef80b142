using System;

namespace DravoTec.WinForms.Internal
{
	public interface ITimer : IDisposable
	{
		int Interval { get; set; }
		void Set(int interval, bool start);
		void Start();
	}
}
