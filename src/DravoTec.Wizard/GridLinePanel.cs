/*
 * Binds a chart's major gridline settings to three option buttons and a dash style dropdown, and
 * draws those controls itself. SetGrids copies the visibility and interlace flags and the line
 * style from a Grids object into the controls. The CheckedChanged and SelectedIndexChanged
 * handlers write the user's choices back to that same object. SetGrids must therefore run before
 * the user touches any control, because the handlers use m_Grids without a null check. One shared
 * paint handler draws all three buttons, and the dropdown draws each entry as its name followed by
 * a sample line.
 */
namespace DravoTec.Wizard
{
    using DravoTec.Designer;
    using DravoTec.WinForms;
    using System;
    using System.ComponentModel;
    using System.Drawing;
    using System.Drawing.Drawing2D;
    using System.Windows.Forms;

    internal class GridLinePanel : UserControl
    {
        private ImageList m_imglistIcons;
        private Grids m_Grids;
        private IContainer components;
        private ComboBox m_cmbGridlineStyle;
        private Label m_lblGridLines;
        private Label m_lblGridLineStyle;
        private RadioButton m_radioInterlaced;
        private RadioButton m_radioNormal;
        private RadioButton m_radioNone;

        public GridLinePanel()
        {
            this.InitializeComponent();
            // The strip is split into 20-pixel-wide images, and magenta pixels become transparent.
            // The paint handler uses image 0 for None, 1 for Normal and 2 for Interlaced.
            this.m_imglistIcons = new ImageList();
            this.m_imglistIcons.ColorDepth = ColorDepth.Depth8Bit;
            this.m_imglistIcons.ImageSize = new System.Drawing.Size(20, 20);
            this.m_imglistIcons.TransparentColor = Color.Magenta;
            System.Drawing.Bitmap image = new System.Drawing.Bitmap(base.GetType(), "Res.GridLinesListBoxIcons.png");
            this.m_imglistIcons.Images.AddStrip(image);
            // Items are added in enum order, so item index equals the DashStyle value (Solid is 0
            // through Custom is 5); the draw handler relies on this when it casts e.Index.
            this.LoadEnumValues(this.m_cmbGridlineStyle, typeof(DashStyle));
        }

        private void LoadEnumValues(ComboBox cmb, Type enumType)
        {
            Array enumValues = Enum.GetValues(enumType);
            foreach (object value in enumValues)
            {
                cmb.Items.Add(value);
            }
        }

        public void SetGrids(Grids grids)
        {
            // Assigned before any Checked property is set, because setting Checked raises a
            // CheckedChanged handler that writes to m_Grids. That write also updates the
            // dropdown's enabled state.
            this.m_Grids = grids;
            if (this.m_Grids.Major.Visible)
            {
                if (this.m_Grids.Interlaced)
                {
                    this.m_radioInterlaced.Checked = true;
                }
                else
                {
                    this.m_radioNormal.Checked = true;
                }
            }
            else
            {
                this.m_radioNone.Checked = true;
            }
            // The selection matches the boxed DashStyle item by value; setting it raises
            // SelectedIndexChanged, which writes the same style back.
            this.m_cmbGridlineStyle.SelectedItem = ((Line) this.m_Grids.Major).Style;
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            // The brush is laid out over the whole client rectangle but only the clip area is
            // filled, so a partial repaint lines up with the rest of the background.
            using (System.Drawing.Brush brush = ShadowedForm.CreateBackgroundBrush(base.ClientRectangle))
            {
                e.Graphics.FillRectangle(brush, e.ClipRectangle);
            }
        }

        private Pen PenFromHelper(int width, DashStyle style, Color color)
        {
            Pen pen = new Pen(color, (float) width);
            pen.DashStyle = style;
            return pen;
        }

        /// <summary>
        /// Replaces the default option button drawing with an icon and text. The checked button
        /// gets a white fill, a border and a 64/255-alpha overlay of the frame color, and its text
        /// uses the highlight color.
        /// </summary>
        private void PFH_CheckedPaint(object sender, PaintEventArgs e)
        {
            RadioButton button = (RadioButton) sender;
            int imageIdx = 0;
            if (button == this.m_radioNormal)
            {
                imageIdx = 1;
            }
            else if (button == this.m_radioInterlaced)
            {
                imageIdx = 2;
            }
            Rectangle clientRectangle = button.ClientRectangle;
            Color foreColor = button.ForeColor;
            bool flag = false;
            bool enabled = button.Enabled;
            Color frameColor = enabled ? Utils.HighlightColor : System.Drawing.SystemColors.ControlDark;
            if (button.Checked || flag)
            {
                e.Graphics.FillRectangle(System.Drawing.Brushes.White, clientRectangle);
                e.Graphics.DrawRectangle(enabled ? System.Drawing.SystemPens.Highlight : System.Drawing.SystemPens.InactiveBorder, clientRectangle.X, clientRectangle.Y, clientRectangle.Width - 1, clientRectangle.Height - 1);
                using (SolidBrush highlightBrush = new SolidBrush(Color.FromArgb(flag ? 0x20 : 0x40, frameColor)))
                {
                    e.Graphics.FillRectangle(highlightBrush, clientRectangle);
                }
                foreColor = Utils.HighlightColor;
            }
            else
            {
                // Maps the client area of the panel's parent into this button's coordinates, so
                // the background brush is laid out over that area rather than over the small
                // button.
                Rectangle bounds = button.RectangleToClient(this.Parent.RectangleToScreen(this.Parent.ClientRectangle));
                using (System.Drawing.Brush backgroundBrush = ShadowedForm.CreateBackgroundBrush(bounds))
                {
                    e.Graphics.FillRectangle(backgroundBrush, e.ClipRectangle);
                }
            }
            // A disabled button shows a grayscale copy of its icon and gray text.
            if (enabled)
            {
                using (System.Drawing.Image icon = m_imglistIcons.Images[imageIdx])
                    e.Graphics.DrawImageUnscaled(icon, 1, 1);
            }
            else
            {
                using (System.Drawing.Image icon = this.m_imglistIcons.Images[imageIdx])
                    Utils.DrawGrayScaleImage(e.Graphics, icon, new Rectangle(1, 1, 20, 20));
                foreColor = System.Drawing.SystemColors.GrayText;
            }
            // Text starts past the 20-pixel icon plus a 1-pixel gap. For the 64-pixel-wide Normal
            // button that leaves 43 pixels of text starting at x=21.
            clientRectangle.X += this.m_imglistIcons.ImageSize.Width + 1;
            clientRectangle.Width -= this.m_imglistIcons.ImageSize.Width + 1;
            using (SolidBrush brush = new SolidBrush(foreColor))
            {
                using (StringFormat format = new StringFormat(StringFormatFlags.NoWrap))
                {
                    format.LineAlignment = StringAlignment.Center;
                    e.Graphics.DrawString(button.Text, button.Font, brush, clientRectangle, format);
                    format.Dispose();
                }
            }
        }

        /// <summary>
        /// Requires DrawMode.OwnerDrawFixed. The background is skipped for disabled items, and the
        /// focus rectangle is drawn only when the item is not selected.
        /// </summary>
        private void m_cmbGridlineStyle_DrawItem(object sender, DrawItemEventArgs e)
        {
            string text;
            Pen pen;
            if ((e.State & DrawItemState.Disabled) != DrawItemState.Disabled)
            {
                e.DrawBackground();
                if ((e.State & DrawItemState.Selected) != DrawItemState.Selected)
                {
                    e.DrawFocusRectangle();
                }
            }
            // Index is -1 when there is no item to draw, for example with an empty selection; then
            // only the background is drawn.
            if (e.Index != -1)
            {
                DashStyle index = (DashStyle) e.Index;
                text = index.ToString();
                Color foreColor = e.ForeColor;
                if ((e.State & DrawItemState.Disabled) == DrawItemState.Disabled)
                {
                    foreColor = System.Drawing.SystemColors.GrayText;
                }
                pen = this.PenFromHelper(2, index, foreColor);
                using (SolidBrush brush = new SolidBrush(pen.Color))
                {
                    using (StringFormat format = new StringFormat())
                    {
                        format.LineAlignment = StringAlignment.Center;
                        e.Graphics.DrawString(text, e.Font, brush, e.Bounds, format);
                    }
                }
                // Measuring the longest enum name makes every sample line start at the same x, 10
                // pixels past that width. The line runs at the vertical midpoint: bounds Y=0 and
                // Bottom=15 give y=7.
                SizeF ef = e.Graphics.MeasureString("DashDotDot", e.Font);
                int y = (e.Bounds.Y + e.Bounds.Bottom) / 2;
                e.Graphics.DrawLine(pen, (e.Bounds.X + ef.Width) + 10f, (float) y, (float) (e.Bounds.Right - 2), (float) y);
                pen.Dispose();
            }
        }

        /// <summary>
        /// Each of these handlers sets the flags unconditionally, whether its button was checked or
        /// cleared.
        /// </summary>
        private void m_radioInterlaced_CheckedChanged(object sender, EventArgs e)
        {
            this.m_Grids.Major.Visible = true;
            this.m_Grids.Interlaced = true;
            // The style label and dropdown are enabled only while major gridlines are visible.
            this.m_lblGridLineStyle.Enabled = this.m_cmbGridlineStyle.Enabled = this.m_Grids.Major.Visible;
        }

        private void m_radioNormal_CheckedChanged(object sender, EventArgs e)
        {
            this.m_Grids.Major.Visible = true;
            this.m_Grids.Interlaced = false;
            this.m_lblGridLineStyle.Enabled = this.m_cmbGridlineStyle.Enabled = this.m_Grids.Major.Visible;
        }

        private void m_radioNone_CheckedChanged(object sender, EventArgs e)
        {
            this.m_Grids.Major.Visible = false;
            this.m_Grids.Interlaced = false;
            this.m_lblGridLineStyle.Enabled = this.m_cmbGridlineStyle.Enabled = this.m_Grids.Major.Visible;
        }

        private void m_cmbGridlineStyle_SelectedIndexChanged(object sender, EventArgs e)
        {
            // SelectedItem is null when nothing is selected. The cast unboxes the stored
            // DashStyle.
            if ((this.m_cmbGridlineStyle != null) && (this.m_cmbGridlineStyle.SelectedItem != null))
            {
                ((Line) this.m_Grids.Major).Style = (DashStyle) this.m_cmbGridlineStyle.SelectedItem;
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            if (disposing && (this.m_imglistIcons != null))
            {
                this.m_imglistIcons.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the six child controls. OwnerDrawFixed routes dropdown items to
        /// m_cmbGridlineStyle_DrawItem, DropDownList blocks typed text, and all three option
        /// buttons share PFH_CheckedPaint.
        /// </summary>
        private void InitializeComponent()
        {
            this.m_cmbGridlineStyle = new ComboBox();
            this.m_lblGridLines = new Label();
            this.m_lblGridLineStyle = new Label();
            this.m_radioInterlaced = new RadioButton();
            this.m_radioNormal = new RadioButton();
            this.m_radioNone = new RadioButton();
            base.SuspendLayout();
            this.m_cmbGridlineStyle.DrawMode = DrawMode.OwnerDrawFixed;
            this.m_cmbGridlineStyle.DropDownStyle = ComboBoxStyle.DropDownList;
            this.m_cmbGridlineStyle.FormattingEnabled = true;
            this.m_cmbGridlineStyle.Location = new System.Drawing.Point(0x34, 0x20);
            this.m_cmbGridlineStyle.Margin = new Padding(0, 0, 3, 3);
            this.m_cmbGridlineStyle.Name = "m_cmbGridlineStyle";
            this.m_cmbGridlineStyle.Size = new System.Drawing.Size(0xcb, 0x15);
            this.m_cmbGridlineStyle.TabIndex = 5;
            this.m_cmbGridlineStyle.SelectedIndexChanged += new EventHandler(this.m_cmbGridlineStyle_SelectedIndexChanged);
            this.m_cmbGridlineStyle.DrawItem += new DrawItemEventHandler(this.m_cmbGridlineStyle_DrawItem);
            this.m_lblGridLines.AutoSize = true;
            this.m_lblGridLines.BackColor = Color.Transparent;
            this.m_lblGridLines.Location = new System.Drawing.Point(0, 2);
            this.m_lblGridLines.Margin = new Padding(3, 3, 1, 3);
            this.m_lblGridLines.Name = "m_lblGridLines";
            this.m_lblGridLines.Size = new System.Drawing.Size(0x34, 14);
            this.m_lblGridLines.TabIndex = 0;
            this.m_lblGridLines.Text = "&Gridlines:";
            this.m_lblGridLineStyle.AutoSize = true;
            this.m_lblGridLineStyle.BackColor = Color.Transparent;
            this.m_lblGridLineStyle.Location = new System.Drawing.Point(0, 0x23);
            this.m_lblGridLineStyle.Margin = new Padding(3, 3, 1, 1);
            this.m_lblGridLineStyle.Name = "m_lblGridLineStyle";
            this.m_lblGridLineStyle.Size = new System.Drawing.Size(0x21, 14);
            this.m_lblGridLineStyle.TabIndex = 4;
            this.m_lblGridLineStyle.Text = "&Style:";
            this.m_radioInterlaced.BackColor = Color.Transparent;
            this.m_radioInterlaced.Location = new System.Drawing.Point(0xb1, 0);
            this.m_radioInterlaced.Margin = new Padding(0, 3, 3, 3);
            this.m_radioInterlaced.Name = "m_radioInterlaced";
            this.m_radioInterlaced.Size = new System.Drawing.Size(0x51, 0x16);
            this.m_radioInterlaced.TabIndex = 3;
            this.m_radioInterlaced.Text = "Interlaced";
            this.m_radioInterlaced.Paint += new PaintEventHandler(this.PFH_CheckedPaint);
            this.m_radioInterlaced.CheckedChanged += new EventHandler(this.m_radioInterlaced_CheckedChanged);
            this.m_radioNormal.BackColor = Color.Transparent;
            this.m_radioNormal.Location = new System.Drawing.Point(110, 0);
            this.m_radioNormal.Margin = new Padding(0, 3, 1, 3);
            this.m_radioNormal.Name = "m_radioNormal";
            this.m_radioNormal.Size = new System.Drawing.Size(0x40, 0x16);
            this.m_radioNormal.TabIndex = 2;
            this.m_radioNormal.Text = "Normal";
            this.m_radioNormal.Paint += new PaintEventHandler(this.PFH_CheckedPaint);
            this.m_radioNormal.CheckedChanged += new EventHandler(this.m_radioNormal_CheckedChanged);
            this.m_radioNone.BackColor = Color.Transparent;
            this.m_radioNone.Location = new System.Drawing.Point(0x34, 0);
            this.m_radioNone.Margin = new Padding(1, 3, 1, 3);
            this.m_radioNone.Name = "m_radioNone";
            this.m_radioNone.Size = new System.Drawing.Size(0x38, 0x16);
            this.m_radioNone.TabIndex = 1;
            this.m_radioNone.Text = "None";
            this.m_radioNone.Paint += new PaintEventHandler(this.PFH_CheckedPaint);
            this.m_radioNone.CheckedChanged += new EventHandler(this.m_radioNone_CheckedChanged);
            base.Controls.Add(this.m_radioInterlaced);
            base.Controls.Add(this.m_radioNormal);
            base.Controls.Add(this.m_radioNone);
            base.Controls.Add(this.m_cmbGridlineStyle);
            base.Controls.Add(this.m_lblGridLines);
            base.Controls.Add(this.m_lblGridLineStyle);
            this.Name = "GridLine";
            base.Size = new System.Drawing.Size(0x107, 0x38);
            base.ResumeLayout(false);
            base.PerformLayout();
        }
    }
}
