namespace ValnoVo.Configuration
{
    using Data;
    using System.ComponentModel;
    using System.Drawing;
    using System.Windows.Forms;

    internal class GradientHostPanel : UserControl
    {
        private ColorScheme m_scheme;
        private PropertyGrid m_grid;
        private IContainer components;

        public GradientHostPanel()
        {
            InitializeComponent();

            // Owner-drawn and double-buffered, so the gradient painted in OnPaint redraws without
            // flicker when resized.
            SetStyle(ControlStyles.UserPaint | ControlStyles.ResizeRedraw
                | ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer, true);
        }

        public GradientHostPanel(ColorScheme scheme, PropertyGrid dg)
            : this()
        {
            m_scheme = scheme;
            m_grid = dg;
            // The grid is placed one pixel outside the panel on every side, which pushes its
            // border out of view. The anchors keep it that way when the panel is resized.
            dg.Location = new Point(-1, -1);
            dg.Size = new Size(ClientSize.Width + 2, ClientSize.Height + 2);
            dg.Anchor = (AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right);
            Controls.Add(dg);
            dg.ToolbarVisible = false;
            dg.HelpVisible = false;
            dg.CommandsVisibleIfAvailable = false;
            BackColor = m_scheme.TasksBackground;
            Font = Settings.FontUIRegular;
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);

            // Draw bottom gradient
            Graphics gr = e.Graphics;
            Image bmp = m_scheme.GradientBottom;
            // The image is drawn at its natural size with its bottom edge on the panel's bottom
            // edge, and repainted on resize.
            gr.DrawImageUnscaled(bmp, 0, ClientSize.Height - bmp.Height);
        }
        internal void RefreshGrid()
        {
            m_grid.Refresh();
        }
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
                components.Dispose();
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            components = new Container();
            this.AutoScaleMode = AutoScaleMode.Font;
        }
    }
}
