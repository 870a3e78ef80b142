/*
 * Saves and loads a chart's settings through one IPersistBase, and serves as the adornment host
 * that draws its main title and shades its background. SerializeFile runs in both directions:
 * bSaving picks the direction, and each pb.Serialize call either writes a field or returns the
 * value read for it. A FileContents mask decides which sections take part. Layout and size
 * handling are suspended for the whole pass. After a load, OnDeserialization reconnects every
 * child object to the chart and repaints.
 */
using DravoTec.WinForms.Internal;
using System;
using System.Drawing;
using System.Runtime.Serialization;

namespace DravoTec.WinForms
{
	public partial class Chart : ISerializable, IDeserializationCallback, IFrameClient, IAdornmentHost, IPersistable
	{
		#region IAdornmentHost
		/// <summary>
		/// Only the Border element is handled, and other elements are ignored. For Border, info is
		/// either a plain Color or an ElementColor, and each is stored in ambientBackColor in its
		/// own way.
		/// </summary>
		void IAdornmentHost.SetElementInfo(AdornmentElement element, object info)
		{
			switch (element)
			{
				case AdornmentElement.Border:
					if (info is Color)
					{
						ambientBackColor.Set((Color)info);
					}
					else
					{
						ambientBackColor.Element = (ElementColor)info;
					}
					break;
			}
		}

		/// <summary>
		/// Only the Title element resolves to a title. With a graphics object the title is drawn
		/// and made selectable. With null graphics it is only marked hidden. In both cases it is
		/// then registered with the frame.
		/// </summary>
		void IAdornmentHost.DrawElement(IGraphicsEx gr, AdornmentElement element, ref Rectangle bounds)
		{
			Title t = GetElementTitle(element);
			if (t == null)
			{
				return;
			}
			if (gr != null)
			{
				SeriesPainter painter = new SeriesPainter(gr);
				t.Draw(painter, null, ref bounds, true, HighlightState.Normal);
				t.Flags |= AdornmentFlags2.Selectable;
			}
			else
			{
				t.Flags |= AdornmentFlags2.Hidden;
			}
			frame.AddObjectToShow(t);
		}

		/// <summary>
		/// Does nothing while frame is null. The edges argument is not used here.
		/// </summary>
		void IAdornmentHost.PaintBackground(ref PaintInfo pi, ref Rectangle bounds, DockBorder edges)
		{
			if (frame != null)
			{
				ChartUtils.ShadeBackground(ref pi, ref bounds, frame.Background, BackColor);
			}
		}

		IFrameAmbient IAdornmentHost.FrameAmbient
		{
			get
			{
				return this;
			}
		}
		#endregion IAdornmentHost

		/// <summary>
		/// Returns the primary title docked at the top, or null when there are no titles or the
		/// element is not Title.
		/// </summary>
		private Title GetElementTitle(AdornmentElement element)
		{
			if (titles == null)
			{
				return null;
			}
			if (element != AdornmentElement.Title)
			{
				return null;
			}
			return titles.GetTitle(DockArea.Top, AdornmentFlags2.Primary);
		}

		/// <summary>
		/// Called directly with a null sender at the end of a load in SerializeFile.
		/// globalAttributes is attached first so that ComputeHorizontal and the later steps see a
		/// chart-bound object.
		/// </summary>
		void IDeserializationCallback.OnDeserialization(object sender)
		{
			globalAttributes.AttachChart(this);
			scaleInfo.m_bHorizontal = globalAttributes.ComputeHorizontal();
			((IAmbient)this).ReloadLegendBox();
			AmbientUtils.SetAmbient(titles, this);
			AmbientUtils.SetAmbient(dataValues, this);
			AmbientUtils.SetAmbient(seriesAttributes, this);
			AmbientUtils.SetAmbient(pointAttributes, this);
			AmbientUtils.SetAmbient(printer, this);
			AmbientUtils.SetAmbient(conditionalAttributes, this);
			AmbientUtils.SetAmbient(panes, this);
			AmbientUtils.SetAmbient(axesX, this);
			AmbientUtils.SetAmbient(dataGrid, this);
			AmbientUtils.SetAmbient(legend, this);
			AmbientUtils.SetAmbient(mainToolBar, this);
			AmbientUtils.SetAmbient(secondaryToolBar, this);
			AmbientUtils.SetAmbient(margins, this);
			AmbientUtils.SetAmbient(attributes3D, this);
			SetAdornmentHost(adornment);
			SetAdornmentHost(frame.Border);
			SetAdornmentHost(frame.Background);
			if (dataSourceSettings != null)
			{
				dataSourceSettings.AttachChart(this);
			}
			// A nonzero CompactedBy means the data was saved compacted, so Compact is run again
			// with the same factor.
			if (dataValues.CompactedBy != 0d)
			{
				dataValues.Compact(dataValues.CompactedBy);
			}
			if (personalizeAttributes != null)
			{
				personalizeAttributes.AttachChart(this);
			}
			// Balances the DetachSizeHandler call in SerializeFile, then applies settings and
			// layout before conditional attributes are recalculated and the chart is invalidated.
			AttachSizeHandler();
			ApplyLoadedSettings();
			UpdateLayoutState();
			if (conditionalAttributes != null)
			{
				conditionalAttributes.Recalculate();
			}
			InvalidateChart((RepaintFlags)6230271);
		}

		/// <summary>
		/// Null items are skipped.
		/// </summary>
		private void SetAdornmentHost(IAdornment item)
		{
			if (item != null)
			{
				item.Host = this;
			}
		}

		#region ISerializable
		void IPersistable.Serialize(bool bSaving, IPersistBase pb)
		{
			SerializeFile(bSaving, pb);
		}

		private void SerializeFile(bool bSaving, IPersistBase pb)
		{
			// Starts at the current format version, 6. On save this value is written as "_Build".
			// On load it is replaced by the file's value, so a file with version 7 is rejected. In
			// compatibility mode the header is skipped and the value stays 6.
			int serializedFileVersion = 6;
			// Flag value 2 selects compatibility mode. In that mode the header (build, code page,
			// contents mask, internal flags), the license, the string table and the data section
			// are neither written nor read.
			bool compatibilityMode = ((int)pb.Flags & 2) != 0;

			// A failed start throws before any state has changed, so there is nothing to undo.
			if (!pb.Start(scaleInfo, "CFX7", 0))
			{
				throw new FormatException(GetMaskText("InvalidFileFormat"));
			}

			// IgnoreLayout works as a counter. It is decremented again at the end of the pass, or
			// just before the version error is thrown.
			frame.IgnoreLayout = frame.IgnoreLayout + 1;
			DetachSizeHandler();
			FileContents fileContents = (FileContents)pb.FileContents;
			if (!compatibilityMode)
			{
				pb.Serialize("_Build", ref serializedFileVersion, serializedFileVersion);
				// Undoes both suspensions before throwing, so the chart is left usable.
				if (serializedFileVersion > 6)
				{
					frame.IgnoreLayout = frame.IgnoreLayout - 1;
					AttachSizeHandler();
					throw new FormatException(GetMaskText("InvalidFileVersion"));
				}
				pb.Serialize("CodePage", ref updateDepth, 0);
				fileContents = (FileContents)pb.Serialize(null, fileContents, fileContents);
				if (bSaving)
				{
					// Before writing, the 0xE0 bits are cleared and ConfigLoaded is set, so the
					// saved flags never carry those three bits.
					internalFlags &= (ChartFlags)~0xE0;
					internalFlags |= ChartFlags.ConfigLoaded;
				}
				else
				{
					// On load the mask read from the file is copied back into pb.FileContents.
					pb.FileContents = (int)fileContents;
				}
				ChartFlags loadedFlags = (ChartFlags)pb.Serialize("InternalFlags", internalFlags, internalFlags);
				if (!bSaving)
				{
					// On load, the file's 0xE0 bits pass into pb.Flags. internalFlags then takes
					// its low 16 bits from the file and keeps bits 16–30 of its current value,
					// which leaves bit 31 clear.
					pb.Flags |= (PersFlags)((int)loadedFlags & 0xE0);
					internalFlags = (loadedFlags & (ChartFlags)0xFFFF) | (internalFlags & (ChartFlags)0x7FFF0000);
				}
			}
			// Set even in compatibility mode, so version checks further down, such as the one for
			// Zoom, still have a value.
			pb.FileVersion = serializedFileVersion;
			if ((fileContents & FileContents.License) != 0 && !compatibilityMode)
			{
				SerializeLicense(bSaving, pb);
			}
			// A section whose FileContents bit is clear is neither written nor read, so on load
			// the chart keeps its current values for it.
			if ((fileContents & FileContents.General) != 0)
			{
				smoothFlags = (SmoothFlags)pb.Serialize("Antialiasing", smoothFlags, (SmoothFlags)11);
				templateContents = (FileContents)pb.Serialize("TemplateMask", templateContents, FileContents.Template);
				margins = (Margins)pb.Serialize("Margins", margins, "Margins", (ObjFlags)128);
				attributes3D = (Attributes3D)pb.Serialize("View3D", attributes3D, "Attributes3D", 0);
				axesStyle = (AxesStyle)pb.Serialize("AxesStyle", axesStyle, AxesStyle.FlatFrame);
				SerializeChartStyles(bSaving, pb, compatibilityMode);
				pb.Serialize("ToolTipFormat", ref templateName);
				personalizeAttributes = (PersonalizeAttributes)pb.Serialize("Personalize", personalizeAttributes, "PersonalizeAttributes", 0);
				if (!compatibilityMode)
				{
					SerializeStringTable(bSaving, pb);
				}
				ambientCulture.Serialize("Culture", bSaving, pb);
				highlightAttributes = (HighlightAttributes)pb.Serialize("Highlight", highlightAttributes, "HighlightAttributes", (ObjFlags)256);
			}
			if ((fileContents & FileContents.ColorsAndStyles) != 0)
			{
				ambientBackColor.Serialize("BackColor", pb);
				ambientForeColor.Serialize("PlotAreaColor", pb);
				ambientBorderColor.Serialize("ForeColor", pb);
				pb.Serialize("PageColor", ref borderColor);
				adornment = (IAdornment)pb.Serialize("InsideBackObject", adornment, null, (ObjFlags)64);
			}
			if ((fileContents & FileContents.Fonts) != 0)
			{
				pb.Serialize("Font", ref chartFont);
			}
			if ((fileContents & FileContents.Data) != 0 && !compatibilityMode)
			{
				dataValues = (DataValues)pb.Serialize("Data", dataValues, "DataValues", 0);
				randomData = (RandomData)pb.Serialize("RandomData", randomData, "RandomData", 0);
				if (!bSaving)
				{
					// displayedData must point at the newly loaded data before the series collection
					// is synced to it below.
					displayedData = dataValues;
					if (randomData != null)
					{
						randomData.Attach(dataValues);
					}
				}
				// Runs on both save and load once the data section has been handled.
				scaleInfo.LoadData();
			}
			// Panes and X axes are serialized whatever the contents mask says.
			panes = (PaneCollection)pb.Serialize("Panes", panes, "PaneCollection", (ObjFlags)260);
			axesX = (AxisXCollection)pb.Serialize("AxesX", axesX, "AxisXCollection", (ObjFlags)260);
			// Requires file version 2 or later. A version-1 file carries no Zoom entry even when
			// the ScrollZoomInfo bit is set.
			if ((fileContents & FileContents.ScrollZoomInfo) != 0 && serializedFileVersion >= 2)
			{
				pb.Serialize("Zoom", ref dirtyFlag, false);
			}
			conditionalAttributes = (ConditionalAttributesCollection)pb.Serialize("ConditionalAttributes", conditionalAttributes, "ConditionalAttributesCollection", (ObjFlags)4);
			// Unless persistence flag bit 1 is set, global attributes are reset to their defaults
			// before "AllSeries" is read over them; a file without the General contents (a
			// data-only file) holds no gallery or looks to read, so the chart keeps its own.
			if (!bSaving && ((int)pb.Flags & 1) == 0 && (fileContents & FileContents.General) != 0)
			{
				ChartUtils.CheckObject(globalAttributes);
				globalAttributes.InitializeAttributes(this);
			}
			globalAttributes = (GlobalAttributes)pb.Serialize("AllSeries", globalAttributes, "GlobalAttributes", 0);
			if ((fileContents & FileContents.SeriesAttributes) != 0)
			{
				// On load with no existing collection, a new one is built and synced to
				// displayedData before it is passed to Serialize.
				if (!bSaving && seriesAttributes == null && pb.CanSerialize("series"))
				{
					seriesAttributes = new SeriesAttributesCollection(this);
					seriesAttributes.SyncWithData(displayedData);
				}
				seriesAttributes = (SeriesAttributesCollection)pb.Serialize("Series", seriesAttributes, "SeriesAttributesCollection", (ObjFlags)4);
			}
			if ((fileContents & FileContents.PerPointAttributes) != 0)
			{
				// While conditional attributes exist, per-point attributes are not serialized. On
				// load they are dropped, and on save the in-memory ones are simply not written.
				if (conditionalAttributes != null && conditionalAttributes.Count != 0)
				{
					if (!bSaving)
					{
						pointAttributes = null;
					}
				}
				else
				{
					if (!bSaving && pointAttributes == null && pb.CanSerialize("Points"))
					{
						pointAttributes = new PointAttributesCollection(this);
					}
					pointAttributes = (PointAttributesCollection)pb.Serialize("Points", pointAttributes, "PointAttributesCollection", (ObjFlags)4);
				}
			}
			if ((fileContents & FileContents.Titles) != 0)
			{
				titles = (TitleCollection)pb.Serialize("Titles", titles, "TitleCollection", (ObjFlags)4);
			}
			if ((fileContents & FileContents.ColorsAndStyles) != 0)
			{
				SerializePalette(bSaving, pb, compatibilityMode);
			}
			if ((fileContents & FileContents.PrinterInfo) != 0)
			{
				printer = (Printer)pb.Serialize("Printer", printer, "Printer", 0);
			}
			if ((fileContents & FileContents.Extensions) != 0)
			{
				// Whether extensions are reused comes from the ReuseExtensions bit of the same
				// mask.
				SerializeExtensions(bSaving, pb, (fileContents & FileContents.ReuseExtensions) != 0);
			}
			if ((fileContents & FileContents.DockableBars) != 0)
			{
				SerializeLayout(bSaving, pb, compatibilityMode);
			}
			if ((fileContents & FileContents.DataBind) != 0)
			{
				dataSourceSettings = (DataSourceSettings)pb.Serialize("DataSourceSettings", dataSourceSettings, "DataSourceSettings", 0);
			}
			// pb is disposed on both paths and must not be used after this point.
			frame.IgnoreLayout = frame.IgnoreLayout - 1;
			pb.Dispose();
			// Saving reattaches the size handler directly. Loading reattaches it through
			// OnDeserialization.
			if (bSaving)
			{
				AttachSizeHandler();
				return;
			}
			((IDeserializationCallback)this).OnDeserialization(null);
			// The scale is rebuilt when the file could not carry scale info, that is, in
			// compatibility mode or when the Scale bit is clear.
			if (compatibilityMode || (fileContents & FileContents.Scale) == 0)
			{
				InvalidateChart(RepaintFlags.Scale);
			}
		}

		/// <summary>
		/// Sets LayoutSuspended, turns off gallery activation and detaches the extension items.
		/// AttachSizeHandler undoes these in the reverse order.
		/// </summary>
		private void DetachSizeHandler()
		{
			internalFlags |= ChartFlags.LayoutSuspended;
			globalAttributes.SetGalleryActivation(false);
			if (extensionItems != null)
			{
				extensionItems.AttachChart(null);
			}
		}

		private void AttachSizeHandler()
		{
			internalFlags &= ~ChartFlags.LayoutSuspended;
			if (extensionItems != null)
			{
				extensionItems.AttachChart(this);
			}
			globalAttributes.SetGalleryActivation(true);
		}

		private void SerializeLicense(bool bSaving, IPersistBase pb)
		{
			// The key and flags come from licenseChecker and are serialized under empty entry
			// names.
			string licence = licenseChecker.LicenseKey;
			pb.Serialize("", ref licence);
			LicenseFlags l = licenseChecker.GetLicenseFlags();
			l = (LicenseFlags)pb.Serialize("", (Enum)l, (Enum)default(LicenseFlags));
		}

		private void SerializeChartStyles(bool bSaving, IPersistBase pb, bool compatibilityMode)
		{
			ChartStyles styles = chartStyles;

			// Compatibility mode stores each style as its own named entry for one bit. AllowDrag
			// maps to bit 1 of allowedChanges, and the rest map to bits of chartStyles. Each call
			// passes the running value in and gets the updated value back.
			if (compatibilityMode)
			{
				uint num = (uint)allowedChanges;
				num = ChartUtils.SerializeFlag(pb, "AllowDrag", num, 1u, false, true);
				allowedChanges = (AllowChanges)num;
				num = (uint)styles;
				num = ChartUtils.SerializeFlag(pb, "CrossHairs", num, 65536u, false, true);
				num = ChartUtils.SerializeFlag(pb, "ContextMenus", num, 262144u, true, true);
				num = ChartUtils.SerializeFlag(pb, "ToolTips", num, 131072u, true, true);
				num = ChartUtils.SerializeFlag(pb, "Monochrome", num, 512u, false, true);
				styles = (ChartStyles)num;
			}
			else
			{
				allowedChanges = (AllowChanges)pb.Serialize("AllowChanges", allowedChanges, AllowChanges.Default);
				styles = (ChartStyles)pb.Serialize("ExtraStyle", chartStyles, ChartStyles.Default);
			}
			// On load the styles are applied through SetChartStyles. On save nothing is changed.
			if (!bSaving)
			{
				SetChartStyles(styles);
			}
		}

		private void SerializeStringTable(bool bSaving, IPersistBase pb)
		{
			// A presence flag is written or read first. If it is false, no keys follow.
			bool hasStringTable = propertyBag != null;
			pb.Serialize("StringTable", ref hasStringTable, false);
			if (!hasStringTable)
			{
				return;
			}
			string key;
			string value;
			if (bSaving)
			{
				// Each pair is written as a "Key" entry followed by a "Value" entry. An empty key
				// then ends the list, so a bag {"A":"x"} is saved as A, x, "".
				foreach (string current in propertyBag.Keys)
				{
					key = current;
					pb.Serialize("Key", ref key);
					value = (string)propertyBag[current];
					pb.Serialize("Value", ref value);
				}
				key = string.Empty;
				pb.Serialize("Key", ref key);
				return;
			}
			value = string.Empty;
			key = string.Empty;
			// Reads pairs until a null or empty key turns up, and hands each pair to
			// SetMessageText.
			while (true)
			{
				pb.Serialize("Key", ref key);
				if (key == null || key.Length == 0)
				{
					return;
				}
				pb.Serialize("Value", ref value);
				SetMessageText(key, value);
			}
		}
		#endregion ISerializable
	}
}
