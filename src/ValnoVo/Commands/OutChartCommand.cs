using System;
using System.Collections;
using System.Collections.Specialized;
using System.Diagnostics;
using System.Drawing;
using System.Management.Automation;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using System.ComponentModel;
using System.ComponentModel.Design;
using DravoTec.WinForms;
using DravoTec.WinForms.Adornments;
using DravoTec.WinForms.Galleries;
using ValnoVo.Data;

namespace ValnoVo.Commands {
	/// <summary>
	/// Represents the Out-Chart command.
	/// </summary>
	[Cmdlet( "Out", "Chart" )]
	public partial class OutChartCommand : BaseCommand, IDisposable {
		/// <summary>
		/// Constructor used to create an object based on the command type.
		/// </summary>
		public OutChartCommand()
			: base( true ) {

			m_chartInfo = new ChartInfo( gi, ps );
			m_chartInfo.AmbientHost = this;
			m_chartInfo.m_smartDefaults = true;

			gi.m_currBaseInfo = m_chartInfo;
			SetInfo( m_chartInfo );

			Prefixes = new string[] { "Condition", "Statistical", "Title" };
		}

		/////////////////////////////////////////////////////////////////////////
		/// <summary>
		/// Releases unmanaged and - optionally - managed resources
		/// </summary>
		///
		/// <param name="isDisposing">
		/// true if currently disposing; otherwise, false.
		/// </param>
		/////////////////////////////////////////////////////////////////////////
		protected override void Dispose( bool isDisposing ) {
			base.Dispose( isDisposing );
		}

		/////////////////////////////////////////////////////////////////////////
		/// <summary>
		/// Validate the parameter value
		/// </summary>
		///
		/// <param name="obj">
		/// An object specifying the value to validate.
		/// </param>
		///
		/// <param name="byValue">
		/// Flag passed on when a calculated field is added.
		/// </param>
		///
		/// <returns>
		/// If obj is a string value it is returned, otherwise this function returns
		/// the name of the calculated field added for a ScriptBlock or a
		/// Hashtable.
		/// </returns>
		/////////////////////////////////////////////////////////////////////////
		private string ValidateParameter( object obj, bool byValue ) {
			string returnVal;

			// if the parameter is a string, then it is a field
			string field = obj as string;
			if ( field != null ) {
				return field;
			}

			// if the parameter is ScriptBlock, then it is crazy, but to be allowed...
			ScriptBlock sb = obj as ScriptBlock;
			if ( sb != null ) {
				returnVal = sb.ToString();
				ps.AddField( returnVal, sb, byValue );
				return returnVal;
			}

			// if the parameter is Hashtable then split it into Name and Expression
			Hashtable ht = obj as Hashtable;
			if ( ht != null ) {
				try {
					// A missing "Name" or "Expression" key, or an Expression that is not a
					// ScriptBlock, throws here and is reported as an invalid hash value.
					string name = ht["Name"].ToString();
					ScriptBlock exp = (ScriptBlock)ht["Expression"];
					ps.AddField( name, exp, byValue );
					return name;
				}
				catch {
					AddMessage( true, Resources.InvalidHashValue );
					return null;
				}
			}

			// all else fails...
			AddMessage( true, string.Format( Resources.InvalidChartValue, obj.ToString() ) );
			return null;
		}

		#region - Command Parameters -

		/// <summary>
		/// Gets or sets the value fields.
		/// </summary>
		[Parameter()]
		public object[] Values {
			get { return bi.m_valueFields; }
			set {
				StringCollection valueFields = new StringCollection();
				// Entries ValidateParameter rejects are dropped after it reports the error; if
				// none are valid, the previous value fields are kept rather than cleared.
				for ( int i = 0; i < value.Length; i++ ) {
					string field = ValidateParameter( value[i], true );
					if ( field != null ) {
						valueFields.Add( field );
					}
				}

				if ( valueFields.Count > 0 ) {
					string[] values = new string[valueFields.Count];
					valueFields.CopyTo( values, 0 );
					bi.m_valueFields = values;
				}
			}
		}

		/// <summary>
		/// Gets or sets the optional value fields to get new value from.
		/// </summary>
		[Parameter()]
		public object[] FromValues {
			get { return bi.m_fromFields; }
			set {
				StringCollection fromFields = new StringCollection();
				for ( int i = 0; i < value.Length; i++ ) {
					string field = ValidateParameter( value[i], true );
					if ( field != null ) {
						fromFields.Add( field );
					}
				}

				if ( fromFields.Count > 0 ) {
					string[] fields = new string[fromFields.Count];
					fromFields.CopyTo( fields, 0 );
					bi.m_fromFields = fields;
				}
			}
		}

		/// <summary>
		/// Gets or sets the x-value fields.
		/// </summary>
		[Parameter()]
		public string[] XValues {
			get { return bi.m_xvalueFields; }
			set { bi.m_xvalueFields = value; }
		}

		/// <summary>
		/// Gets or sets the label for values.
		/// </summary>
		[Parameter()]
		public object Label {
			get { return bi.m_labelField; }
			set {
				string field = ValidateParameter( value, false );
				if ( field != null ) {
					bi.m_labelField = field;
				}
			}
		}

		/// <summary>
		/// Gets or sets the label for the entire data series.
		/// </summary>
		[Parameter()]
		public string KeyLabel {
			get { return bi.m_keyLabelField; }
			set { bi.m_keyLabelField = value; }
		}

		/// <summary>
		/// Gets or sets the tooltip data.
		/// </summary>
		[Parameter()]
		public string[] ToolTipFields {
			get { return bi.m_tipFields; }
			set { bi.m_tipFields = value; }
		}

		/// <summary>
		/// Gets or sets condition dataItem to use in expressions.
		/// </summary>
		[Parameter()]
		public ScriptBlock Condition {
			get { return ps.Expression; }
			set { ps.Expression = value; }
		}

		/// <summary>
		/// Gets or sets the RowHeadings (Statistical Chart specific)
		/// </summary>
		[Parameter()]
		public string[] RowHeadings {
			get { return bi.m_rowHeadingFields; }
			set { bi.m_rowHeadingFields = value; }
		}

		/// <summary>
		/// Gets or sets the ColHeadings (Statistical Chart specific)
		/// </summary>
		[Parameter()]
		public string[] ColHeadings {
			get { return bi.m_colHeadingFields; }
			set { bi.m_colHeadingFields = value; }
		}

		/// <summary>
		/// Gets or sets whether statistical analysis is added to the chart.
		/// </summary>
		[Parameter()]
		public SwitchParameter Statistical {
			get { return m_doStatisitcal; }
			set { m_doStatisitcal = value; }
		}

		/// <summary>
		/// Disable smart default settings.
		/// </summary>
		[Parameter()]
		public SmartSettings DisableAuto {
			get { return SmartSettings.None; }
			// Each value clears its flags from the enabled smart settings; the getter always
			// returns None, so the property cannot be read back.
			set { m_chartInfo.m_supportedOptions &= ~value; }
		}

		/// <summary>
		/// Gets or sets the title.
		/// </summary>
		[Parameter()]
		public object Title {
			get { return m_titleObj; }
			set { m_titleObj = value; }
		}

		/// <summary>
		/// Gets or sets the data object.
		/// </summary>
		[Parameter()]
		public string DataObject {
			get { return ps.DataObject; }
			set {
				ps.DataObject = value;
				// Setting a data object also turns on script block support for this command.
				SupportsScriptBlocks = true;
			}
		}
		#endregion

		#region - Settings Logic -

		private static string DefaultTemplateName {
			get { return "DefaultChart.pgt"; }
		}

		private static void SettingsRefresh( bool full ) {
			string dir = Environment.GetFolderPath( Environment.SpecialFolder.Personal );
			string templateName = Path.Combine( dir, DefaultTemplateName );
			if ( !File.Exists( templateName ) && !full ) {
				return;
			}

			using ( Chart chart = new Chart() ) {
				chart.ExtraStyle |= ChartStyles.NoFadeAnimation;

				// Get the contents from the default template into memory to not lock
				// the file contents which happens with chart.Import
				try {
					chart.Import( FileFormat.DesignerWithData, templateName );
					// A new stream is exported on every refresh, so a template saved after the
					// first load replaces the cached copy.
					MemoryStream exported = new MemoryStream();
					chart.Export( FileFormat.Xml, exported );
					m_defaultTemplate = exported;
				}
				catch {
					m_defaultTemplate = null;
				}
			}

			// Only the first call, from BeginProcessing, passes true; later calls with false
			// reread the file without adding another watcher.
			if ( full && Directory.Exists( dir ) ) {
				FileSystemWatcher watcher = new FileSystemWatcher( dir, DefaultTemplateName );
				watcher.NotifyFilter = NotifyFilters.FileName | NotifyFilters.LastWrite;

				watcher.Changed += new FileSystemEventHandler( OnSettingsChanged );
				watcher.Deleted += new FileSystemEventHandler( OnSettingsDeleted );
				watcher.Created += new FileSystemEventHandler( OnSettingsChanged );
				watcher.Renamed += new RenamedEventHandler( OnSettingsRenamed );

				watcher.EnableRaisingEvents = true;
			}

			// The flag is cleared even when the file failed to import, so a broken template is not
			// retried until the watcher reports another change.
			s_refreshSettings = false;
		}

		private static void OnSettingsChanged( object sender, FileSystemEventArgs e ) {
			s_refreshSettings = true;
			// A non-null stream marks the default template as present, so SetupDefaultChart takes
			// the refresh path; the empty stream is replaced when SettingsRefresh reads the file.
			if ( m_defaultTemplate == null )
				m_defaultTemplate = new MemoryStream();
		}

		private static void OnSettingsDeleted( object sender, FileSystemEventArgs e ) {
			m_defaultTemplate = null;
		}

		private static void OnSettingsRenamed( object sender, RenamedEventArgs e ) {
			// A rename onto the template name acts as a change; renaming the template away acts as
			// a delete.
			if ( string.Compare( e.Name, DefaultTemplateName, true ) == 0 ) {
				OnSettingsChanged( null, null );
			}
			else {
				m_defaultTemplate = null;
			}
		}

		/////////////////////////////////////////////////////////////////////////
		// Called by the MSH runtime to initialize objects specifically for the cmdlet
		/////////////////////////////////////////////////////////////////////////
		protected override void BeginProcessing() {
			ChartLicense.EnsureLicensed( true );

			// The template is loaded once for all instances; m_initalizedTemplate guards the load,
			// so later commands use the cached stream.
			if ( !m_initalizedTemplate ) {
				m_initalizedTemplate = true;
				SettingsRefresh( true );
			}

			base.BeginProcessing();
		}

		internal void AttachExtension( object chart ) {
			// An extension with a "Chart" property is given the chart through it; anything else is
			// added to the chart's extension collection.
			PropertyInfo prop = chart.GetType().GetProperty( "Chart" );
			if ( prop != null ) {
				prop.SetValue( chart, m_chart, null );
			}
			else {
				m_chart.Extensions.Add( chart );
			}
		}

		internal void ApplyOption( object style, string element, bool attach, NamedValueList values ) {
			if ( style == null ) {
				return;
			}

			if ( attach ) {
				AttachExtension( style );
			}

			BindFromSource( m_chartInfo, element, style, values );
		}

		/// <summary>
		/// Errors from creating the type are reported and null is returned; ApplyOption ignores a
		/// null style, so nothing is attached.
		/// </summary>
		private object LoadType( string type, string name ) {
			object statistical = null;
			try {
				statistical = AppHelpers.CreateInstanceByName( type );
			}
			catch ( System.Exception e ) {
				AddMessage( true, e.Message );
				return null;
			}

			ApplyOption( statistical, name, true, null );

			return statistical;
		}

		/////////////////////////////////////////////////////////////////////////
		// Method is called to load the template into the bare-bones, preview chart
		/////////////////////////////////////////////////////////////////////////
		protected virtual void PreProcess() { }

		/////////////////////////////////////////////////////////////////////////
		// Method is called after all data has been added to the Chart and before
		// output is generated.
		/////////////////////////////////////////////////////////////////////////
		protected virtual bool PostProcess() { return true; }

		/////////////////////////////////////////////////////////////////////////
		// find a declared map in an extension collection
		/////////////////////////////////////////////////////////////////////////
		protected DravoTec.WinForms.Maps.Map FindMap() {
			return (DravoTec.WinForms.Maps.Map)m_chart.Extensions.Find( typeof( DravoTec.WinForms.Maps.Map ) );
		}

		/////////////////////////////////////////////////////////////////////////
		// Reads the value and label fields declared in the template when they
		// were not given as parameters
		/////////////////////////////////////////////////////////////////////////
		private void LoadTemplateFields() {
			if ( bi.m_template == null ) {
				return;
			}

			string templatePath = bi.FixTemplatePath( bi.m_template, SerializeFlags.NoRealTimeData | SerializeFlags.NoSound | SerializeFlags.NoValueLabelText | SerializeFlags.NoDataSource );
			if ( !File.Exists( templatePath ) ) {
				return;
			}

			IPersistentStore store = new XmlPersistReader( templatePath, false );
			if ( !store.EnterChild( "DataSourceSettings" ) ) {
				return;
			}

			if ( store.EnterChild( "Fields" ) ) {
				IPersistWrapper wrapper = store;
				StringCollection valueFields = new StringCollection();
				string labelField = null;
				string name = null;
				string usage = null;

				// Each field entry is entered, read and popped in turn; the loop ends at the first
				// index EnterChildAt cannot enter.
				for ( int i = 0; store.EnterChildAt( i ); i++ ) {
					wrapper.Serialize( "Name", ref name );
					wrapper.Serialize( "Usage", ref usage );
					// Entries with an empty name, or a usage other than "Value" or "Label", are
					// skipped; with several "Label" entries the last one wins.
					if ( !string.IsNullOrEmpty( name ) ) {
						if ( usage == "Value" ) {
							valueFields.Add( name );
						}
						else if ( usage == "Label" ) {
							labelField = name;
						}
					}
					store.PopState();
				}

				// Template fields only fill gaps: values or a label given as parameters are never
				// replaced.
				if ( valueFields.Count != 0 && bi.m_valueFields == null ) {
					bi.m_valueFields = new string[valueFields.Count];
					valueFields.CopyTo( bi.m_valueFields, 0 );
				}

				if ( labelField != null && bi.m_labelField == null ) {
					bi.m_labelField = labelField;
				}

				store.PopState();
			}

			store.PopState();
		}

		protected override void EndProcessing() {
			try {
				// A template that cannot be read must not stop the chart; failures here are
				// swallowed and the chart binds with the parameters alone.
				LoadTemplateFields();
			}
			catch {
			}

			// Rebind the data to the chart based on the command arguments...
			StartDataBinding();
			m_chartInfo.DataProvider = ps.Provider;
			ps.ExitDataBinding();

			base.EndProcessing();
		}

		// Create the default chart...

		// Assumption: All command information that happens in this function is the
		// default for the chart not dependent on the data presented to the chart

		private void SetupDefaultChart() {
			// Create the upper command structure for the chart and the chart...
			m_chartInfo.CreateControl();
			m_chart = m_chartInfo.m_chart;

			m_chart.DataSourceSettings.Style |= DataSourceStyles.HandlerError;

			// Process any Chart logic and appearance before setting up the template or data...
			base.ProcessBeforeTemplate();

			// Setup the default templates
			m_ignoreList = new StringCollection();
			// These sections are left out of both ChartBinder.Bind calls.
			m_ignoreList.Add( "realtime" );
			m_ignoreList.Add( "datasourcesettings" );
			m_ignoreList.Add( "conditionalattributes" );

			object palette;
			if ( inputs != null ) {
				palette = inputs.TakeValue( "Palette" );
			}
			else {
				palette = null;
			}

			if ( palette != null ) {
				SetDefaultPalette( palette );
			}

			// With glass, the legend and plot area take the chart's back color and the background
			// becomes solid.
			if ( gi.Glass ) {
				m_chart.LegendBox.BackColor = m_chart.BackColor;
				m_chart.PlotAreaColor = m_chart.BackColor;
				m_chart.Background = new SolidBackground();
			}

			if ( inputs != null ) {
				SettingList settings = ChartBinder.Bind( m_chartInfo, m_chart, inputs, true, m_ignoreList );
				if ( settings != null ) {
					AddErrors( settings );
				}
			}

			if ( m_chartInfo.IsMapEnabled ) {
				m_chart.AxisY.ForceZero = false;
			}

			// Call the parent type to setup the grid...
			SetupData();
			PreProcess();

			bool imported = false;
			// A named template is tried first; the cached default template, or else built-in
			// defaults (no border unless given, UI font at 8 points, bar gallery), apply only when
			// nothing was imported.
			if ( bi.m_template != null ) {
				// The template's fields fill gaps only (as LoadTemplateFields): values and a label
				// given as parameters are kept, and the fields read are worked out again from both.
				string[] valueFields = bi.m_valueFields;
				string labelField = bi.m_labelField;
				imported = m_chartInfo.ImportTemplate( bi.m_template, SerializeFlags.NoRealTimeData | SerializeFlags.NoSound | SerializeFlags.NoValueLabelText | SerializeFlags.NoDataSource, null );
				if ( valueFields != null ) {
					bi.m_valueFields = valueFields;
				}
				if ( labelField != null ) {
					bi.m_labelField = labelField;
				}
				if ( valueFields != null || labelField != null ) {
					bi.CalculateUsedFields();
				}
			}

			if ( !imported ) {
				if ( m_defaultTemplate != null ) {
					// The watcher only sets a flag; the cached template is rebuilt here, on the
					// next chart, without the watcher, so only the first refresh in
					// BeginProcessing ever creates a FileSystemWatcher.
					if ( s_refreshSettings ) {
						SettingsRefresh( false );
					}

					// Initialize the chart with a general template
					Stream defaultTemplate = m_defaultTemplate;
					if ( defaultTemplate != null ) {
						// Rewind the cached stream before each import; an earlier import or the
						// export in SettingsRefresh leaves its position at the end, and importing
						// from there would read nothing.
						defaultTemplate.Position = 0L;
						m_chart.Import( FileFormat.Xml, defaultTemplate );
					}
				}
				else {
					if ( inputs == null || !inputs.ContainsKey( "border" ) ) {
						m_chart.Border = new SimpleBorder( SimpleBorderType.Color, Color.Empty );
					}

					m_chart.Font = new Font( Settings.FontUI, 8f );
					m_chart.Gallery = DravoTec.WinForms.Gallery.Bar;
				}
			}

			// Personal settings load after any template so they take precedence over it.
			m_chartInfo.LoadPersonalized( true );

			if ( imported ) {
				ApplyTemplateData();
			}

			// A condition marks matching points in red unless later settings change the
			// attributes.
			if ( ps.Expression != null ) {
				m_chartInfo.ConditionAttributes = new PointAttributes();
				m_chartInfo.ConditionAttributes.Color = Color.Red;
			}
		}

		internal void SetupData() {
			m_chartInfo.SetupDataSettings( null );
		}

		private void SetDefaultPalette( object arg ) {
			int index = PaletteStandarizedIndex( arg.ToString() );
			if ( -1 != index ) {
				m_chart.Palette = ChartInfo.PaletteNames[index];
			}
		}

		/////////////////////////////////////////////////////////////////////////
		// Properly initialize the Title
		/////////////////////////////////////////////////////////////////////////
		protected override void ProcessBeforeTemplate() {
			if ( m_titleObj != null ) {
				m_titleObj = EvaluateArgument( "titles_0_text", m_titleObj );
			}
		}

		protected override void EndProcessingWork() {
			SetupDefaultChart();

			if ( !bi.m_refreshOnLoad ) {
				bi.ReadData( m_chartInfo.DataProvider, inputs, ChartParts.Titles | ChartParts.Markers | ChartParts.Shadows );
			}

			if ( gi.Configure ) {
				m_chartInfo.ShowConfigureDialog();
			}

			// Allow drill-down when another command follows in the pipeline
			if ( (ps.DrillDownFlags & DrillDownFlags.ConfigureMode) == 0 ) {
				InvocationInfo invocation = ps.InvocationInfo;
				if ( invocation != null && invocation.PipelinePosition < invocation.PipelineLength ) {
					if ( ps.NextCommand != "send-mail" ) {
						gi.Modal = true;

						m_chart.MouseDoubleClick += new HitTestEventHandler( OnDrillDown );
					}
				}
			}

			if ( m_doStatisitcal ) {
				LoadType( "DravoTec.WinForms.Statistical.Statistics, DravoTec.WinForms.Statistical", "Statistical" );
			}

			// Setup the chart title based on the contents of the title string...
			if ( m_titleObj != null ) {
				TitleCollection titleCollection = m_chart.Titles;

				Title title;
				// A title reuses the first existing title, which may come from a template, instead
				// of adding a second one.
				if ( titleCollection.Count > 0 ) {
					title = titleCollection[0];
				}
				else {
					title = new TitleDockable();
					titleCollection.Add( title );
				}

				title.Text = m_titleObj.ToString();
				BindFromSource( m_chartInfo, "Title", title, null );
			}

			if ( inputs != null ) {
				SettingList settings = ChartBinder.Bind( m_chartInfo, m_chart, inputs, false, m_ignoreList );
				BindFromSource( m_chartInfo, "Condition", m_chartInfo.ConditionAttributes, null );

				if ( settings != null ) {
					SettingEntry gallery = settings.FindEntry( string.Empty, "gallery" );
					// "treemap" is handled by SetGallery and removed so AddErrors does not set
					// it again; other gallery values stay in the list.
					if ( gallery != null && SetGallery( gallery.Value.ToString() ) ) {
						settings.Remove( gallery );
					}

					AddErrors( settings );
				}
			}

			// A false PostProcess ends the command before any output is made.
			if ( !PostProcess() ) {
				return;
			}

			// Tell the parent class to do what its gotta do...
			ProcessAfterTemplate();

			m_chart.FileContents = FileContents.All;

			// Display the chart on the preview area
			GenerateOutput();

			// Let command handle EndProcessing cleanup
			ps.EndProcessing();
		}

		private bool SetGallery( string gallery ) {
			if ( gallery.ToLower() == "treemap" ) {
				// SetGallery returns true for "treemap" even when the instance is null, so the
				// entry is still removed.
				object tm = AppHelpers.CreateInstanceByName( "DravoTec.WinForms.Galleries.TreeMap, DravoTec.WinForms.TreeMap" );
				if ( tm != null ) {
					m_chart.Extensions.Add( tm );
					m_chart.GalleryAttributes = (DravoTec.WinForms.Internal.IGalleryType)tm;
				}
				return true;
			}

			return false;
		}

		private void Add( object obj ) {
			if ( results == null ) {
				results = new ArrayList();
			}
			results.Add( obj );
		}

		private void OnDrillDown( object sender, HitTestEventArgs e ) {
			// The object under the double-clicked point is recorded for the next command, and
			// closing the form ends the chart display.
			Add( inputObjects[e.Point] );

			form.Close();
		}

		internal static Type ObjectType {
			get { return typeof( DravoTec.WinForms.Chart ); }
		}

		#endregion
	}
}
