/*
 * Clears or rebuilds chosen parts of the chart's state, turns a user-dragged pixel rectangle into
 * a zoom on every axis, and manages the frame's background and border adornments. ApplyUpdateFlags
 * is the central reset: each ChartRegion bit picks a part, and the ChartFlags.m bit in
 * internalFlags decides whether objects are disposed or rebuilt with defaults. Repaint requests
 * widen through MergeRepaintFlags before they join the pending updates kept in scaleInfo. Palette
 * names are filled once into a static array shared by all charts. The public properties for
 * gallery, antialiasing and extra styles end by invalidating the chart with their own RepaintFlags
 * masks.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Reflection;
using System.Windows.Forms;
using System.Resources;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;  
using System.Drawing;

using DravoTec.WinForms.Adornments;
using DravoTec.WinForms.Internal;

namespace DravoTec.WinForms
{
    /// <summary>
    /// Supports the charting infrastructure of DravoTec by leveraging a powerful Gallery structure.
    /// </summary>
    public partial class Chart : Control, IDeserializationCallback, 
        IFrameClient, IAdornmentHost, IContainerX, IDualData, IDataAmbient, IPaintDCHost, IPersistable, ISerializable, ISupportInitialize, IChartControl
	{
		#region Internal methods

		/// <summary>
		/// When the disposing bit is set, parts are released for good; otherwise some of them, such
		/// as border, background and commands, are rebuilt with defaults.
		/// </summary>
		private void ApplyUpdateFlags(ChartRegion region)
		{
			bool disposing = ((this.internalFlags & ChartFlags.m) != 0);
			
			// Raised here and lowered at the end so the frame skips layout while its members are
			// being torn down.
			if (this.frame != null) { this.frame.IgnoreLayout ++; }

			if ((region & ChartRegion.a) != 0)
			{
				// Both fields end up pointing to the same new DataValues instance.
				this.dataValues = this.displayedData = new DataValues(this);
			}

			if ((region & ChartRegion.g) != 0)
			{
				if (this.seriesAttributes != null)
				{
					((System.IDisposable) this.seriesAttributes).Dispose();
					this.seriesAttributes.Clear();
					this.seriesAttributes = null;
				}

				// Clearing series attributes also forces the point-attribute branch below, so a
				// region of g alone still clears pointAttributes; this must come before the o
				// test.
				region |= ChartRegion.o;

				if (this.globalAttributes != null) { this.globalAttributes.MultiMask = MultiFlag.None; }
			}

			if ((region & ChartRegion.o) != 0) 
			{
                if (this.pointAttributes != null) 
                {
                    ((System.IDisposable)this.pointAttributes).Dispose(); 
                    this.pointAttributes.Clear();
                    this.pointAttributes = null;
                }
			}

			if ((region & ChartRegion.d) != 0) 
			{
				if (this.conditionalAttributes != null) 
				{ 
					((System.IDisposable) this.conditionalAttributes).Dispose(); 
					this.conditionalAttributes.Clear(); 
					this.conditionalAttributes = null; 
				}
			}

			if ((region & ChartRegion.e) != 0)
			{
				this.panes.Clear(); this.axesX.Clear();
			}

			if ((region & (ChartRegion.b | ChartRegion.c)) != 0)
			{
				// For b or c, each axis gets one or both disposal calls in a single pass.
				Axis[] axes = this.GetAllAxes(true); 
				for (int i = 0; i < axes.Length; i++)
				{
					Axis axis = axes[i];
					if ((region & ChartRegion.b) != 0) { axis.DisposeCustomGridLines(); }
					if ((region & ChartRegion.c) != 0) { axis.DisposeSections(); }
				}
			}

			if ((region & ChartRegion.i) != 0)
			{
				if (this.titles != null)
				{
					((System.IDisposable) this.titles).Dispose();
					this.titles.Clear();
					this.titles = null;
				}
			}

			if ((region & ChartRegion.h) != 0)
			{
				if (this.seriesAttributes != null) { this.seriesAttributes.ClearText(); }

				Axis[] axes = this.GetAllAxes(true);
				for (int i = 0; i < axes.Length; i++)
				{
					axes[i].ClearLabels();
				}
			}

			if ((region & ChartRegion.k) != 0)
			{
				// These references are dropped without being disposed; only personalizeAttributes
				// is disposed, and only when disposing.
				this.mainToolBar = null; this.secondaryToolBar = null; this.dataGrid = null; this.legend = null;

				if (this.personalizeAttributes != null && disposing) { this.personalizeAttributes.Dispose(); }

				this.commandRouter = null;
				this.ResetFrame(disposing);
			}

			if ((region & ChartRegion.p) != 0)
			{
				// Runs after the k branch, so when both are set the defaults go onto the frame
				// left by ResetFrame.
				if (disposing)
				{
					ChartUtils.Dispose(this.Background); this.Background = null;
					ChartUtils.Dispose(this.Border); this.Border = null;
					ChartUtils.Dispose(this.adornment); this.adornment = null;
				}
				else
				{
					this.ApplyDefaultBorder();
					this.ApplyDefaultBackground();
				}
			}

			if ((region & ChartRegion.m) != 0)
			{
				if (this.commands != null) { this.commands.Dispose(); this.commands = null; }

				if (!disposing)
				{
					// If k was also set, the toolbars were already nulled above, so the new
					// commands are not assigned to them.
					this.UpdateCommands(false, false, false);
					if (this.mainToolBar != null) { ((IToolBar)this.mainToolBar).Commands = this.commands; }
					if (this.secondaryToolBar != null) { ((IToolBar)this.secondaryToolBar).Commands = this.commands; }
				}
			}

			if (this.extensionItems != null && (region & ChartRegion.l) != 0)
			{
				if (disposing)
				{
					// Items are copied out first because Detach empties or unhooks the collection,
					// yet each item still has to be disposed afterwards.
					object[] extensions = new object[this.extensionItems.Count]; 
					this.extensionItems.CopyTo(extensions, 0); 
					this.extensionItems.Detach(false); 
					for (int i = 0; i < extensions.Length; i++)
					{
						object item = extensions[i]; 
						System.IDisposable disposable = item as System.IDisposable;
						if (disposable != null) { disposable.Dispose(); }
					}
				}
				else
				{
					// Without disposing, items are only detached and are left alive.
					this.extensionItems.Detach(true);
				}
				this.extensionItems = null;
			}

			if ((region & ChartRegion.q) != 0)
			{
				if (disposing) { ChartUtils.Dispose(this.dataSourceSettings); }
				// The reference is cleared either way; disposal happens only when disposing.
				this.dataSourceSettings = null;
			}

			// Matches the increment at the start.
			if (this.frame != null) { this.frame.IgnoreLayout--; }
		}

		/// <summary>
		/// A UserZooming handler can set Handled to cancel the zoom before any axis changes.
		/// </summary>
		internal void ZoomRange(int x1, int y1, int x2, int y2)
		{
			UserZoomingEventArgs args = new UserZoomingEventArgs(x1, y1, x2, y2);
			OnUserZooming(args);
			if (args.Handled) { return; }

			// In horizontal mode screen x and y swap roles, then each pair is put in descending
			// order. For example, (10,20)-(50,80) becomes x1=80, x2=20, y1=50, y2=10. Vertical
			// mode sorts each pair ascending.
			if (this.scaleInfo.m_bHorizontal)
			{
				ChartUtils.Swap(ref x1, ref y1);
				ChartUtils.Swap(ref x2, ref y2);
				if (x1 < x2) { ChartUtils.Swap(ref x1, ref x2); }
				if (y1 < y2) { ChartUtils.Swap(ref y1, ref y2); }
			}
			else
			{
				if (x1 > x2) { ChartUtils.Swap(ref x1, ref x2); }
				if (y1 > y2) { ChartUtils.Swap(ref y1, ref y2); }
			}

			// The update bracket lets every axis change before one redraw; OnUserZoom fires only
			// after EndUpdate.
			BeginUpdate();
			Axis[] axes = this.GetAllAxes(true);
			for (int i = 0; i < axes.Length; i++)
			{
				Axis axis = axes[i];
				if (axis == null) { continue; }

				double min;
				double max;
				if (axis.YAxis)
				{
					// The min comes from y2 and the max from y1, reversing the pixel order on Y
					// axes.
					min = axis.PixelToValue(y2);
					max = axis.PixelToValue(y1);
				}
				else
				{
					min = axis.PixelToValue(x1);
					max = axis.PixelToValue(x2);
					// For category X axes that are not dates, the range is snapped inward to whole
					// values, so 2.3..7.8 becomes 3..7.
					if (!this.scaleInfo.m_bUseXData && !axis.LabelsFormat.IsDateTime)
					{
						min = GeometryMath.CeilingWithTolerance(min);
						max = GeometryMath.FloorWithTolerance(max);
					}
				}
				axis.Zoom(min, max);
			}
			EndUpdate();
			OnUserZoom(System.EventArgs.Empty);
		}

        internal ChartFlags InternalFlag { get { return this.internalFlags; }
            set
            {
                this.internalFlags = value;
            }
        }

		internal bool IgnoreBackground 
		{
			// Kept as the k bit of internalFlags rather than in its own field.
			get { return ((this.internalFlags & ChartFlags.k) != 0); } 
			set 
			{ 
				if (value) { this.internalFlags |= ChartFlags.k; }
				else { this.internalFlags &= ~ChartFlags.k; }
			}
		}

        internal void SetBackground(IAdornment background)
		{
			// frame must be non-null. Setting Host ties the adornment to this chart before the
			// invalidation repaints it.
			this.frame.Background = background; 

			if (background != null) 
			{ 
				background.Host = this; 
			}

			this.InvalidateChart((RepaintFlags)0x102020);
		}

        internal void SetBorder(IAdornment border)
		{
			this.frame.Border = border;

			if (border != null) 
			{
				border.Host = this; 
			}

			// A border change can affect whether double buffering is needed, so the style is
			// recomputed after each one.
			this.UpdateDoubleBufferStyle();
		}

		private void ApplyDefaultBackground()
        {
            this.SetBackground(new GradientBackground((GradientType)1));
        }

		private void ApplyDefaultBorder()
        {
            this.SetBorder(new ImageBorder(ImageBorderType.RoundedShadow));
        }

		/// <summary>
		/// Adds implied bits in a fixed order: 0x204000 adds 0x1000, 0x1000 adds 0x2F, and any bit
		/// in 0xCF adds 0x10. For example, 0x4000 grows to 0x5000, then 0x502F, then 0x503F. Bits
		/// are only ORed into pending updates and never cleared here.
		/// </summary>
		private void MergeRepaintFlags(ref RepaintFlags flags)
		{
			if (((int) flags & 0x2000000) != 0) 
			{ 
				// Attribute changes raise the event immediately, before the flags are widened.
				this.OnAttributesChanged(System.EventArgs.Empty);
			}

			if (((int) flags & 0x204000) != 0) 
			{
				flags = (RepaintFlags)((int) flags | 0x1000);
			}

			if (((int) flags & 0x1000) != 0)
			{
				flags = (RepaintFlags)((int) flags | 0x2F);
			}

			if (((int) flags & 0xCF) != 0) 
			{
				flags = (RepaintFlags)((int) flags | 0x10);
			}

			this.scaleInfo.m_pendingUpdates |= flags; 
		}

		private void InitializePalettes()
		{
			// Double-checked lock: the unlocked test skips locking once names are published, and
			// paletteNames is assigned only after sharedPaletteNames is fully filled, so other threads
			// never see a partial array.
			if (paletteNames == null) 
			{
				lock(typeof(Chart))
				{
					if (sharedPaletteNames == null)
					{
						// Ten slots are filled by six GetSubPalettes calls, each given an array of
						// target positions.
						sharedPaletteNames = new string[10];
						defaultPalette.GetSubPalettes("Default", sharedPaletteNames, new int[]{0});
						defaultPalette.GetSubPalettes("Schemes", sharedPaletteNames, new int[]{-1, 1, 6, 8});
						defaultPalette.GetSubPalettes("Schemes2", sharedPaletteNames, new int[]{-1, 2, 5});
						defaultPalette.GetSubPalettes("DravoTec6", sharedPaletteNames, new int[]{-1, -1, 4, 3});
						defaultPalette.GetSubPalettes("Schemes3", sharedPaletteNames, new int[]{7});
						defaultPalette.GetSubPalettes("HighContrast", sharedPaletteNames, new int[]{9});
					}

					paletteNames = sharedPaletteNames; 
				}
			}
		}

		internal bool HasMultiFlags() 
		{ 
			// globalAttributes must be non-null whenever seriesAttributes is set.
			return this.seriesAttributes != null && !(this.globalAttributes.MultiMask == MultiFlag.None); 
		}

		private void RefreshSeriesData()
        {
            // Skipped while the designer loads or while the chart serializes; otherwise random
            // data is generated if needed and the series attributes are synced to displayedData.
            // seriesAttributes must be non-null at that point.
            if (this.IsInitializingFromDesignerOutput != false)
            {
                return;
            }
            if (this.IsSerializing != false) { return; }
            ((IDataEx)this.dataValues).RandomIfNeeded(RandomFlags.None);
            this.seriesAttributes.SyncWithData(this.displayedData);
        }
		#endregion

		#region Public properties

		/// <summary>
		/// A flag controlling text antialiasing at run-time. When turned on (default), text will be antialiased 
		/// (provided that Chart Styles is set to allow it), otherwise text antialiasing will be disabled. 
		/// Font smoothing must be enabled in the display driver (Windows 95, 98, 98 SE, Windows ME, Windows 2000, Windows XP).
		/// </summary>
		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public bool Antialiasing
		{
			// True when any bit other than 0x08 is set. Setting false stores 8, or 0 under
			// NoTextSmoothing, and both read back as false; setting true stores 0x0B.
			get { return (((int)this.smoothFlags) & ~0x08) != 0; }
			set
			{
				this.smoothFlags = (DravoTec.WinForms.Internal.SmoothFlags)((!value
					? (this.HasChartStyle(ChartStyles.NoTextSmoothing)
						? 0 : 8) 
					: 0x0B));

				this.InvalidateChart((RepaintFlags)0x110020); 
			}
		}

        /// <summary>
        /// Holds some global chart attributes.
        /// </summary>
		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), RefreshProperties(RefreshProperties.All)]
		public Gallery Gallery
		{
			get { return this.globalAttributes.Gallery; }
			set { this.globalAttributes.Gallery = value; }
		}

        /// <summary>
        /// Provides convenient access to a number of chart properties including chart type, 3D rendering, etc.
        /// </summary>
		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Content), Category("Attributes"),EldevexDescription("Chart.GalleryAttributes"), TypeConverter(typeof(ExpandableObjectConverter)), Editor("DravoTec.Designer.ExternalEditor,DravoTec.Designer, Version=7.0.2755.19355", typeof(System.Drawing.Design.UITypeEditor))]
		public object GalleryAttributes
		{
			get { return this.globalAttributes.GalleryType; }
			set 
			{
				// A Gallery value is routed to the Gallery property. Values that are neither a
				// Gallery nor an IGalleryType are ignored.
				if (typeof(Gallery).IsInstanceOfType(value))
				{
					this.Gallery = (Gallery) value; return; 
				}

                IGalleryType galleryType = value as IGalleryType;
				if (galleryType == null) { return; }

				int index;
				int gallery = this.Extensions.GetBuiltInGallery(galleryType);
				// A built-in gallery always uses index 0; otherwise the extension items supply
				// both the gallery value and the index.
				if (gallery != 0)
				{
					index = 0;
				}
				else
				{
					gallery = this.extensionItems.GetGalleryValue(galleryType, out index);
				}

				// Warnings are switched off only for the duration of the activation and switched
				// back on afterwards.
				this.globalAttributes.WarnOfGalleryChange = false;
				this.globalAttributes.ActivateGalleryType((Gallery) gallery, index, galleryType, value as IGalleryTypeEx, false);
				this.globalAttributes.WarnOfGalleryChange = true;
				this.Repaint((RepaintFlags)0xF0000); 
				this.InvalidateChart((RepaintFlags)0x1F003F);

                if (IsDesignMode)
                {
                    // In design mode the placeholder data is regenerated to match the new gallery
                    // type.
                    this.RandomData.Update();
                }
			}
		}

		/// <summary>
		/// Holds some extra chart styles flags, usually ORed together.
		/// </summary>
		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public ChartStyles ExtraStyle
		{
			get { return this.chartStyles; }
			set
			{
				RepaintFlags flags = (RepaintFlags)0x30;

				ChartStyles previous = this.chartStyles;
				this.SetChartStyles(value);

                // Double buffering is reapplied when bit 2 or bit 1024 changes; the else-if keeps
                // it to one call even if both change.
                if (((int)this.chartStyles & 2) != ((int)previous & 2))
                {
                    this.ApplyDoubleBuffering();
                }
                else if (((int)this.chartStyles & 1024) != ((int)previous & 1024)) 
                {
                    this.ApplyDoubleBuffering();
                }

				this.InvalidateChart(flags);
			}
		}
        #endregion
    }
}
