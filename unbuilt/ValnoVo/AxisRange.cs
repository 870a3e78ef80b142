/*
 * Decides whether a chart's series differ enough in scale to need separate Y axes, and assigns
 * those axes when they do. ShouldSplitAxes builds a value range for each series, skipping points
 * equal to HiddenValue, and scores it with MeasureSeparation against the groups formed so far. A
 * series joins the group it scores highest against, and Merge widens that group's bounds, unless
 * the best score is below 0.15, in which case the series starts a new group. Group 0 keeps the
 * primary axis, group 1 gets the secondary axis, and each further group gets a newly created axis.
 */
namespace ValnoVo
{
    using DravoTec.WinForms;
    using System;
    using System.Collections.Generic;

    internal class AxisRange
    {
        private const double HiddenValue = 1e108;

        private double minimum;
        private double maximum;
        /// <summary>
        /// Chart series indexes in this group; null until AddSeries first runs, which
        /// ShouldSplitAxes does for every group before AssignAxes.
        /// </summary>
        private List<int> seriesIndexes;

        public AxisRange(double min, double max)
        {
            this.minimum = min;
            this.maximum = max;
        }

        public void AddSeries(int series)
        {
            if (this.seriesIndexes == null)
            {
                this.seriesIndexes = new List<int>();
            }
            this.seriesIndexes.Add(series);
        }

        private static AxisRange FromSeries(DataValues data, int series)
        {
            // A hidden first point seeds the range with 0.0, so zero always stays inside it; for
            // example, [hidden, 5, 8] gives [0, 8].
            double min = data[series, 0];
            if (min == HiddenValue)
            {
                min = 0.0;
            }
            double max = min;
            for (int i = 1; i < data.Points; i++)
            {
                double value = data[series, i];
                if (value != HiddenValue)
                {
                    min = Math.Min(value, min);
                    max = Math.Max(value, max);
                }
            }
            return new AxisRange(min, max);
        }

        /// <summary>
        /// Scores how alike two ranges are, where a higher score means more overlap and closer
        /// spans. ratio is the larger span over the smaller and is at least 1; a zero span makes it
        /// infinite, or NaN when both spans are zero.
        /// </summary>
        internal double MeasureSeparation(AxisRange other)
        {
            double span = this.GetSpan();
            double otherSpan = other.GetSpan();
            double ratio;
            double overlap;
            if (span > otherSpan)
            {
                ratio = span / otherSpan;
            }
            else
            {
                ratio = otherSpan / span;
            }
            // Disjoint ranges score negative in proportion to the gap: [0,10] against [20,30]
            // gives -(1*10)/20 = -0.5, and ranges that only touch score zero.
            if (other.GetMinimum() >= this.GetMaximum())
            {
                return -(ratio * (other.GetMinimum() - this.GetMaximum())) / (span + otherSpan);
            }
            if (this.GetMinimum() >= other.GetMaximum())
            {
                return -(ratio * (this.GetMinimum() - other.GetMaximum())) / (span + otherSpan);
            }
            // When one range lies inside the other, or both share a minimum, the score is 2/ratio:
            // [0,100] holding [10,20] gives 0.2, enough to merge, while [0,1000] holding [10,20]
            // gives 0.02.
            if (other.GetMinimum() >= this.GetMinimum())
            {
                if ((other.GetMinimum() == this.GetMinimum()) || (other.GetMaximum() <= this.GetMaximum()))
                {
                    return (2.0 / ratio);
                }
                overlap = this.GetMaximum() - other.GetMinimum();
            }
            else
            {
                if (this.GetMaximum() <= other.GetMaximum())
                {
                    return (2.0 / ratio);
                }
                overlap = other.GetMaximum() - this.GetMinimum();
            }
            // Partial overlap: [0,10] against [5,25] has an overlap of 5 and a ratio of 2, so it
            // scores (0.5+0.25)/2 = 0.375.
            return (((overlap / span) + (overlap / otherSpan)) / ratio);
        }

        internal void Merge(AxisRange other, int series)
        {
            this.SetMinimum(Math.Min(this.GetMinimum(), other.GetMinimum()));
            this.SetMaximum(Math.Max(this.GetMaximum(), other.GetMaximum()));
            this.AddSeries(series);
        }

        internal void AssignAxes(Chart chart, AxisY axis, bool makeVisible)
        {
            foreach (int series in this.seriesIndexes)
            {
                chart.Series[series].AxisY = axis;
            }
            if (makeVisible)
            {
                axis.Visible = true;
            }
        }

        internal static bool ShouldSplitAxes(Chart chart)
        {
            DataValues data = chart.Data;
            // Fewer than two series leave the chart untouched.
            if (data.Series < 2)
            {
                return false;
            }
            List<AxisRange> ranges = new List<AxisRange>();
            AxisRange first = FromSeries(data, 0);
            first.AddSeries(0);
            ranges.Add(first);
            for (int i = 1; i < data.Series; i++)
            {
                AxisRange current = FromSeries(data, i);
                double bestScore = double.MinValue;
                AxisRange bestRange = null;
                foreach (AxisRange range in ranges)
                {
                    double score = current.MeasureSeparation(range);
                    if (score > bestScore)
                    {
                        bestScore = score;
                        bestRange = range;
                    }
                }
                // Each series is compared with the group bounds as already widened by earlier
                // merges. A NaN score never beats bestScore, so if every score is NaN, bestScore
                // stays at double.MinValue and a new group is made, which keeps bestRange non-null
                // in the merge branch.
                if (bestScore < 0.15)
                {
                    current.AddSeries(i);
                    ranges.Add(current);
                }
                else
                {
                    bestRange.Merge(current, i);
                }
            }
            if (ranges.Count == 1)
            {
                return false;
            }
            // The first group keeps AxisY without changing its visibility; the other groups' axes
            // are made visible, and axes beyond AxisY2 are numbered by group index and added to
            // AxesY.
            ranges[0].AssignAxes(chart, chart.AxisY, false);
            ranges[1].AssignAxes(chart, chart.AxisY2, true);
            for (int j = 2; j < ranges.Count; j++)
            {
                AxisY axisY = new AxisY(j);
                ranges[j].AssignAxes(chart, axisY, true);
                chart.AxesY.Add(axisY);
            }
            return true;
        }

        public double GetMaximum()
        {
            return this.maximum;
        }

        public void SetMaximum(double value)
        {
            this.maximum = value;
        }

        public double GetSpan()
        {
            return (this.maximum - this.minimum);
        }

        public void SetMinimum(double value)
        {
            this.minimum = value;
        }

        public double GetMinimum()
        {
            return this.minimum;
        }
    }
}
