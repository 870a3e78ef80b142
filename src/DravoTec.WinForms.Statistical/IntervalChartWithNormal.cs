using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using DravoTec.WinForms.Internal;

namespace DravoTec.WinForms.Statistical 
{
	/// <summary>
	/// This class represents a common presentational object of the
	/// interval-based charts with distribution line.
	/// </summary>
	public abstract partial class IntervalChartWithNormal : IntervalChart, IMouseX, IGalleryType, IPersistable 
	{
		#region constructors
			
		/// <summary>
		/// This constructor initializes a new object of this class.
		/// </summary>
		public IntervalChartWithNormal()
			: base()
		{
			// The right marker starts at the last interval boundary, so both markers begin at the
			// chart edges until moved or loaded.
			this.m_rightLimitIndex = Intervals;
			this.m_showLimits = true;
			this.m_showNormal = true;
			this.m_eLimitsColor = new AmbientColor(ElementColor.AreaLine);
		}
		#endregion
		#region IPersistable
		/// <summary>
		/// This method serializes some of the object public properties.
		/// </summary>
		/// <param name="bLoad">Serialization state.</param>
		/// <param name="pb">A PersistBase object that store serialized data.</param>
		/// <exclude />
		void IPersistable.Serialize(bool bLoad, IPersistBase pb)
		{
			// Base interval settings are written before the limit fields, so the stored order is
			// base data first, then these keys.
			this.Serialize(bLoad, pb);

			// Get ShowNormal
			pb.Serialize("ShowNormal", ref m_showNormal, true);

			// Get ShowLimits
			pb.Serialize("ShowLimits", ref m_showLimits, true);

			m_eLimitsColor.Serialize("LimitsColor", pb);

			// GetLeftLimit
			pb.Serialize("LimitLeft", ref m_leftLimitIndex, 0);

			// Get RightLimit
			pb.Serialize("LimitRight", ref m_rightLimitIndex, 20);
		}

		#endregion

		#region IGalleryType
        #region PaintIGalleryType
        /// <summary>
        /// Recomputes both tail shares from the first calculator's fit; with no calculators the
        /// previous shares are kept.
        /// </summary>
        protected override void UpdateLimits()
        {
            if (this.statistics.Calculators.Count > 0)
            {
                // Left share is the normal CDF at the left marker's data value, MinData + index *
                // IntervalSize. Example: MinData 10, size 2, index 3 gives value 16.
                this.m_leftPercentage = global::DravoTec.WinForms.Statistical.Distributions.CumulativeNormal(this.statistics.Calculators[0].CalculateZScore(this.MinData + this.m_leftLimitIndex * this.IntervalSize));
                // Right share is the upper tail beyond the right marker, so the middle share is 1
                // minus both tails.
                this.m_rightPercentage = 1 - global::DravoTec.WinForms.Statistical.Distributions.CumulativeNormal(this.statistics.Calculators[0].CalculateZScore(this.MinData + this.m_rightLimitIndex * this.IntervalSize));
            }
        }
		/// <summary>
		/// This method performs the chart canvas painting.
		/// </summary>
		/// <param name="iPlane">Chart canvas identifier.</param>
		/// <param name="pm">Paint object.</param>
		/// <param name="iWidth">Painted object's width.</param>
		/// <param name="iDepth">Painted object's height.</param>
		void IGalleryType.Paint(int iPlane, PaintMarkBase pm, out int iWidth, out int iDepth) 
		{
			// The curve is drawn once per series, on the first point, so it sits behind the bars
			// or lines painted next.
			if
				(!pm.m_bDetecting && this.m_showNormal && pm.m_currentPoint == pm.m_firstPoint)
			{
				PaintNormalCurve(pm, this.statistics.Calculators[pm.m_currentSeries]);
			}

			// Plane 2 is passed through to the attached bar or line gallery, which draws the
			// intervals themselves.
			galleryObj.Paint(2, pm, out iWidth, out iDepth);

			// Markers and labels are drawn last, on the final point, and only in an unrotated view
			// with one visible series, since their pixel positions are taken from the X axis
			// alone.
			if
				(!pm.m_bDetecting && this.m_showLimits && !pm.m_rotatedView &&
				pm.m_currentPoint == pm.m_lastPoint && pm.m_scaleInfo.m_visibleSeriesCount == 1)
			{
				PaintLimits(pm);
			}

			// The width and depth set by the inner gallery are overwritten with fixed values for
			// this gallery.
			iWidth = 0;
			iDepth = 1;
		}

		private void PaintNormalCurve(PaintMarkBase pm, Calculator calc)
		{
			// Curve is sampled at every interval boundary, giving Intervals + 1 points.
			double step = (MaxData - MinData) / Intervals;
			// A zero range, fewer than two values or zero variance has no usable density curve, so
			// nothing is drawn.
			if (step == 0 || calc.N < 2 || calc.Get(Analysis.Variance) == 0)
			{
				return;
			}
			double maxy = pm.m_axisY.Max;
			Point[] points = new Point[Intervals + 1];

			int i = 0;
			for (double mark = MinData; i <= Intervals; mark += step)
			{
                double z = calc.CalculateDensity(mark);

				Point3D pt = new Point3D();
				pt.x = AxisX.ValueToPixel(mark);
				// Density is scaled by the Y axis maximum to become a drawable height.
				pt.y = pm.m_axisY.ValueToPixel (z * maxy);
				pt.z = pm.m_p3DMarker.z + pm.m_zDist;
				points[i] = pm.m_engine3D.Project(ref pt);

				++i;
			}

			// The current object is cleared while the curve paths are drawn and restored
			// afterwards.
			object o = pm.m_gx.CurrentObject;
			pm.m_gx.CurrentObject = null;
			
			// Alpha divided by 5 for the middle region; tails use alpha / 30, so the area between
			// markers stands out.
			Color fillColorLeft = 
				Color.FromArgb(pm.m_attributesThis.color.A / 5, pm.m_attributesThis.color);
			Color fillColorRight = 
				Color.FromArgb(pm.m_attributesThis.color.A * 3 / 4, pm.m_attributesThis.color);

			Color fillColorMiddle = 
				Color.FromArgb(pm.m_attributesThis.color.A / 30, pm.m_attributesThis.color);

			if
				(this.m_showLimits) 
			{
                // Draw Full
                PaintPath(pm, points, 0, this.m_leftLimitIndex, fillColorMiddle, fillColorRight, this.m_leftPercentage);
                // Middle region spans between the markers and is labeled with the share not in
                // either tail.
                PaintPath(pm, points, this.m_leftLimitIndex, this.m_rightLimitIndex, fillColorLeft, fillColorRight, 1 - (this.m_leftPercentage + this.m_rightPercentage));
                PaintPath(pm, points, this.m_rightLimitIndex, this.Intervals, fillColorMiddle, fillColorRight, this.m_rightPercentage);
            }
			else 
			{
				PaintPath(pm, points, 0, Intervals, fillColorLeft, fillColorRight, 1.0);
			}

			pm.m_gx.CurrentObject = o;
		}

		private void PaintPath(PaintMarkBase pm, Point[] points, int ifromI, int itoI, Color fillColor, Color lineColor, double per)
		{
			// Indices beyond the last boundary are clamped so points[] is never read out of range;
			// an empty span draws nothing.
			if (ifromI > this.Intervals) 
			{
				ifromI = this.Intervals;
			}
			if (itoI > this.Intervals) 
			{
				itoI = this.Intervals;
			}
			if (ifromI == itoI) 
			{
				return;
			}

			Point3D pt = new Point3D();

			pt.x = AxisX.ValueToPixel(this.MinData + ifromI * this.IntervalSize);
			pt.y = pm.m_xyZero;
			pt.z = pm.m_p3DMarker.z + pm.m_zDist;
			Point y = pm.m_engine3D.Project(ref pt);

			pt.x = AxisX.ValueToPixel(this.MinData + itoI * this.IntervalSize);
			Point y1 = pm.m_engine3D.Project(ref pt);

			pm.m_gx.Clip = pm.m_regionClip;

			GraphicsPath path = new GraphicsPath();
			// AddCurve takes a start offset and a segment count, so a span of n intervals uses n +
			// 1 points with tension 0.5.
			path.AddCurve(points, ifromI, Math.Abs(itoI - ifromI), 0.5f);
			// Closes the shape down to the baseline at both ends so the area under the curve can
			// be filled.
			path.AddLine(points[itoI].X, y1.Y, points[ifromI].X, y.Y);
			path.CloseFigure();

			Brush b = new SolidBrush(fillColor);
			Pen p = new Pen(lineColor, 2.0f);
			pm.m_gx.FillPath(b, path);
			pm.m_gx.DrawPath(p, path);
			pm.m_gx.Clip = null;
			b.Dispose();
			p.Dispose();
			path.Dispose();
		}

		private void PaintLabel(PaintMarkBase pm, int ipixelFrom, int ipixelTo, double percentage) 
		{
			// Label is centered horizontally between the two pixel bounds.
			int middle = (ipixelFrom + ipixelTo) / 2;
			int top = pm.m_scaleInfo.m_maxYPix;

			string value = pm.m_axisY.LabelsFormat.FormatNumber(percentage * 100d) + "%";

			// The painter has a label font only while point labels are shown; else the chart's font.
			Font labelFont = pm.m_labelFont != null ? pm.m_labelFont : this.statistics.Chart.Font;
			Size size = pm.m_gx.MeasureString(value, labelFont).ToSize();

			// Box is padded by 2 pixels on each side around the measured text.
			Rectangle rcPercentage = new Rectangle(middle - size.Width / 2 - 2, top + size.Height - 2, size.Width + 4, size.Height + 4);

			using (Brush brush = new SolidBrush(this.LimitsColor)) 
			{
				pm.m_gx.FillRectangle(brush, rcPercentage);
			}
			using (Pen pen = new Pen(pm.m_attributesThis.pointLabels.textColor)) {
				pm.m_gx.DrawRectangle(pen, rcPercentage.X, rcPercentage.Y, rcPercentage.Width, rcPercentage.Height);
			}
			using (Brush brush = new SolidBrush(pm.m_attributesThis.pointLabels.textColor)) 
			{
				using (StringFormat sf = new StringFormat()) 
				{
					sf.Alignment = StringAlignment.Center;
					pm.m_gx.DrawString(value, labelFont, brush, middle, top + size.Height + 2, sf);
				}
			}
		}

		private void PaintLimits(PaintMarkBase pm) 
		{
			int ipixelFrom = AxisX.ValueToPixel(this.MinData + this.m_leftLimitIndex * this.IntervalSize);
			int ipixelTo = AxisX.ValueToPixel(this.MinData + this.m_rightLimitIndex * this.IntervalSize);

			// The chart rectangle is cached here because mouse hit-testing reads it later.
			this.m_rcChart = pm.m_scaleInfo.m_rcChart;

			Brush brush = new SolidBrush(this.LimitsColor);
			pm.m_gx.FillRectangle(brush, ipixelFrom, this.m_rcChart.top, 2, this.m_rcChart.Height);
			// The right bar is drawn 2 pixels left of its position so it stays inside the marker.
			pm.m_gx.FillRectangle(brush, ipixelTo - 2, this.m_rcChart.top, 2, this.m_rcChart.Height);
			brush.Dispose();

			// Paint three rectangles

			if (this.m_leftLimitIndex > 0)
			{
				PaintLabel(pm, this.m_rcChart.left, ipixelFrom, this.m_leftPercentage);
			}
			// The middle label is skipped when the markers coincide or both sit at the chart
			// edges.
			if (this.m_leftLimitIndex != this.m_rightLimitIndex &&
				(this.m_leftLimitIndex > 0 || this.m_rightLimitIndex < this.Intervals))
			{
				this.PaintLabel(pm, ipixelFrom, ipixelTo, 1 - (this.m_leftPercentage + this.m_rightPercentage));
			}
			if (this.m_rightLimitIndex < this.Intervals) 
			{
				PaintLabel(pm, ipixelTo, this.m_rcChart.right, this.m_rightPercentage);
			}
		}
		#endregion
		#region IMouseX

		/// <summary>
		/// Each marker grabs a 4-pixel-wide band centered on it; the left marker is tested first
		/// when they overlap.
		/// </summary>
		/// <summary>
		/// True while this gallery is active: the extension then passes the mouse to it.
		/// </summary>
		private bool IsMouseHandler
		{
			get { return this.statistics != null && this.statistics.MouseHandler == (IMouseX)this; }
		}

		private LimitsStatus IsInLimits(MouseEventArgs e) 
		{
			int ipixelFrom = AxisX.ValueToPixel(this.MinData + this.m_leftLimitIndex * this.IntervalSize);
			int ipixelTo = AxisX.ValueToPixel(this.MinData + this.m_rightLimitIndex * this.IntervalSize);

			Rectangle rectangle;

			rectangle = new Rectangle(ipixelFrom - 2, this.m_rcChart.top, 4, this.m_rcChart.Height);
			if (rectangle.Contains(e.X, e.Y)) 
			{
				return LimitsStatus.Left;
			}
			rectangle = new Rectangle(ipixelTo - 2, this.m_rcChart.top , 4, this.m_rcChart.Height);
			if (rectangle.Contains(e.X, e.Y)) 
			{
				return LimitsStatus.Right;
			}
			return LimitsStatus.Altro;
		}
		
		/// <summary>
		/// This method performs some methods when mouse button is down.
		/// </summary>
		/// <param name="e">Mouse event information.</param>
		/// <returns>True if event was successfully handled.</returns>
		bool IMouseX.MouseDown(MouseEventArgs e) 
		{
			// Markers cannot be dragged when hidden or when the chart is cumulative, nor while
			// this gallery is not the active one (the chart passes the mouse to every extension).
			if
				(!this.m_showLimits || this.Cumulative || !IsMouseHandler)
			{
				return false;
			}
			m_sLimitSelected = IsInLimits(e);
			return m_sLimitSelected != LimitsStatus.Altro;
		}
		
		/// <summary>
		/// This method performs some methods when mouse button is up.
		/// </summary>
		/// <param name="e">Mouse event information.</param>
		/// <returns>True if event was successfully handled.</returns>
		bool IMouseX.MouseUp(MouseEventArgs e) 
		{
			m_sLimitSelected = LimitsStatus.Altro;
			return false;
		}

		/// <summary>
		/// This method performs some methods when mouse moves over the chart.
		/// </summary>
		/// <param name="e">Mouse event information.</param>
		/// <returns>True if event was successfully handled.</returns>
		bool IMouseX.MouseMove(MouseEventArgs e) 
		{
			Cursor pc;
			Control bw;

			if (!IsMouseHandler)
				return false;
			// With no marker held, only the cursor is updated to show whether a marker is under
			// the mouse.
			if (this.m_sLimitSelected == LimitsStatus.Altro)
			{
				LimitsStatus limitSelected = IsInLimits(e);

				bw = (Control)this.statistics.ContainerX.Window;
				if
					(limitSelected == LimitsStatus.Altro)
					pc = Cursors.Arrow;
				else
					pc = Cursors.VSplit;

				bw.Cursor = pc;

				return false;
			}

			// Mouse X is snapped to the nearest interval boundary index.
			int newIndex = (int)Math.Round((this.AxisX.PixelToValue(e.X) - this.MinData) / this.IntervalSize);
			// Index of the X axis maximum, used to mirror one marker onto the other with Shift.
			int maxIndex = (int)Math.Round((this.AxisX.Max - this.MinData) / this.IntervalSize);

			if (this.m_sLimitSelected == LimitsStatus.Left) 
			{
				// Dragging the left marker past the right one switches to moving the right marker
				// and handles the move again.
				if (newIndex > this.m_rightLimitIndex)
				{
					this.m_sLimitSelected = LimitsStatus.Right;
					return ((IMouseX)this).MouseMove(e);
				}
				if (newIndex >= 0)
				{
					// Same index as before means no change, so no repaint.
					if (newIndex == this.m_leftLimitIndex)
					{
						return false;
					}

					this.m_leftLimitIndex = newIndex;
					this.m_leftPercentage =
						global::DravoTec.WinForms.Statistical.Distributions.CumulativeNormal(this.statistics.Calculators[0].CalculateZScore(this.MinData + newIndex * this.IntervalSize));

					if
						((System.Windows.Forms.Control.ModifierKeys & Keys.Shift) != 0)
					{
						// With Shift held, the other marker is placed symmetrically from the axis
						// maximum.
						this.m_rightLimitIndex = maxIndex - newIndex;
						this.m_rightPercentage = 1 - global::DravoTec.WinForms.Statistical.Distributions.CumulativeNormal(this.statistics.Calculators[0].CalculateZScore(this.MinData + this.m_rightLimitIndex * this.IntervalSize));
					}
				}
			}
			else 
			{
				if (newIndex <= this.Intervals) 
				{
					// Dragging the right marker before the left one switches to moving the left
					// marker.
					if (newIndex < this.m_leftLimitIndex && newIndex <= this.m_rightLimitIndex)
					{
						this.m_sLimitSelected = LimitsStatus.Left;
						return ((IMouseX)this).MouseMove(e);
					}
					if (newIndex == this.m_rightLimitIndex)
					{
						return false;
					}

					this.m_rightLimitIndex = newIndex;
					this.m_rightPercentage = 1 - global::DravoTec.WinForms.Statistical.Distributions.CumulativeNormal(this.statistics.Calculators[0].CalculateZScore(this.MinData + newIndex * this.IntervalSize));

					if
						((System.Windows.Forms.Control.ModifierKeys & Keys.Shift) != 0)
					{
						this.m_leftLimitIndex = maxIndex - newIndex;
						this.m_leftPercentage =
                            global::DravoTec.WinForms.Statistical.Distributions.CumulativeNormal(this.statistics.Calculators[0].CalculateZScore(this.MinData + this.m_leftLimitIndex * this.IntervalSize));
					}
				}
			}

			this.Repaint();
			return true;
		}

    #endregion
    #endregion
    #region IGalleryType properties
    /// <summary>
		/// Gets or sets a value indicating whether to display the normal curve.
		/// </summary>
        [NotifyParentProperty(true), 
        DefaultValue(true)]
        public bool ShowNormal
		{
			get
			{
				return m_showNormal;
			}
			set
			{
				m_showNormal = value;
				Repaint();
			}
		}
		
		/// <summary>
		/// Gets or sets a value indicating whether to display the limits.
		/// </summary>
        [DefaultValue(true),
        NotifyParentProperty(true)]
        public bool ShowLimits
		{
			get
			{
				return m_showLimits;
			}
			set
			{
				m_showLimits = value;
				Repaint();
			}
		}

		/// <summary>
		/// Gets or sets the limits color. 
		/// </summary>
		[NotifyParentProperty(true)]
        public Color LimitsColor
		{
			get
			{
                return this.m_eLimitsColor.Get(this.Ambient);
			}
			set
			{
				this.m_eLimitsColor.Set(value);
				Repaint();
			}
		}

		/// <summary>
		/// The color is persisted only when set explicitly rather than taken from the ambient
		/// color.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public bool ShouldSerializeLimitsColor()
		{
			return !this.m_eLimitsColor.IsFromAmbient;
		}

		/// <summary>
		/// Gets or sets value indicating left limit index.
		/// </summary>
		[NotifyParentProperty(true), 
		DefaultValue(0)]
        public int LimitLeft
		{
			get
			{
				return m_leftLimitIndex;
			}
			set
			{
				// No clamping here; the value is used as given for both drawing and the left
				// share.
				m_leftLimitIndex = value;
				m_leftPercentage = 
                    global::DravoTec.WinForms.Statistical.Distributions.CumulativeNormal(statistics.Calculators[0].CalculateZScore(MinData + m_leftLimitIndex * IntervalSize));			
				Repaint();
			}			
		}
		
		/// <summary>
		/// Gets or sets value indicating right limit index.
		/// </summary>
		[DefaultValue(20),
        NotifyParentProperty(true)]
        public int LimitRight
		{
			get
			{
				return m_rightLimitIndex;
			}
			set
			{
				// The right index is clamped to the last boundary so drawing stays inside the
				// point array.
				m_rightLimitIndex = Math.Min(value, Intervals);
				m_rightPercentage = 1 - global::DravoTec.WinForms.Statistical.Distributions.CumulativeNormal(statistics.Calculators[0].CalculateZScore(MinData + m_rightLimitIndex * IntervalSize));
				Repaint();
			}
		}

		/// <summary>
		/// Gets percentage at left limit index.
		/// </summary>
		[Browsable(false), 
		DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public double PercentageLeft 
		{
			get 
			{
				return m_leftPercentage;
			}
		}
		
		/// <summary>
		/// Gets percentage at right limit index.
		/// </summary>
		[Browsable(false), 
		DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public double PercentageRight 
		{
			get 
			{
				return m_rightPercentage;
			}
		}
		#endregion
	}
}
