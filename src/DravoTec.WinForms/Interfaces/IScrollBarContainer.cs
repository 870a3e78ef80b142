using System;

namespace DravoTec.WinForms.Internal
{
	public interface IScrollBarContainer
	{
		void UpdateScrollPosition(EmbeddedScrollBar scrollBar);
	}
}
