namespace DravoTec.WinForms.Maps
{
	using DravoTec.WinForms;
	using DravoTec.WinForms.Internal;
	using System;
	using System.ComponentModel;
	using System.Drawing;
	using DravoTec.WinForms.Annotation;


	public partial class MapGallery : IGalleryTypeEx, IPersistable, IScrollBarContainer, IGalleryTypeHitTest
	{
		/// <summary>
		/// Converts a point in map units to chart pixels. Both axes use the X scale, so the map
		/// scales uniformly. Example, unzoomed: p=(10,20), scaleX=2, offsetX=5, offsetY=7, chart
		/// left=100, top=50 gives (125,97).
		/// </summary>
		internal Point MapToChartPoint(Point p)
		{
			int x = -1;
			int y = -1;

			// When zoomed, points are placed with the zoomed view's base scale and offsets, unlike
			// MapToChartRectangle, which always uses the scale of the whole map.
			if (zooming == false)
			{
				x = (int)((p.X * scaleX) + offsetX + ScaleInfo.m_rcChart.left);
				y = (int)((p.Y * scaleX) + offsetY + ScaleInfo.m_rcChart.top);
			}
			else
			{
				x = (int)((p.X * baseScale) + baseOffsetX + ScaleInfo.m_rcChart.left);
				y = (int)((p.Y * baseScale) + baseOffsetY + ScaleInfo.m_rcChart.top);
			}

			return new Point(x, y);
		}

		/// <summary>
		/// Returns the element's rectangle, with or without its text, in chart pixels at the
		/// whole-map scale.
		/// </summary>
		private Rectangle GetElementBounds(MapElement element, bool withText)
		{
			return MapToChartRectangle(element.GetRectangle(withText));
		}

		/// <summary>
		/// The Rectangle is a struct received by value, so the caller's copy is untouched. Width
		/// and height are also multiplied by scaleX, and the int casts truncate toward zero.
		/// </summary>
		private Rectangle MapToChartRectangle(Rectangle rect)
		{
			rect.X = (int)((rect.Left * scaleX) + offsetX + ScaleInfo.m_rcChart.left);
			rect.Y = (int)((rect.Top * scaleX) + offsetY + ScaleInfo.m_rcChart.top);
			rect.Width = (int)(rect.Width * scaleX);
			rect.Height = (int)(rect.Height * scaleX);
			return rect;
		}

		/// <summary>
		/// Does nothing while the gallery is inactive. Labels are rebuilt only below the maximum
		/// detail level or during a drill-down; map data is then updated and a map-gallery repaint
		/// is requested.
		/// </summary>
		internal void RefreshLayout()
		{
			if (!isActive)
				return;

			if (DetailLevel < MaxDetailLevel || withinDrillDown)
				RefreshLabels();

			UpdateMapData(false, true);
			attributesChanged = true;
			Repaint(RepaintFlags.MAP_GALLERY);
		}

		private void HandleUserZooming(object sender, UserZoomingEventArgs e)
		{
			// Normalises the drag so the size is positive whatever the drag direction. Example:
			// X1=50, X2=20, Y1=10, Y2=40 gives (20,10,30,30).
			Rectangle r = new Rectangle(Math.Min(e.X1, e.X2), Math.Min(e.Y1, e.Y2), Math.Abs(e.X1 - e.X2), Math.Abs(e.Y1 - e.Y2));

			// A non-unit base scale means the view is already zoomed. The selection is moved from
			// the zoomed frame (baseScale, baseOffset) into the whole-map frame (scaleX, offset).
			// Example: scaleX=1, baseScale=2 gives a ratio of 0.5, so a 100-pixel-wide selection
			// becomes 50.
			if (baseScale != 1)
			{
				double flRatio = scaleX / baseScale;
				Size szZoomTo = new Size((int)(r.Width * flRatio), (int)(r.Height * flRatio));
				double x2 = r.X - ScaleInfo.m_rcChart.left - baseOffsetX;
				double x1 = x2 * flRatio;
				int nNewX = (int)(x1 + ScaleInfo.m_rcChart.left + offsetX);

				double y2 = r.Y - ScaleInfo.m_rcChart.top - baseOffsetY;
				double y1 = y2 * flRatio;
				int nNewY = (int)(y1 + ScaleInfo.m_rcChart.top + offsetY);

				// A selection that shrinks to zero width or height keeps the previous
				// mapRectangle, although zooming is still switched on below.
				if (szZoomTo.Width > 0 && szZoomTo.Height > 0)
				{
					mapRectangle = new Rectangle(nNewX, nNewY, szZoomTo.Width, szZoomTo.Height);
				}
			}
			else
			{
				// Unzoomed, the selection is used as-is, grown by 2 pixels on every side (4 added
				// to width and height).
				r.Inflate(2, 2);
				mapRectangle = r;
			}

			// zooming must be set before the repaint so that LayoutMap sizes the client area from
			// mapRectangle and updates baseScale rather than scaleX.
			zooming = true;
			ResetDrillState();
			Repaint(RepaintFlags.MAP_GALLERY);
			ResetZoomState();

			// Marks the zoom request as consumed by the gallery.
			e.Handled = true;
		}

		private void ResetZoomState()
		{
		}

		internal static float GetScreenDpi()
		{
			// 96 is returned when no Graphics is obtained or a SecurityException is thrown. Any
			// other exception propagates to the caller.
			float flNotchesPerInch = 96;

			try
			{
				// Get the DC for the primary monitor
				Graphics g = Graphics.FromHwnd(IntPtr.Zero);

				if (g != null)
				{
					// Get the DPI value from the DC
					flNotchesPerInch = g.DpiX;

					// Give the memory back.
					g.Dispose();
				}
			}
			catch (System.Security.SecurityException)
			{
				// In a restricted security situation, just return the default DPIX of 96.
			}

			return flNotchesPerInch;
		}

		/// <summary>
		/// The map always reports a single series, whatever the row count.
		/// </summary>
		int IGalleryType.GetNumSeries(int nRows)
		{
			return 1;
		}

		GalleryProp IGalleryType.GetProperties(int nComponent)
		{
			// The same capability set is returned for every component.
			return ((GalleryProp.SUPPORT_CONCURRENT | GalleryProp.SUPPORT_RECURSION) |
				(GalleryProp.SUPPORT_NOTCH_X | GalleryProp.SUPPORT_NOTCH_Y) |
				(GalleryProp.SUPPORT_INTERACT | GalleryProp.SUPPORT_SCROLLBARS) |
				(GalleryProp.SUPPORT_TRANSLATE) |
				(GalleryProp.SUPPORT_HITWEIGHT_LEAF | GalleryProp.SUPPORT_HITWEIGHT_NONLEAF));
		}

		object IGalleryType.GetAttr(int nComponent, GalleryAttribute galAttr, object obValue, PaintMarkBase pm)
		{
			// Attributes not handled here, and tip requests for non-link hits, return null.
			switch (galAttr)
			{
				case GalleryAttribute.PROPERTIES:
					// The map source is ensured before the design object is built from this
					// gallery.
					EnsureMapSource();
					return new MapGalleryDesign(this);

				case GalleryAttribute.DEFAULT_VIEW:
					{
						Bitmap bmp = LoadBitmap("res.MapGallery.png");
						bmp.Tag = (object)"MapGallery";
						return bmp;
					}

				case GalleryAttribute.ACTUAL_DIMENSION:
					return (object)1;

				case GalleryAttribute.TIP_MASK:
					{
						GalleryAttrFlag gaf = (GalleryAttrFlag)obValue;
						// The low 8 bits of the flag carry the hit type. Only link hits get a tip
						// mask: the map's own TipMask if set, otherwise "%l".
						HitType hit = (HitType)((int)gaf & 0xFF);

						if (hit == HitType.Type_Link)
						{
							if (map.TipMask != null)
								return map.TipMask;
							else
								return "%l";
						}
					}
					break;

				case GalleryAttribute.ASSIGN_ELEMENT:
					{
						string[] results = new string[1];
						results[0] = "Map Extension";
						return results;
					}

				case GalleryAttribute.DEFAULT_HIGHLIGHT_ATTRIBUTES:
					return DefaultHighlightAttributes;
			}

			return null;
		}

        /// <summary>
        /// Outside design mode, or with no chart or data source, the data counts as good. Otherwise
        /// columns are classed as string, DateTime or other (counted as numeric). If a field map
        /// exists, only mapped fields whose names match a column are counted; if not, every column
        /// is counted. The data is good with at least one numeric column, no DateTime column, and
        /// either exactly one string column or a Label mapping. Example: string Name plus int Value
        /// gives true, and two strings with no mapping gives false.
        /// </summary>
        private bool IsGoodDesignTimeData
        {
            get
            {
                if (map.IsDesignMode == false)
                    return true;

                Chart c = map.Chart;

                if (c == null)
                    return true;

                if (c.DataSource == null)
                    return true;

                IDataAmbient ds = c;
                PropertyDescriptorCollection pdc = ds.CurrentDataSourceColumns;
                int nInteger = 0;
                int nString = 0;
                int nDateTime = 0;
                bool bAnyMapping = false;

                if (pdc != null && pdc.Count > 0)
                {
                    FieldMapCollection fmc = c.DataSourceSettings.Fields;
                    if (!FieldMapCollection.IsNullOrEmpty(fmc))
                    {
                        foreach (FieldMap fm in fmc)
                        {
                            // A Label usage counts even when its name matches no column.
                            if (fm.Usage == FieldUsage.Label)
                            {
                                bAnyMapping = true;
                            }

                            foreach (PropertyDescriptor pd in pdc)
                            {
                                if (pd.Name == fm.Name)
                                {
                                    // check the format of this field...
                                    if (pd.PropertyType.Equals(typeof(string)))
                                        nString++;
                                    else if (pd.PropertyType.Equals(typeof(DateTime)))
                                        nDateTime++;
                                    else
                                        nInteger++;

                                    // Stops at the first column with the same name, so each field
                                    // is counted at most once.
                                    break;
                                }
                            }
                        }
                    }
                    else
                    {
                        foreach (PropertyDescriptor pd in pdc)
                        {
                            if (pd.PropertyType.Equals(typeof(string)))
                                nString++;
                            else if (pd.PropertyType.Equals(typeof(DateTime)))
                                nDateTime++;
                            else
                                nInteger++;
                        }
                    }
                }

                // An empty or missing column collection leaves every count at zero and so reports
                // false.
                if (nInteger <= 0)
                    return false;

                if (nString == 1 || bAnyMapping)
                    return nDateTime == 0;

                return false;
            }
        }

		private void DrawMessage(PaintMarkBase pm, string strText)
		{
            SizeF szTitle = pm.m_gx.MeasureString(strText, Ambient.AmbientFont);
            Rectangle r = pm.m_scaleInfo.m_rcControl;

            // Shrinks the width by 20 but grows the height by 20.
            r.Inflate(-10, 10);

            // Centres a box 2 pixels larger than the measured text. Example: r.Width=400 and text
            // width 100 gives x = 200 - 50 + r.X - 1.
            Rectangle rTitle = new Rectangle(
                r.Width / 2 - (int)szTitle.Width / 2 + r.X - 1, 
                r.Height / 2 - (int)szTitle.Height / 2 + r.Y - 1, 
                (int)szTitle.Width + 2,
                (int)szTitle.Height + 2);

			Pen pNew = new Pen(Ambient.GetElementColor(ElementColor.Red));

			pm.m_gx.DrawRectangle(pNew, rTitle);

			Brush bNew = new SolidBrush(Ambient.GetElementColor(ElementColor.SeriesTitle));

			pm.m_gx.FillRectangle(bNew, rTitle);

			pNew.Dispose();
			bNew.Dispose();

			DrawText text = new DrawText(
				Ambient.GetElementColor(ElementColor.SeriesElementForeNormal),
				StringAlignment.Center,
				StringAlignment.Center,
				DrawTextStyles.Clip);

            // The text is centred and clipped within r, not rTitle; since both are centred in r,
            // it lands inside the box.
            text.DrawString(pm.m_gx, Ambient.AmbientFont, strText, ref r);
			text.Dispose();
		}

		void IGalleryType.Paint(int nComponent, PaintMarkBase pm, out int nCount, out int nIndex)
		{
			// Always reports one item at index 0. Each return path shown closes BeginUpdate with
			// CancelUpdate.
			nIndex = 0;
			nCount = 1;
			map.Chart.BeginUpdate();
			DrawState dimensions = new DrawState(pm.m_scaleInfo);
			EnsureMapSource();

			// Dirty label links are converted before layout so the layout and the elements see
			// current data.
			if (labelLinks.IsDirty)
			{
				ConvertDataAndCheck(false);
			}

			LayoutMap(dimensions, GetScreenDpi());

			// An empty SVG size paints only the annotations, against the control rectangle in
			// logical units.
			if (MapSvgSize.IsEmpty)
			{
				PaintAnnotations(pm, dimensions.GetScale().m_rcControl, (int)dimensions.GetScale().m_nLogX, (int)dimensions.GetScale().m_nLogY);
				map.Chart.CancelUpdate();
				return;
			}

			// A non-positive zoom level from LayoutMap paints nothing at all.
			if (dimensions.GetZoomLevel() <= 0)
			{
				map.Chart.CancelUpdate();
				return;
			}

			UpdateElements(pm);

			if (zooming)
			{
				ClipToChart(dimensions, pm);
			}

			PaintAnnotations(pm, dimensions.GetBounds(), dimensions.GetZoomLevel(), dimensions.GetZoomLevel());

			if (!IsGoodDesignTimeData)
			{
				DrawMessage(pm, GetText("IncompleteLink"));
			}

			// Scroll bars are painted last, after the map and annotations.
			if (zooming)
			{
				PaintScrollBars(dimensions, pm);
			}

			map.Chart.CancelUpdate();
		}

		private void UpdateElements(PaintMarkBase pm)
		{
			// With incomplete design-time data, top-level elements are processed and rules
			// applied, but no labels are painted.
			bool bDesignTime = !IsGoodDesignTimeData;
			bool bFlip;

			if (labelLinks.IsDirty)
				bFlip = true;
			else
				bFlip = IsInitialized;

			if (bDesignTime)
			{
				elements.ProcessTopLevelElements();
				elements.ApplyRules();
				return;
			}

			// Short-circuit evaluation: RefreshElements runs only when the links are clean and the
			// gallery is not initialised.
			if (bFlip || RefreshElements(true))
			{
				PaintLabels(pm);
				labelsChanged = false;
			}
		}

		private void PaintAnnotations(PaintMarkBase pm, Rectangle r, int nLogX, int nLogY)
		{
            IPaintX painter = annotations;
            painter.PaintAfter(pm.m_gx, r, map.IsDesignMode, nLogX, nLogY);
		}

		/// <summary>
		/// Lays out the map once, and repeats the layout (after ResetHover) for as long as
		/// drillDownElement is non-null.
		/// </summary>
		private void LayoutMap(DrawState dimensions, float flDpi)
		{
			while (true)
			{
				// Width and height here hold the space reserved for scroll bars, which is
				// subtracted from the chart size below.
				dimensions.SetWidth(0);
				dimensions.SetHeight(0);
				dimensions.SetClientSize(MapSvgSize);

				if (verticalScrollVisible)
				{
					dimensions.SetWidth(ScrollBarSize);
				}

				if (horizontalScrollVisible)
				{
					dimensions.SetHeight(ScrollBarSize);
				}

				if (zooming && !mapRectangle.IsEmpty)
				{
					// When zoomed, the client size is the zoomed rectangle turned back into map
					// units by dividing by scaleX.
					dimensions.SetClientSize(new Size((int)(mapRectangle.Width / scaleX), (int)(mapRectangle.Height / scaleX)));
				}

				Size size = dimensions.GetClientSize();

				// Returns without laying out only when both dimensions are non-positive.
				if (size.Width <= 0 && size.Height <= 0)
				{
					return;
				}

				// stretch or punch?
				if ((double)size.Width / size.Height > (double)dimensions.GetScale().m_rcChart.Width / dimensions.GetScale().m_rcChart.Height)
				{
					// Zoom level is the available pixels times the DPI, divided (integer division)
					// by map units along the limiting axis. Example: chart width 800, no scroll
					// bar, DPI 96, map width 400 gives 800*96/400 = 192, so scaleX = 2.
					dimensions.SetZoomLevel((int)((dimensions.GetScale().m_rcChart.Width - dimensions.GetWidth()) * flDpi) / size.Width);
				}
				else
				{
					dimensions.SetZoomLevel((int)((dimensions.GetScale().m_rcChart.Height - dimensions.GetHeight()) * flDpi) / size.Height);
				}

				if (dimensions.GetZoomLevel() <= 0)
				{
					return;
				}

				if (zooming)
				{
					// While zoomed, scaleX keeps the whole-map scale from the last unzoomed
					// layout. MapToChartRectangle and the zoom ratio depend on this.
					baseScale = dimensions.GetZoomLevel() / flDpi;
				}
				else
				{
					scaleX = dimensions.GetZoomLevel() / flDpi;
					baseScale = 1d;
				}

				// The offsets hold the scaled full map size (e.g. 2*400 = 800), not a position.
				dimensions.SetOffsetX(dimensions.GetZoomLevel() / flDpi * MapSvgSize.Width);
				dimensions.SetOffsetY(dimensions.GetZoomLevel() / flDpi * MapSvgSize.Height);
				dimensions.SetBounds(Rectangle.Empty);

				if (!zooming)
				{
					// Centring is applied only in the unzoomed view.
					CenterChart(dimensions);
				}

				if (drillDownElement == null)
				{
					break;
				}

				ResetHover();
			}

			if (zooming)
			{
				// Scroll bars are laid out once, after the final pass, and only while zoomed.
				LayoutScrollBars(dimensions, flDpi);
			}
		}
	}
}
