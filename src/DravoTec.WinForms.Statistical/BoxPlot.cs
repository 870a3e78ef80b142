/*
 * Draws a box-and-whisker chart from per-point statistics held by the attached Statistics object.
 * When the gallery is activated, RecalcData turns each calculator into one chart point across five
 * series: lower whisker, lower quartile, median, upper quartile and upper whisker. A sixth series
 * holding the mean is added when outliers are shown, and the outlier values themselves are kept in
 * m_data. Paint is then called per series and point, and each call uses the previous call's pixel
 * position (m_xPos) as the other end of its segment, so calls must arrive in series order.
 * Changing ShowOutliers or OutliersPercentile rebuilds the data and repaints.
 */
using DravoTec.WinForms.Internal;
using System;
using System.Windows.Forms;
using System.Drawing;
using System.ComponentModel;
using Mnf= DravoTec.WinForms;
namespace DravoTec.WinForms.Statistical
{
	/// <summary>
	/// Represents a Box Plot chart.
	/// </summary>
	[TypeConverter(typeof(ExpandableObjectConverter))]
	public sealed class BoxPlot : IGalleryTypeEx, IPersistable
	{
		private Statistics m_statistics;
		private int m_xPos;
		private IDualData m_ddSource;
		/// <summary>
		/// Outlier values per point, indexed by point; null when outliers are hidden, and an entry
		/// is null when that point has none.
		/// </summary>
		private double[][] m_data;
		private bool m_showOutliers;
		private bool m_notched;
		private bool m_monochrome;
		/// <summary>
		/// Clip flags saved from the previous Paint call and read when the next series is drawn.
		/// </summary>
		private Outside m_clippedFlags;
		/// <summary>
		/// Zero or NaN selects 1.5×IQR fences; any other value is the fraction cut from each tail.
		/// </summary>
		private double m_outliersPercentile;

		/// <summary>
		/// Initializes a new instance of the <see cref="BoxPlot"/> class.
		/// </summary>
		public BoxPlot()
		{
			Init();
		}

		private void Init()
		{
			m_notched = true;
		}

		internal void Attach(Statistics statistics)
		{
			m_statistics = statistics;
		}

		void IPersistable.Serialize(bool writing, IPersistBase p)
		{
			// Each key's default here matches the constructor's state, so notched is true unless
			// stored otherwise.
			p.Serialize("Notched", ref m_notched, true);
			p.Serialize("ShowOutliers", ref m_showOutliers, false);
			p.Serialize("Monochrome", ref m_monochrome, false);
			p.Serialize("OutliersPercentile", ref m_outliersPercentile, 0.0);
		}

		void IGalleryType.Reset()
		{
		}

		int IGalleryType.GetNumSeries(int pointCount)
		{
			return 1;
		}

		GalleryProp IGalleryType.GetProperties(int series)
		{
			return
				GalleryProp.WidthPerPoint |
				GalleryProp.UseGallery;
		}

		object IGalleryType.GetAttr(int seriesOrOption, GalleryAttribute attr, object def, PaintMarkBase mark)
		{
			switch(attr)
			{
				case GalleryAttribute.Name:
					return m_statistics.ResourceString("boxplot");
				case GalleryAttribute.Icon:
					return Utilities.LoadImage("BoxPlot");
				case GalleryAttribute.CustomIcon:
					return m_statistics.ResourceString("boxplotmask");
				case GalleryAttribute.CanDataTransform:
					return true;
				case GalleryAttribute.MinSeries:
					return 1;
				case GalleryAttribute.MaxSeries:
					return 1;
				case GalleryAttribute.MinPoints:
					// With outliers the data has a sixth series, so both point limits rise by one.
					return (m_showOutliers) ? 2 : 1;
				case GalleryAttribute.MaxPoints:	
					return (m_showOutliers) ? 6 : 5;
				case GalleryAttribute.BestPoints:
					return 2;
				case GalleryAttribute.CanEditData:
					return 2;
				case GalleryAttribute.Series:
					return seriesOrOption;
				case GalleryAttribute.ReadOnlySeries:
					return mark.m_currentSeries;
			}
			return null;
		}

		void IGalleryType.Paint(int options,PaintMarkBase mark,out int major,out int minor)
		{
			int x;
			if(mark.m_hidden)
			{
				x = mark.m_xyIndex;
			}
			else
			{
				int series = mark.m_currentSeries;
				int width = mark.m_xyWidth;
				x = mark.m_xyIndex + mark.m_xyDist/2;
				int top;
				int bottom;
				// A negative series sign mirrors the order, so series 0↔4 and 1↔3 swap while 2 and
				// 5 keep their role; for example series 1 becomes 5-1-1 = 3.
				if(mark.m_seriesSign<0)
				{
					if(series!=5)
					{
						series = 5 - series - 1;
					}
					bottom = mark.m_xyValue;
					// m_xPos is the pixel of the previous series at this point, so each segment
					// spans from the last value to the current one.
					top = m_xPos;
				}
				else 
				{
					top = mark.m_xyValue;
					bottom = m_xPos;
				}

				if(mark.m_bPaint)
				{
					// Whisker thickness is the physical size of 2 logical units; left is the box
					// edge, shifted by half the width in the point direction.
					int height = mark.m_scaleInfo.LogicalToPhysical(2);
					int left = x - mark.m_scaleInfo.m_pointSign * width/2;
					switch(series)
					{
						case 1:
							if(top!=bottom)
							{
								// Vertical whisker stem between the previous value and this one,
								// centred on x; the half-width cap sits just above top.
								mark.m_gx.FillRectangle(mark.m_brushFill, x - height/2, top, height, bottom - top);
								if(m_clippedFlags==0)
								{
									mark.m_gx.FillRectangle(mark.m_brushFill, x - width/4, top - height, width/2, height);
								}
							}
							break;
						case 2:
						case 3:
							int notch = 0;
							if(m_notched)
							{
								Calculator calculator = m_statistics.Calculators[mark.m_currentPoint];
								// Standard median notch half-height 1.57·IQR/√N; for IQR 4 and N
								// 16 it is 1.57·4/4 = 1.57 data units, converted to pixels below.
								double notchSize = 1.57 * calculator.Get(Analysis.IQR) / Math.Sqrt(calculator.Get(Analysis.N));
								if(series==2)
								{
									// The lower box half gets a negative notch and the upper half
									// a positive one, which tells DrawBox which edge the median is
									// on.
									notch = -((Axis)mark.m_axisY).DistanceToPixel(notchSize);
								}
								else
								{
									notch = ((Axis)mark.m_axisY).DistanceToPixel(notchSize);
								}
							}
							DrawBox(mark,left,top,width,bottom,notch);
							break;
						case 4:
							if(top!=bottom)
							{
								mark.m_gx.FillRectangle(mark.m_brushFill, x - height/2, top, height, bottom - top);
								if(mark.m_clippedFlags==0)
								{
									// Same stem as series 1, but the cap is drawn at the bottom
									// end.
									mark.m_gx.FillRectangle(mark.m_brushFill, x - width/4, bottom, width/2, height);
								}
							}
							break;
						case 5:
							if(m_data!=null && m_data[mark.m_currentPoint]!=null)
							{
								double[] outliers = m_data[mark.m_currentPoint];
								double min;
								double max;
								((Axis)mark.m_axisY).GetScrollView(out min, out max);
								for(int i = 0; i < outliers.Length; i++)
								{
									double value = outliers[i];
									// Only outliers inside the Y axis's current scroll view get a
									// marker.
									if(value >= min && value <= max)
									{
										int y = ((Axis)mark.m_axisY).ValueToPixel(value);
										mark.DrawMarker(x, y, 0);
									}
								}
							}
							break;
					}
				}
				// Remembered as the start of the next series' segment; hidden marks leave it
				// unchanged.
				m_xPos = mark.m_xyValue;
			}

			m_clippedFlags = mark.m_clippedFlags;
			mark.m_xyIndex = x;
			mark.GetPointPos();
			major = 1;
			minor = 0;
		}

		private void DrawBox(PaintMarkBase mark,int x,int top,int width,int bottom,int notch)
		{
			// At least one pixel wide; a zero height with no notch collapses to a single line.
			width = Math.Max(width,1);
			int height = bottom - top;
			if(top==bottom && !mark.IsFlag(AttributesFlags.BarDonutLines) && !mark.m_bBorders)
			{
				// height was computed above, so this extra pixel only affects the notched polygon.
				bottom++;
			}

			if(notch==0)
			{
				if(height==0)
				{
					mark.m_gx.DrawLine(mark.m_penBorder,x,top,x + width,top);
					return;
				}
				mark.m_gx.FillRectangle(mark.m_brushFill,x,top,width,height);
				mark.m_gx.DrawRectangle(mark.m_penBorder,x,top,width,height);
				return;
			}

			if(notch<0)
			{
				// After the swap, top is always the median edge, where the notch narrows the box.
				Utilities.Swap(ref bottom, ref top);
			}

			int notchY = top + notch;
			// The notch is clamped so it never passes the far edge of the box half.
			if(notch>0 && notchY>bottom)
			{
				notchY = bottom;
			}
			if(notch<0 && notchY<bottom)
			{
				notchY = bottom;
			}

			// The median edge is inset by a quarter width on each side; for width 40 the top runs
			// from x+10 to x+30, then slants out to full width at notchY.
			int quarter = width/4;
			Point[] poly = new Point[6]{
										   new Point(x + quarter,top),
										   new Point(x + width - quarter,top),
										   new Point(x + width,notchY),
										   new Point(x + width,bottom),
										   new Point(x,bottom),
										   new Point(x,notchY)};
			mark.m_gx.FillPolygon(mark.m_brushFill,poly);
			mark.m_gx.DrawPolygon(mark.m_penBorder,poly);
		}

		void IGalleryTypeEx.Activate(int options, bool activate, int pointCount, IDualData idd)
		{
			if(!activate)
			{
				m_ddSource = null;				
				idd.DualData = false;
				m_statistics.Gallery.CurrentGallery = Galleries.Gallery.None;
				return;
			}

			m_statistics.Gallery.CurrentGallery = Galleries.Gallery.BoxPlot;

			Chart chart = (Chart)idd;
			// Series labels become X axis labels, since each box is one point along X.
			string[] labels =  Utilities.CopyLabels(chart.Series);

			// Dual data keeps the raw series apart from the computed box values that RecalcData
			// writes into Data.
			idd.DualData = true;

			Utilities.SetLabels(chart.AxisX.Labels,labels);
			m_ddSource = idd;
			RecalcData();
		}

		bool IGalleryTypeEx.CanActivate(int options,int pointCount)
		{
			return true;
		}

		bool IGalleryTypeEx.ConvertData(int pointCount)
		{
			if(m_ddSource==null)
			{
				return false;
			}
			// Only rebuilds once Activate has stored a source; before that, it reports that
			// nothing was converted.
			RecalcData();
			return true;
		}
		bool IGalleryTypeEx.ScaleResize(int options, IGraphicsEx gx, ref Rectangle bounds, bool master)
		{
			return false;
		}
		void IGalleryTypeEx.OverrideWizardValidation(ValidationInfo info)
		{
		}

		private void RecalcData()
		{
			int n;
			Calculator calculator;
			double mean;
			double minimum;
			double maximum;
			double median;
			double Q1;
			double Q3;
			double range;
			bool adjust;
			double[] rawData;
			int rawCount;
			int count;

			IData rd = m_ddSource.RawData;
			if(!rd.Y.HasData)
			{
				return;
			}
			// One chart point per calculator, whatever the raw point count.
			int points = m_statistics.Calculators.Count;
			n = m_showOutliers ? 6 : 5;

			IDataEx d = m_ddSource.Data;
			d.Clear();
			IDataEx values = d;
			values.Series = n;
			values.Points = points;
			Axis axisY = ((Chart)m_ddSource).AxisY;
			IDataAmbient da = (IDataAmbient)m_ddSource;
			if(m_showOutliers)
			{
				m_data = new double[points][];
			}
			else
			{
				m_data = null;
			}

			for(int p=0 ; p<points; p++)
			{
				calculator = m_statistics.Calculators[p];
				// Empty calculators are skipped, so their point keeps the values left by Clear.
				if(calculator.N==0)
				{
					continue;
				}

				double min = calculator.Get(Analysis.Min);
				double max = calculator.Get(Analysis.Max);
				mean = calculator.Get(Analysis.Mean);
				median = calculator.Get(Analysis.Median);
				Q1 = calculator.Get(Analysis.LowerQuartile);
				Q3 = calculator.Get(Analysis.UpperQuartile);
				range = calculator.Get(Analysis.IQR);

				maximum= max;
				minimum = min;
				if(m_showOutliers)
				{
					adjust = false;
					rawData = calculator.Data;
					rawCount = calculator.N;
					if(double.IsNaN(m_outliersPercentile) || m_outliersPercentile == 0)
					{
						// Tukey fences; with Q1 10 and Q3 20 (IQR 10) they are -5 and 35, and
						// adjust then snaps each whisker to the most extreme raw value inside its
						// fence.
						minimum = Q1 - range * 1.5;
						maximum = Q3 + range * 1.5;
						adjust = true;
					}
					else
					{
						// Percentile mode uses the cut points directly as whisker ends; with 0.05
						// the lower end is the 5th and the upper the 95th percentile.
						minimum = GetPercentile(m_outliersPercentile,rawData,rawCount);
						maximum = GetPercentile(1-m_outliersPercentile,rawData,rawCount);
					}

					count = 0;
					// Both scans stop at the first value inside the bounds, so they rely on
					// calculator.Data being sorted ascending; count gathers the values beyond
					// either end.
					for(int c = 0; c < rawCount; c++)
					{
						if(rawData[c] >= minimum)
						{
							if(adjust)
							{
								minimum = rawData[c];
							}
							break;
						}
						count++;
					}
					for(int c = rawCount - 1; c >= 0; c--)
					{
						if(rawData[c] <= maximum)
						{
							if(adjust)
							{
								maximum = rawData[c];
							}
							break;
						}
						count++;
					}

					// In outlier mode series 5 carries the mean, while the outliers are drawn from
					// m_data.
					values.Y[5,p] = mean;
					if(count > 0)
					{
						m_data[p] = new double[count];
						count = 0;
						for(int c = 0; c < rawCount; c++)
						{
							if(rawData[c] < minimum)
							{
								m_data[p][count++] = rawData[c];
								// Each outlier is also passed to FitNewValue for series 5 against
								// the Y axis.
								da.FitNewValue(axisY,5,p,rawData[c]);
							}
						}
						for(int c = rawCount - 1; c >= 0; c--)
						{
							if(rawData[c] > maximum)
							{
								m_data[p][count++] = rawData[c];
								da.FitNewValue(axisY,5,p,rawData[c]);
							}
						}
					}
					else
					{
						m_data[p] = null;
					}
				}

				values.Y[0,p] = minimum;
				values.Y[1,p] = Q1;
				values.Y[3,p] = Q3;
				values.Y[4,p] = maximum;
				values.Y[2,p] = median;
			}
			d.CommitChanges();
		}

		private static double GetPercentile(double percentile, double[] Data, int DataCount)
		{
			// a is the rank position; for 20 values and 0.05, a = 1.0 and index 1, so the result
			// averages Data[1] and Data[0].
			double a = DataCount * percentile;
			int index = Math.Min((int)a, DataCount - 1);
			// Averaging only happens when the rank lands exactly on a whole number away from both
			// ends; for 0.95 with 20 values, index 19 is the last element and is returned alone.
			if(a == index && index >= 1 && index < DataCount - 1)
			{
				return (Data[index] + Data[index - 1]) / 2.0;
			}
			return Data[index];
		}
		/// <summary>
		/// Repaints only when the statistics object and its ambient are both present.
		/// </summary>
		private void Redraw()
		{
			if(m_statistics!=null)
			{
				if(m_statistics.Ambient!=null)
				{
					m_statistics.Ambient.Repaint();
				}
			}
		}

		/// <summary>
		/// Returns a <see cref="T:System.String"></see> that represents the current <see cref="T:System.Object"></see>.
		/// </summary>
		/// <returns>
		/// A <see cref="T:System.String"></see> that represents the current <see cref="T:System.Object"></see>.
		/// </returns>
		public override string ToString()
		{
			return "Box Whisker Plot";
		}

		/// <summary>
		/// Gets or sets a value indicating whether the notch is displayed.
		/// </summary>
		[DefaultValue(true)]
		[NotifyParentProperty(true)]
		public bool Notched
		{
			get
			{
				return m_notched;
			}
			set
			{
				m_notched = value;
				Redraw();
			}
		}

		/// <summary>
		/// Gets or sets a value indicating whether the outliers are displayed.
		/// </summary>
		[DefaultValue(false)]
		[NotifyParentProperty(true)]
		public bool ShowOutliers
		{
			get
			{
				return m_showOutliers;
			}
			set
			{
				m_showOutliers = value;
				if(m_ddSource!=null)
				{
					RecalcData();
					Redraw();
				}
			}
		}

		/// <summary>
		/// Gets or sets a value indicating whether the the BoxPlot gallery displays in monochrome mode (always using the same color).
		/// </summary>
		[DefaultValue(false)]
		[NotifyParentProperty(true)]
		public bool Monochrome
		{
			get
			{
				return m_monochrome;
			}
			set
			{
				m_monochrome = value;
				Redraw();
			}
		}


		/// <summary>
		/// Gets or sets the default outliers percentile. Values acceptable range is from 0 to 1.
		/// </summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public double OutliersPercentile
		{
			get
			{
				return m_outliersPercentile;
			}
			set
			{
				// Clamped to 0..1; NaN passes through both clamps and RecalcData treats it like 0.
				m_outliersPercentile = Math.Min(value, 1);
				m_outliersPercentile = Math.Max(m_outliersPercentile, 0);
				if(m_ddSource!=null)
				{
					RecalcData();
					Redraw();
				}
			}
		}
	}
}
