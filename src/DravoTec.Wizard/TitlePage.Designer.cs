namespace DravoTec.Wizard
{
    partial class TitlePage
    {
        private void InitializeComponent()
        {
            this.m_titleText = new System.Windows.Forms.TextBox();
            this.m_chooseTitle = new System.Windows.Forms.ComboBox();
            this.m_alignment = new System.Windows.Forms.Label();
            this.m_fontPicker = new FontPicker();
            this.m_dockSelector = new DockedSelector();
            System.Windows.Forms.Label label1 = new System.Windows.Forms.Label();
            System.Windows.Forms.Label label3 = new System.Windows.Forms.Label();
            System.Windows.Forms.Label label2 = new System.Windows.Forms.Label();
            System.Windows.Forms.Label label6 = new System.Windows.Forms.Label();
            System.Windows.Forms.Label separator1 = new System.Windows.Forms.Label();
            System.Windows.Forms.Label separator2 = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // label1
            // 
            label1.AutoSize = true;
            label1.BackColor = System.Drawing.Color.Transparent;
            label1.Location = new System.Drawing.Point(14, 65);
            label1.Name = "label1";
            label1.Size = new System.Drawing.Size(29, 14);
            label1.TabIndex = 4;
            label1.Text = "&Text:";
            // 
            // label3
            // 
            label3.AutoSize = true;
            label3.BackColor = System.Drawing.Color.Transparent;
            label3.Location = new System.Drawing.Point(7, 9);
            label3.Margin = new System.Windows.Forms.Padding(3, 3, 3, 1);
            label3.Name = "label3";
            label3.Size = new System.Drawing.Size(81, 14);
            label3.TabIndex = 0;
            label3.Text = "&Configure Title:";
            // 
            // label2
            // 
            label2.AutoSize = true;
            label2.BackColor = System.Drawing.Color.Transparent;
            label2.Location = new System.Drawing.Point(7, 40);
            label2.Margin = new System.Windows.Forms.Padding(3, 3, 3, 1);
            label2.Name = "label2";
            label2.Size = new System.Drawing.Size(48, 14);
            label2.TabIndex = 3;
            label2.Text = "Settings:";
            // 
            // label6
            // 
            label6.AutoSize = true;
            label6.BackColor = System.Drawing.Color.Transparent;
            label6.Location = new System.Drawing.Point(7, 165);
            label6.Name = "label6";
            label6.Size = new System.Drawing.Size(58, 14);
            label6.TabIndex = 8;
            label6.Text = "&Alignment:";
            // 
            // separator1
            // 
            separator1.BackColor = System.Drawing.SystemColors.ControlDark;
            separator1.Location = new System.Drawing.Point(4, 32);
            separator1.Margin = new System.Windows.Forms.Padding(3, 1, 3, 2);
            separator1.Name = "separator1";
            separator1.Size = new System.Drawing.Size(266, 1);
            separator1.TabIndex = 2;
            // 
            // separator2
            // 
            separator2.BackColor = System.Drawing.SystemColors.ControlDark;
            separator2.Location = new System.Drawing.Point(4, 157);
            separator2.Name = "separator2";
            separator2.Size = new System.Drawing.Size(266, 1);
            separator2.TabIndex = 7;
            // 
            // m_titleText
            // 
            this.m_titleText.Location = new System.Drawing.Point(59, 62);
            this.m_titleText.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.m_titleText.Name = "m_titleText";
            this.m_titleText.Size = new System.Drawing.Size(203, 20);
            this.m_titleText.TabIndex = 5;
            this.m_titleText.TextChanged += new System.EventHandler(this.m_titleText_TextChanged);
            // 
            // m_chooseTitle
            // 
            this.m_chooseTitle.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.m_chooseTitle.FormattingEnabled = true;
            this.m_chooseTitle.Location = new System.Drawing.Point(95, 5);
            this.m_chooseTitle.Margin = new System.Windows.Forms.Padding(3, 3, 3, 0);
            this.m_chooseTitle.Name = "m_chooseTitle";
            this.m_chooseTitle.Size = new System.Drawing.Size(167, 21);
            this.m_chooseTitle.TabIndex = 1;
            this.m_chooseTitle.SelectedIndexChanged += new System.EventHandler(this.m_chooseTitle_SelectedIndexChanged);
            // 
            // m_alignment
            // 
            this.m_alignment.AutoSize = true;
            this.m_alignment.BackColor = System.Drawing.Color.Transparent;
            this.m_alignment.Location = new System.Drawing.Point(72, 165);
            this.m_alignment.Name = "m_alignment";
            this.m_alignment.Size = new System.Drawing.Size(53, 14);
            this.m_alignment.TabIndex = 9;
            this.m_alignment.Text = "alignment";
            // 
            // m_fontPicker
            // 
            this.m_fontPicker.BackColor = System.Drawing.Color.Transparent;
            this.m_fontPicker.Location = new System.Drawing.Point(14, 92);
            this.m_fontPicker.Margin = new System.Windows.Forms.Padding(3, 2, 3, 3);
            this.m_fontPicker.Name = "m_fontPicker";
            this.m_fontPicker.Size = new System.Drawing.Size(254, 60);
            this.m_fontPicker.TabIndex = 6;
            this.m_fontPicker.ValueChanged += new System.EventHandler(this.m_fontPicker_TextColorChanged);
            this.m_fontPicker.FontChanged += new System.EventHandler(this.m_fontPicker_FontChanged);
            // 
            // m_dockSelector
            // 
            this.m_dockSelector.Location = new System.Drawing.Point(192, 165);
            this.m_dockSelector.Name = "m_dockSelector";
            this.m_dockSelector.Partitions = 3;
            this.m_dockSelector.Size = new System.Drawing.Size(70, 70);
            this.m_dockSelector.TabIndex = 10;
            this.m_dockSelector.VisibleAnchors = System.Windows.Forms.AnchorStyles.None;
            this.m_dockSelector.SelectionChanged += new System.EventHandler(this.m_dockSelector_SelectionChanged);
            // 
            // TitlePage
            // 
            this.Controls.Add(this.m_fontPicker);
            this.Controls.Add(this.m_dockSelector);
            this.Controls.Add(label1);
            this.Controls.Add(this.m_alignment);
            this.Controls.Add(label6);
            this.Controls.Add(label2);
            this.Controls.Add(label3);
            this.Controls.Add(this.m_chooseTitle);
            this.Controls.Add(separator2);
            this.Controls.Add(separator1);
            this.Controls.Add(this.m_titleText);
            this.Location = new System.Drawing.Point(13, 28);
            this.Name = "TitlePage";
            this.Size = new System.Drawing.Size(274, 310);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.Windows.Forms.TextBox m_titleText;
        private System.Windows.Forms.ComboBox m_chooseTitle;
        private FontPicker m_fontPicker;
        private DockedSelector m_dockSelector;
        private System.Windows.Forms.Label m_alignment;
    }
}
