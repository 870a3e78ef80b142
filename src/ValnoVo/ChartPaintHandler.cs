/*
 * Places one child control inside a host control's client area, keeping fixed margins, and draws a
 * one-pixel frame around it when the child has no border of its own. ArrangeControl does the
 * layout and stores the margins that the given bounds leave. ArrangeToClient and ArrangeDefault
 * later rebuild the plot rectangle from those stored margins and the current client size. The
 * layout also sets m_drawBorder. UpdateBorderColor may clear that flag and choose the frame color,
 * and OnPaint reads both. globalInfo must be assigned before an arrangement turns the frame on,
 * because UpdateBorderColor and OnPaint then dereference it.
 */
using System.Drawing;
using System.Drawing.Design;
using System.Drawing.Drawing2D;
using DravoTec.WinForms;
using DravoTec.WinForms.Internal;
using System.Windows.Forms;
using System.Management.Automation;

namespace ValnoVo {
	// ------------------------------------------------------
	//
	// ChartPaintHandler
	//
	// ------------------------------------------------------
	
	class ChartPaintHandler {

		/// <summary>
		/// Set by OnSizeChanged when the size becomes Normal. ArrangeControl then mirrors the
		/// offsets against the client size, and nothing here clears the flag again.
		/// </summary>
		private bool m_recenter;
		private int m_offsetX;
		private int m_offsetY;
		private bool m_drawBorder;
		private Color m_borderColor;
		private Control m_control;
		internal GlobalInfo globalInfo;
		/// <summary>
		/// Location holds the left and top margins, but Width and Height hold the right and bottom
		/// margins, not a size. For example, client 400x300 with bounds (10,20,300,200) stores
		/// right 90 and bottom 80.
		/// </summary>
		private Rectangle m_margins;
		private bool m_clientSizeChanged;

		// ------------------------------------------------------

        public ChartPaintHandler(Control control)
		{
			this.m_control = control;
			// Hooks the host's Paint event so OnPaint can draw the frame over the host's
			// background.
			this.m_control.Paint += new PaintEventHandler(this.OnPaint);
		}

		// ------------------------------------------------------

		private void UpdateBorderColor(BaseInfo info)
		{
			Color oldColor = this.m_borderColor;
			if (this.m_drawBorder)
			{
				// The frame is dropped for a single floating chart and for the Normal predefined
				// size, even if the layout asked for it.
				if ((this.globalInfo.Floating && this.globalInfo.NumCharts == 1) || this.globalInfo.PredefinedSize == PredefinedSize.Normal)
					this.m_drawBorder = false;
			}
			if (this.m_drawBorder)
			{
				IAmbientDisplay ambientDisplay = info.GetService(typeof(IAmbientDisplay)) as IAmbientDisplay;
				if (ambientDisplay != null)
				{
					this.m_borderColor = ambientDisplay.GetElementColor(ElementColor.Axis);
				}
				else
				{
					this.m_borderColor = SystemColors.ControlDark;
				}
			}
			// Repaints only when the color actually changed.
			if (this.m_borderColor != oldColor)
				this.m_control.Invalidate();
		}

		// ------------------------------------------------------

        public void ArrangeToClient(BaseInfo info, bool clientSizeChanged)
		{
			Size clientSize = this.m_control.ClientSize;
			// With the margins from the example above and a client 500 wide, the plot width
			// becomes 500 - 10 - 90 = 400.
			Rectangle plotRect = new Rectangle(this.m_margins.Location, new Size(clientSize.Width - this.m_margins.X - this.m_margins.Width, clientSize.Height - this.m_margins.Y - this.m_margins.Height));
			this.ArrangeControl(info, info.m_control, plotRect, clientSizeChanged);
		}

		// ------------------------------------------------------

        public void ArrangeControl(BaseInfo info, Control control, Rectangle bounds, bool clientSizeChanged)
		{
			if (control == null)
				control = info.m_control;

			Size clientSize = this.m_control.ClientSize;
			// Stores the margins so that later ArrangeToClient calls keep the same gaps as the
			// client grows or shrinks.
			this.m_margins = new Rectangle(bounds.Location, new Size(clientSize.Width - bounds.Right, clientSize.Height - bounds.Bottom));
			this.m_clientSizeChanged = clientSizeChanged;
				
			Control.ControlCollection controlCollection = this.m_control.Controls;
			// Paired with ResumeLayout(true) at the end, so the Anchor, Dock and bounds changes
			// cause a single layout pass.
			this.m_control.SuspendLayout();

			if (control.Parent != this.m_control)
				controlCollection.Add(control);

			bool hasBorder = info.HasBorder;
			this.m_drawBorder = false;

			// The child is the host's only control. Otherwise it is placed among siblings and
			// never docked.
			if (controlCollection.Count == 1)
			{
				if (clientSizeChanged)
				{
					if (hasBorder)
					{
						control.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
						control.Dock = DockStyle.None;
						// A child with its own border grows one pixel on each side. For bounds
						// (10,20,300,200) this gives location (9,19) and size 302x202.
						control.Location = new Point(bounds.X - 1, bounds.Y - 1);
						control.Size = new Size(bounds.Width + 2, bounds.Height + 2);
					}
					else
					{
						control.Anchor = AnchorStyles.None;
						control.Dock = DockStyle.Fill;
					}
				}
				else
				{
					if (hasBorder)
					{
						control.Anchor = AnchorStyles.None;
						control.Dock = DockStyle.Fill;
					}
					else
					{
						control.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
						control.Dock = DockStyle.None;
						// A borderless child is inset one pixel on each side, which leaves room
						// for the frame that OnPaint draws.
						control.Location = new Point(bounds.X + 1, bounds.Y + 1);
						control.Size = new Size(bounds.Width - 2, bounds.Height - 2);
						this.m_drawBorder = true;
					}
				}
			}
			else
			{
				control.Anchor = AnchorStyles.None;
				if (clientSizeChanged)
				{
					if (hasBorder)
					{
						control.Location = new Point(bounds.X - 1, bounds.Y - 1);
						// Only one pixel is added to the height here, while two are added to the
						// width.
						control.Size = new Size(bounds.Width + 2, bounds.Height + 1);
					}
					else
					{
						control.Location = bounds.Location;
						control.Size = new Size(bounds.Width, bounds.Height - 1);
						this.m_drawBorder = true;
					}
				}
				else
				{
					if (hasBorder)
					{
						control.Location = bounds.Location;
						control.Size = bounds.Size;
					}
					else
					{
						control.Location = new Point(bounds.X + 1, bounds.Y + 1);
						control.Size = new Size(bounds.Width - 2, bounds.Height - 2);
						this.m_drawBorder = true;
					}
				}
				// Dock and Anchor are set after the bounds, so that anchoring takes the new
				// position as its reference.
				control.Dock = DockStyle.None;
				control.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			}

			// With client width 500 and m_offsetX 120, the new offset is 380.
			if (this.m_recenter)
			{
				this.m_offsetX = clientSize.Width - this.m_offsetX;
				this.m_offsetY = clientSize.Height - this.m_offsetY;
			}

			// Runs after m_drawBorder is set, because UpdateBorderColor reads and may clear that
			// flag.
			this.UpdateBorderColor(info);
			this.m_control.ResumeLayout(true);
		}

		// ------------------------------------------------------

		private void OnPaint(object sender, PaintEventArgs e)
		{
			if (this.m_drawBorder)
			{
				Pen pen = new Pen(this.m_borderColor);
				Control control = this.globalInfo.m_currBaseInfo.m_control;
				Rectangle rectangle = new Rectangle(control.Location, control.Size);
				// The frame hugs the child one pixel outside it. Width - 1 is used because
				// DrawRectangle covers width + 1 pixels. For a child at (11,21) sized 298x198, the
				// frame spans x 10..309.
				rectangle.Inflate(1, 1);
				e.Graphics.DrawRectangle(pen, rectangle.X, rectangle.Y, rectangle.Width - 1, rectangle.Height - 1);
				pen.Dispose();
			}
		}

		// ------------------------------------------------------

        public void OnSizeChanged(PredefinedSize oldSize, PredefinedSize newSize, bool size)
		{
			// Only the new size matters here. oldSize and size are ignored.
			if (newSize == PredefinedSize.Normal)
			{
				this.m_recenter = true;
			}
		}

		// ------------------------------------------------------

		public void ArrangeDefault(BaseInfo info)
		{
			// Reuses the clientSizeChanged flag stored by the last ArrangeControl call.
			this.ArrangeToClient(info, this.m_clientSizeChanged);
		}
	}
}
