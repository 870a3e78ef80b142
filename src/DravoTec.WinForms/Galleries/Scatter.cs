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

		int IGalleryType.GetNumSeries(int A_0)
		{
			return 1;
		}

		GalleryProp IGalleryType.GetProperties(int A_0)
		{
			return GalleryProp.Horz | GalleryProp.Marker | GalleryProp.XY | GalleryProp.Centered | GalleryProp.Axis;
		}

		object IGalleryType.GetAttr(int A_0, GalleryAttribute A_1, object A_2, PaintMarkBase A_3)
		{
			switch (A_1)
			{
				case GalleryAttribute.Highlight:
					return Chart.ResolvePointAttributes(Gallery.Scatter, A_2);

				case GalleryAttribute.DesignString:
					m_DesignString = A_2 as string;
					return null;
			}
			return null;
		}

		void IGalleryType.Paint(int A_0, PaintMarkBase A_1, out int A_2, out int A_3)
		{
			// Hidden, clipped or suppressed points get neither marker nor label; the painter
			// projects the marker itself in 3D.
			if (!A_1.m_hidden && A_1.m_clippedFlags == 0 && A_1.m_bPaint)
			{
				A_1.DrawMarker(A_1.m_p3DMarker.x, A_1.m_p3DMarker.y, A_1.m_p3DMarker.z);
				if (!A_1.m_bDetecting)
				{
					Point aPoint = A_1.m_engine3D.Project(ref A_1.m_p3DMarker);
					A_1.PaintCurrentPointLabel(aPoint, false);
				}
			}
			A_2 = 0;
			A_3 = 1;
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
