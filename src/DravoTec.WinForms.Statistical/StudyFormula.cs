using System.Drawing;
using System.Drawing.Design;
using System.ComponentModel;
using System.Drawing.Drawing2D;
using DravoTec.WinForms.Internal;

namespace DravoTec.WinForms.Statistical
{
	/// <summary>
	/// Draws a graphical representation of a mathematical formula.
	/// </summary>
	[TypeConverter(typeof(InstanceDescriptorConverter))]
	public class StudyFormula : StudyLine, IStudy
	{
		const int	defaultSteps = 50;
		const bool	defaultFillArea = false;
		const bool	defaultSpline = true;
		const bool	defaultRescale = false;

		bool			spline;
		int				steps;
		bool			fillArea;
		bool			rescale;
		bool			needCalculation;
		double[][]		yValues;
		double			curveMin;
		double			curveMax;
		double			xMin;
		double			xMax;
		FormulaDelegate	formula;
		bool			perSeries;
		int				currentSeries;

		/// <summary>
		/// Constructs a StudyFormula class instance. This constructor is available for designer use only.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public StudyFormula()
		{
			Init();
		}

		/// <summary>
		/// Constructs a StudyFormula class instance. This constructor is available for designer use only.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public StudyFormula(int id) : base( id )
		{
		}

		/// <summary>
		/// Constructs a StudyFormula class instance. This constructor is available for designer use only.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public StudyFormula(StudyType studyType, int id) : base( studyType, id )
		{
			Init();
		}

		/// <summary>
		/// Constructs a StudyFormula class instance.
		/// </summary>
		public StudyFormula(int id, FormulaDelegate formula) : base( StudyType.Custom, id )
		{
			Init();
			this.formula = formula;
		}

		void Init()
		{
			steps	= defaultSteps;
			fillArea = defaultFillArea;
			spline	= defaultSpline;
			needCalculation = true;
			rescale	= defaultRescale;
		}

		/// <summary>
		/// Called on loading or saving of the study instance; you can override this method to serialize extra disk data.
		/// You supply an instance of the PersistBase class to this method, using its Serialize method.
		/// </summary>
		protected override void Serialize(bool bSaving, IPersistBase pers)
		{
			// Base state is read or written first, so the keys below sit alongside the inherited
			// settings in the same store.
			base.Serialize( bSaving, pers );
			pers.Serialize( "Steps", ref steps, defaultSteps );
			pers.Serialize( "Steps", ref steps, defaultSteps );
			// FillArea and Spline persist only when they differ from their defaults, because the
			// default is passed as the fallback value.
			pers.Serialize( "FillArea", ref fillArea, defaultFillArea);
			pers.Serialize( "Spline", ref spline, defaultSpline);
		}

		/// <summary>
		/// Marks the study instance as changed and requests a recalculation of the curve.
		/// </summary>
		internal override void OnModified()
		{
			base.OnModified();
			SetDirty();
		}

		/// <summary>
		/// This method is called to calculate the points of the formula curve.
		/// </summary>
		protected virtual void CalculateCurve()
		{
			// Fills one row of Steps samples per series in per-series mode, or a single row
			// otherwise, and tracks the overall minimum and maximum across every row.
			int yCount, x, y;
			double yValue;

			// With no formula the previous yValues stay in place, and they may still be null;
			// Paint then returns early on null.
			if( formula == null )
				return;

			// The minimum and maximum start at opposite extremes so the first sample always
			// replaces both.
			curveMin = double.MaxValue;
			curveMax = double.MinValue;
			yCount = perSeries? SeriesCount : 1;

			yValues = new double[yCount][];
			for( y = 0;  y < yCount;  y++ )
			{
				yValues[y] = new double[steps];
				for( x = 0;  x < steps;  x++ )
				{
					// Samples are spread evenly over the range with both ends included. For
					// example, with xMin 0, xMax 10 and 50 steps, the spacing is 10/49. Steps must
					// be at least 2, or the spacing divides by zero.
					double xValue = this.xMin  +  x * (xMax - xMin) / (steps - 1);

					// This is set before each call so the formula can read CurrentSeries to find
					// out which series it is evaluating.
					currentSeries = y;
					yValue = formula(xValue);
					yValues[y][x] = yValue;

					if( curveMin > yValue )
						curveMin = yValue;
					if( curveMax < yValue )
						curveMax = yValue;
				}
			}
		}

		/// <summary>
		/// This method checks if the calculated curve needs updating due to changes of the user-specified formula or the curve range property.
		/// </summary>
		protected void CalculateCurveIfDirty()
		{
			// The curve follows the visible horizontal range, so scrolling or zooming the X axis
			// changes the range and forces a recalculation.
			Axis axisX = Statistics.Chart.AxisX;
			double xMin, xMax;

			axisX.GetScrollView( out xMin, out xMax );
			if( this.xMin != xMin  ||  this.xMax != xMax )
			{
				this.xMin	= xMin;
				this.xMax	= xMax;
				needCalculation = true;
			}

			if( needCalculation )
			{
				// The flag is cleared before calculating, so a SetDirty call made during the
				// calculation is kept.
				needCalculation = false;
				CalculateCurve();
			}
		}
		
		/// <summary>
		/// Sets dirty flag and causes repainting, no low-level recalculation is made.
		/// </summary>
		protected void SetDirty()
		{
			needCalculation = true;
			Repaint();
		}

		/// <summary>
		/// Called to repaint the instance. If <b>false</b> is returned, the drawing is automatically deferred to be repainted as a regular chart element.
		/// </summary>
		protected override bool Paint(Internal.IGraphicsEx gx, System.Drawing.Rectangle r, bool printing, int logX, int logY)
		{
			// The curve is recalculated first, so yValues always matches the current horizontal
			// view before any points are plotted.
			CalculateCurveIfDirty();
			if( yValues == null )
				return false;

			if( perSeries )
			{
				int yCount = SeriesCount;
				for( int y = 0;  y < yCount;  y++ )
					Paint(gx, r, printing, logX, logY, null, yValues[y] );
			}
			else
				Paint(gx, r, printing, logX, logY, null, yValues[0] );

			// Returning false asks the chart to defer this element and repaint it as a regular
			// chart element.
			return false;
		}

		/// <summary>
		/// Called to repaint the instance. If <b>false</b> is returned, the drawing is automatically deferred to be repainted as a regular chart element.
		/// </summary>
		protected bool Paint(Internal.IGraphicsEx gx, System.Drawing.Rectangle r, bool printing, int logX, int logY, double[] xValues, double[] yValues)
		{
			Axis			axisY, axisX;
			double			xMin, xMax;
			int 			count, x;
			Point[]			p;
			Pen				pen;
			Region			clipRegion;

			// Nothing is drawn on a rotated 3D view or when no curve has been calculated.
			if( this.Statistics.Chart.View3D.Rotated  ||  yValues == null )
				return false;

			// The vertical axis is chosen in order: this study's own axis wins, then the
			// statistics axis, then the chart's main Y axis.
			axisY = this.Statistics.Axis;
			if( axisY == null )
				axisY = this.Statistics.Chart.AxisY;

			if( this.Axis != null )
				axisY = this.Axis;

			axisX = this.Statistics.Chart.AxisX;
			// Despite their names, xMin and xMax here hold the visible range of the vertical axis.
			// They are the target range for rescaling and the baseline for the fill.
			axisY.GetScrollView( out xMin, out xMax );

			// Calculate the points...
			count = yValues.Length;
			p = new Point[count];

			if( xValues != null )
			{
				for( x = 0;  x < count;  x++ )
				{
					double		valX, valY;

					valX = xValues[x];
					valY = yValues[x];

					p[x].X = axisX.ValueToPixel( valX );
					p[x].Y = axisY.ValueToPixel( RescaleValue(valY, xMin, xMax) );
				}
			}
			else
			{
				for( x = 0;  x < count;  x++ )
				{
					double		valX, valY;

					// With no explicit X values, the X positions are rebuilt the same way
					// CalculateCurve sampled them, so point x lines up with sample x.
					valX = this.xMin + x * (this.xMax - this.xMin) / (count - 1);
					valY = yValues[x];

					p[x].X = axisX.ValueToPixel( valX );
					p[x].Y = axisY.ValueToPixel( RescaleValue(valY, xMin, xMax) );
				}
			}

			// Drawing is clipped to the plot area so parts of the curve outside the visible axes
			// are cut off.
			clipRegion = new Region(this.Statistics.ContainerX.PlotArea);
			gx.Clip = clipRegion;

			// Draw the curve...
			pen = CreatePen();
			if( fillArea )
			{
				GraphicsPath	gPath = new GraphicsPath();
				// The fill closes down to the bottom of the visible vertical range, not down to
				// zero.
				int	yOrigin = axisY.ValueToPixel(xMin);

				// An inset pen keeps the outline inside the filled shape.
				pen.Alignment = PenAlignment.Inset;

				if( spline )
					gPath.AddCurve(p);
				else
					gPath.AddLines(p);

				// This line runs along the baseline from the last point back under the first
				// point, and CloseFigure then joins it up to the start of the curve.
				gPath.AddLine(p[count-1].X, yOrigin,
							  p[0].X, yOrigin);
				gPath.CloseFigure();
				// The fill is the pen colour at alpha 128, roughly half transparent.
				Brush brush = new SolidBrush(Color.FromArgb(128, pen.Color));
				gx.FillPath(brush, gPath);
				gx.DrawPath(pen, gPath);
				brush.Dispose();
				gPath.Dispose();
			}
			else
			{
				// A tension of 0 draws straight segments and 0.5 draws a smoothed curve, both
				// through the same DrawCurve call.
				float	t = 0f;

				if( spline )
					t = 0.5f;

				gx.DrawCurve(pen, p, 0, count - 1, t);
			}

			pen.Dispose();
			// The clip is reset and the region released so later chart drawing is not clipped.
			gx.Clip = null;
			clipRegion.Dispose();
			return false;
		}

		double RescaleValue(double y, double logMin, double logMax)
		{
			if( !rescale )
				return y;
			// Maps the curve's own minimum and maximum onto the visible vertical range. For
			// example, with a curve from 0 to 0.4 on an axis from 0 to 100, the value 0.2 becomes
			// 50.
			return (y - curveMin) / (curveMax - curveMin) * (logMax - logMin) + logMin;
		}

		/// <summary>
		/// Specifies the minimum y value of the calculated curve. This property is read-only.
		/// </summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public double CurveMin
		{
			get
			{
				// Reading this property may trigger a recalculation against the current horizontal
				// view.
				CalculateCurveIfDirty();
				return curveMin;
			}
		}

		/// <summary>
		/// Specifies the maximum y value of the calculated curve. This property is read-only.
		/// </summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public double CurveMax
		{
			get
			{
				CalculateCurveIfDirty();
				return curveMax;
			}
		}

		/// <summary>
		/// Specifies the x minimum value used in the curve calculation. This property is read-only.
		/// </summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public double XMin
		{
			get
			{
				CalculateCurveIfDirty();
				return xMin;
			}
		}

		/// <summary>
		/// Specifies the x maximum value used in the curve calculation. This property is read-only.
		/// </summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public double XMax
		{
			get
			{
				CalculateCurveIfDirty();
				return xMax;
			}
		}
		/// <summary>
		/// Specifies a custom calculation function that operates on a specified range of values.
		/// </summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public FormulaDelegate Formula
		{
			get
			{
				return formula;
			}
			set
			{
				formula = value;
				SetDirty();
			}
		}

		/// <summary>
		/// Specifies the rescaling value mode of the study instance curve.
		/// </summary>
		protected bool Rescale
		{
			get
			{
				return rescale;
			}
			set
			{
				rescale = value;
				// Rescaling changes only the mapping at paint time, so a repaint is enough and no
				// recalculation is needed.
				Repaint();
			}
		}

		/// <summary>
		/// Specifies whether the study instance displays the curve of the independent series for each series in the chart or just of the current series.
		/// </summary>
		protected bool PerSeries
		{
			get
			{
				return perSeries;
			}
			set
			{
				perSeries = value;
				// The number of rows depends on this flag, so the curve is recalculated.
				SetDirty();
			}
		}

		/// <summary>
		/// Specifies the in-use series of the independent series. This property is used internally.
		/// </summary>
		protected int CurrentSeries
		{
			get
			{
				return currentSeries;
			}
		}

		/// <summary>
		/// Gets or sets the value that specifies the number of steps (points) in the formula curve.
		/// </summary>
		[DefaultValue(50), NotifyParentProperty(true)]
		public int Steps
		{
			get
			{
				return steps;
			}
			set
			{
				// No range check is made here; values below 2 break the sample spacing in
				// CalculateCurve.
				steps = value;
				SetDirty();
			}
		}

		/// <summary>
		/// Specifies whether the calculated curve is filled when displayed.
		/// </summary>
		[DefaultValue(false), NotifyParentProperty(true)]
		public bool FillArea
		{
			get
			{
				return fillArea;
			}
			set
			{
				fillArea = value;
				// Filling affects only drawing, so there is no recalculation.
				Repaint();
			}
		}

		/// <summary>
		/// Specifies whether the calculated curve is rendered as a spline or as a sequence of lines. 
		/// </summary>
		[DefaultValue(true), NotifyParentProperty(true)]
		public bool Spline
		{
			get
			{
				return spline;
			}
			set
			{
				spline = value;
				Repaint();
			}
		}
	}
}
