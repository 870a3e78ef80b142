/*
 * A Windows Forms designer for building and editing gadgets made of one or more data items, such
 * as charts, radial gauges and maps, stored in gadget files that may carry a digital signature.
 * The constructors call Init to build the menus and toolbar, set up m_globalInfo, and then call
 * Start to sync controls with it. File, dialog and dirty-tracking behaviour comes from overrides
 * of ConfigurationFormBase hooks: OpenDocument, SaveDocument, the dialog configurators and
 * MarkDirty. Item edits go through NewDataControl, ApplyDataSource and DeleteChart, while
 * OnBaseInfoChanged keeps the cached m_baseInfo pointed at the current item. The signing
 * certificate is read into m_gadgetCert on load and used on save, and the last gadget folder is a
 * static shared by every instance, written to user settings on close.
 */
namespace ValnoVo.Configuration
{
	using System;
	using System.IO;
	using System.Text;
	using System.Xml;
	using System.Drawing;
	using System.Windows.Forms;
	using System.Collections;
	using System.ComponentModel;
	using Microsoft.Win32;
	using CAPICOM;
	using ValnoVo.Data;

	//---------------------------------------------------------
	internal class GadgetDesignerForm : ConfigurationFormBase
	{
        /// <summary>
        /// Menu items and separators declared here are created, named and given their click or
        /// drop-down handlers in InitializeComponent.
        /// </summary>
        private ToolStripMenuItem m_refreshEnabledCmd;
        private ToolStripMenuItem refreshRateToolStripMenuItem;
        private ToolStripMenuItem m_newItemCmd;
        private ToolStripMenuItem m_gadgetNameCmd;
        private ToolStripSeparator toolStripSeparator9;
        private ToolStripMenuItem checkForUpdatesToolStripMenuItem;
        /// <summary>
        /// Its three sub-items are added in the order Automatic, Always, Never, and the drop-down
        /// handler maps TriState values to check marks by that position.
        /// </summary>
        private ToolStripMenuItem KeepConnectionMenuItem;
        private ToolStripMenuItem ConnectionAutoMenuItem;
        private ToolStripMenuItem ConnectionTrueMenuItem;
        private ToolStripMenuItem ConnectionFalseMenuItem;
        private ToolStripMenuItem m_hideFromTaskbarCmd;
        private ToolStripMenuItem m_personalizableCmd;
        private ToolStripSeparator toolStripSeparator10;
        private ToolStripMenuItem m_exitToolStripMenuItem;
        private ToolStripMenuItem m_packageToolStripMenuItem;
        private ToolStripMenuItem m_securitySettingsToolStripMenuItem;
        private ToolStripSeparator toolStripSeparator11;
        private ToolStripMenuItem m_cutCmd;
        private ToolStripMenuItem m_copyCmd;
        private ToolStripMenuItem m_pasteCmd;
        private ToolStripSeparator toolStripSeparator12;
        /// <summary>
        /// Disposed by Dispose only when disposing and non-null.
        /// </summary>
        private Container components = null;

		//-----------------------------------------------------
		public GadgetDesignerForm()
		{
			// Init must run before anything else, because every later step enables, disables or
			// reads controls that InitializeComponent creates.
			this.Init();

            // The parameterless constructor always treats the gadget as new, so OnShown always
            // shows the first-gadget prompt.
            m_isNewGadget = true;
        }

        //-----------------------------------------------------
        public GadgetDesignerForm(GadgetFileEntry globalInfo) : base(globalInfo.Source)
        {
            // The same Init runs for every constructor, so all three start with the same menus,
            // toolbar handlers and a dirty document.
            this.Init();

            // A gadget opened from a path is already populated, so the first-gadget prompt in
            // OnShown only appears when no path was given.
            m_isNewGadget = String.IsNullOrEmpty(globalInfo.Source);

            // Start initializing the form
            //
            m_globalInfo = new GlobalInfo(globalInfo, this);
            // Only an unsaved gadget gets its secure text implementation from the user's settings
            // here; a gadget opened from a path skips this step.
            if (m_isNewGadget)
                ApplySecureTextSetting();

            // The certificate must be applied after m_globalInfo exists, because ReadCertificate
            // sets UseData on it and ApplyCertificate may refresh the current item.
            ApplyCertificate(globalInfo.Source, globalInfo.m_certificateSource, globalInfo.m_certificate);
            
            // Complete the initialization
            //
            this.Start();

            // A gadget opened from its file starts unchanged (Init marks a new gadget changed).
            if (!m_isNewGadget)
                SetDirty(false);
        }

        //-----------------------------------------------------
        public GadgetDesignerForm(GlobalInfo globalInfo, bool addChart)
		{
			// This constructor passes nothing to the base constructor, unlike the file
			// constructor, which passes the file's source path.
			this.Init();

            // The caller's GlobalInfo is used as given rather than built from a file entry, so
            // edits made here change the caller's object.
            m_globalInfo = globalInfo;
            m_isSidebarStarting = false;

            // The GlobalInfo is attached to this form before Start runs, since Start refreshes
            // controls from it.
            m_globalInfo.AssignForm(this, true, false, false);

            // Start reads this flag to remove the minimize and maximize boxes.
            m_designerMode = true;

            // When this form is given an existing GlobalInfo, the first-gadget prompt in OnShown
            // only runs if the caller asked for a new chart.
            m_isNewGadget = addChart;

            // Complete the initialization
            //
            this.Start();

            // In this mode the form edits a GlobalInfo owned by its caller, so file commands and
            // signing are turned off; they are set after Start so that Start cannot re-enable
            // them.
            m_newFileMenu.Enabled = false;
            m_openFileMenu.Enabled = false;
            m_saveFileMenu.Enabled = false;
            m_saveAsFileMenu.Enabled = false;
            m_recentFilesMenu.Enabled = false;
            m_digitalSignatureToolStripMenuItem.Enabled = false;
        }

        //-----------------------------------------------------
        static GadgetDesignerForm()
        {
            // Runs once per process. The remembered folder is shared by every designer instance
            // and written back to the registry when a form closes.
            m_lastGadgetPath = AppHelpers.ReadUserSettingOrNull("GadgetPath", null);
        }

        //-----------------------------------------------------
        public override int GetFormatVersion()
		{
			// A constant override; every instance of this form returns the same value.
			return 11;
		}

        //-----------------------------------------------------
        public override int GetStorageKind()
        {
            return 4;
        }

        //-----------------------------------------------------
        public override int GetSizeClass()
		{
			return 3;
		}

        //-----------------------------------------------------
        public override string GetProductName()
		{
			// Also used as the caption of the missing-private-key message in ReadCertificate.
			return "ValnoVo Creator";
		}

        //-----------------------------------------------------
        internal override void ConfigureDataSource(object sender, EventArgs e)
        {
            // Builds a property sheet from GadgetSelection pages seeded with the current item's
            // data source, so the dialog opens showing the existing connection.
            PropertySheetHost sheet = new PropertySheetHost();
            GadgetSelection selection = new GadgetSelection(m_globalInfo);
            selection.DataSource = m_baseInfo.DataSource;

            selection.AddPages(sheet);
            sheet.SetCaption(Resources.ConnectGadget);
            sheet.SetIcon(AppHelpers.GetMainIcon());

            // Applied to the sheet after the pages are added and before the sheet is shown.
            ConfigurationFormBase.FixConfigControls(sheet);

            // Cancelling leaves both the selection settings and the current item's data source
            // unchanged.
            if (sheet.Run(this) == DialogResult.OK)
            {
                // Settings are saved before the source is applied, so ApplyDataSource and the
                // panes it reloads see the saved selection.
                selection.SaveSettings();
                ApplyDataSource(selection.DataSource);
            }
        }

        //-----------------------------------------------------
        private void Init()
		{
			// Creates every menu, toolbar and control referenced by the rest of Init.
			InitializeComponent();

			// Every new form starts dirty; the file constructor clears this after Start when it
			// opened an existing file.
			m_dirty = true;

			UpdateButtons();

			// With UserPaint and AllPaintingInWmPaint the form paints itself in WM_PAINT and
			// ignores background erase messages, which OnPaint relies on when it draws the toolbar
			// header.
			SetStyle(System.Windows.Forms.ControlStyles.UserPaint |
						System.Windows.Forms.ControlStyles.AllPaintingInWmPaint, true);

			// Delete stays off until UpdateNavigation finds two or more items.
			m_removeCurrentMenu.Enabled = false;
			m_removeCurrentTBtn.Enabled = false;

			// The recent-files list is built over m_recentFilesMenu with a registry path under
			// Settings.RegistryKeyName, and each entry click goes to OnRecentFileMenuClick.
			m_recentFiles =  new RecentFilesMenu(10,
															Settings.RegistryKeyName + "\\Gadgets",
															m_recentFilesMenu, 
															new EventHandler(OnRecentFileMenuClick));

            // The signing menu is turned off here when signing is unavailable, and ReadCertificate
            // returns early on the same check, so neither path can set a certificate.
            if (GadgetHelper.IsSigningUnavailable())
            {
                m_digitalSignatureToolStripMenuItem.Enabled = false;
            }
            
			this.InitializeWindowsStyle( ItemsToolStrip );
            // These three toolbar buttons are wired here, through the delayed timer handlers
            // below; the open, save and remove buttons are wired directly in InitializeComponent.
            m_newFileCmd.Click += new EventHandler(OnNewFileButtonClick);
            m_connectToDataTBtn.Click += new EventHandler(OnDataButtonClick);
            m_newItemTBtn.Click += new EventHandler(OnAddItemButtonClick);
		}

        //-----------------------------------------------------
        void OnNewFileButtonClick(object sender, EventArgs e)
        {
            // The toolbar click is handled on a one-millisecond timer so the dialog opens after
            // the click event finishes. Each click creates its own timer, which is stopped in its
            // Tick handler.
            Timer timer = new Timer();
            // One millisecond is the shortest interval, so the command runs on the next timer
            // message after the click returns.
            timer.Interval = 1;
            timer.Tick += new EventHandler(OnDelayedNewFile);
            timer.Enabled = true;
        }

        void OnDelayedNewFile(object sender, EventArgs e)
        {
            // Each timer is stopped on its first tick so the delayed command runs exactly once per
            // click.
            Timer timer = (Timer)sender;
            timer.Stop();
            timer.Enabled = false;
            OnNewFileMenuClick(null, e);
        }

        /// <summary>
        /// Same delayed pattern as the new-file button: the data source dialog opens on the first
        /// tick of a fresh timer.
        /// </summary>
        void OnDataButtonClick(object sender, EventArgs e)
        {
            Timer timer = new Timer();
            timer.Interval = 1;
            timer.Tick += new EventHandler(OnDelayedData);
            timer.Enabled = true;
        }

        /// <summary>
        /// Stops its own timer before opening the dialog, so a modal dialog pumping messages cannot
        /// tick it a second time.
        /// </summary>
        void OnDelayedData(object sender, EventArgs e)
        {
            Timer timer = (Timer)sender;
            timer.Stop();
            timer.Enabled = false;
            // Passes a null sender, so ConfigureDataSource receives null as its sender.
            OnChooseDataSourceMenuClick(null, e);
        }

        /// <summary>
        /// Same delayed pattern, opening the add-item prompt after the toolbar click finishes.
        /// </summary>
        void OnAddItemButtonClick(object sender, EventArgs e)
        {
            Timer timer = new Timer();
            timer.Interval = 1;
            timer.Tick += new EventHandler(OnDelayedAddItem);
            timer.Enabled = true;
        }

        void OnDelayedAddItem(object sender, EventArgs e)
        {
            Timer timer = (Timer)sender;
            timer.Stop();
            timer.Enabled = false;
            // Reaches the same add-item prompt as the Edit menu's Add Item command.
            OnAddDataControlMenuClick(null, e);
        }

        //-----------------------------------------------------
        private void Start()
		{
			// Syncs controls, reopens a closed property pane and sets navigation before the
			// recent-files list is loaded.
			RefreshState();

            // Only the constructor given an existing GlobalInfo sets this flag, so only that mode
            // loses the minimize and maximize boxes.
            if (m_designerMode)
            {
                this.MinimizeBox = false;
                this.MaximizeBox = false;
            }

            InitialiseMRU();
        }

        //-----------------------------------------------------
        protected override void OnShown(EventArgs e)
        {
            // Base handling runs first, so Shown subscribers run before the modal first-gadget
            // prompt opens.
            base.OnShown(e);

            // m_isNewGadget is false when the form opens an existing file or an embedded item, so no
            // first-gadget prompt appears in those cases.
            if (!m_isNewGadget) return;

            // Initial control that shows up when starting to design a gadget
            //
            try
            {
                // The last argument allows cancelling; a cancelled prompt returns null and the
                // default chart stays in place.
                GadgetSelection dataSourceOptions = ConfigurationFormBase.GetConnectGadgetOptions(
                    m_globalInfo,
                    this,
                    Resources.FirstGadget,
                    true,
                    true);

                // Null means the prompt was cancelled, so the default item is kept as it is.
                if (dataSourceOptions == null) return;

                // A chart already exists as the default item, so choosing a chart only attaches
                // its data source. Any other control type replaces the current item, because add
                // is false.
                if (dataSourceOptions.ControlType == "Chart")
                {
                    if (dataSourceOptions.DataSource != null)
                    {
                        // Without a data source the default chart is left untouched, and the
                        // document is not marked dirty by this path.
                        ApplyDataSource(dataSourceOptions.DataSource);
                    }
                }
                else
                {
                    // Replace mode with no stream builds the chosen type with its defaults in
                    // place of the default chart.
                    NewDataControl(
                        dataSourceOptions.ControlType,
                        dataSourceOptions.DataSource,
                        false);
                }
            }
            catch (Exception error)
            {
                // A failure in the prompt is shown as a plain message and the designer stays open
                // with whatever item it had.
                MessageBox.Show(error.Message);
            };
        }

        //-----------------------------------------------------
        public override void ApplyDataSource(object dataSource)
        {
            // The cast throws for a non-null source that does not implement IDataSource; null is
            // allowed and stored as is.
            m_baseInfo.DataSource = (IDataSource)dataSource;
            // The item is flagged as having custom data only when a source is set. A null source
            // clears the flag.
            m_globalInfo.Items[m_globalInfo.CurrentChart].HasData = dataSource != null;

            // Routes through the MarkDirty override, so the current item's own Dirty flag is also
            // set when the base accepts the change.
            MarkDirty();

            // A closed property pane is reopened without its tool strip. An open pane is only
            // moved to the current item, so its layout stays as it is.
            if (m_propertyGridForm.IsClosed())
            {
                m_propertyGridForm.ShowPane();
                m_propertyGridForm.HideToolStrip();
            }
            else
            {
                m_propertyGridForm.SetCurrent(true);
            }

            // The data connection pane is reloaded only if it has been created.
            if (m_dataConnectionForm != null)
            {
                m_dataConnectionForm.Reload();
            }

            // Populate runs last so the grid shows the data source and item state set above.
            m_propertyGridForm.Populate();
        }

        //-----------------------------------------------------
        public override bool SupportsPreview()
        {
            return true;
        }

        //-----------------------------------------------------
        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);

            if (ItemsToolStrip != null)
            {
                // The header is drawn only when the toolbar uses a SelectionRenderer; with any
                // other renderer only the base painting applies.
                SelectionRenderer headerRenderer = ItemsToolStrip.Renderer as SelectionRenderer;

                if (headerRenderer != null)
                {
                    e.Graphics.FillRectangle(Brushes.Red, new Rectangle(ItemsToolStrip.Location, ItemsToolStrip.Size));
                    // The header rectangle is the toolbar's full bounds in form coordinates.
                    headerRenderer.RenderHeader(e.Graphics, new Rectangle(ItemsToolStrip.Location, new Size(ItemsToolStrip.Width, ItemsToolStrip.Height)));
                }
            }
        }

        //-----------------------------------------------------
        protected override void SaveDocument()
        {
            // The version is raised at most once per save. With more than one item it is raised
            // only if the current item changed, so switching items alone does not change the
            // version.
            if (NeedsToSave())
            {
                // Example: a single-item gadget at version 4 that needs saving is saved as version
                // 5. With three items and an unchanged current item, version 4 is kept.
                if (m_globalInfo.Items.Count <= 1 || m_baseInfo.Dirty)
                {
                    m_baseInfo.Version += 1;
                }
            }

            // Without a certificate the file is saved plainly. With one, signing writes the file
            // instead, so there is no second plain save.
            if (m_gadgetCert == null)
            {
                // The plain save writes to m_fileName, which ApplySaveFile or the base open path
                // has set.
                m_globalInfo.SavePGF(m_fileName);
                return;
            }

            AppHelpers.SignAndSaveXml(m_globalInfo, m_gadgetCert, m_fileName);
        }

        //-----------------------------------------------------
        protected override void ConfigureSaveDialog(SaveFileDialog dlg)
        {
            // Both dialogs use the same filter and the same remembered folder, so open and save
            // start in the place of the last file used.
            dlg.Filter = Settings.GadgetFilter;
            // m_lastGadgetPath may still be null before any file has been opened or saved in this
            // process and nothing was stored in user settings.
            dlg.InitialDirectory = AppHelpers.GetExistingFolderOrDefault(m_lastGadgetPath);
        }

        //-----------------------------------------------------
        protected override void ApplySaveFile(SaveFileDialog dlg)
        {
            // The chosen name replaces m_fileName before SaveDocument writes, so the save goes to
            // the new file.
            m_fileName = dlg.FileName;
            // The folder from the last save becomes the starting folder for the next open or save
            // dialog, and it is written to the registry on close.
            m_lastGadgetPath = Path.GetDirectoryName(m_fileName);

            // Saving under a new name gives the gadget a fresh identity, so the copy does not
            // share a GUID with the file it came from.
            m_globalInfo.ResetGuid();
            // The title is refreshed after the name and GUID change, so it shows the new file
            // name.
            UpdateFileTitle();
        }

        //-----------------------------------------------------
        protected override void ConfigureOpenDialog(OpenFileDialog dlg)
        {
            dlg.Filter = Settings.GadgetFilter;
            dlg.InitialDirectory = AppHelpers.GetExistingFolderOrDefault(m_lastGadgetPath);
        }

        //-----------------------------------------------------
        private void RefreshState()
        {
            // Controls are synced first, then the property pane is reopened if closed, then the
            // navigation commands are set for the current item count.
            UpdateControls();

            if (m_propertyGridForm.IsClosed())
            {
                m_propertyGridForm.ShowPane();
            }

            UpdateNavigation();
        }

        //-----------------------------------------------------
        private void UpdateNavigation()
        {
            // Item count and current index are read from GlobalInfo each time, so every caller
            // gets states for the gadget as it is now.
            int count = m_globalInfo.NumCharts;
            int current = m_globalInfo.CurrentChart;
            // At least one item must always remain, so delete is enabled only when there are two
            // or more. For example, with 3 items and current = 2, Next is off and Previous is on.
            bool canRemove = count > 1;

            m_removeCurrentMenu.Enabled = canRemove;
            m_removeCurrentTBtn.Enabled = canRemove;
            // Example: with 2 items and current 0, Next is on and Previous off; with a single item
            // both are off and delete is off.
            m_itemNextCmd.Enabled = current < count - 1;
            m_itemPreviousCmd.Enabled = current > 0;
        }

        //-----------------------------------------------------
        private void ReadCertificate(string path, CertificateSource source, object certificate)
        {
            // Cleared first, so each early return leaves no certificate from an earlier file.
            m_gadgetCert = null;

            // Unsaved gadgets and machines without signing support keep no certificate. UseData is
            // left unchanged in those cases.
            if (String.IsNullOrEmpty(path)) return;

            if (GadgetHelper.IsSigningUnavailable()) return;

            if (source != CertificateSource.None)
            {
                m_gadgetCert = certificate as Certificate;
                // For a caller-supplied source, data is used only when the signature covers data.
                // A plain Signed source turns UseData off.
                m_globalInfo.UseData = source == CertificateSource.SignedWithData;
                return;
            }

            object signer;
            string subject;
            // With no certificate from the caller, the file on disk is checked and the signer
            // returned through the out parameter.
            source = GadgetHelper.VerifySignature(path, out signer, out subject);

            if (source == CertificateSource.SignedWithData || source == CertificateSource.Signed)
            {
                // A signed result is taken to come with a CAPICOM Certificate in signer.
                Certificate signerCertificate = (Certificate)signer;

                // Only a certificate with its private key can sign again on save. Without it the
                // user is told, and the file will save unsigned.
                if (signerCertificate.HasPrivateKey())
                {
                    m_gadgetCert = signerCertificate;
                }
                else
                {
                    MessageBox.Show(Resources.MissingPrivateKey, GetProductName());
                }
            }
            else
            {
                m_gadgetCert = null;
            }

            // After checking a file's signature, data is used whether or not it was signed or the
            // key was found.
            m_globalInfo.UseData = true;
        }

        //-----------------------------------------------------
        private void ApplyCertificate(string path, CertificateSource source, object certificate)
        {
            // A signature error is reported but does not stop loading; the gadget opens unsigned
            // and the refresh below still runs.
            try
            {
                // Any exception thrown while reading the certificate is caught here, including a
                // failing cast or signature check.
                ReadCertificate(path, source, certificate);
            }
            catch (Exception error)
            {
                MessageBox.Show(error.Message);
            }

            // UseData is only changed by ReadCertificate on some paths, so for an unsaved gadget
            // this test sees the value UseData already had.
            if (m_globalInfo.UseData)
            {
                // -1 is passed through to Refresh together with the default refresh mode.
                m_globalInfo.m_currBaseInfo.Refresh(-1, 0);
            }
        }

        //-----------------------------------------------------
        protected override void OpenDocument(string fileName)
        {
            // Loads the gadget file into the shared GlobalInfo before the size, signature and pane
            // updates that depend on it.
            m_globalInfo.LoadPGF(fileName, null, true);

            // Files with no predefined size are given the Large preset. Files that have a size are
            // only fitted to it.
            if (m_globalInfo.PredefinedSize == PredefinedSize.None)
            {
                // Converts from the file's own preset, which is None here, to Large, with no view
                // flags.
                m_globalInfo.ApplyPredefined(m_globalInfo.PredefinedSize, PredefinedSize.Large, ViewFlags.None);
            }
            else
            {
                // A file that names a preset keeps it, and the form is resized to match.
                m_globalInfo.AdjustFormSize(false);
            }

            // The signature is checked after loading, with no certificate given by a caller, so it
            // is read from the file itself.
            ApplyCertificate(fileName, CertificateSource.None, null);

            // A successful open updates the remembered folder, just as a save does.
            m_lastGadgetPath = Path.GetDirectoryName(fileName);

            // Loading and resizing mark the document dirty, so dirty is cleared only after all
            // loading steps.
            SetDirty(false);
            // The property grid and navigation are refreshed last, after the dirty flag is
            // cleared, so they show the loaded, unchanged document.
            m_propertyGridForm.Populate();
            RefreshState();
        }

        //-----------------------------------------------------
        internal static bool ShowGadgetDialog(Control owner, GlobalInfo globalInfo, string caption, bool allowCancel, bool useDefault)
        {
            // The fourth argument is fixed to true, and allowCancel decides whether the prompt may
            // be cancelled.
            GadgetSelection selection = ConfigurationFormBase.GetConnectGadgetOptions(globalInfo, owner, caption, true, allowCancel);
            // Defaults for the case where the prompt is cancelled but useDefault is set: a Chart
            // with no data source.
            string controlType = "Chart";
            object dataSource = null;

            // If the dialog is cancelled and useDefault is set, an empty chart is created instead
            // of aborting.
            if (selection == null)
            {
                // Example: cancelling with useDefault false returns false and leaves globalInfo
                // untouched; with useDefault true it goes on to Init with Chart and null.
                if (!useDefault) return false;
            }
            else
            {
                controlType = selection.ControlType;
                dataSource = selection.DataSource;
            }

            // Earlier content is cleared before Init builds the new first item.
            globalInfo.PrepareForLoading();
            globalInfo.Init(controlType, dataSource);

            // True means globalInfo now holds a freshly initialized gadget with one first item.
            return true;
        }

        //-----------------------------------------------------
        protected override bool BuildGadget(bool useDefault)
        {
            // If the dialog returns false, the method returns before any size change or secure
            // text setup, so the gadget keeps its state.
            if (!ShowGadgetDialog(this, m_globalInfo, Resources.BuildGadget, true, useDefault)) return false;

            // Saved so the gadget can be returned to its own preset after building at Large.
            PredefinedSize originalSize = m_globalInfo.PredefinedSize;
            // The gadget is built at the Large size and converted back to the original preset
            // afterwards, so items scale from a known base.
            m_globalInfo.PredefinedSize = PredefinedSize.Large;

            // A rebuilt gadget gets the secure text implementation from the user's settings, as a
            // new gadget does in the file constructor.
            ApplySecureTextSetting();

            if (originalSize != PredefinedSize.Large)
            {
                // Converts from Large back to the size the gadget had before building.
                m_globalInfo.Size = m_globalInfo.ApplyPredefined(PredefinedSize.Large, originalSize, ViewFlags.None);
            }

            // The base build runs after the size and secure text are set up, so it works on the
            // prepared gadget.
            return base.BuildGadget(useDefault);
        }

        //-----------------------------------------------------
        /// <summary>
        /// A new gadget, and its first item, protect passwords as the user's security settings say.
        /// </summary>
        private void ApplySecureTextSetting()
        {
            // The secure text implementation is chosen by a type name stored in the registry.
            // Type.GetType returns null for a name it cannot resolve.
            string typeName = AppHelpers.ReadUserSetting("Type", "ValnoVo.DpapiText", "SecuritySettings");
            // Without an assembly-qualified name, Type.GetType only looks in the calling assembly
            // and the core library.
            Type secureTextType = Type.GetType(typeName);
            // The chosen type is created through its public parameterless constructor.
            ISecureText secureText = secureTextType.GetConstructor(Type.EmptyTypes).Invoke(null) as ISecureText;

            IPersistableWrapper persistable = secureText as IPersistableWrapper;
            if (persistable != null)
            {
                // Implementations that can be persisted load their settings from the current
                // user's SecuritySettings key. False is passed to Serialize for this read.
                RegistryPersistReader store = new RegistryPersistReader(Registry.CurrentUser, Settings.RegistryKeyName + "\\SecuritySettings");
                // Implementations that are not persistable skip this block and keep their
                // constructor defaults.
                persistable.Serialize(false, store);
                // The registry reader is closed right after the single read.
                store.Close();
            }

            // Gadget and current item share the same instance, so a change made to it applies to
            // both.
            m_globalInfo.SecureText = secureText;
            m_globalInfo.m_currBaseInfo.SecureText = secureText;
        }

        //-----------------------------------------------------
        private void OnNewFileMenuClick(object sender, EventArgs e)
        {
            // NewDocument runs first, so the cached item fetched next is the one it created.
            NewDocument();

            // NewDocument replaces the current item, so the cached m_baseInfo must be taken again
            // before the selection is shown.
            m_baseInfo = m_globalInfo.m_currBaseInfo;

            // The new item is selected in the designer and the controls are refreshed for its
            // single-item state.
            ShowSelection(m_baseInfo.m_control);
            RefreshState();
        }

        //-----------------------------------------------------
        private void OnOpenFileMenuClick(object sender, EventArgs e)
        {
            OpenFile();
        }

        //-----------------------------------------------------
        private void OnSaveMenuClick(object sender, EventArgs e)
		{
			SaveFile();
		}

        //-----------------------------------------------------
        private void OnSaveAsFileMenuClick(object sender, EventArgs e)
        {
            SaveFileAs();
        }

        //-----------------------------------------------------
        private void OnViewMenuClick(object sender, EventArgs e)
		{
			PerformGadgetView(sender);
		}

        //-----------------------------------------------------
        private void NewDataControl(string controlType, object dataSource, bool add, Stream stream)
        {
            // Describes the item to add: its control type, whether it is appended or replaces the
            // current item, and any serialized data.
            PresenterSpec entry = new PresenterSpec();
            entry.Identifier = controlType;
            // Add appends after the existing items. Replace overwrites the current item, which is
            // how the first-gadget prompt swaps out the default chart.
            entry.Actions = add ? PresenterActions.Add : PresenterActions.Replace;

            // With a stream, the item is built from serialized XML, as in paste. Without one, it
            // gets the defaults for its type.
            if (stream != null)
            {
                entry.DataStream = stream;
            }

            // AddFile returns the new entry's index, which LoadMulti then loads; the second
            // argument is passed as null.
            int index = m_globalInfo.AddFile(entry, null);
            // LoadMulti makes the new entry the current item, so m_currBaseInfo below refers to
            // it.
            m_globalInfo.LoadMulti(index, 0);

            BaseInfo baseInfo = m_globalInfo.m_currBaseInfo;
            // Every item made here, whether from defaults, a prompt or a paste, gets transparency
            // forced on.
            baseInfo.ForceTransparency();

            // A data source is applied only after loading, because ApplyDataSource works on the
            // current item.
            if (dataSource != null)
            {
                ApplyDataSource(dataSource);
            }

            // The override is used here so the new item is flagged as dirty even when no data
            // source was applied.
            MarkDirty();
            // The design panel is redrawn last so it shows the new item with any data source
            // applied.
            m_designPanel.Refresh();
        }

        //-----------------------------------------------------
        private void NewDataControl(string controlType, object dataSource, bool add)
        {
            // The three-argument form passes no stream, so the item is built with the defaults of
            // its type.
            NewDataControl(controlType, dataSource, add, null);
        }

        //-----------------------------------------------------
        private void OnNewItemToolBarButtonClick(object sender, EventArgs e)
		{
			// Appends a default Chart with no data source.
			NewDataControl("Chart", null, true);
		}

        //-----------------------------------------------------
        private void OnNext(object sender, EventArgs e)
		{
			// Moves the current item by one; UpdateNavigation keeps Next and Previous disabled
			// where the step would leave the item range.
			m_globalInfo.MoveCurrent(1);
		}

        //-----------------------------------------------------
        private void OnPrevious(object sender, EventArgs e)
		{
			m_globalInfo.MoveCurrent(-1);
		}

        //-----------------------------------------------------
        protected override bool MarkDirty()
		{
			// The item's dirty flag is set only when the base class accepted the change.
			// SaveDocument uses it to decide whether to raise the version.
			if (!base.MarkDirty()) return false;

			// Sets the flag on the current item from GlobalInfo rather than the cached m_baseInfo.
			m_globalInfo.m_currBaseInfo.Dirty = true;

			return true;
		}

        //-----------------------------------------------------
        protected override void ApplyPropertyBindings(IComponent component, IDictionary targets,
												PropertyDescriptorCollection serializedPropertyds, 
												PropertyDescriptorCollection allPropertyds)
		{
			// Base bindings are applied first, then the named properties are matched against the
			// gadget or the current item.
			base.ApplyPropertyBindings(component, targets, serializedPropertyds, allPropertyds);
			
			// The component's runtime type is the type passed when matching each named property.
			Type componentType = component.GetType();

			// Caption and Sidebar are matched among serialized properties only. Name and
			// RefreshInterval are matched among all properties of the current item.
			AssignValuesToEqualProperties(componentType, m_globalInfo, targets, "Caption", serializedPropertyds);
			AssignValuesToEqualProperties(componentType, m_globalInfo, targets, "Sidebar", serializedPropertyds);
			AssignValuesToEqualProperties(componentType, m_baseInfo,   targets, "Name", allPropertyds);
			AssignValuesToEqualProperties(componentType, m_baseInfo,   targets, "RefreshInterval", allPropertyds);
		}

        //-----------------------------------------------------
        protected override void OnBaseInfoChanged(ChangeAction action, BaseInfo baseInfo, int currentChart, int currentFile)
		{
			// m_updatingCombo is set before the selection changes, so combo updates caused by the
			// switch can be told apart from user edits.
			m_updatingCombo = true;

			// The cached item is replaced before ShowSelection and the refresh, so handlers that
			// read m_baseInfo see the new current item.
			m_baseInfo = baseInfo;

			ShowSelection(baseInfo.m_control);
			m_designPanel.Refresh();
			// The current index may have changed, so Next, Previous and delete states are
			// recomputed.
			UpdateNavigation();
		}

        //-----------------------------------------------------
        private void OnViewDataConnectionMenuClick(object sender, EventArgs e)
		{
			PerformDataConnectionView(sender);
		}

        //-----------------------------------------------------
        private void OnNewGaugeClick(object sender, EventArgs e)
        {
            // Appends a Radial item with its defaults and no data source, as the chart command
            // does for charts.
            NewDataControl("Radial", null, true);
        }

        //-----------------------------------------------------
        private void OnNewMapClick(object sender, EventArgs e)
        {
            // Appends a Map item with its defaults and no data source.
            NewDataControl("Map", null, true);
        }

        //-----------------------------------------------------
        internal override bool ShowsDesignSurface()
        {
            return true;
        }

        //-----------------------------------------------------
        private void DeleteChart()
        {
            // Removes whatever item is current. UpdateNavigation and the cut handler keep this
            // from being reached with one item.
            m_globalInfo.RemoveItem(m_globalInfo.CurrentChart);
            // Uses SetDirty, not MarkDirty, so no item's Dirty flag is set. If the gadget is later
            // saved with two or more items left and the new current item is clean, SaveDocument
            // keeps the version.
            SetDirty(true);
        }

        //-----------------------------------------------------
        private void OnRemoveCurrentMenuClick(object sender, EventArgs e)
		{
			// The prompt names the current item's type in lower case; only a Yes answer deletes.
			if (
                DialogResult.Yes == GadgetHelper.MessageBox(this, null, "DeleteGadgetMessage",
                    MessageBoxButtons.YesNo,
                    MessageBoxIcon.Question,
                    Resources.DeleteGadget,
                    m_currentDataControlName.ToLowerInvariant())
                )
            {
                DeleteChart();
            }
		}

        //-----------------------------------------------------
        private void OnDigitalSignatureMenuItemClick(object sender, EventArgs e)
        {
            // Opens a certificate picker; cancelling leaves m_gadgetCert as it was.
            CertificateDialog certificateDialog = new CertificateDialog();
            if (certificateDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                // Choosing a certificate only marks the document dirty. The signature is written
                // at the next save.
                m_gadgetCert = certificateDialog.GetSelectedCertificate();
                SetDirty(true);
            }
        }

        //-----------------------------------------------------
        private void OnAddDataControlMenuClick(object sender, EventArgs e)
		{
            // Same prompt as the first-gadget prompt, but the chosen item is appended rather than
            // replacing the current one.
            GadgetSelection dataSourceOptions = ConfigurationFormBase.GetConnectGadgetOptions(
                                                                        m_globalInfo,
                                                                        this,
                                                                        Resources.AddGadget,
                                                                        true,
                                                                        true);
            // A cancelled prompt adds nothing.
            if (dataSourceOptions == null) return;

            NewDataControl(dataSourceOptions.ControlType, dataSourceOptions.DataSource, true);
        }

        //-----------------------------------------------------
        protected override void OnClosed(EventArgs e)
        {
            // Base close handling runs before the folder is written to user settings.
            base.OnClosed(e);

            // An empty folder is not written, so the last saved value in the registry stays.
            if (!String.IsNullOrEmpty(m_lastGadgetPath)) AppHelpers.WriteUserSettingOrNull("GadgetPath", m_lastGadgetPath);
        }

        //-----------------------------------------------------
        private void OnChooseDataSourceMenuClick(object sender, EventArgs e)
		{
			// Menu and delayed toolbar paths both end in the same property sheet.
			ConfigureDataSource(sender, e);
		}

        //-----------------------------------------------------
        private void OnShowAsPrompt(object sender, EventArgs e)
		{
            // Prompt and Desktop choices pass their GadgetMode, with a null second argument, to
            // PerformDisplayMethod.
            PerformDisplayMethod(GadgetMode.Prompt, null);
		}

        //-----------------------------------------------------
        private void OnShowAsDesktop(object sender, EventArgs e)
		{
            PerformDisplayMethod(GadgetMode.Desktop, null);
		}

        //-----------------------------------------------------
        private void OnGadgetNameMenuItemClick(object sender, EventArgs e)
		{
            PerformGeneral(sender, e);
		}

        //-----------------------------------------------------
        private void OnDisplayMethodDropDownOpening(object sender, EventArgs e)
        {
            PerformDisplayMethodOpening(sender, e);
        }

        //-----------------------------------------------------
        private void OnFloatingWindowMenuItemClick(object sender, EventArgs e)
		{
			PerformFloating(sender, e);
		}

        //-----------------------------------------------------
        private void OnAlwaysOnTopMenuItemClick(object sender, EventArgs e)
		{
			PerformAlwaysOnTop(sender, e);
		}

        //-----------------------------------------------------
        private void OnDesktopSettingsDropDownOpening(object sender, EventArgs e)
        {
            PerformDesktopSettingsOpening(sender, e);
        }

        //-----------------------------------------------------
        private void OnViewToolStrip(object sender, EventArgs e)
		{
			PerformToolstripView(sender);
		}

        //-----------------------------------------------------
        private void OnHelpMenuClick(object sender, EventArgs e)
		{
			PerformHelp(sender, e);
		}

        //-----------------------------------------------------
        private void OnCmdletsHelpMenuClick(object sender, EventArgs e)
        {
            PerformCmdletsHelp(sender, e);
        }

        //-----------------------------------------------------
        private void OnAboutMenuClick(object sender, EventArgs e)
		{
			PerformAbout(sender, e);
		}

        //-----------------------------------------------------
        private void OnDataMenuDropDownOpening(object sender, EventArgs e)
        {
            PerformDataMenuOpening(sender, e);
        }

        //-----------------------------------------------------
        private void OnRefreshEnabledMenuItemClick(object sender, EventArgs e)
		{
			PerformRefreshEnabled();
		}

        //-----------------------------------------------------
        private void OnRefreshRateDropDownOpening(object sender, EventArgs e)
        {
            PerformRefreshRateDropDownOpening(sender, e);
        }

        //-----------------------------------------------------
        private void OnAddItemMenuItemClick(object sender, EventArgs e)
        {
            // The menu command opens the add-item prompt at once, without the timer the toolbar
            // button uses.
            OnAddDataControlMenuClick(sender, e);
        }

        //-----------------------------------------------------
        private void OnCheckUpdate(object sender, EventArgs e)
        {
            PerformCheckUpdate(sender, e);
        }

        //-----------------------------------------------------
        private void OnLayoutMenuItemClick(object sender, EventArgs e)
		{
			PerformLayoutSettings(sender, e);
		}

        //-----------------------------------------------------
        private void OnConnectionAutoMenuItemClick( object sender, EventArgs e )
        {
            // Each KeepConnection option sets the current item only. The check marks are updated
            // the next time the submenu opens.
            m_baseInfo.KeepConnection = TriState.Auto;
        }

        //-----------------------------------------------------
        private void OnConnectionTrueMenuItemClick( object sender, EventArgs e )
        {
			m_baseInfo.KeepConnection = TriState.True;
        }

        //-----------------------------------------------------
        private void OnConnectionFalseMenuItemClick( object sender, EventArgs e )
        {
            m_baseInfo.KeepConnection = TriState.False;
        }

        //-----------------------------------------------------
        private void OnKeepConnectionMenuItemDropDownOpening(object sender, EventArgs e)
		{
			// Update the check marks
            int checkMarkIndex = 0;
            // Values other than the three cases leave index 0, so Automatic is checked.
            switch (m_baseInfo.KeepConnection)
            {
                case TriState.Auto:  checkMarkIndex = 0; break;
                case TriState.True:  checkMarkIndex = 1; break;
                case TriState.False: checkMarkIndex = 2; break;
            }

			// Exactly one entry is checked, and the cast assumes every entry in the submenu is a
			// menu item.
			for (int i = 0; i < KeepConnectionMenuItem.DropDownItems.Count; i++)
				((ToolStripMenuItem)KeepConnectionMenuItem.DropDownItems[i]).Checked = (i == checkMarkIndex);
		}

        //-----------------------------------------------------
        private void OnHideFromAltTabMenuItemClick(object sender, EventArgs e)
        {
            PerformHideFromTaskbar(sender, e);
        }

        //-----------------------------------------------------
        private void OnPersonalizableMenuItemClick(object sender, EventArgs e)
        {
            PerformPersonalizable(sender, e);
        }

        //-----------------------------------------------------
        private void OnExitMenuClick(object sender, EventArgs e)
        {
            PerformExit(sender, e);
        }

        //-----------------------------------------------------
        private void OnPackageToolStripMenuItemClick(object sender, EventArgs e)
        {
        }

        //-----------------------------------------------------
        private void OnSecuritySettingsMenuItemClick(object sender, EventArgs e)
        {
            // The using block disposes the dialog after it closes.
            using (SecuritySettingsDialog dialog = new SecuritySettingsDialog(m_globalInfo))
            {
                // Only OK marks the document changed; Cancel leaves it as it was.
                if (dialog.ShowDialog(this) == DialogResult.OK)
                    SetDirty(true);
            }
        }

        //-----------------------------------------------------
        private void OnCopyCmdClick(object sender, EventArgs e)
        {
            // Copy goes through the same routine that Cut calls before deleting.
            OnCopyMenuItemClick(sender, e);
        }

        //-----------------------------------------------------
        private void OnEditMenuDropDownOpened(object sender, EventArgs e)
        {
            // Paste is enabled for either an item or a group format. Cut is enabled only when
            // removing would leave at least one item.
            m_pasteCmd.Enabled = Clipboard.ContainsData(CustomItem.DataFormat.Name) || Clipboard.ContainsData(CustomGroup.DataFormat.Name);
            m_cutCmd.Enabled = m_globalInfo.NumCharts > 1;
        }

        //-----------------------------------------------------
        private void OnPasteMenuItemClick(object sender, EventArgs e)
        {
            try
            {
                // A null result means no text XML is available, and the paste falls back to
                // reading a data stream from the clipboard.
                string clipBoardData = ConfigurationFormBase.GetClipboardData();
                XmlDocument doc;
                MemoryStream mem;
                XmlTextWriter writer;
                string controlType;

                if (clipBoardData != null)
                {
                    doc = new XmlDocument();
                    // With a null resolver, clipboard XML cannot load external entities or DTDs.
                    doc.XmlResolver = null;
                    // Malformed XML throws here, and the catch reports it as a paste error with
                    // nothing added.
                    doc.LoadXml(clipBoardData);

                    // Each child of Items becomes its own in-memory stream, so pasting a group
                    // adds one item for each child, in document order.
                    foreach (XmlNode node in doc.DocumentElement["Items"].ChildNodes)
                    {
                        mem = new MemoryStream();
                        writer = new XmlTextWriter(mem, Encoding.UTF8);
                        node.WriteTo(writer);
                        // The writer is flushed so all bytes are in the stream before it is
                        // rewound and read.
                        writer.Flush();

                        // The stream is rewound for reading the type, and it is passed on to the
                        // new item after that read.
                        mem.Position = 0;
                        controlType = BaseInfo.GetTypeFromTemplate(mem);

                        // Each pasted item is appended and becomes current, so after pasting a
                        // group the last child in document order is the current item.
                        NewDataControl(controlType, null, true, mem);
                    }
                }
                else
                {
                    // Take stream directly from the clipboard
                    Stream stream = ConfigurationFormBase.GetClipboardDataStream();
                    // The type is read from the clipboard stream before the same stream is handed
                    // to NewDataControl.
                    string streamControlType = BaseInfo.GetTypeFromTemplate(stream);
                    NewDataControl(streamControlType, null, true, stream);
                }
            }

            catch (Exception error)
            {
                // Items added before a failure stay in the gadget; only the remaining ones are
                // skipped.
                AppHelpers.ShowError(this, this, error, "Paste");
            }
        }

        //-----------------------------------------------------
        private void OnCutMenuItemClick(object sender, EventArgs e)
		{
			// The same one-item rule as in the Edit menu check is applied here, so Cut never
			// removes the last item.
			if (m_globalInfo.NumCharts <= 1) return;

			// Copy runs before delete, so the clipboard holds the item that is being removed.
			this.OnCopyMenuItemClick(sender, e);
			this.DeleteChart();
		}

        //-----------------------------------------------------
        protected override void OnKeyDown(System.Windows.Forms.KeyEventArgs e)
		{
            base.OnKeyDown(e);

            Console.WriteLine("OnKeyDown");
		}

        //-----------------------------------------------------
        protected override void Dispose(bool disposing)
		{
            // m_formClosing is only set when disposing is true.
            if (disposing)
            {
                // Marked during explicit disposal only. Finalizer-driven disposal does not set it.
                m_formClosing = 1; 
            }

			// Components are disposed only during explicit disposal, not from a finalizer.
			if (disposing && components != null)
			{
				components.Dispose();
			}

			// Base disposal runs last, after this form's own cleanup.
			base.Dispose(disposing);
		}

        //-----------------------------------------------------
        #region Windows Style UI
#pragma warning disable
        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(GadgetDesignerForm));
            this.m_mainMenu = new System.Windows.Forms.MenuStrip();
            this.m_fileMenu = new System.Windows.Forms.ToolStripMenuItem();
            this.m_newFileMenu = new System.Windows.Forms.ToolStripMenuItem();
            this.m_openFileMenu = new System.Windows.Forms.ToolStripMenuItem();
            this.m_saveFileMenu = new System.Windows.Forms.ToolStripMenuItem();
            this.m_saveAsFileMenu = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator12 = new System.Windows.Forms.ToolStripSeparator();
            this.m_packageToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator5 = new System.Windows.Forms.ToolStripSeparator();
            this.m_securitySettingsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.m_digitalSignatureToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator4 = new System.Windows.Forms.ToolStripSeparator();
            this.m_recentFilesMenu = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator10 = new System.Windows.Forms.ToolStripSeparator();
            this.m_exitToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.m_editMenu = new System.Windows.Forms.ToolStripMenuItem();
            this.m_newItemCmd = new System.Windows.Forms.ToolStripMenuItem();
            this.m_gadgetNameCmd = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator11 = new System.Windows.Forms.ToolStripSeparator();
            this.m_cutCmd = new System.Windows.Forms.ToolStripMenuItem();
            this.m_copyCmd = new System.Windows.Forms.ToolStripMenuItem();
            this.m_pasteCmd = new System.Windows.Forms.ToolStripMenuItem();
            this.m_removeCurrentMenu = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.m_itemNextCmd = new System.Windows.Forms.ToolStripMenuItem();
            this.m_itemPreviousCmd = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator8 = new System.Windows.Forms.ToolStripSeparator();
            this.displayMethodToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.m_displayAsPromptCmd = new System.Windows.Forms.ToolStripMenuItem();
            this.m_displayAsDesktopCmd = new System.Windows.Forms.ToolStripMenuItem();
            this.m_desktopSettingsCmd = new System.Windows.Forms.ToolStripMenuItem();
            this.m_floatingCmd = new System.Windows.Forms.ToolStripMenuItem();
            this.m_alwaysOnTopCmd = new System.Windows.Forms.ToolStripMenuItem();
            this.m_layoutCmd = new System.Windows.Forms.ToolStripMenuItem();
            this.m_hideFromTaskbarCmd = new System.Windows.Forms.ToolStripMenuItem();
            this.m_personalizableCmd = new System.Windows.Forms.ToolStripMenuItem();
            this.m_viewMenu = new System.Windows.Forms.ToolStripMenuItem();
            this.m_previewCmd = new System.Windows.Forms.ToolStripMenuItem();
            this.m_dataConnectionCmd = new System.Windows.Forms.ToolStripMenuItem();
            this.m_ItemsListCmd = new System.Windows.Forms.ToolStripMenuItem();
            this.m_dataViewMenu = new System.Windows.Forms.ToolStripMenuItem();
            this.m_chooseDataSourceCmd = new System.Windows.Forms.ToolStripMenuItem();
            this.m_refreshEnabledCmd = new System.Windows.Forms.ToolStripMenuItem();
            this.refreshRateToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.KeepConnectionMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.ConnectionAutoMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.ConnectionTrueMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.ConnectionFalseMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.m_helpMenu = new System.Windows.Forms.ToolStripMenuItem();
            this.quickStartGuideToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.gadgetCmdletsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator9 = new System.Windows.Forms.ToolStripSeparator();
            this.checkForUpdatesToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator6 = new System.Windows.Forms.ToolStripSeparator();
            this.aboutValnoVoToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.ItemsToolStrip = new System.Windows.Forms.ToolStrip();
            this.m_newFileCmd = new System.Windows.Forms.ToolStripButton();
            this.m_openFileCmd = new System.Windows.Forms.ToolStripButton();
            this.m_saveFileCmd = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
            this.m_newItemTBtn = new System.Windows.Forms.ToolStripButton();
            this.m_removeCurrentTBtn = new System.Windows.Forms.ToolStripButton();
            this.toolStripLabel1 = new System.Windows.Forms.ToolStripLabel();
            this.m_itemsDropDowncmb = new System.Windows.Forms.ToolStripComboBox();
            this.toolStripSeparator3 = new System.Windows.Forms.ToolStripSeparator();
            this.m_connectToDataTBtn = new System.Windows.Forms.ToolStripButton();
            this.toolStripDropDownButtonPalette = new System.Windows.Forms.ToolStripDropDownButton();
            this.toolStripSeparator7 = new System.Windows.Forms.ToolStripSeparator();
            this.toolStripComboBox1 = new System.Windows.Forms.ToolStripComboBox();
            this.m_mainMenu.SuspendLayout();
            this.ItemsToolStrip.SuspendLayout();
            this.SuspendLayout();
            // 
            // m_propertyBox
            // 
            this.m_propertyBox.Location = new System.Drawing.Point(298, 49);
            this.m_propertyBox.Size = new System.Drawing.Size(294, 517);
            // 
            // m_mainMenu
            // 
            this.m_mainMenu.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.m_fileMenu,
            this.m_editMenu,
            this.m_viewMenu,
            this.m_dataViewMenu,
            this.m_helpMenu});
            this.m_mainMenu.Location = new System.Drawing.Point(0, 0);
            this.m_mainMenu.Name = "menuStrip1";
            this.m_mainMenu.Size = new System.Drawing.Size(592, 24);
            this.m_mainMenu.TabIndex = 0;
            this.m_mainMenu.Text = "menuStrip1";
            // 
            // m_fileMenu
            // 
            this.m_fileMenu.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.m_newFileMenu,
            this.m_openFileMenu,
            this.m_saveFileMenu,
            this.m_saveAsFileMenu,
            this.toolStripSeparator12,
            this.m_packageToolStripMenuItem,
            this.toolStripSeparator5,
            this.m_securitySettingsToolStripMenuItem,
            this.m_digitalSignatureToolStripMenuItem,
            this.toolStripSeparator4,
            this.m_recentFilesMenu,
            this.toolStripSeparator10,
            this.m_exitToolStripMenuItem});
            this.m_fileMenu.Name = "fileToolStripMenuItem";
            this.m_fileMenu.ShortcutKeys = System.Windows.Forms.Keys.S | System.Windows.Forms.Keys.Control;
            this.m_fileMenu.Size = new System.Drawing.Size(37, 20);
            this.m_fileMenu.Text = "&File";
            // 
            // m_newFileMenu
            // 
            this.m_newFileMenu.Name = "newToolStripMenuItem";
            this.m_newFileMenu.ShortcutKeys = System.Windows.Forms.Keys.N | System.Windows.Forms.Keys.Control;
            this.m_newFileMenu.Size = new System.Drawing.Size(213, 22);
            this.m_newFileMenu.Text = "&New";
            this.m_newFileMenu.Click += new System.EventHandler(this.OnNewFileMenuClick);
            // 
            // m_openFileMenu
            // 
            this.m_openFileMenu.Name = "openToolStripMenuItem";
            this.m_openFileMenu.ShortcutKeys = System.Windows.Forms.Keys.O | System.Windows.Forms.Keys.Control;
            this.m_openFileMenu.Size = new System.Drawing.Size(213, 22);
            this.m_openFileMenu.Text = "&Open";
            this.m_openFileMenu.Click += new System.EventHandler(this.OnOpenFileMenuClick);
            // 
            // m_saveFileMenu
            // 
            this.m_saveFileMenu.Name = "saveToolStripMenuItem";
            this.m_saveFileMenu.ShortcutKeys = System.Windows.Forms.Keys.S | System.Windows.Forms.Keys.Control;
            this.m_saveFileMenu.Size = new System.Drawing.Size(213, 22);
            this.m_saveFileMenu.Text = "&Save";
            this.m_saveFileMenu.Click += new System.EventHandler(this.OnSaveMenuClick);
            // 
            // m_saveAsFileMenu
            // 
            this.m_saveAsFileMenu.Name = "saveAsToolStripMenuItem";
            this.m_saveAsFileMenu.Size = new System.Drawing.Size(213, 22);
            this.m_saveAsFileMenu.Text = "Save &As...";
            this.m_saveAsFileMenu.Click += new System.EventHandler(this.OnSaveAsFileMenuClick);
            // 
            // toolStripSeparator12
            // 
            this.toolStripSeparator12.Name = "toolStripSeparator12";
            this.toolStripSeparator12.Size = new System.Drawing.Size(210, 6);
            // 
            // m_packageToolStripMenuItem
            // 
            this.m_packageToolStripMenuItem.Name = "packageSidebarGadgetToolStripMenuItem";
            this.m_packageToolStripMenuItem.Size = new System.Drawing.Size(213, 22);
            this.m_packageToolStripMenuItem.Text = "Package Sidebar &Gadget ...";
            this.m_packageToolStripMenuItem.Click += new System.EventHandler(this.OnPackageToolStripMenuItemClick);
            // 
            // toolStripSeparator5
            // 
            this.toolStripSeparator5.Name = "toolStripSeparator5";
            this.toolStripSeparator5.Size = new System.Drawing.Size(210, 6);
            // 
            // m_securitySettingsToolStripMenuItem
            // 
            this.m_securitySettingsToolStripMenuItem.Name = "securitySettingsToolStripMenuItem";
            this.m_securitySettingsToolStripMenuItem.Size = new System.Drawing.Size(213, 22);
            this.m_securitySettingsToolStripMenuItem.Text = "Security Settings ...";
            this.m_securitySettingsToolStripMenuItem.Click += new System.EventHandler(this.OnSecuritySettingsMenuItemClick);
            // 
            // m_digitalSignatureToolStripMenuItem
            // 
            this.m_digitalSignatureToolStripMenuItem.Name = "digitalSignToolStripMenuItem";
            this.m_digitalSignatureToolStripMenuItem.Size = new System.Drawing.Size(213, 22);
            this.m_digitalSignatureToolStripMenuItem.Text = "&Digital Signature ...";
            this.m_digitalSignatureToolStripMenuItem.Click += new System.EventHandler(this.OnDigitalSignatureMenuItemClick);
            // 
            // toolStripSeparator4
            // 
            this.toolStripSeparator4.Name = "toolStripSeparator4";
            this.toolStripSeparator4.Size = new System.Drawing.Size(210, 6);
            // 
            // m_recentFilesMenu
            // 
            this.m_recentFilesMenu.Name = "recentFilesToolStripMenuItem";
            this.m_recentFilesMenu.Size = new System.Drawing.Size(213, 22);
            this.m_recentFilesMenu.Text = "Recent &Files";
            // 
            // toolStripSeparator10
            // 
            this.toolStripSeparator10.Name = "toolStripSeparator10";
            this.toolStripSeparator10.Size = new System.Drawing.Size(210, 6);
            // 
            // m_exitToolStripMenuItem
            // 
            this.m_exitToolStripMenuItem.Name = "toolStripMenuItem1";
            this.m_exitToolStripMenuItem.Size = new System.Drawing.Size(213, 22);
            this.m_exitToolStripMenuItem.Text = "Exit";
            this.m_exitToolStripMenuItem.Click += new System.EventHandler(this.OnExitMenuClick);
            // 
            // m_editMenu
            // 
            this.m_editMenu.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.m_newItemCmd,
            this.m_gadgetNameCmd,
            this.toolStripSeparator11,
            this.m_cutCmd,
            this.m_copyCmd,
            this.m_pasteCmd,
            this.m_removeCurrentMenu,
            this.toolStripSeparator1,
            this.m_itemNextCmd,
            this.m_itemPreviousCmd,
            this.toolStripSeparator8,
            this.displayMethodToolStripMenuItem,
            this.m_desktopSettingsCmd});
            this.m_editMenu.Name = "editToolStripMenuItem";
            this.m_editMenu.Size = new System.Drawing.Size(39, 20);
            this.m_editMenu.Text = "&Edit";
            this.m_editMenu.DropDownOpened += new System.EventHandler(this.OnEditMenuDropDownOpened);
            // 
            // m_newItemCmd
            // 
            this.m_newItemCmd.Name = "addItemToolStripMenuItem";
            this.m_newItemCmd.Size = new System.Drawing.Size(162, 22);
            this.m_newItemCmd.Text = "&Add Item";
            this.m_newItemCmd.Click += new System.EventHandler(this.OnAddItemMenuItemClick);
            // 
            // m_gadgetNameCmd
            // 
            this.m_gadgetNameCmd.Name = "nameToolStripMenuItem";
            this.m_gadgetNameCmd.Size = new System.Drawing.Size(162, 22);
            this.m_gadgetNameCmd.Text = "Na&me ...";
            this.m_gadgetNameCmd.Click += new System.EventHandler(this.OnGadgetNameMenuItemClick);
            // 
            // toolStripSeparator11
            // 
            this.toolStripSeparator11.Name = "toolStripSeparator11";
            this.toolStripSeparator11.Size = new System.Drawing.Size(159, 6);
            // 
            // m_cutCmd
            // 
            this.m_cutCmd.Name = "cutToolStripMenuItem";
            this.m_cutCmd.ShortcutKeys = System.Windows.Forms.Keys.X | System.Windows.Forms.Keys.Control;
            this.m_cutCmd.Size = new System.Drawing.Size(162, 22);
            this.m_cutCmd.Text = "Cu&t";
            this.m_cutCmd.Click += new System.EventHandler(this.OnCutMenuItemClick);
            // 
            // m_copyCmd
            // 
            this.m_copyCmd.Name = "copyToolStripMenuItem";
            this.m_copyCmd.ShortcutKeys = System.Windows.Forms.Keys.C | System.Windows.Forms.Keys.Control;
            this.m_copyCmd.Size = new System.Drawing.Size(162, 22);
            this.m_copyCmd.Text = "&Copy";
            this.m_copyCmd.Click += new System.EventHandler(this.OnCopyCmdClick);
            // 
            // m_pasteCmd
            // 
            this.m_pasteCmd.Name = "pasteToolStripMenuItem";
            this.m_pasteCmd.ShortcutKeys = System.Windows.Forms.Keys.V | System.Windows.Forms.Keys.Control;
            this.m_pasteCmd.Size = new System.Drawing.Size(162, 22);
            this.m_pasteCmd.Text = "&Paste";
            this.m_pasteCmd.Click += new System.EventHandler(this.OnPasteMenuItemClick);
            // 
            // m_removeCurrentMenu
            // 
            this.m_removeCurrentMenu.Name = "removeCurrentToolStripMenuItem";
            this.m_removeCurrentMenu.ShortcutKeys = System.Windows.Forms.Keys.Delete;
            this.m_removeCurrentMenu.Size = new System.Drawing.Size(162, 22);
            this.m_removeCurrentMenu.Text = "De&lete";
            this.m_removeCurrentMenu.Click += new System.EventHandler(this.OnRemoveCurrentMenuClick);
            // 
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            this.toolStripSeparator1.Size = new System.Drawing.Size(159, 6);
            // 
            // m_itemNextCmd
            // 
            this.m_itemNextCmd.Name = "nextToolStripMenuItem";
            this.m_itemNextCmd.Size = new System.Drawing.Size(162, 22);
            this.m_itemNextCmd.Text = "&Next";
            this.m_itemNextCmd.Click += new System.EventHandler(this.OnNext);
            // 
            // m_itemPreviousCmd
            // 
            this.m_itemPreviousCmd.Name = "previousToolStripMenuItem";
            this.m_itemPreviousCmd.Size = new System.Drawing.Size(162, 22);
            this.m_itemPreviousCmd.Text = "&Previous";
            this.m_itemPreviousCmd.Click += new System.EventHandler(this.OnPrevious);
            // 
            // toolStripSeparator8
            // 
            this.toolStripSeparator8.Name = "toolStripSeparator8";
            this.toolStripSeparator8.Size = new System.Drawing.Size(159, 6);
            // 
            // displayMethodToolStripMenuItem
            // 
            this.displayMethodToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.m_displayAsPromptCmd,
            this.m_displayAsDesktopCmd});
            this.displayMethodToolStripMenuItem.Name = "displayMethodToolStripMenuItem";
            this.displayMethodToolStripMenuItem.Size = new System.Drawing.Size(162, 22);
            this.displayMethodToolStripMenuItem.Text = "&Display Method";
            this.displayMethodToolStripMenuItem.DropDownOpening += new System.EventHandler(this.OnDisplayMethodDropDownOpening);
            // 
            // m_displayAsPromptCmd
            // 
            this.m_displayAsPromptCmd.Name = "promptToolStripMenuItem";
            this.m_displayAsPromptCmd.Size = new System.Drawing.Size(117, 22);
            this.m_displayAsPromptCmd.Text = "&Prompt";
            this.m_displayAsPromptCmd.Click += new System.EventHandler(this.OnShowAsPrompt);
            // 
            // m_displayAsDesktopCmd
            // 
            this.m_displayAsDesktopCmd.Name = "desktopToolStripMenuItem";
            this.m_displayAsDesktopCmd.Size = new System.Drawing.Size(117, 22);
            this.m_displayAsDesktopCmd.Text = "&Desktop";
            this.m_displayAsDesktopCmd.Click += new System.EventHandler(this.OnShowAsDesktop);
            // 
            // m_desktopSettingsCmd
            // 
            this.m_desktopSettingsCmd.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.m_floatingCmd,
            this.m_alwaysOnTopCmd,
            this.m_layoutCmd,
            this.m_hideFromTaskbarCmd,
            this.m_personalizableCmd});
            this.m_desktopSettingsCmd.Name = "desktopSettingsToolStripMenuItem";
            this.m_desktopSettingsCmd.Size = new System.Drawing.Size(162, 22);
            this.m_desktopSettingsCmd.Text = "Desktop &Settings";
            this.m_desktopSettingsCmd.DropDownOpening += new System.EventHandler(this.OnDesktopSettingsDropDownOpening);
            // 
            // m_floatingCmd
            // 
            this.m_floatingCmd.Name = "floatingToolStripMenuItem";
            this.m_floatingCmd.Size = new System.Drawing.Size(171, 22);
            this.m_floatingCmd.Text = "&Floating";
            this.m_floatingCmd.Click += new System.EventHandler(this.OnFloatingWindowMenuItemClick);
            // 
            // m_alwaysOnTopCmd
            // 
            this.m_alwaysOnTopCmd.Name = "alwaysVisibleToolStripMenuItem";
            this.m_alwaysOnTopCmd.Size = new System.Drawing.Size(171, 22);
            this.m_alwaysOnTopCmd.Text = "&Always Visible";
            this.m_alwaysOnTopCmd.Click += new System.EventHandler(this.OnAlwaysOnTopMenuItemClick);
            // 
            // m_layoutCmd
            // 
            this.m_layoutCmd.Name = "locationToolStripMenuItem";
            this.m_layoutCmd.Size = new System.Drawing.Size(171, 22);
            this.m_layoutCmd.Text = "&Layout ...";
            this.m_layoutCmd.Click += new System.EventHandler(this.OnLayoutMenuItemClick);
            // 
            // m_hideFromTaskbarCmd
            // 
            this.m_hideFromTaskbarCmd.Name = "hideFromAltTabToolStripMenuItem";
            this.m_hideFromTaskbarCmd.Size = new System.Drawing.Size(171, 22);
            this.m_hideFromTaskbarCmd.Text = "&Hide from Alt-Tab";
            this.m_hideFromTaskbarCmd.Click += new System.EventHandler(this.OnHideFromAltTabMenuItemClick);
            // 
            // m_personalizableCmd
            // 
            this.m_personalizableCmd.Name = "personalizableToolStripMenuItem";
            this.m_personalizableCmd.Size = new System.Drawing.Size(171, 22);
            this.m_personalizableCmd.Text = "&Personalizable";
            this.m_personalizableCmd.Click += new System.EventHandler(this.OnPersonalizableMenuItemClick);
            // 
            // m_viewMenu
            // 
            this.m_viewMenu.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.m_previewCmd,
            this.m_dataConnectionCmd,
            this.m_ItemsListCmd});
            this.m_viewMenu.Name = "viewToolStripMenuItem";
            this.m_viewMenu.Size = new System.Drawing.Size(44, 20);
            this.m_viewMenu.Text = "&View";
            // 
            // m_previewCmd
            // 
            this.m_previewCmd.Name = "gadgetToolStripMenuItem";
            this.m_previewCmd.Size = new System.Drawing.Size(192, 22);
            this.m_previewCmd.Text = "&Gadget Preview";
            this.m_previewCmd.Click += new System.EventHandler(this.OnViewMenuClick);
            // 
            // m_dataConnectionCmd
            // 
            this.m_dataConnectionCmd.Name = "dataConnectionToolStripMenuItem";
            this.m_dataConnectionCmd.Size = new System.Drawing.Size(192, 22);
            this.m_dataConnectionCmd.Text = "&Data Connection Pane";
            this.m_dataConnectionCmd.Click += new System.EventHandler(this.OnViewDataConnectionMenuClick);
            // 
            // m_ItemsListCmd
            // 
            this.m_ItemsListCmd.Name = "toolbarToolStripMenuItem";
            this.m_ItemsListCmd.Size = new System.Drawing.Size(192, 22);
            this.m_ItemsListCmd.Text = "&Toolbar";
            this.m_ItemsListCmd.Click += new System.EventHandler(this.OnViewToolStrip);
            // 
            // m_dataViewMenu
            // 
            this.m_dataViewMenu.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.m_chooseDataSourceCmd,
            this.m_refreshEnabledCmd,
            this.refreshRateToolStripMenuItem,
            this.KeepConnectionMenuItem});
            this.m_dataViewMenu.Name = "dataToolStripMenuItem";
            this.m_dataViewMenu.Size = new System.Drawing.Size(43, 20);
            this.m_dataViewMenu.Text = "&Data";
            this.m_dataViewMenu.DropDownOpening += new System.EventHandler(this.OnDataMenuDropDownOpening);
            // 
            // m_chooseDataSourceCmd
            // 
            this.m_chooseDataSourceCmd.Name = "chooseDataSourceToolStripMenuItem";
            this.m_chooseDataSourceCmd.Size = new System.Drawing.Size(197, 22);
            this.m_chooseDataSourceCmd.Text = "&Choose Data Source ...";
            this.m_chooseDataSourceCmd.Click += new System.EventHandler(this.OnChooseDataSourceMenuClick);
            // 
            // m_refreshEnabledCmd
            // 
            this.m_refreshEnabledCmd.Name = "refreshEnabledToolStripMenuItem";
            this.m_refreshEnabledCmd.Size = new System.Drawing.Size(197, 22);
            this.m_refreshEnabledCmd.Text = "Refresh &Enabled";
            this.m_refreshEnabledCmd.Click += new System.EventHandler(this.OnRefreshEnabledMenuItemClick);
            // 
            // refreshRateToolStripMenuItem
            // 
            this.refreshRateToolStripMenuItem.Name = "refreshRateToolStripMenuItem";
            this.refreshRateToolStripMenuItem.Size = new System.Drawing.Size(197, 22);
            this.refreshRateToolStripMenuItem.Text = "Refresh &Rate";
            this.refreshRateToolStripMenuItem.DropDownOpening += new System.EventHandler(this.OnRefreshRateDropDownOpening);
            // 
            // KeepConnectionMenuItem
            // 
            this.KeepConnectionMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.ConnectionAutoMenuItem,
            this.ConnectionTrueMenuItem,
            this.ConnectionFalseMenuItem});
            this.KeepConnectionMenuItem.Name = "keepConnectionOpenToolStripMenuItem";
            this.KeepConnectionMenuItem.Size = new System.Drawing.Size(197, 22);
            this.KeepConnectionMenuItem.Text = "&Keep Connection Open";
            this.KeepConnectionMenuItem.DropDownOpening += new System.EventHandler(this.OnKeepConnectionMenuItemDropDownOpening);
            // 
            // ConnectionAutoMenuItem
            // 
            this.ConnectionAutoMenuItem.Name = "automaticToolStripMenuItem";
            this.ConnectionAutoMenuItem.Size = new System.Drawing.Size(130, 22);
            this.ConnectionAutoMenuItem.Text = "&Automatic";
            this.ConnectionAutoMenuItem.Click += new System.EventHandler(this.OnConnectionAutoMenuItemClick);
            // 
            // ConnectionTrueMenuItem
            // 
            this.ConnectionTrueMenuItem.Name = "trueToolStripMenuItem";
            this.ConnectionTrueMenuItem.Size = new System.Drawing.Size(130, 22);
            this.ConnectionTrueMenuItem.Text = "Al&ways";
            this.ConnectionTrueMenuItem.Click += new System.EventHandler(this.OnConnectionTrueMenuItemClick);
            // 
            // ConnectionFalseMenuItem
            // 
            this.ConnectionFalseMenuItem.Name = "neverToolStripMenuItem";
            this.ConnectionFalseMenuItem.Size = new System.Drawing.Size(130, 22);
            this.ConnectionFalseMenuItem.Text = "&Never";
            this.ConnectionFalseMenuItem.Click += new System.EventHandler(this.OnConnectionFalseMenuItemClick);
            // 
            // m_helpMenu
            // 
            this.m_helpMenu.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.quickStartGuideToolStripMenuItem,
            this.gadgetCmdletsToolStripMenuItem,
            this.toolStripSeparator9,
            this.checkForUpdatesToolStripMenuItem,
            this.toolStripSeparator6,
            this.aboutValnoVoToolStripMenuItem});
            this.m_helpMenu.Name = "helpToolStripMenuItem";
            this.m_helpMenu.Size = new System.Drawing.Size(44, 20);
            this.m_helpMenu.Text = "&Help";
            // 
            // quickStartGuideToolStripMenuItem
            // 
            this.quickStartGuideToolStripMenuItem.Name = "quickStartGuideToolStripMenuItem";
            this.quickStartGuideToolStripMenuItem.Size = new System.Drawing.Size(197, 22);
            this.quickStartGuideToolStripMenuItem.Text = "&Quick Start Guide";
            this.quickStartGuideToolStripMenuItem.Click += new System.EventHandler(this.OnHelpMenuClick);
            // 
            // gadgetCmdletsToolStripMenuItem
            // 
            this.gadgetCmdletsToolStripMenuItem.Name = "powerShellCmdletsToolStripMenuItem";
            this.gadgetCmdletsToolStripMenuItem.Size = new System.Drawing.Size(197, 22);
            this.gadgetCmdletsToolStripMenuItem.Text = "&ValnoVo Cmdlets";
            this.gadgetCmdletsToolStripMenuItem.Click += new System.EventHandler(this.OnCmdletsHelpMenuClick);
            // 
            // toolStripSeparator9
            // 
            this.toolStripSeparator9.Name = "toolStripSeparator9";
            this.toolStripSeparator9.Size = new System.Drawing.Size(194, 6);
            // 
            // checkForUpdatesToolStripMenuItem
            // 
            this.checkForUpdatesToolStripMenuItem.Name = "checkUpdateToolStripMenuItem";
            this.checkForUpdatesToolStripMenuItem.Size = new System.Drawing.Size(197, 22);
            this.checkForUpdatesToolStripMenuItem.Text = "Check for &Updates";
            this.checkForUpdatesToolStripMenuItem.Click += new System.EventHandler(this.OnCheckUpdate);
            // 
            // toolStripSeparator6
            // 
            this.toolStripSeparator6.Name = "toolStripSeparator6";
            this.toolStripSeparator6.Size = new System.Drawing.Size(194, 6);
            // 
            // aboutValnoVoToolStripMenuItem
            // 
            this.aboutValnoVoToolStripMenuItem.Name = "aboutValnoVoToolStripMenuItem";
            this.aboutValnoVoToolStripMenuItem.Size = new System.Drawing.Size(197, 22);
            this.aboutValnoVoToolStripMenuItem.Text = "&About ValnoVo";
            this.aboutValnoVoToolStripMenuItem.Click += new System.EventHandler(this.OnAboutMenuClick);
            // 
            // ItemsToolStrip
            // 
            this.ItemsToolStrip.GripMargin = new System.Windows.Forms.Padding(3, 2, 2, 2);
            this.ItemsToolStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.m_newFileCmd,
            this.m_openFileCmd,
            this.m_saveFileCmd,
            this.toolStripSeparator2,
            this.m_newItemTBtn,
            this.m_removeCurrentTBtn,
            this.toolStripLabel1,
            this.m_itemsDropDowncmb,
            this.toolStripSeparator3,
            this.m_connectToDataTBtn,
            this.toolStripDropDownButtonPalette,
            this.toolStripSeparator7,
            this.toolStripComboBox1});
            this.ItemsToolStrip.Location = new System.Drawing.Point(0, 24);
            this.ItemsToolStrip.Name = "m_toolStrip";
            this.ItemsToolStrip.Size = new System.Drawing.Size(592, 25);
            this.ItemsToolStrip.TabIndex = 2;
            this.ItemsToolStrip.Text = "toolStrip1";
            // 
            // m_newFileCmd
            // 
            this.m_newFileCmd.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.m_newFileCmd.Name = "toolStripButtonNew";
            this.m_newFileCmd.Size = new System.Drawing.Size(23, 22);
            this.m_newFileCmd.Text = "New File";
            // 
            // m_openFileCmd
            // 
            this.m_openFileCmd.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.m_openFileCmd.Name = "toolStripButtonOpen";
            this.m_openFileCmd.Size = new System.Drawing.Size(23, 22);
            this.m_openFileCmd.Text = "Open File";
            this.m_openFileCmd.Click += new System.EventHandler(this.OnOpenFileMenuClick);
            // 
            // m_saveFileCmd
            // 
            this.m_saveFileCmd.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.m_saveFileCmd.Name = "toolStripButtonSave";
            this.m_saveFileCmd.Size = new System.Drawing.Size(23, 22);
            this.m_saveFileCmd.Text = "Save File";
            this.m_saveFileCmd.Click += new System.EventHandler(this.OnSaveMenuClick);
            // 
            // toolStripSeparator2
            // 
            this.toolStripSeparator2.Name = "toolStripSeparator2";
            this.toolStripSeparator2.Size = new System.Drawing.Size(6, 25);
            // 
            // m_newItemTBtn
            // 
            this.m_newItemTBtn.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.m_newItemTBtn.Name = "toolStripButtonAddItem";
            this.m_newItemTBtn.Size = new System.Drawing.Size(23, 22);
            this.m_newItemTBtn.Text = "Add Item";
            // 
            // m_removeCurrentTBtn
            // 
            this.m_removeCurrentTBtn.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.m_removeCurrentTBtn.Name = "toolStripButtonRemoveItem";
            this.m_removeCurrentTBtn.Size = new System.Drawing.Size(23, 22);
            this.m_removeCurrentTBtn.Text = "Remove Item";
            this.m_removeCurrentTBtn.Click += new System.EventHandler(this.OnRemoveCurrentMenuClick);
            // 
            // toolStripLabel1
            // 
            this.toolStripLabel1.Name = "toolStripLabel1";
            this.toolStripLabel1.Size = new System.Drawing.Size(61, 22);
            this.toolStripLabel1.Text = "Display in:";
            // 
            // m_itemsDropDowncmb
            // 
            this.m_itemsDropDowncmb.Name = "toolStripComboBox1";
            this.m_itemsDropDowncmb.Size = new System.Drawing.Size(100, 25);
            // 
            // toolStripSeparator3
            // 
            this.toolStripSeparator3.Name = "toolStripSeparator3";
            this.toolStripSeparator3.Size = new System.Drawing.Size(6, 25);
            // 
            // m_connectToDataTBtn
            // 
            this.m_connectToDataTBtn.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.m_connectToDataTBtn.Image = ((System.Drawing.Image)(resources.GetObject("toolStripButtonData.Image")));
            this.m_connectToDataTBtn.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.m_connectToDataTBtn.Name = "toolStripButtonData";
            this.m_connectToDataTBtn.Size = new System.Drawing.Size(23, 22);
            this.m_connectToDataTBtn.Text = "Connect to Data";
            // 
            // toolStripDropDownButtonPalette
            // 
            this.toolStripDropDownButtonPalette.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.toolStripDropDownButtonPalette.Name = "toolStripDropDownButtonPalette";
            this.toolStripDropDownButtonPalette.Size = new System.Drawing.Size(13, 22);
            this.toolStripDropDownButtonPalette.Text = "Change Palette";
            // 
            // toolStripSeparator7
            // 
            this.toolStripSeparator7.Name = "toolStripSeparator7";
            this.toolStripSeparator7.Size = new System.Drawing.Size(6, 25);
            // 
            // toolStripComboBox1
            // 
            this.toolStripComboBox1.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.toolStripComboBox1.Name = "toolStripComboBox2";
            this.toolStripComboBox1.Size = new System.Drawing.Size(110, 25);
            // 
            // GadgetDesignerForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.SystemColors.Control;
            this.ClientSize = new System.Drawing.Size(592, 566);
            this.Controls.Add(this.ItemsToolStrip);
            this.Controls.Add(this.m_mainMenu);
            this.Location = new System.Drawing.Point(0, 0);
            this.MainMenuStrip = this.m_mainMenu;
            this.Name = "GadgetDesignerForm";
            this.Controls.SetChildIndex(this.m_mainMenu, 0);
            this.Controls.SetChildIndex(this.ItemsToolStrip, 0);
            this.Controls.SetChildIndex(this.m_propertyBox, 0);
            this.m_mainMenu.ResumeLayout(false);
            this.m_mainMenu.PerformLayout();
            this.ItemsToolStrip.ResumeLayout(false);
            this.ItemsToolStrip.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

#pragma warning restore

        #endregion

        /// <summary>
        /// Its renderer draws the header in OnPaint, and InitializeWindowsStyle styles it during
        /// Init.
        /// </summary>
        private System.Windows.Forms.ToolStrip ItemsToolStrip;
        /// <summary>
        /// Toolbar buttons created in InitializeComponent; the new-file, add-item and connect
        /// buttons get their handlers in Init, and the others in InitializeComponent.
        /// </summary>
        private ToolStripButton m_newFileCmd;
        private ToolStripButton m_openFileCmd;
        private ToolStripButton m_saveFileCmd;
        private ToolStripSeparator toolStripSeparator2;
        private ToolStripButton m_newItemTBtn;
        /// <summary>
        /// Enabled and disabled together with the Delete menu command by UpdateNavigation.
        /// </summary>
        private ToolStripButton m_removeCurrentTBtn;
        private ToolStripLabel toolStripLabel1;
        private ToolStripComboBox m_itemsDropDowncmb;
        private ToolStripSeparator toolStripSeparator3;
        private ToolStripButton m_connectToDataTBtn;
        private ToolStripDropDownButton toolStripDropDownButtonPalette;
        private ToolStripSeparator toolStripSeparator7;
        /// <summary>
        /// Set to a drop-down list in InitializeComponent, so only its listed entries can be
        /// chosen.
        /// </summary>
        private ToolStripComboBox toolStripComboBox1;
    }
	//---------------------------------------------------------
}
