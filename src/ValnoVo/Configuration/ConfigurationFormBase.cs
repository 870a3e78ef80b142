/*
 * The designer window's base ("ValnoVo Creator", GadgetDesignerForm): a chart window whose gadget
 * item is shown on a design panel beside a property pane, with the menus the derived form builds
 * (declared here, created by its InitializeComponent), the document commands (new, open, save,
 * save as, recent files), the dirty state and title, the view/display/data commands (Perform*)
 * and the data wizard (GetConnectGadgetOptions). The derived form supplies the file dialogs, how a
 * document is read and written, and how a data source is applied.
 */
namespace ValnoVo.Configuration
{
    using System;
    using System.Collections;
    using System.ComponentModel;
    using System.Drawing;
    using System.IO;
    using System.Windows.Forms;
    using CAPICOM;
    using DravoTec.Designer;
    using ValnoVo.Data;

    internal class ConfigurationFormBase : ChartForm, ISettingsStore, ISFXDesignerHostService
    {
        private const int PropertyPaneWidth = 294;

        #region Menus and tool strip created by the derived form
        protected MenuStrip m_mainMenu;
        protected ToolStripMenuItem m_fileMenu;
        protected ToolStripMenuItem m_newFileMenu;
        protected ToolStripMenuItem m_openFileMenu;
        protected ToolStripMenuItem m_saveFileMenu;
        protected ToolStripMenuItem m_saveAsFileMenu;
        protected ToolStripSeparator toolStripSeparator5;
        protected ToolStripMenuItem m_digitalSignatureToolStripMenuItem;
        protected ToolStripSeparator toolStripSeparator4;
        protected ToolStripMenuItem m_recentFilesMenu;
        protected ToolStripMenuItem m_editMenu;
        protected ToolStripMenuItem m_removeCurrentMenu;
        protected ToolStripSeparator toolStripSeparator1;
        protected ToolStripMenuItem m_itemNextCmd;
        protected ToolStripMenuItem m_itemPreviousCmd;
        protected ToolStripSeparator toolStripSeparator8;
        protected ToolStripMenuItem displayMethodToolStripMenuItem;
        protected ToolStripMenuItem m_displayAsPromptCmd;
        protected ToolStripMenuItem m_displayAsDesktopCmd;
        protected ToolStripMenuItem m_desktopSettingsCmd;
        protected ToolStripMenuItem m_floatingCmd;
        protected ToolStripMenuItem m_alwaysOnTopCmd;
        protected ToolStripMenuItem m_layoutCmd;
        protected ToolStripMenuItem m_viewMenu;
        protected ToolStripMenuItem m_previewCmd;
        protected ToolStripMenuItem m_dataConnectionCmd;
        protected ToolStripMenuItem m_ItemsListCmd;
        protected ToolStripMenuItem m_dataViewMenu;
        protected ToolStripMenuItem m_chooseDataSourceCmd;
        protected ToolStripMenuItem m_helpMenu;
        protected ToolStripMenuItem quickStartGuideToolStripMenuItem;
        protected ToolStripMenuItem gadgetCmdletsToolStripMenuItem;
        protected ToolStripSeparator toolStripSeparator6;
        protected ToolStripMenuItem aboutValnoVoToolStripMenuItem;
        #endregion

        #region Designer state
        protected GlobalInfo m_globalInfo;
        protected BaseInfo m_baseInfo;
        /// <summary>The property pane beside the design panel (also placed as m_propertyBox).</summary>
        protected PropertyGridPane m_propertyGridForm;
        /// <summary>The data connection window, while it is open.</summary>
        protected DataConnectionView m_dataConnectionForm;
        /// <summary>The design surface: the current item's control is placed on it.</summary>
        protected Panel m_designPanel;
        protected string m_fileName;
        /// <summary>Whether the first-gadget prompt runs when the form is shown.</summary>
        protected bool m_isNewGadget;
        protected bool m_dirty;
        /// <summary>Set when the form edits a GlobalInfo owned by a caller (sidebar, presenter).</summary>
        protected bool m_designerMode;
        protected bool m_isSidebarStarting;
        protected int m_formClosing;
        protected bool m_updatingCombo;
        protected string m_currentDataControlName;
        protected Certificate m_gadgetCert;
        protected RecentFilesMenu m_recentFiles;
        protected static string m_lastGadgetPath;
        #endregion

        public ConfigurationFormBase()
        {
            m_fileName = null;
            m_isSidebarStarting = true;
            m_currentDataControlName = Settings.ChartIdentifier;

            m_designPanel = new Panel();
            m_designPanel.Dock = DockStyle.Fill;
            m_designPanel.BackColor = SystemColors.AppWorkspace;
            m_designPanel.AutoScroll = true;

            m_propertyGridForm = new PropertyGridPane(this);
            m_propertyGridForm.Dock = DockStyle.Right;
            m_propertyGridForm.Width = PropertyPaneWidth;

            Controls.Add(m_designPanel);
            Controls.Add(m_propertyGridForm);
        }

        public ConfigurationFormBase(string fileName)
            : this()
        {
            m_fileName = String.IsNullOrEmpty(fileName) ? null : fileName;
            UpdateFileTitle();
        }

        /// <summary>The property pane as the derived form's layout names it.</summary>
        protected PropertyGridPane m_propertyBox
        {
            get { return m_propertyGridForm; }
        }

        /// <summary>
        /// The document's file; null for a new document (Save asks where).
        /// </summary>
        internal string FileName
        {
            get { return m_fileName; }
            set
            {
                m_fileName = value;
                // a document given no file (a cmdlet's chart) is not saved yet
                m_dirty |= value == null;
                UpdateFileTitle();
            }
        }

        internal GlobalInfo GlobalInfo
        {
            get { return m_globalInfo; }
        }

        internal BaseInfo CurrentItem
        {
            get { return m_baseInfo; }
        }

        #region Overridables
        public virtual int GetFormatVersion() { return 0; }
        public virtual int GetStorageKind() { return 0; }
        public virtual int GetSizeClass() { return 0; }
        public virtual string GetProductName() { return Settings.CreatorName; }
        internal virtual void ConfigureDataSource(object sender, EventArgs e) { }
        public virtual void ApplyDataSource(object dataSource) { }
        public virtual bool SupportsPreview() { return false; }
        internal virtual bool ShowsDesignSurface() { return false; }
        protected virtual void SaveDocument() { }
        protected virtual void OpenDocument(string fileName) { }
        protected virtual void ConfigureSaveDialog(SaveFileDialog dlg) { }
        protected virtual void ApplySaveFile(SaveFileDialog dlg) { m_fileName = dlg.FileName; }
        protected virtual void ConfigureOpenDialog(OpenFileDialog dlg) { }

        /// <summary>
        /// Builds the new document's first item; the derived form asks for its type and data first.
        /// </summary>
        protected virtual bool BuildGadget(bool useDefault)
        {
            m_fileName = null;
            m_globalInfo.AssignForm(this, true, false, false);
            m_baseInfo = m_globalInfo.m_currBaseInfo;
            SetDirty(true);
            UpdateFileTitle();
            return true;
        }

        /// <summary>
        /// Flags the document changed; false when nothing is being edited.
        /// </summary>
        protected virtual bool MarkDirty()
        {
            if (m_globalInfo == null || m_globalInfo.m_currBaseInfo == null)
                return false;
            SetDirty(true);
            return true;
        }

        /// <summary>
        /// Names, per property of the edited component, the object that really holds it (targets);
        /// the derived form adds the gadget-level properties.
        /// </summary>
        protected virtual void ApplyPropertyBindings(IComponent component, IDictionary targets,
            PropertyDescriptorCollection serializedPropertyds, PropertyDescriptorCollection allPropertyds)
        {
        }

        protected virtual void OnBaseInfoChanged(ChangeAction action, BaseInfo baseInfo, int currentChart, int currentFile)
        {
            m_baseInfo = baseInfo;
        }
        #endregion

        #region Item placement
        /// <summary>
        /// The design panel fills what the menus, the tool strip and the property pane (docked by
        /// the derived form's layout) leave free, so it is docked last.
        /// </summary>
        protected override void OnLoad(EventArgs e)
        {
            m_designPanel.BringToFront();
            base.OnLoad(e);
        }

        /// <summary>
        /// The current item's control goes onto the design panel (not onto the form), and the
        /// panes follow the new item.
        /// </summary>
        protected override void PlaceControl(Control control, Rectangle r)
        {
            // While GlobalInfo's constructor assigns this form, m_globalInfo is not set yet; the
            // form's own GlobalInfo (set by ApplyInfo) is the same object.
            GlobalInfo info = m_globalInfo != null ? m_globalInfo : GetGlobalInfo();
            if (control == null || info == null)
            {
                base.PlaceControl(control, r);
                return;
            }
            if (control.Parent != m_designPanel)
            {
                m_designPanel.Controls.Clear();
                m_designPanel.Controls.Add(control);
            }
            Size size = info.Size;
            if (size.Width <= 0 || size.Height <= 0)
                size = info.m_currBaseInfo != null ? info.m_currBaseInfo.DefaultSize : Settings.DefaultChartSize;
            control.Bounds = new Rectangle(new Point(8, 8), size);

            // The derived form hears of item changes once it holds its GlobalInfo; the first item,
            // placed while GlobalInfo is being built, is only remembered.
            BaseInfo current = info.m_currBaseInfo;
            if (m_globalInfo == null)
                m_baseInfo = current;
            else if (current != null && current != m_baseInfo)
                OnBaseInfoChanged(ChangeAction.Current, current, info.CurrentChart, 0);
        }

        /// <summary>
        /// Shows the object in the property pane.
        /// </summary>
        protected void ShowSelection(object component)
        {
            m_propertyGridForm.Select(component);
        }
        #endregion

        #region Document
        protected void NewDocument()
        {
            if (!NeedsToSaveConfirm())
                return;
            if (m_globalInfo == null)
                m_globalInfo = new GlobalInfo();
            BuildGadget(true);
            SetDirty(false);
        }

        protected void OpenFile()
        {
            if (!NeedsToSaveConfirm())
                return;
            using (OpenFileDialog dlg = new OpenFileDialog())
            {
                ConfigureOpenDialog(dlg);
                if (dlg.ShowDialog(this) != DialogResult.OK)
                    return;
                OpenPath(dlg.FileName);
            }
        }

        private void OpenPath(string fileName)
        {
            try
            {
                Cursor = Cursors.WaitCursor;
                m_fileName = fileName;
                OpenDocument(fileName);
                if (m_recentFiles != null)
                    m_recentFiles.AddFile(fileName);
                UpdateFileTitle();
            }
            catch (Exception e)
            {
                AppHelpers.ShowError(this, this, e, GetProductName());
            }
            finally
            {
                Cursor = Cursors.Default;
            }
        }

        protected bool SaveFile()
        {
            if (m_fileName == null)
                return SaveFileAs();
            return Save();
        }

        protected bool SaveFileAs()
        {
            using (SaveFileDialog dlg = new SaveFileDialog())
            {
                ConfigureSaveDialog(dlg);
                if (m_fileName != null)
                    dlg.FileName = Path.GetFileName(m_fileName);
                if (dlg.ShowDialog(this) != DialogResult.OK)
                    return false;
                ApplySaveFile(dlg);
            }
            return Save();
        }

        private bool Save()
        {
            try
            {
                Cursor = Cursors.WaitCursor;
                SaveDocument();
                if (m_recentFiles != null)
                    m_recentFiles.AddFile(m_fileName);
                SetDirty(false);
                return true;
            }
            catch (Exception e)
            {
                AppHelpers.ShowError(this, this, e, GetProductName());
                return false;
            }
            finally
            {
                Cursor = Cursors.Default;
            }
        }

        /// <summary>
        /// Whether the document holds changes that are not saved.
        /// </summary>
        protected bool NeedsToSave()
        {
            if (m_dirty)
                return true;
            if (m_globalInfo == null)
                return false;
            foreach (DataItem item in m_globalInfo.Items)
            {
                BaseInfo info = item.Info as BaseInfo;
                if (info != null && info.Dirty)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Asks to save unsaved changes; false when the user cancels.
        /// </summary>
        private bool NeedsToSaveConfirm()
        {
            if (m_designerMode || !NeedsToSave() || m_fileName == null && m_globalInfo == null)
                return true;
            DialogResult result = MessageBox.Show(this, "Save the changes to the gadget?", GetProductName(),
                MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question);
            if (result == DialogResult.Cancel)
                return false;
            if (result == DialogResult.Yes)
                return SaveFile();
            return true;
        }

        protected void SetDirty(bool dirty)
        {
            m_dirty = dirty;
            UpdateFileTitle();
            UpdateButtons();
        }

        protected void UpdateFileTitle()
        {
            string name = m_fileName == null ? "Untitled" : Path.GetFileNameWithoutExtension(m_fileName);
            Text = name + (m_dirty ? "*" : string.Empty) + " - " + GetProductName();
        }

        protected void UpdateButtons()
        {
            if (m_saveFileMenu != null)
                m_saveFileMenu.Enabled = !m_designerMode;
        }

        protected void UpdateControls()
        {
            UpdateButtons();
            if (m_chooseDataSourceCmd != null)
                m_chooseDataSourceCmd.Enabled = m_baseInfo != null;
            m_propertyGridForm.Populate();
        }

        protected override void OnClosing(CancelEventArgs e)
        {
            if (!NeedsToSaveConfirm())
                e.Cancel = true;
            base.OnClosing(e);
            if (!e.Cancel && m_recentFiles != null)
                m_recentFiles.SaveToRegistry();
        }
        #endregion

        #region Recent files
        protected void InitialiseMRU()
        {
            if (m_recentFiles == null || m_recentFilesMenu == null)
                return;
            m_recentFilesMenu.Enabled = m_recentFiles.GetCount() > 0 && !m_designerMode;
        }

        protected void OnRecentFileMenuClick(object sender, EventArgs e)
        {
            RecentFilesMenu.FileToolStripMenuItem item = sender as RecentFilesMenu.FileToolStripMenuItem;
            if (item == null || !NeedsToSaveConfirm())
                return;
            OpenPath(item.FileName);
        }
        #endregion

        #region Look
        /// <summary>
        /// The tool strip takes the system look and sits under the menu.
        /// </summary>
        protected void InitializeWindowsStyle(ToolStrip toolStrip)
        {
            if (toolStrip == null)
                return;
            toolStrip.RenderMode = ToolStripRenderMode.System;
            toolStrip.GripStyle = ToolStripGripStyle.Hidden;
            // Buttons the form gives no picture show their text.
            foreach (ToolStripItem item in toolStrip.Items)
            {
                if (item is ToolStripButton && item.Image == null)
                    item.DisplayStyle = ToolStripItemDisplayStyle.Text;
            }
        }
        #endregion

        #region Commands
        protected void PerformGadgetView(object sender)
        {
            if (m_previewCmd != null)
                m_previewCmd.Checked = m_propertyGridForm.Visible;
            if (m_dataConnectionCmd != null)
                m_dataConnectionCmd.Checked = m_dataConnectionForm != null && m_dataConnectionForm.Visible;
        }

        /// <summary>
        /// Opens or closes the window that shows the current item's data connection.
        /// </summary>
        protected void PerformDataConnectionView(object sender)
        {
            if (m_dataConnectionForm != null && !m_dataConnectionForm.IsDisposed)
            {
                m_dataConnectionForm.Close();
                m_dataConnectionForm = null;
                return;
            }
            m_dataConnectionForm = new DataConnectionView(this);
            m_dataConnectionForm.FormClosed += delegate { m_dataConnectionForm = null; };
            m_dataConnectionForm.Show(this);
            m_dataConnectionForm.Reload();
        }

        protected void PerformDisplayMethod(GadgetMode mode, object state)
        {
            m_globalInfo.GadgetMode = mode;
            MarkDirty();
        }

        protected void PerformDisplayMethodOpening(object sender, EventArgs e)
        {
            m_displayAsPromptCmd.Checked = m_globalInfo.GadgetMode == GadgetMode.Prompt;
            m_displayAsDesktopCmd.Checked = m_globalInfo.GadgetMode == GadgetMode.Desktop;
        }

        /// <summary>
        /// The gadget's own settings (caption, group, size ...) in the property pane.
        /// </summary>
        protected void PerformGeneral(object sender, EventArgs e)
        {
            ShowSelection(m_globalInfo);
        }

        protected void PerformFloating(object sender, EventArgs e)
        {
            m_globalInfo.Floating = !m_globalInfo.Floating;
            MarkDirty();
        }

        protected void PerformAlwaysOnTop(object sender, EventArgs e)
        {
            m_globalInfo.TopMost = !m_globalInfo.TopMost;
            MarkDirty();
        }

        protected void PerformDesktopSettingsOpening(object sender, EventArgs e)
        {
            m_floatingCmd.Checked = m_globalInfo.Floating;
            m_alwaysOnTopCmd.Checked = m_globalInfo.TopMost;
        }

        protected void PerformHideFromTaskbar(object sender, EventArgs e)
        {
            m_globalInfo.HideFromAltTab = !m_globalInfo.HideFromAltTab;
            MarkDirty();
        }

        protected void PerformPersonalizable(object sender, EventArgs e)
        {
            m_globalInfo.Personalizable = !m_globalInfo.Personalizable;
            MarkDirty();
        }

        /// <summary>
        /// Places the current item in the gadget at its default size again.
        /// </summary>
        protected void PerformLayoutSettings(object sender, EventArgs e)
        {
            m_globalInfo.AdjustFormSize(true);
            PlaceControl(m_baseInfo.m_control, m_designPanel.ClientRectangle);
            MarkDirty();
        }

        protected void PerformToolstripView(object sender)
        {
            ToolStripMenuItem item = sender as ToolStripMenuItem;
            ToolStrip strip = ItemsToolStripOf();
            if (strip == null)
                return;
            strip.Visible = !strip.Visible;
            if (item != null)
                item.Checked = strip.Visible;
        }

        private ToolStrip ItemsToolStripOf()
        {
            foreach (Control c in Controls)
            {
                if (c is ToolStrip && !(c is MenuStrip))
                    return (ToolStrip)c;
            }
            return null;
        }

        protected void PerformDataMenuOpening(object sender, EventArgs e)
        {
            m_chooseDataSourceCmd.Enabled = m_baseInfo != null;
        }

        protected void PerformRefreshEnabled()
        {
            m_baseInfo.RefreshEnabled = !m_baseInfo.RefreshEnabled;
            MarkDirty();
        }

        protected void PerformRefreshRateDropDownOpening(object sender, EventArgs e)
        {
            ToolStripMenuItem menu = sender as ToolStripMenuItem;
            if (menu == null)
                return;
            menu.DropDownItems.Clear();
            int[] seconds = new int[] { 0, 5, 10, 30, 60, 300, 900, 3600 };
            foreach (int s in seconds)
            {
                TimeSpan interval = TimeSpan.FromSeconds(s);
                ToolStripMenuItem item = new ToolStripMenuItem(s == 0 ? Resources.DoNotRefresh : interval.ToString());
                item.Tag = interval;
                item.Checked = m_baseInfo != null && m_baseInfo.RefreshInterval == interval;
                item.Click += delegate(object o, EventArgs a)
                {
                    m_baseInfo.RefreshInterval = (TimeSpan)((ToolStripItem)o).Tag;
                    MarkDirty();
                };
                menu.DropDownItems.Add(item);
            }
        }

        protected void PerformHelp(object sender, EventArgs e)
        {
            ShowHelpFile("ValnoVo.chm");
        }

        protected void PerformCmdletsHelp(object sender, EventArgs e)
        {
            ShowHelpFile("ValnoVo.Commands.chm");
        }

        private void ShowHelpFile(string name)
        {
            string path = Path.Combine(Settings.AppPath, name);
            if (File.Exists(path))
                Help.ShowHelp(this, path);
            else
                MessageBox.Show(this, path, GetProductName());
        }

        protected void PerformCheckUpdate(object sender, EventArgs e)
        {
            Version version = AppHelpers.GetAssemblyVersion(typeof(ConfigurationFormBase).Assembly);
            MessageBox.Show(this, GetProductName() + " " + version, GetProductName());
        }

        protected void PerformAbout(object sender, EventArgs e)
        {
            using (AboutForm about = new AboutForm())
                about.ShowDialog(this);
        }

        protected void PerformExit(object sender, EventArgs e)
        {
            Close();
        }

        protected void OnCopyMenuItemClick(object sender, EventArgs e)
        {
            m_globalInfo.Copy();
        }
        #endregion

        #region Property bindings
        /// <summary>
        /// When the component's properties include one named propertyName that the source object
        /// has too, the grid shows source's property under that name (read and written on source).
        /// </summary>
        protected static void AssignValuesToEqualProperties(Type componentType, object source, IDictionary targets,
            string propertyName, PropertyDescriptorCollection properties)
        {
            if (properties == null || source == null || properties.Find(propertyName, false) == null)
                return;
            PropertyDescriptor sourceProperty = TypeDescriptor.GetProperties(source).Find(propertyName, false);
            if (sourceProperty != null)
                targets[propertyName] = new InstancePropertyDescriptor(componentType, source, sourceProperty);
        }

        // The design host's settings store: the grid's edits mark the gadget changed, and the
        // properties it shows (already filtered by the designer and the hidden names) are bound.
        void ISettingsStore.Load(object source)
        {
        }

        void ISettingsStore.LoadFrom(string path)
        {
        }

        void ISettingsStore.Save()
        {
        }

        bool ISettingsStore.IsDirty()
        {
            return MarkDirty();
        }

        void ISettingsStore.Bind(IComponent component, IDictionary values)
        {
            PropertyDescriptor[] shown = new PropertyDescriptor[values.Count];
            values.Values.CopyTo(shown, 0);
            ApplyPropertyBindings(component, values, new PropertyDescriptorCollection(shown),
                TypeDescriptor.GetProperties(component.GetType()));
        }
        #endregion

        #region Designer host service
        // The chart designer's host service (through the design host's site): its wizard reads
        // its pages from the Wizard folder of the installation; the rest is the designer's own
        // neutral answer.
        private readonly ISFXDesignerHostService m_neutralHost = new ELDEVEXDesignerHostEmpty();

        string ISFXDesignerHostService.BasePath
        {
            get { return Settings.AppPath; }
        }

        string ISFXDesignerHostService.AssemblyFolder
        {
            get { return Settings.AppPath; }
        }

        System.Data.DataTable ISFXDesignerHostService.BuildDesignHostDataTable(object id)
        {
            return m_neutralHost.BuildDesignHostDataTable(id);
        }

        TypeConverter ISFXDesignerHostService.GetDataSourceTypeConverter(out bool createNew, out bool allowNone)
        {
            return m_neutralHost.GetDataSourceTypeConverter(out createNew, out allowNone);
        }

        LicenseInfo ISFXDesignerHostService.ReadLicense()
        {
            return m_neutralHost.ReadLicense();
        }

        DesignerHostStyles ISFXDesignerHostService.Style
        {
            get { return m_neutralHost.Style; }
        }

        Point ISFXDesignerHostService.ModifyWizardLocation(Point p)
        {
            return m_neutralHost.ModifyWizardLocation(p);
        }

        void ISFXDesignerHostService.OnCreatedPreviewControl(Control control)
        {
            m_neutralHost.OnCreatedPreviewControl(control);
        }

        string ISFXDesignerHostService.ProjectPath
        {
            get { return m_neutralHost.ProjectPath; }
        }
        #endregion

        #region Static helpers
        /// <summary>
        /// Runs the data wizard: the gadget type (when chooseType) and the data source with its
        /// pages. Null when the user cancels and allowCancel is set.
        /// </summary>
        internal static GadgetSelection GetConnectGadgetOptions(GlobalInfo globalInfo, Control owner, string caption,
            bool chooseType, bool allowCancel)
        {
            PropertySheetHost sheet = new PropertySheetHost();
            GadgetSelection selection = new GadgetSelection(globalInfo);
            if (chooseType)
                sheet.AddPage(new GadgetTypePage(false));
            selection.AddPages(sheet);
            sheet.SetCaption(caption);
            sheet.SetIcon(AppHelpers.GetMainIcon());
            FixConfigControls(sheet);

            if (sheet.Run(owner) == DialogResult.OK)
            {
                selection.SaveSettings();
                return selection;
            }
            return allowCancel ? null : selection;
        }

        /// <summary>
        /// The pages build their controls in the font the sheet measures its pages with.
        /// </summary>
        internal static void FixConfigControls(PropertySheetHost sheet)
        {
            if (DataSettings.FontName == null)
                DataSettings.FontName = SystemFonts.MessageBoxFont.Name;
        }

        /// <summary>
        /// A copied gadget group (its PGF text), or null.
        /// </summary>
        internal static string GetClipboardData()
        {
            CustomGroup group = Clipboard.GetData(CustomGroup.DataFormat.Name) as CustomGroup;
            return group == null ? null : group.ToString();
        }

        /// <summary>
        /// A copied item (its template with data) as a stream.
        /// </summary>
        internal static Stream GetClipboardDataStream()
        {
            CustomItem item = Clipboard.GetData(CustomItem.DataFormat.Name) as CustomItem;
            if (item == null)
                throw new InvalidOperationException("The clipboard holds no gadget.");
            return new MemoryStream(System.Text.Encoding.UTF8.GetBytes(item.Text));
        }
        #endregion
    }
}
