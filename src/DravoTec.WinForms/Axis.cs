/*
 * Handles a chart axis's scrolling, label measuring, menu commands and highlighting. Scroll steps
 * are sized against an auto-scroll extent, the visible bounds are rounded to minor-step multiples,
 * and an embedded scroll bar is laid out and painted. It also measures the widest date label and
 * answers UI-object callbacks for context menus, commands, strings, mouse tracking and
 * highlighting. Scroll state is held in shared fields: visibleMin/visibleMax mark the shown window
 * inside the full range logicalMin..currentValue, and scrollBarSteps/scrollBarPosition feed
 * InitializeScrollBar, which creates the scrollBar field that PaintScrollBar and the
 * mouse-tracking methods then use. While isTracking is set, hit-testing reports Other and
 * highlighting is suppressed.
 */
using System.Drawing;

namespace DravoTec.WinForms
{
    /// <summary>
    /// Represents an axis in the chart.
    /// </summary>
    [System.ComponentModel.TypeConverter(typeof(System.ComponentModel.ExpandableObjectConverter))]
    public abstract partial class Axis :
        AxisSectionBase,
        Internal.IPersistable,
        Internal.ILegendItemCollection,
        Internal.IScrollBarContainer,
        Internal.IUIObjPaint,
        Internal.IUIObjectTrack,
        Internal.Highlight.IHighlightObject,
        Internal.IRequiresAmbient,
        Internal.IRequiresIndex,
        System.IDisposable
    {
        internal const int DefaultLabelSpacing = 40;
        internal const int LabelPadding = 6;
        private const int MinBorderWidth = 1;
        private const int MaxTickCount = 100;
        private const int TickLength = 4;
        private const double ScaleFactor = 1.5;

        private bool IsYAxis;
        private int AxisIndex;
        private Internal.AmbientFont ambientFont;
        private Line axisLine;
        private AxisPosition axisPosition;
        private int labelCount;
        private bool isInitialized;
        private Internal.RepaintFlags repaintFlags;
        private AxisStyles axisStyles;
        private double scaleMinimum;
        private double scaleMaximum;
        /// <summary>
        /// Start of the full range; RoundScaleBounds and the scroll ratio treat it as one end and
        /// currentValue as the other.
        /// </summary>
        private double logicalMin;
        private double currentValue;
        /// <summary>
        /// visibleMin and visibleMax bound the part of the range currently shown;
        /// InitializeScrollBar compares their span with the full range.
        /// </summary>
        private double visibleMin;
        private double visibleMax;
        private double pixelOffset;
        /// <summary>
        /// Logical width that ComputeStepValue and CountVisibleSteps convert to pixels to relate
        /// screen lengths to scale units.
        /// </summary>
        private double autoScrollExtent;
        private double logBase;
        private ScaleModel scaleInfo;
        private double step;
        private double minorStep;
        private double zoomStep;
        private double[] customTicks;
        /// <summary>
        /// Zero means no scroll bar is shown, whatever the chart style.
        /// </summary>
        private int scrollBarSteps;
        private int scrollBarPosition;
        private Internal.EmbeddedScrollBar scrollBar;
        private bool isScrollBarVisible;
        private double scrollRatio;
        private ValueFormat valueFormat;
        private ValueFormat dataFormat;
        private double labelValue;
        private double roundingOffset;
        private int firstLabel;
        private short labelAngle;
        private double labelOffset;
        private int labelPrecision;
        private System.Drawing.StringTrimming labelTrimming;
        private Title titleBlock;
        private Internal.ILabelCollection keyLabelItems;
        private Internal.ILabelCollection labelItems;
        private AxisSectionCollection sections;
        private CustomGridLineCollection customGridLines;
        private int startPadding;
        private int endPadding;
        private System.Drawing.Rectangle paintBounds;
        private bool isTracking;
        /// <summary>
        /// Logical value under the pointer for context use; GetString treats NaN as no value.
        /// </summary>
        private double contextValue;

        /// <summary>
        /// Returns _value unchanged unless the scroll extent applies; otherwise it caps _value at
        /// the logical span that _nLength pixels cover. Example: _nLength 40 with the extent 200 px
        /// wide gives 0.2, so a _value of 0.5 becomes 0.2 and 0.1 stays 0.1.
        /// </summary>
        private double ComputeStepValue(DravoTec.WinForms.Internal.ScaleInfoBase _scale, double _value, int _nLength)
        {
            if (!this.UsesScrollExtent(_scale))
                return _value;
            double dUnitWidth = _scale.LogicalToPhysical(this.autoScrollExtent);
            double dMinValue = _nLength / dUnitWidth;
            // If dUnitWidth is 0 and _nLength positive, dMinValue is positive infinity and _value
            // is kept.
            if (dMinValue < _value)
                _value = dMinValue;
            return _value;
        }

        /// <summary>
        /// Counts how many _logdesp-sized steps of the full scaled span lie beyond what _nWidth
        /// pixels show, rounded up and never below 0. It returns 0 when the scroll extent does not
        /// apply or _logdesp is 0.
        /// </summary>
        private int CountVisibleSteps(DravoTec.WinForms.Internal.ScaleInfoBase _scale, int _nWidth, double _logdesp)
        {
            int nUnits = 0;
            if (this.UsesScrollExtent(_scale))
            {
                double dLogLabelWidth = System.Math.Abs(this.ToScale(this.currentValue) - this.ToScale(this.logicalMin));
                if (_logdesp != 0)
                {
                    double dUnitWidth = _scale.LogicalToPhysical(this.autoScrollExtent);
                    // Example: a scaled span of 10, _nWidth 300 and a 100 px extent leave 10 - 3 =
                    // 7, which with _logdesp 1 gives 7 units.
                    nUnits = (int)GeometryMath.CeilingWithTolerance((dLogLabelWidth - _nWidth / dUnitWidth) / _logdesp);
                    nUnits = System.Math.Max(nUnits, 0);
                }
            }
            return nUnits;
        }

        /// <summary>
        /// The scroll bar appears only on screen output, only with the ScrollBars chart style, and
        /// only when scrollBarSteps is nonzero.
        /// </summary>
        private bool ShowsScrollBar(DravoTec.WinForms.Internal.ScaleInfoBase _scale)
        {
            if (_scale.IsPrinting || !_scale.IsStyle(ChartStyles.ScrollBars))
                return false;
            return this.scrollBarSteps != 0;
        }

        /// <summary>
        /// Creates the scroll bar once and then reinitializes it on each call, so it must run
        /// before PaintScrollBar or any mouse-tracking call touches scrollBar.
        /// </summary>
        private void InitializeScrollBar(DravoTec.WinForms.Internal.ScaleInfoBase _scale, int _desp)
        {
            var flags = DravoTec.WinForms.Internal.EmbeddedScrollBar.Flags.DrawBox;
            if (IsHorizontal(_scale))
                flags |= DravoTec.WinForms.Internal.EmbeddedScrollBar.Flags.Horz;
            if (this.scrollBar is null)
                this.scrollBar = new Internal.EmbeddedScrollBar(this);
            // The stored position is copied onto the bar before Initialize so the new setup starts
            // from it.
            this.scrollBar.Position = this.scrollBarPosition;
            // The second argument is the visible fraction of the full range, e.g. visible 20..40
            // within 0..100 gives 20 / 100 = 0.2.
            this.scrollBar.Initialize(_desp, (this.visibleMax - this.visibleMin) / (this.currentValue - this.logicalMin), this.scrollBarSteps, flags);
        }

        /// <summary>
        /// Places an 8-pixel scroll bar 1 pixel beside the axis line, trimmed by the axis paddings
        /// and moved for embedded walls and far-side depth, then paints it in the background and
        /// axis colours.
        /// </summary>
        private void PaintScrollBar(SeriesPainter _painter, Rectangle _rc, ref Internal.AxisPaintInfo _ap)
        {
            DravoTec.WinForms.Internal.ScaleInfoBase _scale;
            _scale = _painter.m_scaleInfo;

            if (_scale.m_bHorizontal)
            {
                // Horizontal bars lose startPadding on the left and endPadding on the right;
                // vertical bars start below endPadding and lose both paddings from their height.
                _rc.X += this.startPadding;
                _rc.Width -= this.startPadding + this.endPadding;
            }
            else
            {
                _rc.Y += this.endPadding;
                _rc.Height -= this.startPadding + this.endPadding;
            }

            // desp is the coordinate of the axis line across the bar's direction; an embedded
            // scroll bar is pushed past the wall, in opposite directions for horizontal and
            // vertical axes.
            int desp = _ap.xyAxis;
            if (_ap.bEmbeddedScroll)
            {
                if (_ap.bHorz)
                    desp += _ap.nWall;
                else
                    desp -= _ap.nWall;
            }
            Rectangle rcBar;
            bool bOpposite = this.IsOnFarSide(_scale);
            if (bOpposite)
            {
                // On the far side the rectangle moves by the 3D depth right and up, and desp is
                // moved the matching way for its orientation.
                _rc.Offset(_scale.m_zDesp, -_scale.m_zDesp);
                if (_ap.bHorz)
                    desp -= _scale.m_zDesp;
                else
                    desp += _scale.m_zDesp;
            }
            // Example: a near-side horizontal axis at desp 200 gives a bar from y 191 to 199; on
            // the far side it runs from 201 to 209. Vertical axes mirror this.
            if (_ap.bHorz)
            {
                if (bOpposite)
                    rcBar = new Rectangle(_rc.X, desp + 1, _rc.Width, 8);
                else
                    rcBar = new Rectangle(_rc.X, desp - 8 - 1, _rc.Width, 8);
            }
            else
            {
                if (bOpposite)
                    rcBar = new Rectangle(desp - 8 - 1, _rc.Y, 8, _rc.Height);
                else
                    rcBar = new Rectangle(desp + 1, _rc.Y, 8, _rc.Height);
            }

            System.Drawing.Color clr = this.Ambient.GetElementColor(Internal.ElementColor.ElementColorPlotBackground);
            // A fully transparent plot background (alpha 0) falls back to the chart background
            // colour.
            if (clr.A == 0)
                clr = this.Ambient.GetElementColor(Internal.ElementColor.ElementColorChartBackground);
            System.Drawing.Color clrText;
            // The bar's foreground follows the axis line colour when a line exists, otherwise the
            // axis text colour.
            if (this.axisLine != null)
            {
                clrText = this.axisLine.Color;
            }
            else
            {
                clrText = this.Ambient.GetElementColor(Internal.ElementColor.ElementColorAxisText);
            }

            this.scrollBar.Paint(_painter.m_gx, clr, clrText, ref rcBar);
        }

        #region Painting: Data
        /// <summary>Size needed to display the longest date label, checking the widest day of the week and the widest month.</summary>
        private System.Drawing.Size MeasureLabels(Internal.IGraphicsEx _g, System.Drawing.Font fnt, ValueFormat fmt)
        {
            System.Drawing.Size sizLargest, size;
            System.DateTime dtMonthIncrement, dtTestValue, dtWidestMonth;
            bool bDayFilter;
            int i;

            // 21 Dec 1970 plus the six following days covers all seven weekdays, and day numbers
            // 21 to 27 exist in every month, February included, so the month loop below never
            // builds an invalid date.
            dtMonthIncrement = new System.DateTime(1970, 12, 21);
            dtTestValue = dtMonthIncrement;
            bDayFilter = false;

            sizLargest = this.MeasureValueText(_g, fnt, ChartUtils.DateToValue(dtMonthIncrement), 0, fmt);
            // The probe text uses a fixed culture, so the 'M' and 'D' checks do not depend on the
            // current culture.
            System.Globalization.CultureInfo culture = new System.Globalization.CultureInfo("en-US");
            string s = fmt.FormatDateTime(dtMonthIncrement, culture);
            if (s.IndexOf('M') != -1)
            {
                // look for the widest day of the week
                bDayFilter = true;
                for (i = 0; i < 6; i++)
                {
                    dtMonthIncrement = dtMonthIncrement.AddDays(1.0);
                    size = this.MeasureValueText(_g, fnt, ChartUtils.DateToValue(dtMonthIncrement), 0, fmt);
                    // dtTestValue moves only on a strictly wider result, so ties keep the earlier
                    // date; the running maximum is updated after the comparison.
                    if (size.Width > sizLargest.Width)
                        dtTestValue = dtMonthIncrement;
                    // Width and height are maximised separately, so the returned size may combine
                    // dimensions from different dates.
                    sizLargest = new System.Drawing.Size(System.Math.Max(size.Width, sizLargest.Width), System.Math.Max(size.Height, sizLargest.Height));
                }
            }

            if (s.IndexOf('D') != -1)
            {
                // look for the widest month
                dtWidestMonth = dtTestValue;
                for (i = 1; i <= 12; i++)
                {
                    // Keeps the year and day of the widest weekday found and varies only the
                    // month.
                    dtMonthIncrement = new System.DateTime(dtTestValue.Year, i, dtTestValue.Day);
                    size = this.MeasureValueText(_g, fnt, ChartUtils.DateToValue(dtMonthIncrement), 0, fmt);
                    if (size.Width > sizLargest.Width)
                        dtWidestMonth = dtMonthIncrement;
                    sizLargest = new System.Drawing.Size(System.Math.Max(size.Width, sizLargest.Width), System.Math.Max(size.Height, sizLargest.Height));
                }

                if (bDayFilter)
                {
                    // widest month combined with the widest day of the week
                    dtMonthIncrement = new System.DateTime(1970, dtWidestMonth.Month, 12);
                    for (i = 0; i < 7 && dtMonthIncrement.DayOfWeek != dtTestValue.DayOfWeek; i++)
                        dtMonthIncrement = dtMonthIncrement.AddDays(1.0);
                    size = this.MeasureValueText(_g, fnt, ChartUtils.DateToValue(dtMonthIncrement), 0, fmt);
                    sizLargest = new System.Drawing.Size(System.Math.Max(size.Width, sizLargest.Width), System.Math.Max(size.Height, sizLargest.Height));
                }
            }
            return sizLargest;
        }
        #endregion Painting: Data

        /// <summary>
        /// Labels built here are tied to the chart's ambient settings and set to use data.
        /// </summary>
        private LabelCollection CreateLabelCollection()
        {
            LabelCollection labels = new LabelCollection(this.Ambient);
            labels.UseData = true;
            return labels;
        }

        /// <summary>
        /// Widens the visible window outward to whole minor steps measured from logicalMin, and
        /// does nothing when minorStep is 0.
        /// </summary>
        private void RoundScaleBounds()
        {
            double dStep = System.Math.Abs(this.minorStep);
            if (dStep == 0)
                return;
            // On a logarithmic axis the bounds are floored and ceiled to whole scaled values,
            // clamped to the scaled ends of the full range.
            if (this.logBase != 0)
            {
                this.visibleMin = System.Math.Max(this.ToScale(this.logicalMin), System.Math.Floor(this.visibleMin));
                this.visibleMax = System.Math.Min(this.ToScale(this.currentValue), System.Math.Ceiling(this.visibleMax));
                return;
            }
            if (this.logicalMin < this.currentValue)
            {
                // Example: logicalMin 0, step 5, visible 7..18 becomes 5..20.
                this.visibleMin = this.logicalMin + GeometryMath.FloorWithTolerance((this.visibleMin - this.logicalMin) / dStep) * dStep;
                this.visibleMax = this.logicalMin + GeometryMath.CeilingWithTolerance((this.visibleMax - this.logicalMin) / dStep) * dStep;
            }
            else
            {
                // When logicalMin is not below currentValue (reversed or empty range), ceiling and
                // floor swap roles so the window still grows toward the range ends.
                this.visibleMin = this.logicalMin + GeometryMath.CeilingWithTolerance((this.visibleMin - this.logicalMin) / dStep) * dStep;
                this.visibleMax = this.logicalMin + GeometryMath.FloorWithTolerance((this.visibleMax - this.logicalMin) / dStep) * dStep;
            }
        }

        #region ScrollBar
        /// <summary>
        /// The bar's position is applied to ScrollPosition before the chart's user-scroll event is
        /// raised, so handlers see the new position.
        /// </summary>
        void Internal.IScrollBarContainer.UpdateScrollPosition(DravoTec.WinForms.Internal.EmbeddedScrollBar sb)
        {
            this.ScrollPosition = sb.Position;
            ((Chart)this.Ambient).OnUserScroll(new AxisEventArgs(this));
        }
        #endregion
        #region IPaintElement

        void Internal.IUIObjPaint.GetPaintLocation(out object _window, out Rectangle _rc)
        {
            _window = ((Internal.IContainerX)this.Ambient).Window;
            // The rectangle is the stored paintBounds; nothing is computed here.
            _rc = this.paintBounds;
        }
        #endregion
        #region IPaintTrack

        HitType DravoTec.WinForms.Internal.IHitTestElement.HitType
        {
            get
            {
                // While a scroll-bar drag is in progress the axis reports Other rather than Axis.
                return this.isTracking ? HitType.Other : HitType.Axis;
            }
        }

        object DravoTec.WinForms.Internal.IHitTestElement.ContextData
        {
            get
            {
                return this.contextValue;
            }
        }
        #endregion
        #region IUIObject
        int DravoTec.WinForms.Internal.IUIObject.GetCommandMenu()
        {
            // Check marks are synced to the current axis settings before the menu is shown;
            // AxisVertical is checked only for an angle of exactly 90.
            this.Ambient.GetCommand(CommandId.AxisGrid).Checked = this.Grids.Major.Visible;
            this.Ambient.GetCommand(CommandId.Axis2Levels).Checked = this.HasStyle(AxisStyles.Show2Levels);
            this.Ambient.GetCommand(CommandId.AxisVertical).Checked = this.labelAngle == 90;
            this.Ambient.GetCommand(CommandId.AxisInterlaced).Checked = this.Grids.Interlaced;

            DravoTec.WinForms.Internal.ICommand cmd = this.Ambient.GetCommand(CommandId.EditTitle);
            // Title editing is disabled for rich-text titles and enabled when there is no title.
            cmd.Enabled = this.titleBlock == null || !this.titleBlock.RichText;

            cmd = this.Ambient.GetCommand(CommandId.ContextMenuAxis);
            var nCompactIndex = cmd.SubCommands.IndexOf(29558);
            bool bShowCompact = this.CanCompact() && this.valueFormat.IsDate;
            bool bIgnoreDirty = cmd.Commands.IgnoreDirty;
            // The compact entry is inserted two places before the end of the axis submenu or
            // removed, with IgnoreDirty forced on during the edit and its earlier value restored.
            cmd.Commands.IgnoreDirty = true;
            if (nCompactIndex < 0)
            {
                if (bShowCompact)
                    cmd.SubCommands.Insert(cmd.SubCommands.Count - 2, 29558);
            }
            else if (!bShowCompact)
            {
                cmd.SubCommands.RemoveAt(nCompactIndex);
            }
            cmd.Commands.IgnoreDirty = bIgnoreDirty;
            return 35;
        }

        void DravoTec.WinForms.Internal.IUIObject.OnCommandEvent(object _sender, Internal.CommandsEventArgs _args, ref bool _bRepaint)
        {
            var cmd = (CommandId)_args.nID;
            // Ids above 29465 go through the axis toggles first; any not handled there go to
            // base.HandleCommand.
            if ((int)cmd > 29465)
            {
                switch (cmd)
                {
                    case CommandId.AxisInterlaced:
                        this.Grids.Interlaced = !this.Grids.Interlaced;
                        return;
                    case CommandId.AxisVisible:
                        this.Visible = !this.Visible;
                        return;
                    case CommandId.AxisShowLabels:
                        if ((this.Style & AxisStyles.HideText) != 0)
                            this.Style &= ~AxisStyles.HideText;
                        else
                            this.Style |= AxisStyles.HideText;
                        return;
                    case CommandId.AxisVertical:
                        // Any angle other than 0 becomes 0, e.g. 45 becomes 0, and 0 becomes 90.
                        this.LabelAngle = (short)(this.LabelAngle == 0 ? 90 : 0);
                        return;
                    case CommandId.Axis2Levels:
                        this.Staggered = !this.Staggered;
                        return;
                }
                switch (cmd)
                {
                    case CommandId.CompactDay:
                    case CommandId.CompactMonth:
                    case CommandId.CompactQuarter:
                    case CommandId.CompactYear:
                        // Compact commands only set bContinue, and only for a compactable date
                        // axis; otherwise they return without effect.
                        if (this.CanCompact() && this.valueFormat.IsDate)
                            _args.bContinue = true;
                        return;
                }
                base.HandleCommand(_sender, _args);
                return;
            }
            switch (cmd)
            {
                case CommandId.Options:
                    // Dialogs and title editing clear _bRepaint; the Font command passes it by
                    // reference to ChartUtils.EditFont.
                    _bRepaint = false;
                    this.Ambient.ShowPropertiesDialog(this, 2);
                    return;
                case CommandId.EditTitle:
                    _bRepaint = false;
                    this.Title.BeginEdit();
                    return;
            }
            if (cmd == CommandId.Font)
            {
                this.Font = ChartUtils.EditFont(this.Font, ref _bRepaint);
                return;
            }
            base.HandleCommand(_sender, _args);
        }

        string DravoTec.WinForms.Internal.IUIObject.GetString(DravoTec.WinForms.Internal.UIString _what)
        {
            switch (_what)
            {
                case Internal.UIString.UIAxisAt:
                    if (!double.IsNaN(this.contextValue) && this.HasLegends)
                    {
                        // Rounds the context value to the nearest label slot, e.g. logicalMin 0,
                        // labelValue 1 and contextValue 2.6 give floor(3.1) = 3.
                        double x = (this.contextValue - this.logicalMin) / this.labelValue;
                        int nLengendIndex = (int)GeometryMath.FloorWithTolerance(x + 0.5);
                        return this.labelItems[nLengendIndex];
                    }
                    // Without a usable context value or legends, the title text is used, then the
                    // table string for the axis kind.
                    if (this.titleBlock != null)
                        return this.titleBlock.Text;
                    return this.Ambient.GetStringFromTable(this.IsYAxis ? "YAxis" : "XAxis");
                case Internal.UIString.UIPlaneName:
                    {
                        AxisY tmpThis = this as AxisY;
                        if (tmpThis != null)
                        {
                            // The plane name is "Y,pane,index" for a Y axis and "X,index"
                            // otherwise, formatted with the invariant culture.
                            return System.String.Format(System.Globalization.CultureInfo.InvariantCulture,
                                "{0},{1},{2}",
                                new object[] { 'Y', tmpThis.Pane.Index, this.AxisIndex });
                        }
                        return System.String.Format(System.Globalization.CultureInfo.InvariantCulture,
                            "{0},{1}",
                            new object[] { 'X', this.AxisIndex });
                    }
            }
            return null;
        }
        #endregion
        #region IUIObjTrack

        bool DravoTec.WinForms.Internal.IUIObject.MouseTrack(int _x, int _y)
        {
            return this.isTracking;
        }

        /// <summary>
        /// The tracking calls go straight to scrollBar, so InitializeScrollBar must have created it
        /// first.
        /// </summary>
        Internal.UITrackDirection DravoTec.WinForms.Internal.IUIObjectTrack.BeginMouseTrack(int _x, int _y)
        {
            return this.scrollBar.BeginTrack(_x, _y);
        }

        void DravoTec.WinForms.Internal.IUIObjectTrack.MouseTracking(int _x, int _y)
        {
            this.scrollBar.Track(_x, _y);
        }

        void DravoTec.WinForms.Internal.IUIObjectTrack.EndMouseTrack(int _x, int _y)
        {
            this.scrollBar.EndTrack();
            // Ending a drag clears isTracking, which restores Axis hit-testing and highlighting.
            this.isTracking = false;
        }

        #endregion
        #region Highlighting

        bool DravoTec.WinForms.Internal.Highlight.IHighlightObject.IsHighlight(Chart _chart, object _leftCloseValue, DravoTec.WinForms.Internal.Highlight.HighlightEventArgs _args)
        {
            if (this.isTracking)
                return false;

            // Any pressed mouse button highlights the axis itself, regardless of the value under
            // the pointer.
            if (_args.MouseButton != System.Windows.Forms.MouseButtons.None)
            {
                _args.Resolver = new DravoTec.WinForms.Internal.Highlight.AxisResolver(this);
                _args.Mode |= DravoTec.WinForms.Internal.Highlight.HighlightModes.Immediate;
                return true;
            }

            if (_leftCloseValue == null)
                return false;

            double _logical = (double)_leftCloseValue;

            // On a scrolling axis the value is turned into a point index. Example: 3.2 gives
            // ceiling 4 minus 1 = point 3. For connected galleries it is shifted by 0.5 first, so
            // 2.7 gives point 2, and the upper limit drops by one.
            if (this.ShouldScroll(this.Ambient.ScaleInfo.m_bUseXData))
            {
                DravoTec.WinForms.Internal.IGalleryType gtype = _chart.GalleryAttributes as DravoTec.WinForms.Internal.IGalleryType;
                this.GetValueBounds(out _, out double dMax, true);
                int nMax = (int)dMax;
                if ((gtype.GetProperties(0) & DravoTec.WinForms.Internal.GalleryProp.Connected) != 0)
                {
                    _logical -= 0.5;
                    nMax--;
                }
                int nPoint = (int)GeometryMath.CeilingWithTolerance(_logical) - 1;
                // Indexes below 0 or at or above the limit give no highlight.
                if (nPoint < 0 || nPoint >= nMax)
                    return false;
                _args.Resolver = new DravoTec.WinForms.Internal.Highlight.SeriesPointResolver(_chart, -1, nPoint, null, true, true);
            }
            else
            {
                // Otherwise the axis value is highlighted, matching inner values when the
                // HighlightValues style is set and the pointer location when it is not.
                _args.Resolver = new DravoTec.WinForms.Internal.Highlight.AxisValueResolver(_chart, this, _logical,
                    (this.axisStyles & AxisStyles.HighlightValues) != 0 ? HighlightCondition.InnerValues : HighlightCondition.PointerLocation, true);
            }

            _args.Mode |= DravoTec.WinForms.Internal.Highlight.HighlightModes.Immediate;
            return true;
        }
        #endregion
    }
}
