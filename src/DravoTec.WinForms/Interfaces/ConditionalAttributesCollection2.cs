using System;

namespace DravoTec.WinForms.Internal
{
	/// <summary>
	/// A collection whose items carry texts (series, sections, custom gridlines, legend items,
	/// conditional attributes); an item tells it when its text changes so it can keep its label
	/// sizes and counts.
	/// </summary>
	public interface ConditionalAttributesCollection2
	{
		void AssignTo(int index, string text);
	}
}
