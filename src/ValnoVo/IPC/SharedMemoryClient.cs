/*
 * Client end of the channel a cmdlet uses to hand a gadget to a running ValnoVo process (the
 * presenter "ValnoVo.Presenter", the creator "ValnoVo.Creator" or the sidebar
 * "ValnoVo.SidebarPresenter"). The channel is a local named pipe named after the process; each
 * message is a 4-byte little-endian length followed by that many bytes of UTF-8 text, and every
 * request gets one reply in the same form (empty when the request was taken). Requests are a
 * presenter spec "Group|Name|Identifier|File|Actions", "*gadgets" (the reply lists the gadget
 * names separated by "|") or "/Close" (ends the conversation; no reply).
 */
using System;
using System.IO;
using System.IO.Pipes;
using System.Text;

namespace ValnoVo.IPC
{
	internal sealed class SharedMemoryClient : IDisposable
	{
		/// <summary>
		/// How long Map waits for the other process (it may just have been started); TryMap only
		/// looks whether one is listening now.
		/// </summary>
		private const int MapTimeout = 5000;
		private const int TryMapTimeout = 100;
		private const string CloseMessage = "/Close";

		private readonly string channelName;
		private NamedPipeClientStream pipe;

		public SharedMemoryClient(string channelName)
		{
			this.channelName = channelName;
		}

		/// <summary>
		/// Connects to the channel; throws IpcConnection when no process serves it.
		/// </summary>
		public void Map()
		{
			if (!Connect(MapTimeout))
				throw new IpcConnection("No process serves the channel " + channelName, 2);
		}

		/// <summary>
		/// Connects when a process serves the channel now; false otherwise.
		/// </summary>
		public bool TryMap()
		{
			return Connect(TryMapTimeout);
		}

		private bool Connect(int timeout)
		{
			if (pipe != null && pipe.IsConnected)
				return true;
			Close();
			NamedPipeClientStream client = new NamedPipeClientStream(".", channelName, PipeDirection.InOut);
			try
			{
				client.Connect(timeout);
			}
			catch (TimeoutException)
			{
				client.Dispose();
				return false;
			}
			catch (IOException)
			{
				client.Dispose();
				return false;
			}
			pipe = client;
			return true;
		}

		public void SendMessage(string message)
		{
			if (pipe == null || !pipe.IsConnected)
				throw new IpcConnection("The channel " + channelName + " is not connected", 2);
			byte[] data = Encoding.UTF8.GetBytes(message ?? string.Empty);
			try
			{
				pipe.Write(BitConverter.GetBytes(data.Length), 0, 4);
				pipe.Write(data, 0, data.Length);
				pipe.Flush();
			}
			catch (IOException e)
			{
				Close();
				throw new IpcConnection(e.Message, 2);
			}
			// The other end closes the conversation after "/Close" without replying.
			if (message == CloseMessage)
				Close();
		}

		/// <summary>
		/// Reads the reply to the last message; null when the channel was closed.
		/// </summary>
		public string Receive()
		{
			if (pipe == null)
				return null;
			try
			{
				byte[] header = ReadExactly(4);
				if (header == null)
					return null;
				int length = BitConverter.ToInt32(header, 0);
				if (length < 0)
					throw new IpcConnection("Bad message length on channel " + channelName, 2);
				byte[] data = ReadExactly(length);
				if (data == null)
					return null;
				return Encoding.UTF8.GetString(data);
			}
			catch (IOException e)
			{
				Close();
				throw new IpcConnection(e.Message, 2);
			}
		}

		private byte[] ReadExactly(int count)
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

		private void Close()
		{
			if (pipe != null)
			{
				pipe.Dispose();
				pipe = null;
			}
		}

		public void Dispose()
		{
			Close();
		}
	}
}
