/*
 * Shows a fixed-size About dialog that draws everything itself instead of using child controls.
 * The constructor caches the user name, company name, version and serial; OnPaint draws them
 * beside their labels, adds a trial notice while ChartLicense reports days remaining, and records
 * closeBounds. OnMouseMove uses closeBounds to swap the close image between its normal and hover
 * forms, OnMouseClick uses it to close the form, and Escape or Return also close it.
 */
using ValnoVo.Data;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace ValnoVo
{
    internal class AboutForm : Form
    {
        private bool isCloseHovered;
        private string userName;
        private string companyName;
        private string version;
        private string serial;
        private Rectangle closeBounds;
        private System.ComponentModel.IContainer components;

        public AboutForm()
        {
            this.InitializeComponent();
            // Double-buffered user painting keeps the hand-drawn background, text and close image
            // from flickering when the form repaints.
            this.SetStyle(ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer, true);
            DPIAwarePaint paint = new DPIAwarePaint();
            // Replaces the 416 by 256 size set by InitializeComponent with one DPIAwarePaint
            // derives from 422 by 282, so this line has to stay after InitializeComponent.
            this.ClientSize = paint.TransformToSize(422f, 282f);
        // These values are read only here; OnPaint draws the cached fields, so a setting changed
        // while the dialog is open does not show until it is reopened.
        this.userName = AppHelpers.ReadSettingValue("UserName", "");
        this.companyName = AppHelpers.ReadSettingValue("CompanyName", "");
        this.version = AppHelpers.GetAssemblyVersion(System.Reflection.Assembly.GetExecutingAssembly()).ToString();
        this.serial = ChartLicense.GetSerial();
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            System.Drawing.Graphics graphics = e.Graphics;
            DPIAwarePaint paint = new DPIAwarePaint(graphics);
            paint.DrawImageUnscaled(Resources.AboutBack, 0f, 0f);
            System.Drawing.PointF closeLocation = paint.Transform(305f, 250f);
            paint.DrawImageUnscaled(this.isCloseHovered ? Resources.AboutCloseHover : Resources.AboutClose, closeLocation);
            // The font, brushes and StringFormat are created on every paint and disposed at the
            // end; e.Graphics belongs to the event and is left alone.
            System.Drawing.Font font = new System.Drawing.Font(Settings.FontUIRegular, FontStyle.Bold);
            System.Drawing.Brush valueBrush = new SolidBrush(Color.FromArgb(117, 134, 151));
            System.Drawing.Brush labelBrush = new SolidBrush(Color.FromArgb(54, 68, 119));
            int labelX = 87;
            StringFormat format = new StringFormat();
            // Far alignment right-aligns each label so it ends at labelX, while each value starts
            // at valueX, leaving a gap between the two columns.
            format.Alignment = StringAlignment.Far;
            int valueX = 106;
            // Rows start at y 113 and step by 19, so the name, company, version and serial rows
            // sit at 113, 132, 151 and 170 before transformation.
            int y = 113;
            int lineHeight = 19;
            graphics.DrawString(Resources.AboutName, font, labelBrush, paint.Transform(labelX, y), format);
            graphics.DrawString(this.userName, font, valueBrush, paint.Transform(valueX, y));
            y += lineHeight;
            graphics.DrawString(Resources.AboutCompany, font, labelBrush, paint.Transform(labelX, y), format);
            graphics.DrawString(this.companyName, font, valueBrush, paint.Transform(valueX, y));
            y += lineHeight;
            graphics.DrawString(Resources.AboutVersion, font, labelBrush, paint.Transform(labelX, y), format);
            graphics.DrawString(this.version, font, valueBrush, paint.Transform(valueX, y));
            y += lineHeight;
            graphics.DrawString(Resources.AboutSerial, font, labelBrush, paint.Transform(labelX, y), format);
            graphics.DrawString(this.serial, font, valueBrush, paint.Transform(valueX, y));
            int daysRemaining = ChartLicense.GetDaysRemaining();
            // A result of zero or less draws no notice. LineAlignment is changed only in this
            // branch, after the four rows, so it affects just the trial text, anchored by its
            // bottom-right corner at (392, 204).
            if (daysRemaining > 0)
            {
                System.Drawing.Brush trialBrush = new SolidBrush(Color.FromArgb(214, 86, 86));
                format.LineAlignment = StringAlignment.Far;
                graphics.DrawString(String.Format(Resources.AboutTrial, daysRemaining), Settings.FontUISmaller, trialBrush, paint.Transform(392f, 204f), format);
                trialBrush.Dispose();
            }
            // closeBounds is set only here, so before the first paint it is an empty rectangle and
            // neither hover nor click matches. Its corner is transformed from (312, 257), while
            // its 91 by 28 size is used as given.
            this.closeBounds = new Rectangle(paint.TransformToPoint(312f, 257f), new Size(91, 28));
            format.Dispose();
            valueBrush.Dispose();
            labelBrush.Dispose();
            font.Dispose();
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            bool hovered = this.closeBounds.Contains(e.Location);
            // Acting only when the hover state flips avoids redrawing the image on every mouse
            // move.
            if (this.isCloseHovered != hovered)
            {
                this.isCloseHovered = hovered;
                // Only the close image is redrawn, straight onto a Graphics from CreateGraphics at
                // the same transformed (305, 250) spot OnPaint uses, so the two positions must be
                // kept in step.
                Graphics graphics = this.CreateGraphics();
                DPIAwarePaint paint = new DPIAwarePaint(graphics);
                System.Drawing.PointF closeLocation = paint.Transform(305f, 250f);
                paint.DrawImageUnscaled(this.isCloseHovered ? Resources.AboutCloseHover : Resources.AboutClose, closeLocation);
                graphics.Dispose();
            }
        }

        protected override void OnMouseClick(MouseEventArgs e)
        {
            base.OnMouseClick(e);
            if (this.closeBounds.Contains(e.Location))
            {
                this.Close();
            }
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            base.OnKeyDown(e);
            if (e.KeyCode == Keys.Escape)
            {
                this.Close();
            }
            else if (e.KeyCode == Keys.Return)
            {
                this.Close();
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (this.components != null)
                {
                    this.components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.SuspendLayout();
            // 
            // AboutForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(416, 256);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "AboutForm";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "About ValnoVo";
            this.ResumeLayout(false);

        }
        #endregion
    }
}
