/*
 * Draws error bars around every data point of a series. The half-length of each bar comes from a
 * calculator statistic, which is standard error by default, or from a fixed Value when one is set.
 * Paint reads raw Y values from the chart data, maps them through the series' Y axis and draws a
 * vertical bar with a cap at each end. Changing Analysis or MarkerSize calls UpdateChart.
 */
namespace DravoTec.WinForms.Statistical {
	using System.Drawing;
	using System.ComponentModel;

	#region StudyErrorBars
	/// <summary>
	/// Represents a error bars for data point
	/// </summary>
	[TypeConverter(typeof(InstanceDescriptorConverter))]
	public sealed class StudyErrorBars : StudyLine, IStudy {
		const int iDefaultMarkerSize = 4;

		Analysis analysis = Analysis.StandardError;
		int iMarkerSize = iDefaultMarkerSize;
		/// <summary>Internal use only. Use ErrorBars method for series.</summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public StudyErrorBars() : base(StudyType.Analysis, (int) Analysis.ErrorBars) {}
		[EditorBrowsable(EditorBrowsableState.Never)]
		public StudyErrorBars(int id) : base(id) {}

		protected override void Serialize(bool bSaving, DravoTec.WinForms.Internal.IPersistBase pers) {
			base.Serialize(bSaving, pers);
			pers.Serialize("MarkerSize", ref iMarkerSize, iDefaultMarkerSize);
			analysis = (Analysis)pers.Serialize("Analysis", analysis, Analysis.StandardError);
		}

		protected override bool Paint(DravoTec.WinForms.Internal.IGraphicsEx gx, Rectangle r, bool printing, int logX, int logY) {
			// A selected series of -1 means none is selected, so bars are drawn for all series;
			// otherwise only the selected series gets bars.
			int iFirstSeries, iLastSeries;
			int iSeries = Statistics.SelectedSeries;
			if (iSeries == -1) {
				iFirstSeries = 0;
				iLastSeries = SeriesCount - 1;
			}
			else
				iFirstSeries = iLastSeries = iSeries;

			DravoTec.WinForms.Internal.IData iData = ((DravoTec.WinForms.Internal.IDualData)this.Statistics.ContainerX).Data;
			IDataArray yRawData = iData.Y;
			int iPoints = iData.Points;
			Pen pen = CreatePen();
			// This is the cap half-width in physical pixels, so each cap spans twice this value.
			int iBarSize = Statistics.Ambient.ScaleInfo.LogicalToPhysical(iMarkerSize);
			for (int s=iFirstSeries; s<=iLastSeries; s++) {
				double value = GetValue(s);
				int iseries = Calculators[s].Series;
				Axis axisY = GetAxis(iseries);
				for (int i = 0; i < iPoints; i++) {
					Point pt = Statistics.Chart.MarkerToPixel(iseries, i);
					double raw = yRawData[s, i];
					// Only the pixel distance between raw minus the value and raw plus the value
					// is kept. It is halved and centred on the marker. For example, pixels 120 and
					// 80 give a half of 20, so the bar runs from pt.Y-20 to pt.Y+20.
					int iTop = axisY.ValueToPixel(raw - value);
					int iBottom = axisY.ValueToPixel(raw + value);
					int iHalf = (iTop - iBottom) / 2;
					iTop = pt.Y - iHalf;
					iBottom = pt.Y + iHalf;
					
					gx.DrawLine(pen, pt.X, iTop, pt.X, iBottom);
					gx.DrawLine(pen, pt.X - iBarSize, iTop, pt.X + iBarSize, iTop);
					gx.DrawLine(pen, pt.X - iBarSize, iBottom, pt.X + iBarSize, iBottom);
				}
			}
			pen.Dispose();
			return false;
		}

		protected override double GetValue(int series) {
			// A NaN Value means no fixed value was set, so the selected statistic is taken from
			// the series' calculator.
			if (double.IsNaN(Value))
				// Series -1 (none selected) has a value only when there is a single series.
				return (Calculators == null || series < 0 && Calculators.Count != 1) ? double.NaN : Calculators[System.Math.Max(series, 0)].Get(analysis);
			else
				return Value;
		}

		[NotifyParentProperty(true), DefaultValue(Analysis.StandardError)]
		public Analysis Analysis {
			get { return analysis; }
			set {
				analysis = value;
				UpdateChart();
			}
		}

		[NotifyParentProperty(true), DefaultValue(iDefaultMarkerSize)]
		public int MarkerSize {
			get { return iMarkerSize; }
			set {
				iMarkerSize = value;
				UpdateChart();
			}
		}
	}
	#endregion
}
