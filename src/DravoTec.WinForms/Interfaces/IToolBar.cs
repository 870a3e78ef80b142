using System;
using System.Collections;

namespace DravoTec.WinForms.Internal
{
	public interface IToolBar
	{
		ICollection Items { get; }
		ICommandCollection Commands { get; set; }
		bool Dirty { get; set; }
		bool HasItems { get; }
		void Init(int[] ids);
	}
}
