using System.Windows.Forms;
using System.ComponentModel;
using System.Drawing;
using ValnoVo.Data;

namespace ValnoVo.Configuration
{
	/// <summary>
	/// Hosts a PropertyGrid with its toolbar, help and commands hidden, over a background drawn
	/// with a gradient along the bottom edge.
	/// </summary>
	class GradientPropertyPanel : UserControl
	{
		private ColorScheme colorScheme;
		private PropertyGrid propertyGrid;

		private System.ComponentModel.IContainer components = null;

		public GradientPropertyPanel()
		{
			InitializeComponent();
			this.SetStyle(ControlStyles.UserPaint | ControlStyles.ResizeRedraw | ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer, true);
		}

		public GradientPropertyPanel(ColorScheme colorScheme, PropertyGrid propertyGrid)
			: this()
		{
			this.colorScheme = colorScheme;
			this.propertyGrid = propertyGrid;
			// One pixel outside the client area on every side keeps the grid's own border out of
			// view.
			propertyGrid.Location = new Point(-1, -1);
			propertyGrid.Size = new Size(this.ClientSize.Width + 2, this.ClientSize.Height + 2);
			propertyGrid.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			this.Controls.Add(propertyGrid);
			propertyGrid.ToolbarVisible = false;
			propertyGrid.HelpVisible = false;
			propertyGrid.CommandsVisibleIfAvailable = false;
			this.BackColor = this.colorScheme.TasksBackground;
			this.Font = Settings.FontUIRegular;
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			base.OnPaint(e);
			Graphics graphics = e.Graphics;
			Image gradient = this.colorScheme.GradientBottom;
			// The image is drawn at its own size, anchored to the bottom; a panel shorter than the
			// image gives a negative Y and clips its top.
			graphics.DrawImageUnscaled(gradient, 0, this.ClientSize.Height - gradient.Height);
		}

		internal void RefreshGrid()
		{
			this.propertyGrid.Refresh();
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Component Designer generated code

		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
		}

		#endregion

	}

}
