/*
 * Decides whether each chart element is drawn Highlighted, Dimmed or Normal while one value on one
 * axis is highlighted. The constructor captures the axis, threshold value, condition and current
 * Shift state. GetState sorts items by type and compares series points against the threshold
 * through CheckDataValue, which swaps GreaterThan and LessThan while Shift is held. CanHighlight
 * reports which item types respond and fills a passed AxisValue with this axis and value. OnKey
 * keeps the Shift state current, and the Series property (-1 here) lets subclasses restrict the
 * data test to one series.
 */
using System.Windows.Forms;

namespace DravoTec.WinForms.Internal.Highlight
{
    public class AxisValueResolver : IHighlightResolver
    {
        private Axis axis;
        private double axisValue;
        private Chart chart;
        /// <summary>
        /// Set at construction and changed by OnKey; while true, CheckDataValue uses the inverse of
        /// the stored condition.
        /// </summary>
        protected bool shiftPressed;
        private HighlightCondition test;
        /// <summary>
        /// Pane of the highlighted axis; series drawn in another pane stay Normal.
        /// </summary>
        private Pane pane;
        private bool showAxisValue;

        public AxisValueResolver(Chart chart, Axis axis, double value, HighlightCondition valuesTest, bool showAxisValue)
        {
            this.chart = chart;
            this.axis = axis;
            axisValue = value;
            test = valuesTest;
            this.showAxisValue = showAxisValue;
            // Reads the keyboard at creation, so a Shift already held when the resolver is built
            // inverts the condition from the start.
            shiftPressed = (Control.ModifierKeys & Keys.Shift) != 0;
            pane = this.axis.GetPane();
        }

        /// <summary>
        /// Two resolvers are equal when they share the axis, the exact value and the Shift state;
        /// the condition and showAxisValue are not compared.
        /// </summary>
        public override bool Equals(object obj)
        {
            AxisValueResolver hr = obj as AxisValueResolver;

            if (hr == null)
                return false;

            if (axisValue != hr.axisValue)
                return false;

            if (axis != hr.axis)
                return false;

            return shiftPressed == hr.shiftPressed;
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        /// <summary>
        /// Swaps GreaterThan and LessThan and returns any other condition, such as None, unchanged;
        /// OnKey relies on this to tell whether Shift can invert the condition.
        /// </summary>
        private static HighlightCondition InverseTest(HighlightCondition h)
        {
            switch (h)
            {
                case HighlightCondition.GreaterThan: h = HighlightCondition.LessThan; break;
                case HighlightCondition.LessThan: h = HighlightCondition.GreaterThan; break;
                default: break;
            }
            return h;
        }

        /// <summary>
        /// Values equal to axisValue are always Highlighted. With axisValue 10 and GreaterThan, 12
        /// is Highlighted and 8 Dimmed; with Shift held the test becomes LessThan, so 8 is
        /// Highlighted and 12 Dimmed. Any condition other than GreaterThan, None included, behaves
        /// as LessThan here.
        /// </summary>
        protected virtual HighlightState CheckDataValue(double value)
        {
            HighlightCondition test = this.test;
            if (shiftPressed)
            {
                test = InverseTest(test);
            }
            if (test == HighlightCondition.GreaterThan)
            {
                if (value < axisValue)
                {
                    return HighlightState.Dimmed;
                }
            }
            else if (value > axisValue)
            {
                return HighlightState.Dimmed;
            }
            return HighlightState.Highlighted;
        }

        public virtual HighlightState GetState(HighlightType itemType, object item)
        {
            switch (itemType)
            {
                case HighlightType.Series:
                case HighlightType.SeriesPoint:
                    {
                        SeriesPointInfo spi = (SeriesPointInfo)item;
                        int series = spi.Series;
                        // A negative series index marks an item not tied to one series.
                        if (series < 0)
                            return HighlightState.Normal;

                        // Series is -1 in this class, so this filter applies only when a subclass
                        // names a series; every other series is then dimmed.
                        if ((Series >= 0) && (series != Series))
                            return HighlightState.Dimmed;

                        SeriesAttributes sa = chart.Series[spi.Series];
                        if ((pane != null) && (pane != sa.Pane))
                            return HighlightState.Normal;

                        Axis seriesAxis;
                        IDataArray dataArray;
                        // The axis orientation picks both which of the series' axes must match and
                        // whether X or Y data is tested.
                        if (axis.IsY())
                        {
                            seriesAxis = sa.AxisY;
                            dataArray = chart.Data.Y;
                        }
                        else
                        {
                            seriesAxis = sa.AxisX;
                            dataArray = chart.Data.X;
                        }

                        if (seriesAxis != axis)
                            return HighlightState.Dimmed;

                        // Past the axis match, whole series, empty data and a None condition all
                        // stay Normal; only single points reach the value test.
                        if (!dataArray.HasData || (test == HighlightCondition.None) || (itemType != HighlightType.SeriesPoint))
                            return HighlightState.Normal;

                        int point = spi.Point;
                        // A negative point index on the matching axis is shown as Highlighted
                        // without a value test.
                        if (point < 0)
                            return HighlightState.Highlighted;

                        HighlightState hs = CheckDataValue(dataArray[series, point]);
                        // For a segment between connected markers both ends must pass: a
                        // Highlighted start is rechecked against the next point, and the last
                        // point has no successor, so its own result stands.
                        if (spi.InBetween && spi.ConnectedMarkers && (hs == HighlightState.Highlighted))
                        {
                            int nextPoint = point + 1;
                            if (nextPoint < chart.Data.Points)
                            {
                                hs = CheckDataValue(dataArray[series, nextPoint]);
                            }
                        }
                        return hs;
                    }
                case HighlightType.Axis:
                case HighlightType.AxisValue:
                    {
                        AxisValue av = (AxisValue)item;
                        Axis ax = av.Axis;
                        if (axis == ax)
                        {
                            // The Axis item itself is Highlighted; its value labels are handled
                            // below.
                            if (itemType != HighlightType.AxisValue)
                                return HighlightState.Highlighted;

                            if (!showAxisValue)
                                return HighlightState.Normal;

                            // Exact double comparison, so only the label whose value equals the
                            // stored value is Highlighted.
                            if (av.Value == axisValue)
                                return HighlightState.Highlighted;

                            return HighlightState.Dimmed;
                        }

                        // Axes of the other orientation, or in a different pane, stay Normal; only
                        // same-orientation axes in the same pane are dimmed.
                        if (axis.IsY() != ax.IsY())
                            return HighlightState.Normal;

                        if (axis.GetPane() != ax.GetPane())
                            return HighlightState.Normal;

                        return HighlightState.Dimmed;
                    }
                case HighlightType.AxisSection:
                    {
                        // Axis sections are dimmed only while the axis value itself is shown.
                        if (showAxisValue)
                            return HighlightState.Dimmed;

                        return HighlightState.Normal;
                    }
                case HighlightType.AxisSectionText:
                    {
                        AxisSectionTest ast = (AxisSectionTest)item;
                        // Section text on the highlighted axis keeps its normal look; text on any
                        // other axis is dimmed.
                        if (ast.Axis == axis)
                            return HighlightState.Normal;
                        return HighlightState.Dimmed;
                    }
                case HighlightType.CustomGridLine:
                    {
                        CustomGridLine gridLine = (CustomGridLine)item;
                        // Grid lines in the highlighted axis's pane are dimmed, those in other
                        // panes are untouched.
                        if (gridLine.Axis.GetPane() != axis.GetPane())
                        {
                            return HighlightState.Normal;
                        }
                        return HighlightState.Dimmed;
                    }
                case HighlightType.Attributes:
                    {
                        return HighlightState.Normal;
                    }
                case HighlightType.Point:
                    {
                        return HighlightState.Normal;
                    }
                default:
                    {
                        return HighlightState.Normal;
                    }
            }
        }

        /// <summary>
        /// -1 means no series filter; a subclass returns a series index to dim all other series.
        /// </summary>
        protected virtual int Series
        {
            get
            {
                return -1;
            }
        }

        /// <summary>
        /// Single points respond only when a condition is set; a series responds when there is no
        /// condition or a subclass names one, and otherwise gets No.
        /// </summary>
        public Highlightable CanHighlight(HighlightType itemType, object item)
        {
            switch (itemType)
            {
                case HighlightType.SeriesPoint:
                    {
                        if (test == HighlightCondition.None)
                        {
                            return Highlightable.No;
                        }
                        else
                        {
                            return Highlightable.Yes | Highlightable.Unknown;
                        }
                    }
                case HighlightType.Series:
                    {
                        if (test == HighlightCondition.None)
                        {
                            return Highlightable.Yes | Highlightable.Unknown;
                        }
                        if (Series >= 0)
                        {
                            return Highlightable.Yes | Highlightable.Unknown;
                        }
                        break;
                    }
                case HighlightType.Axis:
                case HighlightType.AxisValue:
                    {
                        if ((itemType == HighlightType.AxisValue) && !showAxisValue)
                        {
                            return Highlightable.No;
                        }
                        AxisValue av = (AxisValue)item;
                        // Writes this resolver's axis and value into the caller's AxisValue, so
                        // the object passed in is changed.
                        av.Axis = axis;
                        av.Value = axisValue;
                        return Highlightable.Yes;
                    }

                default:
                    break;
            }
            return Highlightable.No;
        }

        #region IHighlightResolver Members

        /// <summary>
        /// Only GreaterThan and LessThan, which InverseTest changes, react to Shift. Returns true
        /// when the stored Shift state flips and false when nothing changed; the down flag is not
        /// read.
        /// </summary>
        bool IHighlightResolver.OnKey(bool down, KeyEventArgs ea)
        {
            if (test != InverseTest(test))
            {
                if (!shiftPressed && ea.Shift)
                {
                    shiftPressed = true;
                    return true;
                }
                if (shiftPressed && !ea.Shift)
                {
                    shiftPressed = false;
                    return true;
                }
            }

            return false;
        }

        HighlightingEventArgs IHighlightResolver.GetHighlightingEventArgs()
        {
            // The event reports the highlighted axis.
            return new HighlightingEventArgs(axis);
        }

        #endregion IHighlightResolver Members
    }
}
