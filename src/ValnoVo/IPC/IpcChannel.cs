/*
 * Serving end of the channels that SharedMemoryClient connects to ("ValnoVo.Presenter",
 * "ValnoVo.Creator", "ValnoVo.SidebarPresenter"). Windows shared memory is not available under
 * Mono, so a channel is a local named pipe of that name (Mono keeps it as a Unix socket), as the
 * client uses it: each message is a 4-byte little-endian length followed by that many bytes of
 * UTF-8 text, every request gets one reply in the same form, and "/Close" gets none.
 */
using System;
using System.IO;
using System.IO.Pipes;
using System.Text;
using System.Threading;

namespace ValnoVo.IPC
{
    internal sealed class IpcChannel
    {
        private const string CloseMessage = "/Close";

        private readonly IIpcHandler handler;
        private readonly string name;

        private IpcChannel(IIpcHandler handler, string name)
        {
            this.handler = handler;
            this.name = name;
        }

        /// <summary>
        /// Serves the channel of this name for the rest of the process on a background thread;
        /// each client conversation runs on its own background thread and hands every request
        /// to the handler.
        /// </summary>
        public static void RegisterService(IIpcHandler handler, string name)
        {
            IpcChannel channel = new IpcChannel(handler, name);
            // The first pipe instance is made here, so a client connecting right after this call
            // finds the channel.
            NamedPipeServerStream first = channel.CreatePipe();
            Thread listener = new Thread(delegate() { channel.Listen(first); });
            listener.IsBackground = true;
            listener.Name = "IPC " + name;
            listener.Start();
        }

        private NamedPipeServerStream CreatePipe()
        {
            try
            {
                return new NamedPipeServerStream(name, PipeDirection.InOut,
                    NamedPipeServerStream.MaxAllowedServerInstances);
            }
            catch (IOException e)
            {
                throw new IpcConnection(e.Message, 2);
            }
        }

        private void Listen(NamedPipeServerStream pipe)
        {
            while (true)
            {
                try
                {
                    pipe.WaitForConnection();
                }
                catch (IOException)
                {
                    pipe.Dispose();
                    pipe = CreatePipe();
                    continue;
                }
                NamedPipeServerStream connected = pipe;
                Thread conversation = new Thread(delegate() { Serve(connected); });
                conversation.IsBackground = true;
                conversation.Start();
                pipe = CreatePipe();
            }
        }

        private void Serve(NamedPipeServerStream pipe)
        {
            using (pipe)
            {
                try
                {
                    handler.OnPeekMessage();
                    while (true)
                    {
                        string request = ReadMessage(pipe);
                        if (request == null)
                            return;
                        string reply = handler.OnCallback(request);
                        if (request == CloseMessage)
                            return;
                        WriteMessage(pipe, reply);
                    }
                }
                catch (IOException)
                {
                    // The client went away; the conversation ends.
                }
            }
        }

        private static string ReadMessage(Stream pipe)
        {
            byte[] header = ReadExactly(pipe, 4);
            if (header == null)
                return null;
            int length = BitConverter.ToInt32(header, 0);
            if (length < 0)
                return null;
            byte[] data = ReadExactly(pipe, length);
            if (data == null)
                return null;
            return Encoding.UTF8.GetString(data);
        }

        private static byte[] ReadExactly(Stream pipe, int count)
        {
            byte[] buffer = new byte[count];
            int read = 0;
            while (read < count)
            {
                int n = pipe.Read(buffer, read, count - read);
                if (n == 0)
                    return null;
                read += n;
            }
            return buffer;
        }

        private static void WriteMessage(Stream pipe, string message)
        {
            byte[] data = Encoding.UTF8.GetBytes(message ?? string.Empty);
            pipe.Write(BitConverter.GetBytes(data.Length), 0, 4);
            pipe.Write(data, 0, data.Length);
            pipe.Flush();
        }
    }
}
