/*
 * Applies automatic axis adjustments to a chart according to the SmartSettings flags.
 */
namespace ValnoVo
{
    using DravoTec.WinForms;
    using System;

    internal class ChartAxisConfigurator
    {
        public ChartAxisConfigurator()
        {
        }

        public static void ApplyAxisSettings(Chart chart, SmartSettings settings, bool reload)
        {
            // ShouldSplitAxes runs before reload is tested, so the axes are split whenever the
            // AxisY flag is set, there are at least two points and the series are unstacked;
            // reload only decides whether the data is reloaded afterwards.
            if (((settings & SmartSettings.AxisY) != 0) && (chart.Data.Points >= 2) && (chart.AllSeries.Stacked == Stacked.No) && AxisRange.ShouldSplitAxes(chart) && reload)
            {
                chart.DataSourceSettings.ReloadData();
            }
            if ((settings & SmartSettings.Decimals) != 0)
            {
                foreach (AxisY axis in chart.AxesY)
                {
                    // Axes spanning 2 or less get two decimals in their labels.
                    if (Math.Abs((double) (axis.Max - axis.Min)) <= 2.0)
                    {
                        axis.LabelsFormat.Decimals = 2;
                    }
                }
            }
            if (chart.Data.Points == 1)
            {
                foreach (AxisY axis in chart.AxesY)
                {
                    // With a single point, Max is raised by a tenth of the span before rescaling;
                    // for example, Min 0 and Max 50 gives Max 55.
                    axis.Max += (axis.Max - axis.Min) / 10.0;
                    axis.AdjustScale();
                    axis.AutoScale = true;
                }
            }
        }
    }
}
