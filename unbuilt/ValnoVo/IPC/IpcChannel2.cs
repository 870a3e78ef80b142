/*
 * Passes a message to p, and optionally stores a code in b.
 */
using System.Runtime.Serialization;

namespace ValnoVo.IPC
{
	internal class IpcChannel2 : global::ValnoVo.IPC.p
	{
		public IpcChannel2(string message) : base(message)
		{
		}

		public IpcChannel2(string message, int code) : base(message)
		{
			this.b = code;
			// Only code 2 sets a to false; other codes leave it unchanged.
			if (code == 2)
			{
				this.a = false;
			}
		}

		protected IpcChannel2(SerializationInfo info, StreamingContext context) : base(info, context)
		{
		}
	}
}
