using System;
using System.Drawing;

namespace DravoTec.WinForms.Internal {
	/// <summary>
	/// Represents a font that can come from ambient
	/// </summary>
	public struct AmbientFont : IDisposable {
		/// <summary>
		/// Obtains the effective font, form ambient or not
		/// </summary>
		/// <param name="ambient">the ambient to obtain the font from</param>
		/// <returns>the effective font</returns>
		public Font Get(IAmbientDisplay ambient) {
			// A null font means the value follows the ambient; without an ambient the chart
			// default font is used.
			if (font != null) return font;
			if (ambient == null) return ChartUtils.GetDefaultFont();
			return ambient.AmbientFont;
		}

		/// <summary>
		/// Indicates if this instance comes from ambient
		/// </summary>
		public bool IsFromAmbient {
			get {
				return font == null;
			}
		}

		/// <summary>
		/// Sets the font for this instance
		/// </summary>
		/// <param name="font">the new font</param>
		public void Set(Font font) {
			// The previous owned font is disposed before replacing it, so callers must not keep
			// using a font they passed in earlier.
			ChartUtils.DisposeFont(ref this.font, false);
			this.font = font;
		}

		/// <summary>
		/// Serializes the instance in the persist state
		/// </summary>
		/// <param name="tagName">the tag name for this value</param>
		/// <param name="pers">the persist state</param>
		public void Serialize(string tagName, IPersistBase pers) {
			pers.Serialize(tagName, ref font);
		}

		/// <summary>
		/// Disposes the current instance
		/// </summary>
		public void Dispose() {
			// Leaves the field null afterwards, so this instance falls back to the ambient font
			// again.
			ChartUtils.DisposeFont(ref font, false);
		}

		private Font font;
	}
}
