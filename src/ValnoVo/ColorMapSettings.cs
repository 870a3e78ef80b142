/*
 * Holds a chart's color-map settings, persists them through IPersistWrapper, and turns them into
 * ConditionalAttributes bands that split the Y axis range. ApplyConditionalColors acts only when
 * IsDataInsufficient is true. It colors the bands with a ColorBlender between the two colors when
 * both are set, and otherwise with a ColorFader from a single base color. That base color is
 * stored in m_mapColor, and m_mapAttributes records that the mapping ran.
 */
using System.Drawing;
using DravoTec.WinForms;

namespace ValnoVo {
	internal class ColorMapSettings {
		public ColorMapSettings(ChartInfo chartInfo) {
			this.m_chartInfo = chartInfo;
			// The default of 5 steps matches the default used when MapSteps is serialized.
			this.m_mapSteps = 5;
		}
		public Color ColorFrom {
			get {
				return this.m_colorFrom;
			}
			set {
				this.m_colorFrom = value;
			}
		}
		public Color ColorTo {
			get {
				return this.m_colorTo;
			}
			set {
				this.m_colorTo = value;
			}
		}
		public int MapSteps {
			get {
				return this.m_mapSteps;
			}
			set {
				this.m_mapSteps = value;
			}
		}
		public bool MapAttributes {
			get {
				return this.m_mapAttributes;
			}
			set {
				this.m_mapAttributes = value;
			}
		}
		public Color MapColor {
			get {
				return this.m_mapColor;
			}
		}

        /// <summary>
        /// The same sequence of keys both reads and writes, with the direction chosen by output and
        /// the wrapper.
        /// </summary>
        public void SerializeSettings(bool output, ValnoVo.Data.IPersistWrapper persistWrapper, DataItem dataItem, LoadFlags loadFlags)
        {
            AppHelpers.SerializeColor(output, persistWrapper, "ColorFrom", ref this.m_colorFrom);
            AppHelpers.SerializeColor(output, persistWrapper, "ColorTo", ref this.m_colorTo); 
            persistWrapper.Serialize("MapAttributes", ref this.m_mapAttributes, false);
            AppHelpers.SerializeColor(output, persistWrapper, "MapColor", ref this.m_mapColor);
            persistWrapper.Serialize("MapSteps", ref this.m_mapSteps, 5);
        }

		internal bool IsDataInsufficient {
			get {
				// The result is false with no series, true with exactly one series, and with more
				// series it depends on whether the data source has data.
				int count = this.m_chartInfo.m_chart.Series.Count;
				if (count == 0)
					return false;
				if (count <= 1)
					return true;
				return !this.m_chartInfo.m_dataSource.HasData;
			}
		}
		
		internal void ApplyConditionalColors(Chart chart, bool createItems, bool useExistingCount) {
            ConditionalAttributesCollection conditionalAttributesCollection = chart.ConditionalAttributes;
			GlobalInfo globalInfo = this.m_chartInfo.GlobalInfo;
			int steps;
			if (useExistingCount)
				steps = conditionalAttributesCollection.Count;
			else
				steps = this.m_mapSteps;
			// The method continues only when IsDataInsufficient is true, so at least one series
			// exists for the Series[0] read below.
			if (!this.IsDataInsufficient)
				return;
			if (createItems)
			{
                if (conditionalAttributesCollection.Count != 0)
					conditionalAttributesCollection.Clear();
			}
			if (globalInfo.Configure)
			{
				LegendItemAttributes seriesItems = new LegendItemAttributes();
				seriesItems.Visible = false;
				// In configure mode the series entries are hidden from the legend, which leaves
				// the bands to describe the colors.
				chart.LegendBox.ItemAttributes[chart.Series] = seriesItems;
			}
			this.m_mapColor = chart.Series[0].Color;
			ColorBlender colorBlender = null;
			// The first series' color is used unless exactly one of From or To is set, in which
			// case that color is used. When both are set, the colors blend from one to the other.
			if (!this.m_colorFrom.IsEmpty)
			{
				if (!this.m_colorTo.IsEmpty)
					colorBlender = new ColorBlender(this.m_colorFrom, this.m_colorTo, steps);
				else
					this.m_mapColor = this.m_colorFrom;
			}
			else if (!this.m_colorTo.IsEmpty)
			{
				this.m_mapColor = this.m_colorTo;
			}
			ColorFader shadeGenerator = new ColorFader(this.m_mapColor, steps);
            Axis axis = chart.AxisY;
			// Axis 0..100 with 5 steps gives step 20 and "G" labels such as "0 - 20". Axis 0..10
			// with 4 steps gives step 2.5, which switches to "F02" labels such as "0.00 - 2.50".
			double step = (axis.Max - axis.Min) / steps;
			double from = axis.Min;
			string format = "G";
			if (step != (int)step || from + step != (int)(from + step))
			{
				format = "F02";
			}
			format = "{0:" + format + "} - {1:" + format + "}";
			double to;
			ConditionalAttributes conditionalAttributes;
			for (int i = 0; i < steps; i++)
			{
				to = from + step;
				if (createItems)
				{
					conditionalAttributes = new ConditionalAttributes();
					conditionalAttributes.Condition.From = from;
					conditionalAttributes.Condition.To = to;
					// All bands except the last are open at their upper end, so the last one also
					// covers the axis maximum.
					conditionalAttributes.Condition.ToOpen = (i != steps - 1);
					conditionalAttributes.Text = string.Format(format, from, to);
				}
				else
				{
					// This reuses the existing items, which requires the collection to hold at
					// least steps entries. With useExistingCount, steps equals the collection
					// count.
					conditionalAttributes = conditionalAttributesCollection[i];
				}
				if (colorBlender == null)
				{
					conditionalAttributes.Color = shadeGenerator.NextColor();
				}
				else
				{
					conditionalAttributes.Color = colorBlender.NextColor();
				}
				if (createItems)
					conditionalAttributesCollection.Add(conditionalAttributes);
				from = to;
			}
			this.m_mapAttributes = true;
		}

		private Color m_colorFrom;
		private Color m_colorTo;
		private int m_mapSteps;
		private bool m_mapAttributes;
		private Color m_mapColor;
		private ChartInfo m_chartInfo;
	}
}
