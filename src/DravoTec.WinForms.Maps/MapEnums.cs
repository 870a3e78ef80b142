using System;

namespace DravoTec.WinForms.Maps
{
	/// <summary>
	/// Offsets of the map's commands from the first of the seven command ids the gallery reserves
	/// (MapGallery.InitializeCommands); Map.GetMapCommandID adds them to that first id.
	/// </summary>
	public enum MapCommandId
	{
		Zoom = 0,
		DrillDown = 1,
		CancelDrillDown = 2,
		DetailLevel = 3,
		LessDetail = 4,
		MoreDetail = 5,
		Menu = 6,
	}

	/// <summary>
	/// What happens to the regions beside the one drilled into: ShowDefault leaves them drawn,
	/// HideAll hides their shapes and labels too.
	/// </summary>
	public enum DrillDownMode
	{
		ShowDefault = 0,
		HideAll = 1,
	}

	/// <summary>
	/// How regions are outlined: with ShowRegionBorders a region's border takes the border colour
	/// of its attributes, otherwise its fill colour.
	/// </summary>
	[Flags]
	public enum LabelStyles
	{
		None = 0,
		ShowRegionBorders = 1,
	}

	/// <summary>
	/// Which text of a label link a region search starts from.
	/// </summary>
	public enum LabelLinkSearchTypes
	{
		FromData = 0,
		FromSvg = 1,
		FromDisplay = 2,
	}

	/// <summary>
	/// Used to notify that a drill down is being cancelled; setting Handled keeps the drill down.
	/// </summary>
	public delegate void MapCancellingDrillDownEventHandler(object sender, MapDrillEventArgs e);

	/// <summary>
	/// Used to notify that a drill down has been cancelled.
	/// </summary>
	public delegate void MapCancelledDrillDownEventHandler(object sender, EventArgs e);
}
