namespace ValnoVo.IPC
{
    /// <summary>
    /// The serving side of an IPC channel (IpcChannel.RegisterService): OnCallback answers one
    /// request string with its reply (empty when the request was taken); OnPeekMessage is called
    /// when a client arrives, before its request is read.
    /// </summary>
    internal interface IIpcHandler
    {
        string OnCallback(string str);
        void OnPeekMessage();
    }
}
