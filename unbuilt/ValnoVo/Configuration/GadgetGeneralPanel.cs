using System;
using System.Windows.Forms;
using System.Drawing;

using ValnoVo.Data;

namespace ValnoVo.Configuration
{
    /// <summary>
    /// First wizard page: edits name, description, version, output file and image of the gadget
    /// held in the sheet's ReturnValue.
    /// </summary>
    internal class GadgetGeneralPanel : UserControl
    {
		
        #region IWizardController Members

        IPropertySheet m_owner;
        Image m_image;

        public GadgetGeneralPanel(IPropertySheet owner)
        {
            InitializeComponent();

            m_owner = owner;
            // ReturnValue must already hold the gadget object before the page is built, or this
            // cast or the field reads fail.
            GadgetPackage gadget = ((GadgetPackage)owner.ReturnValue);
            nameBox.Text = gadget.Name;
            descriptionBox.Text = gadget.Description;
            versionBox.Text = gadget.Version;
            filePathBox.Text = gadget.FilePath;

            if (gadget.Image == null)
            {
                defaultImageRadio.Checked = true;
            }
            else
            {
                try
                {
                    m_imageCustomized.Checked = true;
                    m_image = gadget.Image;
                }
                catch
                {
                    defaultImageRadio.Checked = true;
                }
            }

            // Needed as well as the radio handlers, since m_image is only set after the custom
            // radio became checked.
            UpdateImage(m_imageCustomized.Checked);
        }

        void OnPGImage(object sender, EventArgs e)
        {
            UpdateImage(false);
        }

        private void OnCustomChecked(object sender, EventArgs e)
        {
            UpdateImage(true);
        }

        /// <summary>
        /// Switching to default only changes the preview; m_image is kept so switching back
        /// restores the chosen picture.
        /// </summary>
        void UpdateImage(bool custom)
        {
            m_browseImage.Enabled = custom;
            if (custom)
                m_sampleImage.Image = m_image;
            else
                m_sampleImage.Image = Resources.SidebarImage;
        }

        private void OnCustomImageChanged(object sender, EventArgs e)
        {
            System.Windows.Forms.OpenFileDialog fdlg = new System.Windows.Forms.OpenFileDialog();

            fdlg.Filter = Resources.ImageFilter;
            fdlg.InitialDirectory = AppHelpers.GetExistingFolderOrDefault(AppHelpers.ReadUserSettingOrNull("SidebarPkgImagePath", null));
            fdlg.FilterIndex = 4;

            if (fdlg.ShowDialog(this) == System.Windows.Forms.DialogResult.OK)
            {
                try
                {
                    // A file that is not a readable image is ignored and the previous image is
                    // kept; the folder is remembered only on success.
                    m_image = Image.FromFile(fdlg.FileName);

                    AppHelpers.WriteUserSettingOrNull("SidebarPkgImagePath", System.IO.Path.GetDirectoryName(fdlg.FileName));

                    m_sampleImage.Image = m_image;
                }
                catch { }
            }
        }

        internal bool IsInputValid()
        {
            // Name and file path are required; description and version may stay empty.
            if (string.IsNullOrEmpty(nameBox.Text) || string.IsNullOrEmpty(filePathBox.Text))
                return false;
            return true;
        }

        private void OnTitleChanged(object sender, EventArgs e)
        {
            if (m_owner != null)
            {
                // Runs on each keystroke in the name or path box, so Next follows the current
                // input.
                m_owner.EnableButton(PSWIZB.NEXT, IsInputValid());
            }
        }
        internal Control GetFilePathBox()
        {
            return filePathBox;
        }
        private void OnBrowse(object sender, EventArgs e)
        {
            SaveFileDialog dlg = new SaveFileDialog();
            dlg.Filter = Resources.SidebarFilter;
            dlg.InitialDirectory = AppHelpers.GetExistingFolderOrDefault(AppHelpers.ReadUserSettingOrNull("SidebarPkgPath", null));
            if (dlg.ShowDialog(this) == DialogResult.OK)
            {
                filePathBox.Text = dlg.FileName;
                AppHelpers.WriteUserSettingOrNull("SidebarPkgPath", System.IO.Path.GetDirectoryName(filePathBox.Text));
            }
        }
        #endregion

        #region Designer Methods
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }


		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.Label label4;
		internal System.Windows.Forms.TextBox filePathBox;
		private System.Windows.Forms.Button button1;
		private System.Windows.Forms.GroupBox groupBox1;
		internal System.Windows.Forms.TextBox versionBox;
		private System.Windows.Forms.Label label3;
		internal System.Windows.Forms.TextBox descriptionBox;
		internal System.Windows.Forms.TextBox nameBox;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.GroupBox groupBox2;
		private System.Windows.Forms.PictureBox m_sampleImage;
		private System.Windows.Forms.Button m_browseImage;
		private System.Windows.Forms.RadioButton m_imageCustomized;
		internal System.Windows.Forms.RadioButton defaultImageRadio;

        private void InitializeComponent()
        {
			this.label4 = new System.Windows.Forms.Label();
			this.filePathBox = new System.Windows.Forms.TextBox();
			this.button1 = new System.Windows.Forms.Button();
			this.groupBox1 = new System.Windows.Forms.GroupBox();
			this.label1 = new System.Windows.Forms.Label();
			this.nameBox = new System.Windows.Forms.TextBox();
			this.label2 = new System.Windows.Forms.Label();
			this.descriptionBox = new System.Windows.Forms.TextBox();
			this.label3 = new System.Windows.Forms.Label();
			this.versionBox = new System.Windows.Forms.TextBox();
			this.groupBox2 = new System.Windows.Forms.GroupBox();
			this.defaultImageRadio = new System.Windows.Forms.RadioButton();
			this.m_imageCustomized = new System.Windows.Forms.RadioButton();
			this.m_browseImage = new System.Windows.Forms.Button();
			this.m_sampleImage = new System.Windows.Forms.PictureBox();

			this.groupBox1.SuspendLayout();
			this.groupBox2.SuspendLayout();

			((System.ComponentModel.ISupportInitialize)(this.m_sampleImage)).BeginInit();
			this.SuspendLayout();
			// 
			// label4
			// 
			this.label4.AutoSize = true;
			this.label4.Location = new System.Drawing.Point(16, 6);
			this.label4.Name = "label4";
			this.label4.Size = new System.Drawing.Size(57, 13);
			this.label4.TabIndex = 6;
			this.label4.Text = "&File Name:";
			// 
			// filePathBox
			// 
			this.filePathBox.Location = new System.Drawing.Point(85, 3);
			this.filePathBox.Name = "m_filePath";
			this.filePathBox.Size = new System.Drawing.Size(281, 20);
			this.filePathBox.TabIndex = 7;
			this.filePathBox.TextChanged += new System.EventHandler(this.OnTitleChanged);
			// 
			// button1
			// 
			this.button1.Location = new System.Drawing.Point(372, 0);
			this.button1.Name = "button1";
			this.button1.Size = new System.Drawing.Size(75, 23);
			this.button1.TabIndex = 8;
			this.button1.Text = "&Browse";
			this.button1.UseVisualStyleBackColor = true;
			this.button1.Click += new System.EventHandler(this.OnBrowse);
			// 
			// groupBox1
			// 
			this.groupBox1.Controls.Add(this.label1);
			this.groupBox1.Controls.Add(this.nameBox);
			this.groupBox1.Controls.Add(this.label2);
			this.groupBox1.Controls.Add(this.descriptionBox);
			this.groupBox1.Controls.Add(this.label3);
			this.groupBox1.Controls.Add(this.versionBox);
			this.groupBox1.Location = new System.Drawing.Point(10, 40);
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.Size = new System.Drawing.Size(437, 174);
			this.groupBox1.TabIndex = 9;
			this.groupBox1.TabStop = false;
			this.groupBox1.Text = "Gadget Details";
			// 
			// label1
			// 
			this.label1.AutoSize = true;
			this.label1.Location = new System.Drawing.Point(6, 24);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(38, 13);
			this.label1.TabIndex = 4;
			this.label1.Text = "&Name:";
			// 
			// nameBox
			// 
			this.nameBox.Location = new System.Drawing.Point(75, 21);
			this.nameBox.Name = "m_name";
			this.nameBox.Size = new System.Drawing.Size(356, 20);
			this.nameBox.TabIndex = 5;
			this.nameBox.TextChanged += new System.EventHandler(this.OnTitleChanged);
			// 
			// label2
			// 
			this.label2.AutoSize = true;
			this.label2.Location = new System.Drawing.Point(6, 50);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(63, 13);
			this.label2.TabIndex = 6;
			this.label2.Text = "&Description:";
			// 
			// descriptionBox
			// 
			this.descriptionBox.Location = new System.Drawing.Point(75, 47);
			this.descriptionBox.Multiline = true;
			this.descriptionBox.Name = "m_description";
			this.descriptionBox.Size = new System.Drawing.Size(356, 90);
			this.descriptionBox.TabIndex = 7;
			// 
			// label3
			// 
			this.label3.AutoSize = true;
			this.label3.Location = new System.Drawing.Point(6, 146);
			this.label3.Name = "label3";
			this.label3.Size = new System.Drawing.Size(45, 13);
			this.label3.TabIndex = 8;
			this.label3.Text = "&Version:";
			// 
			// versionBox
			// 
			this.versionBox.Location = new System.Drawing.Point(75, 143);
			this.versionBox.Name = "m_version";
			this.versionBox.Size = new System.Drawing.Size(97, 20);
			this.versionBox.TabIndex = 9;
			// 
			// groupBox2
			// 
			this.groupBox2.Controls.Add(this.defaultImageRadio);
			this.groupBox2.Controls.Add(this.m_imageCustomized);
			this.groupBox2.Controls.Add(this.m_browseImage);
			this.groupBox2.Controls.Add(this.m_sampleImage);
			this.groupBox2.Location = new System.Drawing.Point(10, 221);
			this.groupBox2.Name = "groupBox2";
			this.groupBox2.Size = new System.Drawing.Size(437, 100);
			this.groupBox2.TabIndex = 10;
			this.groupBox2.TabStop = false;
			this.groupBox2.Text = "&Image Settings";
			// 
			// defaultImageRadio
			// 
			this.defaultImageRadio.AutoSize = true;
			this.defaultImageRadio.Location = new System.Drawing.Point(12, 19);
			this.defaultImageRadio.Name = "m_imagePG";
			this.defaultImageRadio.Size = new System.Drawing.Size(148, 17);
			this.defaultImageRadio.TabIndex = 0;
			this.defaultImageRadio.TabStop = true;
			this.defaultImageRadio.Text = "Use Power&Gadgets image";
			this.defaultImageRadio.UseVisualStyleBackColor = true;
			this.defaultImageRadio.CheckedChanged += new System.EventHandler(this.OnPGImage);
			// 
			// m_imageCustomized
			// 
			this.m_imageCustomized.AutoSize = true;
			this.m_imageCustomized.Location = new System.Drawing.Point(12, 42);
			this.m_imageCustomized.Name = "m_imageCustomized";
			this.m_imageCustomized.Size = new System.Drawing.Size(105, 17);
			this.m_imageCustomized.TabIndex = 1;
			this.m_imageCustomized.TabStop = true;
			this.m_imageCustomized.Text = "Cus&tomize Image";
			this.m_imageCustomized.UseVisualStyleBackColor = true;
			this.m_imageCustomized.CheckedChanged += new System.EventHandler(this.OnCustomChecked);
			// 
			// m_browseImage
			// 
			this.m_browseImage.Location = new System.Drawing.Point(31, 65);
			this.m_browseImage.Name = "m_browseImage";
			this.m_browseImage.Size = new System.Drawing.Size(75, 23);
			this.m_browseImage.TabIndex = 2;
			this.m_browseImage.Text = "B&rowse...";
			this.m_browseImage.UseVisualStyleBackColor = true;
			this.m_browseImage.Click += new System.EventHandler(this.OnCustomImageChanged);
			// 
			// m_sampleImage
			// 
			this.m_sampleImage.Location = new System.Drawing.Point(367, 19);
			this.m_sampleImage.Name = "m_sampleImage";
			this.m_sampleImage.Size = new System.Drawing.Size(64, 64);
			this.m_sampleImage.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
			this.m_sampleImage.TabIndex = 3;
			this.m_sampleImage.TabStop = false;
			// 
			// GadgetGeneralControl
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.label4);
			this.Controls.Add(this.filePathBox);
			this.Controls.Add(this.button1);
			this.Controls.Add(this.groupBox1);
			this.Controls.Add(this.groupBox2);
			this.Name = "GadgetGeneralControl";
			this.Size = new System.Drawing.Size(500, 324);
			this.groupBox1.ResumeLayout(false);
			this.groupBox1.PerformLayout();
			this.groupBox2.ResumeLayout(false);
			this.groupBox2.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.m_sampleImage)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();

        }
 
        #endregion

        internal class GeneralPage : PropertyPage
        {
            GadgetGeneralPanel m_page;
            public override string HeaderTitle
            {
                get { return "General Gadget Settings"; }
            }
            public override string HeaderSubtitle
            {
                get { return ""; }
            }

            public override Control BuildContent()
            {
                m_page = new GadgetGeneralPanel(PropertySheet);
                return m_page;
            }


            public override void Buttons(out PSWIZB visible, out PSWIZB enabled)
            {
                visible = PSWIZB.BACK | PSWIZB.NEXT;
                enabled = PSWIZB.BACK;

                // m_page is set by BuildContent, which must run before the sheet asks for buttons.
                if (m_page.IsInputValid())
                    enabled |= PSWIZB.NEXT;
            }
 
			public override Size Size
			{
				// Same size as the panel's designed size, used for DPI scaling of the hosted
				// content.
				get {	return new Size(500, 324);	}
			}

			public override int GetNext()
            {

                GadgetPackage gCur = (GadgetPackage)PropertySheet.ReturnValue;

                gCur.Name = m_page.nameBox.Text;
                gCur.Description = m_page.descriptionBox.Text;
                gCur.Version = m_page.versionBox.Text;
                gCur.FilePath = m_page.filePathBox.Text;


                if (m_page.defaultImageRadio.Checked)
                    gCur.Image = null;
                else
                    gCur.Image = m_page.m_image;

                // Always moves one page forward; the values are saved to the gadget even then.
                return 1;
            }
            
            public override Control QueryFocus
            {
                get
                {
                    return m_page.GetFilePathBox();
                }
            }
        }
    }
}
