#region

using System;
using System.Windows.Forms;

#endregion

namespace ValnoVo.MobileClient
{
	/// <summary>
	/// Specifies the state of an item that is being drawn.
	/// </summary>
	[Flags]
	public enum DrawItemState
	{
		None = 0,
		Selected = 1,
		Grayed = 2,
		Disabled = 4,
		Checked = 8,
		Focus = 16,
		Default = 32,
		HotLight = 64,
		Inactive = 128,
		NoAccelerator = 256,
		NoFocusRect = 512,
		/// <summary>
		/// ComboBoxEdit is 4096, leaving 1024 and 2048 unused; values are single bits so states
		/// combine and are tested with bitwise AND.
		/// </summary>
		ComboBoxEdit = 4096
	}
}
