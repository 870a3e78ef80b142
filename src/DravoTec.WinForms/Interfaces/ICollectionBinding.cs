using System;

namespace DravoTec.WinForms.Internal
{
	/// <summary>
	/// An item of a text-bearing collection (sections, custom gridlines, legend items, conditional
	/// attributes) that is told which collection it belongs to.
	/// </summary>
	public interface ICollectionBinding
	{
		string Text { get; set; }
		void SetLabelsItemsCollection(ConditionalAttributesCollection2 labelCollection);
	}
}
