/*
 * Declares plain data structs for pipe and protocol headers and for an index marker, plus a
 * command handler delegate that returns a bool.
 */
using System;

namespace ValnoVo.IPC
{
	internal struct PipeHeader
	{
		public int Length;
		public IntPtr Buffer;
		/// <summary>
		/// A new struct defaults this field to false, so a header reads as invalid until the field
		/// is set.
		/// </summary>
		public bool IsValid;
	}

	internal struct ProtocolHeader
	{
		private byte version;
		private byte kind;
		private ushort size;
		private IntPtr source;
		private IntPtr target;
		private IntPtr data;
		private IntPtr reserved;
	}
}

namespace ValnoVo
{
	internal struct Marker2
	{
		public int Index;
	}
}

namespace ValnoVo.Commands
{
    internal delegate bool CommandHandler(object sender, h args);
}
