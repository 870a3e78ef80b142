namespace ValnoVo.IPC
{
    /// <summary>
    /// Category of an interprocess command a channel handle carries; ChartCmdNothing marks a handle
    /// with no command.
    /// </summary>
    internal enum CommandType
    {
        ChartCmdNothing = 0
    }
}
