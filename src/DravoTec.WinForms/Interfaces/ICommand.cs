using System;

namespace DravoTec.WinForms.Internal
{
	public interface ICommand
	{
		int ID { get; }
		string Text { get; set; }
		CommandStyles Style { get; }
		CommandStates State { get; set; }
		bool Checked { get; set; }
		bool Enabled { get; set; }
		int ImageIndex { get; set; }
		int ParentIndex { get; set; }
		int Position { get; }
		ICommandCollection Commands { get; }
		ISubCommandList SubCommands { get; }
	}
}
