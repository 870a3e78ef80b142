/*
 * Runs a multi-page design-time wizard form. It reads an XML configuration (text or file), merges
 * extension XML files into it, and turns the children of the order element into page entries whose
 * controls are created only when first shown. Next asks the current page for the following page
 * and state, and pushes the old page and state onto a history stack when the page allows it;
 * Previous pops that stack to restore them. A separate preview form is made the wizard's owner and
 * receives data built from a column-only DataTable derived from the bound source, optionally
 * wrapped in a crosstab provider. Accept runs the current page's Next into the final state and
 * closes with OK.
 */
namespace DravoTec.Wizard {
	using System;
	using System.ComponentModel;
	using System.Windows.Forms;
	using System.Drawing;
	using System.Globalization;
	using System.Data;
	using System.Xml;
	using System.Reflection;
	using System.IO;
	using System.Collections;
	using System.ComponentModel.Design;
	using System.Resources;
	using DravoTec.Designer;
	using DravoTec.WinForms.DataProviders;

	[ToolboxItem(false)]
	public class Wizard: ShadowedForm, IDataWizard {

		/// <summary>
		/// Folder holding the wizard XML files: basePath plus "Wizard" when LoadConfigFile gets a
		/// base path, otherwise empty.
		/// </summary>
		string wizardLocation;
		Container components;
		PageInfo.PageInfoCollection pages;
		int currentPageIndex;

		Control currentPageControl;
		IWizardPage currentPage;

		/// <summary>
		/// DestroyInactive makes CreatePageControl dispose the control of the page being left.
		/// </summary>
		WizardFlags m_flags;

        XmlDocument config;

		/// <summary>
		/// True once the page list is built; setting StartNodeName clears it so the next load
		/// rebuilds the list.
		/// </summary>
		bool init;

		object dataSource;
		ISite designTimeSite;
		IComponent designTimeComponent;

		WizardColumnData.Collection columns;
		/// <summary>
		/// Column-only table produced by BuildDataTable; null when there is no source or no column
		/// list.
		/// </summary>
		DataTable table;
    
        bool displaySeriesLegend;
        bool useCrossTab;

		object componentDesigner;
		LinkLabel cancelLinkLabel;
		LinkLabel backLinkLabel;
		LinkLabel nextLinkLabel;
		/// <summary>
		/// Holds PageHistoryEntry records, each a page and the state it had when Next left it;
		/// Previous pops from here.
		/// </summary>
		Stack pageStack;
		/// <summary>
		/// Name of the root-level element listing the pages; Order adds the namespace prefix unless
		/// the name already starts with it.
		/// </summary>
		string startNodeName = "WizardOrder";
		/// <summary>
		/// State handed to each page's LoadState; replaced by the state Next returns and restored
		/// from the stack by Previous.
		/// </summary>
		object m_currentState;
		LinkLabel acceptLinkLabel;
		string strAppNamespace = "DravoTec";
		string[] extensionNames;
		static ResourceSet warnings;
		/// <summary>
		/// Built by LoadPages as "." plus each extension name in order, e.g. extensions "A" and "B"
		/// give ".A.B".
		/// </summary>
		string suffix = string.Empty;

		IWizardComponentPreview previewWizard;
		Rectangle m_componentPreviewRect;
		ISFXDesignerHostService serviceProvider;

		object finalState;

		/// <summary>
		/// The page list and history stack must exist before OnLoad builds pages; DPI scaling
		/// against 96 lets the fixed layout grow with the screen.
		/// </summary>
		public Wizard() {
			InitializeComponent();
			pages = new PageInfo.PageInfoCollection();
			pageStack = new Stack(4);

			cancelLinkLabel.LinkColor = backLinkLabel.LinkColor = nextLinkLabel.LinkColor = acceptLinkLabel.LinkColor = Utils.LinkColor;

			this.AutoScaleDimensions = new SizeF(96, 96);
			this.AutoScaleMode = AutoScaleMode.Dpi;
		}

		protected override void Dispose(bool disposing)  {
			if (disposing) {
				if (this.components != null) {
					this.components.Dispose(); 
				}
				if (this.previewWizard != null) {
					previewWizard.Dispose();
				}
				// the controls cached in the page entries (removed from the form when left or closed)
				foreach (PageInfo page in pages)
					if (page.Control != null) page.Control.Dispose();
			}

			base.Dispose(disposing);
		}

		private void InitializeComponent() {
			this.cancelLinkLabel = new LinkLabel();
			this.backLinkLabel = new LinkLabel();
			this.nextLinkLabel = new LinkLabel();
			this.acceptLinkLabel = new LinkLabel();
			Label separator1 = new Label();
			this.SuspendLayout();
			// 
			// separator1
			// 
			separator1.BackColor = SystemColors.ControlDark;
			separator1.Location = new System.Drawing.Point(4, 312);
			separator1.Margin = new System.Windows.Forms.Padding(3, 1, 3, 2);
			separator1.Name = "separator1";
			separator1.Size = new System.Drawing.Size(264, 1);
			separator1.TabIndex = 0;
			// 
			// cancel
			// 
			this.cancelLinkLabel.AutoSize = true;
			this.cancelLinkLabel.BackColor = System.Drawing.Color.Transparent;
			this.cancelLinkLabel.LinkArea = new System.Windows.Forms.LinkArea(0, 10);
			this.cancelLinkLabel.LinkBehavior = System.Windows.Forms.LinkBehavior.HoverUnderline;
			this.cancelLinkLabel.Location = new System.Drawing.Point(9, 317);
			this.cancelLinkLabel.Margin = new System.Windows.Forms.Padding(3, 2, 3, 3);
			this.cancelLinkLabel.Name = "m_btnCancel";
			this.cancelLinkLabel.Size = new System.Drawing.Size(39, 14);
			this.cancelLinkLabel.TabIndex = 0;
			this.cancelLinkLabel.TabStop = true;
			this.cancelLinkLabel.Text = "&Cancel";
			this.cancelLinkLabel.UseCompatibleTextRendering = true;
			this.cancelLinkLabel.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.m_btnCancel_Click);
			// 
			// back
			// 
			this.backLinkLabel.AutoSize = true;
			this.backLinkLabel.BackColor = System.Drawing.Color.Transparent;
			this.backLinkLabel.LinkArea = new System.Windows.Forms.LinkArea(0, 11);
			this.backLinkLabel.LinkBehavior = System.Windows.Forms.LinkBehavior.HoverUnderline;
			this.backLinkLabel.Location = new System.Drawing.Point(82, 317);
			this.backLinkLabel.Margin = new System.Windows.Forms.Padding(3, 2, 3, 3);
			this.backLinkLabel.Name = "m_btnBack";
			this.backLinkLabel.Size = new System.Drawing.Size(64, 14);
			this.backLinkLabel.TabIndex = 1;
			this.backLinkLabel.TabStop = true;
			this.backLinkLabel.Text = "< &Previous |";
			this.backLinkLabel.UseCompatibleTextRendering = true;
			this.backLinkLabel.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.m_btnBack_Click);
			// 
			// next
			// 
			this.nextLinkLabel.AutoSize = true;
			this.nextLinkLabel.BackColor = System.Drawing.Color.Transparent;
			this.nextLinkLabel.LinkArea = new System.Windows.Forms.LinkArea(0, 8);
			this.nextLinkLabel.LinkBehavior = System.Windows.Forms.LinkBehavior.HoverUnderline;
			this.nextLinkLabel.Location = new System.Drawing.Point(146, 317);
			this.nextLinkLabel.Margin = new System.Windows.Forms.Padding(3, 2, 3, 3);
			this.nextLinkLabel.Name = "m_btnNext";
			this.nextLinkLabel.Size = new System.Drawing.Size(37, 13);
			this.nextLinkLabel.TabIndex = 2;
			this.nextLinkLabel.TabStop = true;
			this.nextLinkLabel.Text = " &Next >";
			this.nextLinkLabel.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.m_btnNext_Click);
			// 
			// accept
			// 
			this.acceptLinkLabel.AutoSize = true;
			this.acceptLinkLabel.BackColor = System.Drawing.Color.Transparent;
			this.acceptLinkLabel.LinkArea = new System.Windows.Forms.LinkArea(0, 7);
			this.acceptLinkLabel.LinkBehavior = System.Windows.Forms.LinkBehavior.HoverUnderline;
			this.acceptLinkLabel.Location = new System.Drawing.Point(229, 317);
			this.acceptLinkLabel.Margin = new System.Windows.Forms.Padding(3, 2, 3, 3);
			this.acceptLinkLabel.Name = "m_btnAccept";
			this.acceptLinkLabel.Size = new System.Drawing.Size(37, 13);
			this.acceptLinkLabel.TabIndex = 3;
			this.acceptLinkLabel.TabStop = true;
			this.acceptLinkLabel.Text = "&Accept";
			this.acceptLinkLabel.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.m_btnAccept_Click);
			// 
			// Wizard
			// 
			this.AcceptButton = this.acceptLinkLabel;
			this.CancelButton = this.cancelLinkLabel;
			this.ClientSize = new System.Drawing.Size(276, 364);
			this.Controls.Add(separator1);
			this.Controls.Add(this.acceptLinkLabel);
			this.Controls.Add(this.nextLinkLabel);
			this.Controls.Add(this.backLinkLabel);
			this.Controls.Add(this.cancelLinkLabel);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
			this.Name = "Wizard";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
			this.Text = "DravoTec Wizard";
			this.Font = new System.Drawing.Font("Tahoma", 8.25f, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		/// <summary>
		/// Space from the top of the accept link to the form's bottom, e.g. Height 364 with the
		/// link at y 317 gives 47.
		/// </summary>
		public int BottomGap { get { return this.Height - acceptLinkLabel.Location.Y; } }
		public object CurrentState { 
			get { return m_currentState; }
			set { m_currentState = value; }
		}

		/// <summary>
		/// With prefix "P" and start name "WizardOrder" this looks up "P.WizardOrder"; a missing
		/// element gives null, and MergeConfigPages then adds no pages.
		/// </summary>
		internal XmlElement Order { get { return this.DocumentElement[(startNodeName.StartsWith(strAppNamespace)) ? startNodeName : string.Format("{0}.{1}", strAppNamespace, startNodeName)]; } }
		public XmlElement DocumentElement { get { return this.config.DocumentElement; } }
		public string WizardPath { get { return this.wizardLocation; } }

    /// <summary>
    /// Tries the argument as XML text when it starts with '&lt;', then as a file under the wizard
    /// folder, then as a path as given; every failure is swallowed, so the document may stay empty.
    /// The null resolver keeps external references from being fetched.
    /// </summary>
    public void LoadConfigFile(string xml, string basePath) {
			config = new XmlDocument();
			config.XmlResolver = null;
			// sets path where wizard data is
			if (basePath != null)
				this.wizardLocation = Path.Combine(basePath, "Wizard");
			else
				this.wizardLocation = string.Empty;

			// An empty string makes xml[0] throw; the catch absorbs that and the file lookups
			// below still run.
			try {
				// check wether should load as xml text
				if (xml[0] == '<') {
					config.LoadXml(xml);
					return;
				}
			}
			catch {
				// not xml source, try as a file
			}

			// Text starting with '<' that LoadXml rejects also falls through to here and is tried
			// as a file name.
			string path;
			path = Path.Combine(wizardLocation, xml);
			// try with path name
			if (System.IO.File.Exists(path)) {
				try {
					config.Load(path);
					return;
				}
				catch {}
			}
			try {
				if (System.IO.File.Exists(xml))
					// try with direct name
					config.Load(xml);
			}
			catch {}
		}

		public string InitDataString { get { return previewWizard.InitDataString;} }
		public WizardFlags Flags { get {return m_flags;} set {m_flags=value;} }

		public string ComponentPlatform { get; set; }

		public string StartNodeName {
			get { return startNodeName; }
			// Clearing init makes the next OnLoad rebuild pages from the new order element.
			set { startNodeName = value; init = false; }
		}

		public object ELDEVEXDesignerHost { 
			get { return serviceProvider; }
			set { serviceProvider = (ISFXDesignerHostService)value; }
		}
		public void SetExtensions(string[] extensionNames) {
			this.extensionNames = extensionNames;
		}

		public void SetPrefix(string prefix) {
			strAppNamespace = prefix;
		}

		/// <summary>
		/// Builds a preview only when none exists or its form was disposed, so repeated calls reuse
		/// a live preview.
		/// </summary>
		public void Initialize(Form previewForm) {
			if (previewWizard == null || previewWizard.PreviewForm.IsDisposed)
				InitializePreviewWizard(previewForm);
		}

		void InitializePreviewWizard(Form previewForm) {
			this.previewWizard = new ComponentPreview(this);
			this.previewWizard.InitializeComponent(previewForm);
			if (this.serviceProvider != null)
				this.serviceProvider.OnCreatedPreviewControl((Control)this.previewWizard.Chart);
		}

		public void LoadPreview(MemoryStream stream, string strInitData, EventHandler createObjectDelegate) {
			previewWizard.Load(stream, createObjectDelegate);
		}

		/// <summary>
		/// The stream is taken from the preview before its form is closed, so its content is
		/// captured first.
		/// </summary>
		public MemoryStream UnLoadPreview(DialogResult dialogResult) {
			MemoryStream stream = previewWizard.UnLoad(dialogResult);
			CloseComponentPreview();
			return stream;
		}

		public bool RaiseComponentChanged(DialogResult dialogResult) {
			return previewWizard.RaiseComponentChanged(dialogResult);
		}

		public void CloseComponentPreview() {
			previewWizard.PreviewForm.Close();
		}

		/// <summary>
		/// Adds an entry with no XML node or path at pageIndex and returns that same index.
		/// </summary>
		internal int InsertPage(int pageIndex, Type pageClass) {
			pages.InsertPage(pageIndex, new PageInfo(pageClass, null, null));
			return pageIndex;
		}

		/// <summary>
		/// Returns the index of the entry just appended, which is the last one.
		/// </summary>
		internal int AddPage(Type pageClass, XmlElement pageXml, string pageFile) {
			pages.AddPage(new PageInfo(pageClass, pageXml, pageFile));
			return pages.GetCount() - 1;
		}

		/// <summary>
		/// Replaces the entry at pageIndex instead of shifting the entries after it.
		/// </summary>
		internal int InsertPageWithNode(int pageIndex, Type pageClass, XmlElement pageXml, string pageFile) {
			pages.ReplaceAt(pageIndex, new PageInfo(pageClass, pageXml, pageFile));
			return pageIndex;
		}

		/// <summary>
		/// Runs the build only while init is false: clears pages and history, merges extension
		/// files into the config, then reads pages from the order element; a single page hides back
		/// and next.
		/// </summary>
		void InitializePages() {
			if (!init) {
				pages.ClearPages();
				pageStack.Clear();

				LoadPages();
				MergeConfigPages(pages, Order, null);

				this.acceptLinkLabel.Enabled = true;
				if (pages.GetCount() == 1) {
					this.backLinkLabel.Visible = false;
					this.nextLinkLabel.Visible = false;
				}
				else {
					this.backLinkLabel.Visible = true;
					this.nextLinkLabel.Visible = true;
				}
			}

			init = true;
		}


    /// <summary>
    /// For each element child with a Type attribute, loads the type from the named Assembly or from
    /// this class's assembly, and uses a root-level element named after that type as the page XML
    /// when one exists, else the child itself. A Title attribute sets the form caption.
    /// </summary>
    internal void MergeConfigPages(PageInfo.PageInfoCollection pages, XmlNode pageConfig, XmlNode basePageConfig) {
			if (pageConfig == null)
				return;
			// Setup tab caption
			XmlAttribute caption = pageConfig.Attributes["Title"];
			if (caption != null)
				this.Text = caption.Value;
			XmlNodeList editorNodes = pageConfig.ChildNodes;
			foreach (XmlNode editorNode in editorNodes) {
				// load page
				if (editorNode == null || editorNode.NodeType != XmlNodeType.Element)
					continue;
				XmlNode extendsAttr = editorNode.Attributes.GetNamedItem("Type");
				if (extendsAttr == null)
					continue;
				string className = extendsAttr.Value;
				Assembly editorAssembly = this.GetType().Assembly;
				extendsAttr = editorNode.Attributes.GetNamedItem("Assembly");
				if (extendsAttr != null)
					editorAssembly = Assembly.Load(extendsAttr.Value);
				extendsAttr = editorNode.Attributes.GetNamedItem("Path");
				string path = null;
				if (extendsAttr != null)
					path = extendsAttr.Value;
				XmlElement newNode = this.DocumentElement[className];
				if (newNode == null)
					newNode = editorNode as XmlElement;

				pages.AddPage(new PageInfo(editorAssembly.GetType(className), newNode, path));
			}
		}

		/// <summary>
		/// For each extension in order, loads its file from the wizard folder and merges its first
		/// node into the config's first node; a file that fails to load is skipped, but its name
		/// still goes into suffix.
		/// </summary>
		internal void LoadPages() {
			if (extensionNames == null)
				return;

			suffix = string.Empty;
			foreach (string extension in this.extensionNames) {
				XmlDocument extensionConfig = new XmlDocument();
				extensionConfig.XmlResolver = null;
				suffix += "." + extension;
				// With prefix "P" and extension "X" this gives "P.X.Wizard.xml".
				string configFile = string.Format("{0}.{1}.Wizard.xml", this.strAppNamespace, extension);
				try {
					extensionConfig.Load(Path.Combine(this.wizardLocation, configFile));
				}
				catch {
					continue;
				}
				this.MergeConfigFile(this.config.FirstChild, extensionConfig.FirstChild);
			}
		}

		/// <summary>
		/// Matches each merge element to the first base child of the same name whose attributes
		/// don't conflict: an attribute on both nodes with different values rules out the match,
		/// but one absent from the base does not. Under Replace or Delete, a merge element with no
		/// match is dropped.
		/// </summary>
		void MergeConfigFile(XmlNode baseNode, XmlNode mergeNode) {
			foreach (XmlNode wizardnode in mergeNode) {
				if (wizardnode == null || wizardnode.NodeType != XmlNodeType.Element)
					continue;

				string mergeMode = null;    // current merge mode
				XmlNode wizardMatchNode = null;

				string wizardName = wizardnode.Name;
				XmlAttributeCollection attrs = wizardnode.Attributes;
				string attrName;
				foreach (XmlNode n in baseNode.ChildNodes) {
					if (n.NodeType != XmlNodeType.Element)
						continue;
					if (n.Name == wizardName) {
						// matches the names
						bool found = true;
						foreach (XmlAttribute atr in attrs) {
							attrName = atr.Name;
							// looping throug the attributes
							if (attrName == "MergeMode") {
          // attribute that specifies the mode for configuration 
          // merging by order of precedence:
          // Delete - the base node is removed, the MergeNode ignored;
          // Replace - the base node is replaced, the MergeNode replaces the 
          //   base node and it's child nodes;
          // default - MergeMode in not specified, merging the MergeNode 
          //   with the base node and it's Child nodes.
								mergeMode = atr.Value;
								// MergeMode is not compared with the base node, so it never blocks
								// a match.
								continue;
							}
							XmlNode baseAttr = n.Attributes.GetNamedItem(attrName);
							// if the attribute is in the base node with a 
							// different value break out
							if (baseAttr != null && baseAttr.Value != atr.Value) {
								// values different
								found = false;
								break;    // break out on wrong atribute
							}
						}
						if (!found) 
							continue;
            // succeeded in finding the match
						wizardMatchNode = n;
						break;
					}
				}
        
				switch(mergeMode) {
					case "Replace":
						if (wizardMatchNode != null) {
							// The node belongs to the extension document, so it must be imported
							// before it can enter the config.
							XmlNode newNode = this.config.ImportNode(wizardnode, true);
							baseNode.ReplaceChild(newNode, wizardMatchNode);
						}
						break;
					case "Delete":
						if (wizardMatchNode != null) 
							baseNode.RemoveChild(wizardMatchNode);
						break;
					default:
						if (wizardMatchNode == null)
							baseNode.AppendChild(this.config.ImportNode(wizardnode, true));
						else
							MergeConfigFile(wizardMatchNode, wizardnode);
						break;
				}
      } // end loop
		}

		internal void ClearPreviewCache() {}

		/// <summary>
		/// Only pages implementing IWizardPageEx are reloaded; others keep their current display.
		/// </summary>
		public void ReloadCurrentPage() {
			if (currentPage is IWizardPageEx) {
				((IWizardPageEx)currentPage).ReloadState(CurrentState, pages[currentPageIndex]);
			}
		}

		/// <summary>
		/// Always starts at page 0, and the stored preview rectangle is applied only after the
		/// first page is shown.
		/// </summary>
		protected override void OnLoad(EventArgs e) {
			base.OnLoad(e);
			currentPageIndex = 0;
			InitializePages();
			ShowPage(0);

			if (previewWizard != null)
				this.previewWizard.PreviewForm.Bounds = m_componentPreviewRect;
		}

		/// <summary>
		/// The preview is shown under the current owner first and then made this form's owner,
		/// which keeps the wizard above the preview.
		/// </summary>
		protected override void OnVisibleChanged(EventArgs e) {
			base.OnVisibleChanged(e);
			if (Visible && previewWizard != null && previewWizard.MakeVisible) {
				previewWizard.PreviewForm.Show(Owner);
				Owner = previewWizard.PreviewForm;
			}
		}

		/// <summary>
		/// Clears ownership and hides and removes the page control (as a page left is) so a later
		/// showing begins without a page; controls cached in page entries remain.
		/// </summary>
		protected override void OnFormClosed(FormClosedEventArgs e) {
			Owner = null;
			if (previewWizard != null)
				previewWizard.PreviewForm.Visible = false;
			currentPage = null;
			if (currentPageControl != null) {
				currentPageControl.Visible = false;
				Controls.Remove(currentPageControl);
				currentPageControl = null;
			}
			// (Mono's Form enables here the forms ShowDialog disabled, the designer's among them)
			base.OnFormClosed(e);
		}

    /// <summary>
    /// Reuses an entry's cached control or builds the page through its parameterless constructor,
    /// lets an IWizardCompiler prepare dependencies, then calls Init and LoadState. When LoadState
    /// refuses, the previous control is restored and null returned, leaving the old page on screen.
    /// Only after success is the old control hidden, removed and, under DestroyInactive, disposed.
    /// </summary>
    internal IWizardPage CreatePageControl(PageInfo pageInfo, PageInfo prevPageInfo) {
			IWizardPage page;
			Control oldControl = null;
			// When the same entry is shown again no old control is set aside, so nothing is
			// removed.
			if (pageInfo != prevPageInfo) {
				oldControl = (prevPageInfo != null) ? prevPageInfo.Control : null;
				if (oldControl == null)
					oldControl = currentPageControl;
			}

			currentPageControl = pageInfo.Control;
			if (currentPageControl != null) {
				page = currentPageControl as IWizardPage;
			}
			else {
				page = (IWizardPage) pageInfo.Type.GetConstructor(Type.EmptyTypes).Invoke(null);
				IWizardCompiler compiler = page as IWizardCompiler;
				// dependencies MUST be prepared before the new page is loaded
				if (compiler != null)
					compiler.PrepareDependencies(this, pageInfo);
				pageInfo.Control = page as Control;
				if (page is UserControl) {
					((UserControl)page).AutoScaleDimensions = new SizeF(96, 96);
					((UserControl)page).AutoScaleMode = AutoScaleMode.Dpi;
				}
				page.Init(this, pageInfo);
				if (pageInfo.Control != null) {
					currentPageControl = pageInfo.Control;
					currentPageControl.Location = new Point(0, 0);
					currentPageControl.Font = this.Font;
					currentPageControl.ForeColor = this.ForeColor;
				}
			}

			if (!page.LoadState(CurrentState, pageInfo)) {
				currentPageControl = oldControl;
				return null;
			}

			if (oldControl != null) {
				oldControl.Visible = false;
				Controls.Remove(oldControl);
				if ((m_flags & WizardFlags.DestroyInactive) != 0) {
					oldControl.Dispose();
					prevPageInfo.Control = null;
				}
			}

			currentPageControl.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			if (!Controls.Contains(currentPageControl))
				Controls.Add(currentPageControl);
			currentPageControl.Show();
			if (!currentPageControl.ContainsFocus)
				currentPageControl.Select();
			return page;
		}

		/// <summary>
		/// The previous entry is known only when a page is current; index and current page change
		/// only on success, so a refused page leaves them as they were.
		/// </summary>
		bool LoadPage(int index) {
			int prevIndex = currentPageIndex;
			PageInfo curPageInfo = this.pages[index];
			PageInfo prevPageInfo = (currentPage == null) ? null : pages[prevIndex];
			IWizardPage newPage = this.CreatePageControl(curPageInfo, prevPageInfo);
			if (newPage == null)
				return false;

			currentPageIndex = index;
			currentPage = newPage;
			UpdateNavigationButtons();
			return true;
		}

		/// <summary>
		/// When a page refuses, follows FindNextPage until a page accepts or none is left; e.g. if
		/// page 3 with path "A" refuses and page 5 is the next with path "A", page 5 is tried.
		/// </summary>
		bool ShowPage(int index) {
			while (!LoadPage(index)) {
				if (index >= pages.GetCount())
					break;
				index = FindNextPage(index);
				if (index == -1)
					return false;
			}
			return index < pages.GetCount();
		}

		/// <summary>
		/// Searches forward only, for the first page whose Path equals this page's NextPath, or its
		/// own Path when NextPath is null; null paths match each other. Entries with paths null,
		/// null, "x" give 1 from index 0.
		/// </summary>
		int FindNextPage(int index) {
			PageInfo pageInfo = pages[index];
			string path = pageInfo.NextPath;
			if (path == null)
				path = pageInfo.Path;
			for (int i = index + 1; i < pages.GetCount(); i++) {
				if (pages[i].Path == path)
					return i;
			}
			return -1;
		}

		/// <summary>
		/// Cancel changes only when toggleCancel is set, so pages can hide navigation yet keep a
		/// way out.
		/// </summary>
		public void ToggleNavigationButtons(bool show, bool toggleCancel) {
			this.backLinkLabel.Visible = show;
			this.nextLinkLabel.Visible = show;
			this.acceptLinkLabel.Visible = show;

			if (toggleCancel) {
				this.cancelLinkLabel.Visible = show;
			}
		}

		public object FinalState { get { return finalState; } }

		/// <summary>
		/// Back is enabled everywhere but the first page; with one page, next stays disabled. Auto
		/// enables next only when FindNextPage finds a later page.
		/// </summary>
		public void UpdateNavigationButtons() {
			bool nextEnable = false;
			PageInfo pageInfo = pages[currentPageIndex];
			this.acceptLinkLabel.Enabled = pageInfo.AcceptEnabled;
			this.backLinkLabel.Enabled = currentPageIndex != 0;
			this.nextLinkLabel.Enabled = false;
			if (this.pages.GetCount() > 1) {
				this.backLinkLabel.Visible = pageInfo.NavigationButtonsVisible;
				this.nextLinkLabel.Visible = pageInfo.NavigationButtonsVisible;

				if (pageInfo.NextEnabled == PageInfo.Next.Auto) {
					int nextPageIndex = this.FindNextPage(currentPageIndex);
					nextEnable = nextPageIndex > -1;
				} else {
					nextEnable = pageInfo.NextEnabled == PageInfo.Next.Yes;
				}
				this.nextLinkLabel.Enabled = nextEnable;
			}
		}

		/// <summary>
		/// NextPath is cleared before Next so the page can set a fresh one for FindNextPage to
		/// follow. A returned page is found by its type and the current path. History is pushed
		/// only after a target is found, so a dead end leaves stack and state unchanged.
		/// </summary>
		void m_btnNext_Click(object sender, LinkLabelLinkClickedEventArgs e) {
			if (!currentPage.ValidateNext())
				return;

			PageInfo pageInfo = pages[currentPageIndex];
			int index = -1;
			pageInfo.NextPath = null;
			object nextState = null;
			IWizardPage page = currentPage.Next(ref nextState, pageInfo);


			if (page != null) {
				index = this.pages.FindPageIndex(page.GetType(), pageInfo.Path);
			} else {
				index = this.FindNextPage(currentPageIndex);
			}

			if (index == -1)
				return;

			if (pageInfo.AddToStack) {
				this.pageStack.Push(new PageHistoryEntry(pageInfo, CurrentState));
			}
            
			CurrentState = nextState;
			ShowPage(index);
		}

		/// <summary>
		/// Restores the state the page had when it was left and locates its entry by type and path.
		/// </summary>
		void m_btnBack_Click(object sender, LinkLabelLinkClickedEventArgs e) {
			if (this.pageStack.Count == 0)
				return;
			PageHistoryEntry current = (PageHistoryEntry) this.pageStack.Pop();
			CurrentState = current.State;
			int index = this.pages.FindPageIndex(current.Page.Type, current.Page.Path);
			LoadPage(index);
		}

		void m_btnCancel_Click(object sender, LinkLabelLinkClickedEventArgs e) {
			DialogResult = DialogResult.Cancel;
		}

		/// <summary>
		/// The page's Next writes its result into finalState instead of moving on. With crosstab,
		/// the data assembly named from the preview's core name plus ".Data" is referenced in the
		/// host project, with "WinForms" replaced by the platform name elsewhere; failures are
		/// ignored. Setting DialogResult closes the modal form.
		/// </summary>
		void m_btnAccept_Click(object sender, LinkLabelLinkClickedEventArgs e) {
			PageInfo pageInfo=pages[currentPageIndex];
			if (!pageInfo.AcceptEnabled)
				return;
            
			if (!this.currentPage.ValidateNext())
				return;

			this.finalState = null;
			this.currentPage.Next(ref this.finalState, this.pages[currentPageIndex]);

			if (this.useCrossTab) {
				try {
					IDesignerHost designer = designTimeSite.GetService(typeof(IDesignerHost)) as IDesignerHost;
					if (designer != null) { 
						// reference the data assembly in the design host
						ITypeResolutionService host = (ITypeResolutionService) designer.GetService(typeof (ITypeResolutionService));
						if (host != null) {
							string fileName = previewWizard.CoreName + ".Data";
							if (ComponentPlatform != "WinForms")
								fileName = fileName.Replace("WinForms", ComponentPlatform);
							Assembly asm = Assembly.Load(fileName);
							if (asm != null)
								host.ReferenceAssembly(asm.GetName());
						}
					}
				}
				catch {}
			}

			DialogResult = DialogResult.OK;
		}

		/// <summary>
		/// Node "Series" with suffix ".A" gives "Series.A".
		/// </summary>
		public string GetUniquePageName(XmlNode xmlNode) {
			return xmlNode.Name + suffix;
		}

		public Rectangle ComponentRectangle {
			get { return m_componentPreviewRect; }
			set {
				m_componentPreviewRect=value;
				if (previewWizard != null)
					this.previewWizard.PreviewForm.SetBounds(value.X, value.Y, value.Width, value.Height);
			}
		}
    		
		public IWizardComponentPreview ComponentPreview { get { return previewWizard; } }

		protected override Font CaptionFont { get { return new Font(this.Font, FontStyle.Bold); } }

		internal Stack PagesStack { get { return this.pageStack; } }

		/// <summary>
		/// Resources are looked up under this class's namespace plus the given name.
		/// </summary>
		static string Namespace(string componentName) {
			return typeof(Wizard).Namespace + "." + componentName;
		}

		static ResourceManager GetResourceManager(string baseName, Type type) {
			return new ResourceManager(Namespace(baseName), typeof(Wizard).Assembly, type);
		}

		static ResourceSet GetResourceSet(string baseName, Type type) {
			ResourceManager rm = GetResourceManager(baseName, type);
			return rm.GetResourceSet(CultureInfo.CurrentUICulture, true, true);
        }

		/// <summary>
		/// Loaded once for the current UI culture and shared by every instance.
		/// </summary>
		static void BuildWarnings() {
			if (warnings == null)
				warnings = Wizard.GetResourceSet("CfxWizardStrings", null);
		}

		internal static string GetResourceString(string name) {
			if (warnings == null)
				BuildWarnings();
			return warnings.GetString(name);
		}

		WizardColumnData.Collection IDataWizard.DataColumns { 
			get { return columns; } 
			set { columns = value; } 
		}

		/// <summary>
		/// Rebuilds the table and pushes new data into the preview, so the preview must already
		/// exist.
		/// </summary>
		public object DataSource {
			get { return dataSource; }
			set { dataSource = value; UpdateDataProvider(); }
		}

		/// <summary>
		/// With crosstab, wraps the design table in a CrosstabDataProvider; when that table is this
		/// column-only one, random data is forced through IDataProviderEx by reflection, since the
		/// table has no rows.
		/// </summary>
		internal void UpdateDataProvider() {
			BuildDataTable();
			object data = null;
			if (useCrossTab) {
				CrosstabDataProvider crosstab = new CrosstabDataProvider();
				crosstab.DataSource = ((IDataWizard)this).DesignTimeDataTable;
				if (crosstab.DataSource == (object)table) {
					Type dataProviderType = ((object)crosstab).GetType().GetInterface("IDataProviderEx");
					// force random data in design-time
					if (dataProviderType != null)
						dataProviderType.InvokeMember("ForceRandomData", BindingFlags.SetProperty, null, crosstab, new object[]{true});
				}
				data = crosstab;
			}
			else {
				data = table;
			}

			this.previewWizard.DataSource = data;
		}

		/// <summary>
		/// Asks the host service first, then calls the component's GetDataSourceTypeConverter by
		/// reflection; the two by-reference flags are read back from the argument array after
		/// Invoke. No such method gives null with both flags false.
		/// </summary>
		internal TypeConverter FindDataSourceConverter(out bool isString, out bool isBoth) {
			TypeConverter tc = null;
			if (serviceProvider != null) { // silverlight
				tc = this.serviceProvider.GetDataSourceTypeConverter(out isString, out isBoth);
				if (tc != null)
					return tc;
			}

			MethodInfo mi = DesignTimeComponent.GetType().GetMethod("GetDataSourceTypeConverter");
			if (mi == null) {
				isString = isBoth = false;
				return null;
			}
			object[] pars= new object[]{true, true};
			tc = (TypeConverter)mi.Invoke(DesignTimeComponent, pars);
			isString = (bool)pars[0];
			isBoth = (bool)pars[1];
			return tc;
		}

		/// <summary>
		/// A table from the host service is stored but the method returns null. Otherwise an
		/// IDataProviderEx source is unwrapped, the component's IDataAmbient supplies the columns,
		/// and the table gets one typed column per descriptor and no rows. Without IDataAmbient the
		/// table has no columns.
		/// </summary>
		internal DataTable BuildDataTable() {
			this.table = null;
			if (this.serviceProvider != null) { // silverlight
				table = this.serviceProvider.BuildDesignHostDataTable(this.dataSource);
				if (table != null)
					return null;
			}

			object source = this.dataSource;
			if (source == null)
				return null;

			Type dataProviderType = source.GetType().GetInterface("IDataProviderEx");
			if (dataProviderType != null) {
				// The one-element array passes a single null argument.
				object wholeData = dataProviderType.InvokeMember("GetDataSource", BindingFlags.InvokeMethod, null, source, new object[1]);
				if (wholeData != null)
					source = wholeData;
			}

			PropertyDescriptorCollection columns;
			Type ambientType = this.designTimeComponent.GetType().GetInterface("IDataAmbient");
			if (ambientType == null) { // create fake ones
				columns = new PropertyDescriptorCollection(new PropertyDescriptor[0]);
			} else {
				object[] pars = new object[] { source };
				columns = ambientType.InvokeMember("GetDataSourceColumns", BindingFlags.InvokeMethod, null, this.designTimeComponent, pars) as PropertyDescriptorCollection;
			}

			if (columns == null)
				return null;

			table = new DataTable("DravoTec.Wizard.DataTable");
			foreach (PropertyDescriptor propDesc in columns) {
				table.Columns.Add(propDesc.Name, propDesc.PropertyType);
			}

			return this.table;
		}

		/// <summary>
		/// True only for the "WinForms" platform.
		/// </summary>
		internal bool CanRetrieveRealData {
			get { return this.ComponentPlatform == "WinForms"; }
		}

		/// <summary>
		/// Unlike DataSource, rebuilds the table without updating the preview.
		/// </summary>
		internal object CoreDataSource { 
			get { return dataSource; } 
			set { dataSource = value; BuildDataTable(); } 
		}

		/// <summary>
		/// Needs a non-null source whose ToString is not empty.
		/// </summary>
		internal bool IsDataSourceAssigned { get { return this.dataSource != null && !string.IsNullOrEmpty(this.dataSource.ToString()); } }
		/// <summary>
		/// Hooks the preview, which therefore must exist, and captures the site that Accept later
		/// uses to reach the designer host.
		/// </summary>
		public IComponent DesignTimeComponent {
			get { return designTimeComponent; }
			set {
				designTimeComponent = value;
				previewWizard.HookDesignTimeComponent();
				designTimeSite = (designTimeComponent == null) ? null : designTimeComponent.Site;
			}
		}
		public ISite DesignSurfaceSite { get { return designTimeSite; } }
		public object ComponentDesigner { get { return componentDesigner; } set { componentDesigner = value; } }

		/// <summary>
		/// A table from the host service, built with a null source, wins over this form's own
		/// table.
		/// </summary>
		DataTable IDataWizard.DesignTimeDataTable {
			get {
				if (this.serviceProvider != null) {
					DataTable hostTable = this.serviceProvider.BuildDesignHostDataTable(null);
					if (hostTable != null)
						return hostTable;
				}
				return this.table;
			}
		}

		bool IDataWizard.LeaveSeriesLegendOn { get { return this.displaySeriesLegend; } set { this.displaySeriesLegend = value; } }

		public bool UsingCrossTab { get { return this.useCrossTab; } set { this.useCrossTab = value; } }
	}
}
