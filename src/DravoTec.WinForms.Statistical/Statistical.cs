/*
 * Two curve studies fit each series' x and y data. StudyLowess sorts a series by x and runs a
 * locally weighted linear smoother whose window size comes from Tension. It keeps the smoothed
 * values, robustness weights and residuals of every series. StudyPolynomialRegression builds
 * least-squares normal equations from power sums and solves them by Gaussian elimination with
 * partial pivoting. It exposes the coefficients, a point evaluator and a text form of the
 * polynomial. Setters mark a study dirty, and Paint, Coefficients, Evaluate and GetValue call
 * CalculateCurveIfDirty before reading the per-series arrays.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.ComponentModel;
using System.Text;

namespace DravoTec.WinForms.Statistical
{
    [TypeConverter(typeof(InstanceDescriptorConverter))]
    public sealed class StudyLowess : StudyFormula, IStudy
    {
        /// <summary>
        /// A window takes 0.2 of a series' points, and never fewer than two.
        /// </summary>
        const double DefaultTension = 0.2;
        /// <summary>
        /// Smoothed y values per series, index-aligned with curvesX.
        /// </summary>
        double[][] curves;
        /// <summary>
        /// Each series' x values after sorting; the smoothed curve is drawn against these.
        /// </summary>
        double[][] curvesX;
        double[][] weights;
        /// <summary>
        /// Smooth also uses these arrays as scratch for FitPoint's local weights before it
        /// overwrites them with y minus the smoothed value.
        /// </summary>
        double[][] residuals;
        double tension;

        public StudyLowess() : base(StudyType.Analysis, 33)
        {
            tension = DefaultTension;
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public StudyLowess(int id) : base(id)
        {
            tension = DefaultTension;
        }

        protected override void Serialize(bool bSaving, DravoTec.WinForms.Internal.IPersistBase pers)
        {
            base.Serialize(bSaving, pers);
            pers.Serialize("Tension", ref tension, DefaultTension);
        }

        /// <summary>
        /// All four per-series arrays are rebuilt each time, so a changed series count is picked
        /// up. Values are copied before sorting, so the calculators' own arrays are not reordered.
        /// </summary>
        protected override void CalculateCurve()
        {
            curves = new double[SeriesCount][];
            curvesX = new double[SeriesCount][];
            weights = new double[SeriesCount][];
            residuals = new double[SeriesCount][];
            for (int i = 0; i < SeriesCount; i++)
            {
                int count = Calculators[i].Data.Length;
                curves[i] = new double[count];
                weights[i] = new double[count];
                residuals[i] = new double[count];
                double[] dataX = new double[count];
                double[] data = new double[count];
                Calculators[i].DataX.CopyTo(dataX, 0);
                Calculators[i].Data.CopyTo(data, 0);
                // Array.Sort with keys and items sorts x ascending and moves each y with its x,
                // which the window sliding in Smooth relies on.
                Array.Sort(dataX, data);
                // A single pass (iterations 0) with delta 0; Smooth raises delta itself for series
                // over 100 points. The robustness weights it ends with are stored but never fed
                // back into a fit here.
                Smooth(dataX, data, count, tension, 0, 0.0, curves[i], weights[i], residuals[i]);
                curvesX[i] = dataX;
            }
        }

        /// <summary>
        /// For each anchor point FitPoint fits a window of windowSize neighbours. Points within
        /// delta of the previous anchor are interpolated instead of fitted. After each pass,
        /// residuals and bisquare robustness weights are recomputed. Returns false only for fewer
        /// than two points.
        /// </summary>
        static bool Smooth(double[] x, double[] y, int count, double span, int iterations, double delta, double[] smoothed, double[] robustWeights, double[] residuals)
        {
            // With fewer than two points there is nothing to smooth; a single point is copied as
            // is, and zero points leave the empty arrays.
            if (count < 2)
            {
                if (count == 1)
                    smoothed[0] = y[0];
                return false;
            }
            if (count > 100)
            {
                // Large series fit anchors only every fiftieth of the x range: x from 0 to 500
                // gives delta 10, and points in between are interpolated.
                delta = (x[count - 1] - x[0]) / 50.0;
            }
            // span times count, truncated and clamped to [2, count]: span 0.2 with 30 points gives
            // 6; with 5 points it gives 1, which becomes 2.
            int windowSize = Math.Max(Math.Min((int)(span * count), count), 2);
            int i;
            // Runs iterations + 1 passes; FitPoint is told to apply robustness weights only when
            // iteration exceeds 1.
            for (int iteration = 0; iteration <= iterations; iteration++)
            {
                int left = 0;
                int right = windowSize - 1;
                // last is the most recently fitted index; -1 means none yet, so no interpolation
                // happens for i = 0.
                int last = -1;
                i = 0;
                do
                {
                    // The window slides right while the next point on the right is strictly closer
                    // to x[i] than the leftmost one, keeping windowSize points.
                    while (right < count - 1)
                    {
                        double toLeft = x[i] - x[left];
                        double toRight = x[right + 1] - x[i];
                        if (toLeft <= toRight)
                        {
                            break;
                        }
                        left++;
                        right++;
                    }
                    // The residuals array is passed as FitPoint's weights buffer; it is
                    // overwritten with real residuals after the pass.
                    bool fitted = FitPoint(x, y, count, x[i], out smoothed[i], left, right, residuals, iteration > 1, robustWeights);
                    if (!fitted)
                    {
                        // When every weight is zero, the point keeps its raw y value.
                        smoothed[i] = y[i];
                    }
                    // Skipped points get the straight line between the two fitted values: last at
                    // x=0 smoothed 1 and i at x=4 smoothed 3 give the point at x=1 alpha 0.25 and
                    // the value 1.5.
                    if (last < i - 1)
                    {
                        double distance = x[i] - x[last];
                        for (int j = last + 1; j < i; j++)
                        {
                            double alpha = (x[j] - x[last]) / distance;
                            smoothed[j] = alpha * smoothed[i] + (1.0 - alpha) * smoothed[last];
                        }
                    }
                    last = i;
                    double cut = x[last] + delta;
                    // Scans to the first point beyond x[last] + delta. Points with exactly the
                    // anchor's x copy its value and advance last, so ties are never refitted. With
                    // delta 0 the scan stops at the first larger x.
                    for (i = last + 1; i < count; i++)
                    {
                        if (x[i] > cut)
                        {
                            break;
                        }
                        if (x[i] == x[last])
                        {
                            smoothed[i] = smoothed[last];
                            last = i;
                        }
                    }
                    // The next anchor is the farthest point still within delta, or the one right
                    // after last if there is none. When the scan runs out, i - 1 is count - 1, so
                    // the final point becomes an anchor and the do loop ends after it.
                    i = Math.Max(last + 1, i - 1);
                }
                while (last < count - 1);

                for (i = 0; i < count; i++)
                {
                    residuals[i] = y[i] - smoothed[i];
                }
                for (i = 0; i < count; i++)
                {
                    robustWeights[i] = Math.Abs(residuals[i]);
                }
                // robustWeights briefly holds the sorted absolute residuals. The loop below
                // overwrites it index by index from residuals, so the sort order does not carry
                // into the final weights.
                Array.Sort(robustWeights);
                int lowMiddle = count / 2;
                int highMiddle = count - lowMiddle;
                // Three times the sum of the sorted absolute residuals at positions count/2 and
                // count - count/2: positions 2 and 3 for five points, and position 2 twice for
                // four.
                double scale = 3.0 * (robustWeights[lowMiddle] + robustWeights[highMiddle]);
                double upper = 0.999 * scale;
                double lower = 0.001 * scale;
                for (i = 0; i < count; i++)
                {
                    double residual = Math.Abs(residuals[i]);
                    // Bisquare weights: residuals up to 0.1% of scale weigh 1, residuals above
                    // 99.9% weigh 0, and the rest get (1 - (r/scale)^2)^2; r = scale/2 gives
                    // 0.5625.
                    if (residual <= lower)
                    {
                        robustWeights[i] = 1.0;
                    }
                    else if (residual > upper)
                    {
                        robustWeights[i] = 0.0;
                    }
                    else
                    {
                        double u = 1.0 - residual / scale * (residual / scale);
                        robustWeights[i] = u * u;
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Fits a line at xs by weighted least squares. It uses tricube weights relative to the
        /// half-width h, optionally multiplied by robustness weights, normalised to sum 1, then
        /// tilted so that the sum of weight times y equals the line's value at xs. Returns false
        /// with ys 0 when all weights are zero.
        /// </summary>
        static bool FitPoint(double[] x, double[] y, int count, double xs, out double ys, int left, int right, double[] weights, bool useRobustWeights, double[] robustWeights)
        {
            double range = x[count - 1] - x[0];
            // h is the distance to the farther window end, so the far end weighs about zero.
            double h = Math.Max(xs - x[left], x[right] - xs);
            double upper = 0.999 * h;
            double lower = 0.001 * h;
            double sum = 0.0;
            ys = 0.0;
            int j;
            // The scan can pass right: any point within 0.999·h is included. Indices below left
            // are never visited.
            for (j = left; j < count; j++)
            {
                weights[j] = 0.0;
                double r = Math.Abs(x[j] - xs);
                if (r <= upper)
                {
                    if (r > lower)
                    {
                        // Tricube: r = h/2 gives (1 - 0.125)^3, about 0.67.
                        weights[j] = Math.Pow(1.0 - Math.Pow(r / h, 3.0), 3.0);
                    }
                    else
                    {
                        weights[j] = 1.0;
                    }
                    if (useRobustWeights)
                    {
                        weights[j] = robustWeights[j] * weights[j];
                    }
                    sum += weights[j];
                }
                else if (x[j] > xs)
                {
                    // x is sorted, so every later point is even farther away.
                    break;
                }
            }
            // Weights past rightEnd were not normalised in this call, and the sums below stop
            // here.
            int rightEnd = j - 1;
            if (sum <= 0.0)
            {
                return false;
            }
            for (j = left; j <= rightEnd; j++)
            {
                weights[j] = weights[j] / sum;
            }
            if (h > 0.0)
            {
                double center = 0.0;
                for (j = left; j <= rightEnd; j++)
                {
                    center += weights[j] * x[j];
                }
                // slope holds xs - center until divided by the weighted variance of x. The weights
                // w·(1 + (xs - center)(x - center)/spread) make the sum of w·y equal the weighted
                // regression line at xs.
                double slope = xs - center;
                double spread = 0.0;
                for (j = left; j <= rightEnd; j++)
                {
                    spread += weights[j] * (x[j] - center) * (x[j] - center);
                }
                // If the window's x spread is under 0.1% of the whole x range, the tilt is skipped
                // and ys is the plain weighted mean.
                if (Math.Sqrt(spread) > 0.001 * range)
                {
                    slope /= spread;
                    for (j = left; j <= rightEnd; j++)
                    {
                        weights[j] = weights[j] * (1.0 + slope * (x[j] - center));
                    }
                }
            }
            ys = 0.0;
            for (j = left; j <= rightEnd; j++)
            {
                ys = ys + weights[j] * y[j];
            }
            return true;
        }

        protected override bool Paint(DravoTec.WinForms.Internal.IGraphicsEx gx, Rectangle r, bool printing, int logX, int logY)
        {
            CalculateCurveIfDirty();
            for (int i = 0; i < SeriesCount; i++)
            {
                // The calculators keep their data sorted by value, so the curve is drawn against
                // the x values it was smoothed over, in ascending order. A series with fewer than
                // two values has no curve to draw.
                if (curves[i].Length > 1)
                    Paint(gx, r, printing, logX, logY, curvesX[i], curves[i]);
            }
            return false;
        }

        [DefaultValue(DefaultTension), NotifyParentProperty(true)]
        public double Tension
        {
            get { return tension; }
            // SetDirty makes the next CalculateCurveIfDirty smooth again with the new span.
            set { tension = value; SetDirty(); }
        }

        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public double[][] Weights
        {
            // Unlike Paint, Weights and Residuals do not call CalculateCurveIfDirty, so they show
            // the last calculation.
            get { return weights; }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Browsable(false)]
        public double[][] Residuals
        {
            get { return residuals; }
        }
    }

    [TypeConverter(typeof(InstanceDescriptorConverter))]
    public sealed class StudyPolynomialRegression : StudyFormula, IStudy
    {
        const int DefaultDegree = 2;
        double[][] curves;
        /// <summary>
        /// Per series, the coefficient of x^k is at index k, lowest power first.
        /// </summary>
        double[][] coefficients;
        int degree;

        public StudyPolynomialRegression() : base(StudyType.Analysis, 44)
        {
            Initialize();
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public StudyPolynomialRegression(int id) : base(id)
        {
            Initialize();
        }

        void Initialize()
        {
            degree = DefaultDegree;
            // Formula evaluates the fitted polynomial for CurrentSeries.
            Formula = new FormulaDelegate(EvaluateCurrent);
            PerSeries = true;
        }

        protected override void Serialize(bool bSaving, DravoTec.WinForms.Internal.IPersistBase pers)
        {
            base.Serialize(bSaving, pers);
            pers.Serialize("Degree", ref degree, DefaultDegree);
        }

        protected override void CalculateCurve()
        {
            curves = new double[SeriesCount][];
            coefficients = new double[SeriesCount][];
            // The buffers are allocated once and reused for every series. Solve leaves the matrix
            // eliminated, so BuildMatrix must overwrite every cell, and the sums are cleared for
            // each series.
            double[,] matrix = new double[degree + 1, degree + 2];
            double[] momentSums = new double[degree + 1];
            double[] powerSums = new double[(degree + 1) * 2];
            for (int i = 0; i < SeriesCount; i++)
            {
                int count = Calculators[i].Data.Length;
                double[] x = new double[count];
                double[] data = new double[count];
                Calculators[i].DataX.CopyTo(x, 0);
                Calculators[i].Data.CopyTo(data, 0);
                Array.Sort(x, data);
                Array.Clear(powerSums, 0, powerSums.Length);
                Array.Clear(momentSums, 0, momentSums.Length);
                AccumulateSums(powerSums, momentSums, count, x, data, degree);
                BuildMatrix(matrix, degree, powerSums, momentSums);
                coefficients[i] = Solve(matrix, degree);
            }
            // Runs once every series has coefficients, so EvaluateCurrent can answer for any
            // series from here on.
            base.CalculateCurve();
        }

        /// <summary>
        /// Sets powerSums[k] to the sum of x^k up to 2·degree, and momentSums[k] to the sum of
        /// y·x^k up to degree. It adds onto existing values, so callers clear them first. For x=2
        /// and degree 2, it adds 2 and 4 to both kinds (times y for moments), then 8 and 16 to
        /// powerSums only.
        /// </summary>
        static void AccumulateSums(double[] powerSums, double[] momentSums, int count, double[] x, double[] y, int degree)
        {
            int maxPower = 2 * degree;
            powerSums[0] = count;
            for (int i = 0; i < count; i++)
            {
                double power = 1.0;
                double xi = x[i];
                double yi = y[i];
                momentSums[0] += yi;
                for (int k = 1; k <= degree; k++)
                {
                    power *= xi;
                    powerSums[k] = powerSums[k] + power;
                    momentSums[k] = momentSums[k] + yi * power;
                }
                for (int k = degree + 1; k <= maxPower; k++)
                {
                    power *= xi;
                    powerSums[k] = powerSums[k] + power;
                }
            }
        }

        /// <summary>
        /// Row r reads sum over c of Σx^(r+c)·a_c = Σy·x^r, with the right-hand side in the last
        /// column. Degree 1 gives [[n, Σx, Σy], [Σx, Σx², Σxy]].
        /// </summary>
        static void BuildMatrix(double[,] matrix, int degree, double[] powerSums, double[] momentSums)
        {
            int last = degree + 1;
            for (int row = 0; row <= degree; row++)
            {
                for (int col = 0; col <= degree; col++)
                {
                    matrix[row, col] = powerSums[row + col];
                }
                matrix[row, last] = momentSums[row];
            }
        }

        /// <summary>
        /// Eliminates in place, then back-substitutes; result[k] is the x^k coefficient.
        /// </summary>
        static double[] Solve(double[,] matrix, int degree)
        {
            int last = degree + 1;
            double[] result = new double[last];
            for (int col = 0; col <= degree; col++)
            {
                // Picks the row at or below col with the largest absolute value in this column; on
                // ties the earlier row wins.
                int pivot = col;
                double max = Math.Abs(matrix[pivot, col]);
                for (int row = col + 1; row <= degree; row++)
                {
                    if (max < Math.Abs(matrix[row, col]))
                    {
                        pivot = row;
                        max = Math.Abs(matrix[pivot, col]);
                    }
                }
                if (col < pivot)
                {
                    for (int k = 0; k <= last; k++)
                    {
                        double temp = matrix[col, k];
                        matrix[col, k] = matrix[pivot, k];
                        matrix[pivot, k] = temp;
                    }
                }
                for (int row = col + 1; row <= degree; row++)
                {
                    double factor = matrix[row, col] / matrix[col, col];
                    // Set directly to zero, since back substitution never reads below the
                    // diagonal.
                    matrix[row, col] = 0.0;
                    for (int k = col + 1; k <= last; k++)
                    {
                        matrix[row, k] = matrix[row, k] - matrix[col, k] * factor;
                    }
                }
            }
            // Works from the last row up, subtracting coefficients already solved at higher
            // indices.
            for (int row = degree; row >= 0; row--)
            {
                double value = matrix[row, last];
                for (int k = row + 1; k <= degree; k++)
                {
                    value -= matrix[row, k] * result[k];
                }
                result[row] = value / matrix[row, row];
            }
            return result;
        }

        double EvaluateCurrent(double x)
        {
            return Evaluate(CurrentSeries, x);
        }

        /// <summary>
        /// True when no digit other than '0' appears, so "0.000" and "-0" count as zero; signs,
        /// separators and letters are ignored.
        /// </summary>
        static bool IsZeroText(string text)
        {
            for (int i = 0; i < text.Length; i++)
            {
                if (char.IsDigit(text[i]) && text[i] != '0')
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// An index of -1 is accepted only with exactly one calculator. Terms run from the highest
        /// power down and skip any whose formatted magnitude is zero. Coefficients {1.5, -2, 3},
        /// formatted as 1.5, 2 and 3, give "3*X^2 - 2*X + 1.5".
        /// </summary>
        string IStudy.GetValue(int index)
        {
            if (index == -1 && Calculators.Count == 1)
            {
                index = 0;
            }
            if (index == -1)
            {
                return null;
            }
            CalculateCurveIfDirty();
            StringBuilder builder = new StringBuilder();
            bool started = false;
            for (int power = degree; power >= 0; power--)
            {
                double value = coefficients[index][power];
                // The magnitude and the sign are written separately, so inner terms read " - 2"
                // rather than " + -2".
                string text = FormatNumber(Math.Abs(value));
                if (IsZeroText(text))
                {
                    continue;
                }
                if (started)
                {
                    builder.Append(value < 0.0 ? " - " : " + ");
                }
                else if (value < 0.0)
                {
                    // Only the first printed term gets a bare leading minus.
                    builder.Append('-');
                }
                builder.Append(text);
                // Power 0 prints no X, and power 1 prints no exponent.
                if (power > 0)
                {
                    builder.Append("*X");
                    if (power > 1)
                    {
                        builder.Append('^');
                        builder.Append(power);
                    }
                }
                started = true;
            }
            return builder.ToString();
        }

        [DefaultValue(DefaultDegree), NotifyParentProperty(true)]
        public int Degree
        {
            get { return degree; }
            // The matrix and buffers are sized from degree at the next calculation.
            set { degree = value; SetDirty(); }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Browsable(false)]
        public double[][] Coefficients
        {
            get
            {
                // Recalculates first, unlike the Lowess Weights getter.
                CalculateCurveIfDirty();
                return coefficients;
            }
        }

        /// <summary>
        /// Sums each coefficient times x^power; Math.Pow(x, 0) is 1 even at x = 0, so the constant
        /// term always counts. {1.5, -2, 3} at x=2 gives 1.5 - 4 + 12 = 9.5.
        /// </summary>
        public double Evaluate(int seriesIndex, double x)
        {
            CalculateCurveIfDirty();
            double result = 0.0;
            for (int power = 0; power <= degree; power++)
            {
                result += coefficients[seriesIndex][power] * Math.Pow(x, power);
            }
            return result;
        }
    }
}
