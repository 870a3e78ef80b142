using System;

namespace DravoTec.WinForms.Internal
{
	public interface IRequiresIndex
	{
		void SetIndex(int index);
	}
}
