using System.IO;
using System.Resources;

namespace DravoTec.WinForms.Internal
{
	/// <summary>
	/// Resource set type for the dialog layouts (UI.PropertyFrame, UI.DevStudioPrompt). Those
	/// tables are read key by key while controls are built, so lookups ignore case and the
	/// entries are read into memory once.
	/// </summary>
	internal sealed class ResourceSetOptimized : ResourceSet
	{
		public ResourceSetOptimized(Stream stream) : base(stream)
		{
		}

		public ResourceSetOptimized(IResourceReader reader) : base(reader)
		{
		}

		public override object GetObject(string name)
		{
			return base.GetObject(name, true);
		}

		public override string GetString(string name)
		{
			return base.GetString(name, true);
		}
	}
}
