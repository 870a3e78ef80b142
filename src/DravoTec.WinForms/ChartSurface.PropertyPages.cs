using DravoTec.WinForms.Internal.UI;

namespace DravoTec.WinForms
{
	internal sealed partial class ChartSurface : UITabPagesCollection
	{
		/// <summary>
		/// The pages of the chart's properties dialog, in the order of the page numbers callers
		/// pass to ShowPropertiesDialog: 0 the general and 3D settings, 1 the series, 2 the axis.
		/// Each page reads its texts from the dialog's resource set.
		/// </summary>
		EditorTabPage[] UITabPagesCollection.GetUITabs(ControlFactory factory)
		{
			System.Resources.ResourceSet resources = factory.UITextManager;
			return new EditorTabPage[] {
				new View3DOptionsPanel(resources),
				new SeriesEditorPanel(resources),
				new AxisEditorPage(resources)
			};
		}
	}
}
