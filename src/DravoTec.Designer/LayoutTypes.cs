/*
 * Plain value types for layout: an on/off state, four-edge rectangles, combinable scan flags, a
 * three-rectangle record with a handle, fixed row metrics and three response codes.
 */
using System;

namespace DravoTec.Designer {

	internal enum BinaryState : int {
		Off = 0,
		On = 1,
	}

	internal struct WindowRect {
		public int Left;
		public int Top;
		public int Right;
		public int Bottom;
	}

	/// <summary>
	/// Values are distinct bits, so Primary | Tertiary gives 5.
	/// </summary>
	[Flags]
	internal enum ScanOptions : int {
		Primary = 1,
		Secondary = 2,
		Tertiary = 4,
	}

	internal struct LayoutRecord {
		public WindowRect Header;
		public WindowRect Body;
		public WindowRect Footer;
		public IntPtr Handle;
	}

	internal struct LayoutMetrics {
		internal const int RowHeight = 18;
		internal const int Spacing = 2;
	}

	internal enum ResponseKind : int {
		Accepted = 131,
		Rejected = 132,
		Pending = 133,
	}
}
