using System;

namespace DravoTec.WinForms.Internal
{
	public interface IRequiresFrameAmbient
	{
		void SetAmbient(IFrameAmbient ambient);
	}
}
