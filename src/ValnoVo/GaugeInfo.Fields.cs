/*
 * The fields of GaugeInfo, which its other parts use: the gauge control and its type, the style
 * (preset) index, the modified flag, the context menu, and the palette tables. The palettes are
 * those of the chart (ChartInfo.PaletteNames) under the gauge library's names; each has a
 * background (PaletteColors) from which the colours the embedded displays ask for (AmbientDisplay)
 * are derived: text that reads on the background, a darker border and a slightly shaded
 * alternate background.
 */
namespace ValnoVo
{
	using System.Drawing;
	using System.Windows.Forms;
	using DravoTec.WinForms.Gauge;

	internal partial class GaugeInfo
	{
		/// <summary>
		/// The gauge control (also m_control once created).
		/// </summary>
		internal BaseGauge gauge;
		/// <summary>
		/// The kind of gauge CreateControl makes; set by Out-Gauge -Type, a template or a gadget
		/// file.
		/// </summary>
		internal GaugeType gaugeType;
		/// <summary>
		/// The style preset of the gauge type (Out-Gauge -Style, persisted as "Style").
		/// </summary>
		internal int chartIndex;
		private bool isModified;
		private ToolStripDropDownMenu contextMenu;

		internal static string[] paletteNames;
		private static Color[] paletteColors;
		private static Color[] textColors;
		private static Color[] borderColors;
		private static Color[] backgroundColors;
		private static Color[] alternateColors;

		/// <summary>
		/// The gauge's type, as the configuration panes show it.
		/// </summary>
		internal GaugeType Type
		{
			get { return gaugeType; }
		}

		/// <summary>
		/// Fills the derived colour tables from the palette backgrounds.
		/// </summary>
		private static void BuildAmbientColors()
		{
			Color[] backgrounds = PaletteColors;
			int count = backgrounds.Length;
			backgroundColors = new Color[count];
			textColors = new Color[count];
			borderColors = new Color[count];
			alternateColors = new Color[count];
			for (int i = 0; i < count; i++)
			{
				Color back = backgrounds[i];
				backgroundColors[i] = back;
				bool dark = back.GetBrightness() < 0.5f;
				textColors[i] = dark ? Color.White : Color.Black;
				borderColors[i] = dark ? ControlPaint.Light(back) : ControlPaint.Dark(back, 0.2f);
				alternateColors[i] = dark ? ControlPaint.Light(back, 0.1f) : ControlPaint.Dark(back, 0.05f);
			}
		}

		internal partial class GaugeMultiData
		{
			private GaugeType gaugeType;
		}

		internal partial class AmbientDisplay
		{
			private BaseGauge gauge;
			/// <summary>
			/// Position of the gauge's palette in paletteNames (FindPaletteIndex).
			/// </summary>
			private int paletteIndex;

			static AmbientDisplay()
			{
				BuildAmbientColors();
			}
		}
	}
}
