using System;
using System.Drawing;
using System.Globalization;
using DravoTec.WinForms.Internal.Highlight;

namespace DravoTec.WinForms.Internal
{
	/// <summary>
	/// What the chart offers to its attribute objects, axes, bars and galleries.
	/// </summary>
	public interface IAmbient : IFrameAmbient
	{
		CultureInfo Culture { get; }
		bool DesignMode { get; }
		bool RightToLeft { get; }
		bool HasEvent { get; }
		bool HasExtensions { get; }
		AttributesBase GlobalAttributes { get; }
		ScaleInfoBase ScaleInfo { get; }
		IHighlightManager HighlightManager { get; }
		ILegendItemCollection[] LegendBoxItems { get; }
		void AfterUserChange();
		ICommand GetCommand(CommandId id);
		Color GetDefaultSeriesColor(int index);
		Color GetPaletteColor(int index);
		void GetSeriesAxes(int series, out AxisX axisX, out AxisY axisY);
		string GetStringFromTable(string key);
		bool IsSeriesVisible(int series);
		void PrepareGraphics(IGraphicsEx gx);
		void ReloadLegendBox();
		void Repaint(RepaintFlags flags);
		void ReplaceAxis(Axis oldAxis, Axis newAxis);
		void SetFocus();
		bool ShowPropertiesDialog(object context, int pageNumber);
		void UpdateScaleInfo(IGraphicsEx gx, bool printing, Rectangle bounds);
	}
}
