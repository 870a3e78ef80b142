/*
 * The help panel of the label link page ("What is a label link?"). It covers the page while it
 * explains how the map's regions are matched to the chart's point labels; its Close link hides it,
 * and the page turns the wizard's navigation back on when the panel's visibility changes.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DravoTec.Designer;

namespace DravoTec.Designer.Maps
{
	[ToolboxItem(false)]
	internal class LabelLinkHelpPanel : UserControl
	{
		private Label m_title;
		private Label m_text;
		private LinkLabel m_close;

		public LabelLinkHelpPanel()
		{
			SetStyle(ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer, true);
			this.m_title = new Label();
			this.m_text = new Label();
			this.m_close = new LinkLabel();
			this.SuspendLayout();

			this.m_title.Text = "What is a label link?";
			this.m_title.AutoSize = true;
			this.m_title.BackColor = Color.Transparent;
			this.m_title.Location = new Point(8, 8);

			this.m_text.Text =
				"Each region of a map has an ID in its SVG file. The chart finds the region of a " +
				"point by comparing the point's label with these IDs.\r\n\r\n" +
				"When your labels are not the map's IDs (for example full state names against " +
				"two-letter codes), a label link file lists, for every region ID, the label it " +
				"stands for. You can have the wizard generate such a file from the map, choose an " +
				"existing one, or set the links at run time through the Map's label link events.";
			this.m_text.BackColor = Color.Transparent;
			this.m_text.Location = new Point(8, 32);
			this.m_text.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right | AnchorStyles.Bottom;

			this.m_close.Text = "Close";
			this.m_close.AutoSize = true;
			this.m_close.BackColor = Color.Transparent;
			this.m_close.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
			this.m_close.LinkClicked += new LinkLabelLinkClickedEventHandler(this.OnCloseClicked);

			this.Controls.Add(this.m_title);
			this.Controls.Add(this.m_text);
			this.Controls.Add(this.m_close);
			this.Dock = DockStyle.Fill;
			this.ResumeLayout(false);
		}

		public override Font Font
		{
			get { return base.Font; }
			set
			{
				base.Font = value;
				m_title.Font = new Font(value, FontStyle.Bold);
			}
		}

		protected override void OnLayout(LayoutEventArgs e)
		{
			base.OnLayout(e);
			m_text.Size = new Size(Math.Max(0, Width - 16), Math.Max(0, Height - 64));
			m_close.Location = new Point(Width - m_close.Width - 8, Height - m_close.Height - 8);
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			using (Brush backgroundBrush = ShadowedForm.CreateBackgroundBrush(ClientRectangle))
				e.Graphics.FillRectangle(backgroundBrush, e.ClipRectangle);
			Rectangle r = ClientRectangle;
			e.Graphics.DrawRectangle(SystemPens.ControlDark, r.X, r.Y, r.Width - 1, r.Height - 1);
		}

		private void OnCloseClicked(object sender, LinkLabelLinkClickedEventArgs e)
		{
			this.Visible = false;
		}
	}
}
