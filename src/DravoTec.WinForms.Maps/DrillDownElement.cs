using System;
using System.Drawing;
using DravoTec.WinForms.Internal;

namespace DravoTec.WinForms.Maps
{
	/// <summary>
	/// One entry of the drill-down history: the region drilled into and the zoom bounds the map
	/// had before, which cancelling the drill down restores.
	/// </summary>
	internal class DrillDownElement : IPersistable
	{
		Rectangle rectZoom;
		MapElement mapElement;

		public DrillDownElement()
		{
		}

		internal DrillDownElement(Rectangle rectZoom, MapElement mapElement)
		{
			this.rectZoom = rectZoom;
			this.mapElement = mapElement;
		}

		internal MapElement MapElement
		{
			get { return mapElement; }
		}

		internal Rectangle RectZoom
		{
			get { return rectZoom; }
		}

		void IPersistable.Serialize(bool saving, IPersistBase pb)
		{
			int x = rectZoom.X, y = rectZoom.Y, w = rectZoom.Width, h = rectZoom.Height;
			pb.Serialize("X", ref x, 0);
			pb.Serialize("Y", ref y, 0);
			pb.Serialize("Width", ref w, 0);
			pb.Serialize("Height", ref h, 0);
			rectZoom = new Rectangle(x, y, w, h);
			mapElement = (MapElement)pb.Serialize("MapElement", mapElement, null, ObjFlags.Copy);
		}
	}
}
