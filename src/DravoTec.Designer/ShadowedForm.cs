/*
 * A Windows Forms base form that draws its own frame: a one-pixel dark border and an optional
 * caption strip showing the form's text, over a client area filled with a horizontal gradient.
 * WndProc handles three non-client messages. WM_NCCALCSIZE shrinks the client area to make room
 * for the caption and border, WM_NCHITTEST sorts points into caption, client or border, and
 * WM_NCPAINT paints the frame through the window DC. Derived classes supply CaptionFont and set
 * Moveable, CaptionVisible and MovingHandleHeight. CaptionHeight follows from the font, so every
 * frame measurement depends on it.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Microsoft.Win32;

namespace DravoTec.Designer
{
	public abstract class ShadowedForm : Form
	{
		const int HTCLIENT = 1;
		/// <summary>
		/// Zero makes the shadow loop in WM_NCPAINT run no passes.
		/// </summary>
		const int ShadowWidth = 0;
		private bool _Moveable;
		protected abstract Font CaptionFont {get;}
		private bool _CaptionVisible = true;
		/// <summary>
		/// A negative value means no explicit handle, so hit testing falls back to CaptionHeight.
		/// </summary>
		private int _MovingHandleHeight = -1;
		public ShadowedForm() : base()
		{
			// ResizeRedraw matters because the gradient's span depends on the client size, so a
			// resize must repaint all of it.
			SetStyle(ControlStyles.UserPaint | ControlStyles.ResizeRedraw | ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer, true);
		}

		Color ColorCaption
		{
			get
			{
				return NativeMethods.BlendColor(SystemColors.Highlight, 64);
			}
		}

		int CaptionHeight
		{
			get
			{
				if (!this._CaptionVisible)
					return 0;
				// Adds four pixels of padding: a font height of 13 gives a 17-pixel caption, and a
				// hidden caption gives 0.
				return CaptionFont.Height + 4;
			}
		}

		public static Brush CreateBackgroundBrush(Rectangle clientArea)
		{
			Color back = SystemColors.ButtonFace;
			// Moves each channel three quarters of the way toward white using integer math, so a
			// channel of 240 becomes 240 + 45/4 = 251.
			Color startColor = Color.FromArgb(back.R + (255 - back.R) * 3 / 4, back.G + (255 - back.G) * 3 / 4, back.B + (255 - back.B) * 3 / 4);
			return new LinearGradientBrush(clientArea, startColor, back, LinearGradientMode.Horizontal);
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			// The brush spans the whole client rectangle while only the clip rectangle is filled,
			// so partial repaints still line up with the full gradient.
			Brush br = CreateBackgroundBrush(this.ClientRectangle);
			e.Graphics.FillRectangle(br, e.ClipRectangle);
			br.Dispose();
		}

		protected override void WndProc(ref System.Windows.Forms.Message m) 
		{
			switch (m.Msg) 
			{
				case 0x83: //WM_NCCALCSIZE
				{
					// lParam only points to the structure whose rectangle is adjusted here when
					// WParam is nonzero. With a 17-pixel caption the top moves down 19 pixels, or
					// 1 pixel when the caption is hidden. Each other side moves in by 1 pixel for
					// the border.
					if (m.WParam != (IntPtr)0)
					{
						LayoutRecord ncParams = (LayoutRecord)Marshal.PtrToStructure(m.LParam, typeof(LayoutRecord));
						ncParams.Header.Top += this.CaptionHeight + ((this._CaptionVisible) ? 2 : 1);
						--ncParams.Header.Bottom;
						++ncParams.Header.Left;
						--ncParams.Header.Right;
						Marshal.StructureToPtr(ncParams, m.LParam, false);
					}
					m.Result = (IntPtr)0;
					break;
				}
				case 0x84: //WM_NCHITTEST
				{
					int handleHeight = (this._MovingHandleHeight >= 0) ? this._MovingHandleHeight : this.CaptionHeight;
					// lParam packs screen x in the low word and y in the high word. Casting each
					// to short keeps negative coordinates on monitors left of or above the primary
					// one.
					uint xy = (uint)m.LParam.ToInt32();
					int x = (short)(xy & 0xFFFF), y = (short)((xy >> 16) & 0xFFFF);
					Point pt = PointToClient(new Point(x, y));
					// Points above the handle report a caption hit so Windows moves the window on
					// drag; client points report client, and all else reports border, so the frame never starts a resize.
					if (this._Moveable && pt.Y < handleHeight) 
					{
						m.Result = (IntPtr)2; //HTCAPTION
						return;
					}
					m.Result = (IntPtr)(this.ClientRectangle.Contains(pt) ? HTCLIENT : 18); //HTBORDER
					break;
				}
				case 0x85: //WM_NCPAINT
				{
					IntPtr hDC = NativeMethods.GetWindowDC(m.HWnd);
					Graphics gr = Graphics.FromHdc(hDC);
					// draw border
					Pen DarkPen = new Pen(SystemColors.ControlDark, 1);
					DarkPen.Alignment = PenAlignment.Inset;
					Brush captionBrush = new SolidBrush(ColorCaption);
					// Subtracting one keeps DrawRectangle's outline on the window's last pixel
					// column and row.
					Rectangle entireSurface = new Rectangle(0, 0, this.Width-1, this.Height-1);
					// caption background
					if (this._CaptionVisible) 
					{
						// The caption is composed in an offscreen bitmap and copied at the origin
						// in one step. Its bounds start at (1,1) so they sit inside the border.
						Bitmap bmp = new Bitmap(entireSurface.Width, this.CaptionHeight + 1, gr);
						Graphics bmgr = Graphics.FromImage(bmp);
						Rectangle bounds = new Rectangle(1, 1, this.Width - 1, this.CaptionHeight + 1);
						bmgr.FillRectangle(captionBrush, bounds);
						bmgr.TextRenderingHint = System.Drawing.Text.TextRenderingHint.SystemDefault;
						StringFormat fmt = new StringFormat();
						fmt.LineAlignment = StringAlignment.Center;
						bmgr.DrawString(Text, this.CaptionFont, Brushes.Black, bounds, fmt);
						gr.DrawImageUnscaled(bmp, 0, 0);
						bmgr.Dispose();
						fmt.Dispose();
						bmp.Dispose();
						// This outline separates the caption from the client area below it.
						gr.DrawRectangle(DarkPen, 0, 0, entireSurface.Width, CaptionHeight + 1);
					}
					captionBrush.Dispose();
					gr.DrawRectangle(DarkPen, 0, 0, entireSurface.Width, entireSurface.Height);
					for (int i = 0; i < ShadowWidth; i++)
					{
						// draw shadows
						LinearGradientBrush brush = new LinearGradientBrush(entireSurface, Color.Transparent, Color.FromArgb(0x73 - 0x20*i, 0, 0, 0), LinearGradientMode.Vertical);
						Blend blend = new Blend(3);
						blend.Factors[0] = 0.0F;
						blend.Factors[1] = 1.0F;
						blend.Factors[2] = 1.0F;
						blend.Positions[0] = 0.0F;
						blend.Positions[1] = 0.1F;
						blend.Positions[2] = 1.0F;
						brush.Blend = blend;
						gr.FillRectangle(brush, entireSurface.Width + i + 1, 0, 1, entireSurface.Height + i + 2);
						brush.Dispose();
						brush = new LinearGradientBrush(entireSurface, Color.Transparent, Color.FromArgb(0x73 - 0x20*i, 0, 0, 0), LinearGradientMode.Horizontal);
						brush.Blend = blend;
						gr.FillRectangle(brush, 0, entireSurface.Height + i + 1, entireSurface.Width + i + 1, 1);
						brush.Dispose();
					}
					// cleanup
					DarkPen.Dispose();
					gr.Dispose();
					// The DC is released only after the Graphics object that wraps it has been
					// disposed.
					NativeMethods.ReleaseDC(m.HWnd, hDC);
					m.Result = (IntPtr)0;
					break;
				}
				default:
				{
					// Every other message gets the standard Form handling.
					base.WndProc(ref m);
					break;
				}
			}
		}

		protected bool Moveable
		{
			get { return this._Moveable; }
			set { this._Moveable = value; }
		}
		protected bool CaptionVisible
		{
			get { return this._CaptionVisible; }
			set { this._CaptionVisible = value; }
		}
		protected int MovingHandleHeight
		{
			get { return this._MovingHandleHeight; }
			set { this._MovingHandleHeight = value; }
		}
	}
}
