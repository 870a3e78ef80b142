using System;
using System.Drawing;
using DravoTec.WinForms.Annotation;

namespace DravoTec.WinForms.Maps
{
	/// <summary>
	/// Class MapRegion
	/// </summary>
	public abstract class MapRegion
	{
		/// <summary>
		/// Gets the data text - key text of the region, equal to series data.
		/// </summary>
		public abstract string DataText{get;}

		/// <summary>
		/// Gets the svg text.
		/// </summary>
		/// <value>The svg text.</value>
		public abstract string SvgText{get;}

		/// <summary>
		/// Gets or sets the display text.
		/// </summary>
		/// <value>The display text.</value>
		public abstract string DisplayText{get;set;}

		#region Series info

		/// <summary>
		/// Gets the series value for this map point.
		/// </summary>
		/// <param name="series">The series.</param>
		/// <returns>System.Double.</returns>
		public abstract double this[int series]
		{
			// Implementations supply one value per series index; the valid range of series is not
			// checked here.
			get;
		}

		/// <summary>
		/// Gets the point attributes.
		/// </summary>
		/// <value>The point attributes.</value>
		public abstract PointAttributes PointAttributes
		{
			// Attributes used when drawing this region's point, read from the implementation.
			get;
		}

		/// <summary>
		/// Gets the level of recursion of this map point.
		/// </summary>
		public abstract int Level{get;}

		/// <summary>
		/// Gets the point index of this map point.
		/// </summary>
		public abstract int Point{get;}

		/// <summary>
		/// Gets the index of the winner series for this map point.
		/// </summary>
		public abstract int WinnerSeries{get;}

		/// <summary>
		/// Returns a reference to the boundary AnnotationObject associated to this map point.
		/// </summary>		
		public abstract AnnotationObject Boundary
		{
			// The boundary shape drawn for this region; the same annotation object is returned on
			// each read by reference.
			get;
		}

		/// <summary>
		/// Returns a reference to the text AnnotationObject associated to this map point.
		/// </summary>
		public abstract AnnotationObject Text
		{
			// The label shape for this region, separate from the boundary so text can be placed on
			// its own.
			get;
		}

		/// <summary>
		/// Gets or sets the font.
		/// </summary>
		/// <value>The font.</value>
		public abstract Font Font{get;set;}

		#endregion

		#region ZoomTo
		/// <summary>
		/// Zooms to this map region.
		/// </summary>
		public abstract void ZoomTo();
		#endregion		

		#region DrillDownTo
		/// <summary>
		/// Drills down to this map region.
		/// </summary>
		public abstract void DrillDownTo();
		#endregion
	}
}
