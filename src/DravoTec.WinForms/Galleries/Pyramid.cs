/*
 * Draws one data series as a stack of pyramid or cone slices, each slice's height chosen so that
 * its area matches the value's share of the series total. Paint walks the points through the
 * shared PaintMarkBase loop and passes each slice's vertical bounds to the 3D engine. It also runs
 * the hit test and, when point labels are visible, hands the slice bounds to SetPercentageLabel to
 * place a percentage label along the slope. The settings fields are read by Paint, stored through
 * Serialize and changed through properties that ask the ambient for a repaint.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.ComponentModel.Design.Serialization;
using System.Drawing;
using DravoTec.WinForms.Internal;

namespace DravoTec.WinForms.Galleries
{
    [DesignerSerializer("DravoTec.Designer.GalleryObjSerializer,DravoTec.Designer, Version=7.0.2755.19355", typeof(CodeDomSerializer))]
    public sealed class Pyramid : IGalleryType, IRequiresAmbient, IPersistable
	{
        /// <summary>
        /// Stays null until SetAmbient is called; OnValueChanged skips the repaint while it is
        /// null.
        /// </summary>
        IAmbient m_ambient;
		int m_iFaces;
		bool m_bShadow2D, m_bInverted, m_bConic;
		int m_iSeparation;

		/// <summary>
		/// These defaults match the defaults passed in Serialize, so a new instance equals an empty
		/// stored state.
		/// </summary>
		public Pyramid()
		{
			m_iFaces = 4;
			m_iSeparation = 5;
		}

		void IRequiresAmbient.SetAmbient(IAmbient ambient) {
            m_ambient = ambient;
		}

        void IPersistable.Serialize(bool bRead, IPersistBase persistor) {
			// The same calls both read and write, because each value is passed by ref together
			// with its default.
			persistor.Serialize("Faces"			,ref m_iFaces,			4);
			persistor.Serialize("Shadow2D"		,ref m_bShadow2D,		false);
			persistor.Serialize("Conic"			,ref m_bConic,			false);
			persistor.Serialize("Inverted"	    ,ref m_bInverted,		false);
			persistor.Serialize("Separation"	,ref m_iSeparation,		5);
		}

		void IGalleryType.Reset() { }

		int IGalleryType.GetNumSeries(int gallerySubType) {
			return 1;
		}

		GalleryProp IGalleryType.GetProperties(int gallerySubType) {
			return (GalleryProp.OneSeries | GalleryProp.NoDetect | GalleryProp.Percentage | GalleryProp.NoCluster | GalleryProp.AcumSeries);
		}

        object IGalleryType.GetAttr(int gallerySubType, GalleryAttribute attribute, object defaultValue, PaintMarkBase pmb) {
			switch(attribute) {
				// Highlighting takes its point attributes from the Pie gallery; every other
				// attribute returns null.
				case GalleryAttribute.Highlight: return Chart.ResolvePointAttributes(Gallery.Pie, defaultValue);
			}

			return null;
		}

		void IGalleryType.Paint(int gallerySubType, PaintMarkBase pmb, out int firstSeries, out int seriesDepth)
		{
			int iFaces, iZPosit, yBase;
			Point3D p2ptMin = new Point3D(), p2ptMax = new Point3D();
			int iLastLimit;
			int iYDelta, y, iYCenter;
			Flag3D flag3D;
			Face face;
			double share;

			firstSeries = 1;
			seriesDepth = 0;

			pmb.InitPercentageLabel(out PercLabelInfo info);

			IData data = pmb.m_scaleInfo.m_data;
			int iPoints = data.Points;

			Rectangle rc = pmb.m_rcChart;
			
			// The depth offset is taken off the width and the top of the chart area, leaving room
			// for the 3D depth.
			rc.Width  -= pmb.m_scaleInfo.m_zDesp;
			rc.Y	  += pmb.m_scaleInfo.m_zDesp;
			rc.Height -= pmb.m_scaleInfo.m_zDesp;

			int cy	  = rc.Height;
			int xResp = rc.Width;

            // Area of the full triangle with base rc.Width and height cy less all gaps between
            // slices; for example, width 200, height 100 and one point gives 100*100 = 10000.
            double dMaxAcum = (cy-(double)(m_iSeparation*(iPoints-1)))*rc.Width/2;
			
			double dCyWCx = cy / (double)xResp;

			face = (Face)(0xF<<16) | (Face)pmb.m_attributesThis.borderEffect;

			if (!pmb.IsFlag(AttributesFlags.Show3D))
				face |= Face.NoShadows;

			// A nonzero gap shows each slice on its own, so every slice is closed at both ends.
			if (m_iSeparation != 0)
				face |= Face.Top|Face.Bottom;

			// Inverted puts the apex at rc.Bottom and makes y grow upward through iYDelta = -1;
			// otherwise the apex is at rc.Y.
			if (m_bInverted) {
				iYCenter = -cy;
				iYDelta = -1;
				yBase = rc.Bottom;
				y = rc.Y;
			}
			else {
				iYCenter = cy;
				iYDelta = 1;
				yBase = rc.Y;
				y = rc.Bottom;
			}

			p2ptMin.x = rc.Left;
			// The starting values are set one gap outside each end, so the first slice's far edge
			// lands exactly on y or yBase.
			p2ptMin.y = y + iYDelta*m_iSeparation;
			p2ptMin.z = 0;

			p2ptMax.x = rc.Right;
			p2ptMax.y = yBase - iYDelta*m_iSeparation;
			p2ptMax.z = pmb.m_scaleInfo.m_zMax;
			iLastLimit = (rc.Right+rc.Left)/2;

			// Chooses whether to walk the points from first to last or from last to first,
			// depending on inversion and on whether AngleX is over 90.
			if (m_bInverted == (pmb.m_engine3D.AngleX > 90)) {
				pmb.m_pointSign = -1;
				pmb.m_firstPoint = pmb.m_currentPoint = iPoints-1;
				pmb.m_lastPoint = 0;
			} else {
				pmb.m_pointSign = 1;
				pmb.m_firstPoint = pmb.m_currentPoint = 0;
				pmb.m_lastPoint = iPoints-1;
			}

			// Without 3D the face count is always 4, whatever Faces holds.
			if (pmb.IsFlag(AttributesFlags.Show3D))
				iFaces = m_iFaces;
			else
				iFaces = 4;

			for(int iPoint=0; iPoint<iPoints; iPoint++)
			{
				pmb.BeginLoop();

				// Zero and hidden values are skipped, so they get no slice, label or hit test.
				if (pmb.m_dMarkerValue == 0 || DataValues.IsHiddenValue(pmb.m_dMarkerValue)) {
					pmb.EndLoop(0, 1);
					continue;
				}

                if (pmb.m_pointSign >= 0)
                {
                    // A triangle of height h has area h*h*width/(2*cy), so h =
                    // sqrt(2*area*cy/width). With width 200, height 100 and the fraction
                    // m_dAcumMax/m_dTotalSeries at 0.5: dx = 5000 and xSize = sqrt(5000) = 70
                    // pixels from the apex.
                    double dx = pmb.m_dAcumMax * dMaxAcum / pmb.m_dTotalSeries;
                    int xSize = (int)Math.Sqrt(Math.Abs(2 * dx * dCyWCx));
                    p2ptMin.y = p2ptMax.y + iYDelta * m_iSeparation;
                    p2ptMax.y = yBase + iYDelta * xSize;
                }
                else
                {
                    // The reverse walk measures the complementary area, so slices are laid down
                    // from the base end; p2ptMin takes the new bound.
                    double dx = dMaxAcum - pmb.m_dAcumMax * dMaxAcum / pmb.m_dTotalSeries;
                    int xSize = (int)Math.Sqrt(Math.Abs(2 * dx * dCyWCx));
                    p2ptMax.y = p2ptMin.y - iYDelta * m_iSeparation;
                    p2ptMin.y = yBase + iYDelta * xSize;
                }

				if (m_bInverted)
					iZPosit = rc.Y - p2ptMax.y;
				else
					iZPosit = rc.Bottom - p2ptMax.y;

				flag3D = Flag3D.None;

				if (!pmb.IsFlag(AttributesFlags.Show3D) && !m_bShadow2D)
					flag3D |= Flag3D.NoShadow;

				if (pmb.IsFlag(AttributesFlags.InternalBorder))
					flag3D |= Flag3D.InternalBorder;

				pmb.SelectPoint(pmb.m_currentSeries, pmb.m_currentPoint, false);
				pmb.CreateGDIObjects(true);

				Face pointFace = face;
				// The last point always gets closed ends, even when Separation is 0.
				if (iPoint == iPoints-1)
					pointFace |= Face.Top|Face.Bottom;

				if (m_bConic)
					pmb.m_engine3D.Cone(pmb.m_gx, p2ptMin, p2ptMax, pmb.m_brushFill, pmb.m_penBorder, null, pointFace, flag3D, iYCenter, iZPosit);
				else
					pmb.m_engine3D.Pyramid(pmb.m_gx, p2ptMin, p2ptMax, pmb.m_brushFill, pmb.m_penBorder, null, pointFace, flag3D, iYCenter, iZPosit, iFaces);

                share = pmb.m_dMarkerValue / pmb.m_dTotalSeries;

				// During hit detection no labels are drawn; a hit zeroes both out values and ends
				// painting at once.
				if (pmb.m_bDetecting) {
					if (pmb.DetectCheck()) {
						firstSeries = seriesDepth = 0;
						return;
					}
				} else if (pmb.m_attributesThis.pointLabels.visible) {
					SetPercentageLabel(pmb, ref info, xResp, cy, ref p2ptMin, ref p2ptMax, iLastLimit, yBase, share);
				}

				pmb.EndLoop(0, 1);
			}

			// Reduces m_nValues by iPoints-1 and leaves the current point at the walk's last
			// point.
			pmb.m_nValues -= iPoints-1;
			pmb.m_currentPoint = pmb.m_lastPoint;
		}

		private void SetPercentageLabel(PaintMarkBase pmb, ref PercLabelInfo info, int xResp, int cy, ref Point3D p2ptMin, ref Point3D p2ptMax, int lastLimit, int baseY, double shareValue) {
			StringAlignment alignment = pmb.m_attributesThis.pointLabels.alignment;
			StringAlignment lineAlignment = pmb.m_attributesThis.pointLabels.lineAlignment;
			Point3D ptLabel = new Point3D();

			// In 3D the horizontal alignment is always Near, whatever the label settings say.
			if (pmb.IsFlag(AttributesFlags.Show3D))
				alignment = StringAlignment.Near;

			// Near and Far pick the slice edge nearer to or farther from the apex, with the edges
			// swapped when inverted.
			switch(lineAlignment) {
				case StringAlignment.Near: {
					if (this.m_bInverted)
						ptLabel.y = p2ptMax.y;
					else
						ptLabel.y = p2ptMin.y;
					break;
				}

				case StringAlignment.Center: {
					ptLabel.y = (p2ptMin.y+p2ptMax.y)/2;
					break;
				}

				case StringAlignment.Far: {
					if (this.m_bInverted)
						ptLabel.y = p2ptMin.y;
					else
						ptLabel.y = p2ptMax.y;
					break;
				}
			}

			if (alignment == StringAlignment.Center) {
				ptLabel.x = lastLimit;
			} else {
				// Half the slope width at the label's height, scaled by distance from the apex;
				// for example 50 pixels below the apex with xResp 200 and cy 100 gives 50. When
				// inverted, baseY is the bottom, so the value is negative and the choice of sign
				// below makes up for it.
				int halfWidth = RadarHelpers.MulDiv(ptLabel.y - baseY, xResp/2, cy);

				bool bSubtract;
				if (this.m_bInverted)
					bSubtract = (alignment == StringAlignment.Near);
				else
					bSubtract = (alignment == StringAlignment.Far);

				if (bSubtract)
					ptLabel.x = lastLimit - halfWidth;
				else
					ptLabel.x = lastLimit + halfWidth;

				// Shifts the label by half the label height, toward the center for Far and the
				// other way otherwise.
				if (alignment == StringAlignment.Far)
					ptLabel.x = ptLabel.x-pmb.m_cyLabel/2;
				else
					ptLabel.x = ptLabel.x+pmb.m_cyLabel/2;
			}

            Point pt;
            string sLabel;

            // The label sits at half the depth before it is projected to screen space.
            ptLabel.z = pmb.m_scaleInfo.m_zMax / 2;
            pt = pmb.m_engine3D.Project(ref ptLabel);
            sLabel = pmb.GetPercentageLabel(info, shareValue);
            sLabel = pmb.GetAxisLabelFromEvent(pmb.m_axisY, sLabel);
            DrawTextStyles style = DrawTextStyles.None;
            if (pmb.m_attributesThis.pointLabels.richText)
                style = DrawTextStyles.RichText;

			DrawText dt = new DrawText(pmb.m_attributesThis.pointLabels.textColor, alignment, lineAlignment, style);
			pmb.PaintPointLabel(dt, sLabel, pt);
			dt.Dispose();
		}

		private void OnValueChanged() {
			if (m_ambient != null)
				m_ambient.Repaint(RepaintFlags.UpdateMarks);
		}

		public override string ToString() {
            return "Pyramid";
		}

        [NotifyParentProperty(true), EldevexDescription("Pyramid.Faces"), DefaultValue(4)]
        public int Faces {
			get {
				return m_iFaces;
			}

			set {
				// Values below 3 are raised to 3.
				m_iFaces = Math.Max(value, 3);
				OnValueChanged();
			}
		}

        [NotifyParentProperty(true), EldevexDescription("Pyramid.Shadow2D"), DefaultValue(false)]
        public bool Shadow2D {
            get {
                return m_bShadow2D;
            }

            set {
                m_bShadow2D = value;
                OnValueChanged();
            }
        }

        [NotifyParentProperty(true), EldevexDescription("Pyramid.Inverted"), DefaultValue(false)]
        public bool Inverted
        {
            get
            {
                return m_bInverted;
            }

            set
            {
                m_bInverted = value;
                OnValueChanged();
            }
        }

        [NotifyParentProperty(true), EldevexDescription("Pyramid.Conic"), DefaultValue(false)]
        public bool Conic {
            get {
                return m_bConic;
            }

            set {
                m_bConic = value;
                OnValueChanged();
            }
        }

        [NotifyParentProperty(true), EldevexDescription("Pyramid.Separation"), DefaultValue(5)]
        public int Separation {
            get {
                return m_iSeparation;
            }

            set {
                // Not clamped; Paint subtracts it once for each gap between points.
                m_iSeparation = value;
                OnValueChanged();
            }
        }
	}
}
