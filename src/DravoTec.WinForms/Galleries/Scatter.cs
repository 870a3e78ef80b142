namespace DravoTec.WinForms.Galleries
{
	using System.Drawing;
	using DravoTec.WinForms.Internal;

	/// <summary>
	/// Draws one series as unconnected markers, one call per point, each with its point label.
	/// </summary>
	public sealed class Scatter : IGalleryType
	{
		string m_DesignString = null;

		#region IGalleryType Members

		void IGalleryType.Reset()
		{
		}

		int IGalleryType.GetNumSeries(int gallerySubType)
		{
			return 1;
		}

		GalleryProp IGalleryType.GetProperties(int gallerySubType)
		{
			return GalleryProp.Horz | GalleryProp.Marker | GalleryProp.XY | GalleryProp.Centered | GalleryProp.Axis;
		}

		object IGalleryType.GetAttr(int gallerySubType, GalleryAttribute attribute, object defaultValue, PaintMarkBase pmb)
		{
			switch (attribute)
			{
				case GalleryAttribute.Highlight:
					return Chart.ResolvePointAttributes(Gallery.Scatter, defaultValue);

				case GalleryAttribute.DesignString:
					m_DesignString = defaultValue as string;
					return null;
			}
			return null;
		}

		void IGalleryType.Paint(int gallerySubType, PaintMarkBase pmb, out int firstSeries, out int seriesDepth)
		{
			// Hidden, clipped or suppressed points get neither marker nor label; the painter
			// projects the marker itself in 3D.
			if (!pmb.m_hidden && pmb.m_clippedFlags == 0 && pmb.m_bPaint)
			{
				pmb.DrawMarker(pmb.m_p3DMarker.x, pmb.m_p3DMarker.y, pmb.m_p3DMarker.z);
				if (!pmb.m_bDetecting)
				{
					Point aPoint = pmb.m_engine3D.Project(ref pmb.m_p3DMarker);
					pmb.PaintCurrentPointLabel(aPoint, false);
				}
			}
			firstSeries = 0;
			seriesDepth = 1;
		}

		public override string ToString()
		{
			if (m_DesignString != null)
				return m_DesignString;
			return "Scatter";
		}

		#endregion
	}
}
