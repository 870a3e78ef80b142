using System.IO;
using System.Resources;

namespace DravoTec.WinForms.Internal
{
	/// <summary>
	/// Where a command collection reads its command table: resources is the resource set holding the
	/// "Commands" entry, texts and images; stream is the memory stream over the table bytes and reader the
	/// reader over stream, kept open while commands are built.
	/// </summary>
	internal struct ResourceState
	{
		public ResourceSet resources;
		public MemoryStream stream;
		public BinaryReader reader;
	}
}
