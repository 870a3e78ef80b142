/*
 * Shows an explanatory page with an animation about editing the chart in place, and switches off
 * personalization on the wizard's preview chart while the page is in use. Init saves the chart's
 * previous setting before turning it off, and hiding the page restores it. A one-shot timer
 * started at construction stops the animation after a fixed delay. The page accepts any state,
 * always validates and offers no next page.
 */
namespace DravoTec.Wizard {
	using System;
	using System.ComponentModel;
	using System.Drawing;
	using System.Drawing.Text;
	using System.Drawing.Imaging;
	using System.Data;
	using System.Windows.Forms;
	using DravoTec.Designer;
	using DravoTec.WinForms;
	using DravoTec.WinForms.Adornments;

	[ToolboxItem(false)]
	public sealed class EditChartPage : System.Windows.Forms.UserControl, IWizardPage {
		/// <summary>
		/// Milliseconds from construction until the animation is disabled: 9000 is nine seconds.
		/// </summary>
		const int REFRESH_TIMEOUT = 9000;
		private System.ComponentModel.Container components = null;
		Wizard wiz;
		System.Windows.Forms.PictureBox m_editInPlaceAnimation;
        /// <summary>
        /// The setting restored on hide; it stays true until Init reads the chart's actual value.
        /// </summary>
        private bool personalization;
		System.Windows.Forms.Timer timer;

		public EditChartPage() {
			SetStyle (ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint, true);
			this.personalization = true;
			InitializeComponent();
			this.timer = new Timer ();
			this.timer.Interval = REFRESH_TIMEOUT;
			this.timer.Tick += new EventHandler (OnTick);
			this.timer.Start ();
		}

		private void OnTick (object sender, EventArgs ev) {
			// Stopping first makes the timer fire only once.
			this.timer.Stop ();
			this.m_editInPlaceAnimation.Enabled = false;
		}

		protected override void Dispose( bool disposing ) {
			if( disposing )
			{
				if( components != null )
					components.Dispose();
				this.timer.Dispose ();
				System.Drawing.Image oldImage = this.m_editInPlaceAnimation.Image;
				this.m_editInPlaceAnimation.Image = null;
				if (oldImage != null)
					oldImage.Dispose ();
			}
			base.Dispose( disposing );
		}

		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent() {
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(EditChartPage));
			this.m_editInPlaceAnimation = new System.Windows.Forms.PictureBox();
			System.Windows.Forms.Label label1 = new System.Windows.Forms.Label();
			((System.ComponentModel.ISupportInitialize)(this.m_editInPlaceAnimation)).BeginInit();
			this.SuspendLayout();
			// 
			// label1
			// 
			label1.BackColor = System.Drawing.Color.Transparent;
			label1.Location = new System.Drawing.Point(19, 201);
			label1.Name = "label1";
			label1.Size = new System.Drawing.Size(238, 96);
			label1.TabIndex = 0;
			label1.Text = resources.GetString("label1.Text");
			// 
			// m_editInPlaceAnimation
			// 
			this.m_editInPlaceAnimation.Location = new System.Drawing.Point(7, 9);
			this.m_editInPlaceAnimation.Name = "m_editInPlaceAnimation";
			this.m_editInPlaceAnimation.Size = new System.Drawing.Size(259, 179);
			this.m_editInPlaceAnimation.TabIndex = 1;
			this.m_editInPlaceAnimation.TabStop = false;
			// 
			// EditChartPage
			// 
			this.Controls.Add(this.m_editInPlaceAnimation);
			this.Controls.Add(label1);
			this.Name = "EditChartPage";
			this.Size = new System.Drawing.Size(274, 310);
			((System.ComponentModel.ISupportInitialize)(this.m_editInPlaceAnimation)).EndInit();
			this.ResumeLayout(false);
		}
		#endregion

		#region IWizardPage Members

		void IWizardPage.Init  (Wizard w, PageInfo pageInfo) {
			this.wiz = w;
			DravoTec.WinForms.Chart c = this.wiz.ComponentPreview.Chart;
			c.Enabled = true;
			// This must be read before the next line turns personalization off; otherwise the
			// restore on hide would put back false.
			this.personalization = c.Personalize.Enabled;

			c.Personalize.Enabled = false;
			System.Drawing.Image previousImage = this.m_editInPlaceAnimation.Image;
			this.m_editInPlaceAnimation.Image = new Bitmap (this.GetType(), "Res.EditChartInPlace.gif");
			if (previousImage != null)
				previousImage.Dispose ();
		}

		bool IWizardPage.LoadState  (object savedState, PageInfo pageInfo) {
			return true;
		}

		bool IWizardPage.ValidateNext () {
			return true;
		}

		IWizardPage IWizardPage.Next  (ref object state, PageInfo info) {
			// There is no next page and no state to carry forward.
			state = null;
			return null;
		}
		#endregion

		protected override void OnPaint (PaintEventArgs e) {
			using (Brush backgroundBrush = ShadowedForm.CreateBackgroundBrush (ClientRectangle))
				e.Graphics.FillRectangle (backgroundBrush, e.ClipRectangle);
		}

		protected override void OnVisibleChanged(EventArgs e) {
			base.OnVisibleChanged(e);
			// wiz is null until Init, so a page hidden before Init leaves the chart untouched.
			if (!this.Visible && wiz != null)
				this.wiz.ComponentPreview.Chart.Personalize.Enabled = this.personalization;
		}
	}
}
