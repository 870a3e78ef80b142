using System;

namespace DravoTec.WinForms.Internal
{
	public interface ICollectionEditable
	{
		void EndEdit();
	}
}
