using System;
using System.Collections.Generic;
using DravoTec.WinForms;

namespace ValnoVo
{
    /// <summary>
    /// Collects the value range and the indexes of the series that share one Y axis.
    /// </summary>
    class SeriesAxisGroup
    {
        public double GetMinimum()
        {
            return m_min;
        }
        public void SetMinimum(double value)
        {
            m_min = value;
        }
        public double GetMaximum()
        {
            return m_max;
        }
        public void SetMaximum(double value)
        {
            m_max = value;
        }
        public double GetSpan()
        {
            return m_max - m_min;
        }

        private double m_min, m_max;
        private List<int> m_seriesIndex;

        public SeriesAxisGroup(double min, double max)
        {
            m_min = min;
            m_max = max;
        }

        public void AddSeries(int index)
        {
            if (m_seriesIndex == null)
            {
                m_seriesIndex = new List<int>();
            }
            m_seriesIndex.Add(index);
        }

        /// <summary>
        /// 1e108 marks a missing value and is skipped. If the first point is missing, 0 is taken as
        /// its start, so the range always includes 0.
        /// </summary>
        private static SeriesAxisGroup GetAxis(DataValues d, int series)
        {
            double min = d[series, 0];
            if (min == Chart.Hidden) min = 0;
            double max = min;

            for (int i = 1; i < d.Points; i++)
            {
                double val = d[series, i];
                if (val != Chart.Hidden)
                {
                    min = Math.Min(val, min);
                    max = Math.Max(val, max);
                }
            }
            return new SeriesAxisGroup(min, max);
        }

        /// <summary>
        /// Higher means a better fit. Ranges that don't meet give a negative score, scaled by how
        /// far apart they are and by the ratio of their spans. One range inside the other gives 2
        /// divided by that ratio. A partial overlap adds the overlap's share of each span and
        /// divides by the ratio. A zero span scores 2 if its value lies within the other range, else 0.
        /// </summary>
        internal double GetOverlapScore(SeriesAxisGroup other)
        {
            double ampl1 = this.GetSpan();
            double amplOther = other.GetSpan();
            if (ampl1 == 0 || amplOther == 0)
            {
                // A flat series fits a range that holds its value.
                bool inside = ampl1 == 0
                    ? this.GetMinimum() >= other.GetMinimum() && this.GetMinimum() <= other.GetMaximum()
                    : other.GetMinimum() >= this.GetMinimum() && other.GetMinimum() <= this.GetMaximum();
                return inside ? 2 : 0;
            }
            // Always 1 or more; spans of 10 and 1000 give 100.
            double amplUnion = ampl1 > amplOther ? ampl1 / amplOther : amplOther / ampl1;

            // the ranges don't overlap
            if (other.GetMinimum() >= this.GetMaximum())
            {
                return -(amplUnion * (other.GetMinimum() - this.GetMaximum())) / (ampl1 + amplOther);
            }
            if (this.GetMinimum() >= other.GetMaximum())
            {
                return -(amplUnion * (this.GetMinimum() - other.GetMaximum())) / (ampl1 + amplOther);
            }

            // there is an overlap
            double delta;
            if (other.GetMinimum() >= this.GetMinimum())
            {
                if (other.GetMinimum() == this.GetMinimum() || other.GetMaximum() <= this.GetMaximum())
                {
                    return 2 / amplUnion;
                }
                delta = this.GetMaximum() - other.GetMinimum();
            }
            else
            {
                if (this.GetMaximum() <= other.GetMaximum())
                {
                    return 2 / amplUnion;
                }
                delta = other.GetMaximum() - this.GetMinimum();
            }

            // Example: 0..10 against 5..20 overlaps by 5, so (5/10 + 5/15) / 1.5 ≈ 0.56.
            return (delta / ampl1 + delta / amplOther) / amplUnion;
        }

        internal void MergeWith(SeriesAxisGroup other, int seriesIndex)
        {
            // The group's range widens to cover both, so later scores use the wider range.
            this.SetMinimum(Math.Min(this.GetMinimum(), other.GetMinimum()));
            this.SetMaximum(Math.Max(this.GetMaximum(), other.GetMaximum()));
            this.AddSeries(seriesIndex);
        }

        internal void AssignAxis(Chart chart, AxisY axis, bool visible)
        {
            // m_seriesIndex is filled before any group reaches this method.
            foreach (int i in m_seriesIndex)
            {
                chart.Series[i].AxisY = axis;
            }
            if (visible)
            {
                axis.Visible = true;
            }
        }


        /// <summary>
        /// Intelligently separates the series that are on different orders of magnitudes on different axes.
        /// </summary>
        /// <param name="chart">The chart reference.</param>
        /// <returns>True if adjustments were needed, or false otherwise.</returns>
        internal static bool AssignSecondaryAxes(Chart chart)
        {
            DataValues d = chart.Data;

            // there's only 1 series, we don't need to improve anything
            if (d.Series < 2) return false;

            List<SeriesAxisGroup> axes = new List<SeriesAxisGroup>();

            SeriesAxisGroup axis = GetAxis(d, 0);
            axis.AddSeries(0);
            axes.Add(axis);

            // Greedy and order-dependent: each series joins the existing group with the best
            // score, or starts a new group.
            for (int i = 1; i < d.Series; i++)
            {
                SeriesAxisGroup current = GetAxis(d, i);
                double bestFit = Double.MinValue;
                SeriesAxisGroup best = null;

                foreach (SeriesAxisGroup improvedAxis in axes)
                {
                    double fit = current.GetOverlapScore(improvedAxis);
                    if (fit > bestFit)
                    {
                        bestFit = fit;
                        best = improvedAxis;
                    }
                }

                // the series doesn't fit in with the current axes
                if (bestFit < 0.15)
                {
                    current.AddSeries(i);
                    axes.Add(current);
                }
                else
                {
                    best.MergeWith(current, i);
                }
            }

            if (axes.Count == 1)
            {
                return false;
            }

            // The first group stays on the main axis and the second goes to AxisY2; any further
            // groups get new axes added to AxesY.
            axes[0].AssignAxis(chart, chart.AxisY, false);
            axes[1].AssignAxis(chart, chart.AxisY2, true);

            for (int i = 2; i < axes.Count; i++)
            {
                AxisY newAxis = new AxisY(i);
                axes[i].AssignAxis(chart, newAxis, true);
                chart.AxesY.Add(newAxis);
            }

            return true;
        }
    }
}
