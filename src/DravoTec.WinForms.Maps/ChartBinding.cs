using System;
using System.Drawing;

namespace DravoTec.WinForms.Maps
{
	/// <summary>
	/// Binds a map gallery to the chart it is attached to: watches the chart's attributes and its
	/// data for changes (new data is converted into the regions again), and hands the gallery the
	/// chart-wide label settings (visibility and font) that parent regions take over from their
	/// sub-regions.
	/// </summary>
	internal class ChartBinding
	{
		Chart chart;
		MapGallery gallery;
		bool modified;
		/// <summary>
		/// A digest of the chart's data (counts and values) as last converted.
		/// </summary>
		double dataDigest;

		internal ChartBinding(Chart chart, MapGallery gallery)
		{
			this.chart = chart;
			this.gallery = gallery;
			// A new binding counts as changed, so the first paint styles every region.
			modified = true;
			if (chart != null)
			{
				chart.AttributesChanged += new EventHandler(OnAttributesChanged);
				dataDigest = DataDigest();
			}
		}

		/// <summary>
		/// The chart's data (the values as the user set them, not the map's region totals) reduced
		/// to one number that changes when a count or a value changes.
		/// </summary>
		private double DataDigest()
		{
			DataValues data = chart.Data;
			int series = data.Series;
			int points = data.Points;
			double digest = series * 7919d + points;
			// Sample data is saved as its counts alone, so a chart just loaded may have counts
			// before values (the values are made on its next paint).
			for (int s = 0; s < series && data.Y.HasData; s++)
				for (int p = 0; p < points; p++)
					digest = digest * 1.000003d + data[s, p] * (1 + ((s * 31 + p) % 97));
			return digest;
		}

		private void OnAttributesChanged(object sender, EventArgs e)
		{
			modified = true;
		}

		/// <summary>
		/// Whether the chart's attributes or data changed since the regions were last styled.
		/// </summary>
		internal bool IsModified()
		{
			if (chart != null && gallery != null)
			{
				double digest = DataDigest();
				if (!digest.Equals(dataDigest))
				{
					dataDigest = digest;
					modified = true;
					// The regions' values are summed from the chart's data again.
					((DravoTec.WinForms.Internal.IGalleryTypeEx)gallery).ConvertData(-1);
				}
			}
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
