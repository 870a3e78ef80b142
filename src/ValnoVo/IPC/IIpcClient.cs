namespace ValnoVo.IPC
{
    /// <summary>
    /// What a presenter process offers to the channel: a new chart from a presenter spec (the
    /// reply goes back to the sender) and closing the presenter.
    /// </summary>
    internal interface IIpcClient
    {
        string NewChart(string configuration);
        void Close();
    }

    /// <summary>
    /// Runs a request on the presenter's UI thread (IpcHostForm); an empty configuration closes
    /// the presenter.
    /// </summary>
    internal delegate string IpcCallback(string configuration);
}
