using System.IO;
using System.Resources;

namespace DravoTec.WinForms.Internal
{
	/// <summary>
	/// Where a command collection reads its command table: a is the resource set holding the
	/// "Commands" entry, texts and images; b is the memory stream over the table bytes and c the
	/// reader over b, kept open while commands are built.
	/// </summary>
	internal struct ResourceState
	{
		public ResourceSet a;
		public MemoryStream b;
		public BinaryReader c;
	}
}
