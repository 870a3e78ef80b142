namespace DravoTec.Designer.Maps
{
    using System;
    using System.Drawing;
    using System.Windows.Forms;
    using DravoTec.Wizard;

    public partial class MultiSeriesConditionalAttributesPage
    {
        private ColorPicker m_firstColor;
        private TextBox m_txtMax;
        private TextBox m_txtMin;
        private ColorPicker m_lastColor;
        private Panel m_pnlBlender;
        private NumericUpDown m_Intervals;

        private void InitializeComponent()
        {
            this.m_firstColor = new ColorPicker();
            this.m_txtMax = new TextBox();
            this.m_txtMin = new TextBox();
            this.m_lastColor = new ColorPicker();
            this.m_pnlBlender = new Panel();
            this.m_Intervals = new NumericUpDown();
            Label label1 = new Label();
            Label m_lblTitle = new Label();
            Label m_lblColor = new Label();
            Label label2 = new Label();
            Label label3 = new Label();
            Label label4 = new Label();
            Label label5 = new Label();
            Label label6 = new Label();
            ((System.ComponentModel.ISupportInitialize)(this.m_Intervals)).BeginInit();
            this.SuspendLayout();
            // 
            // label1
            // 
            label1.BackColor = SystemColors.ControlDark;
            label1.Location = new Point(4, 31);
            label1.Name = "label1";
            label1.Size = new Size(266, 1);
            label1.TabIndex = 3;
            // 
            // m_lblTitle
            // 
            m_lblTitle.AutoSize = true;
            m_lblTitle.BackColor = Color.Transparent;
            m_lblTitle.Location = new Point(7, 54);
            m_lblTitle.Margin = new Padding(3, 2, 3, 3);
            m_lblTitle.Name = "m_lblTitle";
            m_lblTitle.Size = new Size(102, 13);
            m_lblTitle.TabIndex = 5;
            m_lblTitle.Text = "&Number of Intervals:";
            // 
            // m_lblColor
            // 
            m_lblColor.AutoSize = true;
            m_lblColor.BackColor = Color.Transparent;
            m_lblColor.Location = new Point(7, 83);
            m_lblColor.Margin = new Padding(3, 3, 0, 3);
            m_lblColor.Name = "m_lblColor";
            m_lblColor.Size = new Size(56, 13);
            m_lblColor.TabIndex = 8;
            m_lblColor.Text = "&First Color:";
            // 
            // label2
            // 
            label2.AutoSize = true;
            label2.BackColor = Color.Transparent;
            label2.Location = new Point(10, 208);
            label2.Margin = new Padding(3, 2, 3, 3);
            label2.Name = "label2";
            label2.Size = new Size(27, 13);
            label2.TabIndex = 10;
            label2.Text = "&Min:";
            // 
            // label3
            // 
            label3.AutoSize = true;
            label3.BackColor = Color.Transparent;
            label3.Location = new Point(10, 237);
            label3.Margin = new Padding(3, 2, 3, 3);
            label3.Name = "label3";
            label3.Size = new Size(30, 13);
            label3.TabIndex = 12;
            label3.Text = "&Max:";
            // 
            // label4
            // 
            label4.AutoSize = true;
            label4.BackColor = Color.Transparent;
            label4.Location = new Point(7, 141);
            label4.Margin = new Padding(3, 3, 0, 3);
            label4.Name = "label4";
            label4.Size = new Size(73, 13);
            label4.TabIndex = 14;
            label4.Text = "&Color Blender:";
            // 
            // label5
            // 
            label5.AutoSize = true;
            label5.BackColor = Color.Transparent;
            label5.Location = new Point(7, 112);
            label5.Margin = new Padding(3, 3, 0, 3);
            label5.Name = "label5";
            label5.Size = new Size(57, 13);
            label5.TabIndex = 17;
            label5.Text = "&Last Color:";
            // 
            // label6
            // 
            label6.AutoSize = true;
            label6.BackColor = Color.Transparent;
            label6.Location = new Point(10, 7);
            label6.Margin = new Padding(3, 2, 3, 3);
            label6.Name = "label6";
            label6.Size = new Size(103, 13);
            label6.TabIndex = 21;
            label6.Text = "&Assign Color Range:";
            // 
            // m_firstColor
            // 
            this.m_firstColor.BackColor = Color.Transparent;
            this.m_firstColor.Location = new Point(81, 83);
            this.m_firstColor.Margin = new Padding(1, 2, 3, 3);
            this.m_firstColor.Name = "m_firstColor";
            this.m_firstColor.SelectedColor = Color.FromArgb(255, 255, 255);
            this.m_firstColor.Size = new Size(59, 24);
            this.m_firstColor.TabIndex = 9;
            this.m_firstColor.ColorChanged += new EventHandler(this.m_Intervals_ValueChanged);
            // 
            // m_txtMax
            // 
            this.m_txtMax.Location = new Point(81, 237);
            this.m_txtMax.Margin = new Padding(3, 2, 3, 3);
            this.m_txtMax.Name = "m_txtMax";
            this.m_txtMax.Size = new Size(59, 20);
            this.m_txtMax.TabIndex = 15;
            this.m_txtMax.Text = "0";
            this.m_txtMax.TextChanged += new EventHandler(this.m_txtMax_TextChanged);
            // 
            // m_txtMin
            // 
            this.m_txtMin.Location = new Point(81, 205);
            this.m_txtMin.Margin = new Padding(3, 2, 3, 3);
            this.m_txtMin.Name = "m_txtMin";
            this.m_txtMin.Size = new Size(59, 20);
            this.m_txtMin.TabIndex = 16;
            this.m_txtMin.Text = "0";
            this.m_txtMin.TextChanged += new EventHandler(this.m_txtMin_TextChanged);
            // 
            // m_lastColor
            // 
            this.m_lastColor.BackColor = Color.Transparent;
            this.m_lastColor.Location = new Point(81, 112);
            this.m_lastColor.Margin = new Padding(1, 2, 3, 3);
            this.m_lastColor.Name = "m_lastColor";
            this.m_lastColor.SelectedColor = Color.FromArgb(255, 255, 255);
            this.m_lastColor.Size = new Size(59, 24);
            this.m_lastColor.TabIndex = 18;
            this.m_lastColor.ColorChanged += new EventHandler(this.m_Intervals_ValueChanged);
            // 
            // m_pnlBlender
            // 
            this.m_pnlBlender.Location = new Point(13, 160);
            this.m_pnlBlender.Name = "m_pnlBlender";
            this.m_pnlBlender.Size = new Size(253, 29);
            this.m_pnlBlender.TabIndex = 19;
            this.m_pnlBlender.Paint += new PaintEventHandler(this.m_pnlBlender_Paint);
            // 
            // m_Intervals
            // 
            this.m_Intervals.Location = new Point(115, 52);
            this.m_Intervals.Name = "m_Intervals";
            this.m_Intervals.Size = new Size(54, 20);
            this.m_Intervals.TabIndex = 20;
            this.m_Intervals.ValueChanged += new EventHandler(this.m_Intervals_ValueChanged);
            // 
            // MultiSeriesConditionalAttributesPage
            // 
            this.Controls.Add(label6);
            this.Controls.Add(this.m_Intervals);
            this.Controls.Add(this.m_pnlBlender);
            this.Controls.Add(label5);
            this.Controls.Add(this.m_lastColor);
            this.Controls.Add(this.m_txtMin);
            this.Controls.Add(this.m_txtMax);
            this.Controls.Add(label4);
            this.Controls.Add(label3);
            this.Controls.Add(label2);
            this.Controls.Add(m_lblColor);
            this.Controls.Add(this.m_firstColor);
            this.Controls.Add(m_lblTitle);
            this.Controls.Add(label1);
            this.Name = "MultiSeriesConditionalAttributesPage";
            this.Size = new Size(274, 310);
            ((System.ComponentModel.ISupportInitialize)(this.m_Intervals)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
