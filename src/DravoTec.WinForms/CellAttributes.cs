/*
 * Holds one set of display overrides for a series, point or cell. Color.Empty, a font style of -1
 * and a border width of -1 mean "not set". Each property setter stores its value and then asks the
 * attached ambient, if there is one, to repaint the data area. TryApplyFrom layers another
 * instance's set values over this one, and Serialize saves or restores all five fields.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using DravoTec.WinForms.Internal;

namespace DravoTec.WinForms {
	public class CellAttributes : MarshalByRefObject, IRequiresAmbient, IPersistable {
		#region Private fields
        private IAmbient ambient;
		private Color backColor;
		private Color textColor;
		private Color borderColor;
		private FontStyle fontStyle;
		private int borderWidth;
		#endregion

		#region Constructors
		/// <summary>
		/// Both fields start at -1, the "not set" value that TryApplyFrom and Serialize also use.
		/// </summary>
		public CellAttributes() {
			fontStyle= FontStyle- 1;
			borderWidth= -1;
		}
        /// <summary>
        /// The ambient is stored and font style starts at -1 ("not set"); the other fields keep
        /// their type defaults, so border width is 0.
        /// </summary>
        public CellAttributes(IAmbient ambient) {
            this.ambient= ambient;
            fontStyle= (FontStyle)(-1);
		}
		#endregion

		#region IRequiresAmbient implementation
        void IRequiresAmbient.SetAmbient(IAmbient ambient) {
            this.ambient= ambient;
		}
		#endregion

		#region IPersistable implementation
		/// <summary>
		/// Each call reads or writes its field depending on the direction, so the same sequence
		/// both saves and restores. Border width and font style pass -1 as their default, matching
		/// the parameterless constructor.
		/// </summary>
		void IPersistable.Serialize(bool loading, IPersistBase persist) {
			persist.Serialize("BackColor", ref backColor);
			persist.Serialize("TextColor", ref textColor);
			persist.Serialize("BorderColor", ref borderColor);
			persist.Serialize("BorderWidth", ref borderWidth, -1);

			fontStyle= (FontStyle)persist.Serialize("FontStyle", fontStyle, (FontStyle)(-1));
		}
		#endregion

		#region Internals
        /// <summary>
        /// Copies only the values that ca has set and leaves the rest unchanged. For example, if ca
        /// has BackColor red and BorderWidth 0, only BackColor is taken, because widths of 0 or
        /// less count as unset. Returns true whenever ca is non-null, even if nothing was copied.
        /// Fields are written directly, so no repaint is requested.
        /// </summary>
        internal bool TryApplyFrom(CellAttributes ca) {
			if(ca== null) {
				return false;
			}

			if(ca.BackColor!= Color.Empty) {
				backColor= ca.BackColor;
			}

			if(ca.TextColor!= Color.Empty) {
				textColor= ca.TextColor;
			}

			if(ca.BorderColor!= Color.Empty) {
				borderColor= ca.BorderColor;
			}

			if(ca.FontStyle!= (FontStyle)(-1)) {
                fontStyle= ca.FontStyle;
			}

			if(ca.BorderWidth> 0) {
				borderWidth= ca.BorderWidth;
			}
			return true;
		}
		#endregion

		#region Public properties
		[
		Description("Determines the background color of an associated series/point/cell."),
		DefaultValue(typeof(Color), "Empty"),
		]
		public Color BackColor {
			get {
				return backColor;
			}
			set {
				backColor= value;
				Repaint();
			}
		}

		[
		Description("Determines the text color of an associated series/point/cell."),
		DefaultValue(typeof(Color), "Empty"),
		]
		public Color TextColor {
			get {
				return textColor;
			}
			set {
				textColor= value;
				Repaint();
			}
		}

		[
		Description("Determines the border color of an associated series/point/cell."),
		DefaultValue(typeof(Color), "Empty"),
		]
		public Color BorderColor {
			get {
				return borderColor;
			}
			set {
				borderColor= value;
				Repaint();
			}
		}

		[
		Description("Determines the font style of an associated series/point/cell."),
		]
		public FontStyle FontStyle {
			get {
				return fontStyle;
			}
			set {
				fontStyle= value;
				Repaint();
			}
		}

		[
		Description("Determines the border line width of an associated series/point/cell."),
		DefaultValue(typeof(int), "-1"),
		]
		public int BorderWidth {
			get {
				return borderWidth;
			}
			set {
				borderWidth= value;
				Repaint();
			}
		}
		#endregion

        #region Private Methods
        /// <summary>
        /// Without an ambient, a setter just stores its value and no repaint is requested.
        /// </summary>
        void Repaint() {
            if(ambient != null) {
                ambient.Repaint(RepaintFlags.DataAreaContentOnly);
			}
		}
		#endregion
	}

}
