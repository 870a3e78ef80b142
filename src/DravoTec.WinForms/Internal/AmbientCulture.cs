using System.Globalization;

namespace DravoTec.WinForms.Internal {
	/// <summary>
	/// <para>The AmbientCulture is a structure representing a language denotion, that can be taken 
	/// from the ambient space, like the <see cref="System.Globalization.CultureInfo">Culture</see> of the 
	/// <see cref="DravoTec.WinForms.Chart">components</see> or a specific instance of <see cref="System.Globalization.CultureInfo"></see>.</para>
	/// <para>It also supports the invariant culture.</para>
	/// </summary>
	public struct AmbientCulture {
		/// <summary>
		/// Determines if the value comes from ambient or not
		/// </summary>
		public bool IsFromAmbient {
			get {
				return culture == null;
			}
		}

		/// <summary>
		/// Obtains the culture, taken from the ambient space or from the <see cref="AmbientCulture"/> instance itself.
		/// </summary>
		/// <param name="ambient">the ambient to obtain the value from</param>
		/// <returns>the culture</returns>
		public CultureInfo Get(IAmbient ambient) {
			// Null means ambient: the ambient's culture is used, or the thread's current culture
			// when there is no ambient.
			if (culture == null) return (ambient == null ? CultureInfo.CurrentCulture : ambient.Culture);
			return culture;
		}

		/// <summary>
		/// Sets the culture explicitly
		/// </summary>
		/// <param name="culture">the culture to se</param>
		public void Set(CultureInfo culture) {
			this.culture = culture;
		}

		/// <summary>
		/// Serializes the instance in the persistance context
		/// </summary>
		/// <param name="tagName">the tag name of the value</param>
		/// <param name="saving">true if the serialization is a persisting one</param>
		/// <param name="pers">the persistance context</param>
		public void Serialize(string tagName, bool saving, IPersistBase pers) {
			// Only the culture name is stored; a null name records that the value follows the
			// ambient.
			string name = culture == null ? null : culture.Name;

			// The same call reads or writes depending on the persist context, so name is filled in
			// when loading.
			pers.Serialize(tagName, ref name);
			// When saving, the loaded-name handling below must not run, or the culture would be
			// needlessly recreated.
			if (saving) return;

			if (name == null) {
				this.culture = null;
				return;
			}
			// Rebuilds the culture from its name on load; the invariant culture round-trips
			// through its empty name.
			this.culture = new CultureInfo(name);
		}

		private CultureInfo culture;
	}
}
