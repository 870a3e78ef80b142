/*
 * Shows a fixed-size dialog that reports a signature problem with a file. The constructor picks
 * the error and explanation text from the signature status, fills the name, publisher and folder
 * labels, and can show a Review button. Clicking Review sets a flag and closes the form, so the
 * caller reads ReviewRequested after the dialog closes. The close button returns DialogResult.OK.
 */
using System.Drawing;
using System.Windows.Forms;
using System;
namespace ValnoVo {
    internal class TrustErrorForm : Form {
        public TrustErrorForm() {
            InitializeComponent();
        }
        /// <summary>
        /// Chains to this() so that every control exists before its text, font or image is set
        /// here.
        /// </summary>
        public TrustErrorForm(SignatureStatus status, string fileName, string sName, bool bShowReviewButton ) : this() {

            // The Review button starts hidden in InitializeComponent, and its Click handler is
            // attached only here, so without the flag the button can neither be seen nor do
            // anything.
            if (bShowReviewButton == true) {
                this.m_btnReview.Visible = true;
                this.m_btnReview.Click += new EventHandler(OnReview);
                // With Review offered, the close button's text changes from "OK" to "Close".
                m_btnClose.Text = "Close";
            }
            // The status picks one of three pairs of headline and explanation texts from
            // Resources.
            if (status == SignatureStatus.Unsigned) {
                this.m_labelError.Text = Resources.TrustError_NoSignature;
                this.m_labelExtra.Text = Resources.TrustError_NoSignatureExtra;
                // Only the Unsigned case shows the publisher in bold.
                this.m_labelPublisher.Font = new Font(this.m_labelPublisher.Font, FontStyle.Bold);
            }
            else if (status == SignatureStatus.Unknown) {
                this.m_labelError.Text = Resources.TrustError_UnknownPublisher;
                this.m_labelExtra.Text = Resources.TrustError_UnknownPublisherExtra;
            }
            else {
                // Any status other than Unsigned or Unknown gets the tampered text.
                this.m_labelError.Text = Resources.TrustError_Tampered;
                this.m_labelExtra.Text = Resources.TrustError_TamperedExtra;
            }
            // sName is shown exactly as passed.
            this.m_labelPublisher.Text = sName;
            // fileName is split into name and folder: "C:\Gadgets\clock.pg" shows "clock.pg" here
            // and "C:\Gadgets" below.
            this.m_labelName.Text = System.IO.Path.GetFileName(fileName);
            // For a bare name such as "clock.pg" with no folder, GetDirectoryName returns an empty
            // string and the From label is left blank.
            this.m_labelFrom.Text = System.IO.Path.GetDirectoryName(fileName);
            this.m_pictureApp.Image = Resources.MainBitmap;
            this.m_pictureShield.Image = Resources.ShieldError;
        }

        /// <summary>
        /// Callers should read this after ShowDialog returns.
        /// </summary>
        public bool ReviewRequested
        {
            get { return m_bReview; }
        }

        /// <summary>
        /// Because this path calls Close instead of using the close button's DialogResult,
        /// ShowDialog returns Cancel here, not OK, so callers must check ReviewRequested rather
        /// than the dialog result.
        /// </summary>
        private void OnReview(System.Object sender, System.EventArgs e)
        {
            // The flag is set before Close so that ReviewRequested is already true when the dialog
            // returns.
            m_bReview = true;
            Close();

        }

        /// <summary>
        /// Handles panel1's Paint event, which InitializeComponent wires up.
        /// </summary>
        private void OnPanelPaint(System.Object sender, PaintEventArgs e)
        {
            Graphics g = e.Graphics;
            // Draws a dark line with a light line under it across the top of panel1, sized to the
            // form's width, as a separator.
            int width = this.Width;
            g.DrawLine(SystemPens.ControlDark, 0, 0, width, 0);
            g.DrawLine(SystemPens.ControlLight, 0, 1, width, 1);
        }

        /// <summary>
        /// Disposes components only on an explicit dispose and only when it was created;
        /// base.Dispose then releases the child controls.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// BeginInit/EndInit and SuspendLayout/ResumeLayout group the property settings so layout
        /// runs once at the end. The Review button sits at x=211, left of Close at x=292, and
        /// starts hidden. Placeholder texts stay until the status constructor replaces them.
        /// </summary>
        private void InitializeComponent()
        {
            this.m_labelError = new Label();
            this.m_pictureApp = new PictureBox();
            this.m_labelName = new Label();
            this.m_labelPublisher = new Label();
            this.m_labelFrom = new Label();
            this.label1 = new Label();
            this.label2 = new Label();
            this.label3 = new Label();
            this.m_btnClose = new Button();
            this.panel1 = new Panel();
            this.m_pictureShield = new PictureBox();
            this.m_labelExtra = new Label();
            this.m_btnReview = new Button();
            ((System.ComponentModel.ISupportInitialize)this.m_pictureApp).BeginInit();
            ((System.ComponentModel.ISupportInitialize)this.m_pictureShield).BeginInit();
            this.SuspendLayout();
            // 
            // m_labelError
            // 
            this.m_labelError.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.m_labelError.Font = new Font("Microsoft Sans Serif", 8.25f, FontStyle.Bold, GraphicsUnit.Point, 0);
            this.m_labelError.Location = new Point(12, 9);
            this.m_labelError.Name = "m_labelError";
            this.m_labelError.Size = new Size(365, 45);
            this.m_labelError.TabIndex = 0;
            this.m_labelError.Text = "label1";
            // 
            // m_pictureApp
            // 
            this.m_pictureApp.Location = new Point(12, 57);
            this.m_pictureApp.Name = "m_pictureApp";
            this.m_pictureApp.Size = new Size(48, 48);
            this.m_pictureApp.TabIndex = 1;
            this.m_pictureApp.TabStop = false;
            // 
            // m_labelName
            // 
            this.m_labelName.Location = new Point(129, 57);
            this.m_labelName.Name = "m_labelName";
            this.m_labelName.Size = new Size(204, 18);
            this.m_labelName.TabIndex = 2;
            this.m_labelName.Text = "label2";
            // 
            // m_labelPublisher
            // 
            this.m_labelPublisher.Location = new Point(129, 75);
            this.m_labelPublisher.Name = "m_labelPublisher";
            this.m_labelPublisher.Size = new Size(204, 18);
            this.m_labelPublisher.TabIndex = 3;
            this.m_labelPublisher.Text = "label2";
            // 
            // m_labelFrom
            // 
            this.m_labelFrom.Location = new Point(129, 93);
            this.m_labelFrom.Name = "m_labelFrom";
            this.m_labelFrom.Size = new Size(204, 18);
            this.m_labelFrom.TabIndex = 4;
            this.m_labelFrom.Text = "label2";
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new Point(88, 57);
            this.label1.Name = "label1";
            this.label1.Size = new Size(38, 13);
            this.label1.TabIndex = 5;
            this.label1.Text = "Name:";
            this.label1.TextAlign = ContentAlignment.TopRight;
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new Point(73, 75);
            this.label2.Name = "label2";
            this.label2.Size = new Size(53, 13);
            this.label2.TabIndex = 6;
            this.label2.Text = "Publisher:";
            this.label2.TextAlign = ContentAlignment.TopRight;
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new Point(93, 93);
            this.label3.Name = "label3";
            this.label3.Size = new Size(33, 13);
            this.label3.TabIndex = 7;
            this.label3.Text = "From:";
            this.label3.TextAlign = ContentAlignment.TopRight;
            // 
            // m_btnClose
            // 
            this.m_btnClose.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            this.m_btnClose.DialogResult = DialogResult.OK;
            this.m_btnClose.Location = new Point(292, 123);
            this.m_btnClose.Name = "m_btnClose";
            this.m_btnClose.Size = new Size(75, 23);
            this.m_btnClose.TabIndex = 8;
            this.m_btnClose.Text = "OK";
            this.m_btnClose.UseVisualStyleBackColor = true;
            // 
            // panel1
            // 
            this.panel1.Anchor = AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.panel1.Location = new Point(0, 183);
            this.panel1.Name = "panel1";
            this.panel1.Size = new Size(387, 10);
            this.panel1.TabIndex = 9;
            this.panel1.Paint += new PaintEventHandler(this.OnPanelPaint);
            // 
            // m_pictureShield
            // 
            this.m_pictureShield.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
            this.m_pictureShield.Location = new Point(20, 202);
            this.m_pictureShield.Name = "m_pictureShield";
            this.m_pictureShield.Size = new Size(32, 32);
            this.m_pictureShield.TabIndex = 10;
            this.m_pictureShield.TabStop = false;
            // 
            // m_labelExtra
            // 
            this.m_labelExtra.Anchor = AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.m_labelExtra.Location = new Point(66, 206);
            this.m_labelExtra.Name = "m_labelExtra";
            this.m_labelExtra.Size = new Size(311, 48);
            this.m_labelExtra.TabIndex = 11;
            this.m_labelExtra.Text = "label4";
            // 
            // m_btnReview
            // 
            this.m_btnReview.Location = new Point(211, 123);
            this.m_btnReview.Name = "m_btnReview";
            this.m_btnReview.Size = new Size(75, 23);
            this.m_btnReview.TabIndex = 12;
            this.m_btnReview.Text = "&Review";
            this.m_btnReview.UseVisualStyleBackColor = true;
            this.m_btnReview.Visible = false;
            // 
            // TrustErrorForm
            // 
            this.AutoScaleDimensions = new SizeF(6f, 13f);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size(389, 270);
            this.Controls.Add(this.m_btnReview);
            this.Controls.Add(this.m_labelExtra);
            this.Controls.Add(this.m_pictureShield);
            this.Controls.Add(this.panel1);
            this.Controls.Add(this.m_btnClose);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.m_labelFrom);
            this.Controls.Add(this.m_labelPublisher);
            this.Controls.Add(this.m_labelName);
            this.Controls.Add(this.m_pictureApp);
            this.Controls.Add(this.m_labelError);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "TrustErrorForm";
            this.Text = "Run Gadget - Security Error";
            ((System.ComponentModel.ISupportInitialize)this.m_pictureApp).EndInit();
            ((System.ComponentModel.ISupportInitialize)this.m_pictureShield).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        /// <summary>
        /// Stays false unless Review is clicked.
        /// </summary>
        private bool m_bReview=false;
        /// <summary>
        /// Disposed in Dispose when not null.
        /// </summary>
        private System.ComponentModel.IContainer components;
        private Label m_labelError;
        private PictureBox m_pictureApp;
        private Label m_labelName;
        private Label m_labelPublisher;
        private Label m_labelFrom;
        private Label label1;
        private Label label2;
        private Label label3;
        private Button m_btnClose;
        private Panel panel1;
        private PictureBox m_pictureShield;
        private Label m_labelExtra;
        private Button m_btnReview;
    }
}
