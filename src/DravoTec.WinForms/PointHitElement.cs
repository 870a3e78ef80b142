/*
 * Represents one chart data point or legend entry for hit testing, menus, tooltips, dragging and
 * highlighting. Attribute reads search up to three PointAttributes layers and then fall back to
 * the chart's series-wide resolver; writes go to the first layer that already defines the
 * attribute. Dragging runs in a fixed order: MouseTrack decides whether a drag may start,
 * BeginMouseTrack records the cursor-to-value offset and suspends the point-label organizer,
 * MouseTracking writes each new value through the chart's data-changed event, and EndMouseTrack
 * clears the marker rectangle and resumes the organizer.
 */
using System;
using System.Drawing;

using DravoTec.WinForms.Internal;
using DravoTec.WinForms.Internal.Highlight;

namespace DravoTec.WinForms
{
    #region Old Adornment System
    #region PointAdornment

    internal sealed class PointHitElement:IHighlightObject,IUIObjectTrack
    {
        Chart chart;
        IAmbient ambient;

        /// <summary>
        /// Lookup layers, most specific first. Unfilled slots stay null, and the array itself stays
        /// null when the chart has neither a Series nor a Points collection.
        /// </summary>
        PointAttributes[] attributes;
        int series, point; // series and point of attributes

        HitType hitType;
        bool selected; // selected
        GalleryProp galleryProp;
        int markerSize; // markersizepix
        Rectangle markerRect; // last marker rectangle
        /// <summary>
        /// Difference between the value under the cursor and the stored value when a drag starts.
        /// It is subtracted while tracking so the point does not jump to the cursor.
        /// </summary>
        double offsetY, offsetX; // displacement

        public PointHitElement( Chart owner, int seriesIndex, int pointIndex, bool isDataPoint, bool isSelected )
        {
			ambient = owner;
			chart = owner;
            var seriesAttributes = owner.Series;
            var pointAttributes = owner.Points;
			series = seriesIndex;
			point = pointIndex;

			hitType = isDataPoint ? HitType.DataPoint : HitType.LegendText;
			selected = isSelected;

			// With both collections null, attributes stays null and every read goes straight to
			// the chart's resolver.
			if ( seriesAttributes == null && pointAttributes == null )
				return;

			int len = 0;
			attributes = new PointAttributes[3];

			// Example: series 2, point 5 gives [Find(2,5), Find(-1,5), Series item 2]; series -1,
			// point 5 gives [Find(-1,5), null, null]. Find may return null, and null slots are
			// skipped on read and write.
			if ( pointAttributes != null && pointIndex != -1 )
			{
				if ( seriesIndex != -1 )
					attributes[len++] = pointAttributes.Find( seriesIndex, pointIndex );

				attributes[len++] = pointAttributes.Find( -1, pointIndex );
			}

			if ( seriesAttributes != null && seriesIndex != -1 )
				attributes[len++] = seriesAttributes.ItemAt( seriesIndex );
        }
        private void Repaint( RepaintFlags flags )
        {
            if (chart != null)
                chart.InvalidateChart(flags);
        }

        #region IAttributable Members

        /// <summary>
        /// Returns the first non-null value in layer order. If no layer has one, the chart resolves
        /// it from series defaults, with this element passed as context.
        /// </summary>
        public object GetAttributeValue(AttributeCode code)
        {
            if (attributes != null)
                foreach (var s in attributes)
                    if (s != null)
                    {
                        var item = s.GetAttribute(code, false);
                        if (item != null)
                            return item;
                    }
            return chart.AllSeries.ResolveAttribute(code,series,point,this);
        }
        /// <summary>
        /// Writes only to a layer that already holds a non-null value, so an override keeps its
        /// level. Otherwise the value goes to the series, except Color, which goes to the point
        /// when every bar is colored separately or there is a single series.
        /// </summary>
        private void SetAttributeValue(AttributeCode code, object value)
        {
            if (attributes != null)
				foreach ( var item in attributes )
				{
					if ( item == null )
						continue;

					object existing = item.GetAttribute( code, false );
					if ( existing == null )
						continue;

					item.SetAttribute( code, value );
					Repaint( RepaintFlags.a | RepaintFlags.d | RepaintFlags.g );
					return;
				}

			if ( code != AttributeCode.Color )
				chart.Series[series].SetAttribute( code, value );
			else if ( !chart.AllSeries.IsEachBarOrSingleSeries() )
				chart.Series[series].Color = (Color)value;
			else
				chart.Points[point].Color = (Color)value;
        }

        #endregion
        #region IHitTestElement Members

        HitType IHitTestElement.HitType { get { return hitType; } }

        object IHitTestElement.ContextData
        {
            get
            {
                return new SeriesPointIndex( series, point );
            }
        }

        #endregion
        #region IUIObject Members

        /// <summary>
        /// Refreshes the Enabled and Checked states of the Gallery and PointLabels commands before
        /// returning the fixed menu identifier 33.
        /// </summary>
        int IUIObject.GetCommandMenu()
        {
			ambient.GetCommand( CommandId.Gallery ).Enabled = ambient.ScaleInfo.IsChangeAllowed( AllowChanges.SeriesGallery );
			ambient.GetCommand( CommandId.PointLabels ).Checked = (bool)GetAttributeValue( AttributeCode.PointLabels_Visible );
			return 33;
        }

        void IUIObject.OnCommandEvent(object sender,CommandsEventArgs e,ref bool handled)
        {
            CommandId cID=(CommandId)e.nID;

            switch (cID)
            {
                case CommandId.BringSeriesToFront:
					chart.Series[ series ].BringToFront();
                    break;

                case CommandId.SendSeriesToBack:
					chart.Series[ series ].SendToBack();
                    break;

                // Keeps the current alpha and takes RGB from palette entry nID2, so transparency
                // survives a palette pick. Example: current alpha 128 with palette red gives ARGB
                // (128,255,0,0).
                case CommandId.Color:
				{
                    Color c1 = (Color)GetAttributeValue(AttributeCode.Color),
                          c2 = ambient.GetPaletteColor(e.nID2);
                    SetAttributeValue(AttributeCode.Color, Color.FromArgb(c1.A, c2));
                    break;
				}

                case CommandId.TextColor:
				{
                    Color c1 = (Color)GetAttributeValue(AttributeCode.PointLabels_TextColor),
                          c2 = ambient.GetPaletteColor(e.nID2);
                    SetAttributeValue(AttributeCode.PointLabels_TextColor, Color.FromArgb(c1.A, c2));
                    break;
				}
                case CommandId.Font:
				{
                    Font font=(Font)GetAttributeValue(AttributeCode.PointLabels_Font);
                    Font newFont=ChartUtils.EditFont(font,ref handled);
					// The write happens only when the editor returns a different Font instance.
					// EditFont can also change handled through its ref parameter.
					if ( newFont != font )
						SetAttributeValue( AttributeCode.PointLabels_Font, newFont );
                    break;
				}

				case CommandId.PointLabels:
					SetAttributeValue( AttributeCode.PointLabels_Visible, !(bool)GetAttributeValue( AttributeCode.PointLabels_Visible ) );
					break;

                case CommandId.Options:
                    // handled is cleared before the properties dialog opens for this element on
                    // page 1.
                    handled = false;
                    ambient.ShowPropertiesDialog(this, 1);
                    break;

				case CommandId.Gallery:
					// The gallery change is applied only when nNotify is 0.
					if ( e.nNotify == 0 )
						chart.SetSeriesGallery( series, e.nID2 );
					break;

				case CommandId.Line:
					// Adds nID2 to a fixed base gallery identifier.
					chart.SetSeriesGallery( series, 0x7329 + e.nID2 );
					break;

				default:
					// Unknown commands set bContinue so the event can be processed further.
					e.bContinue = true;
					break;
            }
        }

        object IUIObject.GetValue(UIValue value)
        {
            switch (value)
            {
                case UIValue.SeriesIndex:
                    return(series);

                case UIValue.PointIndex:
                    return(point);
                case UIValue.Color:
					return( (Color)GetAttributeValue( AttributeCode.Color ) );
                case UIValue.TextColor:
					return( (Color)GetAttributeValue( AttributeCode.PointLabels_TextColor ) );
                case UIValue.LinkInfo:
                    return((Link)GetAttributeValue(AttributeCode.Link));
				default:
					return( null );
            }
        }

		string IUIObject.GetString( UIString kind )
		{
			switch ( kind )
			{
				case UIString.ToolTipInfo:
					// A tooltip is given only for a real point (both indices non-negative);
					// otherwise null is returned.
					if ( series >= 0 && point >= 0 )
						return( chart.GetInfoString( chart.ToolTipFormat, hitType, series, point, GetInfoStringFlag.Title ) );
					break;

				case UIString.Identifier:
					// Example: series 2, point 5 gives "P,2,5". The invariant culture keeps the
					// identifier the same in every locale.
					return( string.Format( System.Globalization.CultureInfo.InvariantCulture, "{0},{1},{2}", 'P', series, point ) );

				default:
					break;
			}
			return( null );
		}

        #endregion

        #region IUIObjectTrack Members

		/// <summary>
		/// Stores the marker rectangle, gallery flags and marker size that MouseTrack and
		/// MouseTracking rely on.
		/// </summary>
		public void SetTrackInfo( Rectangle rect, GalleryProp prop, int markerSizePix )
		{
			markerRect=rect;
            galleryProp = prop;
            markerSize = markerSizePix;
		}
        bool IUIObject.MouseTrack(int x,int y)
        {
            ScaleInfoBase b = ambient.ScaleInfo;
            // Dragging is refused when the displayed data is not the same object as the raw data,
            // when the gallery has no axis, or when AllowDrag is not permitted. Otherwise a drag
            // starts only inside the marker rectangle.
            if (b.m_dataRaw != b.m_data)
				return false;

            if ((galleryProp & GalleryProp.Axis) == 0)
				return false;
			if ( !b.IsChangeAllowed( AllowChanges.AllowDrag ) )
				return false;

            return markerRect.Contains(x,y);
        }
        UITrackDirection IUIObjectTrack.BeginMouseTrack(int x,int y)
        {
            ScaleInfoBase si = ambient.ScaleInfo;

			// The axes are rotated in horizontal charts, so the screen coordinates are swapped
			// before conversion.
			if ( si.m_bHorizontal )
				ChartUtils.Swap( ref x, ref y );

			AxisX ax;
			AxisY ay;
			ambient.GetSeriesAxes( series, out ax, out ay );

            double X=ax.PixelToValue(si,x);
            double Y=ay.PixelToValue(si,y);

			// Example: the cursor converts to 10.4 and the stored value is 10, so the offset is
			// 0.4; later a cursor at 12.4 stores 12. On log axes the offset is 0.
			offsetY = ay.LogBase != 0 ? 0 : Y - si.m_data.Y[ series, point ];
			if ( si.m_bUseXData )
				offsetX = ax.LogBase != 0 ? 0 : X - si.m_data.X[ series, point ];

			// This suspension is paired with the Resume in EndMouseTrack.
			chart.AllSeries.PointLabelOrganizer.Suspend();

			// The drag moves in both directions when X data is used, otherwise only along the
			// value axis.
			if ( si.m_bUseXData )
				return UITrackDirection.xy;
			if ( si.m_bHorizontal )
				return UITrackDirection.x;
			return UITrackDirection.y;
        }
        void IUIObjectTrack.MouseTracking(int x,int y)
        {
            ScaleInfoBase si = ambient.ScaleInfo;

			if ( si.m_bHorizontal )
				ChartUtils.Swap( ref x, ref y );

			AxisX ax;
			AxisY ay;
			ambient.GetSeriesAxes( series, out ax, out ay );

            double X = ax.PixelToValue( si, x ) - offsetX;
			double Y = ay.PixelToValue( si, y ) - offsetY;

            System.Globalization.CultureInfo ci = ambient.Culture;

            // Each value is first offered to handlers as a culture-formatted string. If a handler
            // sets Handled, the stored value is kept and read back for the tooltip.
            PointLabelEventArgs e = new PointLabelEventArgs(Y.ToString(ci), series, point, ay);
            chart.OnDataChangedByUser(e);

            bool m_bModified = false;
            // SuspendUpdate and ResumeUpdate bracket both writes, so the data sees them as a
            // single change.
            si.m_data.SuspendUpdate();

            if (!e.Handled)
            {
                si.m_data.Y[series, point] = Y;
                m_bModified = true;
            }
            else
                Y = si.m_data.Y[series, point];

            if (si.m_bUseXData)
            {
                e = new PointLabelEventArgs(X.ToString(ci), series, point, ax);
                chart.OnDataChangedByUser(e);

                if (!e.Handled)
                {
                    si.m_data.X[series, point] = X;
                    m_bModified = true;
                }
                else
                    X = si.m_data.X[series, point];
            }

            si.m_data.ResumeUpdate();

            // If handlers rejected every change, no tooltip or repaint follows.
            if (!m_bModified)
                return;

            if (si.IsStyle(ChartStyles.ToolTips))
            {
                string s = si.m_bUseXData
                    ? string.Format(ci, "{0},{1}", ax.GetValueFormat().FormatNumber(X), ay.GetValueFormat().FormatNumber(Y))
                    : ay.GetValueFormat().FormatNumber(Y);
                chart.DrawWindow.ShowToolTip(s);
            }

            // With X data the whole chart is repainted. Otherwise only this point is invalidated:
            // the connected flag is passed for connected galleries when point differs from
            // m_nScrollPos, and markerSize is passed only for marker galleries, else 0.
            if (si.m_bUseXData)
                Repaint(RepaintFlags.a | RepaintFlags.d);
            else
                ((IDataAmbient)ambient).InvalidatePoint(point, galleryProp,
                    (galleryProp & GalleryProp.Connected) != 0 && point != si.m_nScrollPos, false,
                    (galleryProp & GalleryProp.Marker) != 0 ? markerSize : 0);
        }
        void IUIObjectTrack.EndMouseTrack(int x,int y)
        {
			ScaleInfoBase si = ambient.ScaleInfo;
			// Clearing the rectangle stops MouseTrack from matching again until SetTrackInfo runs.
			markerRect=Rectangle.Empty;
            if (si.IsStyle(ChartStyles.ToolTips))
            {
                chart.DrawWindow.HideToolTip();
            }

			chart.AllSeries.PointLabelOrganizer.Resume();
        }

        #endregion

        #region IHighlightObject Members

        bool IHighlightObject.IsHighlight(Chart sender,object context,HighlightEventArgs e)
        {
			SeriesPointIndex spi = (SeriesPointIndex)context;
			int seriesIndex = spi.series, pointIndex = spi.point;

			// A stored PointAttributes entry for the context point becomes the resolver, unless
			// highlighting ignores point attributes.
			if ( chart.ShouldSerializePoint() && !chart.Highlight.IgnorePointAttributes )
			{
				PointAttributes pa = chart.Points.Find(seriesIndex, pointIndex);
				if (pa != null)
					e.Resolver = new PointAttributesResolver( chart, pa );
			}

			// A resolver already set, here or by the caller, ends the search.
			if ( e.Resolver != null )
				return true;

            Pane pane = null;

            ScaleInfoBase b = ambient.ScaleInfo;
			// Single-series galleries, too few series, or a negative series index give immediate
			// point-only highlighting. Otherwise a pane with one series or an each-bar chart
			// highlights the point, and any other case highlights the whole series.
			if ( ( b.m_dwTypeProp & GalleryProp.OneSeries ) != 0 || b.m_seriesCount <= chart.AllSeries.RequiredSeries || seriesIndex < 0 )
			{
				e.Mode = HighlightModes.Immediate;
				seriesIndex = -1;
			}
			else if ( b.m_paneInfo != null )
			{
				// If the series is part of a pane with only one series, clear the value
				// so that only point is highlighted.
				pane = chart.Series[ seriesIndex ].Pane;
				if ( b.m_paneInfo[ pane.Index ].seriesCount == 1 )
					seriesIndex = -1;
				else if ( b.IsFlag( AttributesFlags.EachBar ) )
					seriesIndex = -1;
				else
					pointIndex = -1;
			}
			else if ( b.IsFlag( AttributesFlags.EachBar ) )
				seriesIndex = -1;
			else
				pointIndex = -1;

			// spi.point is passed unchanged, so the resolver still knows the hovered point when
			// pointIndex was cleared to -1.
			e.Resolver = new SeriesPointResolver( chart, seriesIndex, pointIndex, pane, hitType == HitType.LegendText, selected, spi.point );
            return true;
        }

        #endregion

        public int SeriesIndex()
        {
            return series;
        }

        public int PointIndex()
        {
            return point;
        }
}


    #endregion
    #endregion
}
