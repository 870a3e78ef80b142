/*
 * Shows a small always-on-top wait dialog with a title, a busy animation, an icon and a cancel
 * link. A click on the link is passed to whoever registered through AddCanceled. The background is
 * custom painted and double-buffered, and the bold title follows the form's font face whenever
 * Font is assigned.
 */
namespace DravoTec.Wizard {
	using System;
	using System.Drawing;
	using System.ComponentModel;
	using System.Windows.Forms;
	using DravoTec.Designer;
	using DravoTec.WinForms;
	using DravoTec.WinForms.Adornments;

	internal class LoadingDataForm : Form {
		EventHandler onCanceled;
		/// <summary>
		///  Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;
		private System.Windows.Forms.LinkLabel m_linkCancel;
		private System.Windows.Forms.PictureBox m_pictureBoxTimer;
		private System.Windows.Forms.PictureBox m_pictureBoxDravoTecIcon;
		private System.Windows.Forms.Label m_labelTitle;
		public LoadingDataForm( ) {
			SetStyle (ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer, true);
			InitializeComponent ();
			m_linkCancel.LinkColor = Utils.LinkColor;
			m_pictureBoxDravoTecIcon.Image = new Bitmap (typeof(LoadingDataForm), "Res.DravotecIconBig.png");
			m_pictureBoxTimer.Image = new Bitmap (typeof(LoadingDataForm), "Res.processing.gif");
			// Form.ActiveForm is null when none of the application's forms is active, and then the
			// dialog has no owner.
			Owner = Form.ActiveForm;
			TopMost = true;
		}

		public void AddCanceled (EventHandler value) { onCanceled += value; }

		public void RemoveCanceled (EventHandler value) { onCanceled -= value; }

		protected override void OnPaint (PaintEventArgs e) {
			// The brush spans the whole client area even though only the clip rectangle is filled,
			// so a partial repaint matches a full one.
			using (Brush backgroundBrush = ShadowedForm.CreateBackgroundBrush (ClientRectangle))
				e.Graphics.FillRectangle (backgroundBrush, e.ClipRectangle);
		}

		public override Font Font {
			get {
				return base.Font;
			}
			set {
				base.Font = value;
				// The title keeps its own size and weight, 10 point bold, and takes only the face
				// name from the new font.
				m_labelTitle.Font = new Font (value.Name, 10, FontStyle.Bold);
			}
		}

		private void OnCancelClicked (object sender, LinkLabelLinkClickedEventArgs e) {
			// With no handler registered, the click does nothing; handlers receive this form as
			// sender.
			if (onCanceled != null)
				onCanceled (this, e);
		}

		protected override void Dispose( bool disposing ) {
			if( disposing ) {
				if (components != null) {
					components.Dispose();
				}
				Image timerImage = m_pictureBoxTimer.Image;
				m_pictureBoxTimer.Image = null;
				if (timerImage != null)
					timerImage.Dispose();
				Image iconImage = m_pictureBoxDravoTecIcon.Image;
				m_pictureBoxDravoTecIcon.Image = null;
				if (iconImage != null)
					iconImage.Dispose();
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		///  Required method for Designer support - do not modify
		///  the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent( ) {
			this.m_linkCancel = new System.Windows.Forms.LinkLabel();
			this.m_pictureBoxTimer = new System.Windows.Forms.PictureBox();
			this.m_pictureBoxDravoTecIcon = new System.Windows.Forms.PictureBox();
			this.m_labelTitle = new System.Windows.Forms.Label();
			System.Windows.Forms.Label separator1 = new System.Windows.Forms.Label();
			System.Windows.Forms.Label label1 = new System.Windows.Forms.Label();
			((System.ComponentModel.ISupportInitialize)(this.m_pictureBoxTimer)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.m_pictureBoxDravoTecIcon)).BeginInit();
			this.SuspendLayout();
			// 
			// m_linkCancel
			// 
			this.m_linkCancel.AutoSize = true;
			this.m_linkCancel.BackColor = System.Drawing.Color.Transparent;
			this.m_linkCancel.LinkBehavior = System.Windows.Forms.LinkBehavior.HoverUnderline;
			this.m_linkCancel.Location = new System.Drawing.Point(81, 103);
			this.m_linkCancel.Name = "m_linkCancel";
			this.m_linkCancel.Size = new System.Drawing.Size(103, 13);
			this.m_linkCancel.TabIndex = 3;
			this.m_linkCancel.TabStop = true;
			this.m_linkCancel.Text = "Cancel Data Analysis";
			this.m_linkCancel.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.OnCancelClicked);
			// 
			// m_pictureBoxTimer
			// 
			this.m_pictureBoxTimer.BackColor = System.Drawing.Color.Transparent;
			this.m_pictureBoxTimer.Location = new System.Drawing.Point(33, 44);
			this.m_pictureBoxTimer.Name = "m_pictureBoxTimer";
			this.m_pictureBoxTimer.Size = new System.Drawing.Size(24, 24);
			this.m_pictureBoxTimer.TabIndex = 7;
			this.m_pictureBoxTimer.TabStop = false;
			// 
			// m_pictureBoxDravoTecIcon
			// 
			this.m_pictureBoxDravoTecIcon.BackColor = System.Drawing.Color.Transparent;
			this.m_pictureBoxDravoTecIcon.Location = new System.Drawing.Point(165, 9);
			this.m_pictureBoxDravoTecIcon.Name = "m_pictureBoxDravoTecIcon";
			this.m_pictureBoxDravoTecIcon.Size = new System.Drawing.Size(80, 80);
			this.m_pictureBoxDravoTecIcon.TabIndex = 6;
			this.m_pictureBoxDravoTecIcon.TabStop = false;
			// 
			// m_labelTitle
			// 
			this.m_labelTitle.AutoSize = true;
			this.m_labelTitle.BackColor = System.Drawing.Color.Transparent;
			this.m_labelTitle.Location = new System.Drawing.Point(27, 20);
			this.m_labelTitle.Name = "m_labelTitle";
			this.m_labelTitle.Size = new System.Drawing.Size(74, 13);
			this.m_labelTitle.TabIndex = 5;
			this.m_labelTitle.Text = "Analyzing Data";
			// 
			// separator1
			// 
			separator1.BackColor = System.Drawing.SystemColors.ControlDark;
			separator1.Location = new System.Drawing.Point(4, 98);
			separator1.Margin = new System.Windows.Forms.Padding(3, 1, 3, 2);
			separator1.Name = "separator1";
			separator1.Size = new System.Drawing.Size(254, 1);
			separator1.TabIndex = 9;
			// 
			// label1
			// 
			label1.AutoSize = true;
			label1.BackColor = System.Drawing.Color.Transparent;
			label1.Location = new System.Drawing.Point(65, 50);
			label1.Name = "label1";
			label1.Size = new System.Drawing.Size(72, 13);
			label1.TabIndex = 8;
			label1.Text = "Please Wait ...";
			// 
			// LoadingDataForm
			// 
			this.BackColor = System.Drawing.SystemColors.Control;
			this.ClientSize = new System.Drawing.Size(264, 123);
			this.ControlBox = false;
			this.Controls.Add(separator1);
			this.Controls.Add(label1);
			this.Controls.Add(this.m_pictureBoxTimer);
			this.Controls.Add(this.m_pictureBoxDravoTecIcon);
			this.Controls.Add(this.m_labelTitle);
			this.Controls.Add(this.m_linkCancel);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
			this.Name = "LoadingData";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
			((System.ComponentModel.ISupportInitialize)(this.m_pictureBoxTimer)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.m_pictureBoxDravoTecIcon)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();
		}
		#endregion
	}
}
