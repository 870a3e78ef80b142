/*
 * Adds a linear regression line on top of the scatter gallery. Attach gets the scatter gallery
 * object from the owner. Paint lets the scatter gallery draw the points first, then, on the last
 * point of a series, draws a straight line across the visible X range. The line's ends come from
 * the calculator's regression at the visible minimum and maximum. The data is never converted, and
 * activating only records this gallery as the current one.
 */
using System.ComponentModel;
using System.ComponentModel.Design;
using DravoTec.WinForms;
using DravoTec.WinForms.Galleries;
using DravoTec.WinForms.Statistical;

namespace DravoTec.WinForms.Statistical
{
	[TypeConverter(typeof(ExpandableObjectConverter))]
	public sealed class Regression
		:
		DravoTec.WinForms.Internal.IGalleryTypeEx,
		DravoTec.WinForms.Internal.IPersistable
	{
        internal Statistics statistics; 
        /// <summary>
        /// Looked up in Attach; painting and properties are delegated to it.
        /// </summary>
        private DravoTec.WinForms.Internal.IGalleryType scatterGallery;
        
        #region Constructors
        public Regression()
        {
            this.Initialize();
        }
        #endregion
        
        private void Initialize()
        {
        }

        internal void Attach(Statistics owner)
        {
            this.statistics = owner;
            // Attach has to run before Paint, which calls the scatter gallery without checking for
            // null.
            this.scatterGallery = owner.ContainerX.GetGalleryObj(DravoTec.WinForms.Gallery.Scatter);
        }

        #region IPersistable Members
        void DravoTec.WinForms.Internal.IPersistable.Serialize(bool reading, DravoTec.WinForms.Internal.IPersistBase persist)
        {
        }
        #endregion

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
            // Drawn as the scatter gallery plus the fitted line, so the scatter's layout (axes, X values) applies.
            if (this.scatterGallery != null)
                return this.scatterGallery.GetProperties(4);
            return (DravoTec.WinForms.Internal.GalleryProp)13922L;
        }

        object DravoTec.WinForms.Internal.IGalleryType.GetAttr(int series, DravoTec.WinForms.Internal.GalleryAttribute attribute, object value, DravoTec.WinForms.Internal.PaintMarkBase paintMark)
        {
            switch (attribute)
            {
                case DravoTec.WinForms.Internal.GalleryAttribute.Legend:
                {
                    return StatisticalResources.Get("Regression");
                }
                case DravoTec.WinForms.Internal.GalleryAttribute.LibVersion:
                {
                    Initialize();
                    break;
                }
                case DravoTec.WinForms.Internal.GalleryAttribute.PaintReturnMulti:
                {
                    string[] strings = new string[1];
                    strings[0] = this.statistics.ResourceString("regression");
                    return strings;
                }
                case DravoTec.WinForms.Internal.GalleryAttribute.ToolTip:
                {
                    DravoTec.WinForms.Internal.GalleryAttrFlag flags = (DravoTec.WinForms.Internal.GalleryAttrFlag)value;
                    // The hit type is taken from the low 8 bits of the flags; only bar hits get a
                    // tooltip format.
                    HitType hitType = (HitType)((int)flags & 0xFF);

                    if (hitType == HitType.Bar)
                    {
                        return "%s\n%v";
                    }

                    break;
                }
                case DravoTec.WinForms.Internal.GalleryAttribute.MinSeries:
                {
                    return 1;
                }
            }

            return null;
        }

        /// <summary>
        /// The scatter points are painted first, so the regression line is drawn over them.
        /// </summary>
        void DravoTec.WinForms.Internal.IGalleryType.Paint(int series, DravoTec.WinForms.Internal.PaintMarkBase paintMark, out int result1, out int result2)
        {
            this.scatterGallery.Paint(4, paintMark, out result1, out result2);
            
            // While hit detection is running, the line is not drawn, so only the scatter marks are
            // tested.
            if (paintMark.m_bDetecting)
            {
                return;
            }

            // The line is drawn once per series, when the last point is reached.
            if (paintMark.m_currentPoint != paintMark.m_lastPoint)
            {
                return;
            }

            // The painted series index is mapped to a calculator index; a negative result means no
            // calculator matches it, and no line is drawn.
            int currentSeries = this.statistics.IgnoredSeries2ActualSeries(paintMark.m_currentSeries);

            if (currentSeries < 0)
            {
                return;
            }

            Calculator calculator = this.statistics.Calculators[currentSeries]; 
            // Clipping to the plot region keeps the line inside the plot region; the clip is
            // cleared once the line is drawn.
            paintMark.m_gx.Clip = paintMark.m_regionClip;
            double min;
            double max;
            // The visible X range is used, so the line spans the scrolled view. For example, with
            // a view of 0 to 10 and a fit of y = 2x + 1, the line runs from (0, 1) to (10, 21).
            paintMark.m_axisX.GetScrollView(out min, out max);

            double valueAtMin = calculator.CalculateRegression(min);
            double valueAtMax = calculator.CalculateRegression(max);

            int x = paintMark.m_axisX.ValueToPixel(min);
            int y = paintMark.m_axisY.ValueToPixel(valueAtMin);
            int x1 = paintMark.m_axisX.ValueToPixel(max);
            int y1 = paintMark.m_axisY.ValueToPixel(valueAtMax);

            paintMark.m_gx.DrawLine(paintMark.m_penBorder, x, y, x1, y1);
            paintMark.m_gx.Clip = null;  
        }

        #endregion
        
        #region IGalleryTypeEx Members 
        /// <summary>
        /// Deactivation does nothing, since the data was never converted.
        /// </summary>
        void DravoTec.WinForms.Internal.IGalleryTypeEx.Activate(int series, bool activate, int previous, DravoTec.WinForms.Internal.IDualData data)
        {
            if (activate)
            {
                this.statistics.Gallery.CurrentGallery = Galleries.Gallery.Regression;
            }
        }

        bool DravoTec.WinForms.Internal.IGalleryTypeEx.CanActivate(int series, int gallery)
        {
            return true;
        }

        /// <summary>
        /// Returning false leaves the scatter data unconverted; the line is computed from the
        /// calculators while painting.
        /// </summary>
        bool DravoTec.WinForms.Internal.IGalleryTypeEx.ConvertData(int series)
        {
            return false;
        }

        bool DravoTec.WinForms.Internal.IGalleryTypeEx.ScaleResize(int series, DravoTec.WinForms.Internal.IGraphicsEx graphics, ref System.Drawing.Rectangle bounds, bool recalculate)
        {
            return false;
        }

        void DravoTec.WinForms.Internal.IGalleryTypeEx.OverrideWizardValidation(DravoTec.WinForms.Internal.ValidationInfo info)
        {
        }
      
        #endregion

        public override string ToString()
        {
            return "Linear Regression";
        }
	}
}
