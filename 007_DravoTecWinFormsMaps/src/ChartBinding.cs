using System;
using System.Drawing;

namespace DravoTec.WinForms.Maps
{
	/// <summary>
	/// Watches the chart a map gallery is attached to for changes the user makes to its
	/// attributes, and hands the gallery the chart-wide label settings (visibility and font)
	/// that parent regions take over from their sub-regions.
	/// </summary>
	internal class ChartBinding
	{
		Chart chart;
		bool modified;

		internal ChartBinding(Chart chart)
		{
			this.chart = chart;
			// A new binding counts as changed, so the first paint styles every region.
			modified = true;
			if (chart != null)
				chart.AttributesChanged += new EventHandler(OnAttributesChanged);
		}

		private void OnAttributesChanged(object sender, EventArgs e)
		{
			modified = true;
		}

		/// <summary>
		/// Whether the chart's attributes changed since the regions were last styled.
		/// </summary>
		internal bool IsModified()
		{
			return modified;
		}

		internal void SetModified(bool value)
		{
			modified = value;
		}

		/// <summary>
		/// Label settings are passed on to parent regions only while a chart is attached.
		/// </summary>
		internal bool IsPropagationEnabled()
		{
			return chart != null;
		}

		internal bool GetTextVisible()
		{
			return chart != null && chart.AllSeries.PointLabels.Visible;
		}

		internal Font GetFont()
		{
			if (chart == null)
				return null;
			Font font = chart.AllSeries.PointLabels.Font;
			return font != null ? font : chart.Font;
		}
	}
}
