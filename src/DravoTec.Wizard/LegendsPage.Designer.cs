namespace DravoTec.Wizard
{
    partial class LegendsPage
    {
        private void InitializeComponent()
        {
            this.m_radioSpread = new System.Windows.Forms.RadioButton();
            this.m_radioCenter = new System.Windows.Forms.RadioButton();
            this.m_radioFar = new System.Windows.Forms.RadioButton();
            this.m_radioNear = new System.Windows.Forms.RadioButton();
            this.m_checkShowLegendBox = new System.Windows.Forms.CheckBox();
            this.m_labelPosition = new System.Windows.Forms.Label();
            this.m_position = new System.Windows.Forms.Label();
            this.m_labelAlignment = new System.Windows.Forms.Label();
            this.m_labelBorder = new System.Windows.Forms.Label();
            this.m_dockSelector = new DockedSelector();
            this.m_listBorderStyle = new IconListBox();
            System.Windows.Forms.Label separator3 = new System.Windows.Forms.Label();
            System.Windows.Forms.Label separator2 = new System.Windows.Forms.Label();
            System.Windows.Forms.Label separator1 = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // separator3
            // 
            separator3.BackColor = System.Drawing.SystemColors.ControlDark;
            separator3.Location = new System.Drawing.Point(4, 201);
            separator3.Name = "separator3";
            separator3.Size = new System.Drawing.Size(266, 1);
            separator3.TabIndex = 11;
            // 
            // separator2
            // 
            separator2.BackColor = System.Drawing.SystemColors.ControlDark;
            separator2.Location = new System.Drawing.Point(5, 126);
            separator2.Name = "separator2";
            separator2.Size = new System.Drawing.Size(266, 1);
            separator2.TabIndex = 5;
            // 
            // separator1
            // 
            separator1.BackColor = System.Drawing.SystemColors.ControlDark;
            separator1.Location = new System.Drawing.Point(4, 32);
            separator1.Name = "separator1";
            separator1.Size = new System.Drawing.Size(266, 1);
            separator1.TabIndex = 1;
            // 
            // m_radioSpread
            // 
            this.m_radioSpread.AutoSize = true;
            this.m_radioSpread.BackColor = System.Drawing.Color.Transparent;
            this.m_radioSpread.Location = new System.Drawing.Point(138, 174);
            this.m_radioSpread.Margin = new System.Windows.Forms.Padding(3, 1, 3, 3);
            this.m_radioSpread.Name = "m_radioSpread";
            this.m_radioSpread.Size = new System.Drawing.Size(55, 17);
            this.m_radioSpread.TabIndex = 10;
            this.m_radioSpread.Text = "S&pread";
            this.m_radioSpread.CheckedChanged += new System.EventHandler(this.m_RadioPositionChanged);
            // 
            // m_radioCenter
            // 
            this.m_radioCenter.AutoSize = true;
            this.m_radioCenter.BackColor = System.Drawing.Color.Transparent;
            this.m_radioCenter.Location = new System.Drawing.Point(138, 153);
            this.m_radioCenter.Name = "m_radioCenter";
            this.m_radioCenter.Size = new System.Drawing.Size(52, 17);
            this.m_radioCenter.TabIndex = 8;
            this.m_radioCenter.Text = "&Center";
            this.m_radioCenter.CheckedChanged += new System.EventHandler(this.m_RadioPositionChanged);
            // 
            // m_radioFar
            // 
            this.m_radioFar.AutoSize = true;
            this.m_radioFar.BackColor = System.Drawing.Color.Transparent;
            this.m_radioFar.Location = new System.Drawing.Point(28, 176);
            this.m_radioFar.Name = "m_radioFar";
            this.m_radioFar.Size = new System.Drawing.Size(36, 17);
            this.m_radioFar.TabIndex = 9;
            this.m_radioFar.Text = "&Far";
            this.m_radioFar.CheckedChanged += new System.EventHandler(this.m_RadioPositionChanged);
            // 
            // m_radioNear
            // 
            this.m_radioNear.AutoSize = true;
            this.m_radioNear.BackColor = System.Drawing.Color.Transparent;
            this.m_radioNear.Location = new System.Drawing.Point(28, 153);
            this.m_radioNear.Name = "m_radioNear";
            this.m_radioNear.Size = new System.Drawing.Size(44, 17);
            this.m_radioNear.TabIndex = 7;
            this.m_radioNear.Text = "&Near";
            this.m_radioNear.CheckedChanged += new System.EventHandler(this.m_RadioPositionChanged);
            // 
            // m_checkShowLegendBox
            // 
            this.m_checkShowLegendBox.AutoSize = true;
            this.m_checkShowLegendBox.BackColor = System.Drawing.Color.Transparent;
            this.m_checkShowLegendBox.Location = new System.Drawing.Point(7, 9);
            this.m_checkShowLegendBox.Name = "m_checkShowLegendBox";
            this.m_checkShowLegendBox.Size = new System.Drawing.Size(109, 17);
            this.m_checkShowLegendBox.TabIndex = 0;
            this.m_checkShowLegendBox.Text = "&Show Legend Box";
            this.m_checkShowLegendBox.CheckedChanged += new System.EventHandler(this.m_checkShowLegendBox_CheckedChanged);
            // 
            // m_labelPosition
            // 
            this.m_labelPosition.AutoSize = true;
            this.m_labelPosition.BackColor = System.Drawing.Color.Transparent;
            this.m_labelPosition.Location = new System.Drawing.Point(7, 40);
            this.m_labelPosition.Name = "m_labelPosition";
            this.m_labelPosition.Size = new System.Drawing.Size(48, 14);
            this.m_labelPosition.TabIndex = 2;
            this.m_labelPosition.Text = "&Position:";
            // 
            // m_position
            // 
            this.m_position.AutoSize = true;
            this.m_position.BackColor = System.Drawing.Color.Transparent;
            this.m_position.Location = new System.Drawing.Point(62, 40);
            this.m_position.Name = "m_position";
            this.m_position.Size = new System.Drawing.Size(43, 14);
            this.m_position.TabIndex = 3;
            this.m_position.Text = "position";
            // 
            // m_labelAlignment
            // 
            this.m_labelAlignment.AutoSize = true;
            this.m_labelAlignment.BackColor = System.Drawing.Color.Transparent;
            this.m_labelAlignment.Location = new System.Drawing.Point(7, 134);
            this.m_labelAlignment.Name = "m_labelAlignment";
            this.m_labelAlignment.Size = new System.Drawing.Size(55, 14);
            this.m_labelAlignment.TabIndex = 6;
            this.m_labelAlignment.Text = "&Alignment";
            // 
            // m_labelBorder
            // 
            this.m_labelBorder.AutoSize = true;
            this.m_labelBorder.BackColor = System.Drawing.Color.Transparent;
            this.m_labelBorder.Location = new System.Drawing.Point(7, 209);
            this.m_labelBorder.Name = "m_labelBorder";
            this.m_labelBorder.Size = new System.Drawing.Size(41, 14);
            this.m_labelBorder.TabIndex = 12;
            this.m_labelBorder.Text = "&Border:";
            // 
            // m_dockSelector
            // 
            this.m_dockSelector.Location = new System.Drawing.Point(192, 46);
            this.m_dockSelector.Name = "m_dockSelector";
            this.m_dockSelector.Partitions = 1;
            this.m_dockSelector.Size = new System.Drawing.Size(70, 70);
            this.m_dockSelector.TabIndex = 4;
            this.m_dockSelector.VisibleAnchors = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            this.m_dockSelector.SelectionChanged += new System.EventHandler(this.m_dockSelector_SelectionChanged);
            // 
            // m_listBorderStyle
            // 
            this.m_listBorderStyle.BackColor = System.Drawing.SystemColors.Control;
            this.m_listBorderStyle.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.m_listBorderStyle.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawFixed;
            this.m_listBorderStyle.FormattingEnabled = true;
            this.m_listBorderStyle.Location = new System.Drawing.Point(21, 230);
            this.m_listBorderStyle.MultiColumn = true;
            this.m_listBorderStyle.Name = "m_listBorderStyle";
            this.m_listBorderStyle.Size = new System.Drawing.Size(240, 23);
            this.m_listBorderStyle.TabIndex = 13;
            this.m_listBorderStyle.SelectedIndexChanged += new System.EventHandler(this.m_listBorderStyle_SelectedIndexChanged);
            // 
            // LegendsPage
            // 
            this.Controls.Add(this.m_dockSelector);
            this.Controls.Add(this.m_listBorderStyle);
            this.Controls.Add(this.m_labelBorder);
            this.Controls.Add(this.m_labelAlignment);
            this.Controls.Add(this.m_position);
            this.Controls.Add(this.m_labelPosition);
            this.Controls.Add(separator3);
            this.Controls.Add(separator2);
            this.Controls.Add(separator1);
            this.Controls.Add(this.m_checkShowLegendBox);
            this.Controls.Add(this.m_radioSpread);
            this.Controls.Add(this.m_radioCenter);
            this.Controls.Add(this.m_radioFar);
            this.Controls.Add(this.m_radioNear);
            this.Name = "LegendsPage";
            this.Size = new System.Drawing.Size(274, 310);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.Windows.Forms.RadioButton m_radioNear;
        private System.Windows.Forms.RadioButton m_radioFar;
        private System.Windows.Forms.RadioButton m_radioCenter;
        private System.Windows.Forms.RadioButton m_radioSpread;
        private System.Windows.Forms.CheckBox m_checkShowLegendBox;
        private System.Windows.Forms.Label m_labelPosition;
        private System.Windows.Forms.Label m_position;
        private System.Windows.Forms.Label m_labelAlignment;
        private DockedSelector m_dockSelector;
        private IconListBox m_listBorderStyle;
        private System.Windows.Forms.Label m_labelBorder;
    }
}
