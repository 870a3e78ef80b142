/*
 * Lets the user choose a font family, size, style and text color, and keeps the results in
 * m_finalFont and m_finalTextColor. The constructor builds the child controls, then fills the
 * family and size lists. The SelectedFont setter pushes a font into the controls while
 * m_updatesPending is raised, so the change handlers leave m_finalFont alone. Edits to the name,
 * size or style all go through font_Changed, which rebuilds m_finalFont and raises FontChanged;
 * color edits raise ValueChanged. SelectedFont should be set before the user edits anything,
 * because font_Changed compares against m_finalFont.
 */
namespace DravoTec.Wizard
{
	#region Using directives

	using System.Drawing;
	using ComponentModel = System.ComponentModel;
	using System.Windows.Forms;
	using System;
	using System.Runtime.CompilerServices;
	using DravoTec.Designer;

	#endregion

    internal sealed class FontPicker : UserControl
    {
        #region Methods
        public FontPicker()
        {
            // User painting with a transparent back color lets OnPaint draw the shared background
            // brush instead of a solid fill.
            SetStyle(ControlStyles.UserPaint | ControlStyles.SupportsTransparentBackColor | ControlStyles.AllPaintingInWmPaint, true);
			BackColor = Color.Transparent;

            InitializeComponent();
			InitializeFontFamilyList();
            InitializeFontSizeList();

        }

        // populate the font combo with the installed fonts that support regular and bold/italic/underline styles
        private void InitializeFontFamilyList()
        {
            m_selectedFontName.SuspendLayout();
            m_selectedFontName.Items.Clear();

            // A family is kept only if it has both the regular face and the combined bold, italic
            // and underline face, so every style toggle can be applied to it.
            foreach (FontFamily zFamily in FontFamily.Families)
            {
                if (zFamily.IsStyleAvailable(FontStyle.Regular) &&
                    zFamily.IsStyleAvailable(FontStyle.Bold | FontStyle.Italic | FontStyle.Underline))
                    m_selectedFontName.Items.Add(zFamily.Name);
            }

            m_selectedFontName.ResumeLayout();
        }

        private void InitializeFontSizeList()
        {
            m_selectedFontSize.SuspendLayout();
            m_selectedFontSize.Items.Clear();

            // The sizes are added as boxed floats, which is why the SelectedFont setter selects an
            // entry by a float value.
            for (int zI = 0; zI < FONT_SIZES.Length; zI++)
            {   
                m_selectedFontSize.Items.Add(FONT_SIZES[zI]);
            }

            m_selectedFontSize.ResumeLayout();
        }

        public void BindChart(DravoTec.WinForms.Chart chart)
        {
            m_textColorPicker.InitInfo(chart);
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            // Maps the parent's client area into this control's coordinates so the brush lines up
            // with the parent's background.
            Rectangle zRectangle = RectangleToClient(Parent.RectangleToScreen(Parent.ClientRectangle));
			using (Brush zBrush = DravoTec.Designer.ShadowedForm.CreateBackgroundBrush(zRectangle))
			{
				e.Graphics.FillRectangle(zBrush, e.ClipRectangle);
			}
        }

        #endregion Methods

        #region Properties

        public Font SelectedFont
        {
            get
            {
                return m_finalFont;
            }
            set
            {
                // Each assignment below fires SelectedIndexChanged or TextChanged; the flag makes
                // font_Changed return early until the controls match the new font.
                m_updatesPending = true;

                m_finalFont = value;
                m_selectedFontName.SelectedItem = m_finalFont.Name;
				m_selectedFontName.Text = m_finalFont.Name;
                // The size is truncated to whole points before matching the list: 10.5 becomes
                // 10f, selects the "10" entry and shows "10". A size that is not in FONT_SIZES
                // selects nothing, but the text still shows the number.
                m_selectedFontSize.SelectedItem = (float)(int)m_finalFont.Size;
				m_selectedFontSize.Text = ((int)m_finalFont.Size).ToString();
                m_biuSelector.SetFontStyle(m_finalFont.Style);

                m_updatesPending = false;
            }
        }

        public Color SelectedColor
        {
            get
            {
                return m_finalTextColor;
            }
            set
            {
                // The color is stored even when the picker does not exist yet.
                m_finalTextColor = value;

                if (m_textColorPicker != null)
                    m_textColorPicker.LoadColor(m_finalTextColor);
            }
        }

        #endregion

        #region Events
        public event EventHandler ValueChanged
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add { m_valueChangedHandler += value; }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove { m_valueChangedHandler -= value; }
        }


        /// <summary>
        /// The picker's color is copied first so ValueChanged handlers that read SelectedColor see
        /// the new value.
        /// </summary>
        private void m_textColorPicker_ColorChanged(object sender, System.EventArgs e)
        {
            m_finalTextColor = m_textColorPicker.SelectedColor;
            OnValueChanged(e);
        }

        /// <summary>
        /// This event hides Control.FontChanged, so subscribers hear about the chosen font rather
        /// than the control's own Font property.
        /// </summary>
        public new event EventHandler FontChanged
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add {
                m_fontChanged += value;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove {
                m_fontChanged -= value;
            }
        }

        #endregion

        #region Overrides
        protected override void Dispose (bool disposing)
        {
            if (disposing && m_container != null)
                m_container.Dispose();
            base.Dispose(disposing);
        }
        #endregion

        #region Private Methods
        private void InitializeComponent()
        {
            this.m_title = new System.Windows.Forms.Label();
            this.m_lblSize = new System.Windows.Forms.Label();
            this.m_selectedFontName = new System.Windows.Forms.ComboBox();
            this.m_selectedFontSize = new System.Windows.Forms.ComboBox();
            this.m_lblColor = new System.Windows.Forms.Label();
            this.m_biuSelector = new DravoTec.Wizard.FontStyleSelector();
            this.m_textColorPicker = new DravoTec.Wizard.ColorPicker();
            this.SuspendLayout();
            // 
            // m_lblFont
            // 
            this.m_title.AutoSize = true;
            this.m_title.Location = new System.Drawing.Point(0, 3);
            this.m_title.Name = "m_lblFont";
            this.m_title.Size = new System.Drawing.Size(27, 13);
            this.m_title.TabIndex = 0;
            this.m_title.Text = "&Font:";
            // 
            // m_lblSize
            // 
            this.m_lblSize.AutoSize = true;
            this.m_lblSize.Location = new System.Drawing.Point(0, 36);
            this.m_lblSize.Name = "m_lblSize";
            this.m_lblSize.Size = new System.Drawing.Size(26, 13);
            this.m_lblSize.TabIndex = 3;
            this.m_lblSize.Text = "&Size:";
            // 
            // m_selectedFontName
            // 
            this.m_selectedFontName.AutoCompleteMode = AutoCompleteMode.Append;
			this.m_selectedFontName.AutoCompleteSource = AutoCompleteSource.ListItems;
			this.m_selectedFontName.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawFixed;
            this.m_selectedFontName.DropDownHeight = 160;
            this.m_selectedFontName.DropDownWidth = 180;
            this.m_selectedFontName.FormattingEnabled = true;
            this.m_selectedFontName.IntegralHeight = false;
            this.m_selectedFontName.Location = new System.Drawing.Point(45, 1);
            this.m_selectedFontName.Margin = new System.Windows.Forms.Padding(3, 3, 2, 3);
            this.m_selectedFontName.Name = "m_selectedFontName";
            this.m_selectedFontName.Size = new System.Drawing.Size(142, 21);
            this.m_selectedFontName.TabIndex = 1;
            this.m_selectedFontName.DrawItem += new DrawItemEventHandler(this.m_selectedFontName_DrawItem);
            this.m_selectedFontName.SelectedIndexChanged += new System.EventHandler(this.font_Changed);
			this.m_selectedFontName.TextChanged += new System.EventHandler(this.font_Changed);
            // 
            // m_selectedFontSize
            // 
            this.m_selectedFontSize.DropDownHeight = 160;
            this.m_selectedFontSize.FormattingEnabled = true;
            this.m_selectedFontSize.IntegralHeight = false;
            this.m_selectedFontSize.Location = new System.Drawing.Point(45, 33);
            this.m_selectedFontSize.Name = "m_selectedFontSize";
            this.m_selectedFontSize.Size = new System.Drawing.Size(47, 21);
            this.m_selectedFontSize.TabIndex = 4;
            this.m_selectedFontSize.SelectedIndexChanged += new System.EventHandler(this.font_Changed);
			this.m_selectedFontSize.TextChanged += new System.EventHandler(this.font_Changed);
			// 
            // m_lblColor
            // 
            this.m_lblColor.AutoSize = true;
            this.m_lblColor.Location = new System.Drawing.Point(153, 36);
            this.m_lblColor.Margin = new System.Windows.Forms.Padding(3, 3, 0, 3);
            this.m_lblColor.Name = "m_lblColor";
            this.m_lblColor.Size = new System.Drawing.Size(30, 13);
            this.m_lblColor.TabIndex = 5;
            this.m_lblColor.Text = "&Color:";
            // 
            // m_biuSelector
            // 
            this.m_biuSelector.BackColor = System.Drawing.SystemColors.Control;
            this.m_biuSelector.SetFontStyle(System.Drawing.FontStyle.Regular);
            this.m_biuSelector.Location = new System.Drawing.Point(190, 2);
            this.m_biuSelector.Margin = new System.Windows.Forms.Padding(1, 3, 3, 1);
            this.m_biuSelector.Name = "m_biuSelector";
            this.m_biuSelector.Size = new System.Drawing.Size(58, 20);
            this.m_biuSelector.TabIndex = 2;
            this.m_biuSelector.AddFontStyleChanged(new System.EventHandler(this.font_Changed));
            // 
            // m_textColorPicker
            // 
            this.m_textColorPicker.BackColor = System.Drawing.Color.Transparent;
            this.m_textColorPicker.Location = new System.Drawing.Point(189, 33);
            this.m_textColorPicker.Margin = new System.Windows.Forms.Padding(1, 2, 3, 3);
            this.m_textColorPicker.Name = "m_textColorPicker";
            this.m_textColorPicker.SelectedColor = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(255)))), ((int)(((byte)(255)))));
            this.m_textColorPicker.Size = new System.Drawing.Size(59, 24);
            this.m_textColorPicker.TabIndex = 6;
            this.m_textColorPicker.ColorChanged += new System.EventHandler(this.m_textColorPicker_ColorChanged);
            // 
            // FontPicker
            // 
            this.Controls.Add(this.m_biuSelector);
            this.Controls.Add(this.m_lblColor);
            this.Controls.Add( this.m_textColorPicker);
            this.Controls.Add(this.m_selectedFontSize);
            this.Controls.Add(this.m_selectedFontName);
            this.Controls.Add(this.m_lblSize);
            this.Controls.Add(this.m_title);
            this.Name = "FontPicker";
            this.Size = new System.Drawing.Size(252, 56);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        /// <summary>
        /// These are the sizes offered in the size list; typed sizes outside the list are still
        /// accepted by font_Changed.
        /// </summary>
        private static float[] FONT_SIZES = new float[] {8f, 9f, 10f, 11f, 12f, 14f, 16f, 18f, 20f, 22f, 24f, 26f, 28f, 36f, 48f, 72f};
		/// <summary>
		/// This is the shared handler for the name list, the size list and the style selector.
		/// </summary>
		private void font_Changed(object sender, System.EventArgs e)
		{
			if (m_updatesPending)
				return;

			float zSize = 0f;

			// Text such as "abc" or "0" falls back to the current size, while "12.5" gives 12.5.
			if (!float.TryParse(m_selectedFontSize.Text, out zSize) || zSize <= 0f)
				zSize = m_finalFont.Size;

			string zName = m_selectedFontName.Text;
			// A new Font is created only when the name, size or style differ, but FontChanged is
			// raised either way.
			if (m_finalFont.Name != zName || m_finalFont.Size != zSize || m_finalFont.Style != m_biuSelector.GetFontStyle())
				m_finalFont = new Font(zName, zSize, m_biuSelector.GetFontStyle());

			OnFontChanged(e);
		}

		private void m_selectedFontName_DrawItem(object sender, DrawItemEventArgs e)
		{
			e.DrawBackground();
			if (e.Index < 0)
				return;

			// Each entry is drawn in its own family at this control's font size, so the list
			// previews each face.
			string zText = m_selectedFontName.Items[e.Index].ToString();
			using (Font zFont = new Font(zText, this.Font.Size))
				using (Brush zForeBrush = new SolidBrush(e.ForeColor))
					using  (StringFormat zStringFormat = new  StringFormat(StringFormatFlags.NoWrap))
					{
						// Text is centered vertically, and NoWrap keeps long names on one line.
						zStringFormat.LineAlignment = StringAlignment.Center;
						e.Graphics.DrawString(zText, zFont, zForeBrush, e.Bounds, zStringFormat);
						zStringFormat.Dispose();
						zForeBrush.Dispose();
					}
			e.DrawFocusRectangle();
		}

        #endregion Private methods


        #region Fields

        private Font m_finalFont;
        private Color m_finalTextColor;
        private EventHandler m_valueChangedHandler;
        private EventHandler m_fontChanged;

		/// <summary>
		/// True only while the SelectedFont setter is updating the controls.
		/// </summary>
		private bool m_updatesPending = false;

        private ComponentModel.IContainer m_container = null;
        private Label m_title;
        private Label m_lblSize;
        private ComboBox m_selectedFontName;
        private ComboBox m_selectedFontSize;
        private Label m_lblColor;
        private FontStyleSelector m_biuSelector;
        private ColorPicker m_textColorPicker;

        #endregion Fields
		
		#region Protected methods
		
		internal void OnValueChanged(System.EventArgs e)
		{
			if (m_valueChangedHandler != null)
				m_valueChangedHandler(this, e);
		}

		/// <summary>
		/// This method hides Control.OnFontChanged and raises only the custom FontChanged event.
		/// </summary>
		internal new void OnFontChanged(System.EventArgs e)
		{
			if (m_fontChanged != null)
				m_fontChanged(this, e);
		}
		
		#endregion Protected methods
	}
}
