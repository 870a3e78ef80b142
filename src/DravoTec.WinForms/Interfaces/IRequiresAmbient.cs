using System;

namespace DravoTec.WinForms.Internal
{
	public interface IRequiresAmbient
	{
		void SetAmbient(IAmbient ambient);
	}
}
