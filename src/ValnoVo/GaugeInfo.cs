/*
 * Connects a gauge control to the BaseInfo gadget framework. Incoming data is converted and
 * written into the gauge's main value, and then any handlers supplied by the data's own formatter
 * are called. Painting for preview, print and masks renders the gauge to an in-memory PNG and
 * draws that image. Mask painting uses a copy made by binary export and import, so the live gauge
 * is not altered. Each palette's position in paletteNames also indexes PaletteColors, which keeps
 * the background colour in step with the palette. Templates are exchanged as XML, and Style is
 * persisted under "Style" and reapplied through ConfigureGauge.
 */
using System;
using System.Collections.Generic;
using System.Drawing;

using DravoTec.WinForms.Gauge;
using DravoTec.WinForms.Gauge.Primitives;

using ValnoVo.Data;
	
namespace ValnoVo
{
	#region GaugeInfo
	
	internal partial class GaugeInfo: BaseInfo, IPathResolver
	{
		#region color array
		/// <summary>
		/// Built on first access and reused after that. Entry i is the background for the palette
		/// at paletteNames[i], because ApplyPaletteByIndex and ApplyDefaultPalette pass that same
		/// index to SetBackColor.
		/// </summary>
		internal static Color[] PaletteColors
		{
			get
			{
				if( paletteColors == null )
				{
					paletteColors = new Color[ ] 
					{
						Color.FromArgb( 255, 255, 255),
						Color.FromArgb( 31, 31, 31 ),
						Color.FromArgb( 226, 222, 214 ),
						Color.FromArgb( 235, 235, 202 ),
						Color.FromArgb( 117, 136, 221 ),
						Color.FromArgb( 198, 208, 218 ),
						Color.FromArgb( 255, 251, 231 ),
						Color.FromArgb( 247, 247, 222 ),
						Color.FromArgb( 235, 253, 222 ),
						Color.FromArgb( 250, 250, 210 ),
						Color.FromArgb( 255, 251, 214 ),
						Color.FromArgb( 255, 247, 231 ),					
						Color.FromArgb( 255, 255, 255 ),
						Color.FromArgb( 240, 240, 240 ),
						Color.FromArgb( 255, 255, 255 ),
						Color.FromArgb( 255, 247, 231 ),
						Color.FromArgb( 215, 223, 239 ),
						Color.FromArgb( 231, 231, 255 ),
						Color.FromArgb( 238, 238, 238 ),
						Color.FromArgb( 238, 238, 238 ),
						Color.FromArgb( 238, 238, 238 ),
						Color.FromArgb( 255, 255, 255 ),
						Color.FromArgb( 227, 234, 235 ),
						Color.FromArgb( 255, 255, 255 ),
						Color.FromArgb( 255, 255, 255 )
					};				
				}
				return paletteColors;
			}
		}
		
		#endregion
		
		public GaugeInfo( GlobalInfo globalInfo, IDataSource dataSource ) : base( globalInfo, dataSource )
		{
			// The license key is applied before any gauge work that follows.
			ChartLicense.ApplyLicenseKey();
		}
		
		public GaugeInfo( GlobalInfo globalInfo, IDataSource dataSource, string type ) : this( globalInfo, dataSource )
		{
			// Only the type is recorded here; the string goes through the same ParseGaugeType used
			// for template names.
			gaugeType = ParseGaugeType( type );
		}
		
		public BaseGauge Gauge
		{
			get
			{
				return this.gauge;
			}
		}

		#region reading data
		
		public override void ReadData( object data, NamedValueList values, ChartParts parts )
		{
			// With no binding, or with a disabled one, the data is pushed directly through
			// AddData. Any binding that exists is still browsed afterwards, even when it is
			// disabled.
			IDataSourceBinding binding = this.m_dataSource as IDataSourceBinding;

			if( binding == null || !binding.IsEnabled )
			{
				this.AddData( data );
			}				
			
			if( binding != null )
			{
				binding.Browse( this, this.gauge );
			}
		}

		internal void UpdateValue( object dataToAdd, bool updateReadTime )
		{			    
			// The read time is stamped before the null check, so a null value still counts as a
			// read.
			if( updateReadTime )
			{
				this.m_lastReadData = DateTime.Now;
			}
			
		    if( dataToAdd == null ) return;
		    
			try
			{
			    this.SetGaugeValue( dataToAdd );
			}
			catch( FormatException )
			{
			    if (m_dataInfo != null)
			    {
                    m_dataInfo.SetLabel(true, string.Format(Resources.CannotConvertToNumber, dataToAdd.ToString()));
                }
			}
			catch( InvalidCastException )   // some bool or DateTime column, for instance
			{
			    if (m_dataInfo != null)
			    {
                    m_dataInfo.SetLabel(true, string.Format(Resources.CannotConvertToNumber, dataToAdd.ToString()));
                }
			}
		}
		
		#endregion
		
		#region gauge value
		
		internal object GetGaugeValue()
		{
			object value = null;
			
			// Returns null for gauge kinds not listed. DigitalPanel yields its raw object Value,
			// while the other gauges yield a double.
			if( this.gauge is RadialGauge )
			{	
				value = ((RadialGauge) this.gauge).MainValue;
			}
			else if( this.gauge is VerticalGauge )
			{
				value = ((VerticalGauge) this.gauge).MainValue;
			}
			else if( this.gauge is DigitalPanel )
			{
				value = ((DigitalPanel) this.gauge).Value;
			}
			else if( this.gauge is HorizontalGauge )
			{
				value = ((HorizontalGauge) this.gauge).MainValue;				
			}	
			
			return value;	
		}
		
		internal void SetGaugeValue( object value )
		{
			if( this.gauge is RadialGauge )
			{
				((RadialGauge) this.gauge).MainValue = Convert.ToDouble( value );
			}
			else if( this.gauge is VerticalGauge )
			{
				((VerticalGauge) this.gauge).MainValue = Convert.ToDouble( value );
			}
			else if( this.gauge is DigitalPanel )
			{
				((DigitalPanel) this.gauge).Value = value;
			}
			else if( this.gauge is HorizontalGauge )
			{
				((HorizontalGauge) this.gauge).MainValue = Convert.ToDouble( value );				
			}
		}
		
		private object ConvertValue( object value )
		{
			return GetValueObject( value );
		}					
		
		#endregion
		
		#region internal add data
		
		public override void AddData( object dataToAdd )
		{
			// The unconverted object is kept because NotifyDataChanged tests it for provider
			// interfaces, which the value returned by GetValueObject may not implement.
			object saveData = dataToAdd;
			
			dataToAdd = this.ConvertValue( dataToAdd );
			
			// Passes false, so direct additions do not update the last read time.
			this.UpdateValue( dataToAdd, false );
			
			this.NotifyDataChanged( saveData );
		}
		
		internal void NotifyDataChanged( object dataToAdd )
		{			    
			// Handlers run only when the data implements both IDataProvider and
			// IChartPointFormatter. The formatter fills the list, and if the list stays empty
			// nothing is raised.
			DravoTec.WinForms.Internal.IDataProvider provider = dataToAdd as DravoTec.WinForms.Internal.IDataProvider; 

			if ( provider == null )
				return;

			IChartPointFormatter formatter = provider as IChartPointFormatter;

			if( formatter == null ) return;
		
			List<ItemChangedHandler> handlers = new List<ItemChangedHandler>();
			
			formatter.Format( null, handlers );
		
			if( handlers.Count == 0 ) return;
			
			ChartPointArgs e = new ChartPointArgs( 
				null, 
				provider );

			// Each handler receives this object as sender and the provider's Current as the event
			// value.
			e.Value = provider.Current;

			foreach( ItemChangedHandler handler in handlers )
			{
				handler( this, e );
			}				
		}
		
		#endregion
		
		#region draw in graphics (preview, print, image export)
		
		public override void PaintToGraphics( Graphics metaGraphics, Rectangle gadgetBounds, bool preview, bool bypassTransparency )
		{			
            // Non-radial gauges lose 10 pixels of height here; for example, 200x120 bounds become
            // 200x110. Rectangle is a struct, so the caller's bounds are unchanged.
            if( bypassTransparency && this.gaugeType != GaugeType.Radial )
            {
                gadgetBounds.Height -= 10;
            }
            
            PaintGauge( this.gauge, metaGraphics, gadgetBounds, preview );
		}
		
        // this sets the size of the gauge prior to drawing it so it is not beyond the boundaries
		private static void PaintGauge( BaseGauge tempGauge, Graphics metaGraphics, Rectangle gadgetBounds, bool preview )
		{
			// set the gauge size to be the same as ours
			if( tempGauge.Size != gadgetBounds.Size)
			{
				// This resizes the gauge passed in and does not restore it, so the live gauge
				// keeps the painted size.
				tempGauge.Size = gadgetBounds.Size;
			}
			
			System.IO.MemoryStream renderedStream = new System.IO.MemoryStream();
			
			tempGauge.Export( System.Drawing.Imaging.ImageFormat.Png, renderedStream );
			
			// The stream must be rewound after Export, or Image.FromStream would start reading at
			// its end.
			renderedStream.Position = 0;
			
			Image image = Image.FromStream( renderedStream );
			
			// Drawn at its natural pixel size at the bounds' location, which matches the gauge
			// size set above.
			metaGraphics.DrawImageUnscaled( image, gadgetBounds.Location );
			
			image.Dispose();
			
			renderedStream.Dispose();
		}
		
		public override void ExportImage( bool bmp, string filename, Size size )
		{
			// Resizes the live gauge permanently. Any export that is not BMP is written as WMF.
			gauge.Size = size;
            gauge.Export( bmp ? System.Drawing.Imaging.ImageFormat.Bmp : System.Drawing.Imaging.ImageFormat.Wmf, filename );
		}
		
		#endregion
		
		public override string Identifier
		{
			get
			{
				return this.gaugeType.ToString();
			}
		}
		
		#region Transparency
		
        public override void ForceTransparency()
        {
            this.m_control.BackColor = Color.Transparent;
        }

		private Color savedBackColor = Color.Empty;
		
		/// <summary>
		/// Only in floating mode, and only for a non-empty colour different from the current one,
		/// is the old back colour saved and replaced. The method returns true in every case.
		/// </summary>
		public override bool SupportsTransparency( Color newValue )
		{
			if( this.m_globalInfo.Floating && !newValue.IsEmpty && this.m_control.BackColor != newValue )
			{
				this.savedBackColor = this.m_control.BackColor;
				this.m_control.BackColor = newValue;
			}
            return true;
        }
	
		public override void ResetTransparency()
		{
			if( this.m_control == null )
				return;
			
			// A saved colour is restored and then cleared. When nothing was saved, the background
			// is recomputed from the gauge's palette instead.
			if( this.savedBackColor != Color.Empty )
			{
				this.m_control.BackColor = this.savedBackColor;
				this.savedBackColor = Color.Empty;
			}
			else
			{
				ApplyDefaultPalette( this.gauge );						
			}
		}
		
		#endregion
		
		#region serialization		
				
		protected override void SerializeCore( bool forceGeneration, IPersistWrapper wrapper, bool regenLinkedZoom, DataItem item, SerializeFlags flags )
		{
		    // The style index is written before the base data under "Style", with 0 as its
		    // default.
		    wrapper.Serialize( "Style", ref chartIndex, 0 );
			base.SerializeCore( forceGeneration, wrapper, regenLinkedZoom, item, flags );
		}
	
		#endregion
		
		#region Export/Import Template
		
        protected override void ExportTemplateCore( System.IO.Stream stream, SerializeFlags flags )
		{
		    this.gauge.Export( FileFormat.Xml, stream );
		}
		
		public bool TryGetGaugeType( string fileName, ref GaugeType type )
		{
			// Returns false and leaves type untouched when the template carries no type name.
			string sType = BaseInfo.GetTypeFromTemplate( fileName, m_dataInfo );
			
			if( sType == null )
				return false;
			
			type = ParseGaugeType( sType );
			
			return true;
		}
		
		public static bool TryGetGaugeType( System.IO.Stream stream, ref GaugeType type )
		{
			string sType = BaseInfo.GetTypeFromTemplate( stream );
			
			if( sType == null )
				return false;
			
			type = ParseGaugeType( sType );
			
			return true;		  

		}

        protected override void ImportTemplateCore( System.IO.Stream stream, SerializeFlags flags  )		
		{
			// Only with the IsBitmap flag is the template's type compared with the current one. On
			// a mismatch, the control returned by SetGaugeType replaces the old gauge, and it must
			// exist before the XML is loaded.
			if( (flags & SerializeFlags.IsBitmap) != 0 )
			{
				GaugeType type = this.gaugeType;
				
				if( TryGetGaugeType( stream, ref type ) && type != this.gaugeType )
				{
					BaseGauge oldGauge = this.gauge;
					ValnoVo.GlobalInfo.ReplaceControl( oldGauge, this.SetGaugeType( type ) );
				}
			}
			
			try
			{
				this.gauge.Import( FileFormat.Xml, stream );
			}
			catch( System.InvalidOperationException ex )
			{
			    // That exact library message is replaced by a localized one; every other
			    // InvalidOperationException is rethrown unchanged.
			    if (ex.Message == "Error when importing the gauge")
                {
                    throw new Exception(Resources.ErrorImportingGauge);
                }
                else
                {
                    throw;
                }
			}
		    
		    // Imported XML can change the palette, so the matching background is reapplied
		    // afterwards.
		    ApplyDefaultPalette( this.gauge );
		}
		
		#endregion
        
        #region palettes
        
        #region set palette
        
        private void ApplyPalette( string name )
        {
            ApplyPaletteByName( this.gauge, name );
        }
        
        // sets the palette of the gauge
        // updates the background accordingly 
        internal static void ApplyPaletteByName( BaseGauge target, string name )
        {
            // The palette is set from its name, and its background is then looked up through
            // FindPaletteIndex.
            target.Palette = (Palette) name;
            
            ApplyDefaultPalette( target );
        }		
		
		internal static void ApplyPaletteByIndex( BaseGauge target, int index )
		{
            // An index outside paletteNames throws here. SetBackColor silently ignores indexes
            // beyond PaletteColors.
            target.Palette = (Palette) paletteNames[index];
            
            SetBackColor( target, index );
        }
        
        internal static void ApplyDefaultPalette( BaseGauge target )
        {
            SetBackColor( target, FindPaletteIndex( target ) );
		}
		
		internal static void SetBackColor( BaseGauge target, int background )
		{
            // A transparent gauge keeps its transparency, and -1 (an unknown palette) leaves the
            // colour as it is.
            if( target.BackColor != Color.Transparent && 
                background >= 0 &&
                background < GaugeInfo.PaletteColors.Length )
            {
                target.BackColor = GaugeInfo.PaletteColors[ background ];
            }
		}
        
        #endregion
        
        #region get palette info
        
        // finds the index of the gauge's palette in the palette names
        internal static int FindPaletteIndex( BaseGauge target )
        {
            String paletteName = target.Palette.Name;
            
            for( int i=0; i<paletteNames.Length; i++ )
            {
                // The comparison ignores case and the first match wins; -1 means no name matched.
                if( String.Compare( paletteName, paletteNames[i], true ) == 0 )
                    return i;
            }
            
            return -1;
        }
        #endregion
        #endregion
        
		#region initial setting functions
		
		public override void Init( bool templateUsed, string filename )
		{
			if( templateUsed )
			{
			    // The file name is parsed as a gauge type. A new gauge of that type with style 0
			    // is built, exported to binary and imported into the live gauge, copying its
			    // defaults, and the temporary gauge is then disposed.
			    BaseGauge gauge = CreateGauge( ParseGaugeType( filename ), 0 );
			    
		        System.IO.MemoryStream stream = new System.IO.MemoryStream();			

				gauge.Export( DravoTec.WinForms.Gauge.FileFormat.Binary, stream );
		
				stream.Position = 0;
				
			    this.gauge.Import( FileFormat.Binary, stream );
			    
			    stream.Dispose();
			    gauge.Dispose();
			}
			else
		    {				
				// Setting Style to 0 goes through the setter, which also runs ConfigureGauge.
				this.ApplyPalette( "BlackForest" );
				this.Style = 0;
			}
			
		}
		
		#endregion
		
		#region Customize gauge.
		
		public override IToolbarState CreateCustomizer( bool customizing )
		{
			// Each call returns a new controller bound to the live gauge.
			return new GaugeStyleController( this.gauge );
		}
		#endregion
		
		
		#region Overrides from BaseInfo
		
		public override bool TransparentInSidebar
		{
			get
			{
				return true;
			}
		}
		
		public override bool ChangeMask
		{
			get
			{
				return false;
			}
		}
		
		public override bool Dirty
		{
			get
			{
				return this.isModified;
			}
			set
			{
				this.isModified = value;
			}
		}
		
        public override int Style
        {
    	    get
    	    {
                return this.chartIndex;
    	    }
    	    set
    	    {
                // The gauge is reconfigured on every set, even when the value is unchanged.
                this.chartIndex = value;
                ConfigureGauge( this.gauge, this.gaugeType, value, false );
			}
		}

		public override void PaintForMask( Graphics memoryGraphics, Rectangle anImageRectangle, System.Windows.Forms.Control tempControl, Color originalBackColor, bool preview )
		{			
            // Trims non-radial gauges by 10 pixels, as PaintToGraphics does with
            // bypassTransparency.
            if( preview && this.gaugeType != GaugeType.Radial )
            {
                anImageRectangle.Height -= 10;
            }

            // tempControl must be a BaseGauge, normally the one created by PrepareForPaintMask, or
            // this cast throws.
            BaseGauge gauge = (BaseGauge) tempControl;
            
            PaintGauge( gauge, memoryGraphics, anImageRectangle, true );
		}
		
		public override Cookie PrepareForPaintMask( Rectangle anImageRectangle, out System.Windows.Forms.Control neededControl )
		{	
			// The copy is made with style -1 and filled through a binary export and import of the
			// live gauge, so mask changes never reach the live gauge.
			BaseGauge tempGauge = CreateGauge( this.gaugeType, -1 );
				
			System.IO.MemoryStream stream = new System.IO.MemoryStream();			

			this.gauge.Export( DravoTec.WinForms.Gauge.FileFormat.Binary, stream );
	
			stream.Position = 0;
			
			tempGauge.Import( FileFormat.Binary, stream );
			
			// When the border is visible, the main scale is hidden or the digital text is blanked,
			// leaving mostly the outline shape for the mask.
			tempGauge.BackColor = Color.Transparent;
		
			switch( this.gaugeType )
		    {
			    case GaugeType.Radial:
			        RadialGauge radial = (RadialGauge) tempGauge;
			        
			        if( radial.Border.Visible )
			        {
		    		    radial.MainScale.Visible = false;
					}
				break;
				
			    case GaugeType.Digital:
			        DigitalPanel digital = (DigitalPanel) tempGauge;
			        
			        if( digital.Border.Visible )
			        {
				        digital.Value = "";
					}
			    break;
		        	
		        case GaugeType.Vertical:
		    		VerticalGauge vertical = (VerticalGauge) tempGauge;
		    		
		    		if( vertical.Border.Visible )
			        {
				        vertical.MainScale.Visible = false;
					}
						
			    break;
		        	
		        case GaugeType.Horizontal:
            		HorizontalGauge horizontal = (HorizontalGauge) tempGauge;
            		
            		if( horizontal.Border.Visible )
			        {
					    horizontal.MainScale.Visible = false;
					}
			    break;
		    }
		    
            // Titles are removed from the copy.
            tempGauge.Titles.Clear();
			
			foreach( BaseImage image in this.gauge.Images )
			{	
				// Only images positioned Inside and backed by a bitmap are handled. Each one is
				// cloned so the original is not tinted, its opaque pixels are tinted black, and
				// the copy is added with the same layout, size and visibility.
				if( image.VerticalPosition == AnnotationVerticalPosition.Inside )
				{
					BitmapImage bitmapImage = image as BitmapImage;
					
					if( bitmapImage != null )
					{
					BitmapImage newImage = new BitmapImage();
					
					newImage.Angle = bitmapImage.Angle;
					
					Bitmap mapAsBmp = (Bitmap) bitmapImage.Image.Clone();
					AppHelpers.TintOpaquePixels(mapAsBmp, System.Drawing.Color.Black);
					newImage.Image = mapAsBmp;

					newImage.Layout.Alignment = bitmapImage.Layout.Alignment;
					newImage.Layout.AnchorPoint = bitmapImage.Layout.AnchorPoint;
					newImage.Layout.Target = bitmapImage.Layout.Target;
					
					newImage.Size = bitmapImage.Size;
					newImage.SizeMode = bitmapImage.SizeMode;
					newImage.VerticalPosition = bitmapImage.VerticalPosition;
					newImage.Visible = bitmapImage.Visible;

					tempGauge.Images.Add( newImage );
					}
				}			
			}
			
			neededControl = tempGauge;
			
			Cookie cookie = default( Cookie );
			// The caller receives the copied gauge through neededControl, together with a cookie
			// whose Value is 40.
			cookie.Value = 40;
			
			stream.Dispose();
						
			return cookie;
		}
		#endregion
		
	}
	
	#endregion
}
