/*
 * Extends legend highlighting with data-grid settings: a second flag word for immediate
 * highlighting and text dimming, the cell style, three ambient-backed colours and a font style.
 * These are all persisted together with the inherited flags. ApplyToRenderState turns the settings
 * into GDI+ objects on a HighlightRenderState, which owns them and releases them in Dispose.
 */
namespace DravoTec.WinForms {
    using System;
    using System.Drawing;
    using System.Drawing.Design;
    using System.Windows.Forms;
    using DravoTec.WinForms.Internal;
    using DravoTec.WinForms.Internal.Highlight;
    
    public sealed class HighlightDataGridAttributes : HighlightLegendAttributes, IPersistable {
        [Flags]
        internal enum HighlightDataGridFlags {
            Immediate2 = 1,
            DimText2 = 1 << 1
        }

        internal AmbientColor _color, _borderColor, _textColor;
        FontStyle _fontStyle;
        /// <summary>
        /// Kept separate from the inherited flag word, which this declaration hides inside this
        /// class.
        /// </summary>
        HighlightDataGridFlags _flags;
        DataGridHighlightStyle _cells;
        
        /// <summary>
        /// The base public constructor sets no flags, so only the grid defaults apply here:
        /// Immediate on, DimText off and Marker cells.
        /// </summary>
        public HighlightDataGridAttributes () {
            CreateDefault ();
        }

        /// <summary>
        /// The base constructor sets the legend defaults first, then the grid defaults are added.
        /// </summary>
        internal HighlightDataGridAttributes (IHighlightTarget owner) : base (owner) {
            CreateDefault ();
        }

        void CreateDefault () {
            _flags = HighlightDataGridFlags.Immediate2;
            _cells = DataGridHighlightStyle.Marker;
            _textColor = new AmbientColor (ElementColor.ChartText);
            _color = new AmbientColor (ElementColor.Highlight);
            _borderColor = new AmbientColor (ElementColor.Border);
        }                
        
        /// <summary>
        /// Re-implements the interface so that persistence covers both flag words; each default
        /// passed here matches what CreateDefault or the field's initial value gives.
        /// </summary>
        void IPersistable.Serialize (bool bConfiguration, IPersistBase store) {
            base.SerializeFlags (store);
            _flags = (HighlightDataGridFlags) store.Serialize ("GridFlags", _flags, HighlightDataGridFlags.Immediate2);
            _cells = (DataGridHighlightStyle) store.Serialize ("DataCells", _cells, DataGridHighlightStyle.Marker);
            _color.Serialize ("Color", store);
            _borderColor.Serialize ("BorderColor", store);
            _textColor.Serialize ("TextColor", store);
            _fontStyle = (FontStyle) store.Serialize ("FontStyle", _fontStyle, FontStyle.Regular);
        }

        public Color Color {
            // Each colour is resolved against the ambient supplied through SetAmbient.
            get { return _color.Get(Ambient); }
            set { _color.Set (value); }
        }

        public Color BorderColor {
            get { return _borderColor.Get (Ambient); }
            set { _borderColor.Set (value); }
        }

        public Color TextColor {
            get { return _textColor.Get (Ambient); }
            set { _textColor.Set (value); }
        }
                
        public FontStyle FontStyle {
            get { return _fontStyle; }
            set { _fontStyle = value; }
        }
                
        public bool Immediate {
            get { return (_flags & HighlightDataGridFlags.Immediate2) != 0; }
            set {
                if (value) 
                    _flags |= HighlightDataGridFlags.Immediate2;                
                else
                    _flags &= ~HighlightDataGridFlags.Immediate2;
            }
        }
        
        public bool DimText {
            get { return (_flags & HighlightDataGridFlags.DimText2) != 0; }
            set {
                if (value) 
                    _flags |= HighlightDataGridFlags.DimText2;
                else
                    _flags &= ~HighlightDataGridFlags.DimText2;
            }
        }
                        
        public DataGridHighlightStyle DataCells {
            get { return _cells; }
            set { _cells = value; }
        }


        /// <summary>
        /// Creates a new brush and pen on every call; the render state frees them in Dispose.
        /// </summary>
        internal void ApplyToRenderState (HighlightRenderState style) {           
            style.fillBrush = new SolidBrush (Color);
            style.borderPen = new Pen (BorderColor);
            style.textColor = TextColor;
            // A transparent text colour is turned into Color.Empty, which is the render state's
            // unset value.
            if (style.textColor == Color.Transparent) {
                style.textColor = Color.Empty;
            }
            // Regular keeps the font already on the style. Any other style derives a new font from
            // it, so style.font must be set first, and that new font is marked as owned.
            if (_fontStyle != FontStyle.Regular) {
                style.font = new Font (style.font, _fontStyle);
                style.fontOwned = true;
            }
            style.dimText = DimText;
        }


    
    } // HighlightDataGridAttributes

    /// <summary>
    /// Bundles the brush, pen, font and text settings used to draw highlighted grid cells, together
    /// with the manager passed to the constructor.
    /// </summary>
    internal sealed class HighlightRenderState : IDisposable {
        public Brush fillBrush;
        public Pen borderPen;
        public Font font;
        public Color textColor = Color.Empty;
        public bool fontOwned;
        public IHighlightManager highlightManager;        
        /// <summary>
        /// Starts as true, but ApplyToRenderState overwrites it with DimText.
        /// </summary>
        public bool dimText = true;
        
        public HighlightRenderState (IHighlightManager h) {
            highlightManager = h;
        }
        
        public void Dispose () {
            // Only a font marked as owned is freed; any other font is left to whoever supplied it.
            if (fontOwned)
                font.Dispose ();
            if (fillBrush != null) fillBrush.Dispose ();
            if (borderPen != null) borderPen.Dispose ();
        }
    }
} // DravoTec.WinForms
