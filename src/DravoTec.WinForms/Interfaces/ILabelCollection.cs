using System;
using System.Drawing;

namespace DravoTec.WinForms.Internal
{
	public interface ILabelCollection
	{
		string this[int index] { get; set; }
		int Count { get; }
		int CountNotEmpty { get; }
		bool IsEmpty { get; }
		void Clear();
		Size GetTextExtent(IGraphicsEx gx, Font font, bool overrideTrackCollection, out bool hasItems);
	}
}
