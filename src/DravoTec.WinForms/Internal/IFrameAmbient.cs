using System.Drawing;

using DravoTec.WinForms;

namespace DravoTec.WinForms.Internal
{
	//Summary:		IFrameAmbient is an intermediate interface,
	//				Anybody that hosts a series of decoration 
	//				objects, would normally want to implement this 
	//				interface.
	public interface IFrameAmbient : IAmbientDisplay
	{
		/// <summary>
		/// Ambient hosting decorations. It adds margin updates and a flag for serialization.
		/// </summary>
		void UpdateMargin(RepaintFlags margins);
		/// <summary>
		/// Margins are returned through ref sizes: left and top, then right and bottom.
		/// </summary>
		void GetMargins(ref Size szLeftTop,ref Size szRightBottom);
		bool IsSerializing { get; }
	}
}
