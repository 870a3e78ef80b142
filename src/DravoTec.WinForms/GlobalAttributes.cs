/*
 * Holds the chart-wide attribute record and serves as the series-level attributes at index -1,
 * both when the chart reads values and when it persists them. Serialize writes or reads that
 * record in one of two layouts chosen by the value-2 bit of io.Flags, then re-activates the
 * gallery type unless delayLoad is set. Gallery-type objects are cached per Gallery value in
 * m_galleryArray, and GetGalleryType creates built-in ones on demand. ApplySeriesGallery checks a
 * gallery change, applies it to the whole chart or to a run of series, and then repaints.
 * InitializeAttributes must run before AttachChart, because AttachChart writes into the record it
 * creates.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using System.ComponentModel;
using DravoTec.WinForms.Internal;
using DravoTec.WinForms.Galleries;

namespace DravoTec.WinForms
{
	/// <summary>
	/// Holds attributes definitions, partially defined at the Chart and at the Series level.
	/// </summary>
	public sealed class GlobalAttributes : SeriesAttributes, IDisposable, IPersistable
	{
		/// <summary>
		/// Chart-level attribute record, whose source points back to this object; GetAttribute
		/// without fallback reads it and SetAttribute writes it.
		/// </summary>
		private AttributesBase m_attributes;
		/// <summary>
		/// One reusable instance whose Series index GetSeriesAttributes reassigns on each call, so
		/// every caller gets the same object.
		/// </summary>
		private SeriesAttributes m_seriesAttributes;
		private Chart fastChart;
		/// <summary>
		/// Cache of gallery-type objects indexed by (int)gallery - 1, allocated with 20 slots on
		/// first use and persisted as "GalleryArray".
		/// </summary>
		private IGalleryType[] m_galleryArray;
		/// <summary>
		/// Nesting counter; while it is nonzero, SetAttribute skips the design-mode prompt and the
		/// clearing of per-series values.
		/// </summary>
		private int m_inMonitorChange;
		/// <summary>
		/// When true, SetAttribute may ask the user before overriding an attribute that has its
		/// MultiMask bit set; InitializeAttributes turns it on.
		/// </summary>
		private bool m_warnOfGalleryChange;
		private PointLabelOrganizer m_pointLabelOrganizer;

		/// <summary>
		/// Index -1 is the same value ApplySeriesGallery treats as the chart-wide level.
		/// </summary>
		internal GlobalAttributes(Chart chart) : base(chart, -1)
		{
			// This must come first, since AttachChart stores the axes into m_attributes, which
			// this call creates.
			this.InitializeAttributes(chart);
			this.AttachChart(chart);
		}

		internal void InitializeAttributes(IAmbient ambient)
		{
			m_attributes = new AttributesBase();
			m_attributes.source = this;
			m_seriesAttributes = new SeriesAttributes(ambient, -1);

			// The record owns this font; Dispose releases it together with the point-label font.
			m_attributes.markerFont = new Font("Wingdings", 8.0f);
			m_attributes.pointLabels.borderWidth = 1;
			// The link uses this instance's Ambient property cast to ILinkHost; an ambient that
			// does not implement it makes the cast throw.
			m_attributes.link = new Link(this, (ILinkHost)Ambient, Ambient.HasEvent);
			// Gallery.None stays the gallery until a load or the Gallery setter assigns another
			// one.
			m_attributes.gallery = Gallery.None;
			this.WarnOfGalleryChange = true;
		}

		/// <summary>
		/// Caches the chart for later calls, copies its axes into the record and gives the point
		/// label organizer the chart as its ambient.
		/// </summary>
		internal void AttachChart(Chart chart)
		{
			fastChart = chart;
			m_attributes.axisX = fastChart.AxisX;
			m_attributes.axisY = fastChart.AxisY;
			AmbientUtils.SetAmbient(m_pointLabelOrganizer, chart);
		}

		internal AttributesBase Attributes
		{
			get
			{
				return this.m_attributes;
			}
		}

		#region IDisposable
		/// <summary>
		/// Base resources go first, then the shared series attributes and both fonts; clearing the
		/// cache drops every stored gallery type.
		/// </summary>
		void IDisposable.Dispose()
		{
			base.Dispose();
			if (null != m_seriesAttributes)
			{
				((IDisposable)m_seriesAttributes).Dispose();
			}
			ChartUtils.SafeDispose(ref m_attributes.pointLabels.font, false);
			ChartUtils.SafeDispose(ref m_attributes.markerFont, true);
			m_galleryArray = null;
		}
		#endregion

		/// <summary>
		/// Each io.Serialize call gets the current value and its default, and the result is stored
		/// back, so one path serves both directions.
		/// </summary>
		void IPersistable.Serialize(bool delayLoad, IPersistBase io)
		{
			FileContents fileContents = (FileContents) io.FileContents;

			// Colours, border, line and fill are handled only when FileContents includes
			// ColorsAndStyles.
			if ((fileContents & FileContents.ColorsAndStyles) != 0)
			{
				// With the value-2 bit clear, the whole flags word is one value and the border and
				// line objects persist themselves; multiMask is added only when series or
				// per-point attributes are part of the content.
				if (((int) io.Flags & 2) == 0)
				{
					m_attributes.flags = (AttributesFlags)io.Serialize(null, m_attributes.flags, AttributesFlags.None);
					if ((fileContents & (FileContents.SeriesAttributes | FileContents.PerPointAttributes)) != 0)
					{
						m_attributes.multiMask = (MultiFlag)io.Serialize(null, m_attributes.multiMask, MultiFlag.None);
					}
					m_attributes.border.Serialize(delayLoad, io);
					m_attributes.borderEffect = (BorderEffect)io.Serialize(null, m_attributes.borderEffect, BorderEffect.Dark);
					m_attributes.line.Serialize(delayLoad, io);
				}
				else
				{
					// In the other layout the flags word is split into named booleans, for example
					// Horizontal maps to bit 0x200 and MultipleColors to 0x10000.
					uint dWord = (uint) m_attributes.flags;
					dWord = ChartUtils.SerializeBit(io, "Horizontal", dWord, 0x200u, false, true);
					dWord = ChartUtils.SerializeBit(io, "MultipleColors", dWord, 0x10000u, false, true);
					if (io.OpenElement("Border"))
					{
						io.Serialize("Width", ref m_attributes.border.width, 1);
						io.Serialize("Color", ref m_attributes.border.color);
						m_attributes.border.dashStyle = (DashStyle) io.Serialize("Style", m_attributes.border.dashStyle, DashStyle.Solid);
						m_attributes.borderEffect = (BorderEffect)io.Serialize("Effect", m_attributes.borderEffect, BorderEffect.Dark);
						dWord = ChartUtils.SerializeBit(io, "Visible", dWord, 0x4000000u, true, false);
						dWord = ChartUtils.SerializeBit(io, "UseForLines", dWord, 0x1u, false, true);
						dWord = ChartUtils.SerializeBit(io, "BetweenSegments", dWord, 0x2000000u, false, true);
						io.CloseElement();
					}
					if (io.OpenElement("Line"))
					{
						io.Serialize("Width", ref m_attributes.line.width, 2);
						m_attributes.line.dashStyle = (DashStyle)io.Serialize("Style", m_attributes.line.dashStyle, DashStyle.Solid);
						m_attributes.line.startCap = (LineCap)io.Serialize("StartCap", m_attributes.line.startCap, LineCap.Flat);
						m_attributes.line.endCap = (LineCap)io.Serialize("EndCap", m_attributes.line.endCap, LineCap.Flat);
						io.CloseElement();
					}
					// The word is stored back only after both elements, so bits read inside Border
					// are kept, and an absent element leaves its bits at their prior values.
					m_attributes.flags = (AttributesFlags)dWord;
				}
				io.Serialize("Color", ref m_attributes.color);
				m_attributes.fillMode = (FillMode)io.Serialize("FillMode", m_attributes.fillMode, FillMode.Solid);
			}
			// Point labels are handled whatever the FileContents mask says.
			if (io.OpenElement("PointLabels"))
			{
				m_attributes.pointLabels.Serialize(delayLoad, io);
				io.CloseElement();
			}
			// Everything after this, including gallery activation, needs the General content bit.
			if ((fileContents & FileContents.General) == 0)
				return;

			m_galleryArray = (IGalleryType[])io.Serialize("GalleryArray", m_galleryArray, null, ObjFlags.Serializable | ObjFlags.Defaults);
			io.Serialize("Volume", ref m_attributes.volume, 75);
			io.Serialize("MarkerSize", ref m_attributes.markerSize, 3);
			m_attributes.markerShape = (MarkerShape)io.Serialize("MarkerShape", m_attributes.markerShape, MarkerShape.Marble);
			m_attributes.barShape = (BarShape)io.Serialize("BarShape", m_attributes.barShape, BarShape.Rectangle);
			io.Serialize("Picture", ref m_attributes.image);
			m_attributes.link = Link.Load(io, m_attributes.link);
			m_attributes.stacked = (Stacked)io.Serialize("Stacked", m_attributes.stacked, Stacked.No);
			io.Serialize("MarkerStep", ref m_attributes.markerStep, 1);
			// The gallery is kept in a local and handed to ActivateGalleryType rather than being
			// assigned to the record here.
			Gallery gallery = (Gallery) io.Serialize("Gallery", m_attributes.gallery, Gallery.Lines);
			m_pointLabelOrganizer = (PointLabelOrganizer) io.Serialize("PointLabelOrganizer", m_pointLabelOrganizer, "PointLabelOrganizer", ObjFlags.None);
			// g stays null for built-in galleries, so activation then uses no supplied type
			// object.
			IGalleryType g = null;
			// Values above Gantt are extension galleries. Their index and attribute object are
			// kept only in the layout with the value-2 bit of io.Flags clear, and that object is
			// then passed on to activation. In the other layout the current type stays until the
			// extensions are read, also for None (an extension gallery without a value, as a map
			// held only in its own entry), which has no slot of its own.
			if (gallery > Gallery.Gantt || (gallery == Gallery.None && ((int) io.Flags & 2) != 0))
			{
				if (((int) io.Flags & 2) == 0)
				{
					io.Serialize("GalleryIndex", ref m_attributes.galleryIndex, 0);
					m_attributes.galleryType = (IGalleryType)io.Serialize("GalleryAttributes", m_attributes.galleryType, null, ObjFlags.Serializable);
				}
				g = m_attributes.galleryType;
			}
			// With delayLoad the loaded gallery is not activated and no ambient is set on the
			// cached types.
			if (delayLoad)
			{
				return;
			}
			// The counter guards any SetAttribute reached during activation; noActivation true
			// skips the extension's Activate calls.
			m_inMonitorChange++;
			this.ActivateGalleryType(gallery, (int)gallery, g, g as IGalleryTypeEx, true);
			AmbientUtils.SetAmbient(m_attributes.galleryType, Ambient);
			m_inMonitorChange--;

			// The cached types other than the current one get the ambient here, because the
			// current one got it on the line above.
			IGalleryType[] galleryArray = m_galleryArray;
			for (int i = 0; galleryArray != null && i < galleryArray.Length; i++)
			{
				IGalleryType g2 = galleryArray[i];
				if (g2 != m_attributes.galleryType)
				{
					AmbientUtils.SetAmbient(g2, Ambient);
				}
			}
		}

		/// <summary>
		/// Bit set tested by HasMultiFlag; SetAttribute resets it to 0 when the chart clears
		/// per-series values.
		/// </summary>
		internal MultiFlag MultiMask
		{
			get
			{
				return m_attributes.multiMask;  
			}
			set
			{
				m_attributes.multiMask = value;
			}
		}

		/// <summary>
		/// Retrieves a specificly named attributes
		/// </summary>
		/// <param name="attributeCode">The attribute to retrieve</param>
		/// <param name="fallback">
		/// The fallback flag indicates whether the caller would like the attribute to be
		/// fallen back through the other levels or not
		/// </param>        	
		protected internal override object GetAttribute(AttributeCode attributeCode, bool fallback)
		{
			// With fallback the lookup goes through the base chain with both indexes -1; without
			// it, only this record's own value is returned.
			if (fallback)
				return base.GetAttribute(attributeCode, -1, -1, this);
			else
				return m_attributes.GetAttribute(attributeCode);
		}

		/// <summary>
		/// Sets a specifically named attributes
		/// </summary>
		/// <param name="attributeCode">The attribute to retrieve</param>
		/// <param name="attributeValue">The value to set the attribute to</param>
		/// <returns>Is the attribute set?</returns>
		protected internal override bool SetAttribute(AttributeCode attributeCode, object attributeValue)
		{
			// The checks run only outside internal gallery changes and not while the chart loads
			// designer output.
			if (m_inMonitorChange == 0 && !this.fastChart.IsInitializingFromDesignerOutput)
			{
				// The prompt appears only in design mode, with warnings enabled, and when
				// MultiMask has the bit for this attribute.
				if (Ambient.DesignMode && this.WarnOfGalleryChange && this.HasMultiFlag(AttributesBase.AttributeCodeToMultiFlag(attributeCode)))
				{
					string caption = this.Ambient.GetStringFromTable("ChangeGlobalProp");

					// The table string receives the attribute code as its {0} argument.
					string text = string.Format(this.Ambient.Culture, caption, new object[]
					{
						attributeCode
					});
					string captionBox = this.Ambient.GetStringFromTable("Warning");
					// Any answer but Yes returns false without storing, and the Gallery setter
					// then does nothing.
					if (MessageBox.Show(text, captionBox, MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1, fastChart.GetMessageBoxOptions()) != DialogResult.Yes)
					{
						return false;
					}
				}
				// A successful clear resets the whole mask to 0, not only the bit of this
				// attribute.
				if (fastChart.TryClearAttribute(attributeCode))
				{
					MultiMask = 0L;
				}
			}
			m_attributes.SetAttribute(attributeCode, attributeValue);
			return true;
		}

		/// <summary>
		/// The old extension type is deactivated, then the new type is set and copied into the
		/// record, then GalleryTypeEx is read again, so the second Activate call reaches the new
		/// type; noActivation skips both calls.
		/// </summary>
		internal void ActivateGalleryType(Gallery gallery, int galleryOrder, IGalleryType g, IGalleryTypeEx gEx, bool noActivation)
		{
			if (!noActivation && GalleryTypeEx != null)
			{
				GalleryTypeEx.Activate(galleryOrder, false, -1, fastChart);
			}
			this.SetGalleryType(gallery, galleryOrder, g, gEx);
			this.SetGalleryTypeAttributes();
			if (!noActivation && GalleryTypeEx != null)
			{
				GalleryTypeEx.Activate(galleryOrder, true, -1, fastChart);
			}
		}

		/// <summary>
		/// Stores gt in the slot for gallery; values outside 1..20 throw IndexOutOfRangeException.
		/// With forceCurrentGalleryAttributes it also becomes the current type.
		/// </summary>
		internal void SetGalleryType(Gallery gallery, IGalleryType gt, bool forceCurrentGalleryAttributes)
		{
			if (this.m_galleryArray == null)
			{
				this.m_galleryArray = new IGalleryType[20];
			}
			AmbientUtils.SetAmbient(gt, Ambient);
			this.m_galleryArray[((int)gallery) - 1] = gt;
			if (forceCurrentGalleryAttributes)
			{
				this.SetGalleryType(gallery, (int)gallery, gt, gt as IGalleryTypeEx);
				this.SetGalleryTypeAttributes();
			}
		}

		/// <summary>
		/// Copies the current gallery type, extension, index and properties from the base state
		/// into the record.
		/// </summary>
		private void SetGalleryTypeAttributes()
		{
			m_attributes.galleryType = GalleryType;
			m_attributes.galleryTypeEx = GalleryTypeEx;
			m_attributes.galleryIndex = (int) Gallery;
			m_attributes.typeProp = TypeProp;
		}

		/// <summary>
		/// Looks in three places in turn: the current gallery, the cache, then a new built-in type
		/// that is cached but not made current.
		/// </summary>
		internal void GetGalleryType(Gallery gallery, out IGalleryType gt, out IGalleryTypeEx gtEx)
		{
			gtEx = null;
			if (gallery == m_attributes.gallery && GalleryType != null)
			{
				gt = GalleryType;
				gtEx = GalleryTypeEx;
				return;
			}
			// The cache is read only once it has been allocated, because GetStoredGalleryType does
			// not check for null.
			if (m_galleryArray != null)
			{
				gt = this.GetStoredGalleryType(gallery);
				if (gt != null)
				{
					gtEx = (gt as IGalleryTypeEx);
					return;
				}
			}
			// Each Gallery value gets its own slot, so asking for Step with nothing cached creates
			// a separate Line object from the one used for Lines; values not listed get Bar.
			switch (gallery)
			{
				case Gallery.Lines:
				case Gallery.Step:
					gt = new Galleries.Line();
					break;
				case Gallery.Area:
					gt = new Area();
					break;
				case Gallery.Scatter:
					gt = new Scatter();
					break;
				case Gallery.Pie:
				case Gallery.Doughnut:
					gt = new Pie();
					break;
				case Gallery.Curve:
				case Gallery.CurveArea:
					gt = new Curve();
					break;
				case Gallery.Pareto:
					gt = new Pareto();
					break;
				case Gallery.Pyramid:
					gt = new Pyramid();
					break;
				case Gallery.Bubble:
					gt = new Bubble();
					break;
				case Gallery.Surface:
				case Gallery.Contour:
					gt = new Surface();
					break;
				case Gallery.Radar:
					gt = new Radar();
					break;
				case Gallery.HighLowClose:
				case Gallery.OpenHighLowClose:
				case Gallery.Candlestick:
					gt = new HighLow();
					break;
				default:
					gt = new Bar();
					break;
			}
			SetGalleryType(gallery, gt, false);
			gtEx = (gt as IGalleryTypeEx);
		}

		/// <summary>
		/// updates the values in the FastChart and returns true if successfull
		/// </summary>
		/// <remarks>This is the code that runs when changing gallery types</remarks>
		internal bool ApplySeriesGallery(SeriesAttributes attributes, Gallery newGallery, bool fixNumRows)
		{
			IGalleryType gt = null;
			IGalleryTypeEx gEx;
			int galleryOrder;
			// While designer output loads, no series-count checks or regrouping happen.
			if (fastChart.IsInitializingFromDesignerOutput)
			{
				fixNumRows = false;
			}
			// Galleries above Gantt come from the chart's extensions, which also supply the order;
			// a null result falls back to GetGalleryType below.
			if (newGallery > Gallery.Gantt)
			{
				gt = fastChart.Extensions.GetGallery((int) newGallery, out galleryOrder);
			}
			else
			{
				galleryOrder = (int) newGallery;
			}
			int totalSeries = 1;
			if (gt != null)
			{
				gEx = gt as IGalleryTypeEx;
			}
			else
			{
				this.GetGalleryType(newGallery, out gt, out gEx);
			}
			int numSeries = gt.GetNumSeries((int) newGallery);
			GalleryProp galleryProp = gt.GetProperties((int) newGallery);
			int series = attributes.Series;
			// With row fixing the extension may veto the change, and the gallery's series count
			// must fit the data. Example: numSeries 3 with 7 chart-wide series fails because 7 % 3
			// is 1.
			if (fixNumRows)
			{
				if (gEx != null && !gEx.CanActivate((int) attributes.Gallery, series))
				{
					return false;
				}
				if (series != -1)
				{
					totalSeries = ((IDualData) fastChart).Data.Series;
				}
				else
				{
					totalSeries = ((IDualData) fastChart).RawData.Series;
				}
				if (numSeries > totalSeries)
				{
					return false;
				}
				if (series == -1 && totalSeries % numSeries != 0)
				{
					return false;
				}
				// The change widens to chart-wide when the gallery forbids mixing, when it uses
				// every series while no extension is current, or when its SecDim property differs
				// from the current one.
				if ((galleryProp & GalleryProp.NoMulti) != 0 ||
					(numSeries == totalSeries && GalleryTypeEx == null) ||
					(galleryProp & GalleryProp.SecDim) != (TypeProp & GalleryProp.SecDim))
				{
					series = -1;
				}
			}

			Gallery oldGallery = attributes.Gallery;
			IGalleryType oldGt = attributes.GalleryType;
			// The old properties decide below which extra repaint flags are needed.
			GalleryProp oldProp = oldGt.GetProperties((int) oldGallery);
			// The scale info keeps the gallery's properties (axes or none) until it is recalculated.
			RepaintFlags repaintFlags = RepaintFlags.BarsLine | RepaintFlags.DrawValues | RepaintFlags.DrawVertValues | RepaintFlags.RecalculateScale;
			// Chart-wide changes clear fixNumRows so the legend is repainted; a change in SecDim
			// or AlwaysLeft also redraws bar heights and axes.
			if (series == -1)
			{
				fixNumRows = false;
				if ((oldProp & (GalleryProp.SecDim | GalleryProp.AlwaysLeft)) != (galleryProp & (GalleryProp.SecDim | GalleryProp.AlwaysLeft)))
				{
					repaintFlags |= RepaintFlags.Barsheight | RepaintFlags.Axes;
				}
				this.ActivateGalleryType(newGallery, galleryOrder, gt, gEx, false);
			}
			else if (fixNumRows)
			{
				int oldNumSeries = oldGt.GetNumSeries((int) oldGallery);
				int firstSeries = series;
				int counter = 1;
				while (counter < oldNumSeries && counter <= series && fastChart.GetSeriesAttributes(series - counter).Gallery == oldGallery)
				{
					firstSeries--;
					counter++;
				}
				if (firstSeries + numSeries > totalSeries)
				{
					return false;
				}
				// A smaller group is rounded down to a multiple: old 4 and new 3 gives 3 converted
				// series, and the remaining one is reset to Lines with order 1.
				if (numSeries <= oldNumSeries)
				{
					numSeries = oldNumSeries - oldNumSeries % numSeries;
				}
				else
				{
					// A larger group needs every series it covers to still hold the old gallery.
					int index = firstSeries;
					for (counter = 0; counter < numSeries; counter++)
					{
						if (fastChart.GetSeriesAttributes(index).Gallery != oldGallery)
						{
							return false;
						}
						index++;
					}
				}
				int current = firstSeries;
				for (counter = 0; counter < numSeries; counter++)
				{
					fastChart.GetSeriesAttributes(current).SetGalleryType(newGallery, galleryOrder, gt, gEx);
					current++;
				}
				for (; counter < oldNumSeries; counter++)
				{
					fastChart.GetSeriesAttributes(current).SetGalleryType(Gallery.Lines, 1, null, null);
					current++;
				}
			}
			else
			{
				attributes.SetGalleryType(newGallery, galleryOrder, gt, gEx);
			}

			// For a per-series change away from XY while X data exists, the chart-wide type is
			// re-activated under the counter guard.
			if (fixNumRows && fastChart.Data.X.HasData && (galleryProp & GalleryProp.XY) == 0 && (TypeProp & GalleryProp.XY) != 0)
			{
				m_inMonitorChange++;
				this.ActivateGalleryType(newGallery, galleryOrder, gt, gEx, false);
				m_inMonitorChange--;
			}

			// Scales are redrawn only when the horizontal state actually flips.
			bool wasHorizontal = Ambient.ScaleInfo.m_bHorizontal;
			Ambient.ScaleInfo.m_bHorizontal = this.ComputeHorizontal();
			if (wasHorizontal != Ambient.ScaleInfo.m_bHorizontal)
			{
				repaintFlags |= RepaintFlags.Scales;
			}
			if (!fixNumRows)
			{
				repaintFlags |= RepaintFlags.Legend;
			}
			// With stacking on, a change in the Stackable property between the old gallery and the
			// current type forces a manual redraw.
			if (series == -1 && m_attributes.stacked != Stacked.No &&
				(oldProp & GalleryProp.Stackable) != (GalleryType.GetProperties((int) newGallery) & GalleryProp.Stackable))
			{
				repaintFlags |= RepaintFlags.DrawManual;
			}
			Ambient.Repaint(repaintFlags);
			Ambient.ReloadLegendBox();
			return true;
		}

		public override string ToString()
		{
			return "Global Attributes";
		}

		/// <summary>
		/// m_galleryArray must already be allocated; GetGalleryType checks that before calling.
		/// </summary>
		internal IGalleryType GetStoredGalleryType(Gallery gallery)
		{
			return m_galleryArray[((int) gallery) - 1];
		}

		/// <summary>
		/// The explicit flag wins; otherwise only galleries with AlwaysHorz are horizontal, and
		/// only when MultiMask has no Gallery bit.
		/// </summary>
		internal bool ComputeHorizontal()
		{
			if (m_attributes.IsFlag(AttributesFlags.Horizontal))
				return true;
			if ((m_attributes.typeProp & GalleryProp.AlwaysHorz) == 0)
				return false;
			return !this.HasMultiFlag(MultiFlag.Gallery);
		}

		internal bool HasMultiFlag(MultiFlag multiFlag)
		{
			return (MultiMask & multiFlag) != 0;
		}

		/// <summary>
		/// The returned object is shared, so a later call changes the Series of any reference
		/// obtained earlier.
		/// </summary>
		internal SeriesAttributes GetSeriesAttributes(int series)
		{
			m_seriesAttributes.Series = series;
			return m_seriesAttributes;
		}

		/// <summary>
		/// Activates or deactivates the current extension type using the current gallery index;
		/// built-in types are left alone.
		/// </summary>
		internal void SetGalleryActivation(bool b)
		{
			if (GalleryTypeEx != null)
			{
				GalleryTypeEx.Activate(this.GalleryIndex, b, -1, fastChart);
			}
		}

		internal bool WarnOfGalleryChange
		{
			get
			{
				return this.m_warnOfGalleryChange;
			}
			set
			{
				this.m_warnOfGalleryChange = value;
			}
		}

		#region Properties

		#region Horizontal
		/// <summary>
		/// Specifies whether or not the chart to be presented in landscape mode
		/// </summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public bool Horizontal
		{
			get
			{
				return m_attributes.IsFlag(AttributesFlags.Horizontal);
			}
			set
			{
				// Scale info is updated right away, before the repaint is requested.
				if (Horizontal != value)
				{
					m_attributes.SetFlag(AttributesFlags.Horizontal, value);
					Ambient.ScaleInfo.m_bHorizontal = ComputeHorizontal();
					base.FlagChange(RepaintFlags.BarsLine | RepaintFlags.DrawValues | RepaintFlags.DrawVertValues | RepaintFlags.DrawManual | RepaintFlags.Scales | RepaintFlags.Legend);
				}
			}
		}

		#endregion Horizontal

		#region Stacked
		/// <summary>
		/// Specifies whether or not the chart to be presented in stacked mode
		/// </summary>
		[EldevexDescription("GlobalAttributes.Stacked")]
		[NotifyParentProperty(true)]
		[DefaultValue(Stacked.No)]
		public Stacked Stacked
		{
			get
			{
				return m_attributes.stacked;
			}
			set
			{
				// The value goes through SetAttribute, so the design-mode prompt and per-series
				// clearing also apply to stacking.
				if(m_attributes.stacked != value)
				{
					SetAttribute(AttributeCode.Stacked, value);
					this.FlagChange(RepaintFlags.DrawManual | RepaintFlags.BarsLine | RepaintFlags.DrawValues | RepaintFlags.DrawVertValues | RepaintFlags.Legend);
				}
			}
		}

		#endregion Stacked

		#region Gallery
		/// <summary>
		/// Determines the type of gallery that will be used to present the chart
		/// </summary>
		[EldevexDescription("GlobalAttributes.Gallery")]
		[NotifyParentProperty(true)]
		[RefreshProperties(RefreshProperties.All)]
		public Gallery Gallery
		{
			get
			{
				return m_attributes.gallery;
			}
			set
			{
				// SetAttribute stores the new value, which is then replaced by the old one so that
				// ApplySeriesGallery starts from the previous gallery and makes the switch itself;
				// a rejected switch leaves the old gallery.
				Gallery oldGallery = m_attributes.gallery;
				if (SetAttribute(AttributeCode.Gallery, value))
				{
					m_attributes.gallery = oldGallery;
					this.ApplySeriesGallery(this, value, false);
					if (Ambient.DesignMode)
					{
						fastChart.RandomData.Update();
					}
				}
			}
		}
		#endregion Gallery

		#region MultipleColors
		/// <summary>
		/// Determines whether or not the bars display each bar with a different color.
		/// </summary>
		[NotifyParentProperty(true)]
		[DefaultValue(false)]
		[EldevexDescription("GlobalAttributes.MultipleColors")]
		public bool MultipleColors
		{
			get
			{
				return m_attributes.IsFlag(AttributesFlags.EachBar);
			}
			set
			{
				// With no equality check, every assignment reloads the legend and repaints.
				m_attributes.SetFlag(AttributesFlags.EachBar, value);
				Ambient.ReloadLegendBox();
				this.FlagChange(RepaintFlags.Barsheight| RepaintFlags.BarsLine | RepaintFlags.DrawValues | RepaintFlags.DrawVertValues | RepaintFlags.Legend);
			}
		}
		#endregion MultipleColors

		#region PointLabelOrganizer

		/// <summary>
		/// Current object for advance point label organisation
		/// </summary>
		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public PointLabelOrganizer PointLabelOrganizer
		{
			// Created on first read and given the chart as its ambient.
			get
			{
				if (m_pointLabelOrganizer == null)
				{
					m_pointLabelOrganizer = new PointLabelOrganizer();
					AmbientUtils.SetAmbient(m_pointLabelOrganizer, fastChart);
				}
				return m_pointLabelOrganizer;
			}
		}

		#endregion PointLabelOrganizer

		#endregion Properties

		#region Useless Properties

		#region Text
		/// <summary>
		/// This and the following members only pass through to the base and are hidden from the
		/// designer and the property grid.
		/// </summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		public string Text
		{
			get
			{
				return base.Text;
			}
			set
			{
				base.Text = value;
			}
		}
		#endregion Text
		#region Color
		/// <summary>
		/// Area fill color
		/// </summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public Color Color
		{
			get
			{
				return base.Color;
			}
			set
			{
				base.Color = value;
			}
		}
		#endregion Color
		#region AlternateColor
		/// <summary>
		/// Area fill alternate color
		/// </summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public Color AlternateColor
		{
			get
			{
				return base.AlternateColor;
			}
			set
			{
				base.AlternateColor = value;
			}
		}
		#endregion AlternateColor
		#region Patterns
		/// <summary>
		/// Area fill style (e.g. hatches)
		/// </summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public HatchStyle Pattern
		{
			get
			{
				return base.Pattern;
			}
			set
			{
				base.Pattern = value;
			}
		}
		#endregion Pattern
		#region AxisX
		/// <summary>
		/// Chart.AxisX is used instead to prevent properties to be messed up if
		/// the user works with multiple charts at the same time
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		public AxisX AxisX
		{
			get
			{
				return base.AxisX;
			}
			set
			{
				base.AxisX = value;
			}
		}
		#endregion AxisX
		#region AxisY
		/// <summary>
		/// Chart.AxisY is used instead to prevent properties to be messed up if
		/// the user works with multiple charts at the same time
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		public AxisY AxisY
		{
			get
			{
				return base.AxisY;
			}
			set
			{
				base.AxisY = value;
			}
		}
		#endregion AxisY
		#region Pane
		/// <summary>
		/// Chart.Pane is used instead to prevent properties to be messed up if
		/// the user works with multiple charts at the same time
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		public Pane Pane
		{
			get
			{
				return base.Pane;
			}
			set
			{
				base.Pane = value;
			}
		}
		#endregion Pane
		#region Visible
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		public bool Visible
		{
			get
			{
				return base.Visible;
			}
			set
			{
				base.Visible = value;
			}
		}
		#endregion Visible

		#endregion Useless Properties

		#region ShouldSerialize methods
		/// <summary>
		/// Lines and every extension gallery above Gantt are left out of designer code.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public override bool ShouldSerializeGallery()
		{
			Gallery gallery = m_attributes.gallery;
			return gallery != Gallery.Lines && !(gallery > Gallery.Gantt);
		}
		/// <summary>
		/// These defaults match the ones Serialize passes: marker step 1, marker size 3, volume 75,
		/// Rectangle, Marble and Solid.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public override bool ShouldSerializeMarkerStep()
		{
			return m_attributes.markerStep != 1;
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		public override bool ShouldSerializeBarShape()
		{
			return m_attributes.barShape != BarShape.Rectangle;
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		public override bool ShouldSerializeMarkerShape()
		{
			return m_attributes.markerShape != MarkerShape.Marble;
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		public override bool ShouldSerializeMarkerSize()
		{
			return m_attributes.markerSize != 3;
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		public override bool ShouldSerializePattern()
		{
			// Any pattern other than -1 cast to HatchStyle is serialized.
			return m_attributes.pattern != (HatchStyle) (-1);
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		public override bool ShouldSerializeFillMode()
		{
			return m_attributes.fillMode != FillMode.Solid;
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		public override bool ShouldSerializeVolume()
		{
			return m_attributes.volume != 75;
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		public override bool ShouldSerializeAlternateColor()
		{
			// Empty colours count as unset and are not serialized.
			return !m_attributes.alternateColor.IsEmpty;
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		public override bool ShouldSerializeColor()
		{
			return !m_attributes.color.IsEmpty;
		}
		#endregion Should
	}
}
