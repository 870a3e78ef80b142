/*
 * Builds a tab page of general chart options (axes style, stacking, smoothing, colours, palette,
 * 3D and rotation) and copies settings between the chart and its controls. Controls are created
 * the first time the page becomes visible, and Init_Values then fills them from the chart, so Bind
 * must have supplied the chart before that; Apply likewise expects the controls to exist. The X
 * and Y fields hold the working rotation: the up-down controls, the draggable ball on the rotate
 * picture and Apply all go through them. SetAngleBall turns the two angles into the ball's
 * position, and pictureRotate_MouseMove does the reverse.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Resources;
using System.Globalization;
using System.Security;

namespace DravoTec.WinForms.Internal.UI
{
	internal sealed class View3DOptionsPanel : EditorTabPage
	{
		System.Resources.ResourceSet Res;
		Chart chart;
		IAmbient ambient;

		GroupBox groupColors;
		GroupBox groupEffects;

		Label lbAxes;
		CommandComboBox cbAxes;

		Label lbStacked;
		CommandComboBox cbStacked;

		CheckBox checkCluster;
		CheckBox checkRotated;
		CheckBox checkSmooth;

		Label lbBackColor;
		Label lbInsideColor;
		Label lbPalette;

		CommandDropDown cbBackColor;
		CommandDropDown cbInsideColor;
		ComboBox cbPalette;

		PictureBox pictureRotate;

		GroupBox group3D;
		Label lbXAngle;
		NumericUpDown udXAngle;
		Label lbYAngle;
		NumericUpDown udYAngle;
		CheckBox check3D;

		/// <summary>
		/// Radius in screen pixels of the circle on the rotate picture within which the ball can be
		/// dragged, scaled from 55 logical units in Build.
		/// </summary>
		int L1;
		/// <summary>
		/// Working rotation angles in degrees; Init_Values and the mouse handler turn values above
		/// 180 into negatives so they fit the up-down ranges.
		/// </summary>
		int X, Y;
		/// <summary>
		/// Strip of square ball cells whose side is its height; the first cell is drawn for
		/// front-facing angles and the second for back-facing ones.
		/// </summary>
		Bitmap Ball;
		/// <summary>
		/// Centre of the ball in picture-box pixels, recomputed by SetAngleBall.
		/// </summary>
		Point BallPos;
		int BallSize;
		/// <summary>
		/// True from a mouse press on the ball until the button is released.
		/// </summary>
		bool DragBall;

		/// <summary>
		/// The resource set is kept for Build, which reads control properties from it.
		/// </summary>
		public View3DOptionsPanel( ResourceSet r ) { Res = r; }

		/// <summary>
		/// Stores the chart, which is also used through its IAmbient interface for strings and
		/// palette colours, and sets the tab caption.
		/// </summary>
		public override void Bind( object root, IUIObject elem, ControlFactory pb )
		{
			this.chart = (Chart)root;
			this.ambient = this.chart;

			this.Text = this.ambient.GetStringFromTable("General");
		}
		/// <summary>
		/// Always returns true; nothing on this page is validated.
		/// </summary>
		public override bool IsValid()
		{
			return true;
		}

		/// <summary>
		/// An empty Controls collection marks the first showing, so controls and images are created
		/// only once the page is shown and are reused afterwards.
		/// </summary>
		protected override void OnVisibleChanged(EventArgs ev)
		{
			if ( this.Visible && this.Controls.Count == 0 )
				this.Build();
			base.OnVisibleChanged(ev);
		}

		private void Build()
		{
			this.SuspendLayout();
			ResourceLookup hlp = new ResourceLookup(this.Res, typeof(View3DOptionsPanel));

			this.cbAxes = ControlFactory.CreateCommandComboBox( hlp, "cbAxes", this.chart.Commands, -1, 64, -1 );
			this.lbAxes = ControlFactory.CreateLabel( hlp, "lbAxes" );
			this.cbStacked = ControlFactory.CreateCommandComboBox( hlp, "cbStacked", this.chart.Commands, -1, 61, -1 );
			this.lbStacked = ControlFactory.CreateLabel( hlp, "lbStacked" );
			this.checkCluster = ControlFactory.CreateCheckBox( hlp, "checkCluster" );
			this.check3D = ControlFactory.CreateCheckBox( hlp, "check3D" );
			this.checkRotated = ControlFactory.CreateCheckBox( hlp, "checkRotated" );
			this.lbInsideColor = ControlFactory.CreateLabel( hlp, "lbInsideColor" );
			// The colour editors start from the chart's current colours as ARGB values.
			this.cbBackColor = ControlFactory.CreateCommandEditor( hlp, "cbBackColor", this.chart.Commands, 19, this.chart.BackColor.ToArgb() );
			this.lbBackColor = ControlFactory.CreateLabel( hlp, "lbBackColor" );
			this.cbInsideColor = ControlFactory.CreateCommandEditor( hlp, "cbInsideColor", this.chart.Commands, 19, this.chart.PlotAreaColor.ToArgb() );
			this.lbPalette = ControlFactory.CreateLabel( hlp, "lbPalette" );
			this.cbPalette = ControlFactory.CreateComboBox( hlp, "cbPalette" );
			this.lbXAngle = ControlFactory.CreateLabel( hlp, "lbXAngle" );
			this.udXAngle = ControlFactory.CreateNumericUpDown( hlp, "udXAngle" );
			this.lbYAngle = ControlFactory.CreateLabel( hlp, "lbYAngle" );
			this.udYAngle = ControlFactory.CreateNumericUpDown( hlp, "udYAngle" );
			this.pictureRotate = ControlFactory.CreatePictureBox( hlp, "pictureRotate" );
			this.checkSmooth = ControlFactory.CreateCheckBox( hlp, "checkSmooth" );

			// The up-down controls throw if given a Value outside these limits, so any angle
			// assigned to them must lie within -90..90 for X and -180..180 for Y.
			this.udXAngle.Increment = 5;
			this.udXAngle.Maximum = 90;
			this.udXAngle.Minimum = -90;
			this.udYAngle.Increment = 5;
			this.udYAngle.Maximum = 180;
			this.udYAngle.Minimum = -180;

			// Magenta pixels in both images become transparent; stretching makes the rotate image
			// fill the picture box whatever its size.
			this.pictureRotate.Image = (Image)Chart.GetResource( "Rotate.png", true );
			((Bitmap)this.pictureRotate.Image).MakeTransparent( Color.Magenta );
			this.Ball = (Bitmap)Chart.GetResource( "RotateBalls.png", true );
			this.Ball.MakeTransparent( Color.Magenta );
			this.BallSize = Ball.Height;
			this.pictureRotate.SizeMode = PictureBoxSizeMode.StretchImage;
			this.L1 = ScaleInfoBase.LogicalToScreen(55);

			// Groups and panels
			this.groupEffects = ControlFactory.CreateGroupBox( hlp, "groupEffects", new Control[]{ this.cbAxes, this.lbAxes,
				this.cbStacked, this.lbStacked, this.checkSmooth} );

			this.groupColors = ControlFactory.CreateGroupBox( hlp, "groupColors", new Control[]{
				this.lbBackColor, this.cbBackColor, this.lbInsideColor, this.cbInsideColor, this.lbPalette, this.cbPalette} );

			this.group3D = ControlFactory.CreateGroupBox( hlp, "group3D", new Control[]{
				this.checkCluster, this.check3D, this.checkRotated,
				this.lbXAngle, this.udXAngle, this.lbYAngle, this.udYAngle, this.pictureRotate} );

			// Event handling
			this.cbPalette.DrawMode = DrawMode.OwnerDrawFixed;
			this.cbPalette.DrawItem += new System.Windows.Forms.DrawItemEventHandler(this.cbPalette_DrawItem);

			// Handling LostFocus as well re-reads Value and redraws the ball when focus leaves the
			// box.
			this.udXAngle.ValueChanged += new System.EventHandler(this.udXAngle_ValueChanged);
			this.udXAngle.LostFocus += new EventHandler(this.udXAngle_ValueChanged);
			this.udYAngle.ValueChanged += new System.EventHandler(this.udYAngle_ValueChanged);
			this.udYAngle.LostFocus += new EventHandler(this.udYAngle_ValueChanged);

			this.pictureRotate.MouseDown += new MouseEventHandler(this.pictureRotate_MouseDown);
			this.pictureRotate.MouseUp += new MouseEventHandler(this.pictureRotate_MouseUp);
			this.pictureRotate.MouseMove += new MouseEventHandler(this.pictureRotate_MouseMove);
			this.pictureRotate.Paint += new PaintEventHandler(this.pictureRotate_Paint);

			// Both check boxes re-run Enable3DControls, because the rotation controls depend on
			// both.
			this.check3D.CheckedChanged += new System.EventHandler(this.check3D_CheckedChanged);
			this.checkRotated.CheckedChanged += new System.EventHandler(this.check3D_CheckedChanged);

			this.Controls.AddRange(new Control[] { this.groupColors, this.groupEffects, this.group3D } );

			this.Size = new Size(376, 222);
			this.TabIndex = 0;
			// Runs after every control exists, since it sets their values and enabled states.
			this.Init_Values();
			this.ResumeLayout(false);
		}

		public override void Apply()
		{
			bool flag3D = this.check3D.Checked;
			// Enums are taken straight from combo indexes, so the combo items must be in enum
			// order; Init_Values uses the same mapping in reverse.
			Stacked stacked = (Stacked)this.cbStacked.SelectedIndex;

			// Stacked is assigned only when it differs, unlike the other properties, which are
			// written every time.
			if( this.chart.AllSeries.Stacked != stacked )
				this.chart.AllSeries.Stacked = stacked;

			this.chart.AxesStyle = (AxesStyle)this.cbAxes.SelectedIndex;

			Attributes3D view3d = this.chart.View3D;
			view3d.Cluster = this.checkCluster.Checked;
			// Angles come from the X and Y fields, which the up-down handlers keep in step with
			// the controls.
			view3d.AngleX = this.X;
			view3d.AngleY = this.Y;
			view3d.Rotated = this.checkRotated.Checked;
			view3d.Enabled = flag3D;

			if( this.checkSmooth.CheckState != CheckState.Indeterminate ) //keep previous state
				this.chart.Antialiasing = this.checkSmooth.Checked;

			// Items were added in PaletteNames order, so the index maps back to the full palette
			// name; -1 leaves the palette unchanged.
			if( this.cbPalette.SelectedIndex != -1 )
				this.chart.Palette = ((IContainerX)this.chart).PaletteNames[this.cbPalette.SelectedIndex];

			// An id of -1 leaves the colour unchanged; any other id is resolved through the
			// chart's palette.
			int color = this.cbBackColor.GetSelectedId();
			if( color != -1 )
				this.chart.BackColor = this.ambient.GetPaletteColor(color);

			color = this.cbInsideColor.GetSelectedId();
			if( color != -1 )
				this.chart.PlotAreaColor = this.ambient.GetPaletteColor(color);

			this.chart.ApplyRepaintFlags( RepaintFlags.RepaintAll );
		}

		private void Init_Values()
		{
			// Clustering can be toggled only when the gallery type neither forces nor forbids it.
			this.checkCluster.Enabled =(this.chart.AllSeries.TypeProp &
				(GalleryProp.MustCluster | GalleryProp.NoCluster)) == 0;

			Attributes3D view3d = this.chart.View3D;
			this.check3D.Checked = view3d.Enabled;
			this.checkCluster.Checked = view3d.Cluster;
			this.checkRotated.Checked = view3d.Rotated;
			this.X = view3d.AngleX;
			this.Y = view3d.AngleY;
			this.cbStacked.SelectedIndex =(int)this.chart.AllSeries.Stacked;
			this.cbAxes.SelectedIndex =(int)this.chart.AxesStyle;
			this.checkSmooth.Checked = this.chart.Antialiasing;

			// For example, a stored angle of 300 is shown as -60.
			if(this.X > 180) X -= 360;
			if(this.Y > 180) Y -= 360;
			// Assigning Value raises ValueChanged when the value changes; SetAngleBall is still
			// called so the ball is placed even when it does not.
			this.udXAngle.Value = X;
			this.udYAngle.Value = Y;
			this.SetAngleBall();

			ComboBox.ObjectCollection items = this.cbPalette.Items;
			string[] paletteNames = ((IContainerX)this.chart).PaletteNames;
			string palette = this.chart.Palette;
			if( paletteNames != null )
			{
				for(int i = 0; i < paletteNames.Length; i++)
				{
					string s = paletteNames[i];
					// Only the text after the last dot is shown, so "A.B.Ocean" appears as
					// "Ocean", while the full name is compared to select the current palette.
					int s2 = s.LastIndexOf('.');
					if(s2 != -1) s = s.Substring(s2 + 1);
					int index = items.Add(s);
					if( paletteNames[i] == palette )
						this.cbPalette.SelectedIndex = index;
				}
			}
			else
				this.cbPalette.Enabled = false;

			this.Enable3DControls();
		}

		/// <summary>
		/// The 3D box needs the View3D permission and a gallery type without No3D. Rotation also
		/// needs the Rotate permission, no No3DView flag and 3D checked, and the angle controls
		/// need the rotated box checked as well. Disabling pictureRotate also stops the ball from
		/// being painted.
		/// </summary>
		private void Enable3DControls()
		{
			// Uses the checked state of the 3D box, not whether it is enabled.
			bool enabled3D = this.check3D.Checked;
			this.check3D.Enabled = this.chart.IsChangeAllowed( AllowChanges.View3D ) &&
				((this.chart.AllSeries.TypeProp & GalleryProp.No3D) == 0);

			bool rotate = this.chart.IsChangeAllowed( AllowChanges.Rotate ) &&
				(this.chart.AllSeries.TypeProp & (GalleryProp.No3D | GalleryProp.No3DView)) == 0;
			this.checkRotated.Enabled = enabled3D && rotate;

			bool b = rotate && enabled3D && this.checkRotated.Checked;

			this.pictureRotate.Enabled =(b);
			this.udXAngle.Enabled =(b);
			this.udYAngle.Enabled =(b);
		}
		
		/// <summary>
		/// Index -1 is the edit area with no item selected, which shows the chart's current
		/// palette; a null name draws nothing.
		/// </summary>
		private void cbPalette_DrawItem(object sender, DrawItemEventArgs e)
		{
			string s;

			if (e.Index >= 0)
				s = ((IContainerX)this.chart).PaletteNames[e.Index];
			else
				s = this.chart.Palette;

			if (s != null)
				ChartUtils.PaintPalette(e.Graphics, e.Bounds, s, (e.State & DrawItemState.Selected) != 0);
		}

		private void udXAngle_ValueChanged(object sender, EventArgs e)
		{
			// Convert.ToInt16 rounds the decimal value to a whole degree.
			X =  Convert.ToInt16( this.udXAngle.Value, CultureInfo.CurrentCulture );
			SetAngleBall();
			this.pictureRotate.Invalidate();
		}

		private void udYAngle_ValueChanged(object sender, EventArgs e)
		{
			Y =  Convert.ToInt16( this.udYAngle.Value, CultureInfo.CurrentCulture );
			SetAngleBall();
			this.pictureRotate.Invalidate();
		}
		
		private void check3D_CheckedChanged(object sender, EventArgs e)
		{
			this.Enable3DControls();
		}

		private void pictureRotate_MouseDown(object sender, MouseEventArgs e)
		{
			// Hit-tests a BallSize square centred on BallPos, so a drag starts only on the ball
			// itself.
			Rectangle rectBall = new Rectangle(BallPos.X - BallSize / 2, BallPos.Y - BallSize / 2, BallSize, BallSize);
			if (rectBall.Contains(e.X, e.Y))
			{
				DragBall = true;
				// Capture keeps MouseMove and MouseUp arriving after the pointer leaves the
				// picture; a SecurityException is ignored, leaving the drag without capture.
				try {
				this.pictureRotate.Capture = true;
				} catch( SecurityException ) {}
			}
		}
		
		private void pictureRotate_MouseMove(object sender, MouseEventArgs e)
		{
			if (!DragBall) return;
			//Change origin to centre of picturebox
			//Change Y direction so is increasing towards top

			int xO = this.pictureRotate.Width / 2;
			int yO = this.pictureRotate.Height / 2;
			double x = e.X - xO;
			double y = yO - e.Y;

			// Points outside the circle of radius L1 are rejected, which keeps the square root
			// below from receiving a negative number.
			double xx = x * x;
			double yy = y * y;
			double r2 = L1 * L1;

			//Throw away points outside circle
			if (xx + yy > r2)
			{
				return;
			}
			// x^2 + y^2 + z^2 = r^2
			double z = Math.Sqrt(r2 - xx - yy);
			double z2 = z * z;
			double d1 = Math.Sqrt(z2 + yy);
			double d2 = Math.Sqrt(z2 + xx);
			// d1 or d2 is zero only on the rim where the circle meets an axis; the angle is then
			// 0, which avoids dividing by zero.
			if (d1 == 0)
			{
				this.X = 0;
			}
			else
			{
				double th1 = Math.Acos(z / d1);
				this.X = (int)Math.Round(GeometryMath.RadiansToDegrees(th1));
			}
			if (d2 == 0)
			{
				this.Y = 0;
			}
			else
			{
				double th2 = Math.Asin(z / d2);
				this.Y = 90 - (int)Math.Round(GeometryMath.RadiansToDegrees(th2));
			}
			//Shift turns the view to the back side
			if ((Control.ModifierKeys & Keys.Shift) != 0) this.Y = 180 - this.Y;
			// Signs follow the quadrant: below the centre negates X, and left of the centre
			// negates Y.
			if (y < 0) this.X = -this.X;
			if (x < 0) this.Y = -this.Y;
			if (this.X > 180) this.X -= 360;
			if (this.Y > 180) this.Y -= 360;
			// When a value changes, its ValueChanged handler copies it back into X or Y,
			// repositions the ball and repaints.
			this.udXAngle.Value = X;
			this.udYAngle.Value = Y;
		}
		
		private void pictureRotate_MouseUp(object sender, MouseEventArgs e)
		{
			DragBall = false;
			try {
			this.pictureRotate.Capture = false;
			} catch( SecurityException ) {}
		}
		
		private void pictureRotate_Paint(object sender, PaintEventArgs e)
		{
			Rectangle rect;

			// Nothing is drawn while the picture is disabled; Y beyond ±90 faces the back, so the
			// second cell is used, and otherwise the first.
			if( this.pictureRotate.Enabled )
			{
				if ( Y > 90)
				{
					rect = new Rectangle(BallSize, 0, BallSize, BallSize);
				}
				else if (Y >=-90 )
				{
					rect = new Rectangle(0, 0, BallSize, BallSize);
				}
				else
				{
					rect = new Rectangle(BallSize, 0, BallSize, BallSize);
				}
			}
			else
			{
				return;
			}
			// Draws the chosen cell centred on BallPos.
			e.Graphics.DrawImage(Ball, BallPos.X - BallSize / 2, BallPos.Y - BallSize / 2, rect, GraphicsUnit.Pixel);
		}
		
		/// <summary>
		/// Projects X and Y back onto the circle to place the ball, reversing
		/// pictureRotate_MouseMove. radius holds L1 squared, so cosZ2 and sinZ2 are squared
		/// horizontal and vertical offsets from the centre. The sign of Y sets the horizontal side
		/// and the sign of X the vertical one. When sinY0sinY02 is zero, radius is used directly to
		/// avoid dividing by zero. Example: X = 0 and Y = 90 give sinY0 = 0 and cosZ = 1, so cosZ2
		/// = L1² and sinZ2 = 0, placing the ball L1 pixels right of centre.
		/// </summary>
		private void SetAngleBall()
		{
			int X0, Y0;
			double cosY0cosZ,
				sinY0 = Math.Sin(GeometryMath.DegreesToRadians(this.X)),
				cosY0 = Math.Cos(GeometryMath.DegreesToRadians(this.X)),
				cosZ = Math.Cos(GeometryMath.DegreesToRadians(90 - this.Y)),
				radius = this.L1 * this.L1,
				sinY0sinY02 = 1 - sinY0 * sinY0 * cosZ * cosZ;

			//Calculate ball coordinates in 3D

			if (sinY0sinY02 == 0)
				cosY0cosZ = radius;
			else
				cosY0cosZ = Math.Abs(radius * cosZ * cosZ * cosY0 * cosY0 / sinY0sinY02);

			double sinZ2 = Math.Abs(radius - cosY0cosZ) * sinY0 * sinY0;
			double cosZ2 = Math.Abs(cosY0cosZ);

			//Consider signs of complex parameters

			X0 =(int)Math.Sqrt(cosZ2);
			if (Y < 0) X0 = -X0;

			Y0 =(int)Math.Sqrt(sinZ2);
			if (X < 0) Y0 = -Y0;

			//Rotate ball

			X0 += this.pictureRotate.Width / 2;
			// Screen Y grows downward, so the vertical offset is subtracted from the centre.
			Y0 = this.pictureRotate.Height / 2 - Y0;
			BallPos.X = X0;
			BallPos.Y = Y0;
		}
	}
}
