/*
 * Turns each statistics calculator's data into a histogram: the chart's data is replaced by one
 * series per calculator, with one point per interval holding how many values fall in that
 * interval, or a running total when cumulative. Activate runs the whole switch. On activation it
 * hides the chart's own X axis, adds a separate X axis that spans the data limits, and stores the
 * Y axis settings it changes. Recalculate then fills the counts, and it runs again when the source
 * data changes or Intervals, DataMin or DataMax are set. Deactivation puts the stored Y settings
 * back and shows the original X axis again.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using DravoTec.WinForms;
using DravoTec.WinForms.Galleries;
using DravoTec.WinForms.Statistical;

namespace DravoTec.WinForms.Statistical{ 
    [TypeConverter(typeof(ExpandableObjectConverter))]
	public abstract class IntervalChart
		:
		DravoTec.WinForms.Internal.IGalleryTypeEx
    {
        internal Statistics statistics;
        internal DravoTec.WinForms.Internal.IGalleryType galleryObj;
        private int intervals;
        private AxisX axisX;
        /// <summary>
        /// The chart's X axis as it was at activation; it is hidden while the histogram axis is
        /// shown and made visible again on deactivation.
        /// </summary>
        private AxisX originalAxisX;
        private AxisY axisY;
        private bool cumulative;
        /// <summary>
        /// Width of one interval from the last Recalculate, for example (100 - 0) / 20 = 5.
        /// </summary>
        private double intervalSize;
        private Galleries.Gallery gallery;
        private DravoTec.WinForms.Internal.IDualData dualData;
        /// <summary>
        /// Y axis limits, steps and label decimals recorded at activation or on data conversion,
        /// and put back on deactivation.
        /// </summary>
        private double savedMin;
        private double savedMax;
        private double savedStep;
        private double savedMinorStep;
        private int savedDecimals;
        /// <summary>
        /// User limits for the binned range; NaN means the overall minimum or maximum from the
        /// calculators is used instead.
        /// </summary>
        private double dataMin;
        private double dataMax;
        /// <summary>
        /// Limits actually used by the last Recalculate, taken from dataMin/dataMax or from the
        /// calculators.
        /// </summary>
        private double minData;
        private double maxData;
        /// <summary>
        /// X axis label decimals, read from the histogram axis on deactivation and applied again on
        /// the next activation.
        /// </summary>
        private int decimals;

        #region Constructors
        public IntervalChart()
        {
            Initialize();
        }
        #endregion
        /// <summary>
        /// Sets 20 intervals and NaN, that is automatic, limits, and creates the histogram X axis
        /// with ForceZero turned off.
        /// </summary>
        internal void Initialize() 
        {
            this.intervals = 20;
            this.dataMin = double.NaN;
            this.dataMax = double.NaN;
            this.axisX = new AxisX();
            this.axisX.ForceZero = false;
        }

        protected internal virtual void Attach(Statistics statistics)
        {
            this.statistics = statistics;
        }
        
        /// <summary>
        /// The defaults given here are the values Initialize sets.
        /// </summary>
        internal void Serialize(bool reading, DravoTec.WinForms.Internal.IPersistBase persist) 
        {
            persist.Serialize("Intervals", ref this.intervals, 20);
            persist.Serialize("DataMin", ref this.dataMin, double.NaN);
            persist.Serialize("DataMax", ref this.dataMax, double.NaN);
            persist.Serialize("Decimals", ref this.decimals, 0);
        }

        #region IGalleryType Members

        void DravoTec.WinForms.Internal.IGalleryType.Reset()
        {
        }

        int DravoTec.WinForms.Internal.IGalleryType.GetNumSeries(int series)
        {
            return 1;
        }

        DravoTec.WinForms.Internal.GalleryProp DravoTec.WinForms.Internal.IGalleryType.GetProperties(int series)
        {
            return (DravoTec.WinForms.Internal.GalleryProp)67179596L;
        }

        object DravoTec.WinForms.Internal.IGalleryType.GetAttr(int series, DravoTec.WinForms.Internal.GalleryAttribute attribute, object value, DravoTec.WinForms.Internal.PaintMarkBase paintMark)
        {
            return null;
        }

        void DravoTec.WinForms.Internal.IGalleryType.Paint(int series, DravoTec.WinForms.Internal.PaintMarkBase paintMark, out int result1, out int result2)
        {
            result1 = result2 = 0;
        }

        #endregion

        #region IGalleryTypeEx Members

        /// <summary>
        /// The data object is cast to Chart, so only a Chart can activate this gallery.
        /// </summary>
        void DravoTec.WinForms.Internal.IGalleryTypeEx.Activate(int series, bool activate, int previous, DravoTec.WinForms.Internal.IDualData data)
        {
            Chart chart = (Chart) data;
            this.axisY = chart.AxisY; 
            
            if (!activate)
            {
                this.statistics.Gallery.CurrentGallery = Galleries.Gallery.None;
                this.dualData = null;
                data.DualData = false; 
                RestoreScale();
                
                this.axisY.Step = this.savedStep;
                this.axisY.MinorStep = this.savedMinorStep;
                this.axisY.LabelsFormat.Decimals = this.savedDecimals;
                // The X label decimals are kept so that a later activation shows them the same
                // way.
                this.decimals = this.axisX.LabelsFormat.Decimals;

                chart.AxesX.Remove(this.axisX);
                this.originalAxisX.Visible = true;

                this.statistics.MouseHandler = null;
                this.statistics.Axis = null;
            }
            else
            { 
                this.statistics.Gallery.CurrentGallery = this.gallery;
                // The scale is recalculated before the Y limits are saved, so that SaveScale
                // records the limits of the source data rather than stale ones.
                chart.RecalculateScale();
                this.originalAxisX = chart.AxisX;
                this.originalAxisX.Visible = false;
                chart.AxesX.Add(this.axisX);
                this.axisX.LabelsFormat.Decimals = this.decimals;
                this.axisX.Position = AxisPosition.Near; 

                SaveScale();

                this.savedStep = this.axisY.Step;
                this.savedMinorStep = this.axisY.MinorStep;
                this.savedDecimals = this.axisY.LabelsFormat.Decimals;
                // The Y values become counts, so the Y labels show no decimals.
                this.axisY.LabelsFormat.Decimals = 0;
                this.statistics.MouseHandler = this as DravoTec.WinForms.Internal.IMouseX;
                this.statistics.Axis = this.axisX; 
                 
                // Point labels are copied before the data switches to dual mode and is
                // recalculated, and are put back afterwards, because Recalculate clears the data.
                string[] labels = Utilities.CopyLabels(chart.Series);
                data.DualData = true;
                this.dualData = data;    
                Recalculate(data);
                Utilities.SetLabels(chart.Series, labels);
            }
        }

        private void SaveScale()
        {
            this.savedMin = this.axisY.Min;
            this.savedMax = this.axisY.Max;
        }

        /// <summary>
        /// Limits are put back only while the Y axis is in automatic mode; a scale the user fixed
        /// is left as it is.
        /// </summary>
        private void RestoreScale() 
        {
            if (this.axisY.AutoScale) 
            {
                this.axisY.Min = this.savedMin;
                this.axisY.Max = this.savedMax;
                this.axisY.AutoScale = true;
            }
        }

        bool DravoTec.WinForms.Internal.IGalleryTypeEx.CanActivate(int series, int gallery)
        {
            // Activation is allowed only when the gallery argument is -1.
            return gallery == -1;
        }

        bool DravoTec.WinForms.Internal.IGalleryTypeEx.ConvertData(int series)
        {
            if (this.dualData == null)
            {
                return false;
            }  
            // The Y limits of the source data are stored again before recomputing, so a later
            // deactivation restores the scale of the latest data.
            this.dualData.RawData.RecalculateScale();
            SaveScale();
            Recalculate(this.dualData);
            return true;
        } 

        bool DravoTec.WinForms.Internal.IGalleryTypeEx.ScaleResize(int series, DravoTec.WinForms.Internal.IGraphicsEx graphics, ref System.Drawing.Rectangle bounds, bool recalculate)
        {
            // A negative step is rounded away from zero to a whole number of intervals, for
            // example step -7 with interval size 5 gives -ceil(7 / 5) * 5 = -10.
            double step = this.axisX.Step;
        
            if (step < 0)
            {
                this.axisX.Step = -Math.Ceiling(Math.Abs(step) / this.intervalSize) * this.intervalSize;
            }    
                
            return false;
        }

        void DravoTec.WinForms.Internal.IGalleryTypeEx.OverrideWizardValidation(DravoTec.WinForms.Internal.ValidationInfo info)
        {
        }
      
        #endregion

        /// <summary>
        /// The method does nothing when the source has no Y data.
        /// </summary>
        private void Recalculate(DravoTec.WinForms.Internal.IDualData source)
        { 
            DravoTec.WinForms.Internal.IData data = source.RawData;

            if (!data.Y.HasData)
            {
                return;
            }

            source.RecalculateScaleIfNeeded();
            DravoTec.WinForms.Internal.IDataEx iDataEx = source.Data;
            Chart chart = (Chart)source;
            Axis axisY = chart.AxisY;
            // The limits come from DataMin and DataMax when they are set, and otherwise from the
            // calculators' overall minimum and maximum.
            this.minData = double.IsNaN(this.dataMin) ? this.statistics.Calculators.Get(AnalysisMulti.OverallMin) : this.dataMin;
            this.maxData = double.IsNaN(this.dataMax) ? this.statistics.Calculators.Get(AnalysisMulti.OverallMax) : this.dataMax;
            this.intervalSize = (this.maxData - this.minData) / this.intervals;
            int seriesCount = this.statistics.Calculators.Count;
            // The data is rebuilt with one series per calculator and Intervals points per series.
            iDataEx.Clear();
            iDataEx.Series = seriesCount;
            iDataEx.Points = this.intervals;

            if (axisY.AutoScale)
            {
                axisY.ResetScale();
            }

            this.axisX.Min = this.minData;
            this.axisX.Max = this.maxData;
            this.axisX.Visible = true;
            this.axisX.AutoScale = true;
            AxisX ax = this.axisX;
            // The histogram style flag is added to the axis style with OR, so other style bits
            // stay as they are.
            ax.Style |= AxisStyles.ShowAsHistogram;
            
            // Derived classes can adjust the limits here, after the axis range is set and before
            // the counts are made.
            UpdateLimits();
            
            for (int i = 0; i < seriesCount; i++) 
            {
                Calculator calculator = this.statistics.Calculators[i];
                int n = calculator.N;
                double[] data1 = calculator.Data;
                int j;

                // Leading values below minData are skipped.
                for (j = 0; j < n; j++) 
                {
                    if (data1[j] < this.minData) 
                    {
                        continue;
                    }
                
                    break;
                }

                // The interval being filled is [x, y], closed at both ends, so a value equal to a
                // boundary counts in the lower interval. With min 0 and size 5, the value 5 goes
                // into interval 0.
                double x = this.minData;
                double y = this.minData + this.intervalSize;
                double count = 0.0;
                int k = 0;

                while (j < n) 
                {
                    double value = data1[j];

                    if (value < x)
                    {
                        continue;
                    }

                    // The scan stops at the first value above maxData, so values after it are
                    // counted only when Data is in ascending order.
                    if (value > this.maxData)
                    {
                        break;
                    }

                    if (value >= x && value <= y)
                    {
                        count++;
                        j++;
                    }
                    else
                    {
                        // The value lies beyond the current interval, so the count is stored and
                        // the next interval is tried without consuming the value. In cumulative
                        // mode the count is kept and carries into the next interval.
                        iDataEx.Y[i, k] = count;
                        k++;

                        if (!this.cumulative) 
                        {
                            count = 0.0;
                        }

                        x = y;
                
                        // The last interval ends exactly at maxData rather than at min + k * size,
                        // so rounding cannot leave the top value outside every interval.
                        if (k == (intervals - 1))
                        {
                            y = this.maxData;
                        }
                        else
                        {
                            y = this.minData + (k + 1) * this.intervalSize;
                        }
                    }
                }

                // Intervals the scan never reached are filled here. In cumulative mode each holds
                // the final total; otherwise the first holds the pending count and the rest hold
                // 0.
                while (k < intervals) 
                {
                    iDataEx.Y[i, k] = count; 
                    
                    if (!this.cumulative)
                    {
                        count = 0.0;
                    }
                    
                    k++;
                }
            }
            
            iDataEx.CommitChanges();

            // One unit of headroom is added above the tallest bar, and AutoScale is set again
            // after Max is assigned.
            if (axisY.AutoScale)
            {
                axisY.Max += 1;
                axisY.AutoScale = true;
            }  
        }

        protected void Repaint()
        {
            // Nothing is repainted until the chart is attached to a Statistics object that has an
            // ambient.
            if (Ambient != null)
            {
                ((DravoTec.WinForms.Internal.IAmbientDisplay)Ambient).Repaint();
            }
        }

        #region Properties

        protected DravoTec.WinForms.Internal.IAmbient Ambient
        {
            get
            {
                if (statistics != null)
                {
                    return this.statistics.Ambient;
                }

                return null;
            }
        } 

        /// <summary>
        /// These values come from the last Recalculate and stay at 0 until it has run.
        /// </summary>
        protected double IntervalSize
        {
            get
            {
                return intervalSize;
            }
        }

        protected Galleries.Gallery CurrentGallery
        {
            get 
            {
                return this.gallery;
            }
            set 
            {
                this.gallery = value;
            }
        }

        protected double MinData
        {
            get
            {
                return this.minData;
            }
        }

        protected double MaxData
        {
            get
            {
                return this.maxData;
            }
        }

        protected bool Cumulative
        {
            get
            {
                return this.cumulative;
            }
            set
            {
                this.cumulative = value;
            }
        }
        
        /// <summary>
        /// This does nothing by default; it is called from Recalculate once the axis limits are
        /// set.
        /// </summary>
        protected virtual void UpdateLimits()
        {
        }
              
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public AxisX AxisX
        {
            get
            {
                return this.axisX;
            }
        }

        [NotifyParentProperty(true)]
        [DefaultValue(20)]
        public int Intervals
        {
            get
            {
                return this.intervals;
            }
            
            set
            {
                this.intervals = value;

                // dualData is set only between activation and deactivation, so a new value is
                // recomputed and repainted only while the histogram is showing.
                if (this.dualData != null)
                {
                    Recalculate(this.dualData);
                    Repaint();
                }
            }
        }
        
        [DefaultValue(double.NaN)]
        [NotifyParentProperty(true)]
        public double DataMin
        {
            get
            {
                return this.dataMin;
            }

            set
            {
                this.dataMin = value;

                if (this.dualData != null)
                {
                    Recalculate(this.dualData);
                    Repaint();
                }
            }
        }
        
        [NotifyParentProperty(true)]
        [DefaultValue(double.NaN)]
        public double DataMax
        {
            get
            {
                return this.dataMax;
            }

            set
            {
                this.dataMax = value;

                if (this.dualData != null)
                {
                    Recalculate(this.dualData);
                    Repaint();
                }
            }
        }
		#endregion
	}
}
