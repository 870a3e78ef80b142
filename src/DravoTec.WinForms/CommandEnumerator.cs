using System;
using System.Collections;
namespace DravoTec.WinForms
{
	/// <summary>
	/// Walks a CommandCollection by index. Items are fetched through GetCommandAt as the enumerator advances.
	/// </summary>
	sealed class CommandEnumerator : IEnumerator
	{
		int position;
		CommandCollection commands;

		public CommandEnumerator( CommandCollection commands)
		{
			this.commands = commands;
			// Starts before the first item, so MoveNext must be called first.
			position = -1;
		}

		object IEnumerator.Current
		{ 
			get{return commands.GetCommandAt(position);}
		}

		public bool MoveNext()
		{
			position++;
			return (position < commands.Count);
		}

		public void Reset()
		{
			position=-1;
		}
	}
}
