namespace ValnoVo.Configuration
{
	using System.Resources;
	using System.ComponentModel;
	using System.Windows.Forms;

	/// <summary>
	/// Type converter that reports support for standard values but provides none.
	/// </summary>
	internal class EmptyStandardValuesConverter : TypeConverter
	{
		/// <summary>
		/// Determines whether the type supports standard values.
		/// </summary>
		/// <param name="context">The context.</param>
		/// <returns>always true.</returns>
		public override bool GetStandardValuesSupported(ITypeDescriptorContext context)
		{
			// A property grid asked for standard values shows a drop-down, but with none supplied
			// the list stays empty.
			return true;
		}

		/// <summary>
		/// Determines all supported standard values.
		/// </summary>
		/// <param name="context">The context.</param>
		/// <returns>always null.</returns>
		public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
		{
			// Returning null rather than an empty collection leaves the grid with no values to
			// offer.
			return null;
		}
	}
}
