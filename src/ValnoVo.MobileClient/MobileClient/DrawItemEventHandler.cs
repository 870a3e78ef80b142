#region

using System.Windows.Forms;

#endregion

namespace ValnoVo.MobileClient
{
	/// <summary>
	/// Represents the method that will handle the DrawItem event.
	/// </summary>
	public delegate void DrawItemEventHandler(object sender, DrawItemEventArgs args);
}
