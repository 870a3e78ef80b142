/*
 * Provides the wizard page where a WSDL path and one of its methods are chosen and the method's
 * arguments are entered, producing a WebServiceSource for the gadget selection. The control keeps
 * a working WebServiceSource that loads the method list into the combo box and looks up the chosen
 * method. For each parameter it creates a label and an input, then lays them out in columns inside
 * the Parameters group. The populated flag ties these steps together: any WSDL edit clears it,
 * loading methods sets it, and Finish stays off until it is set and a method is named. GetNext
 * converts the inputs' text to the parameter types and also stores the WSDL under the key
 * WebServiceWSDL, the same key the constructor reads as the default for a new source.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using ValnoVo.Data;
using System.Reflection;
using System.Collections.Generic;

namespace ValnoVo.Configuration.Data 
{
	internal class WebServiceSourceControl : UserControl 
	{
		/// <summary>
		/// paramTop is the first row's top inside the group, and paramSpacing is the gap added
		/// between rows, in pixels.
		/// </summary>
		const int paramTop = 18, paramHeight = 6, paramSpacing = 5;

		#region Controls

		System.ComponentModel.IContainer components = null;
		Label label1;
		TextBox m_textWSDL;
		Button m_btnBrowse;
		Label label2;
		ComboBox m_comboMethod;
		GroupBox m_groupParams;
		Label m_labelPageParams;
		HScrollBar m_scrollParams;

		#endregion
		#region Variables

		IPropertySheet propertySheet = null;
		/// <summary>
		/// True once the method list has been loaded for the current WSDL text; cleared on every
		/// WSDL edit and on a failed load.
		/// </summary>
		bool populated = false;
		/// <summary>
		/// Working source used to load methods, look up the chosen method and create inputs;
		/// BuildSource returns a new one.
		/// </summary>
		WebServiceSource webServiceSource;

		/// <summary>
		/// Set by RepaginateParams: paramsPerPage is rows per column, visParams is the number of
		/// columns that fit, and paramPages is the total number of columns.
		/// </summary>
		int paramsPerPage, visParams, paramPages;
		/// <summary>
		/// Parallel arrays with one entry per parameter of the shown method, rebuilt together by
		/// ShowParameters; paramMinSizes holds measured label text widths.
		/// </summary>
		Control[] labels;
		Control[] inputs;
		Type[] paramTypes;
		int[] paramMinSizes;

		#endregion

		#region Initialization

		public WebServiceSourceControl() {
			InitializeComponent();
			webServiceSource = new WebServiceSource();
		}

		public WebServiceSourceControl(IPropertySheet ps): this() {
			propertySheet = ps;
			// Sets the method list's state for an empty WSDL; a WSDL set below does it through
			// TextChanged, before its methods are loaded, so Finish follows the saved method.
			RecalcControlsState(null, EventArgs.Empty);
			GadgetSelection data = (GadgetSelection)propertySheet.ReturnValue;

			WebServiceSource wss = data.DataSource as WebServiceSource;
			if(wss == null) {
				// A new source starts from the saved WebServiceWSDL setting, or from empty.
				m_textWSDL.Text = AppHelpers.ReadUserSetting("WebServiceWSDL", "", "DataSettings");
			}
			else {
				m_textWSDL.Text = wss.Wsdl;
				// Methods are loaded before Text is set so the saved name can be matched in the
				// list; ShowParameters then creates the inputs that the saved values fill.
				PopulateMethodsList();
				m_comboMethod.Text = wss.Method;
				ShowParameters();

				// Values are matched to inputs by position. A text box takes the value's string; a
				// combo box selects the first item whose text matches, ignoring case, and keeps
				// its selection if none does.
				object[] parameters = wss.Parameters;
				for( int i = 0; i < parameters.Length; i++ ) {
					string str = parameters[i].ToString();
					Control input = inputs[i];
					TextBox tb = input as TextBox;
					if( tb != null ) {
						tb.Text = str;
					}
					else {
						ComboBox combo = input as ComboBox;
						ComboBox.ObjectCollection items = combo.Items;
						for( int j = 0; j < items.Count; j++ ) {
							if( String.Compare(items[j].ToString(), str, true) == 0 ) {
								combo.SelectedIndex = j;
								break;
							}
						}
					}
				}
			}
		}

		#endregion
		#region Properties

		/// <summary>
		/// Converts each input's text to its parameter's type by index, so it needs inputs and
		/// paramTypes from the same ShowParameters call.
		/// </summary>
		internal WebServiceSource BuildSource() {
			WebServiceSource ws = new WebServiceSource();
			ws.Wsdl = m_textWSDL.Text;
			ws.Method = m_comboMethod.Text;

			object[] objs = new object[inputs.Length];
			for( int i = 0; i < inputs.Length; i++ ) {
				objs[i] = WebServiceSource.ConvertArgument( inputs[i].Text, paramTypes[i] );
			}
			ws.Parameters = objs;
			return ws;
		}

		internal Control FocusControl {
			get {
				return m_textWSDL;
			}
		}

		#endregion
		#region Events Handlers

		void m_btnBrowse_Click(object sender, EventArgs e) {
			OpenFileDialog ofd = new OpenFileDialog();
			ofd.Filter = "WSDL Files|*.wsdl|All Files|*.*";
			if( ofd.ShowDialog() == DialogResult.OK ) {
				m_textWSDL.Text = ofd.FileName;
			}
		}

		/// <summary>
		/// Loads the list the first time it is opened for the current WSDL.
		/// </summary>
		void m_comboMethod_DropDown(object sender, EventArgs e) {
			if( populated ) {
				return;
			}
			PopulateMethodsList();
		}

		void PopulateMethodsList() {
			// With an empty WSDL there is nothing to load, and populated keeps its value.
			if( String.IsNullOrEmpty(m_textWSDL.Text) ){
				return;
			}

			webServiceSource.Wsdl = m_textWSDL.Text;
			// Set first: filling the list selects the method again, which must not load it anew.
			populated = true;
			try {
				webServiceSource.PopulateMethods(m_comboMethod);
			} catch (Exception ex) {
				populated = false;
				MessageBox.Show(ex.Message, "ValnoVo Creator", MessageBoxButtons.OK, MessageBoxIcon.Error);
				return;
			}
		}

		/// <summary>
		/// If the list was not loaded for the current WSDL, it is loaded and the first method
		/// selected before the parameters are rebuilt and Finish is re-checked.
		/// </summary>
		void m_comboMethod_SelectedIndexChanged(object sender, EventArgs e) {
			if( !populated ) {
				PopulateMethodsList();
				m_comboMethod.SelectedIndex = 0;
			}
			ShowParameters();
			RecalcControlsState();
		}

		/// <summary>
		/// Lays parameter rows out top-down in columns, starting a new column when the next row
		/// would pass the scroll bar's top minus one row height. A first pass records each column's
		/// width as its widest label text, with a minimum of 80. A second pass places each label,
		/// then a 100-pixel input after it. Each new column begins its label width plus 120 pixels
		/// to the right of the last one. A column whose left edge plus 180 exceeds the group's
		/// width, and every column after it, is hidden.
		/// </summary>
		private void RepaginateParams() {
			visParams = 1;
			paramPages = 1;

			if( labels.Length > 0 ) {
				int left = 6;
				int top = paramTop;
				int labelHeight;
				{
					// A throwaway text box gives the default input height, which serves as the row
					// height.
					TextBox tb1 = new TextBox();
					labelHeight = tb1.Height;
					tb1.Dispose();
				}
				int bottomPageMarker = m_scrollParams.Top - labelHeight;

				int paramCount = 0;
				paramsPerPage = 0;

				bool visible = true;
				int labelOffset = 2;
				int[] widths = new int[10];
				int maxWidth = 80;
				for( int i = 0, w = 0; i < paramMinSizes.Length; ) {
					maxWidth = Math.Max(maxWidth, paramMinSizes[i] );
					top += (labelHeight + paramSpacing);

					++i;
					// A column closes when the row just counted pushes top past the marker, or
					// when the parameters run out. For example, with row height 20, spacing 5, top
					// 18 and marker 150, top reaches 168 after the 6th parameter; the second pass
					// then places rows at 18, 43, …, 143, which is 6 per column.
					if( top > bottomPageMarker || i >= paramMinSizes.Length ) {
						widths[w++] = maxWidth;
						maxWidth = 80;
						top = paramTop;
					}
				}
				top = paramTop;
				maxWidth = widths[0];
				int j = 0, maxWidthIndex = 0;
				while( true ) {
					Control label = labels[j];
					Control input = inputs[j];

					label.Left = left;
					// labelOffset shifts the label down 2 pixels to line its text up with the taller
					// input.
					label.Top = top + labelOffset;
					label.Width = maxWidth;
					label.Visible = visible;

					input.Left = left + maxWidth;
					input.Top = top;
					input.Width = 100;
					input.Visible = visible;

					++j;
					if( j >= labels.Length ) {
						break;
					}
					top += (labelHeight + paramSpacing);
					if( top > bottomPageMarker ) {
						left += (maxWidth) + 120;
						top = paramTop;
						maxWidth = widths[++maxWidthIndex];
						// paramsPerPage comes from the first column; paramCount here is one less
						// than the rows placed in that column.
						if( paramsPerPage == 0 ) {
							paramsPerPage = paramCount + 1;
						}
						paramCount = 0;

						if( left + 180 > m_groupParams.Width ) {
							visible = false;
						}
						if( visible ) {
							++visParams;
						}
						++paramPages;
					}
					++paramCount;
				}
			}

			// With every column visible, or with no parameters (both counts stay 1), the pager
			// stays hidden.
			bool needsPager = !(paramPages == visParams);
			m_labelPageParams.Visible = needsPager;
			m_scrollParams.Visible = needsPager;
			if( needsPager ) {
				int current = 1;
				// Example: 3 visible columns of 4 rows each give "1-12 out of N".
				m_labelPageParams.Text = string.Format("{0}-{1} out of {2}", current, current + visParams * paramsPerPage - 1, labels.Length);
				// The scroll range is the number of columns that do not fit.
				m_scrollParams.Maximum = paramPages - visParams;
			}

		}

		/// <summary>
		/// Removes each control from the group and disposes it, so nothing of the previous method
		/// remains.
		/// </summary>
		void RemoveControls(Control[]controls) {
			Control.ControlCollection ccParams = m_groupParams.Controls;
			foreach( Control c in controls ) {
				ccParams.Remove(c);
				c.Dispose();
			}
		}

		/// <summary>
		/// Rebuilds labels and inputs for the method named in the combo box. If no method is found,
		/// the old controls are only removed.
		/// </summary>
		private void ShowParameters() {
			webServiceSource.Method = m_comboMethod.Text;
			object para;
			MethodInfo mi = webServiceSource.GetMethodInfo(out para);

			m_groupParams.SuspendLayout();
			if( labels != null ) {
				RemoveControls(labels);
			}
			if( inputs != null ) {
				RemoveControls(inputs);
			}

			if( mi != null ) {
				ParameterInfo[] pis = mi.GetParameters();
				labels = new Control[pis.Length];
				inputs = new Control[pis.Length];
				paramTypes = new Type[pis.Length];
				paramMinSizes = new int[pis.Length];

				Graphics g = this.CreateGraphics();
				for( int i = 0; i < pis.Length; i++ ) {
					ParameterInfo pi = pis[i];

					Label lbl = new Label();
					lbl.Text = pi.Name;
					// The measured text width sets the column widths in RepaginateParams.
					int width = (int)g.MeasureString(pi.Name, lbl.Font).Width;
					lbl.AutoSize = false;
					// Kept hidden until RepaginateParams decides which columns fit.
					lbl.Visible = false;
					m_groupParams.Controls.Add(lbl);
					Control input = webServiceSource.AddInput(pi, false);
					input.Visible = false;
					m_groupParams.Controls.Add(input);

					labels[i] = lbl;
					inputs[i] = input;
					paramTypes[i] = pi.ParameterType;
					paramMinSizes[i] = width;
				}
				g.Dispose();
				RepaginateParams();
			}
			m_groupParams.ResumeLayout();
		}

		#endregion

		#region Enable/Disable Controls

		/// <summary>
		/// Enables the method list, marks the methods as not loaded and recalculates the status of the Finish button.
		/// </summary>
		private void RecalcControlsState(object sender, EventArgs e) {
			m_comboMethod.Enabled = !String.IsNullOrEmpty(m_textWSDL.Text);
			// A WSDL edit means the listed methods may no longer match, so they must be loaded
			// again before Finish turns on.
			populated = false;
			RecalcControlsState();
		}

		/// <summary>
		/// Checks whether the methods are loaded and a method is selected.
		/// </summary>
		/// <returns>true if a method is selected and the Finish button should be enabled.</returns>
		internal bool IsComplete() {
			if( !populated ) {
				return false;
			}
			if( String.IsNullOrEmpty(m_comboMethod.Text) ) {
				return false;
			}
			return true;
		}

		/// <summary>
		/// Recalculates the status of the Finish button and calls the PS.
		/// </summary>
		private void RecalcControlsState() {
			if(propertySheet != null) {
				propertySheet.EnableButton(PSWIZB.PSWIZB_FINISH, IsComplete());
			}
		}

		#endregion

		#region Component Designer generated code

		protected override void Dispose(bool disposing) {
			if( disposing && components != null ) {
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		void InitializeComponent() {
			this.label1 = new Label();
			this.m_textWSDL = new TextBox();
			this.m_btnBrowse = new Button();
			this.label2 = new Label();
			this.m_comboMethod = new ComboBox();
			this.m_groupParams = new GroupBox();
			this.m_labelPageParams = new Label();
			this.m_scrollParams = new HScrollBar();
			this.m_groupParams.SuspendLayout();
			this.SuspendLayout();
			//
			// label1
			//
			this.label1.AutoSize = true;
			this.label1.Location = new Point(3, 10);
			this.label1.Name = "label1";
			this.label1.Size = new Size(104, 13);
			this.label1.TabIndex = 0;
			this.label1.Text = "Web Service WSDL";
			//
			// m_textWSDL
			//
			this.m_textWSDL.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
			this.m_textWSDL.Location = new Point(7, 26);
			this.m_textWSDL.Name = "m_textWSDL";
			this.m_textWSDL.Size = new Size(409, 20);
			this.m_textWSDL.TabIndex = 1;
			this.m_textWSDL.TextChanged += new EventHandler(this.RecalcControlsState);
			//
			// m_btnBrowse
			//
			this.m_btnBrowse.Anchor = AnchorStyles.Top | AnchorStyles.Right;
			this.m_btnBrowse.Location = new Point(422, 24);
			this.m_btnBrowse.Name = "m_btnBrowse";
			this.m_btnBrowse.Size = new Size(75, 23);
			this.m_btnBrowse.TabIndex = 2;
			this.m_btnBrowse.Text = "Browse";
			this.m_btnBrowse.UseVisualStyleBackColor = true;
			this.m_btnBrowse.Click += new EventHandler(this.m_btnBrowse_Click);
			//
			// label2
			//
			this.label2.AutoSize = true;
			this.label2.Location = new Point(4, 56);
			this.label2.Name = "label2";
			this.label2.Size = new Size(93, 13);
			this.label2.TabIndex = 3;
			this.label2.Text = "Method to invoke:";
			//
			// m_comboMethod
			//
			this.m_comboMethod.DropDownStyle = ComboBoxStyle.DropDownList;
			this.m_comboMethod.FormattingEnabled = true;
			this.m_comboMethod.Location = new Point(6, 72);
			this.m_comboMethod.Name = "m_comboMethod";
			this.m_comboMethod.Size = new Size(251, 21);
			this.m_comboMethod.TabIndex = 4;
			this.m_comboMethod.SelectedIndexChanged += new EventHandler(this.m_comboMethod_SelectedIndexChanged);
			this.m_comboMethod.DropDown += new EventHandler(this.m_comboMethod_DropDown);
			//
			// m_groupParams
			//
			this.m_groupParams.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			this.m_groupParams.Controls.Add(this.m_labelPageParams);
			this.m_groupParams.Controls.Add(this.m_scrollParams);
			this.m_groupParams.Location = new Point(7, 110);
			this.m_groupParams.Name = "m_groupParams";
			this.m_groupParams.Size = new Size(490, 187);
			this.m_groupParams.TabIndex = 5;
			this.m_groupParams.TabStop = false;
			this.m_groupParams.Text = "Parameters";
			//
			// m_labelPageParams
			//
			this.m_labelPageParams.AutoSize = true;
			this.m_labelPageParams.Location = new Point(6, 167);
			this.m_labelPageParams.Name = "m_labelPageParams";
			this.m_labelPageParams.Size = new Size(125, 13);
			this.m_labelPageParams.TabIndex = 1;
			this.m_labelPageParams.Text = "1-5 out of 12 parameters.";
			this.m_labelPageParams.Visible = false;
			//
			// m_scrollParams
			//
			this.m_scrollParams.Location = new Point(134, 167);
			this.m_scrollParams.Name = "m_scrollParams";
			this.m_scrollParams.Size = new Size(353, 17);
			this.m_scrollParams.TabIndex = 0;
			this.m_scrollParams.Visible = false;
			//
			// WebServiceSourceControl
			//
			this.AutoScaleDimensions = new SizeF(6F, 13F);
			this.AutoScaleMode = AutoScaleMode.Font;
			this.Controls.Add(this.label1);
			this.Controls.Add(this.m_textWSDL);
			this.Controls.Add(this.m_btnBrowse);
			this.Controls.Add(this.label2);
			this.Controls.Add(this.m_comboMethod);
			this.Controls.Add(this.m_groupParams);
			this.Name = "WebServiceSourceControl";
			this.Size = new Size(500, 324);
			this.m_groupParams.ResumeLayout(false);
			this.m_groupParams.PerformLayout();
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		#endregion
	}

	/// <summary>
	/// BuildContent must run before Buttons, GetNext and QueryFocus, because they all use ui.
	/// </summary>
	public class WebServiceSourcePage : DataSourceItemPage
	{
		private WebServiceSourceControl ui;

		public override string Name 
		{
			get
			{
				return Resources.WebService_Title;
			}
		}

		public override string Text 
		{
			get
			{
				return Resources.WebService_Text;
			}
		}

		public override Image Image
		{
			get
			{
				return Resources.WebService_Icon;
			}
		}

		public override Image ImageDisabled
		{
			get
			{
				return Resources.WebService_IconDisabled;
			}
		}

		public override string SourceTypeName 
		{
			get
			{
				return typeof( WebServiceSource ).FullName;
			}
		}

		public override string HeaderTitle 
		{
			get
			{
				return Resources.WebService_Title;
			}
		}

		public override string HeaderSubtitle 
		{
			get
			{
				return Resources.WebService_Text;
			}
		}

		public override Control BuildContent() 
		{
			ui = new WebServiceSourceControl( base.PropertySheet );
			return ui;
		}

		public override void Buttons( out PSWIZB visibleButtons, out PSWIZB enabledButtons ) 
		{
			visibleButtons = PSWIZB.PSWIZB_BACK | PSWIZB.PSWIZB_FINISH;
			enabledButtons = PSWIZB.PSWIZB_BACK;
			if( ui.IsComplete() ) {
				enabledButtons |= PSWIZB.PSWIZB_FINISH;
			}
		}

		public override System.Drawing.Size Size 
		{
			get
			{
				return new Size( 500, 324 );
			}
		}

		public override int GetNext() 
		{
			GadgetSelection data = (GadgetSelection)PropertySheet.ReturnValue;
			WebServiceSource wss = ui.BuildSource();
			data.DataSource = wss;
			// The WSDL is saved only when the selection carries a preference collection.
			if( data.PreferenceCollection != null ) {
				data.PreferenceCollection.Add("WebServiceWSDL", wss.Wsdl);
			}
			return 1;
		}

		public override Control QueryFocus 
		{
			get
			{
				return ui.FocusControl;
			}
		}
	}
}
