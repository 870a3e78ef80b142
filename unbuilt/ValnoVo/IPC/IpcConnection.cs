/*
 * Passes a message to NamedPipeException, and optionally stores a cause.
 */
using System.Runtime.Serialization;

namespace ValnoVo.IPC
{
	internal class IpcConnection : NamedPipeException
	{
		public IpcConnection(string message) : base(message)
		{
		}

		public IpcConnection(string message, int code) : base(message)
		{
			this.cause = code;
			// Only code 2 sets bConnect to false; other codes leave it unchanged.
			if (code == 2)
			{
				this.bConnect = false;
			}
		}

		protected IpcConnection(SerializationInfo info, StreamingContext context) : base(info, context)
		{
		}
	}
}
