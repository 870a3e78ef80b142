/*
 * Connects a legend-like control to the chart's shared highlight manager, gated by one flag word.
 * SetAmbient supplies the manager and its mode. Configure subscribes the owner's OnHighlight
 * handler only while the control is visible and the Subscribed bit is set. Mouse events from the
 * control are passed to the manager while Enabled3 is set. When both UrlLink and Clicks are set,
 * an item that carries a link with a final URL shows a hand cursor and raises a Url event when
 * clicked.
 */
namespace DravoTec.WinForms {
    using System;
    using System.Drawing;
    using System.Drawing.Design;
    using System.Windows.Forms;
    using System.ComponentModel.Design.Serialization;
    using DravoTec.WinForms.Internal;
    using DravoTec.WinForms.Internal.Highlight;
    
    public class HighlightLegendAttributes : IPersistable, IRequiresAmbient {
        /// <summary>
        /// The named bits start at bit 5, while SetMode keeps the manager's mode in bits 0 to 2, so
        /// the two never overlap.
        /// </summary>
        [Flags]
        internal enum HighlightLegendFlags {
            UrlLink = 1 << 5,
            Enabled3 = 1 << 8,
            Subscribed = 1 << 9,
            Clicks = 1 << 10,
            Default = Enabled3 | Subscribed | Clicks,
            Complete = 0x700
        }

        HighlightLegendFlags _flags;
        IHighlightTarget _owner;
        IAmbient _ambient;
        IHighlightManager _highlight;
        /// <summary>
        /// Kept so that the same delegate can later be removed from Highlighted; a non-null value
        /// means the handler is currently subscribed.
        /// </summary>
        HighlightEventHandler _highlightHandler;
        /// <summary>
        /// Starts false, so nothing subscribes until a visible control is assigned or
        /// SetControlVisible(true) is called.
        /// </summary>
        bool _visible;
        Control _control;
        
        /// <summary>
        /// Leaves every flag cleared, so a legend created this way stays disabled until Enabled is
        /// set.
        /// </summary>
        public HighlightLegendAttributes () {}
        
        internal HighlightLegendAttributes (IHighlightTarget owner) {
            CreateDefault ();
            _owner = owner;
        }
        
        void IPersistable.Serialize (bool bConfiguration, IPersistBase store) {
            this.SerializeFlags (store);
        }
        
        internal IHighlightTarget Target {
            get { return _owner; }
            set { _owner = value; }
        }
        
        /// <summary>
        /// Must run before any mouse handling, because the manager read here is used directly by
        /// those handlers; its current mode is copied into the low bits before Configure runs.
        /// </summary>
        void IRequiresAmbient.SetAmbient (IAmbient ambient) {
            _ambient = ambient;
            _highlight = _ambient.HighlightManager;
            SetMode (_highlight.Mode);
            Configure ();
        }
        
        internal IAmbient Ambient {
            get { return _ambient; }
        }

        /// <summary>
        /// Only the Default bits are written, so the mode bits and UrlLink are not persisted; the
        /// value the store returns then replaces the whole flag word.
        /// </summary>
        internal void SerializeFlags (IPersistBase store) {
            _flags = (HighlightLegendFlags) store.Serialize ("Flags", _flags & HighlightLegendFlags.Default, HighlightLegendFlags.Default);
        }

        void CreateDefault () {
            _flags = HighlightLegendFlags.Default;
        }
        
        public bool Enabled {
            get { return (_flags & HighlightLegendFlags.Enabled3) != 0; }
            set {
                if (value) {
                    // Enabling also sets Subscribed, so Configure attaches the handler if the
                    // control is visible; disabling clears both bits and detaches it.
                    _flags |= HighlightLegendFlags.Enabled3 | HighlightLegendFlags.Subscribed;
                } else {
                    _flags &= ~(HighlightLegendFlags.Enabled3 | HighlightLegendFlags.Subscribed);
                }
                Configure ();
            }
        }
                
        internal Control Control {
            get { return _control; }
            set {
                _control = value;
                if (_control != null) {
                    _visible = _control.Visible;
                    Configure();
                }
            }
        }

        internal IHighlightManager HighlightManager {
            get { return _highlight; }
        }

        internal void HandleMouseMove (MouseEventArgs e, IHighlightSource highlightSource) {
            if ((_flags & HighlightLegendFlags.Enabled3) != 0) {
                _highlight.OnMouseMove (e.X, e.Y, highlightSource);
            }
            // Both bits are required. The cursor is set on the control, so Control must be
            // assigned by then.
            if ((_flags & (HighlightLegendFlags.UrlLink | HighlightLegendFlags.Clicks)) == (HighlightLegendFlags.UrlLink | HighlightLegendFlags.Clicks)) {
                _control.Cursor = this.HitTest (e.X, e.Y, highlightSource) == null ? 
                    Cursors.Arrow : Cursors.Hand;
            }
        }
        
        internal void HandleMouseLeave (IHighlightSource highlight) {
            if ((_flags & HighlightLegendFlags.Enabled3) != 0) {
                _highlight.OnMouseLeave (highlight);
            }
        }

        internal void HandleMouseEnter (IHighlightSource highlight) {
            if ((_flags & HighlightLegendFlags.Enabled3) != 0) {
                _highlight.OnMouseEnter (highlight);
            }
        }

        internal void HandleMouseHover (IHighlightSource highlight) {
            if ((_flags & HighlightLegendFlags.Enabled3) != 0) {
                _highlight.OnMouseHover (_control, highlight);
            }
        }

        internal void HandleMouseClick (MouseEventArgs e, IHighlightSource highlight) {
            IUIObject ui = null;
            // The Url event is raised only for an item that HitTest reports as carrying a link
            // with a final URL.
            if ((_flags & (HighlightLegendFlags.UrlLink | HighlightLegendFlags.Clicks)) == (HighlightLegendFlags.UrlLink | HighlightLegendFlags.Clicks) &&
                (ui = HitTest (e.X, e.Y, highlight)) != null) {
                _highlight.GenerateEvent (HighlightEvent.Url, ui);
            }
        }

        internal void SetControlVisible (bool visible) {
            _visible = visible;
            Configure ();
        }

        internal void SetMode (HighlightModes modes) {
            // Only bits 0 to 2 are replaced. For example, a mode of 13 (binary 1101) stores 5 and
            // leaves the named bits untouched.
            _flags &= ~(HighlightLegendFlags) 7;
            _flags |= (HighlightLegendFlags) ((int)modes & 7);
        }

        /// <summary>
        /// Asks the source, in Immediate mode, whether the point falls on an item, then maps that
        /// item to a UI object through the manager. The object is returned only when its Link value
        /// is an ILink with a non-null FinalUrl; otherwise the result is null.
        /// </summary>
        IUIObject HitTest (int x, int y, IHighlightSource highlight) {
            IUIObject ret = null;
            HighlightEventArgs args = new HighlightEventArgs ();
            args.Mode = HighlightModes.Immediate;
            if (highlight.IsHighlight (null, new Point (x, y), args) &&
                (ret = _highlight.GetUIObject (args)) != null) {                
                ILink link = ret.GetValue (UIValue.Link) as ILink;
                if (link != null && link.FinalUrl != null)
                    return ret;
                return null;
            }
            return ret;
        }

        void Configure () {
            // Remove the old highlight handler if the legend is hidden or not subscribed
            if (!_visible || (_flags & HighlightLegendFlags.Subscribed) == 0) {
                if (_highlightHandler == null) return;
                if (_highlight != null)
                    _highlight.Highlighted -= _highlightHandler;
                _highlightHandler = null;
                return;
            }
            // Avoids subscribing twice and waits until SetAmbient has supplied a manager;
            // subscribing also needs a non-null owner, because its OnHighlight becomes the
            // handler.
            if (_highlightHandler != null || _highlight == null || _owner == null) return;
            _highlightHandler = new HighlightEventHandler (_owner.OnHighlight);
            _highlight.Highlighted += _highlightHandler;            
            SetMode (_highlight.Mode);
        }
        
        /// <summary>
        /// Highlights at once through the manager for the owner, using a SeriesPointResolver built
        /// from chart, i and j; it does nothing while disabled.
        /// </summary>
        internal void HighlightSeriesPoint (Chart chart, int i, int j) {
            if ((_flags & HighlightLegendFlags.Enabled3) != 0) {                
                HighlightEventArgs args = new HighlightEventArgs (HighlightModes.On);
                args.Resolver = new SeriesPointResolver (chart, i, j);
                args.Mode = HighlightModes.Immediate;
                _highlight.HighlightItem (_owner, args);            
            }
        }

        internal void ClearHighlight() {
            if ((_flags & HighlightLegendFlags.Enabled3) != 0) {
                _highlight.ClearHighlight (_owner);
            }
        }
        
        internal void LockHighlight (int key) {
            if ((_flags & HighlightLegendFlags.Enabled3) != 0) {
                _highlight.Lock (key);
            }
        }

    } // HighlightLegendAttributes
    
} // DravoTec.WinForms
