using System;
using DravoTec.WinForms;

namespace ValnoVo
{
    class AxisAdjuster
    {
        /// <summary>
        /// Applies smart settings to the chart. If the given flag is set, verify if the chart is using an inappropriate axis configuration.
        /// </summary>
        /// <example> This sample shows how to use AxisAdjuster.ApplySmartSettings(...)
        /// <code>
        /// AxisAdjuster.ApplySmartSettings(theChart, SmartSettings.AxisY | SmartSettings.Decimals, true);
        /// </code>
        /// </example>
        /// <param name="chart">Reference to the chart.</param>
        /// <param name="settings">SmartSettings to consider for this verification. Possible values are SmartSettings.AxisY, SmartSettings.Decimals or both combined.</param>
        /// <param name="reloadData">If set to true, this method reloads the chart's data. This may take some time in the case of large data sources.</param>
        public static void ApplySmartSettings(Chart chart, SmartSettings settings, bool reloadData)
        {
            if ((settings & SmartSettings.AxisY) != 0)
            {
                // Skipped when there are fewer than two points or the series are stacked;
                // otherwise AssignSecondaryAxes runs, and only a true result leads to a reload.
                if (!(chart.Data.Points < 2 // Only multi-points and multi-series charts really need to be verified
                    || chart.AllSeries.Stacked != Stacked.No  // chart is stacked so there will be only one axis
                    || !SeriesAxisGroup.AssignSecondaryAxes(chart) // chart's data is all on the same order of scale
                    ))
                {
                    if (reloadData) // reload data only when necessary, it may take some time on large data sources
                    {
                        chart.DataSourceSettings.ReloadData();
                    }
                }
            }
            if ((settings & SmartSettings.Decimals) != 0)
            {
                foreach (AxisY axis in chart.AxesY)
                {
                    // view is too small to use 0 decimals
                    if (Math.Abs(axis.Max - axis.Min) <= 2)
                    {
                        axis.LabelsFormat.Decimals = 2;
                    }
                }
            }

            // One point gives no width to scale against, so the top is raised by a tenth of the
            // span, e.g. 0..50 becomes 0..55.
            if (chart.Data.Points == 1)
            {
                foreach (AxisY axis in chart.AxesY)
                {
                    axis.Max += (axis.Max - axis.Min) / 10;
                    axis.AdjustScale();
                    axis.AutoScale = true;
                }
            }
        }
    }

}
