/*
 * Lets the user set the wizard's preview chart background to palette defaults, a solid colour, a
 * gradient or an image. Init binds the page to the preview chart and fills the gradient list, and
 * it must run before LoadState or any handler, since they all use m_Chart. LoadState reads the
 * chart's current Background and checks one radio button. That button's CheckedChanged handler
 * writes a new background to the chart and enables the matching controls. m_Gradient, m_Image and
 * the picked gradient colours persist across option switches, so returning to an option reapplies
 * earlier choices.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using DravoTec.WinForms;
using DravoTec.WinForms.Adornments;
using DravoTec.WinForms.Internal;

namespace DravoTec.Wizard
{
	[System.ComponentModel.ToolboxItem(false)]
	public class BackgroundPage : System.Windows.Forms.UserControl, IWizardPage
	{
		private System.Windows.Forms.ListBox m_listGradients;
		private System.Windows.Forms.RadioButton m_radioGradient;
		private System.Windows.Forms.RadioButton m_radioSolid;
		private System.Windows.Forms.Label m_gradientSample;
		private System.Windows.Forms.RadioButton m_radioImage;
		private System.Windows.Forms.Button m_btnBrowseImage;
		private System.Windows.Forms.Label m_labelTo;
		private System.Windows.Forms.Label m_labelFrom;
		private System.Drawing.Image m_Image;
		private DravoTec.WinForms.Chart m_Chart;
		private Wizard m_Wizard;
		private System.Windows.Forms.RadioButton m_radioDefault;
		/// <summary>
		/// Stays null until the chart already has a gradient or the user selects one; it is then
		/// reused, so changing the direction keeps its colours.
		/// </summary>
		private GradientBackground m_Gradient = null;
		private ImageBackground m_ImageBackground = null;
		/// <summary>
		/// These stay Color.Empty until a picker changes them; OnGradientSelected only overrides
		/// the gradient's colours with non-empty ones.
		/// </summary>
		private Color m_ColorFrom;
		private Color m_ColorTo;
		private Color m_ColorSolid;
		private System.Windows.Forms.Label separator1;
		private System.Windows.Forms.Label separator2;
		private System.Windows.Forms.Label separator3;
		private System.Windows.Forms.Label separator4;
		private System.Windows.Forms.Label m_imageSample;
		private DravoTec.Wizard.ColorPicker m_colorPickerTo;
		private DravoTec.Wizard.ColorPicker m_colorPickerFrom;
		private DravoTec.Wizard.ColorPicker m_colorPickerSolid;
		private System.Windows.Forms.Label label1;
		private System.ComponentModel.Container components = null;

		public BackgroundPage()
		{
			// The OnPaint override fills the whole client area itself, so erase-background
			// painting is skipped.
			SetStyle (ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint, true);
			InitializeComponent();
		}

		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			} // if
			base.Dispose( disposing );
		} // Dispose

		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.label1 = new System.Windows.Forms.Label();
			this.separator1 = new System.Windows.Forms.Label();
			this.separator2 = new System.Windows.Forms.Label();
			this.separator3 = new System.Windows.Forms.Label();
			this.separator4 = new System.Windows.Forms.Label();
			this.m_radioDefault = new System.Windows.Forms.RadioButton();
			this.m_radioSolid = new System.Windows.Forms.RadioButton();
			this.m_radioGradient = new System.Windows.Forms.RadioButton();
			this.m_gradientSample = new System.Windows.Forms.Label();
			this.m_radioImage = new System.Windows.Forms.RadioButton();
			this.m_btnBrowseImage = new System.Windows.Forms.Button();
			this.m_labelTo = new System.Windows.Forms.Label();
			this.m_labelFrom = new System.Windows.Forms.Label();
			this.m_imageSample = new System.Windows.Forms.Label();
			this.m_colorPickerTo = new DravoTec.Wizard.ColorPicker();
			this.m_colorPickerFrom = new DravoTec.Wizard.ColorPicker();
			this.m_colorPickerSolid = new DravoTec.Wizard.ColorPicker();
			this.m_listGradients = new DravoTec.Wizard.IconListBox();
			this.SuspendLayout();
			// 
			// label1
			// 
			this.label1.AutoSize = true;
			this.label1.BackColor = System.Drawing.Color.Transparent;
			this.label1.Location = new System.Drawing.Point(7, 9);
			this.label1.Margin = new System.Windows.Forms.Padding(3, 3, 3, 2);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(128, 13);
			this.label1.TabIndex = 0;
			this.label1.Text = "Choose Chart &Background";
			// 
			// separator1
			// 
			this.separator1.BackColor = System.Drawing.SystemColors.ControlDark;
			this.separator1.Location = new System.Drawing.Point(4, 32);
			this.separator1.Name = "separator1";
			this.separator1.Size = new System.Drawing.Size(266, 1);
			this.separator1.TabIndex = 1;
			// 
			// separator2
			// 
			this.separator2.BackColor = System.Drawing.SystemColors.ControlDark;
			this.separator2.Location = new System.Drawing.Point(4, 64);
			this.separator2.Name = "separator2";
			this.separator2.Size = new System.Drawing.Size(266, 1);
			this.separator2.TabIndex = 3;
			// 
			// separator3
			// 
			this.separator3.BackColor = System.Drawing.SystemColors.ControlDark;
			this.separator3.Location = new System.Drawing.Point(4, 96);
			this.separator3.Margin = new System.Windows.Forms.Padding(3, 2, 3, 3);
			this.separator3.Name = "separator3";
			this.separator3.Size = new System.Drawing.Size(266, 1);
			this.separator3.TabIndex = 6;
			// 
			// separator4
			// 
			this.separator4.BackColor = System.Drawing.SystemColors.ControlDark;
			this.separator4.Location = new System.Drawing.Point(4, 241);
			this.separator4.Name = "separator4";
			this.separator4.Size = new System.Drawing.Size(266, 1);
			this.separator4.TabIndex = 14;
			// 
			// m_radioDefault
			// 
			this.m_radioDefault.AutoSize = true;
			this.m_radioDefault.BackColor = System.Drawing.Color.Transparent;
			this.m_radioDefault.Location = new System.Drawing.Point(14, 40);
			this.m_radioDefault.Name = "m_radioDefault";
			this.m_radioDefault.Size = new System.Drawing.Size(96, 17);
			this.m_radioDefault.TabIndex = 2;
			this.m_radioDefault.Text = "&Palette Defaults";
			this.m_radioDefault.UseVisualStyleBackColor = false;
			this.m_radioDefault.CheckedChanged += new System.EventHandler(this.OnDefaultChecked);
			// 
			// m_radioSolid
			// 
			this.m_radioSolid.AutoSize = true;
			this.m_radioSolid.BackColor = System.Drawing.Color.Transparent;
			this.m_radioSolid.Location = new System.Drawing.Point(14, 72);
			this.m_radioSolid.Name = "m_radioSolid";
			this.m_radioSolid.Size = new System.Drawing.Size(71, 17);
			this.m_radioSolid.TabIndex = 4;
			this.m_radioSolid.Text = "&Solid Color";
			this.m_radioSolid.UseVisualStyleBackColor = false;
			this.m_radioSolid.CheckedChanged += new System.EventHandler(this.OnSolidChecked);
			// 
			// m_radioGradient
			// 
			this.m_radioGradient.AutoSize = true;
			this.m_radioGradient.BackColor = System.Drawing.Color.Transparent;
			this.m_radioGradient.Location = new System.Drawing.Point(14, 104);
			this.m_radioGradient.Name = "m_radioGradient";
			this.m_radioGradient.Size = new System.Drawing.Size(61, 17);
			this.m_radioGradient.TabIndex = 7;
			this.m_radioGradient.Text = "&Gradient";
			this.m_radioGradient.UseVisualStyleBackColor = false;
			this.m_radioGradient.CheckedChanged += new System.EventHandler(this.OnGradientChecked);
			// 
			// m_gradientSample
			// 
			this.m_gradientSample.BackColor = System.Drawing.Color.Transparent;
			this.m_gradientSample.Enabled = false;
			this.m_gradientSample.Location = new System.Drawing.Point(208, 180);
			this.m_gradientSample.Name = "m_gradientSample";
			this.m_gradientSample.Size = new System.Drawing.Size(50, 50);
			this.m_gradientSample.TabIndex = 11;
			this.m_gradientSample.Paint += new System.Windows.Forms.PaintEventHandler(this.OnGradientSampleDraw);
			// 
			// m_radioImage
			// 
			this.m_radioImage.AutoSize = true;
			this.m_radioImage.BackColor = System.Drawing.Color.Transparent;
			this.m_radioImage.Location = new System.Drawing.Point(14, 249);
			this.m_radioImage.Name = "m_radioImage";
			this.m_radioImage.Size = new System.Drawing.Size(50, 17);
			this.m_radioImage.TabIndex = 15;
			this.m_radioImage.Text = "&Image";
			this.m_radioImage.UseVisualStyleBackColor = false;
			this.m_radioImage.CheckedChanged += new System.EventHandler(this.OnImageChecked);
			// 
			// m_btnBrowseImage
			// 
			this.m_btnBrowseImage.Enabled = false;
			this.m_btnBrowseImage.Location = new System.Drawing.Point(14, 272);
			this.m_btnBrowseImage.Name = "m_btnBrowseImage";
			this.m_btnBrowseImage.Size = new System.Drawing.Size(74, 20);
			this.m_btnBrowseImage.TabIndex = 17;
			this.m_btnBrowseImage.Text = "&Browse ...";
			this.m_btnBrowseImage.Click += new System.EventHandler(this.OnBrowse);
			// 
			// m_labelTo
			// 
			this.m_labelTo.AutoSize = true;
			this.m_labelTo.BackColor = System.Drawing.Color.Transparent;
			this.m_labelTo.Enabled = false;
			this.m_labelTo.Location = new System.Drawing.Point(41, 208);
			this.m_labelTo.Name = "m_labelTo";
			this.m_labelTo.Size = new System.Drawing.Size(19, 13);
			this.m_labelTo.TabIndex = 12;
			this.m_labelTo.Text = "&To:";
			// 
			// m_labelFrom
			// 
			this.m_labelFrom.AutoSize = true;
			this.m_labelFrom.BackColor = System.Drawing.Color.Transparent;
			this.m_labelFrom.Enabled = false;
			this.m_labelFrom.Location = new System.Drawing.Point(28, 180);
			this.m_labelFrom.Name = "m_labelFrom";
			this.m_labelFrom.Size = new System.Drawing.Size(29, 13);
			this.m_labelFrom.TabIndex = 9;
			this.m_labelFrom.Text = "&From:";
			// 
			// m_imageSample
			// 
			this.m_imageSample.BackColor = System.Drawing.Color.Transparent;
			this.m_imageSample.Enabled = false;
			this.m_imageSample.Location = new System.Drawing.Point(208, 253);
			this.m_imageSample.Name = "m_imageSample";
			this.m_imageSample.Size = new System.Drawing.Size(50, 50);
			this.m_imageSample.TabIndex = 16;
			this.m_imageSample.Paint += new System.Windows.Forms.PaintEventHandler(this.OnImagePaint);
			// 
			// m_colorPickerTo
			// 
			this.m_colorPickerTo.BackColor = System.Drawing.Color.Transparent;
			this.m_colorPickerTo.Location = new System.Drawing.Point(63, 206);
			this.m_colorPickerTo.Name = "m_colorPickerTo";
			this.m_colorPickerTo.SelectedColor = System.Drawing.Color.FromArgb(255, 255, 255);
			this.m_colorPickerTo.Size = new System.Drawing.Size(58, 23);
			this.m_colorPickerTo.TabIndex = 13;
			this.m_colorPickerTo.ColorChanged += new System.EventHandler(this.OnColorChanged_TO);
			// 
			// m_colorPickerFrom
			// 
			this.m_colorPickerFrom.BackColor = System.Drawing.Color.Transparent;
			this.m_colorPickerFrom.Location = new System.Drawing.Point(63, 177);
			this.m_colorPickerFrom.Name = "m_colorPickerFrom";
			this.m_colorPickerFrom.SelectedColor = System.Drawing.Color.FromArgb(255, 255, 255);
			this.m_colorPickerFrom.Size = new System.Drawing.Size(58, 23);
			this.m_colorPickerFrom.TabIndex = 10;
			this.m_colorPickerFrom.ColorChanged += new System.EventHandler(this.OnColorChanged_FROM);
			// 
			// m_colorPickerSolid
			// 
			this.m_colorPickerSolid.BackColor = System.Drawing.Color.Transparent;
			this.m_colorPickerSolid.Location = new System.Drawing.Point(200, 70);
			this.m_colorPickerSolid.Margin = new System.Windows.Forms.Padding(3, 3, 3, 1);
			this.m_colorPickerSolid.Name = "m_colorPickerSolid";
			this.m_colorPickerSolid.SelectedColor = System.Drawing.Color.FromArgb(255, 255, 255);
			this.m_colorPickerSolid.Size = new System.Drawing.Size(58, 23);
			this.m_colorPickerSolid.TabIndex = 5;
			this.m_colorPickerSolid.ColorChanged += new System.EventHandler(this.OnColorChanged_SOLID);
			// 
			// m_listGradients
			// 
			this.m_listGradients.BackColor = System.Drawing.SystemColors.Control;
			this.m_listGradients.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.m_listGradients.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawFixed;
			this.m_listGradients.Enabled = false;
			this.m_listGradients.FormattingEnabled = true;
			this.m_listGradients.IntegralHeight = false;
			this.m_listGradients.Location = new System.Drawing.Point(28, 125);
			this.m_listGradients.MultiColumn = true;
			this.m_listGradients.Name = "m_listGradients";
			this.m_listGradients.Size = new System.Drawing.Size(226, 46);
			this.m_listGradients.TabIndex = 8;
			this.m_listGradients.SelectedIndexChanged += new System.EventHandler(this.OnGradientSelected);
			// 
			// BackgroundPage
			// 
			this.Controls.Add(this.m_listGradients);
			this.Controls.Add(this.m_colorPickerTo);
			this.Controls.Add(this.m_colorPickerFrom);
			this.Controls.Add(this.m_colorPickerSolid);
			this.Controls.Add(this.m_imageSample);
			this.Controls.Add(this.m_btnBrowseImage);
			this.Controls.Add(this.m_radioImage);
			this.Controls.Add(this.m_gradientSample);
			this.Controls.Add(this.m_labelFrom);
			this.Controls.Add(this.m_labelTo);
			this.Controls.Add(this.m_radioGradient);
			this.Controls.Add(this.m_radioSolid);
			this.Controls.Add(this.m_radioDefault);
			this.Controls.Add(this.separator4);
			this.Controls.Add(this.separator3);
			this.Controls.Add(this.separator2);
			this.Controls.Add(this.separator1);
			this.Controls.Add(this.label1);
			this.Location = new System.Drawing.Point(13, 13);
			this.Name = "BackgroundPage";
			this.Size = new System.Drawing.Size(274, 310);
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion

		#region IWizardPage implementation
		void IWizardPage.Init(Wizard wizard, PageInfo info)
		{
			m_Wizard = wizard;
			m_Chart = m_Wizard.ComponentPreview.Chart;

			m_colorPickerFrom.InitInfo( m_Chart );
			m_colorPickerTo.InitInfo( m_Chart );
			m_colorPickerSolid.InitInfo( m_Chart );

			ListBox.ObjectCollection items = m_listGradients.Items;
			// The order must match the index switch in LoadState: 0 Vertical, 1 Diagonal, 2
			// Horizontal, 3 Diagonal Back.
			items.Add( new BackgroundPage.GradientItem(GradientType.VerticalLinear, "Vertical") );
			items.Add( new BackgroundPage.GradientItem(GradientType.ForwardDiagonal, "Diagonal") );
			items.Add( new BackgroundPage.GradientItem(GradientType.HorizontalLinear, "Horizontal") );
			items.Add( new BackgroundPage.GradientItem(GradientType.BackwardDiagonal, "Diagonal Back") );

			// Splits the list into two columns; with width 226 each column is 112 pixels, so the
			// four items form a 2x2 grid.
			m_listGradients.ColumnWidth = (m_listGradients.Width - 1) / 2;
			m_listGradients.ItemHeight = Utils.LogicalToPhysical(23);
		}

		bool IWizardPage.LoadState(object state, PageInfo info)
		{
			IFrameAmbient ambient = m_Chart;

			this.SuspendLayout();

			m_colorPickerSolid.LoadColor(m_Chart.BackColor);

			// Reset all controls
			m_colorPickerSolid.Enabled = false;
			// Each radio handler re-enables its own controls when its button becomes checked.
			m_colorPickerFrom.Enabled = false;
			m_colorPickerTo.Enabled = false;

			if ( m_Chart.Background is GradientBackground )
			{
				m_Gradient = (GradientBackground) m_Chart.Background;
				GradientType type = m_Gradient.Type;
				// Gradient types not in the list keep -1, and OnGradientSelected then falls back
				// to index 0, Vertical.
				int index = -1;
				switch(type)
				{
					case GradientType.VerticalLinear:
						index = 0;
						break;
					case GradientType.ForwardDiagonal:
						index = 1;
						break;
					case GradientType.HorizontalLinear:
						index = 2;
						break;
					case GradientType.BackwardDiagonal:
						index = 3;
						break;
				}
				// m_Gradient is assigned first, so the selection handler reuses the chart's
				// existing gradient and only rewrites its type instead of creating a new one.
				m_listGradients.SelectedIndex = index;
				m_radioGradient.Checked = true;
				// Enabled here directly because CheckedChanged does not fire if the button was
				// already checked.
				EnableGradientControls(true);
			}
			else
			{
				// Seeds the gradient pickers from the chart's element colours, giving the user a
				// starting pair if they switch to a gradient.
				m_colorPickerFrom.LoadColor(((IAmbientDisplay) ambient).GetElementColor(ElementColor.UseBackColor));
				m_colorPickerTo.LoadColor(((IAmbientDisplay) ambient).GetElementColor(ElementColor.Foreground));
				if ( m_Chart.Background is ImageBackground )
				{
					m_ImageBackground = (ImageBackground)m_Chart.Background;
					m_Image = m_ImageBackground.Image;
					m_imageSample.Image = m_Image;

					m_radioImage.Checked = true;
				}
				else
				{
					// Backgrounds of any other type leave every radio button unchecked.
					if ( m_Chart.Background == null || m_Chart.Background is SolidBackground )
					{
						if ( m_Chart.ShouldSerializeBackColor() )
						{
							// An explicitly set BackColor with a transparent plot area is shown as
							// Solid; any other combination counts as palette defaults.
							if ( m_Chart.PlotAreaColor == Color.Transparent )
							{
								m_radioSolid.Checked = true;
								// Enabled here directly because CheckedChanged does not fire if
								// the button was already checked.
								m_colorPickerSolid.Enabled = true;
							}
							else
							{
								m_radioDefault.Checked = true;
							}
						}
						else
						{
							m_radioDefault.Checked = true;
						}
					}
				}
			}

			this.ResumeLayout();

			return true;
		}

		bool IWizardPage.ValidateNext()
		{
			return true;
		}

		IWizardPage IWizardPage.Next(ref object state, PageInfo info)
		{
			state = null;
			return null;
		}
		#endregion

		protected override void OnPaint(PaintEventArgs e)
		{
			using (Brush brush = DravoTec.Designer.ShadowedForm.CreateBackgroundBrush(ClientRectangle))
			{
				e.Graphics.FillRectangle(brush, e.ClipRectangle);
			}
		}

		/// <summary>
		/// ToString supplies the text shown for each entry in the gradient list.
		/// </summary>
		private class GradientItem
		{
			public GradientType gradientType;
			public string label;

			public GradientItem(GradientType eType, string eName)
			{
				gradientType = eType;
				label = eName;
			}

			public override string ToString() { return label; }
		}

		/// <summary>
		/// A minimal editor service for the image editor: GetService returns itself only for
		/// IWindowsFormsEditorService, the drop-down calls do nothing, and ShowDialog returns
		/// Cancel without showing the dialog.
		/// </summary>
		private class EditorServiceProvider : System.Windows.Forms.Design.IWindowsFormsEditorService, IServiceProvider
		{
			public EditorServiceProvider()
			{
			}

			object IServiceProvider.GetService(Type serviceType)
			{
				if ( serviceType == typeof(System.Windows.Forms.Design.IWindowsFormsEditorService) )
				{
					return this;
				}
				return null;
			}

			void System.Windows.Forms.Design.IWindowsFormsEditorService.CloseDropDown()
			{
			}

			void System.Windows.Forms.Design.IWindowsFormsEditorService.DropDownControl(Control control)
			{
			}

			DialogResult System.Windows.Forms.Design.IWindowsFormsEditorService.ShowDialog(Form dialog)
			{
				return DialogResult.Cancel;
			}
		}

		private void OnGradientSelected(object sender, System.EventArgs e)
		{
			if ( m_listGradients.SelectedIndex < 0 )
			{
				// Forces a selection so that style is never null. Setting the index re-enters this
				// handler, which then does the full update before this call continues.
				m_listGradients.SelectedIndex = 0;
			}

			GradientItem style = m_listGradients.SelectedItem as GradientItem;

			if ( m_Gradient != null )
			{
				// Change gradient type
				m_Gradient.Type = style.gradientType;
			}
			else
			{
				// Create new gradient background
				m_Gradient = new GradientBackground(style.gradientType);
			}

			// The same object is reassigned even when only its type changed.
			m_Chart.Background = m_Gradient;
			OnGradientChanged();

			// Check if gradient color was selected
			if ( !m_ColorFrom.IsEmpty )
			{
				m_Gradient.ColorFrom = m_ColorFrom;
			}

			if ( !m_ColorTo.IsEmpty )
			{
				m_Gradient.ColorTo = m_ColorTo;
			}

			// Keeps the pickers in step with the colours the gradient actually uses.
			m_colorPickerTo.LoadColor( m_Gradient.ColorTo );
			m_colorPickerFrom.LoadColor( m_Gradient.ColorFrom );

			m_gradientSample.Invalidate();
		}

		private void OnGradientChanged()
		{
			// In 3D the plot area keeps its colour at alpha 80 of 255 so the background shows
			// through. FromArgb replaces the alpha rather than scaling it, so repeated calls stay
			// at 80. In 2D the plot area is made fully transparent.
			if ( m_Chart.View3D.Enabled )
			{
				m_Chart.PlotAreaColor = Color.FromArgb(80, m_Chart.PlotAreaColor);
			}
			else
			{
				m_Chart.PlotAreaColor = Color.Transparent;
			}
		}

		private void EnableGradientControls(bool enable)
		{
			m_labelFrom.Enabled = enable;
			m_colorPickerFrom.Enabled = enable;
			m_labelTo.Enabled = enable;
			m_colorPickerTo.Enabled = enable;
			m_gradientSample.Enabled = enable;
		}

		private void OnColorChanged_FROM(object sender, System.EventArgs e)
		{
			m_ColorFrom = m_colorPickerFrom.SelectedColor;
			// Relies on m_Gradient being set; the pickers are enabled only while Gradient is
			// checked, and checking it creates the gradient.
			m_Gradient.ColorFrom = m_ColorFrom;

			m_gradientSample.Invalidate();
		}

		private void OnColorChanged_TO(object sender, System.EventArgs e)
		{
			m_ColorTo = m_colorPickerTo.SelectedColor;
			m_Gradient.ColorTo = m_ColorTo;

			m_gradientSample.Invalidate();
		}

		private void OnColorChanged_SOLID(object sender, System.EventArgs e)
		{
			m_ColorSolid = m_colorPickerSolid.SelectedColor;
			m_Chart.BackColor = m_ColorSolid;

			m_gradientSample.Invalidate();
		}

		private void OnDefaultChecked(object sender, System.EventArgs e)
		{
			bool check = this.m_radioDefault.Checked;

			if ( check )
			{
				// Empty colours let the chart fall back to its palette for both the background and
				// the plot area.
				m_Chart.Background = new SolidBackground();
				m_Chart.BackColor = Color.Empty;
				m_Chart.PlotAreaColor = Color.Empty;
			}
		}

		private void OnSolidChecked(object sender, System.EventArgs e)
		{
			bool check = this.m_radioSolid.Checked;

			if ( check )
			{
				m_Chart.Background = new SolidBackground( m_colorPickerSolid.SelectedColor );
				OnGradientChanged();
			}
			// Runs on both check and uncheck, so the picker is disabled when another option is
			// chosen.
			m_colorPickerSolid.Enabled = check;
		}

		private void OnGradientChecked(object sender, System.EventArgs e)
		{
			bool check = this.m_radioGradient.Checked;

			if ( check )
			{
				// Applies the current list selection, reusing m_Gradient if one exists.
				OnGradientSelected(this, System.EventArgs.Empty);
			}

			m_listGradients.Enabled = check;
			EnableGradientControls(check);
		}

		private void OnImageChecked(object sender, System.EventArgs e)
		{
			bool check = m_radioImage.Checked;

			if ( check )
			{
				// A new ImageBackground is built from the last chosen image, which is still null
				// before the first Browse.
				m_ImageBackground = new ImageBackground(m_Image);
				m_Chart.Background = m_ImageBackground;
				OnGradientChanged();

			}

			m_btnBrowseImage.Enabled = check;
			m_imageSample.Enabled = check;
		}

		private void OnBrowse(object sender, System.EventArgs e)
		{
			// The editor's result replaces m_Image and is pushed to both the chart's
			// ImageBackground and the preview label.
			System.Drawing.Design.ImageEditor editor = new System.Drawing.Design.ImageEditor();

			// Pass new value for editing in the image dialog box.
			m_Image = (Image)( editor.EditValue( new TypeDescriptorImpl(m_ImageBackground, m_Wizard.DesignSurfaceSite, "Image"), new EditorServiceProvider(), m_Image) );

			// m_ImageBackground was created in OnImageChecked; Browse is enabled only while Image
			// is checked.
			m_ImageBackground.Image = m_Image;
			m_imageSample.Image = m_Image;
		}

		private void OnGradientSampleDraw(object sender, System.Windows.Forms.PaintEventArgs e)
		{
			Rectangle rc = this.m_gradientSample.ClientRectangle;

			if ( m_Gradient != null )
			{
				// Renders the gradient through the chart's own adornment drawing into an offscreen
				// bitmap the size of the sample. The bitmap is then drawn in colour or in
				// grayscale depending on Enabled.
				using(Bitmap bmp = new Bitmap( rc.Width, rc.Height ))
				{
					using( Graphics grx = Graphics.FromImage( bmp ) )
					{
						DravoTec.WinForms.Internal.IAdornment adornment = m_Gradient;
						DravoTec.WinForms.Internal.GraphicsEx gx = new DravoTec.WinForms.Internal.GraphicsEx( grx );
						DravoTec.WinForms.Internal.AdornmentInfo adornmentInfo = new DravoTec.WinForms.Internal.AdornmentInfo();

						adornmentInfo.clrExternal = System.Drawing.Color.White;
						adornmentInfo.host = this.m_Chart;

						DravoTec.WinForms.Internal.PaintInfo pi = new DravoTec.WinForms.Internal.PaintInfo();

						pi.paintBar = DravoTec.WinForms.Internal.PaintBar.End;
						pi.adornment = adornment;
						pi.adornmentInfo = adornmentInfo;
						pi.gx = gx;

						adornment.Draw(DravoTec.WinForms.Internal.AdornmentItem.Background, gx, ref rc, ref adornmentInfo, ref pi);
						// Detaches the wrapper from grx before grx is disposed at the end of the
						// using block.
						gx.Graphics = null;
					}
					if ( m_gradientSample.Enabled )
					{
						e.Graphics.DrawImage( bmp, rc );
					}
					else
					{
						Utils.DrawGrayScaleImage( e.Graphics, bmp, rc );
					}
				}
			}
			// DrawRectangle covers width+1 by height+1 pixels, so a 50x50 sample gets a 49x49
			// outline to stay inside.
			e.Graphics.DrawRectangle(m_gradientSample.Enabled ? SystemPens.ControlDark : SystemPens.InactiveBorder, rc.X, rc.Y, rc.Width-1, rc.Height-1);
		}

		private void OnImagePaint(object sender, System.Windows.Forms.PaintEventArgs e)
		{
			Rectangle rc = this.m_imageSample.ClientRectangle;

			// With no image, only the border is drawn.
			if ( m_Image != null )
			{
				if ( m_imageSample.Enabled )
				{
					e.Graphics.DrawImage( m_Image, rc );
				}
				else
				{
					Utils.DrawGrayScaleImage( e.Graphics, m_Image, rc );
				}
			}
			e.Graphics.DrawRectangle(m_imageSample.Enabled ? SystemPens.ControlDark : SystemPens.InactiveBorder, rc.X, rc.Y, rc.Width-1, rc.Height-1);
		}
	}
}
