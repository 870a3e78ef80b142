using System;

namespace DravoTec.WinForms.Internal
{
	public interface ILink
	{
		bool IsEmpty { get; }
		bool PostBack { get; }
		string FinalUrl { get; }
	}
}
