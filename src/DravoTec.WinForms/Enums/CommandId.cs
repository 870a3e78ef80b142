using System;

namespace DravoTec.WinForms
{
	/// <summary>
	/// Ids of the chart's built-in commands: 29440 + the index of the command in the command
	/// table (Tools.Commands), up to 30207; extension commands are reserved from 29952 on.
	/// Fixed by the code: the print group 2, 3, 4, 104; Show3D 5; Cluster 7; Zoom 8 (29448);
	/// EditTitle 10; the clipboard group 17; Font 25; PointLabels 26; the gallery items
	/// 29481..29500 (Line = the first one); the radio groups StackedNo 61, AxesNone 64 and
	/// FillModeSolid 68 (+ enum value); personalize 74..76; Antialiasing 77; RotateY 79,
	/// RotateX 80, Rotate 81; the Y axis commands 29523..29528 and the X axis ones six ids later
	/// (29529..29534); the dock commands 29540 + DockArea; Zoom100 29554 and the zoom steps; the
	/// compact popup 29558 and its items CompactNone 29559 (+ step index). Context menus are
	/// popup commands too: GetCommandMenu answers their index (33 point, 34 chart background,
	/// 35 axis, 36 title, 39 custom gridline, 99 legend box and data grid). The gallery selector
	/// is index 27 (the properties dialog lists its sub-commands, extension galleries are added
	/// under it), the colour editor of the dialogs index 19 (ColorCombo); the dock commands form
	/// one radio group whose head (ToolLeft, also named ToolTop) gets the DockArea as offset.
	/// </summary>
	public enum CommandId
	{
		FirstPredefined		= 29440,
		ExportFile			= 29441,
		Print				= 29442,
		PrintPreview		= 29443,
		PageSetup			= 29444,
		Show3D				= 29445,
		View3D				= 29446,
		Cluster				= 29447,
		Zoom				= 29448,
		Options				= 29449,
		EditTitle			= 29450,
		ToolBar				= 29451,
		MenuBar				= 29452,
		LegendBox			= 29453,
		DataGrid			= 29456,
		ExportBitmap		= 29463,
		ExportMetafile		= 29464,
		ExportData			= 29460,
		BringSeriesToFront	= 29461,
		SendSeriesToBack	= 29462,
		Font				= 29465,
		PointLabels			= 29466,
		Color				= 29468,
		TextColor			= 29469,
		ColorCombo			= 29459,
		ColorSelector		= 29478,
		ShowText			= 29477,
		ContextMenuAxis		= 29475,
		Line				= 29481,
		StackedNo			= 29501,
		AxesNone			= 29504,
		FillModeSolid		= 29508,
		Gallery				= 29467,
		LoadPersonalized	= 29514,
		SavePersonalized	= 29515,
		RestoreDefaults		= 29516,
		Antialiasing		= 29517,
		PaletteSelector		= 29518,
		RotateY				= 29519,
		RotateX				= 29520,
		Rotate				= 29521,
		AxesOptionsDialog	= 29522,
		AxisGrid			= 29523,
		AxisInterlaced		= 29524,
		AxisVisible			= 29525,
		AxisShowLabels		= 29526,
		AxisVertical		= 29527,
		Axis2Levels			= 29528,
		AxisXGrid			= 29529,
		AxisXInterlaced		= 29530,
		AxisXVisible		= 29531,
		AxisXShowLabels		= 29532,
		AxisXVertical		= 29533,
		AxisX2Levels		= 29534,
		ToolLeft			= 29540,
		ToolTop				= ToolLeft,
		PrintDialog			= 29544,
		Zoom100				= 29554,
		Zoom150				= 29555,
		Zoom200				= 29556,
		Zoom400				= 29557,
		CompactNone			= 29559,
		CompactDay			= 29560,
		CompactMonth		= 29562,
		CompactQuarter		= 29563,
		CompactYear			= 29564,
		// Names the statistical extension uses.
		TopLegendBox = ToolTop,
		FontLegend = Font,
	}
}
