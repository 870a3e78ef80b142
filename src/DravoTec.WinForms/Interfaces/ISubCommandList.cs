using System;
using System.Collections;

namespace DravoTec.WinForms.Internal
{
	/// <summary>
	/// The sub-commands (ids) of a command with a drop-down or list.
	/// </summary>
	public interface ISubCommandList : IEnumerable
	{
		int this[int index] { get; }
		int Count { get; }
		int VirtualCount { get; }
		int SelectedIndex { get; set; }
		int IndexOf(int commandId);
		void Insert(int index, int commandId);
		void RemoveAt(int index);
	}
}
