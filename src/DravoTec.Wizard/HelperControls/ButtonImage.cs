/*
 * Draws a button from either a single image or a horizontal strip of equal-width cells, choosing
 * the cell for the normal, disabled, hover or pressed look. The mouse handlers act only when a
 * strip is set and the control is enabled. They draw the new cell straight onto the control, while
 * OnPaint always draws the normal cell. Pressing the left button captures the mouse; moving in and
 * out of the bounds while captured swaps between the pressed and normal cells.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.ComponentModel;

namespace DravoTec.Wizard.HelperControls
{
	[ToolboxItem(false)]
	public class ButtonImage : Control
	{
		public ButtonImage()
		{
			InitializeComponent ();
		}

		/// <summary>
		/// The enum value is the cell's offset from ImageFirst in the strip.
		/// </summary>
		private enum ImageState {
			Normal,
			Disabled,
			Hover,
			Pressed
		} ;

		/// <summary>
		/// Disabled overrides the requested state. With ImageFirst 4 and Hover (2), cell 6 is used;
		/// at ImageWidth 20 the source starts at x = 120 and spans the strip's full height.
		/// </summary>
		private void ImageBlit (Graphics g, ImageState cellState)
		{
			if (!Enabled)
				cellState = ImageState.Disabled;

			int	ims = m_imageFirst + (int) cellState;
			int	height = m_imageStrip.Height;

			g.DrawImage (
				m_imageStrip,
				new Rectangle (0, 0, m_imageWidth, height),
				ims * m_imageWidth, 0, m_imageWidth, height,
				GraphicsUnit.Pixel
			);
		}

		/// <summary>
		/// Draws at once, outside the paint cycle, so the next Paint replaces this cell with the
		/// normal one.
		/// </summary>
		private void DoRefreshImageState (ImageState cellState)
		{
			Graphics g = CreateGraphics ();
			ImageBlit (g, cellState);
			g.Dispose ();
		}

		protected override void OnPaint (PaintEventArgs e)
		{
			base.OnPaint (e);

			if (m_imageStrip != null) {
				ImageBlit (e.Graphics, ImageState.Normal);
			}
			else if (m_image != null) {
				e.Graphics.DrawImage(m_image, 0, 0);	
			}
		}

		protected override void OnMouseEnter (EventArgs e)
		{
			base.OnMouseEnter (e);

			if (m_imageStrip == null)
				return;

			if (!Enabled)
				return;

			m_mouseInImage = true;
			DoRefreshImageState (ImageState.Hover);
		}

		protected override void OnMouseLeave (EventArgs e)
		{
			base.OnMouseLeave (e);

			if (m_imageStrip == null)
				return;

			if (!Enabled)
				return;

			m_mouseInImage = false;
			DoRefreshImageState (ImageState.Normal);
		}

		protected override void OnMouseDown (MouseEventArgs e)
		{
			base.OnMouseDown (e);

			if (e.Button != MouseButtons.Left)
				return;

			if (m_imageStrip == null)
				return;

			if (!Enabled)
				return;

			DoRefreshImageState (ImageState.Pressed);
			// Capture keeps MouseMove events arriving after the pointer leaves the control.
			Capture = true;
		}

		protected override void OnMouseMove (MouseEventArgs e)
		{
			base.OnMouseMove (e);

			if (!Capture)
				return;

			Rectangle	r = ClientRectangle;
			bool		mouseInImage = r.Contains (e.Location);

			// Redraws only when the pointer crosses the control's boundary.
			if (m_mouseInImage == mouseInImage)
				return;

			m_mouseInImage = mouseInImage;

			ImageState	cs;
			if (m_mouseInImage)
				cs = ImageState.Pressed;
			else
				cs = ImageState.Normal;
			DoRefreshImageState (cs);
		}

		protected override void OnMouseUp (MouseEventArgs e)
		{
			base.OnMouseUp (e);
			// The resulting repaint draws the normal cell, ending the pressed look.
			Invalidate ();
		}

		#region Attributes

		[DefaultValue(null)]
		public Image Image
		{
			get { return m_image; }
			set { m_image = value; }
		}

		[DefaultValue(null)]
		public Image ImageStrip
		{
			get { return m_imageStrip; }
			set { m_imageStrip = value; }
		}

		[DefaultValue(0)]
		public int ImageWidth
		{
			// Width of one strip cell in pixels, which is also the width drawn on the control.
			get { return m_imageWidth; }
			set { m_imageWidth = value; }
		}

		[DefaultValue(0)]
		public int ImageFirst
		{
			get { return m_imageFirst; }
			set { m_imageFirst = value; }
		}

		#endregion

		#region Constructor etc.

		protected override void Dispose (bool disposing)
		{
			if (disposing) {
				if (m_components != null)
					m_components.Dispose ();
			}
			base.Dispose (disposing);
		}

		private void InitializeComponent ()
		{
			this.SuspendLayout ();

			Name = "ButtonImage";
			Size = new Size (26, 20);

			this.ResumeLayout (false);
		}

		#endregion

		private Image			m_image;
		private Image			m_imageStrip;
		private int				m_imageFirst;
		private int				m_imageWidth;
		private bool			m_mouseInImage;
		private IContainer		m_components;
	}
}
