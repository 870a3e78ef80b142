/*
 * Exposes the chart's public events through synchronized add/remove accessors over private
 * delegate fields. Each event is raised by a matching protected internal On method, which calls
 * the delegate only when AllowEvents is true and a handler is attached. The explicit IContainerX
 * members check extension licenses by parsing a stored string into a trial window, and build
 * per-point attribute sets by layering defaults, series, point, monochrome and caller attributes
 * over a clone of the global attributes. The remaining public members are designer
 * ShouldSerialize/Reset pairs that decide which appearance properties are persisted, and restore
 * their defaults after marking adornments dirty.
 */
namespace DravoTec.WinForms
{
    using DravoTec.WinForms.Adornments;
    using DravoTec.WinForms.Internal;
    using Microsoft.Win32;
    using System;
    using System.ComponentModel;
    using System.ComponentModel.Design;
    using System.ComponentModel.Design.Serialization;
    using System.Drawing;
    using System.Drawing.Design;
    using System.Drawing.Drawing2D;
    using System.Globalization;
    using System.Runtime.CompilerServices;
    using System.Runtime.Serialization;
    using System.Security;
    using System.Windows.Forms;

    public partial class Chart : Control, IChartControl, IContainerX, IDualData, IDataAmbient, IPaintDCHost, IPersistable, ISerializable, ISupportInitialize, IDeserializationCallback, IFrameClient, IAdornmentHost
    {
        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool ShouldSerializeBackColor()
        {
            // BackColor is persisted only when it was set explicitly rather than taken from the
            // ambient value.
            return !this.ambientBackColor.IsFromAmbient;
        }

        public event CustomPaintEventHandler PrePaint
        {
            // Synchronized makes each accessor lock the chart instance, so concurrent subscribe
            // and unsubscribe calls cannot lose handlers from the combined delegate; every event
            // accessor here follows this pattern.
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                this.customPaintHandler += value;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                this.customPaintHandler -= value;
            }
        }

        public event CustomPaintEventHandler PostPaint
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                this.customPaintHandlerAfter += value;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                this.customPaintHandlerAfter -= value;
            }
        }

        public event AxisLabelEventHandler GetAxisLabel
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                this.axisLabelHandler += value;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                this.axisLabelHandler -= value;
            }
        }

        public event PointLabelEventHandler GetPointLabel
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                this.pointLabelHandler += value;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                this.pointLabelHandler -= value;
            }
        }

        public event PaintMarkerEventHandler PrePaintMarker
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                this.prePaintMarkerHandler += value;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                this.prePaintMarkerHandler -= value;
            }
        }

        public event PaintMarkerEventHandler PaintMarker
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                this.paintMarkerHandler += value;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                this.paintMarkerHandler -= value;
            }
        }

        public event ConditionalAttributesEventHandler ConditionalAttributesCallback
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                this.conditionalAttributesHandler += value;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                this.conditionalAttributesHandler -= value;
            }
        }

        public event CommandUIEventHandler InternalCommand
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                this.commandUiHandler += value;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                this.commandUiHandler -= value;
            }
        }

        /// <summary>
        /// UserCommand keeps its own delegate field, separate from InternalCommand, so handlers of
        /// one never receive calls raised through the other; OnUserCommand and OnInternalCommand
        /// raise them.
        /// </summary>
        public event CommandUIEventHandler UserCommand
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                this.commandUiHandlerEx += value;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                this.commandUiHandlerEx -= value;
            }
        }

        public event ChangedByUserEventHandler ChangedByUser
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                this.changedByUserHandler += value;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                this.changedByUserHandler -= value;
            }
        }

        public event AxisEventHandler UserScroll
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                this.axisHandler += value;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                this.axisHandler -= value;
            }
        }

        /// <summary>
        /// UserZoom is stored in resizeHandler, and OnUserZoom is the method that raises it.
        /// </summary>
        public event EventHandler UserZoom
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                this.resizeHandler += value;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                this.resizeHandler -= value;
            }
        }

        public event UserZoomingEventHandler UserZooming
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                this.userZoomingHandler += value;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                this.userZoomingHandler -= value;
            }
        }

        /// <summary>
        /// AttributesChanged is hidden from the property grid and from IntelliSense but still
        /// raised by OnAttributesChanged.
        /// </summary>
        [Browsable(false), EditorBrowsable(EditorBrowsableState.Never)]
        public event EventHandler AttributesChanged
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                this.attributesChangedHandler += value;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                this.attributesChangedHandler -= value;
            }
        }

        /// <summary>
        /// The first character of the string stored for clsid selects the license kind. For 'B' or
        /// 'T', two integers follow, both starting at index 2 and separated by a comma. For
        /// "T,100,30", days is 100 and period is 30, and the result is Trial while today's OLE date
        /// lies in the inclusive window from days plus a fixed base to 30 days after that.
        /// </summary>
        LicenseTypes IContainerX.CheckExtension(string clsid, out string errMsg)
        {
            errMsg = null;
            string str = this.licenseChecker.GetExtraValue(clsid);
            // A missing or empty stored value is reported as Invalid with a message naming the
            // extension.
            if ((str == null) || (str.Length == 0))
            {
                errMsg = string.Format(this.Culture, "Invalid {0} License", new object[] { clsid });
                return LicenseTypes.Invalid;
            }
            try
            {
                // Any leading character not listed below leaves the switch and ends as Invalid at
                // the bottom.
                switch (str[0])
                {
                    case 'B':
                    case 'T':
                    {
                        int start = 2;
                        int end = str.IndexOf(',', start);
                        // If no comma follows index 2, IndexOf returns -1 and Substring gets a
                        // negative length; that ArgumentOutOfRangeException, or a FormatException
                        // from non-numeric text, is caught below and yields Invalid.
                        int days = int.Parse(str.Substring(start, end - start), CultureInfo.InvariantCulture);
                        start = end + 1;
                        end = str.IndexOf(',', start);
                        // The period may run to the end of the string, so a missing trailing comma
                        // is accepted here, unlike after the day count.
                        if (end == -1)
                        {
                            end = str.Length;
                        }
                        int period = int.Parse(str.Substring(start, end - start), CultureInfo.InvariantCulture);
                        double startDate = days + 37622.0;
                        // ToOADate returns local-time days as a double that includes the fraction
                        // of the current day, so the window ends partway through its last day.
                        double oADate = DateTime.Now.ToOADate();
                        if ((oADate >= startDate) && (oADate <= (startDate + period)))
                        {
                            return LicenseTypes.Trial;
                        }
                        errMsg = string.Format(this.Culture, "{0} License has expired", new object[] { clsid });
                        // An expired trial returns Invalid, Trial and Expired combined, so a
                        // caller testing any one of those flags sees it set.
                        return (LicenseTypes.Invalid | LicenseTypes.Trial | LicenseTypes.Expired);
                    }
                    case 'L':
                        // 'L' refreshes command state through UpdateCommands before returning the
                        // zero value of LicenseTypes.
                        this.UpdateCommands(false, true, true);
                        return default(LicenseTypes);
                    case 'I':
                    case 'P':
                    case 'R':
                    case 'S':
                    case 'W':
                        // These codes return the zero value of LicenseTypes immediately, like 'L'
                        // but without the command update.
                        return default(LicenseTypes);
                }
            }
            catch (ArgumentOutOfRangeException)
            {
            }
            catch (FormatException)
            {
            }
            // This path covers unknown codes and parse failures, and errMsg stays null here,
            // unlike the empty-value path above.
            return LicenseTypes.Invalid;
        }

        /// <summary>
        /// Returns null when no global attributes exist, and otherwise works on a clone so the
        /// global set is never modified. When both indexes are given (neither is -1), defaults
        /// chosen by gallery index are applied first, then series and point overrides in that
        /// order, then the current painter's monochrome style. The caller's pointAttributes are
        /// applied last, whatever the indexes, so they win over everything else.
        /// </summary>
        AttributesBase IContainerX.GetAttributesBase(int seriesIndex, int pointIndex, object pointAttributes)
        {
            if (this.globalAttributes == null)
            {
                return null;
            }
            AttributesBase dst = this.globalAttributes.Attributes.Clone();
            if (((dst != null) && (seriesIndex != -1)) && (pointIndex != -1))
            {
                int galleryIndex = seriesIndex;
                // The gallery index becomes the point index when the gallery type draws one series
                // or EachBar is set, so each point gets its own default look; for example, series
                // 2, point 5 with EachBar uses index 5.
                bool flag = ((this.globalAttributes.TypeProp & GalleryProp.OneSeries) != 0) || dst.IsFlag(AttributesFlags.EachBar);
                if (flag)
                {
                    galleryIndex = pointIndex;
                }
                // The same gallery index is cast directly to HatchStyle, so the default pattern
                // advances together with the default color.
                dst.pattern = (HatchStyle) galleryIndex;
                dst.color = ((IAmbient) this).GetDefaultSeriesColor(galleryIndex);
                // The alternate color is derived from the chosen series color through
                // BorderEffect.Opposite, so it changes whenever that color does.
                dst.alternateColor = ChartUtils.GetColor(BorderEffect.Opposite, dst.color);
                this.Series.ApplyAttributesAt(seriesIndex, dst);
                this.Points.Apply(seriesIndex, pointIndex, dst);
                if (this.currentPainter != null)
                {
                    this.currentPainter.ApplyMonochromeStyle(dst);
                }
            }
            // A null argument casts to null and skips the last step, while an object of another
            // type throws InvalidCastException here.
            PointAttributes attributes = (PointAttributes) pointAttributes;
            if ((attributes != null) && (dst != null))
            {
                attributes.Apply(dst);
            }
            return dst;
        }

        string[] IContainerX.PaletteNames
        {
            get
            {
                // InitializePalettes runs before every read, whereas the setter stores the given
                // array as-is without initializing anything.
                this.InitializePalettes();
                return this.paletteNames;
            }
            set => 
                this.paletteNames = value;
        }

        void IContainerX.SetDirty()
        {
            this.Dirty = true;
        }

        bool IContainerX.ValidateSeriesGallery
        {
            // The getter reports true while the r bit of internalFlags is clear, and the setter
            // clears that bit for true and sets it for false.
            get => 
                ((this.internalFlags & ChartFlags.r) == 0);
            set
            {
                if (value)
                {
                    this.internalFlags &= ~ChartFlags.r;
                }
                else
                {
                    this.internalFlags |= ChartFlags.r;
                }
            }
        }

        IUIObject IPaintDCHost.BuildUIObject(object e)
        {
            // Arguments that are not SeriesPointIndex pass through as IUIObject, or as null when
            // they are neither type.
            if (!(e is SeriesPointIndex si))
            {
                return (e as IUIObject);
            }
            // A negative point or series index yields no UI object, so only fully resolved
            // positions become hit elements.
            if (si.point < 0)
            {
                return null;
            }
            if (si.series < 0)
            {
                return null;
            }
            // inBetween is passed negated as the fourth argument and unchanged as the fifth, so
            // exactly one of those two flags is true.
            return new PointHitElement(this, si.series, si.point, !si.inBetween, si.inBetween);
        }

        /// <summary>
        /// Every On method here has this shape: it does nothing while AllowEvents is false or no
        /// handler is attached. Otherwise it runs the handlers synchronously, with the chart as
        /// sender, before returning to the caller.
        /// </summary>
        protected internal void OnPrePaint(CustomPaintEventArgs e)
        {
            if (AllowEvents && (this.customPaintHandler != null))
            {
                this.customPaintHandler(this, e);
            }
        }

        protected internal void OnPostPaint(CustomPaintEventArgs e)
        {
            if (AllowEvents && (this.customPaintHandlerAfter != null))
            {
                this.customPaintHandlerAfter(this, e);
            }
        }

        protected internal void OnGetAxisLabel(AxisLabelEventArgs e)
        {
            if (AllowEvents && (this.axisLabelHandler != null))
            {
                this.axisLabelHandler(this, e);
            }
        }

        protected internal void OnGetPointLabel(PointLabelEventArgs e)
        {
            if (AllowEvents && (this.pointLabelHandler != null))
            {
                this.pointLabelHandler(this, e);
            }
        }

        protected internal void OnPrePaintMarker(PaintMarkerEventArgs e)
        {
            if (AllowEvents && (this.prePaintMarkerHandler != null))
            {
                this.prePaintMarkerHandler(this, e);
            }
        }

        protected internal void OnPaintMarker(PaintMarkerEventArgs e)
        {
            if (AllowEvents && (this.paintMarkerHandler != null))
            {
                this.paintMarkerHandler(this, e);
            }
        }

        protected internal void OnUserScroll(AxisEventArgs e)
        {
            if (AllowEvents && (this.axisHandler != null))
            {
                this.axisHandler(this, e);
            }
        }

        protected internal void OnUserZoom(EventArgs e)
        {
            if (AllowEvents && (this.resizeHandler != null))
            {
                this.resizeHandler(this, e);
            }
        }

        protected internal void OnUserZooming(UserZoomingEventArgs e)
        {
            if (AllowEvents && (this.userZoomingHandler != null))
            {
                this.userZoomingHandler(this, e);
            }
        }

        protected internal void OnInternalCommand(CommandUIEventArgs e)
        {
            if (AllowEvents && (this.commandUiHandler != null))
            {
                this.commandUiHandler(this, e);
            }
        }

        protected internal void OnUserCommand(CommandUIEventArgs e)
        {
            if (AllowEvents && (this.commandUiHandlerEx != null))
            {
                this.commandUiHandlerEx(this, e);
            }
        }

        protected internal void OnChangedByUser(ChangedByUserEventArgs e)
        {
            if (AllowEvents && (this.changedByUserHandler != null))
            {
                this.changedByUserHandler(this, e);
            }
        }

        protected internal void OnConditionalAttributes(ConditionalAttributesEventArgs e)
        {
            if (AllowEvents && (this.conditionalAttributesHandler != null))
            {
                this.conditionalAttributesHandler(this, e);
            }
        }

        protected internal void OnAttributesChanged(EventArgs e)
        {
            if (AllowEvents && (this.attributesChangedHandler != null))
            {
                this.attributesChangedHandler(this, e);
            }
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public void ResetPlotAreaColor()
        {
            this.PlotAreaColor = Color.Empty;
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool ShouldSerializeBorder()
        {
            // A cropped-image ImageBorder leaves the decision to its own ShouldSerializeColor.
            // Every other border, including other ImageBorder types, is always persisted.
            if (this.frame.Border is ImageBorder border)
            {
                if ((border.Type == ImageBorderType.CroppedImage) && (border != null))
                {
                    return border.ShouldSerializeColor();
                }
                return true;
            }
            return true;
        }

        /// <summary>
        /// Adornments are marked dirty before the default border is applied, so the change is
        /// picked up on the next paint.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void ResetBorder()
        {
            ((IAdornmentHost) this).OnAdornmentDirty(true, true);
            this.ApplyDefaultBorder();
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool ShouldSerializeBackground()
        {
            // The background is left unpersisted only when it is a center gradient whose two
            // colors both report nothing to serialize; any other background is always persisted.
            if (this.frame.Background is GradientBackground)
            {
                GradientBackground background = (GradientBackground) this.frame.Background;
                if (background.Type != GradientType.Center)
                {
                    return true;
                }
                if (background.ShouldSerializeColorFrom())
                {
                    return true;
                }
                return background.ShouldSerializeColorTo();
            }
            return true;
        }

        /// <summary>
        /// Like ResetBorder, adornments are marked dirty first and the default background is
        /// applied afterwards.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void ResetBackground()
        {
            ((IAdornmentHost) this).OnAdornmentDirty(true, true);
            this.ApplyDefaultBackground();
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool ShouldSerializeForeColor()
        {
            // ForeColor is compared against the static Control.DefaultForeColor, so any other
            // color, even one inherited from a parent, is persisted.
            return this.ForeColor != Control.DefaultForeColor;
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool ShouldSerializePlotAreaColor()
        {
            // PlotAreaColor is persisted when ambientForeColor is not marked as coming from the
            // ambient source; ResetPlotAreaColor assigns Color.Empty through the property.
            return !this.ambientForeColor.IsFromAmbient;
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool ShouldSerializePageColor()
        {
            // PageColor is persisted only while the borderColor field holds a non-empty color;
            // ResetPageColor assigns Color.Empty through the property.
            return !this.borderColor.IsEmpty;
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public void ResetPageColor()
        {
            this.PageColor = Color.Empty;
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool ShouldSerializeSeries()
        {
            // Series are persisted only when HasMultiFlags returns true and the q bit of
            // InternalFlag is clear.
            return (this.HasMultiFlags() && ((this.InternalFlag & ChartFlags.q) == 0));
        }
    }
}
