using System;

namespace DravoTec.WinForms.Internal
{
	public interface IConditionOwner
	{
		void OnConditionChanged();
	}
}
