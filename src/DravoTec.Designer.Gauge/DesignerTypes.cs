/*
 * Declares shared enums, value structs and a resource-store contract in the global namespace.
 * ServiceCategory supplies the categories attached to the service interfaces.
 */
using System;
using System.IO;
using System.Text;

internal enum LoadState : int
{
	NotLoaded = 0,
	Loading = 1,
	Loaded = 2,
}

/// <summary>
/// MaxSize and MinSize are compile-time constants, 18 and 2.
/// </summary>
internal struct SizeConstants
{
	internal const int MaxSize = 18;
	internal const int MinSize = 2;
}

internal enum Orientation : int
{
	Horizontal = 0,
	Vertical = 1,
}

internal enum FrameworkVersion : int
{
	Net11 = 0,
	Net20 = 1,
}

internal enum DialogResultCode : int
{
	None = 0,
	OK = 1,
	Cancel = 2,
}

internal enum Direction : int
{
	Forward = 0,
	Backward = 1,
}

/// <summary>
/// Groups outer, inner and border Margins with a native handle.
/// </summary>
internal struct SpacingBlock
{
	public Margins Outer;
	public Margins Inner;
	public Margins Border;
	public IntPtr Handle;
}

internal enum ArrowStyle : int
{
	Open = 0,
	Closed = 1,
}

internal enum ReflectionMode : int
{
	Horizontal = 0,
	Vertical = 1,
}

/// <summary>
/// Values used by the GaugeServiceCategory attribute on each service interface.
/// </summary>
internal enum ServiceCategory : int
{
	Core = 0,
	Designer = 1,
	WebForms = 2,
	Reporting = 3,
}

internal enum ChangeKind : int
{
	Refresh2 = 0,
	BeginComponentChange = 1,
}

/// <summary>
/// Streams are opened by name with a caller-chosen text encoding, and Exists checks a name first.
/// </summary>
internal interface IResourceStore
{
	Stream OpenStream(string name, Encoding encoding);
	bool Exists(string name);
	string ResourceName { get; }
}

internal enum ImageEditorAction : int
{
	ColorPaletteForm = 0,
	PatternsOrVectorControl = 1,
	Start = 2,
	End = 3,
}

internal struct Margins
{
	public int Left;
	public int Top;
	public int Right;
	public int Bottom;
}

/// <summary>
/// Explicit values are set for each member, so they do not follow from declaration order.
/// </summary>
internal enum CustomCommand : int
{
	Open = 131,
	Save = 132,
	Close = 133,
}
