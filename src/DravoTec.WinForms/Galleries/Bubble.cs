/*
 * Implements the bubble gallery, where each bubble uses two consecutive series: the first places
 * the marker and the next gives its size. Paint is called per series and alternates through the
 * m_painting toggle, drawing on one call and skipping the next; Reset clears the toggle. Bubble
 * size scales the second value across its axis' visible range, up to a fraction of the smaller
 * pane side set by MaximumBubbleSize. RandomGalleryDesign supplies design-time sample sizes.
 */
using System;
using System.Drawing.Drawing2D;
using System.ComponentModel;
using DravoTec.WinForms;
using DravoTec.WinForms.Internal;

namespace DravoTec.WinForms.Galleries
{
    public sealed class Bubble : Internal.IGalleryType, Internal.IRequiresAmbient, Internal.IPersistable
	{
        #region gallery members

        private const int DefaultBubbleSize = 20;

		private Internal.IAmbient m_ambient;
        /// <summary>
        /// Percentage used in the size formula; persisted as MaximumBubbleSize with a default of
        /// 20.
        /// </summary>
        int m_bubbleSize = DefaultBubbleSize;
        /// <summary>
        /// Flips on every Paint call and decides whether that call draws or skips.
        /// </summary>
        bool m_painting;
        
        public Bubble()
		{}

		void Internal.IRequiresAmbient.SetAmbient(Internal.IAmbient ambient)
		{
			m_ambient = ambient;
		}

		void Internal.IPersistable.Serialize(bool bInit, Internal.IPersistBase persist)
		{
            persist.Serialize("MaximumBubbleSize", ref m_bubbleSize, DefaultBubbleSize);
		}

		void Internal.IGalleryType.Reset()
		{
			m_painting = false;
		}

		int Internal.IGalleryType.GetNumSeries(int index)
		{
			return 2;
		}

		Internal.GalleryProp Internal.IGalleryType.GetProperties(int index)
		{
			return Internal.GalleryProp.Horz | 
				Internal.GalleryProp.Marker | 
                Internal.GalleryProp.XY |
                Internal.GalleryProp.Centered |
				Internal.GalleryProp.Axis;
		}

		object Internal.IGalleryType.GetAttr(int index, Internal.GalleryAttribute ga, object oArgIn, Internal.PaintMarkBase pmb)
		{
            Internal.GalleryAttribute _ga = ga;

			switch (_ga)
			{
                case Internal.GalleryAttribute.DesignObject:
                    // Each request returns a new design object that fills random bubble sizes.
                    return new RandomGalleryDesign();

                default:
                    return null;
            }
		}

		void Internal.IGalleryType.Paint(int index, Internal.PaintMarkBase pmb, out int scaleCount, out int bDetectMarkers)
		{
            int _x, _y;
            AxisX _axisX;
            AxisY _axisY;
            double _valueZ;
            double _minVisRange, _maxVisRange;
            int _markerSize;
            Point3D _point;
            int _min;
            bool _paintSeries;

            // With ascending series, a call paints while the toggle is false, so pairs start on a
            // drawn series. A single series always paints, and descending order paints when the
            // toggle is already true.
            if (pmb.m_firstSeries < pmb.m_lastSeries)
                _paintSeries = !m_painting;
            else if (pmb.m_firstSeries == pmb.m_lastSeries)
                _paintSeries = true;
            else
                _paintSeries = m_painting;

            // Flipped before the early return so skipped calls still advance the alternation.
            this.m_painting = !this.m_painting;

            if (!_paintSeries)
            {
                // A skipped size series clears m_bPaint but still reports one scale.
                pmb.m_bPaint = false;
                scaleCount = 1;
                bDetectMarkers = 0;
                return;
            }

            _x = pmb.m_p3DMarker.x;
            _y = pmb.m_p3DMarker.y;

            // The size comes from the next series at the same point, measured against that series'
            // own Y axis. Hidden values count as 0, and with no next series the size is 0.
            m_ambient.GetSeriesAxes(pmb.m_currentSeries+1, out _axisX, out _axisY);

            if (pmb.m_currentSeries + 1 < pmb.m_scaleInfo.m_seriesCount)
                _valueZ = DataValues.ZeroIfHidden(pmb.m_scaleInfo.m_data.Y[pmb.m_currentSeries+1,pmb.m_currentPoint]);
            else
                _valueZ = 0;

            _min = System.Math.Min(pmb.m_rcThisPane.Width, pmb.m_rcThisPane.Height);
            _axisY.GetValueBounds(out _minVisRange, out _maxVisRange, true);
            // Worked example: MaximumBubbleSize 20 in a 400 by 300 pane gives 20 * 300 / 200 = 30
            // pixels at the top of the visible range, and a value halfway through the range gives
            // 15.
            _markerSize = (int)(((_valueZ - _minVisRange)/(_maxVisRange - _minVisRange))*((m_bubbleSize*_min)/200.0));

            // Clipped points are not drawn. The marker sits halfway into the depth slot, and any
            // region clip is set for the draw and reset to the full region afterwards.
            if(pmb.m_bPaint && pmb.m_clippedFlags==0)
            {
                _point = new Point3D();
                _point.x = _x;
                _point.y = _y;
                _point.z = pmb.m_p3DMarker.z + pmb.m_zDist / 2;

                if(pmb.m_regionClip!=null)
                    pmb.m_gx.Clip = pmb.m_regionClip;

                pmb.DrawMarker(_point.x, _point.y, _point.z, _markerSize);

                if(pmb.m_regionClip!=null)
                    pmb.m_gx.Clip = pmb.m_regionFull;
            }

            scaleCount = 1;
            bDetectMarkers = 0;
		}


        /// <summary>
        /// Repaints legend and chart after a setting change; does nothing before an ambient is set.
        /// </summary>
        private void Paint()
        {
            if (m_ambient != null)
                m_ambient.Repaint(RepaintFlags.Legend | 
                    RepaintFlags.DefaultRepaint);
        }

		public override string ToString()
		{
			return "Bubble";
		}

        #endregion


        #region designer properties (All - public)
        /// <summary>
        /// Default: 20
        /// </summary>
        [EldevexDescription("Bubble.MaximumBubbleSize")]
        [DefaultValue(DefaultBubbleSize)]
        public int MaximumBubbleSize
        {
            get { return m_bubbleSize; }
            set
            {
                m_bubbleSize = value; 
                Paint();
            }
        }

        #endregion

	}

    internal sealed class RandomGalleryDesign : Internal.IGalleryDesign
    {
        /// <summary>
        /// Filled by SetRange and read by GetRandomData.
        /// </summary>
        private double _valueRange;
        private double _valueCenter;

        public RandomGalleryDesign()
        {}

        void Internal.IGalleryDesign.GetRandomData(double[] yValues, Random _random, int index, 
            int series, int totalSeries, int totalPoints)
        {
          // The design-time sample size lies between the centre of the range and its maximum. For a
          // range of 0 to 100, that is 50 to 100.
          double _value = _valueCenter + _random.NextDouble()*(_valueRange / 2);
          // Only the second slot is written; the first keeps whatever the caller placed there.
          yValues[1] = _value;
        }

        void Internal.IGalleryDesign.SetRange(double minimum, double maximum)
        {
            _valueCenter = minimum + (maximum - minimum) / 2;
            _valueRange = maximum - minimum;
        }

        int Internal.IGalleryDesign.DesiredSeries
        {
            get { return -1; }
        }

        int Internal.IGalleryDesign.DesiredPoints
        {
            get { return -1; }
        }

        string Internal.IGalleryDesign.GetLabel(int index)
        {
            return null;
        }
    }
}
