/*
 * Dialog for walking a folder tree, where each level is an XmlDocument whose root children are
 * Folder elements or other items carrying a name and an optional mainPage. The levels visited form
 * a stack whose top is shown in the list, and every downloaded level is also cached by its URL.
 * Tapping a folder builds its URL from the current level's URL, then reuses the cached level or
 * starts an asynchronous download whose completion pushes the new level. When the dialog closes
 * with OK, SelectedUrl becomes the selected item's combined URL, or an empty string if no row is
 * selected.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;
using System.Xml;

namespace ValnoVo.MobileClient {
    public class BrowseForm : Form {
        #region Types

        /// <summary>
        /// Pairs a folder document with the URL it was fetched from; it is the unit kept on the
        /// navigation stack and in the URL cache.
        /// </summary>
        internal class FolderInfo {
            private XmlDocument m_xmlDocument;
            private string m_url;

            public FolderInfo(XmlDocument xmlDocument, string url) {
                m_xmlDocument = xmlDocument;
                m_url = url;
            }

            public XmlDocument XmlDocument {
                get { return m_xmlDocument; }
            }

            public string Url {
                get { return m_url; }
            }
        }

        /// <summary>
        /// One list row built from a child element: an element named Folder, in any letter case, is
        /// a subfolder, and any other element is a leaf whose mainPage picks its icon. The name
        /// attribute must be present, while a missing mainPage becomes an empty string.
        /// </summary>
        internal class FolderItem {
            private string m_name;
            private string m_mainPage;
            private bool m_isFolder;

            public FolderItem(XmlNode node) {
                m_isFolder = (string.Compare(node.Name, "Folder", true) == 0);
                XmlAttributeCollection attr = node.Attributes;
                m_name = attr["name"].Value;
                XmlAttribute a = attr["mainPage"];
                if (a == null) {
                    m_mainPage = string.Empty;
                }
                else {
                    m_mainPage = a.Value;
                }
            }

            public string Name {
                get { return m_name; }
            }

            public string MainPage {
                get { return m_mainPage; }
            }

            public bool IsFolder {
                get { return m_isFolder; }
            }
        }
        #endregion


        /// <summary>
        /// Builds only the UI. The navigation stack and the cache are created only by the
        /// two-argument constructor, which runs this one first.
        /// </summary>
        public BrowseForm() {
            //
            // Required for Windows Form Designer support
            //
            InitializeComponent();
            m_list.Font = DeviceSettings.FontSmall;

            // Designer captions are English, so they are replaced with resource strings only under
            // other UI cultures.
            if (CultureInfo.CurrentUICulture.Name != "en-US") {
                m_menuUp.Text = Resources.Up;
                m_menuCancel.Text = Resources.Cancel;
                Text = Resources.BrowseTitle;
            }
        }

        public BrowseForm(XmlDocument xmlFolder, string url)
            : this() {
            m_folders = new Stack<FolderInfo>();
            m_knownFolders = new Dictionary<string, FolderInfo>();
            // The starting folder becomes the bottom of the stack, which OnUp never pops.
            m_folders.Push(new FolderInfo(xmlFolder, url));
            FillListBox(xmlFolder);
        }

        #region Members

        /// <summary>
        /// Set only in OnClosing when DialogResult is OK; otherwise it stays null.
        /// </summary>
        public string SelectedUrl {
            get { return m_selectedUrl; }
        }

        /// <summary>
        /// Rebuilds the rows from the root element's children and repaints, replacing whatever
        /// level was shown before.
        /// </summary>
        private void FillListBox(XmlDocument folder) {
            m_list.Items.Clear();
            foreach (XmlNode item in folder.DocumentElement.ChildNodes) {
                m_list.Items.Add(new FolderItem(item));
            }
            m_list.Refresh();
        }
        #endregion


        #region UI Events
        private void OnDrawItem(object sender, DrawItemEventArgs args) {
            int itemIndex = args.Index;
            // A negative index means there is no item to draw for this call.
            if (itemIndex < 0) {
                return;
            }
            args.DrawBackground();

            FolderItem item = m_list.Items[itemIndex] as FolderItem;
            Rectangle rect = args.Bounds;
            Graphics g = args.Graphics;
            if (Settings.ShowIcons) {
                // With icon size 32 and row height 40, top is Y + 4 and space is 32/8 + 2 = 6, so
                // the icon starts 6 pixels in and the text starts 6 + 32 + 6 = 44 pixels in.
                int size = m_list.TargetImageSize;
                int top = rect.Y + (rect.Height - size) / 2;
                int space = size / 8 + 2;

                rect.X += space;

                Image image = null;
                bool selected = ((args.State & DrawItemState.Selected) != 0);
                if (item.IsFolder) {
                    // The image name is built from size and state; for example, size 32 selected
                    // gives "Folder16Selected", and size 48 unselected gives "Folder48".
                    System.Text.StringBuilder sb = new System.Text.StringBuilder("Folder");
                    if (size <= 32) {
                        sb.Append("16");
                    }
                    else {
                        sb.Append("48");
                    }
                    if (selected) {
                        sb.Append("Selected");
                    }
                    image = DeviceSettings.Instance.GetImage(sb.ToString());
                }
                else {
                    image = Gadget.ImageFromType(item.MainPage, size, selected);
                }
                g.DrawImage(image,
                    new Rectangle(rect.X, top, size, size),
                    new Rectangle(0, 0, image.Width, image.Height),
                    GraphicsUnit.Pixel);
                rect.X += size + space;
            }
            Brush textBrush = ((args.State & DrawItemState.Selected) != 0)
                ? m_list.BrushSelectedText
                : m_list.BrushText;
            g.DrawString(item.Name, args.Font, textBrush, rect, m_list.FormatText);
        }

        /// <summary>
        /// Adds a slash only when the base lacks one, so "root/a" and "root/a/" both combine with
        /// "b" into "root/a/b".
        /// </summary>
        private string CombineUrl(string baseUrl, string itemName) {
            string url = baseUrl;
            if (!url.EndsWith("/")) {
                url += '/';
            }
            url += itemName;
            return url;
        }

        /// <summary>
        /// Only folder taps act here; a leaf is chosen by leaving it selected and closing with OK.
        /// </summary>
        private void OnTappedItem(object sender, EventArgs e) {
            // Selected item changed.
            FolderItem item = (FolderItem)m_list.Items[m_list.SelectedIndex];
            if (item.IsFolder) {
                FolderInfo currentFolder = m_folders.Peek();
                string url = CombineUrl(currentFolder.Url, item.Name);
                FolderInfo nextFolder;
                // The cache key is the combined URL, so revisiting a folder reuses its document
                // without another download.
                if (m_knownFolders.TryGetValue(url, out nextFolder)) {
                    m_folders.Push(nextFolder);
                    FillListBox(nextFolder.XmlDocument);
                }
                else {
                    // Only one folder download runs at a time; taps made meanwhile are ignored.
                    if (m_requestedUrl != null) {
                        return;
                    }
                    Cursor.Current = Cursors.WaitCursor;
                    // Stored before the download starts so that OnDownloadFinished can tag the
                    // result with the URL it came from.
                    m_requestedUrl = url;
                    Gadget.BeginDownloadFolder(url, this, new GadgetEventHandler(OnDownloadFinished));
                }
            }
        }

        /// <summary>
        /// Shows any error in a message box, or otherwise wraps a non-null result into
        /// m_nextFolder. It then clears m_requestedUrl so new taps are accepted and hands off to
        /// OnFinished. After an error or a null result, the stack is left as it was.
        /// </summary>
        private void OnDownloadFinished(object sender, GadgetEventArgs args) {
            m_nextFolder = null;
            if (args.Exception != null) {
                HandleError(args.Exception);
            }
            else {
                XmlDocument resultDocument = (XmlDocument)args.Result;
                if (resultDocument != null) {
                    m_nextFolder = new FolderInfo(resultDocument, m_requestedUrl);
                }
            }
            m_requestedUrl = null;
            OnFinished(this, EventArgs.Empty);
        }

        /// <summary>
        /// Restores the cursor, then caches, pushes and shows the new level. The URL was absent
        /// from the cache when OnTappedItem started the download, so Add gets a new key.
        /// </summary>
        private void OnFinished(object sender, EventArgs e) {
            // Download finished.
            Cursor.Current = Cursors.Default;
            if (m_nextFolder != null) {
                m_knownFolders.Add(m_nextFolder.Url, m_nextFolder);
                m_folders.Push(m_nextFolder);
                FillListBox(m_nextFolder.XmlDocument);
                m_nextFolder = null;
            }
        }

        private void HandleError(Exception e) {
            MessageBox.Show(e.Message, "ValnoVo");
        }

        private void OnUp(object sender, EventArgs e) {
            // A count of 1 means the root is shown. Popped levels stay in the cache, so going back
            // down does not download them again.
            if (m_folders.Count <= 1) {
                return;
            }
            m_folders.Pop();
            FillListBox(m_folders.Peek().XmlDocument);
        }

        /// <summary>
        /// Runs on every close, but only an OK result sets the URL. The selected row is combined
        /// with the current level's URL, so a folder can be the result as well as a leaf.
        /// </summary>
        protected override void OnClosing(CancelEventArgs e) {
            if (DialogResult == DialogResult.OK) {
                if (m_list.SelectedIndex == -1) {
                    m_selectedUrl = string.Empty;
                    return;
                }
                FolderItem item = (FolderItem)m_list.Items[m_list.SelectedIndex];
                FolderInfo currentFolder = m_folders.Peek();
                m_selectedUrl = CombineUrl(currentFolder.Url, item.Name);
            }
        }

        private void OnCancel(object sender, EventArgs e) {
            DialogResult = DialogResult.Cancel;
            Close();
        }
        #endregion


        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing) {
            if (disposing) {
                if (components != null) {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent() {
            this.mainMenu1 = new System.Windows.Forms.MainMenu();
            this.m_menuUp = new System.Windows.Forms.MenuItem();
            this.m_menuCancel = new System.Windows.Forms.MenuItem();
            this.m_list = new ValnoVo.MobileClient.TouchListBox();
            this.SuspendLayout();
            // 
            // mainMenu1
            // 
            this.mainMenu1.MenuItems.Add(this.m_menuUp);
            this.mainMenu1.MenuItems.Add(this.m_menuCancel);
            // 
            // m_menuUp
            // 
            this.m_menuUp.Text = "Up";
            this.m_menuUp.Click += new System.EventHandler(this.OnUp);
            // 
            // m_menuCancel
            // 
            this.m_menuCancel.Text = "Cancel";
            this.m_menuCancel.Click += new System.EventHandler(this.OnCancel);
            // 
            // m_list
            // 
            this.m_list.Dock = System.Windows.Forms.DockStyle.Fill;
            this.m_list.Location = new System.Drawing.Point(0, 0);
            this.m_list.Name = "m_list";
            this.m_list.Size = new System.Drawing.Size(240, 268);
            this.m_list.SmallIcons = true;
            this.m_list.TabIndex = 0;
            this.m_list.Text = "ownerDrawnListBox1";
            this.m_list.DrawItem += new DrawItemEventHandler(this.OnDrawItem);
            this.m_list.Tapped += new System.EventHandler(this.OnTappedItem);
            // 
            // BrowseForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.ClientSize = new System.Drawing.Size(240, 268);
            this.Controls.Add(this.m_list);
            this.Menu = this.mainMenu1;
            this.Name = "BrowseForm";
            this.Text = "Browse";
            this.ResumeLayout(false);

        }
        #endregion

        /// <summary>
        /// Navigation path from the starting folder to the level currently shown, which is the top
        /// of the stack.
        /// </summary>
        private Stack<FolderInfo> m_folders;
        /// <summary>
        /// Hand-off from OnDownloadFinished to OnFinished; it is null whenever no finished download
        /// is waiting to be shown.
        /// </summary>
        private FolderInfo m_nextFolder;
        /// <summary>
        /// Every downloaded level, keyed by its combined URL.
        /// </summary>
        private Dictionary<string, FolderInfo> m_knownFolders;
        private string m_selectedUrl;
        /// <summary>
        /// Non-null while a folder download is in flight; OnTappedItem ignores folder taps that
        /// need a download until it is cleared.
        /// </summary>
        private string m_requestedUrl;

        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.MainMenu mainMenu1;
        private ValnoVo.MobileClient.TouchListBox m_list;
        private System.Windows.Forms.MenuItem m_menuUp;
        private System.Windows.Forms.MenuItem m_menuCancel;
    }
}
