/*
 * Runs a wizard page that shows the map's region IDs and records how label links are resolved.
 * Init must run first: it captures the wizard, the chart and the chart's Map extension, and
 * attaches the grid scroll bar, all of which LoadState and the styling code read. LoadState
 * rebuilds a one-column DataSet of region SvgText values, binds it, styles it and picks the stored
 * option. Four radio buttons share one handler that shows one of three overlapping panels. The
 * Browse links fill the path text box, and Next writes that path, or an empty one, to the map.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.IO;
using System.Data;
using System.Drawing;
using System.Drawing.Design;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using System.Web.UI.Design;
using System.Xml;

using DravoTec.WinForms;
using DravoTec.WinForms.Maps;
using DravoTec.Wizard;

namespace DravoTec.Designer.Maps
{
	#region class LabelLinkPage ..................................................................

	/// <summary>
	/// Keeps the control out of the designer toolbox.
	/// </summary>
	[ToolboxItem(false)]
	public class LabelLinkPage : System.Windows.Forms.UserControl, IWizardPage
	{	
		#region consts ....................................................................
		/// <summary>
		/// Serves as the DataTable name, the grid's binding member and the table style MappingName,
		/// so all three must stay equal.
		/// </summary>
		private const string FieldsTable = "Fields";
		/// <summary>
		/// Passed to AttachToDataGrid as the number of rows the embedded scroll bar shows at once.
		/// </summary>
		private const int ShowRecordCount = 7;
		#endregion

		#region constructor ...............................................................
		public LabelLinkPage()
		{
			InitializeComponent();

			// make it integral to height
			m_scrolledWidth = AdjustToSysScaleH(20);
		}
		#endregion

		#region IWizardPage members .......................................................
		void IWizardPage.Init(DravoTec.Wizard.Wizard wizard, PageInfo info)
		{
			m_wizard = wizard;
			m_info = info;
			// get the chart
			m_chart = m_wizard.ComponentPreview.Chart;
			// LoadState and Next read m_map without a check, so the chart is expected to carry a
			// Map extension.
			m_map = (DravoTec.WinForms.Maps.Map)m_chart.Extensions.Find(typeof(DravoTec.WinForms.Maps.Map));

			// set the row height
			m_dataGrid.MakeIntegralHeight(m_scrolledWidth);

			// DoUpdateDataGridTableStyle reads this bar's IsVisible and Width to size the single
			// column.
			m_scrolledBar = EmbeddedScrollBar.AttachToDataGrid(m_dataGrid, m_pnlDataGrid, ShowRecordCount);

			// enable the navigation buttons
			m_info.NextEnabled = PageInfo.Next.Enabled;
			// ValidateNext always returns true, so this page never blocks Accept.
			m_info.AcceptEnabled = true;			

			m_pictureBoxTip.Image = ImageListIcons.InformationBubbleIcon;
			m_pictureLabelLinkHelp.Image = ImageListIcons.InformationIcon;
			m_pictureUsePreconfig.Image = ImageListIcons.InformationBubbleIcon;
			m_pictureHelpMe.Image = ImageListIcons.InformationBubbleIcon;
			
		}		

		/// <summary>
		/// Clears the old style and source, builds a new DataSet from the current regions, binds
		/// it, then styles it. Binding must come before styling, because SetAllowNew looks up the
		/// currency manager of the bound source.
		/// </summary>
		bool IWizardPage.LoadState(object obj, PageInfo info)
		{
        
			this.SuspendLayout();

			ResetState();
			DoInitFieldNamesDataSet();
			DoBindingFieldNames();
			DoUpdateDataGridTableStyle();
    			
			m_txtFilePath.Text = m_map.LabelLinkFile;

			// Only a non-empty stored path changes the selection; setting Checked fires the shared
			// handler, which shows the file-path panel.
			if (!string.IsNullOrEmpty(m_map.LabelLinkFile))
			{
				m_userPreConfig.Checked = true;
			}
			this.ResumeLayout();
        
			return true;
		}

		/// <summary>
		/// Both the data-matches option and the run-time option store an empty path, and the other
		/// two store the text box contents. Returns null rather than a following page.
		/// </summary>
		DravoTec.Wizard.IWizardPage IWizardPage.Next(ref object obj, PageInfo info)
		{
			if (m_radioDataMatches.Checked)
			{
				m_map.SetLabelLinkFileWizard(string.Empty);
			}
			else
			{
				if (m_radioAssignTunTime.Checked)
				{					
					m_map.SetLabelLinkFileWizard(string.Empty);
				}
				else
				{
					m_map.SetLabelLinkFileWizard(m_txtFilePath.Text);
				}
			}
        
			return null;
		}

		bool IWizardPage.ValidateNext()
		{
			return true;
		}
		#endregion

		#region protected .................................................................
		/// <summary>
		/// Paints the shared background brush over the clip area; a new brush is created and
		/// disposed on each paint.
		/// </summary>
		protected override void OnPaint(PaintEventArgs e)
		{
			using (Brush brush = ShadowedForm.CreateBackgroundBrush(ClientRectangle))
			{
				e.Graphics.FillRectangle(brush, e.ClipRectangle);
			}
		}
		#endregion

		#region private ...................................................................

		#region IWindowsFormsEditorService
        
		/// <summary>
		/// Provides services to the LabelLinkFile UITypeEditor. Designer-host, web-forms builder
		/// and document requests go to the wizard's design-surface site, ISite returns the site
		/// itself, and the editor service returns this object. Anything else gets null. Its
		/// drop-down methods do nothing and ShowDialog always reports Cancel.
		/// </summary>
		class EditorServiceProvider : IWindowsFormsEditorService, IServiceProvider
		{
			DravoTec.Wizard.Wizard m_wizard;


			public EditorServiceProvider(DravoTec.Wizard.Wizard wizard)
			{
				m_wizard = wizard;
			}

			object IServiceProvider.GetService(Type serviceType) 
			{ 
				if (serviceType.Equals(typeof(IDesignerHost)))
					return m_wizard.DesignSurfaceSite.GetService(serviceType);
				else if (serviceType.Equals(typeof(System.Web.UI.Design.IWebFormsBuilderUIService)))
					return m_wizard.DesignSurfaceSite.GetService(serviceType);
				else if (serviceType.Equals(typeof(System.ComponentModel.ISite)))
					return m_wizard.DesignSurfaceSite;
				else if (serviceType.Name.Equals("IWebFormsDocumentService"))
					return m_wizard.DesignSurfaceSite.GetService(serviceType);
				else if (serviceType == typeof(IWindowsFormsEditorService))
					return this;
				return null;
			}

			void IWindowsFormsEditorService.CloseDropDown() { }
			void IWindowsFormsEditorService.DropDownControl(Control control) { }
			DialogResult IWindowsFormsEditorService.ShowDialog(Form dialog) 
			{ 
				return DialogResult.Cancel; 
			}
		}
		#endregion

		#region [DllImport.Window]
		/// <summary>
		/// Called by OnSaveFileOk to center its popup over the window that is active while the save
		/// dialog is open.
		/// </summary>
		[DllImport("User32.dll")]
		internal static extern IntPtr GetActiveWindow();
		
		[DllImport("User32.dll")]
		internal static extern int GetWindowRect(IntPtr hwnd, ref NativeRect rc);

		/// <summary>
		/// A struct's fields lay out in declaration order, matching the Win32 RECT that
		/// GetWindowRect fills in screen coordinates.
		/// </summary>
		internal struct NativeRect
		{
			public int Left;
			public int Top;
			public int Right;
			public int Bottom;
		}
		#endregion

		/// <summary>
		/// Places the three option panels at the same location and size, with one visible at a
		/// time. All four radios share one CheckedChanged handler, and both Browse links share one
		/// click handler.
		/// </summary>
		void InitializeComponent()
		{
			m_labelMapSourceRegions = new Label();
			m_whatisLabelLink = new LinkLabel();
			m_dataGrid = new WizardDataGrid();
			m_radioDataMatches = new System.Windows.Forms.RadioButton();
			m_radioHelpMeCreate = new System.Windows.Forms.RadioButton();
			m_userPreConfig = new System.Windows.Forms.RadioButton();
			m_radioAssignTunTime = new System.Windows.Forms.RadioButton();
			m_txtFilePath = new TextBox();
			m_linkBrowse = new LinkLabel();
			Label separator1 = new Label();
			Label label1 = new Label();
			label2 = new Label();
			m_panelExplanation = new Panel();
			m_lblDataMatches = new Label();
			m_pictureBoxTip = new PictureBox();
			m_lblFilepath = new Label();
			m_pictureLabelLinkHelp = new PictureBox();
			m_pnlUsePreConfig = new Panel();
			panel2 = new Panel();
			label3 = new Label();
			m_pictureUsePreconfig = new PictureBox();
			m_pnlHelpMeCreate = new Panel();
			panel3 = new Panel();
			label4 = new Label();
			m_pictureHelpMe = new PictureBox();
			m_lblHelpMeFilePath = new Label();
			label5 = new Label();
			m_linkLabelHelpMe = new LinkLabel();
			m_pnlDataGrid = new Panel();
			((System.ComponentModel.ISupportInitialize)(m_dataGrid)).BeginInit();
			m_panelExplanation.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(m_pictureBoxTip)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(m_pictureLabelLinkHelp)).BeginInit();
			m_pnlUsePreConfig.SuspendLayout();
			panel2.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(m_pictureUsePreconfig)).BeginInit();
			m_pnlHelpMeCreate.SuspendLayout();
			panel3.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(m_pictureHelpMe)).BeginInit();
			m_pnlDataGrid.SuspendLayout();
			this.SuspendLayout();
			separator1.BackColor = SystemColors.ControlDark;
			separator1.Location = new System.Drawing.Point(4, 27);
			separator1.Name = "separator1";
			separator1.Size = new System.Drawing.Size(266, 1);
			separator1.TabIndex = 1;
			label1.BackColor = SystemColors.ControlDark;
			label1.Location = new System.Drawing.Point(4, 137);
			label1.Name = "label1";
			label1.Size = new System.Drawing.Size(266, 1);
			label1.TabIndex = 3;
			m_labelMapSourceRegions.AutoSize = true;
			m_labelMapSourceRegions.BackColor = System.Drawing.Color.Transparent;
			m_labelMapSourceRegions.Location = new System.Drawing.Point(4, 4);
			m_labelMapSourceRegions.Name = "m_labelMapSourceRegions";
			m_labelMapSourceRegions.Size = new System.Drawing.Size(147, 13);
			m_labelMapSourceRegions.TabIndex = 9;
			m_labelMapSourceRegions.Text = "Current MapSource Regions :";
			m_whatisLabelLink.AutoSize = true;
			m_whatisLabelLink.BackColor = System.Drawing.Color.Transparent;
			m_whatisLabelLink.Location = new System.Drawing.Point(165, 7);
			m_whatisLabelLink.Name = "m_whatisLabelLink";
			m_whatisLabelLink.Size = new System.Drawing.Size(81, 13);
			m_whatisLabelLink.TabIndex = 2;
			m_whatisLabelLink.TabStop = true;
			m_whatisLabelLink.Text = "Label Link Help";
			m_whatisLabelLink.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(m_whatisLabelLink_LinkClicked);
			m_dataGrid.AllowSorting = false;
			m_dataGrid.BackgroundColor = System.Drawing.Color.Transparent;
			m_dataGrid.BorderStyle = System.Windows.Forms.BorderStyle.None;
			m_dataGrid.CaptionVisible = false;
			m_dataGrid.DataMember = "";
			m_dataGrid.DrawGradientBackgroundAll = false;
			m_dataGrid.FlatMode = true;
			m_dataGrid.HeaderForeColor = System.Drawing.SystemColors.ControlText;
			m_dataGrid.Location = new System.Drawing.Point(5, 23);
			m_dataGrid.Name = "m_dataGrid";
			m_dataGrid.ScrollPosition = 0;
			m_dataGrid.Size = new System.Drawing.Size(261, 81);
			m_dataGrid.TabIndex = 4;
			m_radioDataMatches.AutoSize = true;
			m_radioDataMatches.BackColor = System.Drawing.Color.Transparent;
			m_radioDataMatches.Checked = true;
			m_radioDataMatches.Location = new System.Drawing.Point(9, 35);
			m_radioDataMatches.Name = "m_radioDataMatches";
			m_radioDataMatches.Size = new System.Drawing.Size(248, 17);
			m_radioDataMatches.TabIndex = 5;
			m_radioDataMatches.TabStop = true;
			m_radioDataMatches.Text = "My data matches, I don't need a Label Link File";
			m_radioDataMatches.UseVisualStyleBackColor = false;
			m_radioDataMatches.CheckedChanged += new System.EventHandler(m_radioDataMatches_CheckedChanged);
			m_radioHelpMeCreate.AutoSize = true;
			m_radioHelpMeCreate.BackColor = System.Drawing.Color.Transparent;
			m_radioHelpMeCreate.Location = new System.Drawing.Point(9, 60);
			m_radioHelpMeCreate.Name = "m_radioHelpMeCreate";
			m_radioHelpMeCreate.Size = new System.Drawing.Size(174, 17);
			m_radioHelpMeCreate.TabIndex = 6;
			m_radioHelpMeCreate.Text = "Help me create a Label Link file";
			m_radioHelpMeCreate.UseVisualStyleBackColor = false;
			m_radioHelpMeCreate.CheckedChanged += new System.EventHandler(m_radioDataMatches_CheckedChanged);
			m_userPreConfig.AutoSize = true;
			m_userPreConfig.BackColor = System.Drawing.Color.Transparent;
			m_userPreConfig.Location = new System.Drawing.Point(9, 85);
			m_userPreConfig.Name = "m_userPreConfig";
			m_userPreConfig.Size = new System.Drawing.Size(199, 17);
			m_userPreConfig.TabIndex = 7;
			m_userPreConfig.Text = "Use my preconfigured Label Link File";
			m_userPreConfig.UseVisualStyleBackColor = false;
			m_userPreConfig.CheckedChanged += new System.EventHandler(m_radioDataMatches_CheckedChanged);
			m_radioAssignTunTime.AutoSize = true;
			m_radioAssignTunTime.BackColor = System.Drawing.Color.Transparent;
			m_radioAssignTunTime.Location = new System.Drawing.Point(9, 110);
			m_radioAssignTunTime.Name = "m_radioAssignTunTime";
			m_radioAssignTunTime.Size = new System.Drawing.Size(198, 17);
			m_radioAssignTunTime.TabIndex = 8;
			m_radioAssignTunTime.Text = "I will assign my label links at run-time.";
			m_radioAssignTunTime.UseVisualStyleBackColor = false;
			m_radioAssignTunTime.CheckedChanged += new System.EventHandler(m_radioDataMatches_CheckedChanged);
			m_txtFilePath.Location = new System.Drawing.Point(9, 40);
			m_txtFilePath.Name = "m_txtFilePath";
			m_txtFilePath.Size = new System.Drawing.Size(207, 20);
			m_txtFilePath.TabIndex = 11;
			m_linkBrowse.AutoSize = true;
			m_linkBrowse.BackColor = System.Drawing.Color.Transparent;
			m_linkBrowse.Location = new System.Drawing.Point(220, 40);
			m_linkBrowse.Name = "m_linkBrowse";
			m_linkBrowse.Size = new System.Drawing.Size(42, 13);
			m_linkBrowse.TabIndex = 12;
			m_linkBrowse.TabStop = true;
			m_linkBrowse.Text = "Browse";
			m_linkBrowse.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(m_linkBrowse_LinkClicked);
			label2.AutoSize = true;
			label2.BackColor = System.Drawing.Color.Transparent;
			label2.Location = new System.Drawing.Point(6, 7);
			label2.Name = "label2";
			label2.Size = new System.Drawing.Size(101, 13);
			label2.TabIndex = 13;
			label2.Text = "Label Link Options :";
			m_panelExplanation.Controls.Add(m_lblDataMatches);
			m_panelExplanation.Controls.Add(m_pictureBoxTip);
			m_panelExplanation.Location = new System.Drawing.Point(5, 107);
			m_panelExplanation.Name = "m_panelExplanation";
			m_panelExplanation.Size = new System.Drawing.Size(261, 56);
			m_panelExplanation.TabIndex = 14;
			m_panelExplanation.Paint += new PaintEventHandler(SetUpPaintHandler);
            m_lblDataMatches.BackColor = System.Drawing.Color.Transparent;
            m_lblDataMatches.Location = new System.Drawing.Point(23, 4);
            m_lblDataMatches.Name = "m_lblDataMatches";
            m_lblDataMatches.Size = new System.Drawing.Size(234, 48);
            m_lblDataMatches.TabIndex = 1;
            m_lblDataMatches.Text = "If your data matches the SVG region IDs above then there is no need for a Label Link File.";
            m_pictureBoxTip.BackColor = System.Drawing.Color.Transparent;
            m_pictureBoxTip.Location = new System.Drawing.Point(4, 4);
			m_pictureBoxTip.Name = "m_pictureBoxTip";
			m_pictureBoxTip.Size = new System.Drawing.Size(16, 16);
			m_pictureBoxTip.TabIndex = 0;
			m_pictureBoxTip.TabStop = false;
			m_lblFilepath.AutoSize = true;
			m_lblFilepath.BackColor = System.Drawing.Color.Transparent;
			m_lblFilepath.Location = new System.Drawing.Point(4, 4);
			m_lblFilepath.Name = "m_lblFilepath";
			m_lblFilepath.Size = new System.Drawing.Size(106, 13);
			m_lblFilepath.TabIndex = 15;
			m_lblFilepath.Text = "Label Link File Path :";
			m_pictureLabelLinkHelp.BackColor = System.Drawing.Color.Transparent;
			m_pictureLabelLinkHelp.Location = new System.Drawing.Point(243, 6);
			m_pictureLabelLinkHelp.Name = "m_pictureLabelLinkHelp";
			m_pictureLabelLinkHelp.Size = new System.Drawing.Size(16, 16);
			m_pictureLabelLinkHelp.TabIndex = 16;
			m_pictureLabelLinkHelp.TabStop = false;
			m_pnlUsePreConfig.BackColor = System.Drawing.Color.Transparent;
			m_pnlUsePreConfig.Controls.Add(panel2);
			m_pnlUsePreConfig.Controls.Add(m_lblFilepath);
			m_pnlUsePreConfig.Controls.Add(m_txtFilePath);
			m_pnlUsePreConfig.Controls.Add(m_linkBrowse);
			m_pnlUsePreConfig.Location = new System.Drawing.Point(3, 139);
			m_pnlUsePreConfig.Name = "m_pnlUsePreConfig";
			m_pnlUsePreConfig.Size = new System.Drawing.Size(271, 171);
			m_pnlUsePreConfig.TabIndex = 17;
			m_pnlUsePreConfig.Visible = false;
			panel2.Controls.Add(label3);
			panel2.Controls.Add(m_pictureUsePreconfig);
			panel2.Location = new System.Drawing.Point(5, 89);
			panel2.Name = "panel2";
			panel2.Size = new System.Drawing.Size(261, 74);
			panel2.TabIndex = 16;
			panel2.Paint += new PaintEventHandler(SetUpPaintHandler);
			label3.BackColor = System.Drawing.Color.Transparent;
			label3.Location = new System.Drawing.Point(23, 4);
			label3.Name = "label3";
			label3.Size = new System.Drawing.Size(234, 65);
			label3.TabIndex = 1;
			label3.Text = "Click Browse to select the location where your pre-configured Label Link File is located.\r\nPlease remember that this file must be deployed with your application";
			m_pictureUsePreconfig.BackColor = System.Drawing.Color.Transparent;
			m_pictureUsePreconfig.Location = new System.Drawing.Point(4, 4);
			m_pictureUsePreconfig.Name = "m_pictureUsePreconfig";
			m_pictureUsePreconfig.Size = new System.Drawing.Size(16, 16);
			m_pictureUsePreconfig.TabIndex = 0;
			m_pictureUsePreconfig.TabStop = false;
			m_pnlHelpMeCreate.BackColor = System.Drawing.Color.Transparent;
			m_pnlHelpMeCreate.Controls.Add(panel3);
			m_pnlHelpMeCreate.Controls.Add(m_lblHelpMeFilePath);
			m_pnlHelpMeCreate.Controls.Add(label5);
			m_pnlHelpMeCreate.Controls.Add(m_linkLabelHelpMe);
			m_pnlHelpMeCreate.Location = new System.Drawing.Point(3, 139);
			m_pnlHelpMeCreate.Name = "m_pnlHelpMeCreate";
			m_pnlHelpMeCreate.Size = new System.Drawing.Size(271, 171);
			m_pnlHelpMeCreate.TabIndex = 18;
			m_pnlHelpMeCreate.Visible = false;
			panel3.Controls.Add(label4);
			panel3.Controls.Add(m_pictureHelpMe);
			panel3.Location = new System.Drawing.Point(5, 89);
			panel3.Name = "panel3";
			panel3.Size = new System.Drawing.Size(261, 74);
			panel3.TabIndex = 16;
			panel3.Paint += new PaintEventHandler(SetUpPaintHandler);
			label4.BackColor = System.Drawing.Color.Transparent;
			label4.Location = new System.Drawing.Point(23, 4);
			label4.Name = "label4";
			label4.Size = new System.Drawing.Size(234, 65);
			label4.TabIndex = 1;
			label4.Text = "Click Browse to select a location to save a label link template file.\r\nPlease remember that this file must be deployed with your application";
			m_pictureHelpMe.BackColor = System.Drawing.Color.Transparent;
			m_pictureHelpMe.Location = new System.Drawing.Point(4, 4);
			m_pictureHelpMe.Name = "m_pictureHelpMe";
			m_pictureHelpMe.Size = new System.Drawing.Size(16, 16);
			m_pictureHelpMe.TabIndex = 0;
			m_pictureHelpMe.TabStop = false;
			m_lblHelpMeFilePath.AutoEllipsis = true;
			m_lblHelpMeFilePath.BackColor = System.Drawing.Color.Transparent;
			m_lblHelpMeFilePath.Location = new System.Drawing.Point(6, 58);
			m_lblHelpMeFilePath.Name = "m_lblHelpMeFilePath";
			m_lblHelpMeFilePath.Size = new System.Drawing.Size(256, 13);
			m_lblHelpMeFilePath.TabIndex = 17;
			m_lblHelpMeFilePath.Text = "No path selected.";
			label5.AutoSize = true;
			label5.BackColor = System.Drawing.Color.Transparent;
			label5.Location = new System.Drawing.Point(2, 31);
			label5.Name = "label5";
			label5.Size = new System.Drawing.Size(106, 13);
			label5.TabIndex = 15;
			label5.Text = "Label Link File Path :";
			m_linkLabelHelpMe.AutoSize = true;
			m_linkLabelHelpMe.BackColor = System.Drawing.Color.Transparent;
			m_linkLabelHelpMe.LinkArea = new System.Windows.Forms.LinkArea(6, 6);
			m_linkLabelHelpMe.Location = new System.Drawing.Point(4, 4);
			m_linkLabelHelpMe.Name = "m_linkLabelHelpMe";
			m_linkLabelHelpMe.Size = new System.Drawing.Size(186, 17);
			m_linkLabelHelpMe.TabIndex = 12;
			m_linkLabelHelpMe.TabStop = true;
			m_linkLabelHelpMe.Text = "Click Browse to select your file path.";
			m_linkLabelHelpMe.UseCompatibleTextRendering = true;
			m_linkLabelHelpMe.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(m_linkBrowse_LinkClicked);
			m_pnlDataGrid.BackColor = System.Drawing.Color.Transparent;
			m_pnlDataGrid.Controls.Add(m_labelMapSourceRegions);
			m_pnlDataGrid.Controls.Add(m_dataGrid);
			m_pnlDataGrid.Controls.Add(m_panelExplanation);
			m_pnlDataGrid.Location = new System.Drawing.Point(3, 139);
			m_pnlDataGrid.Name = "m_pnlDataGrid";
			m_pnlDataGrid.Size = new System.Drawing.Size(271, 171);
			m_pnlDataGrid.TabIndex = 18;
			this.Controls.Add(m_pnlHelpMeCreate);
			this.Controls.Add(m_pnlUsePreConfig);
			this.Controls.Add(m_pnlDataGrid);
			this.Controls.Add(m_pictureLabelLinkHelp);
			this.Controls.Add(label2);
			this.Controls.Add(m_radioAssignTunTime);
			this.Controls.Add(m_userPreConfig);
			this.Controls.Add(m_radioHelpMeCreate);
			this.Controls.Add(m_radioDataMatches);
			this.Controls.Add(label1);
			this.Controls.Add(m_whatisLabelLink);
			this.Controls.Add(separator1);
			this.Name = "LabelLinkPage";
			this.Size = new System.Drawing.Size(274, 310);
			((System.ComponentModel.ISupportInitialize)(m_dataGrid)).EndInit();
			m_panelExplanation.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(m_pictureBoxTip)).EndInit();
			((System.ComponentModel.ISupportInitialize)(m_pictureLabelLinkHelp)).EndInit();
			m_pnlUsePreConfig.ResumeLayout(false);
			m_pnlUsePreConfig.PerformLayout();
			panel2.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(m_pictureUsePreconfig)).EndInit();
			m_pnlHelpMeCreate.ResumeLayout(false);
			m_pnlHelpMeCreate.PerformLayout();
			panel3.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(m_pictureHelpMe)).EndInit();
			m_pnlDataGrid.ResumeLayout(false);
			m_pnlDataGrid.PerformLayout();
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		/// <summary>
		/// Shared by the three tip panels. It fills them with the highlight color at alpha 128,
		/// then draws a border one pixel smaller so the right and bottom edges stay inside the
		/// client area.
		/// </summary>
		void SetUpPaintHandler(object sender, PaintEventArgs e)
		{
			Panel panel = (Panel)sender;
			Color backColor = DravoTec.Wizard.Utils.ApplyAlphaToColor(DravoTec.Wizard.Utils.HighLightBackgroundColor, 128);
			using (SolidBrush brush = new SolidBrush(backColor))
			{
				e.Graphics.FillRectangle(brush, e.ClipRectangle);
			}
			Rectangle rect = panel.ClientRectangle;
			e.Graphics.DrawRectangle(SystemPens.InactiveBorder, rect.X, rect.Y, rect.Width - 1, rect.Height - 1);
		}

		/// <summary>
		/// Replaces the DataSet on each load with one row per region, in MaxDetailRegions order.
		/// </summary>
		void DoInitFieldNamesDataSet()
		{
			m_tableFieldsHR = new DataSet("FieldsDataSet");
			DataTable table = new DataTable(FieldsTable);
			DataColumn column = new DataColumn("SVG");
			table.Columns.Add(column);
			m_tableFieldsHR.Tables.Add(table);

			// one row per map region
			foreach (MapRegion region in m_map.MaxDetailRegions)
			{
				DataRow row = table.NewRow();
				row["SVG"] = region.SvgText;
				table.Rows.Add(row);
			}
		}

		void DoBindingFieldNames()
		{
			m_dataGrid.SetDataBinding(m_tableFieldsHR, FieldsTable);
		}

		void DoUpdateDataGridTableStyle()
		{
			DataGridTableStyle tableStyle = new DataGridTableStyle();
			tableStyle.MappingName = FieldsTable;

			// The column fills the grid less any visible scroll bar; for example, a 261-pixel grid
			// with a 17-pixel bar gives 244.
			int scrollWidth = m_scrolledBar.IsVisible ? m_scrolledBar.Width : 0;
			int columnWidth = m_dataGrid.Width - scrollWidth;

			ColumnStructure structure = new ColumnStructure();
			structure.MappingName = "SVG";
			structure.HeaderText = "SVG Region IDs";
			structure.Width = columnWidth;
			structure.ControlType = typeof(DataGridLabelColumn);
			// The cast relies on ControlType being set to DataGridLabelColumn above.
			DataGridLabelColumn column = (DataGridLabelColumn)DataGridTextBoxColumnBase.CreateColumnObject(structure, 0);
			tableStyle.GridColumnStyles.Add(column);

			tableStyle.PreferredRowHeight = m_scrolledWidth;
			tableStyle.RowHeadersVisible = false;
			tableStyle.HeaderBackColor = SystemColors.Control;
			tableStyle.HeaderForeColor = SystemColors.WindowText;
			tableStyle.AllowSorting = false;
			tableStyle.GridLineColor = SystemColors.InactiveBorder;
			tableStyle.GridLineStyle = DataGridLineStyle.None;

			// Clearing first matters because a DataGrid rejects a second table style with the same
			// MappingName.
			m_dataGrid.TableStyles.Clear();
			m_dataGrid.TableStyles.Add(tableStyle);

			SetAllowNew(false);
		}

		void ResetState()
		{
			m_dataGrid.TableStyles.Clear();
			// Drops the binding to the old DataSet before DoInitFieldNamesDataSet builds a new
			// one.
			m_dataGrid.DataSource = null;
		}

		void SetAllowNew(bool allowNew)
		{
			// A bound DataTable is exposed through a DataView. Turning off AllowNew removes the
			// grid's append row, so no rows can be added.
			CurrencyManager manager = (CurrencyManager)m_dataGrid.BindingContext[m_dataGrid.DataSource, m_dataGrid.DataMember];
			((DataView)manager.List).AllowNew = allowNew;
		}

		/// <summary>
		/// Reads the horizontal DPI once into s_dpiX and multiplies before dividing so that
		/// truncation happens once: 20 at 120 DPI gives 2400/96 = 25.
		/// </summary>
		static int AdjustToSysScaleH(int value)
		{
			if (s_dpiX < 0)
			{
				Graphics graphics = Graphics.FromHwnd(IntPtr.Zero);
				if (graphics != null)
					s_dpiX = (int)graphics.DpiX;
				graphics.Dispose();
			}

			long scaled = value * s_dpiX;
			return (int)(scaled / 96L);
		}

		/// <summary>
		/// CheckedChanged fires for the radio being cleared as well as the one being set, so every
		/// state is recomputed from all four radios. The grid panel serves two options, each with
		/// its own tip text.
		/// </summary>
		void m_radioDataMatches_CheckedChanged(object sender, EventArgs e)
		{
			m_pnlDataGrid.Visible = m_radioDataMatches.Checked || m_radioAssignTunTime.Checked;
			m_pnlUsePreConfig.Visible = m_userPreConfig.Checked;
			m_pnlHelpMeCreate.Visible = m_radioHelpMeCreate.Checked;

			if (m_radioDataMatches.Checked)
			{
				m_lblDataMatches.Text = "If your data matches the SVG region IDs above then there is no need for a Label Link File.";
			}
			else if (m_radioAssignTunTime.Checked)
			{
				m_lblDataMatches.Text = "Select this option if you do not wish to link your data labels with the SVG Region IDs at this time.";
			}
		}

		/// <summary>
		/// Takes a project path from the host service when there is one, and caches the first
		/// non-empty result in m_projectPath. In create mode it saves the map's template XML to the
		/// chosen file; on other platforms it then rewrites the path relative to the project.
		/// Otherwise it takes an existing path from the property editor or an open dialog. Any
		/// cancel returns before the text box changes.
		/// </summary>
		void m_linkBrowse_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
		{
			string path = null;
			ISite site = m_wizard.DesignSurfaceSite;
			if (site != null)
			{
				ISFXDesignerHostService hostService = site.GetService(typeof(ISFXDesignerHostService)) as ISFXDesignerHostService;
				if (hostService != null)
					path = hostService.ProjectPath;
			}

			if (string.IsNullOrEmpty(m_projectPath))
			{
				if (!string.IsNullOrEmpty(path))
					m_projectPath = path;
				else
					m_projectPath = DravoTec.WinForms.Maps.Editors.MapExternalEditor.GetProjectPath(site);
			}

			if (m_radioHelpMeCreate.Checked)
			{
				bool isWinForms = m_wizard.ComponentPlatform == "WinForms";

				// Fetches the template once and reuses it on later clicks.
				if (m_dummyLabelLinkFile == null)
					m_dummyLabelLinkFile = m_map.DummyLabelLinkFile;

				SaveFileDialog saveDialog = new SaveFileDialog();
				saveDialog.Title = "Save a LabelLink File";
				saveDialog.Filter = "Xml Files (*.xml)|*.xml";
				saveDialog.DefaultExt = "xml";
				saveDialog.InitialDirectory = m_projectPath;
				if (!isWinForms)
					saveDialog.FileOk += new CancelEventHandler(OnSaveFileOk);

				if (saveDialog.ShowDialog(m_wizard) != DialogResult.OK)
					return;
				if (string.IsNullOrEmpty(saveDialog.FileName))
					return;

				Stream stream = saveDialog.OpenFile();
				if (stream == null)
					return;
				m_dummyLabelLinkFile.Save(stream);
				stream.Close();

				if (isWinForms)
				{
					path = saveDialog.FileName;
				}
				else
				{
					// For example, project C:\Site with the file C:\Site\maps\a.xml gives
					// "~\maps\a.xml", then "~/maps/a.xml".
					path = "~" + saveDialog.FileName.Remove(0, m_projectPath.Length);
					path = path.Replace('\\', '/');
				}

				m_linkLabelHelpMe.Text = "Click Browse to select another path.";
			}
			else
			{
				// With no host project path, the LabelLinkFile property's own editor supplies the
				// path through EditorServiceProvider.
				if (string.IsNullOrEmpty(path))
				{
					UITypeEditor editor = GetLabelLinkEditor();
					if (editor == null)
						return;

					path = (string)editor.EditValue(new TypeDescriptorImpl(m_map, m_wizard.DesignSurfaceSite, "LabelLinkFile"), new EditorServiceProvider(m_wizard), null);
				}
				else
				{
					OpenFileDialog openDialog = new OpenFileDialog();
					openDialog.Title = "Select a LabelLink File";
					openDialog.Filter = "Xml Files (*.xml)|*.xml";
					openDialog.DefaultExt = "xml";
					openDialog.InitialDirectory = m_projectPath;
					if (openDialog.ShowDialog() != DialogResult.OK)
						return;

					path = openDialog.FileName;
				}
			}

			// AutoEllipsis may cut the label, so a tooltip shows the full path; the text box
			// receives the value that Next stores.
			m_lblHelpMeFilePath.Text = path;
			if (m_toolTip == null)
				m_toolTip = new ToolTip();
			m_toolTip.SetToolTip(m_lblHelpMeFilePath, m_lblHelpMeFilePath.Text);
			m_txtFilePath.Text = path;
		}

		/// <summary>
		/// Used only on non-WinForms platforms. It accepts names containing the project path;
		/// otherwise it shows an error and sets Cancel so the save dialog stays open.
		/// </summary>
		void OnSaveFileOk(object sender, CancelEventArgs e)
		{
			SaveFileDialog dialog = (SaveFileDialog)sender;
			if (dialog.FileName.StartsWith(m_projectPath, StringComparison.OrdinalIgnoreCase))
				return;

			ErrorPopup popup = new ErrorPopup();
			NativeRect rect = new NativeRect();
			IntPtr activeWindow = GetActiveWindow();
			Point location;

			// center the popup over the active window, or over the wizard
			if (activeWindow != IntPtr.Zero)
			{
				GetWindowRect(activeWindow, ref rect);
				// For example, a window spanning 100 to 700 with a 200-wide popup gives left 100 +
				// 300 - 100 = 300.
				location = new Point(rect.Left + (rect.Right - rect.Left) / 2 - popup.Width / 2, rect.Top + (rect.Bottom - rect.Top) / 2 - popup.Height / 2);
			}
			else
			{
				int x = m_wizard.Location.X + m_wizard.Width / 2 - popup.Width / 2;
				location = new Point(x, m_wizard.Location.Y + m_wizard.Height / 2 - popup.Height / 2);
			}

			Point screenLocation = m_wizard.PointToScreen(location);
			popup.Location = m_wizard.PointToClient(screenLocation);
			popup.Font = this.Font;
			popup.Message = "The file must be in the Project Directory";
			popup.ShowDialog(this);
			popup.Dispose();
			e.Cancel = true;
		}

		/// <summary>
		/// Overlays the help panel on the page and turns navigation off. OnHelpPanelVisibleChanged
		/// turns it back on when the panel hides.
		/// </summary>
		void m_whatisLabelLink_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
		{
			LabelLinkHelpPanel helpPanel = new LabelLinkHelpPanel();
			helpPanel.VisibleChanged += new EventHandler(OnHelpPanelVisibleChanged);
			helpPanel.Font = this.Font;
			helpPanel.Location = this.Location;
			this.Controls.Add(helpPanel);
			helpPanel.BringToFront();
			m_wizard.ToggleNavigationButtons(false, true);
		}

		void OnHelpPanelVisibleChanged(object sender, EventArgs e)
		{
			LabelLinkHelpPanel helpPanel = (LabelLinkHelpPanel)sender;
			m_wizard.ToggleNavigationButtons(!helpPanel.Visible, true);
		}

		/// <summary>
		/// Reads the design-time component's Extensions through reflection and takes only the first
		/// extension whose type name equals the map's. It cuts the EditorAttribute's type name at
		/// the first comma, because Assembly.CreateInstance takes a plain type name. Returns null
		/// when there is no collection, no matching extension or no editor attribute.
		/// </summary>
		UITypeEditor GetLabelLinkEditor()
		{
			UITypeEditor editor = null;
			Type componentType = m_wizard.DesignTimeComponent.GetType();
			PropertyInfo property = componentType.GetProperty("Extensions");
			ICollection extensions = property.GetValue(m_wizard.DesignTimeComponent, null) as ICollection;
			if (extensions == null)
				return editor;

			foreach (object extension in extensions)
			{
				if (extension.GetType().Name != m_map.GetType().Name)
					continue;

				property = extension.GetType().GetProperty("LabelLinkFile");
				Attribute[] attributes = Attribute.GetCustomAttributes(property);
				foreach (Attribute attribute in attributes)
				{
					if (attribute.GetType() != typeof(EditorAttribute))
						continue;

					EditorAttribute editorAttribute = attribute as EditorAttribute;
					string typeName = editorAttribute.EditorTypeName;
					int comma = typeName.IndexOf(',');
					if (comma > -1)
						typeName = typeName.Substring(0, comma);

					editor = (UITypeEditor)extension.GetType().Assembly.CreateInstance(typeName);
					break;
				}
				break;
			}

			return editor;
		}

		#region data
		private DravoTec.Wizard.Wizard m_wizard;    // wizard (for components)
		private PageInfo          m_info;          // page (for settings)

		private Chart             m_chart;         // registered chart component
		private DravoTec.WinForms.Maps.Map m_map;

		/// <summary>
		/// Rebuilt by every LoadState and bound to the grid.
		/// </summary>
		private DataSet           m_tableFieldsHR;  // source DataSet - fields holder
		private EmbeddedScrollBar m_scrolledBar;   // scroller of data

		private int               m_scrolledWidth; // scrolled table optimal item height (in pixels)

		/// <summary>
		/// Template XML taken from the map on the first create-mode Browse click.
		/// </summary>
		private XmlDocument m_dummyLabelLinkFile;
		/// <summary>
		/// Shows the full path of the help-me label; created on the first Browse click.
		/// </summary>
		private ToolTip m_toolTip;
        /// <summary>
        /// Set on the first Browse click, then used as the dialogs' initial directory and as the
        /// base for relative paths.
        /// </summary>
        private string m_projectPath;

		/// <summary>
		/// Stays -1 until the first AdjustToSysScaleH call; shared by all instances.
		/// </summary>
		private static int s_dpiX = -1;
		#endregion
		#endregion

        /// <summary>
        /// Next and the shared CheckedChanged handler read these four radios to choose the visible
        /// panel and the stored path.
        /// </summary>
        private RadioButton m_radioDataMatches;
        private RadioButton m_radioHelpMeCreate;
        private RadioButton m_userPreConfig;
        private RadioButton m_radioAssignTunTime;
        private Label m_labelMapSourceRegions;
        private LinkLabel m_whatisLabelLink;
		private WizardDataGrid m_dataGrid;
        private Label m_lblDataMatches;
        private PictureBox m_pictureBoxTip;
        private PictureBox m_pictureLabelLinkHelp;
        private Label m_lblFilepath;
        /// <summary>
        /// Holds the path Next stores on the map; LoadState and Browse fill it, and the user may
        /// also type into it.
        /// </summary>
        private TextBox m_txtFilePath;
        private LinkLabel m_linkBrowse;
        private Panel m_pnlUsePreConfig;
        private Label label2;
        private Panel m_panelExplanation;
        private Panel m_pnlHelpMeCreate;
        private Panel panel2;
        private Label label3;
        private PictureBox m_pictureUsePreconfig;
        private Panel panel3;
        private Label label4;
        private PictureBox m_pictureHelpMe;
        private Label m_lblHelpMeFilePath;
        private Label label5;
        private LinkLabel m_linkLabelHelpMe;
        private Panel m_pnlDataGrid;
	}
	#endregion
}
