using System;
using System.ComponentModel;
using System.Drawing;
using DravoTec.WinForms.Galleries;
using DravoTec.WinForms.Internal;
using DravoTec.WinForms.Statistical;

namespace DravoTec.WinForms.Statistical
{
	/// <summary>
	/// Summary description for <see cref="DravoTec.WinForms.Statistical.SpcChart"/>.
	/// </summary>
	[TypeConverter(typeof(ExpandableObjectConverter))]
	public abstract class SpcChart : IGalleryTypeEx, IPersistable
	{
	  private const int StudyID	= 43280;

		private Statistics	stats;
		private IGalleryType baseGallery;
		private Galleries.Gallery			curGallery;
		private	IDualData		cData;
		private	double			oldMin;
		private double			oldMax;
		private double			oldStep;
		private double			oldMinorStep;
		private AxisFormat	oldFormat;
		private	StudyConstant	lclStudy;
		private	StudyConstant ucStudy;
		private	StudyConstant meanStudy;
		private double			sigma;
		private double			mean;
		private	AxisY			axisY;
		private bool			showLCL;

		protected abstract double GetDataValue(IData dataRaw, int i);
		protected abstract double GetMean();
		protected abstract double GetSigma();
		protected abstract string GetMeanLabel();

		public SpcChart()
		{
			Init();
		}

		internal void Init()
		{
			// NaN marks "not set", making Mean and Sigma fall back to GetMean and GetSigma.
			sigma = double.NaN;
			mean = double.NaN;
			showLCL = true;

			// chart studies
			// create the average study and not via stats
			meanStudy = new StudyConstant(StudyType.Custom, StudyID);
			meanStudy.Visible = true;
			meanStudy.ShowLabel = true;
			lclStudy = new StudyConstant(StudyType.Custom, StudyID+1);
			lclStudy.Visible = true;
			lclStudy.ShowLabel = true;
			ucStudy = new StudyConstant(StudyType.Custom, StudyID+2);
			ucStudy.Visible = true;
			ucStudy.ShowLabel = true;
		}

		internal virtual void Attach(Statistics stats)
		{
			this.stats = stats;

			// set labels
			lclStudy.Text = stats.ResourceString("lcl");
			ucStudy.Text = stats.ResourceString("ucl");
		}	// Attach

		void IPersistable.Serialize(bool doSer, DravoTec.WinForms.Internal.IPersistBase ipb)
		{
			// Defaults match Init, so values equal to the defaults need not be written.
			ipb.Serialize("Mean", ref mean, double.NaN);
			ipb.Serialize("Sigma", ref sigma, double.NaN);
			ipb.Serialize("ShowLimits", ref showLCL, true);
			// Studies are serialized embedded, replacing the instances made by Init on load.
			meanStudy = (StudyConstant) ipb.Serialize("StudyMean", meanStudy, null, ObjFlags.Embedded);
			lclStudy = (StudyConstant) ipb.Serialize("StudyLCL", lclStudy, null, ObjFlags.Embedded);
			ucStudy = (StudyConstant) ipb.Serialize("StudyUCL", ucStudy, null, ObjFlags.Embedded);
		}	// Serialize

    #region IGalleryType Members

		void IGalleryType.Reset()
		{
		}	// Reset

		int IGalleryType.GetNumSeries(int groupIndex)
		{
			return 1;
		}	// GetNumSeries

		GalleryProp IGalleryType.GetProperties(int groupIndex)
		{
			return GalleryProp.OnePointForEach | GalleryProp.NoVolToHigh | GalleryProp.NoVolume |
				GalleryProp.BarBase | GalleryProp.BarWidth | GalleryProp.NoDataForEmpty;
		}	// GetProperties

		object IGalleryType.GetAttr(int groupIndex, GalleryAttribute galleryAttribute, object defaultValue, PaintMarkBase paintMark)
		{
			return null;
		}	// GetAttr

		void IGalleryType.Paint(int groupIndex, PaintMarkBase paintMark, out int numSeriesDrawn, out int numPointsDrawn)
		{
			int	i = paintMark.m_xyIndex;
			int	spc = (paintMark.m_xyDist - paintMark.m_xyWidth) / 2;

			// Delegates drawing to the base gallery and then reports one point and no series drawn
			// for each call.
			baseGallery.Paint(2, paintMark, out numSeriesDrawn, out numPointsDrawn);

			numSeriesDrawn = 0;
			numPointsDrawn = 1;
		}	// Paint

		/// <summary>
		/// This method swaps both the IData and ILabelCollection with its parent IData and ILabelCollection.		
		/// </summary>
		/// <param name="groupIndex"></param>
		/// <param name="activate"></param>
    void IGalleryTypeEx.Activate(int groupIndex, bool activate, int numSeriesAll, IDualData dualData)
    {
      Chart chart = (Chart) dualData;

      // between SERIES
			this.axisY = chart.AxisY;

      if (activate)
      {
        // activate baseGallery
        stats.Gallery.CurrentGallery = this.curGallery;

				// remember old scale
				this.TempStoreAxisProperties();

				// remove after stats effects
				this.oldStep		= axisY.Step;
				this.oldMinorStep = axisY.MinorStep;
				this.oldFormat		= axisY.LabelsFormat.Format;

        // create three additional series and study them
        if (this.showLCL)
          CreateStudyAll();
      }
      else
      {
        // shutdown this gallery
        stats.Gallery.CurrentGallery = Galleries.Gallery.None;
				this.cData = null;
				dualData.DualData = false;

				// restore scale
				this.TempRestoreAxisProperties();
				axisY.Step						= oldStep;
				axisY.MinorStep				= oldMinorStep;
				axisY.LabelsFormat.Format = oldFormat;

        // remove additional series
				DeleteStudyAll();
				
				// remove last series
				stats.ForceRecalcStudies();
        return;
      }

			// Runs only on activation; the deactivate branch returns early so no data is
			// recalculated for a gallery being shut down.
			InitializeDualData(dualData, chart);
			this.cData = dualData;
			this.CalculateData(dualData);
		}	// Activate

		/// <summary>
		/// Initialize the dual data
		/// </summary>
		/// <param name="dualData"></param>
		/// <param name="chart"></param>
		protected virtual void InitializeDualData(IDualData dualData, Chart chart)
		{
			// set label for myself and make sure labels are 
			// sync'ed to the underlying raw labels
			string[] lbs = Utilities.CopyLabels(chart.Series);
			dualData.DualData = true;
			Utilities.SetLabels(chart.AxisX.Labels, lbs);
		}	// InitializeDualData

		/// <summary>
		/// Temporarily store the axis scale
		/// </summary>
		private void TempStoreAxisProperties()
		{
			this.oldMin = axisY.Min;
			this.oldMax = axisY.Max;
		}	// TempStoreAxisProperties

		/// <summary>
		/// Restore the axis scale after stats has done its life cycle
		/// </summary>
		private void TempRestoreAxisProperties()
		{
			// Only an autoscaled axis was changed by this gallery, so a scale fixed by the user is
			// left untouched.
			if (!axisY.AutoScale)
				return;

			axisY.Min = oldMin;
			axisY.Max = oldMax;

			// Undoes the AutoZero style that ScaleUpIfHidden adds, so the restored axis does not
			// keep forcing zero into range.
			axisY.Style &= ~AxisStyles.AutoZero;
			axisY.AutoScale = true;
		}	// TempRestoreAxisProperties

    bool IGalleryTypeEx.CanActivate(int groupIndex, int numSeriesAll)
    {
      // The base chart only activates for the value -1 of numSeriesAll.
      return numSeriesAll == -1;
    }	// CanActivate

    bool IGalleryTypeEx.ConvertData(int groupIndex)
    {
			// Null means the gallery is not active; returning false tells the caller no conversion
			// happened.
			if (this.cData == null)
				return false;

			// Min and Max stay as captured on activation, so a later restore returns to the
			// scale in effect before this gallery was activated.
			this.CalculateData(this.cData);

			return true;
    }	// ConvertData

		bool IGalleryTypeEx.ScaleResize(int groupIndex, IGraphicsEx g, ref Rectangle r, bool test)
		{
			return false;
		}	// ScaleResize

		void IGalleryTypeEx.OverrideWizardValidation(ValidationInfo vi)
		{
		}	// OverrideWizardValidation

		#endregion

		/// <summary>
		/// Create the second level statistics (control  chart average and k limits studies)
		/// </summary>
		private void CreateStudyAll()
		{
			this.CreateStudy(ref this.ucStudy);
			this.CreateStudy(ref this.meanStudy);
			this.CreateStudy(ref this.lclStudy);
		}	// CreateStudyAll

		/// <summary>
		/// Delete the second level statistics	(control chart average and k limits studies)
		/// </summary>
		private void DeleteStudyAll()
		{
			this.DeleteStudy(this.meanStudy);
			this.DeleteStudy(this.lclStudy);
			this.DeleteStudy(this.ucStudy);
		}	// DeleteStudyAll

		/// <summary>
		/// Initialize the various activities connected to
		/// the (s)Chart properties that change other
		/// (c)Chart properties. Start the initial od the calc flow.
		/// </summary>
		private void InitActivityProperties()
		{
			if (this.stats == null)
				return;
			// Studies are only added or removed while this gallery is the current one; otherwise
			// the ShowLimits value is just stored for the next activation.
			if (!(this.stats.Gallery.CurrentGallery == this.curGallery))
				return;

			if (this.showLCL)
				CreateStudyAll();
			else
				DeleteStudyAll();
		}	// InitActiviyProperties 

		/// <summary>
		/// Generate series representing average and k-sigma
		/// control limits
		/// </summary>
		private void CreateStudy(ref StudyConstant cl)
		{
			Study s = this.stats.Studies.InternalFind(cl.ID);
			
			// Reuses a study with the same ID already in the collection, so restored or repeated
			// activation never adds a duplicate; the field is then pointed at the existing
			// instance.
			if((s == null) || (!(s is StudyConstant)))
				this.stats.Studies.Add(cl);
			else
				cl = (StudyConstant) s;
		}	// CreateStudy

		private	void DeleteStudy(StudyConstant cl)
		{ 
			try
			{
				// Remove throws ArgumentException when the study is not in the collection, which
				// happens when limits were hidden or never created.
				this.stats.Studies.Remove(cl);
			}
			catch(System.ArgumentException)
			{
				// control chart series not defined - do nothing
			}
		}	// DeleteStudy

		protected virtual void CalculateData(IDualData dualData)
		{
			int	points;
			IDataEx dataEx;

			// this code is executed when the dual data has been
			// calculated by the average type calculator and has been
			// fed into the gallery's data. 
			IData dataRaw = dualData.RawData;

			if (!dataRaw.Y.HasData)
				return;

			dataRaw.GetSeriesAttributes();

			if (this.axisY.AutoScale)
				this.axisY.ResetScale();

			// get parent series and point counts
			points = this.stats.CalculatorsRaw.Count;

			dataEx = dualData.Data;
			dataEx.Clear();

			// one series, many points = transposed
			dataEx.Series = 1;
			dataEx.Points = points;

			// GetDataValue is called once per point into the single transposed series; the
			// subclass defines how each raw value maps.
			for(int i=0; i<points; i++)
				dataEx.Y[0,i] = this.GetDataValue(dataRaw, i);

			// Data and statistics must be committed before the scale is recalculated and the
			// studies are computed from them.
			dataEx.CommitChanges();
			this.stats.UpdateCalculators();

			// adjust the scale to accomodate this gallery's data
			dualData.RecalculateScaleIfNeeded();

			CalculateStudies();
		}	// CalculateData

		/// <summary>
		/// Calculate the average and k-sigma limit studies
		/// </summary>
		protected virtual void CalculateStudies()
		{
			// update calculator sigma
			this.stats.Calculators[0].Sigma = this.Sigma;

			// recalculate the studies
			this.stats.Studies.Recalculate();

			// Make the mean labels italic.
			CustomGridLine cgl;
			foreach (CustomGridLine gl in this.meanStudy.CustomGridLines)
			{
				cgl = gl;
				// A new Font is created per grid line because Font is immutable; the style cannot
				// be changed in place. Fonts that are already italic are kept.
				if (!cgl.Font.Italic)
					cgl.Font = new Font(cgl.Font, FontStyle.Italic);
			}

			// update control limit studies
			this.meanStudy.Text = GetMeanLabel();
			this.meanStudy.Value = Mean;

			// update control limit studies by my k sigma
			double cll = Lcl;
			double cul = Ucl;
			this.lclStudy.Value = cll;
			this.ucStudy.Value = cul;

			// Runs after the limit values are set, so both limits are checked against the freshly
			// reset scale.
			this.ScaleUpIfHidden(cll);
			this.ScaleUpIfHidden(cul);
		}	// CalculateStudies

		/// <summary>
		/// If the control limit is hidden, then scale the
		/// chart in graph units.
		/// </summary>
		/// <param name="val"></param>
		private void ScaleUpIfHidden(double val)
		{
			bool isScaled;

			if ((this.axisY == null) || !this.axisY.AutoScale)
				return;

			isScaled = false;

			if (val < this.axisY.Min)
			{
				// Pads the axis by ten percent of the limit's magnitude so the line is not drawn
				// on the edge, e.g. a limit of -20 sets Min to -22. A limit of zero gets no
				// padding.
				axisY.Min = val - 0.1*Math.Abs(val);

				isScaled = true;
			}

			if (val > this.axisY.Max)
			{
				axisY.Max = val + 0.1*Math.Abs(val);

				isScaled = true;
			}

			if (isScaled)
			{
				// Setting Min or Max turns autoscaling off, so it is switched back on before
				// AdjustScale; otherwise TempRestoreAxisProperties would skip restoring the scale
				// on deactivation.
				axisY.AutoScale = true;
				axisY.AdjustScale();
				axisY.Style |= AxisStyles.AutoZero;
			}
		}	// ScaleUp

		/// <summary>
		/// make the changes to the s(Chart) be seen graphically
		/// </summary>
		protected void Repaint()
		{
			if (this.stats == null)
				return;
			if (this.stats.Ambient == null)
				return;
			((IAmbientDisplay) this.stats.Ambient).Repaint();
		}	// Repaint

		#region Interface Properties

		protected AxisY AxisY
		{
			get
			{
				return this.axisY;
			}
		}	// AxisY

		protected Statistics Statistics
		{
			get
			{
				return this.stats;
			}
			set
			{
				this.stats = value;
			}
		}	// Statistics

		protected IGalleryType BaseGallery
		{
			get
			{
				return this.baseGallery;
			}
			set
			{
				this.baseGallery = value;
			}
		}	// BaseGallery

		protected Galleries.Gallery CurrentGallery
		{
			get
			{
				return this.curGallery;
			}
			set
			{
				this.curGallery = value;
			}
		}	// CurrentGallery

		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public double Sigma
		{
			set
			{
				this.sigma = value;
				// Recalculating needs statistics attached to a chart; before that the value is
				// only stored.
				if ((this.stats != null) && (stats.Chart != null))
				{
					this.CalculateStudies();
					this.Repaint();
				}
			}
			get
			{
				if (!double.IsNaN(this.sigma))
					return this.sigma;
				return this.GetSigma();
			}
		}	// Sigma

		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public double Mean
		{
			set
			{
				this.mean = value;
				if ((this.stats != null) && (stats.Chart != null))
				{
					this.CalculateStudies();
					this.Repaint();
				}
			}
			get
			{
				if (!double.IsNaN(this.mean))
					return this.mean;
				return this.GetMean();
			}
		}	// Mean

		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public double Ucl
		{
			get
			{
				// Upper control limit sits three standard deviations above the mean, e.g. mean 10
				// and sigma 2 give 16. Both Mean and Sigma resolve overrides first, so an explicit
				// value always wins over the computed one.
				return Mean + 3 * Sigma;
			}
		}	// Ucl

		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public double Lcl
		{
			get
			{
				// Lower limit mirrors Ucl: mean 10 and sigma 2 give 4. It can go negative, which
				// ScaleUpIfHidden then makes room for when autoscaling.
				return Mean - 3 * Sigma;
			}
		}	// Lcl

		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public bool ShowLimits
		{
			set
			{
				this.showLCL = value;
				// Adds or removes the limit studies right away when this gallery is active.
				InitActivityProperties();
				this.Repaint();
				return;
			}
			get { return this.showLCL; }
		}	// ShowLimits

		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public StudyConstant MeanStudy
		{
			get
			{
				return this.meanStudy;
			}
		}	// Average

		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public StudyConstant LclStudy
		{
			get
			{
				return this.lclStudy;
			}
		}	// Lcl

		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public StudyConstant UclStudy
		{
			get
			{
				return this.ucStudy;
			}
		}	// Ucl

		#endregion

	}	// SpcChart

	/// <summary>
	/// Summary description for <see cref="DravoTec.WinForms.Statistical.ProportionChart"/>.
	/// </summary>
	public abstract class ProportionChart : SpcChart, IGalleryTypeEx
	{
		public ProportionChart()
		{}

		internal override void Attach(Statistics stats)
		{
			base.Attach (stats);
			BaseGallery = stats.ContainerX.GetGalleryObj(Gallery.Lines);
		}	// Attach

		int IGalleryType.GetNumSeries(int groupIndex)
		{
			return 1;
		}

		bool IGalleryTypeEx.CanActivate(int groupIndex, int numSeriesAll)
		{
			// A proportion chart needs exactly two raw calculators, matching the two design-time
			// series.
			return Statistics.CalculatorsRaw.Count == 2;
		}	// CanActivate

		protected override void InitializeDualData(IDualData dualData, Chart chart)
		{
			// set label for myself and make sure labels are 
			// sync'ed to the underlying raw labels
			string[] lbs = Utilities.CopyLabels(chart.AxisX.Labels);
			dualData.DualData = true;
			Utilities.SetLabels(chart.AxisX.Labels, lbs);
		}	// InitializeDualData

		protected override void CalculateData(IDualData dualData)
		{
			int	points;
			IDataEx dataEx;

			// this code is executed when the dual data has been
			// calculated by the average type calculator and has been
			// fed into the gallery's data. 
			IData dataRaw = dualData.RawData;

			if (!dataRaw.Y.HasData)
				return;

			if (this.AxisY.AutoScale)
				this.AxisY.ResetScale();

			// get point count
			points = dataRaw.Points;

			dataEx = dualData.Data;
			dataEx.Clear();	

			// one series, many points = transposed
			dataEx.Series = 1;
			dataEx.Points = points;

			if (dataRaw.X.HasData)
			{
				for(int i=0; i<points; i++)
				{
					dataEx.X[i] = dataRaw.X[i];
				}
			}

			for(int i=0; i<points; i++)
				dataEx.Y[0,i] = this.GetDataValue(dataRaw, i);

			dataEx.CommitChanges();
			this.Statistics.UpdateCalculators();

			// adjust the scale to accomodate this gallery's data
			dualData.RecalculateScaleIfNeeded();

			CalculateStudies();
		}	// CalculateData
	}	// ProportionChart

	/// <summary>
	/// Design time data for SPC charts: supplies two series of random data.
	/// </summary>
	internal sealed class SpcChartDesign : IGalleryDesign
	{
		private	double	designRangeMin;
		private double	designRangeMax;

		public SpcChartDesign()
		{}

		void IGalleryDesign.GetRandomData(double[] data, Random random, int r, int c, int si, int pi)
		{
			// Design data: first series is random within zero to the range maximum, second is
			// constant at the maximum, so the first never exceeds the second. designRangeMin is
			// not used here.
			data[0] = random.NextDouble() * designRangeMax;
			data[1] = designRangeMax;
		}	// GetRandomData

		void IGalleryDesign.SetRange(double min, double max)
		{
			designRangeMax = max;
			designRangeMin = min;
			return;
		}	// SetRange

		int IGalleryDesign.DesiredSeries
		{
			get { return 2; }
		}	// DesiredSeries

		int IGalleryDesign.DesiredPoints
		{
			// -1 leaves the point count to the designer.
			get { return -1; }
		}	// DesiredPoints

		string IGalleryDesign.GetLabel(int i)
		{
			return null;
		}	// GetLabel
	}	// SpcChartDesign
}	// DravoTec.WinForms.Statistical
