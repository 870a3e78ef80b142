using System.Drawing;

namespace DravoTec.WinForms.Internal {
	/// <summary>
	/// Represents a color that can come from ambient.
	/// </summary>
	public struct AmbientColor {
		/// <summary>
		/// Constructs a new AmbientColor instance
		/// </summary>
		/// <param name="element">the new element to obtaine the color from ambient</param>
		public AmbientColor(ElementColor element) {
			// Color.Empty marks "no own color", so a new instance always starts out taking its
			// color from the ambient element.
			this.element = element;
			this.color = Color.Empty;
		}

		/// <summary>
		/// Gets or sets the element to define the color from ambient
		/// </summary>
		public ElementColor Element {
			get {
				return element;
			}
			set {
				element = value;
			}
		}

		/// <summary>
		/// Tells whether this instance is from ambient
		/// </summary>
		public bool IsFromAmbient {
			get {
				return color.IsEmpty;
			}
		}

		/// <summary>
		/// Gets the effective color, from ambient or not
		/// </summary>
		/// <param name="ambient">the ambient to obtain the color from</param>
		/// <returns>the effective color</returns>
		public Color Get(IAmbientDisplay ambient) {
			// An explicitly set color wins over the ambient; setting Color.Empty turns the ambient
			// lookup back on.
			if (!color.IsEmpty) return color;
			// Without an ambient there is nothing to look the element up in, so Color.Empty is
			// returned rather than a guessed default.
			if (ambient == null) return Color.Empty;
			return ambient.GetElementColor(element);
		}

		/// <summary>
		/// Sets the color to set the color from element
		/// </summary>
		/// <param name="color">the color tu se</param>
		public void Set(Color color) {
			this.color = color;
		}

		/// <summary>
		/// Internal use only.  Serializes the <see cref="AmbientColor">AmbientColor value</see>.
		/// </summary>
		public void Serialize(string tagName, IPersistBase pers) {
			// Only the explicit color is persisted; the element is not, so it must already be set
			// when loading.
			pers.Serialize(tagName, ref color);
		}

		#region Fields

		private Color color;
		private ElementColor element;

		#endregion
	}

}
