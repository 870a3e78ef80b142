namespace DravoTec.WinForms.Statistical {
	using System;
	using System.Drawing;

	#region IStudy
	/// <summary>
	/// Should not be used.
	/// </summary>
	public interface IStudy {
		/// <summary>
		/// Should not be used.
		/// </summary>
		bool Interactive { get; }
		/// <summary>
		/// Should not be used.
		/// </summary>
		Color Color { get; }
		// properties
		/// <summary>
		/// Should not be used.
		/// </summary>
		String Text { get; }
		/// <summary>
		/// Should not be used.
		/// </summary>
		bool Visible { get; set; }
		/// <summary>
		/// Should not be used.
		/// </summary>
		bool Indented { get; set; }
		/// <summary>
		/// Should not be used.
		/// </summary>
		bool Bold { get; set; }

		/// <summary>
		/// Should not be used.
		/// </summary>
		String GetValue(int series);
		/// <summary>
		/// Should not be used.
		/// </summary>
		bool PaintBefore(DravoTec.WinForms.Internal.IGraphicsEx gx, Rectangle r, bool printing, int logX, int logY);
		/// <summary>
		/// Should not be used.
		/// </summary>
		bool PaintAfter(DravoTec.WinForms.Internal.IGraphicsEx gx, Rectangle r, bool printing, int logX, int logY);
	}
	#endregion
}
