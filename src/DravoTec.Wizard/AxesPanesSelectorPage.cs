/*
 * Lets the user choose between a single Y axis, a primary plus secondary Y axis, or several panes,
 * and reshapes the wizard's preview chart to match. Init takes the chart from the wizard's
 * preview, loads three 64-pixel icons from an embedded strip, and checks the option that fits the
 * chart's current panes and axes. Every panel, icon, label and radio button of an option routes
 * its Click to one of three handlers. Each handler records the next wizard path in m_nextPath,
 * moves the check mark, repaints the three panels and resets the chart's series, axes and panes.
 * LoadState and Next pass m_nextPath to the wizard through PageInfo.NextPath.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using DravoTec.WinForms;
using System.ComponentModel;
using DravoTec.Designer;
using DravoTec.Wizard.HelperControls;
namespace DravoTec.Wizard
{
    [ToolboxItem(false)]
	public class AxesPanesSelectorPage : UserControl, IWizardPage
	{
#region Constructor and initialization methods

		public AxesPanesSelectorPage()
		{
			// UserPaint with AllPaintingInWmPaint makes OnPaint the only place the page background
			// is filled, with no separate erase step.
			SetStyle(ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint, true);
			InitializeComponent();		
		}

		private void InitializeComponent()
		{
			this.m_panelOneYAxis = new Panel();
			this.m_radioOneYAxis = new RadioButton();
			Label label1 = new Label();
			this.m_imageOneYAxis = new PictureBox();
			Label label2 = new Label();
			Label separator1 = new Label();
			Label label3 = new Label();
			this.m_panelTwoYAxis = new Panel();
			this.m_radioTwoYAxis = new RadioButton();
			this.m_imageTwoYAxis = new PictureBox();
			Label label4 = new Label();
			this.m_panelMultiplePanes = new Panel();
			this.m_radioMultiplePanes = new RadioButton();
			this.m_imageMultiplePanes = new PictureBox();
			Label label5 = new Label();
			this.m_panelOneYAxis.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.m_imageOneYAxis)).BeginInit();
			this.m_panelTwoYAxis.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.m_imageTwoYAxis)).BeginInit();
			this.m_panelMultiplePanes.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.m_imageMultiplePanes)).BeginInit();
			this.SuspendLayout();

			label1.Location = new Point(85, 23);
			label1.Name = "label1";
			label1.Size = new Size(166, 45);
			label1.TabIndex = 2;
			label1.Text = "Choose this option if you wish to configure your chart with only one Y axis.";
			label1.Click += new EventHandler(OneYAxisSelected);

			separator1.BackColor = SystemColors.ControlDark;
			separator1.Location = new Point(4, 32);
			separator1.Margin = new Padding(3, 1, 3, 3);
			separator1.Name = "separator1";
			separator1.Size = new Size(266, 1);
			separator1.TabIndex = 4;

			label2.AutoSize = true;
			label2.BackColor = Color.Transparent;
			label2.Location = new Point(7, 9);
			label2.Margin = new Padding(3, 3, 3, 2);
			label2.Name = "label2";
			label2.Size = new Size(107, 14);
			label2.TabIndex = 3;
			label2.Text = "Y Axis Configuration";

			label3.Location = new Point(85, 23);
			label3.Name = "label3";
			label3.Size = new Size(166, 45);
			label3.TabIndex = 2;
			label3.Text = "Choose this option if you wish to assign some series to the Secondary Y axis on " +
				"your chart.";
			label3.Click += new EventHandler(TwoYAxesSelected);

			label4.Location = new Point(85, 23);
			label4.Name = "label4";
			label4.Size = new Size(166, 50);
			label4.TabIndex = 2;
			label4.Text = "Choose this option if you wish to have your series assigned to multiple panes in " +
				"your chart.";
			label4.Click += new EventHandler(MultiplePanesSelected);
			// 
			// m_panelOneYAxis
			// 
			this.m_panelOneYAxis.BackColor = Color.Transparent;
			this.m_panelOneYAxis.Controls.Add(label1);
			this.m_panelOneYAxis.Controls.Add(this.m_radioOneYAxis);
			this.m_panelOneYAxis.Controls.Add(this.m_imageOneYAxis);
			this.m_panelOneYAxis.Location = new Point(4, 42);
			this.m_panelOneYAxis.Name = "m_panelOneYAxis";
			this.m_panelOneYAxis.Size = new Size(265, 70);
			this.m_panelOneYAxis.TabIndex = 0;
			this.m_panelOneYAxis.Paint += new PaintEventHandler(m_panelOneYAxis_Paint);
			this.m_panelOneYAxis.Click += new EventHandler(OneYAxisSelected);
			// 
			// m_radioOneYAxis
			// 
			this.m_radioOneYAxis.AutoSize = true;
			this.m_radioOneYAxis.Location = new Point(72, 4);
			this.m_radioOneYAxis.Name = "m_radioOneYAxis";
			this.m_radioOneYAxis.Size = new Size(152, 17);
			this.m_radioOneYAxis.TabIndex = 1;
			this.m_radioOneYAxis.Text = "Only &one Y axis on my chart";
			this.m_radioOneYAxis.Click += new EventHandler(OneYAxisSelected);
			// 
			// m_imageOneYAxis
			// 
			this.m_imageOneYAxis.Location = new Point(3, 3);
			this.m_imageOneYAxis.Name = "m_imageOneYAxis";
			this.m_imageOneYAxis.Size = new Size(64, 64);
			this.m_imageOneYAxis.TabIndex = 0;
			this.m_imageOneYAxis.TabStop = false;
			this.m_imageOneYAxis.Click += new EventHandler(OneYAxisSelected);
			// 
			// m_panelTwoYAxis
			// 
			this.m_panelTwoYAxis.BackColor = Color.Transparent;
			this.m_panelTwoYAxis.Controls.Add(label3);
			this.m_panelTwoYAxis.Controls.Add(this.m_radioTwoYAxis);
			this.m_panelTwoYAxis.Controls.Add(this.m_imageTwoYAxis);
			this.m_panelTwoYAxis.Location = new Point(4, 121);
			this.m_panelTwoYAxis.Margin = new Padding(3, 3, 3, 1);
			this.m_panelTwoYAxis.Name = "m_panelTwoYAxis";
			this.m_panelTwoYAxis.Size = new Size(265, 70);
			this.m_panelTwoYAxis.TabIndex = 5;
			this.m_panelTwoYAxis.Paint += new PaintEventHandler(m_panelTwoYAxis_Paint);
			this.m_panelTwoYAxis.Click += new EventHandler(TwoYAxesSelected);
			// 
			// m_radioTwoYAxis
			// 
			this.m_radioTwoYAxis.AutoSize = true;
			this.m_radioTwoYAxis.Location = new Point(72, 4);
			this.m_radioTwoYAxis.Name = "m_radioTwoYAxis";
			this.m_radioTwoYAxis.Size = new Size(166, 17);
			this.m_radioTwoYAxis.TabIndex = 1;
			this.m_radioTwoYAxis.Text = "Primary and &Secondary Y Axes";
			this.m_radioTwoYAxis.Click += new EventHandler(TwoYAxesSelected);
			// 
			// m_imageTwoYAxis
			// 
			this.m_imageTwoYAxis.Location = new Point(3, 3);
			this.m_imageTwoYAxis.Name = "m_imageTwoYAxis";
			this.m_imageTwoYAxis.Size = new Size(64, 64);
			this.m_imageTwoYAxis.TabIndex = 0;
			this.m_imageTwoYAxis.TabStop = false;
			this.m_imageTwoYAxis.Click += new EventHandler(TwoYAxesSelected);
			// 
			// m_panelMultiplePanes
			// 
			this.m_panelMultiplePanes.BackColor = Color.Transparent;
			this.m_panelMultiplePanes.Controls.Add(label4);
			this.m_panelMultiplePanes.Controls.Add(this.m_radioMultiplePanes);
			this.m_panelMultiplePanes.Controls.Add(this.m_imageMultiplePanes);
			this.m_panelMultiplePanes.Location = new Point(4, 200);
			this.m_panelMultiplePanes.Margin = new Padding(3, 1, 3, 3);
			this.m_panelMultiplePanes.Name = "m_panelMultiplePanes";
			this.m_panelMultiplePanes.Size = new Size(265, 70);
			this.m_panelMultiplePanes.TabIndex = 6;
			this.m_panelMultiplePanes.Paint += new PaintEventHandler(m_panelMultiplePanes_Paint);
			this.m_panelMultiplePanes.Click += new EventHandler(MultiplePanesSelected);
			// 
			// m_radioMultiplePanes
			// 
			this.m_radioMultiplePanes.AutoSize = true;
			this.m_radioMultiplePanes.Location = new Point(72, 4);
			this.m_radioMultiplePanes.Name = "m_radioMultiplePanes";
			this.m_radioMultiplePanes.Size = new Size(90, 17);
			this.m_radioMultiplePanes.TabIndex = 1;
			this.m_radioMultiplePanes.Text = "Multiple &Panes";
			this.m_radioMultiplePanes.Click += new EventHandler(MultiplePanesSelected);
			// 
			// m_imageMultiplePanes
			// 
			this.m_imageMultiplePanes.Location = new Point(3, 3);
			this.m_imageMultiplePanes.Name = "m_imageMultiplePanes";
			this.m_imageMultiplePanes.Size = new Size(64, 64);
			this.m_imageMultiplePanes.TabIndex = 0;
			this.m_imageMultiplePanes.TabStop = false;
			this.m_imageMultiplePanes.Click += new EventHandler(MultiplePanesSelected);
			// 
			// AxesPanesSelector
			// 
			this.Controls.Add(this.m_panelMultiplePanes);
			this.Controls.Add(this.m_panelTwoYAxis);
			this.Controls.Add(separator1);
			this.Controls.Add(label2);
			this.Controls.Add(this.m_panelOneYAxis);
			this.Name = "AxesPanesSelector";
			this.Size = new Size(274, 310);
			this.m_panelOneYAxis.ResumeLayout(false);
			this.m_panelOneYAxis.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.m_imageOneYAxis)).EndInit();
			this.m_panelTwoYAxis.ResumeLayout(false);
			this.m_panelTwoYAxis.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.m_imageTwoYAxis)).EndInit();
			this.m_panelMultiplePanes.ResumeLayout(false);
			this.m_panelMultiplePanes.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.m_imageMultiplePanes)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		/// <summary>
		/// Must run before LoadState, because it sets m_chart, which LoadState reads.
		/// </summary>
		void IWizardPage.Init(Wizard wizard, PageInfo pageInfo)
		{
			this.m_wizard = wizard;
			m_chart = m_wizard.ComponentPreview.Chart;

			Font boldTextFont = new Font(Font, FontStyle.Bold);
			m_radioOneYAxis.Font = boldTextFont;
			m_radioTwoYAxis.Font = boldTextFont;
			m_radioMultiplePanes.Font = boldTextFont;

			//Images
			ImageList imgList = new ImageList();
			imgList.ColorDepth = ColorDepth.Depth24Bit;
			imgList.ImageSize = new Size(64, 64);
			imgList.TransparentColor = Color.Magenta;
			
			// The strip is cut into 64x64 cells in order: one axis, two axes, panes. Magenta
			// pixels become transparent.
			Bitmap stateImg = new Bitmap(GetType(), "Res.AxesPanesSelector.png");
			imgList.Images.AddStrip(stateImg);

			m_imageOneYAxis.Image = imgList.Images[0];
			m_imageTwoYAxis.Image = imgList.Images[1];
			m_imageMultiplePanes.Image = imgList.Images[2];
			imgList.Dispose();
			stateImg.Dispose();
			
			// Sets the initial check mark and m_nextPath from the chart's current state.
			this.DetermineRadioButtonStatus();		
		}

#endregion
#region IWizardPage Membres

		bool IWizardPage.LoadState(object wizardData, PageInfo pageInfo)
		{
			// With zero or one series the path is forced to OneYAxis and false is returned,
			// whatever option was checked before.
			if(m_chart.Data.Series < 2)
			{
				pageInfo.NextPath = "OneYAxis";
				return false;
			}
			
			pageInfo.NextPath = m_nextPath;

			return true;
		}

		bool IWizardPage.ValidateNext()
		{			
			return true;
		}

		IWizardPage IWizardPage.Next(ref object wizardData, PageInfo pageInfo)
		{
			wizardData = null;
			pageInfo.NextPath = m_nextPath;
			return null;
		}

#endregion
		/// <summary>
		/// All three radios are cleared first, so exactly one ends up checked. Panes take
		/// precedence over the secondary axis: a chart with two panes and a series on AxisY2 checks
		/// Multiple Panes.
		/// </summary>
		private void DetermineRadioButtonStatus()
		{
			m_radioOneYAxis.Checked = false;
			m_radioTwoYAxis.Checked = false;
			m_radioMultiplePanes.Checked = false;

			bool hasSeriesOnSecondaryYAxis = false;
			foreach(SeriesAttributes series in m_chart.Series)
			{
				if(series.AxisY == m_chart.AxisY2)
				{
					hasSeriesOnSecondaryYAxis = true;
					break;
				} 
			}
			
			if(m_chart.Panes.Count > 1)
			{
				m_nextPath = "MultiplePanes"; 
				m_radioMultiplePanes.Checked = true;
				return;
			}
			if(hasSeriesOnSecondaryYAxis)
			{
				m_nextPath = "TwoYAxes"; 
				m_radioTwoYAxis.Checked = true;
				return;
			}
			m_nextPath = "OneYAxis";
			m_radioOneYAxis.Checked = true;
		}
		protected override void OnPaint(PaintEventArgs e)
		{
			using(Brush backgroundBrush = ShadowedForm.CreateBackgroundBrush(ClientRectangle))
			{
				e.Graphics.FillRectangle(backgroundBrush, e.ClipRectangle);	
			}
		}
		/// <summary>
		/// The checked option gets a one-pixel border and a highlight fill inset by one pixel.
		/// Unchecked options are filled with the background brush built from Parent's client
		/// rectangle.
		/// </summary>
		private void PaintRadioButtonHolder(Control control, PaintEventArgs e, bool highlight)
		{
			Rectangle rect = control.ClientRectangle;
			if(highlight)
			{
				using(Pen borderPen = new Pen(Utils.HighLightBorderColor, 1f))
				{
					// Subtracting one keeps the right and bottom edges inside the panel: a 265x70
					// panel is outlined from 0,0 to 264,69.
					e.Graphics.DrawRectangle(borderPen, rect.X, rect.Y, rect.Width - 1, rect.Height - 1);
				}
				rect.Inflate(-1, -1);

				using(Brush backgroundBrush = new SolidBrush(Utils.HighLightBackgroundColor))
				{
					e.Graphics.FillRectangle(backgroundBrush, rect);
				}
			}
			else
			{
				using(Brush backgroundBrush = ShadowedForm.CreateBackgroundBrush(Parent.ClientRectangle))
				{
					e.Graphics.FillRectangle(backgroundBrush, e.ClipRectangle);
				}
			}
		}

		private void m_panelOneYAxis_Paint(object sender, PaintEventArgs e)
		{
			this.PaintRadioButtonHolder((Control)sender, e, this.m_radioOneYAxis.Checked);	
		}

		private void m_panelTwoYAxis_Paint(object sender, PaintEventArgs e)
		{
			this.PaintRadioButtonHolder((Control)sender, e, this.m_radioTwoYAxis.Checked);	
		}

		private void m_panelMultiplePanes_Paint(object sender, PaintEventArgs e)
		{
			this.PaintRadioButtonHolder((Control)sender, e, this.m_radioMultiplePanes.Checked);	
		}

		/// <summary>
		/// m_nextPath is set even when this option is already checked. The early return then skips
		/// the chart reset, so reselecting an option leaves the chart untouched.
		/// </summary>
		private void OneYAxisSelected(object sender, EventArgs e)
		{
			this.m_nextPath = "OneYAxis";

			if(!this.m_radioTwoYAxis.Checked && !this.m_radioMultiplePanes.Checked)
				return;

			this.m_radioOneYAxis.Checked = true;
			this.m_radioTwoYAxis.Checked = false;
			this.m_radioMultiplePanes.Checked = false;

			this.m_panelOneYAxis.Invalidate();
			this.m_panelTwoYAxis.Invalidate();
			this.m_panelMultiplePanes.Invalidate();

			//Reset all the series and panes
			this.m_chart.AllSeries.AxisY = this.m_chart.AxisY;
			this.m_chart.Panes.Clear();
			this.m_chart.AxesY.Clear();
			this.m_chart.MainPane.Title = null;
		}

		private void TwoYAxesSelected(object sender, EventArgs e)
		{
			m_nextPath = "TwoYAxes";

			if(!this.m_radioOneYAxis.Checked && !this.m_radioMultiplePanes.Checked)
				return;

			this.m_radioTwoYAxis.Checked = true;
			this.m_radioOneYAxis.Checked = false;
			this.m_radioMultiplePanes.Checked = false;

			this.m_panelOneYAxis.Invalidate();
			this.m_panelTwoYAxis.Invalidate();
			this.m_panelMultiplePanes.Invalidate();

			//Reset Panes
			this.m_chart.Panes.Clear();
			//Assign each series to first Y axis
			this.m_chart.AllSeries.AxisY = this.m_chart.AxisY;
			// All series stay on the primary axis; AxisY2 is only made visible here.
			this.m_chart.AxisY2.Visible = true;

			// Only when AxisY2 auto-scales are its bounds set to 0 and 100, with AutoScale set on
			// again afterwards.
			if(this.m_chart.AxisY2.AutoScale)
			{
				//Reset default values
				this.m_chart.AxisY2.Min = 0;
				this.m_chart.AxisY2.Max = 100;
				this.m_chart.AxisY2.AutoScale = true;
			}
		}

		private void MultiplePanesSelected(object sender, EventArgs e)
		{
			m_nextPath = "MultiplePanes";

			if(!this.m_radioOneYAxis.Checked && !this.m_radioTwoYAxis.Checked)
				return;

			this.m_radioMultiplePanes.Checked = true;
			this.m_radioTwoYAxis.Checked = false;
			this.m_radioOneYAxis.Checked = false;

			this.m_panelOneYAxis.Invalidate();
			this.m_panelTwoYAxis.Invalidate();
			this.m_panelMultiplePanes.Invalidate();

			//Reset all the series and panes
			this.m_chart.AllSeries.AxisY = this.m_chart.AxisY;
			this.m_chart.Panes.Clear();
			this.m_chart.AxesY.Clear();
			// After clearing, one new pane is added.
			this.m_chart.Panes.Add(new Pane());
		}

		private Chart m_chart;
		private Panel m_panelOneYAxis;
		private RadioButton m_radioOneYAxis;
		private PictureBox m_imageOneYAxis;
		private Panel m_panelTwoYAxis;
		private RadioButton m_radioTwoYAxis;
		private PictureBox m_imageTwoYAxis;
		private Panel m_panelMultiplePanes;
		private RadioButton m_radioMultiplePanes;
		private PictureBox m_imageMultiplePanes;
		private Wizard m_wizard;
		/// <summary>
		/// Path name handed to the wizard; null until Init calls DetermineRadioButtonStatus.
		/// </summary>
		private string m_nextPath=null;
	}
}
