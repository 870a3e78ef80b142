/*
 * Tracks which chart element is highlighted under the mouse and tells listeners when that changes.
 * Mouse and key callbacks from an IHighlightSource go to a private HighlightItem or
 * ClearHighlight. Those store the current resolver and mode and fire the Highlighting and
 * Highlighted handlers through ProcessHighlight. One bit set, descriptorFlags, holds both the
 * saved options and the transient tracking state. The Locked bit in that set gates every mouse
 * callback: it is set only while Enabled is on and the Lock counter is zero. ApplyHighlight later
 * uses the resolver and mode to merge the gallery's highlight style and the user's PointAttributes
 * into each painted point.
 */
namespace DravoTec.WinForms
{
    using DravoTec.WinForms;
    using DravoTec.WinForms.Internal;
    using DravoTec.WinForms.Internal.Highlight;
    using System;
    using System.ComponentModel;
    using System.Drawing;
    using System.Runtime.CompilerServices;
    using System.Windows.Forms;

    [TypeConverter(typeof(ExpandableObjectConverter))]
    public sealed class HighlightAttributes : IDisposable, IPersistable, IRequiresAmbient, IHighlightManager
    {
        /// <summary>
        /// Current highlight mode; its low three bits are always rebuilt from the low three bits of
        /// descriptorFlags (Dimmed2 and Url2).
        /// </summary>
        private HighlightModes mode;
        private HighlightSpeed speed = HighlightSpeed.Normal;
        private HighlightFlags descriptorFlags = HighlightFlags.DefaultFlags;
        private IHighlightSource highlightSource;
        private Chart chart;
        /// <summary>
        /// Lock count; while it is above zero the Locked bit stays cleared, so mouse callbacks do
        /// nothing and a programmatic highlight stays put.
        /// </summary>
        private int locks;
        private IHighlightResolver resolver;
        /// <summary>
        /// Counts hover callbacks since the last move or leave; compared against the numeric value
        /// of speed.
        /// </summary>
        private int tick;
        private PointAttributes pointAttributes;
        /// <summary>
        /// Cached highlight attributes fetched from the gallery type; reset when the series/point
        /// kind of highlight changes.
        /// </summary>
        private PointAttributes highlight;
        private Gallery gallery;
        private HighlightModes lastMode;
        private HighlightEventHandler highlighted;
        private HighlightingEventHandler highlighting;

        public HighlightAttributes() : this(null)
        {
        }

        internal HighlightAttributes(Chart chart)
        {
            this.chart = chart;
        }

        private void ResetHighlight()
        {
            this.highlight = null;
            // Casting -1 gives a gallery value that no real gallery compares equal to, so the next
            // ApplyHighlight refetches.
            this.gallery = (Gallery) (-1);
        }

        void IDisposable.Dispose()
        {
            // PointAttributes is created lazily, so it may still be null here.
            if (this.pointAttributes != null)
            {
                ((IDisposable) this.pointAttributes).Dispose();
            }
            this.ResetHighlight();
        }

        void IPersistable.Serialize(bool load, IPersistBase pb)
        {
            // Masking with SavedFlags (IgnorePoint, Enabled2, Locked, Dimmed2 = 8192+2048+256+2 =
            // 10498) keeps the transient bits Ignored, Hovered, Pending and Url2 out of storage.
            // Assigning the result back drops them from the live flags in both directions.
            this.descriptorFlags = (HighlightFlags) pb.Serialize("Flags", this.descriptorFlags & HighlightFlags.SavedFlags, HighlightFlags.DefaultFlags);
            this.speed = (HighlightSpeed) pb.Serialize("Speed", this.speed, HighlightSpeed.Normal);
            this.pointAttributes = (PointAttributes) pb.Serialize("PointAttributes", this.pointAttributes, null, ObjFlags.None);
        }

        void IRequiresAmbient.SetAmbient(IAmbient ambient)
        {
            this.chart = ambient as Chart;
        }

        void IHighlightManager.HighlightItem(object sender, HighlightEventArgs e)
        {
            this.HighlightItem(sender, e, true);
        }

        void IHighlightManager.OnMouseMove(int x, int y, IHighlightSource source)
        {
            // A cleared Locked bit means highlighting is disabled or held by a lock, so movement
            // must not change anything.
            if ((this.descriptorFlags & HighlightFlags.Locked) == 0)
            {
                return;
            }
            bool flag = false;
            // Hovered is left by OnMouseHover after it consumed an Ignore; the first move
            // afterwards clears it and restarts hover detection.
            if ((this.descriptorFlags & HighlightFlags.Hovered) != 0)
            {
                this.descriptorFlags &= ~HighlightFlags.Hovered;
                flag = true;
            }
            // Any movement restarts the hover count, so Speed measures how long the mouse rests.
            this.tick = 0;
            if (this.IsHighlighting)
            {
                HighlightEventArgs fee = new HighlightEventArgs();
                if (source.IsHighlight(this.chart, new Point(x, y), fee))
                {
                    // Moving within the same resolver's element leaves the highlight as it is.
                    // Moving onto a different element either switches at once, for Immediate mode,
                    // or clears and waits for a new hover.
                    if (!this.resolver.Equals(fee.Resolver))
                    {
                        if ((fee.Mode & HighlightModes.Immediate) != HighlightModes.None)
                        {
                            this.HighlightItem(source, fee, false);
                        }
                        else
                        {
                            this.ClearHighlight(source, false);
                            flag = true;
                        }
                    }
                }
                else
                {
                    this.ClearHighlight(source, false);
                    flag = true;
                }
            }
            if (flag)
            {
                // ResetMouse re-arms the source's hover notification so OnMouseHover fires again.
                source.ResetMouse();
            }
        }

        void IHighlightManager.OnMouseHover(object sender, IHighlightSource source)
        {
            if ((this.descriptorFlags & HighlightFlags.Locked) == 0)
            {
                return;
            }
            // While the chart holds mouse capture (for example during a drag), hover highlighting
            // is suppressed.
            if (this.chart.Capture)
            {
                return;
            }
            this.tick++;
            // Example: with a Speed value of 3, the first two hovers only re-arm the hover and the
            // third one highlights.
            if (this.tick < ((int) this.speed))
            {
                source.ResetMouse();
                return;
            }
            // After Ignore, the first qualifying hover is swallowed. It is only marked Hovered, so
            // the element under the mouse is not highlighted until the mouse moves.
            if ((this.descriptorFlags & HighlightFlags.Ignored) != 0)
            {
                this.descriptorFlags &= ~HighlightFlags.Ignored;
                this.descriptorFlags |= HighlightFlags.Hovered;
                return;
            }
            // Hover events carry no position, so the current screen cursor is converted into the
            // sender control's coordinates.
            Point p = ((Control) sender).PointToClient(Control.MousePosition);
            HighlightEventArgs e = new HighlightEventArgs();
            if (source.IsHighlight(this.chart, p, e))
            {
                this.HighlightItem(source, e, false);
            }
            else
            {
                this.ClearHighlight(source, false);
                source.ResetMouse();
            }
        }

        void IHighlightManager.OnMouseLeave(IHighlightSource source)
        {
            if ((this.descriptorFlags & HighlightFlags.Locked) == 0)
            {
                return;
            }
            this.tick = 0;
            this.ClearHighlight(source, false);
        }

        void IHighlightManager.OnMouseEnter(IHighlightSource source)
        {
            // Only relevant while an Ignore is pending. The first source entered is remembered,
            // and entering a different source cancels the Ignore.
            if ((this.descriptorFlags & HighlightFlags.Ignored) == 0)
            {
                return;
            }
            if (this.highlightSource == null)
            {
                this.highlightSource = source;
            }
            else if (!ReferenceEquals(this.highlightSource, source))
            {
                this.descriptorFlags &= ~HighlightFlags.Ignored;
                this.highlightSource = null;
            }
        }

        IHighlightResolver IHighlightManager.Resolver
        {
            get
            {
                return this.resolver;
            }
        }

        HighlightState IHighlightManager.GetState(HighlightType type, object context)
        {
            // Without a current resolver, every element draws as Normal and nothing is
            // highlightable.
            if (this.resolver != null)
            {
                return this.resolver.GetState(type, context);
            }
            return HighlightState.Normal;
        }

        Highlightable IHighlightManager.CanHighlight(HighlightType type, object context)
        {
            if (this.resolver != null)
            {
                return this.resolver.CanHighlight(type, context);
            }
            return Highlightable.No;
        }

        HighlightModes IHighlightManager.Mode
        {
            get
            {
                return this.mode;
            }
        }

        void IHighlightManager.ApplyHighlight(AttributesBase baseAttributes)
        {
            // The highlight attributes are refetched when the gallery or the mode differs from the
            // last call.
            if ((this.gallery != baseAttributes.gallery) || (this.lastMode != this.mode))
            {
                this.lastMode = this.mode;
                this.gallery = baseAttributes.gallery;
                this.ResetHighlight();
                // Asks the gallery type for its highlight point attributes at this gallery index,
                // passing this manager as context.
                this.highlight = (PointAttributes) baseAttributes.galleryType.GetAttr(baseAttributes.galleryIndex, GalleryAttribute.Highlight, this, null);
            }
            if (this.highlight != null)
            {
                // The gallery's highlight style is applied first and the user's PointAttributes
                // last.
                this.highlight.Apply(baseAttributes);
            }
            if (this.pointAttributes != null)
            {
                this.pointAttributes.Apply(baseAttributes);
            }
        }

        void IHighlightManager.Ignore(IHighlightSource source)
        {
            // Marks the next hover on the given source as one to skip; ResetMouse restarts its
            // hover detection.
            this.descriptorFlags |= HighlightFlags.Ignored;
            this.highlightSource = source;
            if (source != null)
            {
                source.ResetMouse();
            }
        }

        IUIObject IHighlightManager.GetUIObject(HighlightEventArgs e)
        {
            return null;
        }

        int IHighlightManager.Lock(int delta)
        {
            // The first lock (0 to positive) clears Locked, which stops all mouse-driven changes.
            if ((this.locks == 0) && (delta > 0))
            {
                this.descriptorFlags &= ~HighlightFlags.Locked;
            }
            this.locks += delta;
            // When the count returns to zero, Locked is restored from Enabled. Example: Lock(1)
            // gives 1 with Locked cleared; Lock(-1) gives 0 with Locked set again if Enabled is
            // on.
            if ((this.locks == 0) && (delta < 0))
            {
                if ((this.descriptorFlags & HighlightFlags.Enabled2) != 0)
                {
                    this.descriptorFlags |= HighlightFlags.Locked;
                }
                else
                {
                    this.descriptorFlags &= ~HighlightFlags.Locked;
                }
            }
            return this.locks;
        }

        void IHighlightManager.GenerateEvent(HighlightEvent ev, IUIObject arg)
        {
            // Only URL events are forwarded, to the chart's URL processing; other event kinds are
            // ignored.
            if (ev == HighlightEvent.Url)
            {
                this.chart.OnProcessUrl(arg);
            }
        }

        event HighlightEventHandler IHighlightManager.Highlighted
        {
            // Shares the highlighted delegate field with the internal Highlighted event below.
            add
            {
                this.highlighted += value;
            }
            remove
            {
                this.highlighted -= value;
            }
        }

        void IHighlightManager.ShowHighlightedObject(IHitTestElement hitTestElement, MouseButtons button)
        {
            IHighlightObject highlightObject = hitTestElement as IHighlightObject;
            if (highlightObject == null)
            {
                return;
            }
            // The current resolver is passed in, so the hit object can compare against or reuse
            // it. The object fills in the new resolver, and a null resolver means nothing to show.
            HighlightEventArgs e = new HighlightEventArgs();
            e.Resolver = this.resolver;
            e.MouseButton = button;
            if (!highlightObject.IsHighlight(this.chart, hitTestElement.ContextData, e))
            {
                return;
            }
            if (e.Resolver != null)
            {
                // Passing true lets HighlightItem skip the call when the same element is already
                // highlighted.
                this.HighlightItem(null, e, true);
            }
        }

        void IHighlightManager.ClearHighlight(object sender)
        {
            this.ClearHighlight(sender, false);
        }

        internal event HighlightEventHandler Highlighted
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                this.highlighted += value;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                this.highlighted -= value;
            }
        }

        internal event HighlightingEventHandler Highlighting
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                this.highlighting += value;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                this.highlighting -= value;
            }
        }

        internal bool IsHighlighting
        {
            get
            {
                return ((this.mode & HighlightModes.On) != HighlightModes.None);
            }
        }

        /// <summary>
        /// Fires Highlighting first, whose handlers may replace the resolver, then Highlighted with
        /// e. The possibly replaced resolver is returned for the caller to store.
        /// </summary>
        private IHighlightResolver ProcessHighlight(object sender, HighlightEventArgs e, IHighlightResolver resolver)
        {
            if (this.highlighting != null)
            {
                HighlightingEventArgs highlightingEventArgs;
                if (resolver != null)
                {
                    highlightingEventArgs = resolver.GetHighlightingEventArgs();
                    highlightingEventArgs.Resolver = resolver;
                }
                else
                {
                    // With no resolver, handlers still get valid arguments: a synthetic single
                    // left click at (0,0) with no hit element.
                    MouseEventArgs args = new MouseEventArgs(MouseButtons.Left, 1, 0, 0, 0);
                    highlightingEventArgs = new HighlightingEventArgs(args, null);
                }
                this.highlighting(sender, highlightingEventArgs);
                resolver = highlightingEventArgs.Resolver;
            }
            if (this.highlighted != null)
            {
                this.highlighted(sender, e);
            }
            return resolver;
        }

        private void HighlightItem(object sender, HighlightEventArgs e, bool immediate)
        {
            // When an element is already highlighted and someone listens, listeners first get a
            // Transition event that carries the old resolver, before the new one takes over.
            if ((this.highlighted != null) && this.IsHighlighting)
            {
                if (immediate && this.resolver.Equals(e.Resolver))
                {
                    return;
                }
                // Mode is reduced to the flag bits only, dropping On and the previous element's
                // mode bits during the transition.
                this.mode = (HighlightModes) ((int) this.descriptorFlags & 7);
                HighlightEventArgs transition = new HighlightEventArgs(HighlightModes.Transition);
                transition.Resolver = this.resolver;
                this.resolver = e.Resolver;
                this.resolver = this.ProcessHighlight(sender, transition, this.resolver);
            }
            bool pending = (this.descriptorFlags & HighlightFlags.Pending) != 0;
            // Pending records whether the current resolver highlights whole series. A switch
            // between series and point highlighting invalidates the cached gallery highlight
            // attributes.
            bool seriesHighlight = e.Resolver.CanHighlight(HighlightType.Series, new SeriesPointInfo()) != Highlightable.No;
            if (seriesHighlight != pending)
            {
                this.ResetHighlight();
            }
            if (seriesHighlight)
            {
                this.descriptorFlags |= HighlightFlags.Pending;
            }
            else
            {
                this.descriptorFlags &= ~HighlightFlags.Pending;
            }
            // Final mode is the event's mode plus On plus the Dimmed2/Url2 bits; it is written
            // back into e so listeners see it.
            this.mode = e.Mode | HighlightModes.On;
            this.resolver = e.Resolver;
            this.mode = (HighlightModes) ((int) this.mode | ((int) this.descriptorFlags & 7));
            e.Mode = this.mode;
            this.resolver = this.ProcessHighlight(sender, e, this.resolver);
        }

        internal void HandleKey(bool keyDown, KeyEventArgs e, IHighlightSource source)
        {
            // If the resolver consumes the key (for example to move to another element), it is
            // re-highlighted immediately. Passing false bypasses the same-resolver shortcut, so
            // the change is always announced.
            if ((this.resolver != null) && this.resolver.OnKey(keyDown, e))
            {
                HighlightEventArgs fee = new HighlightEventArgs(HighlightModes.Immediate);
                fee.Resolver = this.resolver;
                this.HighlightItem(source, fee, false);
            }
        }

        internal void RefreshModes()
        {
            // Clears the low three bits, then copies the current Dimmed2/Url2 flags in, keeping
            // the On and other mode bits. The GlobalChange event tells listeners to repaint with
            // the new settings.
            this.mode &= ~((HighlightModes) 7);
            this.mode = (HighlightModes) ((int) this.mode | ((int) this.descriptorFlags & 7));
            this.ProcessHighlight(null, new HighlightEventArgs(this.mode | HighlightModes.GlobalChange), this.resolver);
        }

        internal bool Url
        {
            get
            {
                return ((this.descriptorFlags & HighlightFlags.Url2) != 0);
            }
            set
            {
                if (value)
                {
                    this.descriptorFlags |= HighlightFlags.Url2;
                }
                else
                {
                    this.descriptorFlags &= ~HighlightFlags.Url2;
                }
                // The URL option changes the mode bits, so listeners are notified at once.
                this.RefreshModes();
            }
        }

        private void ClearHighlight(object sender, bool unlock)
        {
            // A public clear first drops every outstanding lock. Lock then restores the Locked bit
            // from Enabled, so mouse tracking resumes.
            if (unlock && (this.locks != 0))
            {
                ((IHighlightManager) this).Lock(-this.locks);
            }
            // A clear is only announced when tracking is active. While a lock is held, the
            // highlight survives internal clear requests.
            if (this.IsHighlighting && ((this.descriptorFlags & HighlightFlags.Locked) != 0))
            {
                // Dropping the On bit makes IsHighlighting false until the next HighlightItem.
                this.mode = (HighlightModes) ((int) this.descriptorFlags & 7);
                if (this.highlighted != null)
                {
                    this.ProcessHighlight(sender, new HighlightEventArgs(HighlightModes.None), null);
                }
                this.resolver = null;
            }
        }

        public override string ToString()
        {
            return "Highlight Attributes";
        }

        [NotifyParentProperty(true), EldevexDescription("HighlightAttributes.Enabled"), DefaultValue(true)]
        public bool Enabled
        {
            get
            {
                return ((this.descriptorFlags & HighlightFlags.Enabled2) != 0);
            }
            set
            {
                if (value)
                {
                    this.descriptorFlags |= HighlightFlags.Enabled2;
                    // The Locked bit follows Enabled only when no lock is held; otherwise Lock
                    // sets it once the count returns to zero.
                    if (this.locks == 0)
                    {
                        this.descriptorFlags |= HighlightFlags.Locked;
                    }
                }
                else
                {
                    this.descriptorFlags &= ~HighlightFlags.Enabled2;
                    if (this.locks == 0)
                    {
                        this.descriptorFlags &= ~HighlightFlags.Locked;
                    }
                }
            }
        }

        [DefaultValue(true), EldevexDescription("HighlightAttributes.Dimmed"), NotifyParentProperty(true)]
        public bool Dimmed
        {
            get
            {
                return ((this.descriptorFlags & HighlightFlags.Dimmed2) != 0);
            }
            set
            {
                // Unlike Url, this setter does not call RefreshModes, so the mode picks up the
                // change at the next highlight or refresh.
                if (value)
                {
                    this.descriptorFlags |= HighlightFlags.Dimmed2;
                }
                else
                {
                    this.descriptorFlags &= ~HighlightFlags.Dimmed2;
                }
            }
        }

        [DefaultValue(false), EldevexDescription("HighlightAttributes.IgnorePointAttributes"), NotifyParentProperty(true)]
        public bool IgnorePointAttributes
        {
            get
            {
                return ((this.descriptorFlags & HighlightFlags.IgnorePoint) != 0);
            }
            set
            {
                if (value)
                {
                    this.descriptorFlags |= HighlightFlags.IgnorePoint;
                }
                else
                {
                    this.descriptorFlags &= ~HighlightFlags.IgnorePoint;
                }
            }
        }

        [EldevexDescription("HighlightAttributes.Speed"), NotifyParentProperty(true), DefaultValue(HighlightSpeed.Normal)]
        public HighlightSpeed Speed
        {
            get
            {
                return this.speed;
            }
            set
            {
                this.speed = value;
            }
        }

        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public PointAttributes PointAttributes
        {
            get
            {
                // Created on first access, so serialization and ApplyHighlight see null until a
                // caller touches this property.
                if (this.pointAttributes == null)
                {
                    this.pointAttributes = new PointAttributes();
                }
                return this.pointAttributes;
            }
        }

        public void HighlightItem(object item)
        {
            // Clears any current highlight and releases all locks before showing the new one.
            this.ClearHighlight(null);
            IHitTestElement hitTestElement = item as IHitTestElement;
            if (hitTestElement == null)
            {
                return;
            }
            // An item that is also a PointAttributes is replaced by a point hit element for its
            // series and point, so the point itself is highlighted.
            PointAttributes attributes = item as PointAttributes;
            if (attributes != null)
            {
                hitTestElement = new PointHitElement(this.chart, attributes.Series, attributes.Point, true, false);
            }
            ((IHighlightManager) this).ShowHighlightedObject(hitTestElement, MouseButtons.Left);
            ((IHighlightManager) this).Lock(1);
        }

        public void ClearHighlight(object sender)
        {
            this.ClearHighlight(sender, true);
        }

        [Flags]
        private enum HighlightFlags
        {
            Dimmed2 = 2,
            Url2 = 4,
            /// <summary>
            /// Set only while Enabled2 is on and the lock count is zero; every mouse callback
            /// checks it first.
            /// </summary>
            Locked = 256,
            Ignored = 512,
            Hovered = 1024,
            Enabled2 = 2048,
            Pending = 4096,
            IgnorePoint = 8192,
            /// <summary>
            /// Combination of IgnorePoint, Enabled2, Locked and Dimmed2: the only bits written by
            /// Serialize.
            /// </summary>
            SavedFlags = 10498,
            /// <summary>
            /// Enabled2, Locked and Dimmed2 (2048+256+2): highlighting is on, tracking is active
            /// and dimming is on.
            /// </summary>
            DefaultFlags = 2306
        }
    }
}
