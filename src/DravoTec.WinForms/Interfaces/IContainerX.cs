using System;
using System.Drawing;
using System.IO;

namespace DravoTec.WinForms.Internal
{
	/// <summary>
	/// What the chart offers to its extensions (annotations, maps, statistics).
	/// </summary>
	public interface IContainerX : ILinkHost
	{
		object Window { get; }
		Rectangle PlotArea { get; }
		string[] PaletteNames { get; set; }
		bool ValidateSeriesGallery { get; set; }
		Graphics CreateGraphics();
		void Invalidate(Rectangle rect);
		void SetDirty();
		Font DefaultFont();
		Color[] GetPaletteColors();
		IPersistBase CreateBinaryReader(Stream stream);
		IPersistBase CreateBinaryWriter(Stream stream);
		AttributesBase GetAttributesBase(int seriesIndex, int pointIndex, object pointAttributes);
		LicenseTypes CheckExtension(string clsid, out string errMsg);
		void NavigateToHyperlink(ILink link, bool newWindow);
		bool SolveAttach(AttachOperation operation, ref int x, ref int y, ref double xValue, ref double yValue);
		void AddBar(IDockableBar bar, bool designMode);
		void RemoveBar(IDockableBar bar);
		ILicense License { get; }
		IGalleryType GetGalleryObj(Gallery gallery);
	}
}
