/*
 * Main window holding the gadget list, with a header painted above it when the device settings ask
 * for one. The constructor loads settings, fixes the DPI, shifts the list below the header and
 * fills it through Gadget.Load. Tapping a gadget opens a display dialog, or an edit dialog in edit
 * mode, and saves the list afterwards. Edit mode empties both top-level menus so that File acts as
 * Delete, removing checked gadgets, and Options acts as Done. DoneEditing puts the saved submenu
 * items back. The list is also saved after an add and when the form closes.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;

namespace ValnoVo.MobileClient {
    public class MainForm : Form {
        public MainForm() {
            // Settings and device settings are loaded first so that DeviceSettings.Instance and
            // Settings.DPI are ready for the header measurement below.
            Settings.Load();
            DeviceSettings.Initialize();
            InitializeComponent();
            // The header is measured in inches, so the DPI is needed before the first paint.
            if (Settings.DPI == 0) {
                Graphics graphics = CreateGraphics();
                Settings.DPI = graphics.DpiY;
                graphics.Dispose();
            }
            DeviceSettingsBase deviceSettings = DeviceSettings.Instance;
            if (deviceSettings.ShowHeader) {
                bool scaled;
                Size sizeHeader = GetHeaderSize(deviceSettings, out scaled);
                int heightHeader = sizeHeader.Height;
                // Moves the list down and shrinks it by the header height, leaving the top strip
                // free for PaintHeader.
                m_gadgetList.Height -= heightHeader;
                m_gadgetList.Top += heightHeader;
            }
            Gadget.Load(m_gadgetList.Items);

            // English captions come from the designer, so resource strings replace them only under
            // other UI cultures.
            if (CultureInfo.CurrentUICulture.Name != "en-US") {
                ResetMenuLabels();
                m_menuItemList.MenuItems[0].Text = Resources.Add;
                m_menuItemList.MenuItems[1].Text = Resources.Edit;
                m_menuItemOptions.MenuItems[0].Text = Resources.Settings;
                m_menuItemOptions.MenuItems[1].Text = Resources.About;
            }
        }

        /// <summary>
        /// If header images are too big, scale them down.
        /// </summary>
        private Size GetHeaderSize(DeviceSettingsBase deviceSettings, out bool scaled) {
            // At 96 DPI the limit is 57 pixels. A 240x64 header image exceeds it, so the ratio is
            // 3.75, the height becomes 48 and the width becomes 180, and scaled is set. A 200x40
            // image is returned unchanged.
            scaled = false;
            Image imageLeft = deviceSettings.GetImage("HeaderLeft");
            Size sizeHeader = imageLeft.Size;
            int maxHeigth = (int)(Settings.DPI * 0.6);
            if (sizeHeader.Height >= maxHeigth) {
                float ratio = (float)sizeHeader.Width / (float)sizeHeader.Height;
                scaled = true;
                sizeHeader.Height = (int)(Settings.DPI * 0.5);
                sizeHeader.Width = (int)(sizeHeader.Height * ratio);
            }
            return sizeHeader;
        }

        /// <summary>
        /// Draws the left image at the left edge and the right image at the right edge, and fills
        /// the gap between them with StatusBackground only when the form is wider than two header
        /// widths. It then writes the title across the strip and draws a line along the header's
        /// bottom pixel row.
        /// </summary>
        private void PaintHeader(Graphics g, DeviceSettingsBase deviceSettings) {
            Image imageLeft = deviceSettings.GetImage("HeaderLeft");
            Image imageRight = deviceSettings.GetImage("HeaderRight");
            bool scaled;
            Size sizeHeader = GetHeaderSize(deviceSettings, out scaled);

            Rectangle rectHeader = ClientRectangle;
            if (rectHeader.Width > sizeHeader.Width * 2) {
                SolidBrush brushFill = new SolidBrush(deviceSettings.StatusBackground);
                g.FillRectangle(brushFill, sizeHeader.Width, 0, rectHeader.Width - 2 * sizeHeader.Width, sizeHeader.Height);
                brushFill.Dispose();
            }
            // Unscaled images are drawn at their own size, and the right one is aligned by its own
            // width. The fill above still uses the left image's width for both sides.
            if (!scaled) {
                g.DrawImage(imageLeft, 0, 0);
                g.DrawImage(imageRight, rectHeader.Width - imageRight.Width, 0);
            }
            else {
                g.DrawImage(imageLeft,
                    new Rectangle(0, 0, sizeHeader.Width, sizeHeader.Height),
                    new Rectangle(0, 0, imageLeft.Width, imageLeft.Height),
                    GraphicsUnit.Pixel);
                g.DrawImage(imageRight,
                    new Rectangle(rectHeader.Width - sizeHeader.Width, 0, sizeHeader.Width, sizeHeader.Height),
                    new Rectangle(0, 0, imageRight.Width, imageRight.Height),
                    GraphicsUnit.Pixel);
            }

            Brush brushText = new SolidBrush(Color.Black);
            Rectangle rectText = new Rectangle(0, 0, rectHeader.Width, sizeHeader.Height);
            StringFormat format = new StringFormat();
            format.LineAlignment = StringAlignment.Center;
            // Keeps the title 16 pixels in from each side, inside the header strip.
            rectText.Inflate(-16, 0);
            g.DrawString(Resources.MainTitle, DeviceSettings.FontBold, brushText, rectText, format);

            Pen penLine = new Pen(deviceSettings.LineTop);
            g.DrawLine(penLine, 0, sizeHeader.Height - 1, ClientSize.Width, sizeHeader.Height - 1);
            penLine.Dispose();
            format.Dispose();
            brushText.Dispose();
        }

        protected override void OnPaint(PaintEventArgs e) {
            // Same fallback as the constructor, so PaintHeader always has a DPI to measure with.
            if (Settings.DPI == 0) {
                Settings.DPI = e.Graphics.DpiY;
            }

            DeviceSettingsBase deviceSettings = DeviceSettings.Instance;
            Graphics g = e.Graphics;
            if (deviceSettings.ShowHeader) {
                PaintHeader(g, deviceSettings);
            }
            base.OnPaint(e);
        }

        /// <summary>
        /// Loads the gadget before either dialog opens, saves the list once the dialog closes
        /// whatever its result, and resets the selection to -1 at the end.
        /// </summary>
        private void OnTappedGadget(object sender, EventArgs e) {
            // Selected item changed.
            int index = m_gadgetList.SelectedIndex;
            if (index < 0) {
                return;
            }
            Gadget g = (Gadget)m_gadgetList.Items[index];
            g.Load();

            if (m_editing) {
                AddForm form = new AddForm(g);
                form.ShowDialog();
                form.Dispose();
            }
            else {
                DisplayForm form = new DisplayForm(g);
                form.ShowDialog();
                form.Dispose();
            }
            Gadget.SaveList();
            m_gadgetList.SelectedIndex = -1;
        }

        /// <summary>
        /// Restores the normal top-level captions that OnEdit replaced with Delete and Done.
        /// </summary>
        private void ResetMenuLabels() {
            m_menuItemList.Text = Resources.File;
            m_menuItemOptions.Text = Resources.Options;
        }

        /// <summary>
        /// Puts back the submenu items that OnEdit saved, in their original order, and marks the
        /// list dirty without saving it here.
        /// </summary>
        private void DoneEditing() {
            m_editing = false;
            m_gadgetList.Editing = false;
            m_gadgetList.Refresh();
            ResetMenuLabels();

            foreach (MenuItem item in m_fileItems) {
                m_menuItemList.MenuItems.Add(item);
            }
            foreach (MenuItem item in m_optionItems) {
                m_menuItemOptions.MenuItems.Add(item);
            }
            Gadget.DirtyList = true;
        }

        /// <summary>
        /// AddForm receives null here, unlike the edit path, which passes an existing gadget. A
        /// returned gadget gets its ID updated before it is added to the store and the list, and
        /// then the list is saved.
        /// </summary>
        private void OnAdd(object sender, EventArgs e) {
            AddForm form = new AddForm(null);
            if (form.ShowDialog() == DialogResult.OK) {
                Gadget g = form.Item;
                if (g != null) {
                    g.UpdateID();
                    Gadget.Add(g);
                    m_gadgetList.Items.Add(g);
                    m_gadgetList.Refresh();
                    Gadget.SaveList();
                }
            }
            form.Dispose();
        }

        protected override void OnClosing(CancelEventArgs e) {
            Gadget.SaveList();
        }

        /// <summary>
        /// Enters edit mode. With both submenus emptied, clicks on the top-level items reach OnList
        /// and OnOptions as Delete and Done. The item arrays are filled only on the first edit,
        /// because DoneEditing puts the same items back each time.
        /// </summary>
        private void OnEdit(object sender, EventArgs e) {
            m_editing = true;
            m_gadgetList.Editing = true;
            m_gadgetList.Refresh();
            m_menuItemList.Text = Resources.Delete;
            m_menuItemOptions.Text = Resources.Done;

            if (m_fileItems == null) {
                m_fileItems = new MenuItem[m_menuItemList.MenuItems.Count];
                m_menuItemList.MenuItems.CopyTo(m_fileItems, 0);
            }
            m_menuItemList.MenuItems.Clear();

            if (m_optionItems == null) {
                m_optionItems = new MenuItem[m_menuItemOptions.MenuItems.Count];
                m_menuItemOptions.MenuItems.CopyTo(m_optionItems, 0);
            }
            m_menuItemOptions.MenuItems.Clear();
        }

        /// <summary>
        /// Acts only in edit mode, where Options serves as Done; otherwise the click just belongs
        /// to the submenu.
        /// </summary>
        private void OnOptions(object sender, EventArgs e) {
            if (m_editing) {
                DoneEditing();
            }
        }

        private void OnSettings(object sender, EventArgs e) {
            // Settings form.
            SettingsForm form = new SettingsForm();
            form.ShowDialog();
            form.Dispose();
        }

        private void OnList(object sender, EventArgs e) {
            // List menu.
            if (m_editing) {
                // Delete checked items.
                ArrayList items = m_gadgetList.Items;
                int count = items.Count;
                // The index advances only when nothing is removed, because RemoveAt shifts later
                // items down. With A and B checked and C not, index 0 removes A and then B, and
                // count drops from 3 to 1. C is then kept and the index moves to 1, ending the
                // loop.
                for (int i = 0; i < count;) {
                    Gadget g = items[i] as Gadget;
                    if (g.UserChecked) {
                        g.Delete();
                        items.RemoveAt(i);
                        --count;
                    }
                    else {
                        ++i;
                    }
                }
                DoneEditing();
            }
        }

        private void OnAbout(object sender, EventArgs e) {
            AboutForm form = new AboutForm();
            form.ShowDialog();
            form.Dispose();
        }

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
            this.m_menuItemList = new System.Windows.Forms.MenuItem();
            this.menuItem2 = new System.Windows.Forms.MenuItem();
            this.menuItem3 = new System.Windows.Forms.MenuItem();
            this.m_menuItemOptions = new System.Windows.Forms.MenuItem();
            this.m_menuSettings = new System.Windows.Forms.MenuItem();
            this.m_menuAbout = new System.Windows.Forms.MenuItem();
            this.m_gadgetList = new ValnoVo.MobileClient.GadgetListBox();
            this.SuspendLayout();
            // 
            // mainMenu1
            // 
            this.mainMenu1.MenuItems.Add(this.m_menuItemList);
            this.mainMenu1.MenuItems.Add(this.m_menuItemOptions);
            // 
            // m_menuItemList
            // 
            this.m_menuItemList.MenuItems.Add(this.menuItem2);
            this.m_menuItemList.MenuItems.Add(this.menuItem3);
            this.m_menuItemList.Text = "File";
            this.m_menuItemList.Click += new System.EventHandler(this.OnList);
            // 
            // menuItem2
            // 
            this.menuItem2.Text = "Add Gadget";
            this.menuItem2.Click += new System.EventHandler(this.OnAdd);
            // 
            // menuItem3
            // 
            this.menuItem3.Text = "Edit Gadgets";
            this.menuItem3.Click += new System.EventHandler(this.OnEdit);
            // 
            // m_menuItemOptions
            // 
            this.m_menuItemOptions.MenuItems.Add(this.m_menuSettings);
            this.m_menuItemOptions.MenuItems.Add(this.m_menuAbout);
            this.m_menuItemOptions.Text = "Options";
            this.m_menuItemOptions.Click += new System.EventHandler(this.OnOptions);
            // 
            // m_menuSettings
            // 
            this.m_menuSettings.Text = "Settings";
            this.m_menuSettings.Click += new System.EventHandler(this.OnSettings);
            // 
            // m_menuAbout
            // 
            this.m_menuAbout.Text = "About";
            this.m_menuAbout.Click += new System.EventHandler(this.OnAbout);
            // 
            // m_gadgetList
            // 
            this.m_gadgetList.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right));
            this.m_gadgetList.Editing = false;
            this.m_gadgetList.Location = new System.Drawing.Point(0, 0);
            this.m_gadgetList.Name = "m_gadgetList";
            this.m_gadgetList.SelectedIndex = -1;
            this.m_gadgetList.Size = new System.Drawing.Size(240, 268);
            this.m_gadgetList.TabIndex = 0;
            this.m_gadgetList.Text = "ownerDrawnListBox1";
            this.m_gadgetList.Tapped += new System.EventHandler(this.OnTappedGadget);
            // 
            // Form1
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.ClientSize = new System.Drawing.Size(240, 268);
            this.Controls.Add(this.m_gadgetList);
            this.Menu = this.mainMenu1;
            this.MinimizeBox = false;
            this.Name = "Form1";
            this.Text = "ValnoVo";
            this.ResumeLayout(false);

        }
        #endregion

        /// <summary>
        /// True between OnEdit and DoneEditing; it switches gadget taps from the display dialog to
        /// the edit dialog.
        /// </summary>
        private bool m_editing;
        /// <summary>
        /// Submenu items saved by the first OnEdit and restored by DoneEditing; null until edit
        /// mode is first entered.
        /// </summary>
        private MenuItem[] m_fileItems;
        private MenuItem[] m_optionItems;

        private System.ComponentModel.IContainer components;
        private MenuItem m_menuSettings;
        private MenuItem m_menuAbout;
        private MainMenu mainMenu1;
        private GadgetListBox m_gadgetList;
        private MenuItem m_menuItemList;
        private MenuItem menuItem2;
        private MenuItem menuItem3;
        private MenuItem m_menuItemOptions;
    }
}
