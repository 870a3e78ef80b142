/*
 * Highlights one custom grid line together with the data on one side of its value. The grid line's
 * axis, value and condition are passed to AxisValueResolver with axis-value display off. GetState
 * is reimplemented so that among grid lines only this one is Highlighted, and Series returns the
 * line's configured series so other series are dimmed when it is non-negative.
 */
using System.Windows.Forms;

namespace DravoTec.WinForms.Internal.Highlight
{
    public sealed class CustomGridLineResolver : AxisValueResolver, IHighlightResolver
    {
        private CustomGridLine item;

        public CustomGridLineResolver(Chart chart, CustomGridLine gridLine)
            : base(chart, gridLine.Axis, gridLine.Value, gridLine.Highlight.Condition, false)
        {
            item = gridLine;
        }

        /// <summary>
        /// Gets the state.
        /// </summary>
        HighlightState IHighlightResolver.GetState(HighlightType itemType, object item)
        {
            if (itemType != HighlightType.CustomGridLine)
                return base.GetState(itemType, item);

            if (item == this.item)
                return HighlightState.Highlighted;

            return HighlightState.Dimmed;
        }

        HighlightingEventArgs IHighlightResolver.GetHighlightingEventArgs()
        {
            return new HighlightingEventArgs(item);
        }

        protected override int Series
        {
            get
            {
                return item.Highlight.Series;
            }
        }
    }
}
