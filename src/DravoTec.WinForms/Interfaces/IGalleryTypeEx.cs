using System;
using System.Drawing;

namespace DravoTec.WinForms.Internal
{
	/// <summary>
	/// A chart type that is told when a series takes or leaves it, may refuse a series, transforms
	/// the data and resizes the plot area.
	/// </summary>
	public interface IGalleryTypeEx : IGalleryType
	{
		void Activate(int series, bool activate, int previous, IDualData data);
		bool CanActivate(int series, int gallery);
		bool ConvertData(int series);
		bool ScaleResize(int series, IGraphicsEx gx, ref Rectangle bounds, bool recalculate);
		void OverrideWizardValidation(ValidationInfo info);
	}
}
