/*
 * Provides small static helpers for the statistics code. They swap ints, dispose and clear a font
 * reference, pick a font through a dialog, create pens, copy labels to and from label collections,
 * and load embedded PNG images.
 */
namespace DravoTec.WinForms.Statistical {
	using System;
	using System.Drawing;
	using System.Windows.Forms;
	using DravoTec.WinForms.Internal;

	internal class Utilities {
		#region helpers
		internal static void Swap(ref int iNumber1, ref int iNumber2) {
			int iDummy = iNumber1;
			iNumber1 = iNumber2;
			iNumber2 = iDummy;
		}
		/// <summary>
		/// Disposes the font and nulls the reference only when bInvalidate is set and a font
		/// exists.
		/// </summary>
		internal static void InvalidateObject(ref Font fontObject, bool bInvalidate) {
			if (bInvalidate && fontObject != null) {
				fontObject.Dispose();
				fontObject = null;
			}
		}
		internal static Font SelectFont(Font fontLocal) {
			using (FontDialog dlg = new FontDialog ()) {
				dlg.Font = fontLocal;
				if (dlg.ShowDialog() == DialogResult.OK)
					fontLocal = dlg.Font;
			}
			return fontLocal;
		}
		internal static Pen CreatePen(Color color, float width) {
			return new Pen (color, width);
		}
		internal static string[] CopyLabels(ILabelCollection labels) {
			// Copies indexes 0 to CountNotEmpty-1. When no labels are set it returns null, and
			// SetLabels then leaves the destination cleared.
			int count = labels.CountNotEmpty;
			if (count > 0) {
				string[] arrLabels = new string[count];
				for (int i=0; i<count; i++) {
					arrLabels[i] = labels[i];
				}
				return arrLabels;
			}
			return null;
		}
		internal static void SetLabels(ILabelCollection dest, string[] labels) {
			dest.Clear();
			if (labels != null) {
				int count = labels.Length;
				for (int i=0; i<count; i++) {
					dest[i] = labels[i];
				}
			}
		}

		internal static Bitmap LoadImage(String strImage) {
			// The bitmap is read from resource res.<name>.png in the namespace of Statistics, and
			// the name is kept in Tag.
			Bitmap bmp = new Bitmap(typeof(Statistics), "res."+strImage+".png");
			bmp.Tag = strImage;
			return bmp;
		}
		#endregion
	}
}
