/*
 * Shows the reason the chosen data fields don't fit the current chart, a hint for fixing it and a
 * grid of the chosen fields, or picks the next wizard path when they do fit. Init must run first:
 * it stores the wizard and chart and attaches the scroll bar that the later layout steps use.
 * LoadState then reads the wizard's DataColumns and runs SelectDataForChart, a chain of checks on
 * how many integral, numeric, string and date columns were chosen. The first failing check loads a
 * description and hint and rebuilds the grid. If every check passes, pageInfo.NextPath is set and
 * LoadState returns false.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using DravoTec.Designer;
using DravoTec.WinForms.Internal;

namespace DravoTec.Wizard {
	/// <summary>
	/// Class that provides the Error page on the wizard.
	/// </summary>
	[ToolboxItem(false)]
	public partial class DataErrorPage : UserControl, IWizardPage {
		DravoTec.WinForms.Chart m_chart;
		Wizard m_wizard;
		WizardColumnData.Collection m_data;
		/// <summary>
		/// Must equal the DataTable name given in AssignGridDataSet, because
		/// AddCustomDataTableStyle maps its style to this name.
		/// </summary>
		const string tableName = "Fields";
		/// <summary>
		/// Passed to EmbeddedScrollBar.AttachToDataGrid in Init.
		/// </summary>
		const int MIN_DATAGRID_ROWS = 3;
		/// <summary>
		/// Twenty logical units converted to physical pixels; used both for the grid's integral
		/// height and for the table style's row height.
		/// </summary>
		int m_rowHeight;
		/// <summary>
		/// Created in Init and read by AddCustomDataTableStyle and RecalcLayoutPosition, so no
		/// error may be shown before Init has run.
		/// </summary>
		EmbeddedScrollBar m_vertScrollBar;

		/// <summary>
		/// Creates a new instance of DataErrorPage.
		/// </summary>
		public DataErrorPage()
		{
			InitializeComponent();

			m_labelPossibleSolution.Font = new Font(Font, FontStyle.Bold);
			m_labelPossibleSolution.ForeColor = Utils.MessageColor;
			m_pictureX.Image = ImageListIcons.ErrorIcon;
			m_pictureInformation.Image = ImageListIcons.InformationBubbleIcon;
			m_rowHeight = Utils.LogicalToPhysical(20);
		}

		/// <summary>
		/// Gets whether the chart forces X values.
		/// </summary>
		protected bool ForceXValues {
			// Evaluated against the chart on every read, so it reflects the chart's current state.
			get { return ComponentPreview.ForceXValues(m_chart); }
		}

		/// <summary>
		/// Overridden. Paints the background.
		/// </summary>
		/// <param name="e">Paint event data.</param>
		protected override void OnPaint(PaintEventArgs e)
		{
			// The brush is built for the whole client area but only the clip rectangle is filled,
			// so partial repaints reuse the same full-size background.
			using (Brush brush = ShadowedForm.CreateBackgroundBrush(ClientRectangle)) {
				e.Graphics.FillRectangle(brush, e.ClipRectangle);
			}
		}

		/// <summary>
		/// Tells the page to initialize itself.
		/// </summary>
		/// <param name="wizard">Reference to the wizard.</param>
		/// <param name="pageInfo">Information about the page.</param>
		void IWizardPage.Init(Wizard wizard, PageInfo pageInfo)
		{
			m_wizard = wizard;
			m_chart = m_wizard.ComponentPreview.Chart;

			// The page opens with Next and Accept turned off and keeps them off.
			pageInfo.NextEnabled = PageInfo.Next.No;
			pageInfo.AcceptEnabled = false;

			m_dataGrid.DrawGradientBackgroundAlternating = true;
			m_dataGrid.MakeIntegralHeight(m_rowHeight);
			m_vertScrollBar = EmbeddedScrollBar.AttachToDataGrid(m_dataGrid, this, MIN_DATAGRID_ROWS);
		}

		/// <summary>
		/// Tells the page to load its stored state.
		/// </summary>
		/// <param name="state">Information about the state.</param>
		/// <param name="pageInfo">Information about the page.</param>
		/// <returns>True of the load was successful.</returns>
		bool IWizardPage.LoadState(object state, PageInfo pageInfo)
		{
			bool returnState = false;
			WizardState pageState = state as WizardState;
			// LoadState expects state to be a WizardState, because pageState is used below without
			// a check.
			IDataWizard wizard = m_wizard;

			if (wizard == null)
				return false;

			m_data = wizard.DataColumns;
			// With no chosen columns the grid and its title are hidden, but the error text is
			// still set below.
			bool displayGrid = this.m_data.Count > 0;
			m_dataGrid.Visible = m_labelFieldsTitle.Visible = displayGrid;

			// A modified state pops the page stack down to its bottom page and shows the cross-tab
			// message. It then clears the flag, so the next load runs the normal checks.
			if (pageState.Modified) {
				Stack pages = m_wizard.PagesStack;
				while (pages.Count > 1)
					pages.Pop();
				SetErrorDescriptionAndHint("ErrCrossTabNoRepeat", "HintCrossTabNoRepeat");
				pageState.Modified = false;
				return true;
			}

			// SelectDataForChart returns false when a check fails, so LoadState returns true only
			// when an error is on screen.
			returnState = !SelectDataForChart(pageInfo, pageState);
			if (returnState)
				m_data = null;

			return returnState;
		}
		
		/// <summary>
		/// Checks whether the page is valid and can proceed with its next action.
		/// </summary>
		/// <returns>True if the page is valid.</returns>
		bool IWizardPage.ValidateNext()
		{
			// Always true; Next stays disabled from Init.
			return true;
		}

		/// <summary>
		/// The error page ends the path: there is no page after it and the state stays as it is.
		/// </summary>
		IWizardPage IWizardPage.Next(ref object state, PageInfo pageInfo)
		{
			return null;
		}

		/// <summary>
		/// Gets or sets the error description text.
		/// </summary>
		public string ErrorDescription {
			get { return m_labelErrorDescription.Text; }
			set { m_labelErrorDescription.Text = value; }
		}

		/// <summary>
		/// Gets or sets the solution hint text.
		/// </summary>
		public string SolutionHint {
			get { return m_labelSolutionHint.Text; }
			set { m_labelSolutionHint.Text = value; }
		}

		/// <summary>
		/// Does nothing once the description label has reached its maximum height of 48 while the
		/// error panel has its full height. Otherwise it fits the error panel to the label (within
		/// the panel's size limits) and moves the title and grid after it. For example, with
		/// LogicalToPhysical returning its input, a label at Y 4 with height 13 gives a panel height
		/// of 24. The title then moves to 40+24+8=72 and the grid to 72+27+8=107.
		/// </summary>
		private void RecalcLayoutPosition()
		{
			Size size = m_labelErrorDescription.Size;
			int labelErrorDescrHeight = size.Height;

			int heightDelta = m_labelErrorDescription.MaximumSize.Height - labelErrorDescrHeight;
			if (heightDelta == 0 && m_panelErrorMessage.Height == m_panelErrorMessage.MaximumSize.Height) {
				return;
			}

			float labelOrgX;
			
			Point details = m_labelErrorDescription.Location;
			labelOrgX = details.Y + labelErrorDescrHeight + Utils.LogicalToPhysical(7);

			m_panelErrorMessage.Height = (int)labelOrgX;
			m_labelFieldsTitle.Location = new Point(m_labelFieldsTitle.Location.X,
				m_panelErrorMessage.Location.Y + m_panelErrorMessage.Height + Utils.LogicalToPhysical(8));
			m_dataGrid.Location = new Point(m_dataGrid.Location.X,
				m_labelFieldsTitle.Location.Y + m_labelFieldsTitle.Height + Utils.LogicalToPhysical(8));
			// Keeps the attached scroll bar level with the grid after it moves.
			m_vertScrollBar.Top = m_dataGrid.Top;				 
		}

		private bool CheckComboGallery()
		{
			// Each series gallery must have a combo command index for the current X-value mode.
			// The first one that returns -1 stops the loop with an error.
			foreach (DravoTec.WinForms.SeriesAttributes sa in m_chart.Series) {
				if (CommandComboBox.GetGalleryCommandIndex(sa.Gallery, !ForceXValues) == -1) {
					SetErrorDescriptionAndHint("BadComboGallery", "HintBadComboGallery");
					return false;
				}
			}
			return true;
		}

		private bool ValidateForCrossTab(bool toTabbed, ValidationColumnInfo validationColumnInfo)
		{
			// Only Bubble charts or the FromValues source are checked here; every other case
			// passes.
			if (m_chart.Gallery != DravoTec.WinForms.Gallery.Bubble && !toTabbed)
				return true;

			if (validationColumnInfo.Numerics == 1) {
				SetErrorDescriptionAndHint("ErrTwoNumericsRequired", "HintPleaseAlterFieldChoices");
				return false;
			}

			if (!ForceXValues && (validationColumnInfo.Strings == 1 || validationColumnInfo.Dates == 1)) {
				if (validationColumnInfo.Numerics % 2 != 0) {
					SetErrorDescriptionAndHint("ErrOddNumerics", "HintRemoveAddNumeric");
					return false;
				}
			}

			if (ForceXValues) {
				// With forced X values the count must be odd when no date column is present. For
				// example, 4 numerics fail and 3 pass.
				if (validationColumnInfo.Dates == 0 && validationColumnInfo.Numerics % 2 == 0) {
					SetErrorDescriptionAndHint("ErrEvenNumericXChart", "HintRemoveAddNumeric2");
					return false;
				}
			}
			else if (validationColumnInfo.Numerics % 2 != 0 && validationColumnInfo.Integrals == 0) {
				SetErrorDescriptionAndHint("ErrOddNumerics", "HintRemoveAddNumeric");
				return false;
			}

			return true;
		}

		/// <summary>
		/// Validates the position of the axis.
		/// </summary>
		/// <param name="validationColumnInfo">Validity of the column.</param>
		/// <returns>True if axis position is valid.</returns>
		private bool ValidateXAxisPosition(ValidationColumnInfo validationColumnInfo)
		{
			IGalleryType gt = m_chart.GalleryAttributes as IGalleryType;
			// The gallery's series count is both the minimum number of numerics and, plus one, the
			// maximum.
			int maxNumSeries = gt.GetNumSeries((int) m_chart.Gallery);

			// With maxNumSeries of 4, 3 numerics fail, and the hint is formatted with 4 and 1, the
			// number still missing. 4 numerics pass. 5 pass unless there is exactly one string or
			// date column. 6 fail.
			if (validationColumnInfo.Numerics < maxNumSeries) {
				SetErrorDescriptionAndHint("ErrTooFewFinancial", "HintTooFewFinancial", maxNumSeries, maxNumSeries - validationColumnInfo.Numerics);
				return false;
			}

			if (validationColumnInfo.Numerics > maxNumSeries + 1) {
				SetErrorDescriptionAndHint("ErrTooManyFinancial", "HintTooManyFinancial");
				return false;
			}

			if (validationColumnInfo.Numerics == maxNumSeries + 1 && (validationColumnInfo.Strings == 1 || validationColumnInfo.Dates == 1)) {
				SetErrorDescriptionAndHint("ErrTooManyFinancial", "HintTooManyFinancialStringDate", maxNumSeries + 1);
				return false;
			}

			return true;
		}

		internal bool SelectDataForChart(PageInfo pageInfo, WizardState state)
		{
			ValidationColumnInfo validationColumnInfo;
			ValidationInfo validationInfo;
			bool tryCrosstab;
			string strPath;

			// A source name of FromValues counts as tabbed and brings Bubble-style rules into
			// ValidateForCrossTab.
			bool toTabbed = state.SourceName.Equals("FromValues");

			validationColumnInfo = new ValidationColumnInfo(m_data.Integrals,
				m_data.NumericNonIntegrals, m_data.Strings, m_data.Dates);

			// Both an empty selection and a selection without numerics give the same message.
			if (m_data.Count == 0 || validationColumnInfo.Numerics == 0) {
				SetErrorDescriptionAndHint("ErrNoNumericSelected", "HintNoNumericSelected");
				return false;
			}

			// A chart with forced X values accepts no string or date column; when both kinds are
			// present, the string message wins.
			if (ForceXValues && (validationColumnInfo.Strings > 0 || validationColumnInfo.Dates > 0)) {
				if (validationColumnInfo.Strings > 0)
					SetErrorDescriptionAndHint("ErrStringXChart", "HintStringXChart");
				else
					SetErrorDescriptionAndHint("ErrDateTimeXChart", "HintDateTimeXChart");
				return false;
			}

			if (ForceXValues && m_chart.Gallery != DravoTec.WinForms.Gallery.Bubble && !toTabbed &&
				validationColumnInfo.Numerics == 1 && validationColumnInfo.Dates == 0) {
				SetErrorDescriptionAndHint("ErrNotEnoughNumericsXChart", "HintNotEnoughXChart");
				return false;
			}

			tryCrosstab = CrossTabPage.IsCrossTabSupported(m_wizard, state.SourceName, m_chart);
			// Without cross-tab support, any two non-numeric columns fail, whether they are
			// strings, dates or one of each.
			if (!tryCrosstab && (validationColumnInfo.Strings >= 2 || validationColumnInfo.Dates >= 2 ||
				validationColumnInfo.Dates + validationColumnInfo.Strings >= 2)) {
				SetErrorDescriptionAndHint("ErrTooManyNonNumerics", "HintPleaseAlterFieldChoices");
				return false;
			}

			// Financial galleries use the series-count rule and skip the cross-tab rules.
			if (m_chart.Gallery == DravoTec.WinForms.Gallery.OpenHighLowClose || m_chart.Gallery == DravoTec.WinForms.Gallery.Candlestick ||
				m_chart.Gallery == DravoTec.WinForms.Gallery.HighLow) {
				if (!ValidateXAxisPosition(validationColumnInfo))
					return false;
			}
			else if (!ValidateForCrossTab(toTabbed, validationColumnInfo))
				return false;

			strPath = string.Empty;
			
			validationInfo = new ValidationInfo(validationColumnInfo, m_chart.RandomData.Style, tryCrosstab);
			validationInfo.SeriesConfigPath = state.SourceName;
			// The gallery may reject the data with its own text, which is set directly rather than
			// looked up as a resource.
			if (!ValidationHelper.ApplyOverride(m_chart.GalleryAttributes as IGalleryTypeEx, validationInfo)) {
				ErrorDescription = validationInfo.ErrorMessageProblem;
				SolutionHint = validationInfo.ErrorMessageSolution;
				SetColumnNamesIntoGrid();
				return false;
			}

			// The override may change both the cross-tab flag and the source name, so both are
			// read back before the path is chosen.
			tryCrosstab = validationInfo.TryCrosstab;
			state.SourceName = validationInfo.SeriesConfigPath;
			strPath = state.SourceName;

			if (state.SourceName.Equals("Combination") && !CheckComboGallery())
				return false;

			// Cross-tab always sends the wizard to "Login" and overrides the source name as the
			// path.
			if (tryCrosstab) {
				strPath = "Login";
			}

			pageInfo.NextPath = strPath;
			return true;
		}					

		private void SetColumnNamesIntoGrid()
		{
			ClearDataSetandGrid();
			AssignGridDataSet();
			AddCustomDataTableStyle();
			RecalcLayoutPosition();
		}

		/// <summary>
		/// Used only by calls that pass format arguments. Calls with two strings bind to the
		/// overload below, so those hints never go through string.Format.
		/// </summary>
		private void SetErrorDescriptionAndHint(string errorDescriptionId, string hintResourceId, params object[] hintArgs)
		{
			ErrorDescription = Wizard.GetResourceString(errorDescriptionId);
			string hintResource = Wizard.GetResourceString(hintResourceId);
			SolutionHint = string.Format(hintResource, hintArgs);
			SetColumnNamesIntoGrid();
		}

		private void SetErrorDescriptionAndHint(string errorDescriptionId, string hintResourceId)
		{
			ErrorDescription = Wizard.GetResourceString(errorDescriptionId);
			SolutionHint = Wizard.GetResourceString(hintResourceId);
			SetColumnNamesIntoGrid();
		}

		/// <summary>
		/// Builds a new two-column table from m_data on every call; ClearDataSetandGrid must run
		/// first.
		/// </summary>
		protected void AssignGridDataSet()
		{
			DataTable dt = new DataTable(tableName);
			DataColumn colName = new DataColumn("ColumnName");
			DataColumn colType = new DataColumn("FieldType");
				
			dt.Columns.Add(colName);
			dt.Columns.Add(colType);

			foreach (WizardColumnData data in m_data) {
				DataRow row = dt.NewRow();
				row["ColumnName"] = data.ColumnName;
				row["FieldType"] = data.ColumnType;
				dt.Rows.Add(row);
			}
			m_dataGrid.DataSource = dt;
		}

		protected void AddCustomDataTableStyle()
		{
			DataGridTableStyle tableStyle = new DataGridTableStyle();
			tableStyle.MappingName = tableName;
			// The two columns split the width left of any visible scroll bar. For example, 259
			// pixels with a hidden bar gives 129 each, and integer division loses one pixel.
			int iWidth = m_dataGrid.Width - ((m_vertScrollBar.IsVisible) ? m_vertScrollBar.Width : 0);

			DataGridLabelColumn identColumn = new DataGridLabelColumn();
			identColumn.MappingName = "ColumnName";
			identColumn.HeaderText = "Column Name";
			identColumn.Width = iWidth / 2;
			identColumn.ColumnNum = 0;
			tableStyle.GridColumnStyles.Add(identColumn);

			identColumn = new DataGridLabelColumn();
			identColumn.MappingName = "FieldType";
			identColumn.HeaderText = "Data Type";
			identColumn.Width = iWidth / 2;
			identColumn.ColumnNum = 1;
			tableStyle.GridColumnStyles.Add(identColumn);

			// Sets the grid's own row height to match the style.
			tableStyle.PreferredRowHeight = m_dataGrid.PreferredRowHeight = m_rowHeight;
			tableStyle.RowHeadersVisible = false;
			tableStyle.HeaderBackColor = SystemColors.Control;
			tableStyle.HeaderForeColor = SystemColors.WindowText;
			tableStyle.AllowSorting = false;
			tableStyle.GridLineColor = SystemColors.InactiveBorder;
			tableStyle.GridLineStyle = DataGridLineStyle.None;
			tableStyle.AlternatingBackColor = SystemColors.ControlLightLight;
			m_dataGrid.TableStyles.Add(tableStyle);
			// Must run after DataSource is assigned, because it looks up the CurrencyManager for
			// the current source.
			AllowNewRows(false);
		}

		/// <summary>
		/// Remove all tablestyles and resets the datasource to null.
		/// </summary>
		protected void ClearDataSetandGrid()
		{
			// Old styles are removed first, so the next style with the same MappingName can be
			// added.
			m_dataGrid.TableStyles.Clear();
			m_dataGrid.DataSource = null;
		}

		private void AllowNewRows(bool allow)
		{
			CurrencyManager cm = (CurrencyManager)m_dataGrid.BindingContext[m_dataGrid.DataSource, m_dataGrid.DataMember];
			// A bound DataTable is listed through a DataView, so turning off AllowNew stops the
			// grid from offering a blank new row.
			DataView view = ((DataView)(cm.List));
			view.AllowNew = allow;
		}

		/// <summary>
		/// Handles Paint for both panels. The solution panel gets the page background, and the
		/// error panel gets a tinted fill with a border.
		/// </summary>
		private void OnContainerPaint(object sender, PaintEventArgs e)
		{
			Panel panel = sender as Panel;
			if (panel == null)
				return;

			if (panel != m_panelErrorMessage) {
				using (Brush brush = ShadowedForm.CreateBackgroundBrush(ClientRectangle)) {
					e.Graphics.FillRectangle(brush, e.ClipRectangle);
				}
				return;
			}


			// Applies alpha 96 to ControlDark, then swaps in ControlLight's red channel.
			Color color = Utils.ApplyAlphaToColor(SystemColors.ControlDark, 96);
			color = Color.FromArgb(SystemColors.ControlLight.R, color.G, color.B);
			using (SolidBrush brush = new SolidBrush(color)) {
				e.Graphics.FillRectangle(brush, e.ClipRectangle);
			}

			Rectangle border = panel.ClientRectangle;
			// Width and height are reduced by one, so the right and bottom border lines fall
			// inside the panel.
			e.Graphics.DrawRectangle(SystemPens.InactiveBorder, border.X, border.Y, border.Width - 1, border.Height - 1);
		}

		/// <summary>
		/// Dispose() DataErrorPage.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing) {
				if (components != null) 
					components.Dispose();
			}
			base.Dispose( disposing );
		}

		#region Visual Designer Layout
		/// <summary>
		/// IDE designer section for the control.
		/// </summary>

		private System.ComponentModel.IContainer components;
		private Label m_labelFieldsTitle;
		private Label m_XAxisLabel;
		private PictureBox m_pictureInformation;
		private Label m_labelPossibleSolution;
		private Label m_labelSolutionHint;
		/// <summary>
		/// RecalcLayoutPosition compares the label height with this label's MaximumSize height of
		/// 48.
		/// </summary>
		private Label m_labelErrorDescription;
		private PictureBox m_pictureX;
		/// <summary>
		/// The panel height is kept between 24 and 56, the range RecalcLayoutPosition resizes
		/// within.
		/// </summary>
		private Panel m_panelErrorMessage;
		WizardDataGrid m_dataGrid;
		Panel m_panelSolution;
		private Label m_labelSeparator2;

		private void InitializeComponent()
		{
			Label separator1 = new System.Windows.Forms.Label();
			this.m_labelFieldsTitle = new System.Windows.Forms.Label();
			this.m_XAxisLabel = new System.Windows.Forms.Label();
			this.m_pictureInformation = new System.Windows.Forms.PictureBox();
			this.m_labelPossibleSolution = new System.Windows.Forms.Label();
			this.m_labelErrorDescription = new System.Windows.Forms.Label();
			this.m_pictureX = new System.Windows.Forms.PictureBox();
			this.m_panelErrorMessage = new System.Windows.Forms.Panel();
			this.m_panelSolution = new System.Windows.Forms.Panel();
			this.m_labelSolutionHint = new System.Windows.Forms.Label();
			this.m_dataGrid = new WizardDataGrid();
			this.m_labelSeparator2 = new System.Windows.Forms.Label();
			((System.ComponentModel.ISupportInitialize)(this.m_pictureInformation)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.m_pictureX)).BeginInit();
			this.m_panelErrorMessage.SuspendLayout();
			this.m_panelSolution.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.m_dataGrid)).BeginInit();
			this.SuspendLayout();
			// 
			// separator1
			// 
			separator1.BackColor = System.Drawing.SystemColors.ControlDark;
			separator1.Location = new System.Drawing.Point(7, 32);
			separator1.Margin = new System.Windows.Forms.Padding(3, 1, 3, 2);
			separator1.Name = "separator1";
			separator1.Size = new System.Drawing.Size(266, 1);
			separator1.TabIndex = 12;
			// 
			// m_labelFieldsTitle
			// 
			this.m_labelFieldsTitle.BackColor = System.Drawing.Color.Transparent;
			this.m_labelFieldsTitle.Location = new System.Drawing.Point(7, 99);
			this.m_labelFieldsTitle.Margin = new System.Windows.Forms.Padding(3, 2, 3, 3);
			this.m_labelFieldsTitle.Name = "m_labelFieldsTitle";
			this.m_labelFieldsTitle.Size = new System.Drawing.Size(258, 27);
			this.m_labelFieldsTitle.TabIndex = 14;
			this.m_labelFieldsTitle.Text = "The following fields have been selected and their combination may be invalid or" +
				" insufficient.";
			// 
			// m_XAxisLabel
			// 
			this.m_XAxisLabel.AutoSize = true;
			this.m_XAxisLabel.BackColor = System.Drawing.Color.Transparent;
			this.m_XAxisLabel.Location = new System.Drawing.Point(7, 9);
			this.m_XAxisLabel.Margin = new System.Windows.Forms.Padding(3, 2, 3, 3);
			this.m_XAxisLabel.Name = "m_XAxisLabel";
			this.m_XAxisLabel.Size = new System.Drawing.Size(89, 13);
			this.m_XAxisLabel.TabIndex = 11;
			this.m_XAxisLabel.Text = "Error Encountered";
			// 
			// m_pictureInformation
			// 
			this.m_pictureInformation.BackColor = System.Drawing.Color.Transparent;
			this.m_pictureInformation.Location = new System.Drawing.Point(3, 4);
			this.m_pictureInformation.Margin = new System.Windows.Forms.Padding(3, 1, 0, 3);
			this.m_pictureInformation.Name = "m_pictureInformation";
			this.m_pictureInformation.Size = new System.Drawing.Size(16, 16);
			this.m_pictureInformation.TabIndex = 19;
			this.m_pictureInformation.TabStop = false;
			// 
			// m_labelPossibleSolution
			// 
			this.m_labelPossibleSolution.AutoSize = true;
			this.m_labelPossibleSolution.BackColor = System.Drawing.Color.Transparent;
			this.m_labelPossibleSolution.Location = new System.Drawing.Point(24, 4);
			this.m_labelPossibleSolution.Margin = new System.Windows.Forms.Padding(1, 1, 3, 0);
			this.m_labelPossibleSolution.Name = "m_lblPossibleSolution";
			this.m_labelPossibleSolution.Size = new System.Drawing.Size(83, 13);
			this.m_labelPossibleSolution.TabIndex = 18;
			this.m_labelPossibleSolution.Text = "Possible Solution";
			// 
			// m_labelErrorDescription
			// 
			this.m_labelErrorDescription.AutoSize = true;
			this.m_labelErrorDescription.BackColor = System.Drawing.Color.Transparent;
			this.m_labelErrorDescription.Location = new System.Drawing.Point(22, 4);
			this.m_labelErrorDescription.Margin = new System.Windows.Forms.Padding(3, 1, 3, 3);
			this.m_labelErrorDescription.MaximumSize = new System.Drawing.Size(233, 48);
			this.m_labelErrorDescription.Name = "m_labelErrorDescription";
			this.m_labelErrorDescription.Size = new System.Drawing.Size(81, 13);
			this.m_labelErrorDescription.TabIndex = 15;
			this.m_labelErrorDescription.Text = "Error Description";
			// 
			// m_pictureX
			// 
			this.m_pictureX.BackColor = System.Drawing.Color.Transparent;
			this.m_pictureX.Location = new System.Drawing.Point(3, 4);
			this.m_pictureX.Margin = new System.Windows.Forms.Padding(3, 1, 0, 3);
			this.m_pictureX.Name = "m_pictureX";
			this.m_pictureX.Size = new System.Drawing.Size(16, 16);
			this.m_pictureX.TabIndex = 20;
			this.m_pictureX.TabStop = false;
			// 
			// m_panelErrorMessage
			// 
			this.m_panelErrorMessage.Controls.Add(this.m_pictureX);
			this.m_panelErrorMessage.Controls.Add(this.m_labelErrorDescription);
			this.m_panelErrorMessage.Location = new System.Drawing.Point(7, 40);
			this.m_panelErrorMessage.MaximumSize = new System.Drawing.Size(259, 56);
			this.m_panelErrorMessage.MinimumSize = new System.Drawing.Size(259, 24);
			this.m_panelErrorMessage.Name = "m_panelErrorMessage";
			this.m_panelErrorMessage.Size = new System.Drawing.Size(259, 56);
			this.m_panelErrorMessage.TabIndex = 22;
			this.m_panelErrorMessage.Paint += new System.Windows.Forms.PaintEventHandler(this.OnContainerPaint);
			// 
			// m_panelSolution
			// 
			this.m_panelSolution.Controls.Add(this.m_pictureInformation);
			this.m_panelSolution.Controls.Add(this.m_labelPossibleSolution);
			this.m_panelSolution.Controls.Add(this.m_labelSolutionHint);
			this.m_panelSolution.Location = new System.Drawing.Point(4, 219);
			this.m_panelSolution.Name = "m_panelSolution";
			this.m_panelSolution.Size = new System.Drawing.Size(268, 88);
			this.m_panelSolution.TabIndex = 23;
			this.m_panelSolution.Paint += new System.Windows.Forms.PaintEventHandler(this.OnContainerPaint);
			// 
			// m_labelSolutionHint
			// 
			this.m_labelSolutionHint.BackColor = System.Drawing.Color.Transparent;
			this.m_labelSolutionHint.Location = new System.Drawing.Point(3, 22);
			this.m_labelSolutionHint.Margin = new System.Windows.Forms.Padding(3, 1, 3, 3);
			this.m_labelSolutionHint.Name = "m_labelSolutionHint";
			this.m_labelSolutionHint.Size = new System.Drawing.Size(258, 61);
			this.m_labelSolutionHint.TabIndex = 17;
			this.m_labelSolutionHint.Text = "Please choose at least one numeric field.";
			// 
			// m_dataGrid
			// 
			this.m_dataGrid.AllowSorting = false;
			this.m_dataGrid.BackgroundColor = System.Drawing.Color.Transparent;
			this.m_dataGrid.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.m_dataGrid.CaptionVisible = false;
			this.m_dataGrid.DataMember = "";
			this.m_dataGrid.FlatMode = true;
			this.m_dataGrid.HeaderForeColor = System.Drawing.SystemColors.ControlText;
			this.m_dataGrid.Location = new System.Drawing.Point(7, 131);
			this.m_dataGrid.Name = "m_dataGrid";
			this.m_dataGrid.ScrollPosition = 0;
			this.m_dataGrid.Size = new System.Drawing.Size(259, 85);
			this.m_dataGrid.TabIndex = 21;
			// 
			// m_labelSeparator2
			// 
			this.m_labelSeparator2.BackColor = System.Drawing.SystemColors.ControlDark;
			this.m_labelSeparator2.Location = new System.Drawing.Point(4, 217);
			this.m_labelSeparator2.Margin = new System.Windows.Forms.Padding(3, 1, 3, 2);
			this.m_labelSeparator2.Name = "m_separator2";
			this.m_labelSeparator2.Size = new System.Drawing.Size(266, 1);
			this.m_labelSeparator2.TabIndex = 24;
			// 
			// DataErrorPage
			// 
			this.Controls.Add(this.m_labelSeparator2);
			this.Controls.Add(this.m_panelSolution);
			this.Controls.Add(this.m_panelErrorMessage);
			this.Controls.Add(this.m_dataGrid);
			this.Controls.Add(this.m_labelFieldsTitle);
			this.Controls.Add(separator1);
			this.Controls.Add(this.m_XAxisLabel);
			this.Name = "DataErrorPage";
			this.Size = new System.Drawing.Size(274, 310);
			((System.ComponentModel.ISupportInitialize)(this.m_pictureInformation)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.m_pictureX)).EndInit();
			this.m_panelErrorMessage.ResumeLayout(false);
			this.m_panelErrorMessage.PerformLayout();
			this.m_panelSolution.ResumeLayout(false);
			this.m_panelSolution.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.m_dataGrid)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();

		}


		#endregion
	}
}
