using System;
using DravoTec.WinForms.Internal;

namespace DravoTec.WinForms
{
	public interface IAssignDataProvider
	{
		IDataProvider DataProvider { set; }
	}
}
