/*
 * Declares the handler signature for command notifications carrying CommandsEventArgs.
 */
namespace DravoTec.WinForms.Internal
{
	public delegate void CommandEventHandler(object sender, CommandsEventArgs e);
}
