using System;

namespace DravoTec.WinForms
{
	/// <summary>
	/// Internal state of a chart. The low 16 bits are saved with the chart (0xE0 are cleared
	/// before saving); the bits from 0x10000 up are run-time state kept across a load.
	/// </summary>
	[Flags]
	public enum ChartFlags
	{
		ConfigLoaded		= 0x000001,
		UserFont			= 0x000002,
		FontChanged			= 0x000004,
		k					= 0x000008,
		StateChanged		= 0x000020,
		RestoreRequested	= 0x000040,
		m					= 0x000080,
		Disposed			= 0x010000,
		Disposing			= 0x020000,
		// Set by DetachSizeHandler, cleared by AttachSizeHandler as 0x800000 (Chart_ISerializable).
		LayoutSuspended		= 0x800000,
		RepaintDeferred		= 0x080000,
		UnmanagedCode		= 0x100000,
		q					= 0x200000,
		r					= 0x040000,
	}
}
