/*
 * Declares enums for render quality, chart, window, layout and data options, along with small
 * interfaces for animating charts, drawing lines, building menus and rendering points. Every enum
 * except RenderQuality and DockState is marked as flags, so its values can be OR-ed together.
 */
using System;
using System.Collections.Generic;
using ValnoVo.Data;

namespace ValnoVo
{
	internal enum RenderQuality
	{
		Lowest = 0,
		Low = 1,
		Medium = 2,
		High = 3,
		Ultra = 4,
		Custom = 5
	}

	/// <summary>
	/// Empty is zero, so it is the value when no bit is set, and HasFlag(Empty) is true for any
	/// value.
	/// </summary>
	[Flags()]
	internal enum ChartOptions
	{
		Empty = 0x0,
		Labels = 0x1,
		Legend = 0x2,
		Grid = 0x4,
		Tooltips = 0x8
	}

	[Flags()]
	internal enum WindowStyle
	{
		/// <summary>
		/// Each value is a separate bit, so styles combine; for example, Docked | Floating gives
		/// 768.
		/// </summary>
		Bordered = 8,
		Docked = 256,
		Floating = 512
	}

	[Flags()]
	internal enum ViewMode
	{
		Compact = 1
	}

	interface IChartAnimator
	{
		void SetActive(bool active);
		void SetVisible(bool visible);
		void Stop();
		AnimationMode Mode { get; set; }
	}
	
	[Flags()]
	internal enum ResizeEdges
	{
		Horizontal = 1,
		Vertical = 2
	}

	[Flags()]
	internal enum PlacementMode
	{
		Anchored = 1
	}

	/// <summary>
	/// This enum is not marked as flags, and zero has no name, so default(DockState) matches
	/// neither member.
	/// </summary>
	internal enum DockState
	{
		Docked = 1,
		Floating = 2
	}

	[Flags()]
	internal enum DataFlags
	{
		Read = 1,
		Write = 2,
		Append = 4,
		Truncate = 8
	}

	interface ILineDrawer
	{
		void Draw(System.Drawing.Point start, System.Drawing.Point end);
	}

	[Flags()]
	internal enum AnimationMode
	{
		Enabled = 1
	}

	interface IMenuBuilder
	{
		void Rebuild();
		/// <summary>
		/// The menu item is passed by ref, so an implementation may replace the item the caller
		/// holds.
		/// </summary>
		void AddItem(object sourceObject, ref System.Windows.Forms.ToolStripMenuItem mitem);
		void AddItems(System.Windows.Forms.ToolStripItemCollection ic, ref System.Windows.Forms.ToolStripMenuItem mitem);
		System.Windows.Forms.Control Owner { get; }
	}

	interface IPointRenderer
	{
		/// <summary>
		/// The handlers are passed as a list, so one render call can hand several
		/// PointSelectedHandler callbacks to the implementation.
		/// </summary>
		void Render(DravoTec.WinForms.PointAttributes attributes, List<PointSelectedHandler> handlers);
	}

	internal delegate void PointSelectedHandler(object sender, DataMapper mapper);
}
