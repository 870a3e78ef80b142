/*
 * Gives a chart component its design-time support in both Windows Forms and Web Forms hosts.
 * Setting Component pulls design services from the component's site. GetProperty and SetProperty
 * then read and write chart members by reflection along dotted paths, and every write is wrapped
 * in component-change notifications. The nested action list builds the smart-tag panel once and
 * caches it. It combines fixed items with up to five items contributed by extension objects found
 * by reflection, and most actions forward a page name to the WizardHost. RefreshActionList drops
 * the cached list and raises a change on Dock, so the next GetActionLists call builds a new list.
 * The IDesignSurfaceHandler members give the wizard side access to the component, its designer,
 * services, serialization and data-source handling.
 */
namespace DravoTec.Designer
{
	using System;
	using System.IO;
	using System.Drawing;
	using System.Reflection;
	using System.Collections;
	using System.Collections.Generic;
	using System.Diagnostics;
	using System.ComponentModel;
	using DravoTec.Designer;
	using System.Web.UI.Design;
	using System.Drawing.Design;
	using System.Windows.Forms;
	using System.Windows.Forms.Design;
	using System.Web.UI.Design.WebControls;
	using System.Collections.Specialized;
	using System.ComponentModel.Design;
	using System.Runtime.InteropServices;

	/// <summary>
	/// This class provides visual designer support for the <see cref="T:DravoTec.WinForms.Chart"/> and <see cref="T:DravoTec.WebForms.Chart"/> components.
	/// </summary>
	public sealed class ChartDesigner : IExternalDesigner, IDesignSurfaceHandler
	{
		#region ChartDesignerActionList

		/// <summary>
		/// Smart-tag list for the chart. Its items are built once into dsActionItems and never
		/// edited afterwards; the designer replaces the whole list object to change what is shown.
		/// </summary>
		public class ChartDesignerActionList : DesignerActionList
		{
			#region instance fields

			/// <summary>
			/// Each extension item names one of the public methods Extension0 to Extension4 by
			/// string, so this cap must not exceed the number of those methods.
			/// </summary>
			const int MAX_EXTENSIONS = 5;

			ChartDesigner designer;
			IComponent comp;
			bool isControl;

			/// <summary>
			/// WizardPages value for each counted extension, indexed by its position. A null entry
			/// is still added, so index n always matches the method ExtensionN.
			/// </summary>
			ArrayList extensions;
			DesignerActionItemCollection dsActionItems;
			/// <summary>
			/// Merged ActionMap entries from all extensions. Each maps a member name to replacement
			/// display text, or to null to hide that item.
			/// </summary>
			StringDictionary extensionActions;

			#endregion

			#region constructor

			/// <summary>
			/// Reads designer.comp, so the designer's Component must already be set. AutoShow lets
			/// the host open the panel by itself.
			/// </summary>
			public ChartDesignerActionList (ChartDesigner designer)
				: base ( designer.comp)
			{
				this.AutoShow = true;

				this.designer = designer;
				this.comp = designer.comp;
				this.isControl = ( this.comp is Control);
			}

			#endregion

			#region local overloads

			/// <summary>
			/// Returns the extension mapping for name when one exists, even if it is null, and
			/// otherwise returns dfltValue unchanged. StringDictionary keys ignore case.
			/// </summary>
			private string SearchExtensionsAction(string name, string dfltValue)
			{
				if (null != extensionActions)
				{
					if ( extensionActions.ContainsKey( name ) )
					{
						dfltValue = extensionActions[ name ];
					}
				}
				return dfltValue;
			}

			/// <summary>
			/// The first argument becomes the item's member name and the second its display text.
			/// The extension lookup is keyed on the member name and may replace the text; a null
			/// result drops the item. For example, an ActionMap entry "ToolBar" mapped to null
			/// removes the toolbar toggle.
			/// </summary>
			private void AddProperty(string title, 
				string propName, 
				string categoryName, 
				IComponent relatedComponent)
			{
				propName = SearchExtensionsAction( title, propName );

				if ( propName != null )
				{
					DesignerActionPropertyItem item;
					if ( relatedComponent != null )
					{
						item = new DesignerActionPropertyItem (title, propName, categoryName);
						item.RelatedComponent = relatedComponent;
					}
					else
					{
						item = new DesignerActionPropertyItem (title, propName, categoryName);
					}
					dsActionItems.Add ( item );
				}
			}

			private void AddProperty(string title, 
				string propName, 
				string categoryName)
			{
				AddProperty( title, propName, categoryName, null );
			}

			/// <summary>
			/// Same contract as AddProperty: the member name must match a public method on this
			/// list, and the second argument is the display text.
			/// </summary>
			private void AddMethod(string title,
				string methodName,
				string categoryName)
			{
				methodName = SearchExtensionsAction( title, methodName);
				if ( methodName == null ) return;

				DesignerActionMethodItem item = new DesignerActionMethodItem(this,
					title,
					methodName,
					categoryName);
				dsActionItems.Add(item);
			}

			#endregion

			#region Action Items

			/// <summary>
			/// Builds the items on the first call only. Later calls return the cached collection
			/// until the designer discards this list.
			/// </summary>
			public override DesignerActionItemCollection GetSortedActionItems ()
			{
				if (this.dsActionItems == null)
				{
					designer.WizardHandler.StartWizardThread();

					// read extensions
					string galleryCategoryName;
					// Extensions must be read before any AddMethod or AddProperty call, because
					// this fills extensionActions, which those helpers consult.
					DesignerActionItemCollection extensionItems = GetExtensionActions( out galleryCategoryName );

					dsActionItems = new DesignerActionItemCollection();

					////////////////////////////
					// Methods
					AddMethod("SelectGallery",
						(String.IsNullOrEmpty(galleryCategoryName) ? "Select Chart Gallery" : galleryCategoryName), 
						"Gallery");
					// Wizards
					AddProperty((isControl ? "DataSource" : "DataSourceID"), "Choose Data Source:", "Data", comp);
					// The method item's display text comes from the last extension that supplied
					// SelectChartGallery, or from the default text when that value is null or
					// empty.
					AddMethod("DataWizard", "Adjust Data to Chart", "Data");
					// Preview is offered only when a data source is set and IsPreviewable agrees.
					if ( IsDataSourceWizardable() )
					{
						if ( IsPreviewable() )
						{
							AddMethod("PreviewData", "Preview Chart with Data...", "Data");
						}
					}
					AddMethod("AutoFormat","Auto Format","Wizard");
					// The axes-and-panes wizard is listed only when the current gallery reports
					// the Axis flag.
					if ( IsGalleryWizardable() )
					{
						AddMethod("AxisPanes","Configure Axes and Panes","Wizard");
					}

					AddMethod("LegendTitlesLabels","Configure Legend, Titles and Point Labels","Wizard");
					AddMethod("EditChart","Edit Chart In-Place","Wizard");
					// Tools
					AddProperty("DataGrid", "Enable Data Grid", "Tools");
					AddProperty("ToolBar", "Enable ToolBar", "Tools");

					// Render format applies to the web chart only.
					if (!isControl)
					{
						// Internet
						AddProperty("RenderFormat", "Choose Renderer:", "Internet");
					}

					////////////////////////////
					// Extensions
					AddMethod("ExtensionManager", "Add Extensions...", "Extensions");

					// Extension items are added in discovery order without passing through
					// SearchExtensionsAction.
					foreach (DesignerActionMethodItem item in extensionItems)
					{
						dsActionItems.Add(item);
					}

					////////////////////////////
					// Support
					AddMethod("SampleCenter", "Launch Resource Center...", "Support");
					AddMethod("CheckForUpdates", "Check for Updates...", "Support");
					AddMethod("AboutDravoTec", "About DravoTec...", "Support");
				
					if (isControl)
					{
						// Layout
						Control ctrl = comp as Control;

						// The text reflects the current Dock value. Dock() rebuilds the list after
						// toggling, so the text flips.
						AddMethod("Dock", 
							( ctrl.Dock == DockStyle.Fill ? "Undock from parent container" : "Dock in parent container"), 
							"Layout");
					}
				}
				return this.dsActionItems;
			}

			/// <summary>
			/// For each object in the chart's Extensions collection that implements an interface
			/// named IExtensionX, reads Name, ActionText, WizardPages, ActionMap and
			/// SelectChartGallery from its ExtensionInfo by reflection. For example, two extensions
			/// with pages "A,B" and null give a single item, Extension0, and extensions holds
			/// ["A,B", null].
			/// </summary>
			private DesignerActionItemCollection GetExtensionActions( out string galleryName )
			{
				DesignerActionItemCollection extensionItems = new DesignerActionItemCollection();
				galleryName = null;
				extensions = new ArrayList();

				IEnumerable extensionCollection = (IEnumerable) GetProperty("Extensions");
				int cnt = 0;

                // A null Extensions collection would throw here; the loop stops after
                // MAX_EXTENSIONS counted extensions.
                foreach (object ext in extensionCollection)
                {
                    Type extType = ext.GetType().GetInterface("IExtensionX");
					if ( extType == null )
					{
						continue;
					}

					string displayText = String.Empty;
					string pagesCSV = String.Empty;
					StringDictionary actionTable = null;

					object extInfo = extType.InvokeMember("ExtensionInfo",
						BindingFlags.GetProperty,
						null, 
						ext,
						null);

					string extName = (string) extInfo
						.GetType()
						.InvokeMember("Name",
						BindingFlags.GetProperty,
						null,
						extInfo,
						null);

					displayText = (string) extInfo
						.GetType()
						.InvokeMember("ActionText",
						BindingFlags.GetProperty,
						null,
						extInfo,
						null);

					pagesCSV = (string) extInfo
						.GetType()
						.InvokeMember("WizardPages",
						BindingFlags.GetProperty,
						null,
						extInfo,
						null);

					actionTable = (StringDictionary) extInfo
						.GetType()
						.InvokeMember("ActionMap",
							BindingFlags.GetProperty,
							null,
							extInfo,
							null);

					// The first map is adopted as-is and later maps are added into it.
					// StringDictionary.Add throws when a key is already present.
					if ( actionTable != null )
					{
						if ( extensionActions != null )
						{
							foreach ( string action in actionTable.Keys )
							{
								extensionActions.Add( action, actionTable[action] );
							}
						}
						else
						{
							extensionActions = actionTable;
						}
					}

					// Overwritten on every counted extension, so the last one wins, including with
					// null.
					galleryName = (string) extInfo
						.GetType()
						.InvokeMember("SelectChartGallery",
							BindingFlags.GetProperty,
							null,
							extInfo,
							null);

					// has Pages ?
					if ( pagesCSV != null )
					{
						// The member name is built from cnt, which pairs this item with the public
						// method of the same number.
						extensionItems.Add(new DesignerActionMethodItem(this,
							String.Format("Extension{0}", cnt),
							displayText,
							"Extensions"));
					}
					extensions.Add(pagesCSV);
					cnt++;
					if ( cnt >= MAX_EXTENSIONS )
					{
						break;
					}
				}
				return extensionItems;
			}

			#endregion

			#region local overloads

			/// <summary>
			/// Both helpers forward to the designer, which understands dotted paths such as
			/// "ToolBar.Visible".
			/// </summary>
			private object GetProperty(string name)
			{
				return designer.GetProperty(name);
			}
			private void SetProperty(string name, object value)
			{
				designer.SetProperty(name, value);
			}


			#endregion

			#region Local area: Gallery

			private bool IsGalleryWizardable()
			{
				object gallery = this.GetProperty("Gallery");
				object galleryAttributes = this.GetProperty("GalleryAttributes");

				Type iGalleryType = galleryAttributes.GetType().GetInterface("IGalleryType");
			
				// The gallery value is converted to int and passed to GetProperties. The returned
				// long is a bit set of gallery properties.
				long galleryWizard = (long )iGalleryType.InvokeMember("GetProperties",
					BindingFlags.InvokeMethod,
					null,
					galleryAttributes,
					new object[] { Convert.ToInt32(gallery) });

				// The Axis bit in the gallery properties decides whether the axes and panes wizard is
				// offered for the current gallery type (4096 is NoCrossTab: pie and the statistical galleries).
				return ( (galleryWizard & (long)DravoTec.WinForms.Internal.GalleryProp.Axis) != 0L );
			}
			#endregion

			#region Local area: DataWizard

			/// <summary>
			/// For a control, true when DataSource is non-null. For a web chart, true when its
			/// DataBoundControlDesigner has a DataSourceID other than "(None)". Any other designer
			/// gives false.
			/// </summary>
			private bool IsDataSourceWizardable()
			{
				object cdp = null;
				if ( isControl ) 
				{
					cdp = GetProperty( "DataSource" );
				}
				else
				{
					DataBoundControlDesigner dbd = designer.compDesigner as DataBoundControlDesigner;
					if ( dbd != null ) 
					{
						cdp = dbd.DataSourceID;
						// "(None)" is the placeholder the DataSourceID property below shows for an
						// empty value.
						if ( (string) cdp == "(None)" )
						{
							cdp = null;
						}
					}
				}
				return ( cdp != null );
			}

			private bool IsPreviewable()
			{
				return false;
			}

			/////////////////////////////
			//DataSource
			[AttributeProvider(typeof(IListSource))]
			public object DataSource
			{
				// When the chart's provider implements IDataProviderEx, the panel shows the source
				// it wraps rather than the provider itself. Other values are shown unchanged.
				get
				{
					object cdp = GetProperty( "DataSource" );
					if ( null == cdp ) return cdp;
					Type iDataProvider = cdp.GetType().GetInterface("IDataProviderEx");
					if ( null == iDataProvider ) return cdp;

					// new object[1] passes a single null argument to GetDataSource. A null result
					// keeps the provider.
					object dataSource = iDataProvider
						.InvokeMember("GetDataSource", 
							BindingFlags.InvokeMethod,
							null,
							cdp,
							new object[1]);
					if ( null != dataSource )
					{
						cdp = dataSource;
					}
					return cdp;
				}
				// Writes the chosen value straight to the chart, so picking a source replaces any
				// wrapping provider.
				set
				{
					SetProperty( "DataSource", value );
				}
			}

			/////////////////////////////
			//DataSourceId
			[TypeConverter(typeof(DataSourceIDConverter))]
			public string DataSourceID
			{
				// Reads the value from the web DataBoundControlDesigner and maps null or empty to
				// "(None)", so the converter has a value to show.
				get
				{
					string dbdDataSourceID;
					DataBoundControlDesigner dbdDesigner = designer.compDesigner as DataBoundControlDesigner;
					if ( dbdDesigner != null ) 
					{
						dbdDataSourceID = dbdDesigner.DataSourceID;
					}
					else
					{
						dbdDataSourceID = null;
					}
					if ( string.IsNullOrEmpty( dbdDataSourceID ) )
					{
						return "(None)";
					}
					else
					{
						return dbdDataSourceID;
					}
				}
				// Shows a wait cursor on the active form while the change runs inside a transacted
				// change described as "Setting DataSource".
				set
				{
					Form form = Form.ActiveForm;
					if ( form != null ) 
					{
						form.Cursor = System.Windows.Forms.Cursors.WaitCursor;
					}
					System.Web.UI.Design.ControlDesigner.InvokeTransactedChange( comp,
						new TransactedChangeCallback( SetDataSource ),
						value,
						"Setting DataSource");
					if ( form != null ) 
					{
						form.Cursor = Cursors.Default;
					}
				}
			}
			/// <summary>
			/// Writes through the property descriptor so the host sees a normal property change.
			/// Returning true lets the transaction complete.
			/// </summary>
			private bool SetDataSource(object arg)
			{
				string str = (string)arg;

				PropertyDescriptor prop = TypeDescriptor.GetProperties(comp)["DataSourceID"];
				prop.SetValue(comp, str);
				
				return true;
			}

			#endregion

			#region Local area: behavioral methods (button clicked)

			// SelectGallery
			public bool ShowWizard( string pageName )
			{
				// Returns the WizardHost result; the action methods below ignore it.
				return designer.WizardHandler.TryShowWizard( pageName );
			}
			public bool ShowWizard( string pageName, out object finalState )
			{
				// Passes an empty rectangle and true, and hands back the wizard's final state.
				return designer.WizardHandler.ShowWizardCore( pageName, Rectangle.Empty, true, out finalState );
			}

			public void SelectGallery()
			{
				ShowWizard( 
					"DravoTec.SelectGallery" );
			}
			// DataSourceWizard
			public void DataWizard()
			{
				ShowWizard( 
					"DravoTec.DataWizard" );
			}
			// PreviewData
			public void PreviewData()
			{
				MessageBox.Show( "Preview Chart with Data" );
			}
			// AutoFormat
			public void AutoFormat()
			{
				ShowWizard( 
					"DravoTec.AutoFormat" );
			}
			// WizAxesPanes
			public void AxisPanes()
			{
				ShowWizard( 
					"DravoTec.AxisPanes" );
			}
			// WizLegendLabels
			public void LegendTitlesLabels()
			{
				ShowWizard( 
					"DravoTec.LegendTitlesLabels" );
			}
			// WizEditChart
			public void EditChart()
			{
				ShowWizard( "DravoTec.EditChart" );
			}
			// ExtensionManager
			public void ExtensionManager()
			{
				// The nested class may call the designer's private click handlers; comp is passed
				// as sender.
				designer.ExtensionManager_Click(comp, EventArgs.Empty);
			}
			// Extension0
			private void RunExtension( int index )
			{
				designer.WizardHandler.TryShowWizard( extensions[ index ] as string );
			}
			public void Extension0()
			{
				this.RunExtension(0);
			}
			// Extension1
			public void Extension1()
			{
				this.RunExtension(1);
			}
			// Extension2
			public void Extension2()
			{
				this.RunExtension(2);
			}
			// Extension3
			public void Extension3()
			{
				this.RunExtension(3);
			}
			// Extension4
			public void Extension4()
			{
				this.RunExtension(4);
			}
			// AboutDravoTec
			public void AboutDravoTec()
			{
				designer.AboutDravoTec_Click(comp, EventArgs.Empty);
			}
			// ResourceCenter
            public void SampleCenter()
			{
				designer.SampleCenter_Click(comp, EventArgs.Empty);
			}
			// DravoTecUpdate
			public void CheckForUpdates()
			{
				designer.CheckForUpdates_Click(comp, EventArgs.Empty);
			}

			#endregion

			#region Properties location

			/// <summary>
			/// The getter casts to bool, so the resolved ToolBar object must expose a bool Visible.
			/// </summary>
			public bool ToolBar
			{
				get
				{
					return (bool) GetProperty("ToolBar.Visible");
				}
				set
				{
					SetProperty("ToolBar.Visible", value);
				}
			}
			
			public bool DataGrid
			{
				get
				{
					return (bool) GetProperty("DataGrid.Visible");
				}
				set
				{
					SetProperty("DataGrid.Visible", value);
				}
			}
			
			/// <summary>
			/// Editing goes through ExternalEditor, and "Image" is declared as the default value.
			/// </summary>
			[System.ComponentModel.Editor(typeof(ExternalEditor), typeof(UITypeEditor))]
			[System.ComponentModel.DefaultValue("Image")]
			public string RenderFormat
			{
				get
				{
					return (string) GetProperty("RenderFormat");
				}
				set
				{
					SetProperty("RenderFormat", value);
				}
			}

			/// <summary>
			/// Fill becomes None, and any other value, such as Top, becomes Fill. The list is then
			/// rebuilt so its text matches. Only controls get this item, since the cast is null
			/// otherwise.
			/// </summary>
			public void Dock()
			{
				Control ctrl = comp as Control;

				SetProperty( "Dock", ( ctrl.Dock == DockStyle.Fill ? DockStyle.None : DockStyle.Fill ));
				designer.RefreshActionList();
			}

			#endregion

		}

		#endregion

		/// <summary>
		/// The name of this designer (i.e. the localization category name for its props).
		/// </summary>
		internal const string ProductName = "DravoTec";

		/// <summary>
		/// Last helper process launched, kept so a second request can bring that window forward
		/// instead of starting another copy.
		/// </summary>
		Process resourceCenterProcess;
		/// <summary>
		/// Type resolution from the component's site; may be null. It chooses the lookup path in
		/// ApplyProperty and whether DeserializeChart installs its object-creation callback.
		/// </summary>
		ITypeResolutionService tr;
		IComponent comp;
		DesignerVerbCollection verbs;
		ComponentDesigner compDesigner;
		DesignerActionService dsActionService;
		/// <summary>
		/// Cached action list; null makes the next GetActionLists call build a fresh one.
		/// </summary>
		ChartDesignerActionList chartDesignerActionList;
		/// <summary>
		/// Never null after construction, because the constructor installs an
		/// ELDEVEXDesignerHostEmpty instance.
		/// </summary>
		ISFXDesignerHostService iELDEVEXDesignerHost;
		/// <summary>
		/// Copied from the host's BasePath whenever the host is set; used to find the help folder.
		/// </summary>
		string basePath;
		readonly WizardHost wizardHandler;

		/// <summary>
		/// Initializes a new instance of the <see cref="T:DravoTec.Designer.ChartDesigner"/> component.
		/// </summary>
		public ChartDesigner()
		{
			// Assigning through the property also fills basePath.
			ELDEVEXDesignerHost = new ELDEVEXDesignerHostEmpty();
			wizardHandler = new WizardHost( this );
			wizardHandler.InitializeTimer();
		}

		internal WizardHost WizardHandler
		{
			get
			{ 
				return wizardHandler;
			}
		}

		#region IDesignSurfaceHandler

		Form IDesignSurfaceHandler.GetHostForm()
		{
			return null;
		}

		string IDesignSurfaceHandler.GetSourceName()
		{
			return ProductName;
		}

		/// <summary>
		/// Raises a change notification, with no member, on every extension that implements
		/// IExtensionX and is itself a component, using that extension's own site services.
		/// </summary>
		void IDesignSurfaceHandler.Reset()
		{
			IEnumerable extensions = (IEnumerable) GetProperty( "Extensions");
			foreach ( object extensionX in extensions )
			{
				Type type = extensionX.GetType().GetInterface("IExtensionX");
				if ( type != null && extensionX is IComponent )
				{
					IComponent iSite = extensionX as IComponent;
					IComponentChangeService iSvc = iSite.Site.GetService( typeof( IComponentChangeService ) ) as IComponentChangeService;
					if ( iSvc != null )
					{
						iSvc.OnComponentChanged( iSite, null, null, null );
					}
				}
			}
		}

		/// <summary>
		/// Returns the non-empty extension names in sorted order. Returns null when there is no
		/// Extensions collection or no names, never an empty array.
		/// </summary>
		string[] IDesignSurfaceHandler.GetComponentNames()
		{
			List<string> names;
			IEnumerable extensions = comp.GetType().InvokeMember("Extensions", BindingFlags.GetProperty, null, comp, null) as IEnumerable;
			if ( extensions != null )
			{
				string name;
				names = new List<string>();
				foreach ( object extensionX in extensions )
				{
					name = string.Empty;
					Type type = extensionX.GetType().GetInterface("IExtensionX");
					if ( type != null )
					{
						object extensionInfo = type.InvokeMember("ExtensionInfo", BindingFlags.GetProperty, null, extensionX, new object[0]);
						if ( extensionInfo != null )
						{
							name = (string) extensionInfo.GetType().InvokeMember(
								"Name", 
								BindingFlags.GetProperty,
								null,
								extensionInfo,
								new object[0]);
							if ( !string.IsNullOrEmpty( name ) )
							{
								names.Add( name );
							}
						}
					}
				}
				if ( names.Count > 0 )
				{
					names.Sort();
					return names.ToArray();
				}
			}
			return null;
		}

		void IDesignSurfaceHandler.RefreshActionList()
		{
			RefreshActionList();
		}

		/// <summary>
		/// When the chart holds a provider whose type name is CrosstabDataProvider, sets the flag
		/// and, if asked, unwraps it to the source it wraps. If the ResetCrosstab host style is on,
		/// clears the flag instead; otherwise the flag is left unchanged. When setDefaultDataSource
		/// is false, the result is always the DataSourceID value.
		/// </summary>
		object IDesignSurfaceHandler.Resolve( bool setDefaultDataSource, ref bool didSetDefaultDataSource )
		{
			object cdp = GetProperty("DataSource");
			if ( null != cdp && cdp.GetType().Name.Equals("CrosstabDataProvider") )
			{
				didSetDefaultDataSource = true;
				if ( setDefaultDataSource )
				{
					Type iDataProvider = cdp.GetType().GetInterface("IDataProviderEx");
					if ( iDataProvider != null )
					{
						cdp = iDataProvider.InvokeMember("GetDataSource", 
							BindingFlags.InvokeMethod,
							null,
							cdp,
							new object[1]);
					}
				}
			}
			else if ( ( ELDEVEXDesignerHost.Style & DesignerHostStyles.ResetCrosstab ) != 0 )
			{
				didSetDefaultDataSource = false;
			}
			if ( !setDefaultDataSource )
			{
				cdp = GetProperty( "DataSourceID");
			}
			return cdp;
		}

		/// <summary>
		/// For a style preview, builds a parameterless CrosstabDataProvider from the namespace
		/// chosen by isControl and asm and uses it as the new DataSource. A control's provider
		/// wraps the incoming source. A web chart keeps the incoming value in DataSourceID and,
		/// outside a preview, gets a null DataSource. For example, a web chart with stylePreview
		/// false and "Source1" ends with DataSourceID "Source1" and DataSource null.
		/// </summary>
		void IDesignSurfaceHandler.ApplyProperty(IComponent chart, bool isControl, string asm, object crosstabDataProvider, bool stylePreview )
		{
			object result = crosstabDataProvider;
			if ( stylePreview )
			{
				try
				{
					object provider = null;
					Type providerType = null;
					string typeName = "DravoTec.WinForms.DataProviders.CrosstabDataProvider";
					if ( !isControl )
					{
						// For web charts the WinForms namespace segment is swapped for asm.
						typeName = typeName.Replace("WinForms", asm);
					}
					// Prefers the host's type resolution and falls back to the component's own
					// assembly.
					if ( tr != null )
					{
						providerType = tr.GetType( typeName, false );
					}
					else
					{
						providerType = comp.GetType().Assembly.GetType( typeName );
					}
					if ( providerType != null )
					{
						ConstructorInfo constructor = providerType.GetConstructor( Type.EmptyTypes );
						provider = constructor.Invoke( null );
					}
					// When no type was found, provider is null and this throws for a control. The
					// empty catch then leaves the original value in place, while a web chart
					// continues and gets null.
					if ( isControl )
					{
						PropertyInfo dataSourceProperty = provider.GetType().GetProperty("DataSource");
						if ( dataSourceProperty != null )
						{
							dataSourceProperty.SetValue( provider, crosstabDataProvider, null );
						}
					}
					crosstabDataProvider = provider;
				}
				catch
				{
				}
			}
			else if ( !isControl )
			{
				crosstabDataProvider = null;
			}
			if ( !isControl )
			{
				SetProperty("DataSourceID", result );
			}
			// The change ends by rebuilding the action list, so data-dependent items such as
			// preview are recomputed.
			SetProperty("DataSource", crosstabDataProvider );
			RefreshActionList();
		}

		/// <summary>
		/// Stores the file in RandomData.File; GetComponentTypeName reads the same property back.
		/// </summary>
		void IDesignSurfaceHandler.SetComponentName(IComponent chart, string file)
		{
			SetProperty("RandomData.File", file);
		}

		/// <summary>
		/// The event args must expose Type, MainAssembly and Object properties, which the handler
		/// uses by reflection.
		/// </summary>
		void IDesignSurfaceHandler.OnSelectionChanged(object sender, System.EventArgs e)
		{
			ExtensionManager_OKButton_OnClick( sender, e );
		}

		string IDesignSurfaceHandler.GetComponentTypeName(IComponent chart, Type chartType)
		{
			return (string) GetProperty("RandomData.File");
		}
		MemoryStream IDesignSurfaceHandler.SerializeComponent(IComponent chart, Type chartType)
		{
			return SerializeChart( chart, chartType );
		}
		void IDesignSurfaceHandler.DeserializeComponent(IComponent chart, Type chartType, MemoryStream tmp)
		{
			// A null stream leaves the chart untouched.
			if ( tmp == null ) return;
			DeserializeChart( chart, chartType, tmp );
		}

		ISFXDesignerHostService IDesignSurfaceHandler.GetHostService()
		{
			return ELDEVEXDesignerHost;
		}

		ComponentDesigner IDesignSurfaceHandler.GetDesigner()
		{
			return compDesigner;
		}

		IComponent IDesignSurfaceHandler.GetRootComponent()
		{
			return comp;
		}

		IComponent IDesignSurfaceHandler.GetSelectedComponent()
		{
			return comp;
		}

		Rectangle IDesignSurfaceHandler.GetBounds()
		{
			return Rectangle.Empty;
		}

		/// <summary>
		/// Generates a change notification when the chart needs updating.
		/// </summary>
		/// <remarks>
		/// Call this method when something changed inside the chart, after the IComponentChangeService.OnComponentChanging method has been called. Do not call this method directly. This is an advanced topic that is only needed when implementing your own extension.<br/>
		/// If this method fails to notice a change to a collection or object, that object or its subobjects may need to be marked as DesignerSerializationVisibility.Content. For more information, considering setting this attribute.
		/// </remarks>
		/// <param name="propertyDescriptor"></param>
		/// <param name="service"></param>
		/// <returns></returns>
		public bool OnComponentChanging( PropertyDescriptor propertyDescriptor, out IComponentChangeService service)
		{
			// Returns false, and leaves service null, when there is no component or site. A true
			// result obliges the caller to finish with service.OnComponentChanged.
			service = null;
			if (comp == null)
			{
				return false;
			}
			if (comp.Site == null)
			{
				return false;
			}
			service = comp.Site.GetService(typeof(IComponentChangeService)) as IComponentChangeService;
			// Any exception, including the NullReferenceException raised when the site offers no
			// change service, is shown to the user and reported as false, so the caller skips its
			// write.
			try
			{
				service.OnComponentChanging(comp, propertyDescriptor);
			}
			catch ( Exception ex )
			{
				ShowError( ex );
				return false;
			}
			return true;
		}

		/// <summary>
		/// Generates a change notification when the chart needs updating.
		/// </summary>
		/// <remarks>
		/// Call this method when something changed inside the chart, after the IComponentChangeService.OnComponentChanging method has been called. Do not call this method directly. This is an advanced topic that is only needed when implementing your own extension.<br/>
		/// If this method fails to notice a change to a collection or object, that object or its subobjects may need to be marked as DesignerSerializationVisibility.Content. For more information, considering setting this attribute.
		/// </remarks>
		/// <param name="propertyDescriptor"></param>
		/// <param name="service"></param>
		/// <returns></returns>
		bool IDesignSurfaceHandler.TryGetChangeService( PropertyDescriptor propertyDescriptor, out IComponentChangeService service)
		{
			return OnComponentChanging( propertyDescriptor, out service );
		}

        /// <summary>
        /// Reports an error message to the user.
        /// </summary>
        /// <param name="e">An <see cref="Exception"/> object that holds all the error information.</param>
		public void ShowError( Exception e )
		{
			// Prefers the host's IUIService and falls back to a plain message box when no
			// component, site or service is available.
			IUIService iUIService = null;
			if (this.comp != null)
			{
				if (this.comp.Site != null)
				{
					iUIService = (IUIService)this.comp.Site.GetService(typeof(IUIService));
				}
			}
			if (iUIService != null)
			{
				iUIService.ShowError(e);
				return;
			}
			MessageBox.Show( e.Message );
		}

		void IDesignSurfaceHandler.ReportError( Exception e )
		{
			ShowError( e );
		}

		/// <summary>
		/// Reads Type and MainAssembly from the args, resolves the type through AssemblyFilter with
		/// the host's type resolution, creates it with its parameterless constructor and stores the
		/// instance in the args' Object. An unresolved type or a missing constructor leaves Object
		/// unset. It serves both extension selection and object creation during deserialization.
		/// </summary>
		void ExtensionManager_OKButton_OnClick(object sender, System.EventArgs e)
		{
			Type type = (Type) e.GetType().GetProperty("Type").GetValue( e, null );
			Assembly asmLib = (Assembly) e.GetType().GetProperty("MainAssembly").GetValue( e, null );
			type = AssemblyFilter.TryGetFullTypeByShortName( type.FullName, type.Assembly.FullName, tr, asmLib );
			if ( type == null )
			{
				return;
			}
			ConstructorInfo constructor = type.GetConstructor( Type.EmptyTypes );
			if ( constructor == null )
			{
				return;
			}
			object ext = constructor.Invoke( null );

			e.GetType().GetProperty("Object").SetValue( e, ext, null );
		}

		#endregion

		/// <summary>
		/// Gets the design-time support available to the chart.
		/// </summary>
		/// <returns></returns>
		ISFXDesignerHostService ELDEVEXDesignerHost
		{
			get
			{
				return iELDEVEXDesignerHost;
			}
			// Also copies BasePath, so the value must not be null.
			set
			{
				iELDEVEXDesignerHost = value;
				basePath = iELDEVEXDesignerHost.BasePath;
			}
		}

		#region IExternalDesigner

		/// <summary>
		/// The various design time actions available programmatically.
		/// </summary>
        public DesignerVerbCollection Verbs
        {
          get
          {
            // Built once with three verbs that share handlers with the Support actions.
            if (this.verbs == null)
            {
				this.verbs = new DesignerVerbCollection();
				this.verbs.Add( new DesignerVerb( 
					string.Format( "About DravoTec..." ), 
					new EventHandler( this.AboutDravoTec_Click ) ) );
				this.verbs.Add( new DesignerVerb( 
					"Launch Resource Center", 
					new EventHandler( this.SampleCenter_Click ) ) );
				this.verbs.Add(new DesignerVerb( 
					"Check for Updates", 
					new EventHandler( this.CheckForUpdates_Click ) ));
			}
			if ( verbs == null ) return null;
			return verbs;
          }
        }

		/// <summary>
		/// Gets or sets the component that owns this designer object.
		/// </summary>
		public IComponent Component
        {
          get
			{
				return this.comp;
			}
			// The component must already be sited. The action-list and type-resolution services
			// are taken as offered, possibly null. Without a host service, the previous host and
			// install root stay as they were.
			set
			{
				this.comp = value;
				this.dsActionService = (DesignerActionService)this.comp.Site.GetService(typeof(DesignerActionService));
				this.tr = (ITypeResolutionService)this.comp.Site.GetService(typeof(ITypeResolutionService));
				ISFXDesignerHostService hostService = (ISFXDesignerHostService)this.comp.Site.GetService(typeof(ISFXDesignerHostService));
				if ( hostService == null ) 
				{
					return;
				}
				ELDEVEXDesignerHost = hostService;
                // Passes the host's assembly folder to ProductInfo.InstallRoot.
                ProductInfo.InstallRoot = hostService.AssemblyFolder;
			}
        }

		/// <summary>
		/// Gets or sets the designer associated with this external designer.
		/// </summary>
		public ComponentDesigner Designer
        {
			get
			{
				return this.compDesigner;
			}
			set
			{
				this.compDesigner = value;
			}
        }

		#endregion

		/// <summary>
		/// Returns a collection of <see cref="DesignerActionList"/> objects.
		/// </summary>
		/// <param name="baseList"></param>
		/// <returns></returns>
		public DesignerActionListCollection GetActionLists(IList baseList)
		{
			// Clear base list
			if ( baseList != null )
			{
				// Empties the caller's list so only this designer's list is returned. The same
				// instance is reused until RefreshActionList drops it.
				baseList.Clear(); 
			}

			DesignerActionListCollection actionLists = new DesignerActionListCollection();
			if ( this.chartDesignerActionList == null )
			{
				this.chartDesignerActionList = new ChartDesignerActionList(this);
			}
			actionLists.Add( this.chartDesignerActionList );
			return actionLists;
		}

		/// <summary>
		/// Always drops the cached list. When the component has a Dock property, also reports a
		/// change on Dock with null old and new values, though nothing changed, so the host sees a
		/// modification. Components without Dock only lose the cache.
		/// </summary>
		public void RefreshActionList()
		{
			chartDesignerActionList = null;
			PropertyDescriptor dummyDescriptor = TypeDescriptor.GetProperties(comp)["Dock"];
			if ( dummyDescriptor == null )
			{
				return;
			}

			IComponentChangeService iCcs;
			if ( this.OnComponentChanging(null, out iCcs) )
			{
				iCcs.OnComponentChanged(comp, dummyDescriptor, null, null);
			}
		}

		#region Local area: ComponentDesigner overloads

		/// <summary>
		/// Opens the change before the dialog; a refused change means the dialog never appears. A
		/// control passes its site container to the extension dialog. A web chart gets no container
		/// and has the designer's AddExtensions called by reflection. A null result from the dialog
		/// returns without completing the change.
		/// </summary>
		private void ExtensionManager_Click(object sender, System.EventArgs e)
		{
			IComponentChangeService iCcs;
			if ( !this.OnComponentChanging(null, out iCcs) )
			{
				return;
			}

			bool isControl = (this.comp as Control) != null;
			ITypeResolutionService iTrs = tr;
			IContainer container;
			IComponent[] exts;

			if ( isControl )
			{
				container = this.comp.Site.Container;
			}
			else
			{
				container = null;
			}
			exts = ExtensionManager.Launch(iTrs, container, comp.GetType(), false);
			if ( exts == null )
			{
				return;
			}
			if ( isControl )
			{
				ChartHelpers.RefreshChartComponents(exts, sender);
			}
			else
			{
				this.compDesigner.GetType().InvokeMember( 
					"AddExtensions", 
					BindingFlags.InvokeMethod,
					null,
					this.compDesigner,
					new object[] { exts, comp });
			}
			iCcs.OnComponentChanged(this.comp, null, null, null);
			RefreshActionList();
		}

		/// <summary>
		/// When the earlier process still runs and has a main window, that window is restored or
		/// brought forward instead of starting a new copy. An exception while checking counts as
		/// exited, and the old handle is closed before relaunching.
		/// </summary>
		private void SampleCenter_Click(object sender, System.EventArgs e)
        {
			if ( resourceCenterProcess != null )
			{
				// if the process is closed, resourceCenterProcess has still reference to it, 
				bool isExited = false;
				IntPtr mainWindowHandle = IntPtr.Zero;
				try
				{
					isExited = resourceCenterProcess.HasExited;
					if ( !isExited )
					{
						mainWindowHandle = resourceCenterProcess.MainWindowHandle;
					}
				}
				catch
				{
					isExited = true;
				}
				if ( !isExited )
				{
					if ( mainWindowHandle != IntPtr.Zero )
					{
						if (AssemblyFilter.IsIconic(mainWindowHandle))
						{
							AssemblyFilter.OpenIcon(mainWindowHandle);
						}
						else
						{
							AssemblyFilter.SetForegroundWindow(mainWindowHandle);
						}
						return;
					}
				}
				resourceCenterProcess.Close();
			}

			resourceCenterProcess = new Process();

            resourceCenterProcess.StartInfo.CreateNoWindow = false;
            // Without the shell, FileName must be the full path of an executable. It lies in "Help
            // And Samples" under basePath.
            resourceCenterProcess.StartInfo.UseShellExecute = false;    
            resourceCenterProcess.StartInfo.WorkingDirectory =  Path.Combine( basePath, "Help And Samples");
			resourceCenterProcess.StartInfo.FileName = Path.Combine(resourceCenterProcess.StartInfo.WorkingDirectory, "DravoTec.ResourceCenter.exe");

            try
            {
				resourceCenterProcess.Start();
			}
			catch ( Win32Exception ex )
			{
				// Start failures, such as a missing file, show the file path as the text and the
				// error as the caption.
				MessageBox.Show( resourceCenterProcess.StartInfo.FileName, ex.Message, MessageBoxButtons.OK, MessageBoxIcon.Hand);
			}
		}

		/// <summary>
		/// Appends a query built from the component's assemblies to the support address and opens
		/// it in the browser.
		/// </summary>
		private void CheckForUpdates_Click(object sender, System.EventArgs e)
		{
			string systemInformationQuery = ChartHelpers.BuildAssemblyQuery(comp);
			ChartHelpers.OpenInWebBrowser("http://support.vendor.example/CheckForUpdates/?" + systemInformationQuery);
		}

		/// <summary>
		/// Modal dialog built with the current host and refreshed with license details for this
		/// component.
		/// </summary>
		private void AboutDravoTec_Click(object sender, System.EventArgs e)
		{
			AboutForm aboutDlg = new AboutForm( iELDEVEXDesignerHost );
            aboutDlg.RefreshLicenseInfo( comp );
			aboutDlg.ShowDialog();
		}

        #endregion

		/// <summary>
		/// Serializes the chart and returns a MemoryStream containing the data.
		/// </summary>
		/// <param name="chartX"></param>
		/// <param name="type"></param>
		/// <returns></returns>
		private MemoryStream SerializeChart( object chartX, Type type )
		{
			// Calls Export on the chart into a new stream and rewinds it, so the caller reads from
			// the start and owns the stream.
			MemoryStream memoryStream = new MemoryStream();
			type.InvokeMember("Export", System.Reflection.BindingFlags.InvokeMethod, null, chartX, new object[]{ memoryStream } );
			memoryStream.Position = 0L;
			return memoryStream;
		}

		/// <summary>
		/// Deserializes the chart.
		/// </summary>
		/// <param name="chartX"></param>
		/// <param name="type"></param>
		/// <param name="stream"></param>
		private void DeserializeChart( object chartX, Type type, Stream stream )
		{
			// Without a reader from IContainerX, or without type resolution, Import reads the raw
			// stream. Otherwise the reader's CreateObjectDelegate becomes
			// ExtensionManager_OKButton_OnClick, so objects in the stream are created through the
			// host's type resolution, and Import receives the reader.
			object binaryReader;
			PropertyInfo propertyInfo;

			binaryReader = type.GetInterface("IContainerX").InvokeMember("CreateBinaryReader", BindingFlags.InvokeMethod, null, chartX, new object[]{ stream } );
			if ( binaryReader == null || tr == null )
			{
				type.InvokeMember("Import", BindingFlags.InvokeMethod, null, chartX, new object[]{ stream } );
				return;
			}

			propertyInfo = binaryReader.GetType().GetInterface("IPersistBase").GetProperty("CreateObjectDelegate");
			propertyInfo.SetValue( binaryReader, new EventHandler(this.ExtensionManager_OKButton_OnClick), null );

			type.InvokeMember("Import", BindingFlags.InvokeMethod, null, chartX, new object[]{ binaryReader } );
		}

        /// <summary>
        /// For example, "ToolBar.Visible" resolves comp.ToolBar first, then reads Visible on that
        /// object.
        /// </summary>
        private object GetProperty(string propertyName)
		{
			object obj = comp;
			SetProperty(ref propertyName, ref obj);
			return obj.GetType().InvokeMember(propertyName, BindingFlags.GetProperty, null, obj, null);
		}

		/// <summary>
		/// A plain name such as "Dock" gets its property descriptor for the change notifications. A
		/// dotted name passes a null descriptor, so the change is reported against the whole chart.
		/// A refused change skips the write.
		/// </summary>
		private void SetProperty(string propertyName, object value)
		{
			IComponentChangeService service;
			object obj = comp;
			PropertyDescriptor descriptor = null;
			if ( !SetProperty(ref propertyName, ref obj) )
			{
				descriptor = TypeDescriptor.GetProperties(obj)[propertyName];
			}
			if ( !OnComponentChanging(descriptor, out service) )
			{
				return;
			}
			obj.GetType().InvokeMember(propertyName, BindingFlags.SetProperty, null, obj, new object[]{ value });
			service.OnComponentChanged(comp, descriptor, null, null);
		}

		/// <summary>
		/// Walks every segment except the last and rewrites both arguments. For example, "A.B.C"
		/// leaves obj as comp.A.B and the name as "C". Returns true only when the name contained a
		/// dot.
		/// </summary>
		private static bool SetProperty(ref string propertyName, ref object obj)
		{
			if (propertyName.Contains("."))
			{
				string[] strArray = propertyName.Split(new char[]{ '.' });
				for (int i = 0; i < (strArray.Length - 1); i++)
				{
					obj = obj.GetType().InvokeMember(strArray[i], BindingFlags.GetProperty, null, obj, null);
				}
				propertyName = strArray[strArray.Length - 1];
				return true;
			}
			return false;
		}
	}
}
