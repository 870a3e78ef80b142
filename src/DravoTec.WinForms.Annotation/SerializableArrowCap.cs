/*
 * Persists an AdjustableArrowCap by reading or writing each of its properties under a fixed name
 * with a default value, and first creates a filled 5 by 5 cap when none is held.
 */
namespace DravoTec.WinForms.Annotation
{
	using System.Windows.Forms;
	using System.Drawing.Drawing2D;
	using DravoTec.WinForms.Internal;

	public sealed class SerializableArrowCap: IPersistable
	{
		internal AdjustableArrowCap arrowCap = null;

		public SerializableArrowCap(){}

		public SerializableArrowCap(AdjustableArrowCap adjustableArrow)
		{
			this.arrowCap = adjustableArrow;
		}

		void IPersistable.Serialize (bool saving, IPersistBase ps)
		{
			if (arrowCap == null)
				arrowCap = new AdjustableArrowCap (5, 5, true);

			arrowCap.BaseCap = (LineCap) ps.Serialize ("BaseCap", arrowCap.BaseCap, LineCap.Triangle);
			// Cap properties cannot be passed by ref, so each one is copied to a local, serialized
			// and written back; when saving, the write-back stores the same value.
			float x = arrowCap.BaseInset;
			ps.Serialize ("BaseInset", ref x, 1.0f);
			arrowCap.BaseInset = x;
			bool b = arrowCap.Filled;
			ps.Serialize ("Filled", ref b, true);
			arrowCap.Filled = b;
			float h = arrowCap.Height;
			ps.Serialize ("Height", ref h, 5.0f);
			arrowCap.Height = h;
			float w = arrowCap.Width;
			ps.Serialize ("Width", ref w, 5.0f);
			arrowCap.Width = w;
			float mi = arrowCap.MiddleInset;
			ps.Serialize ("MiddleInset", ref mi, 0.0f);
			arrowCap.MiddleInset = mi;
			arrowCap.StrokeJoin = (LineJoin) ps.Serialize ("StrokeJoin", arrowCap.StrokeJoin, LineJoin.Miter);
			float ws = arrowCap.WidthScale;
			ps.Serialize ("WidthScale", ref ws, 1.0f);
			arrowCap.WidthScale = ws;
		}
	}
}
