/*
 * Passes a message to NamedPipeException, and optionally stores a cause.
 */
using System.Runtime.Serialization;

namespace ValnoVo.IPC
{
	internal class IpcChannel2 : global::ValnoVo.IPC.NamedPipeException
	{
		public IpcChannel2(string message) : base(message)
		{
		}

		public IpcChannel2(string message, int code) : base(message)
		{
			this.cause = code;
			// Only code 2 sets bConnect to false; other codes leave it unchanged.
			if (code == 2)
			{
				this.bConnect = false;
			}
		}

		protected IpcChannel2(SerializationInfo info, StreamingContext context) : base(info, context)
		{
		}
	}
}
