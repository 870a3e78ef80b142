/*
 * Lets the user pick a chart type and one of its variants, checks that variant against the bound
 * data, and applies it to the wizard's preview chart. PrepareDependencies compiles the sample
 * functions from the page's Types node and fills the type combo. Picking a type or a 2D/3D radio
 * rebuilds the variant list, shown as icons or as text. Picking a variant runs isValidGallery,
 * which tests it on a scratch chart before the preview chart is touched. Every trial starts from
 * the chart snapshot taken in Init, so earlier trials never carry over into later ones.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.IO;
using System.Windows.Forms;
using System.Xml;

using DravoTec.WinForms;
using DravoTec.WinForms.Internal;
using DravoTec.Wizard.HelperControls;

namespace DravoTec.Wizard
{
	#region class GalleryPage
	[ToolboxItem(false)]
	public sealed class GalleryPage : UserControl, IWizardPage, IWizardCompiler
	{
		#region Constants
		/// <summary>
		/// Width and height in pixels of one gallery icon; strip images are a row of squares of
		/// this size, so an icon's x offset is its index times 48.
		/// </summary>
		const int GALLERY_ICON_HEIGHT = 48;
		#endregion
		#region Fields
		private DravoTec.WinForms.Chart m_chart;
		private System.ComponentModel.Container components;
		private Wizard m_wizForm;
		private System.Windows.Forms.Panel m_panelImages;
		private PagedItemView m_clvIcons;
		private System.Windows.Forms.ListBox m_lbxTexts;
		private System.Drawing.Image m_imgTypesCombo;
		private System.Drawing.Image m_imgTypesStrip;
		private ChartCodeBuilder m_codeBuilder;
		private System.Xml.XmlElement m_nGallery;
		private System.Windows.Forms.ComboBox m_cmbChartTypes;
		private System.Windows.Forms.RadioButton m_radio2D;
		private System.Windows.Forms.RadioButton m_radio3D;
		private DravoTec.Wizard.HelperControls.InfoLabel m_tip;
		/// <summary>
		/// Preview chart state exported once in Init; each trial chart and each applied variant is
		/// imported from here first.
		/// </summary>
		private System.IO.MemoryStream m_swMemoryChartState;
		private bool m_bValidated;
		private PageInfo m_pageInfo;
		private System.Windows.Forms.Label m_lblGallery;
		/// <summary>
		/// Set from the ShowComboIcons setting; when false the combo draws labels only.
		/// </summary>
		private bool m_bShowIcons;
		#endregion
		#region Constructors
		/// <summary>
		/// The icon view and the list box both take the hidden m_panelImages' bounds and tab index
		/// and sit over it; UpdateChartTypes shows exactly one of them. Both raise OnGalleryChanged
		/// when their selection changes.
		/// </summary>
		public GalleryPage()
		{
			SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.UserPaint, true);
			InitializeComponent();
			this.m_bShowIcons = true;
			this.m_imgTypesCombo = new System.Drawing.Bitmap(GetType(), "Res.ChartTypesCombo.png");
			this.m_imgTypesStrip = new System.Drawing.Bitmap(GetType(), "Res.GalleryStrip.png");
			this.m_clvIcons = new PagedItemView();
			this.m_clvIcons.SelectionChanged += new System.EventHandler(OnGalleryChanged);
			this.m_clvIcons.Location = m_panelImages.Location;
			this.m_clvIcons.Size = m_panelImages.Size;
			this.m_clvIcons.TabIndex = m_panelImages.TabIndex;
			this.m_clvIcons.ItemSize = new Size(GALLERY_ICON_HEIGHT, GALLERY_ICON_HEIGHT);
			this.m_clvIcons.BackColor = System.Drawing.Color.Transparent;
			int xOuterBorderSpacing = Utils.LogicalToPhysical(5), xInnerBorderSpacing = Utils.LogicalToPhysical(5);
			int yOuterBorderSpacing = 0, yInnerBorderSpacing = 0;
			this.m_clvIcons.SetAnchors(new Point(xOuterBorderSpacing, yOuterBorderSpacing), new Point(xInnerBorderSpacing, yInnerBorderSpacing));
			this.m_clvIcons.ItemMargin = new Size(Utils.LogicalToPhysical(8), Utils.LogicalToPhysical(8));
			Controls.Add(this.m_clvIcons);
			this.m_lbxTexts = new ListBox();
			this.m_lbxTexts.Location = m_panelImages.Location;
			this.m_lbxTexts.Size = m_panelImages.Size;
			this.m_lbxTexts.TabIndex = m_panelImages.TabIndex;
			this.m_lbxTexts.SelectedIndexChanged += new System.EventHandler(OnGalleryChanged);
			// the list shows each item by its name
			this.m_lbxTexts.DisplayMember = "Text";
			Controls.Add(this.m_lbxTexts);
		}
		#endregion
		#region Methods
		#region Overridden
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (components != null) components.Dispose();
				this.m_imgTypesCombo.Dispose();
				this.m_imgTypesStrip.Dispose();
				this.m_swMemoryChartState.Close();
			}
			base.Dispose (disposing);
		}
		/// <summary>
		/// The brush is sized to the whole client rectangle even when only the clip area is filled,
		/// so partial repaints match the rest of the background.
		/// </summary>
		protected override void OnPaint(PaintEventArgs e)
		{
			using (Brush brush = DravoTec.Designer.ShadowedForm.CreateBackgroundBrush(this.ClientRectangle))
			{
				e.Graphics.FillRectangle(brush, e.ClipRectangle);
			}
		}
		#endregion
		#region Designer
		private void InitializeComponent()
		{
			this.m_lblGallery = new System.Windows.Forms.Label();
			this.m_panelImages = new System.Windows.Forms.Panel();
			this.m_cmbChartTypes = new System.Windows.Forms.ComboBox();
			this.m_radio2D = new System.Windows.Forms.RadioButton();
			this.m_radio3D = new System.Windows.Forms.RadioButton();
			this.m_tip = new DravoTec.Wizard.HelperControls.InfoLabel();
			System.Windows.Forms.Label separator1 = new System.Windows.Forms.Label();
			System.Windows.Forms.Label separator2 = new System.Windows.Forms.Label();
			this.SuspendLayout();
			// 
			// m_lblGallery
			// 
			this.m_lblGallery.AutoSize = true;
			this.m_lblGallery.BackColor = System.Drawing.Color.Transparent;
			this.m_lblGallery.Location = new System.Drawing.Point(7, 9);
			this.m_lblGallery.Margin = new System.Windows.Forms.Padding(3, 3, 0, 2);
			this.m_lblGallery.Name = "m_galleryLabel";
			this.m_lblGallery.Size = new System.Drawing.Size(42, 13);
			this.m_lblGallery.TabIndex = 0;
			this.m_lblGallery.Text = "&Gallery:";
			// 
			// separator1
			// 
			separator1.BackColor = System.Drawing.SystemColors.ControlDark;
			separator1.Location = new System.Drawing.Point(4, 32);
			separator1.Margin = new System.Windows.Forms.Padding(3, 1, 3, 3);
			separator1.Name = "separator1";
			separator1.Size = new System.Drawing.Size(264, 1);
			separator1.TabIndex = 1;
			// 
			// separator2
			// 
			separator2.BackColor = System.Drawing.SystemColors.ControlDark;
			separator2.Location = new System.Drawing.Point(4, 238);
			separator2.Margin = new System.Windows.Forms.Padding(3, 1, 3, 3);
			separator2.Name = "separator2";
			separator2.Size = new System.Drawing.Size(266, 1);
			separator2.TabIndex = 0;
			separator2.Visible = false;
			// 
			// m_panelImages
			// 
			this.m_panelImages.Location = new System.Drawing.Point(7, 35);
			this.m_panelImages.Margin = new System.Windows.Forms.Padding(3, 0, 3, 3);
			this.m_panelImages.Name = "m_panelImages";
			this.m_panelImages.Size = new System.Drawing.Size(261, 206);
			this.m_panelImages.TabIndex = 5;
			this.m_panelImages.Visible = false;
			// 
			// m_cmbChartTypes
			// 
			this.m_cmbChartTypes.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawFixed;
			this.m_cmbChartTypes.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.m_cmbChartTypes.ForeColor = System.Drawing.SystemColors.WindowText;
			this.m_cmbChartTypes.FormattingEnabled = true;
			this.m_cmbChartTypes.Location = new System.Drawing.Point(52, 5);
			this.m_cmbChartTypes.Margin = new System.Windows.Forms.Padding(1, 3, 3, 3);
			this.m_cmbChartTypes.MaxDropDownItems = 20;
			this.m_cmbChartTypes.Name = "m_cmbChartTypes";
			this.m_cmbChartTypes.Size = new System.Drawing.Size(139, 21);
			this.m_cmbChartTypes.TabIndex = 1;
			this.m_cmbChartTypes.DrawItem += new System.Windows.Forms.DrawItemEventHandler(this.OnComboDraw);
			this.m_cmbChartTypes.SelectedIndexChanged += new System.EventHandler(this.OnChartTypeChanged);
			// 
			// m_radio2D
			// 
			this.m_radio2D.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
			this.m_radio2D.AutoSize = true;
			this.m_radio2D.BackColor = System.Drawing.Color.Transparent;
			this.m_radio2D.Checked = true;
			this.m_radio2D.Location = new System.Drawing.Point(198, 7);
			this.m_radio2D.Margin = new System.Windows.Forms.Padding(3, 3, 1, 3);
			this.m_radio2D.Name = "m_radio2D";
			this.m_radio2D.Size = new System.Drawing.Size(39, 17);
			this.m_radio2D.TabIndex = 2;
			this.m_radio2D.TabStop = true;
			this.m_radio2D.Text = "&2D";
			this.m_radio2D.UseVisualStyleBackColor = false;
			this.m_radio2D.CheckedChanged += new System.EventHandler(this.OnChartStyleChanged);
			// 
			// m_radio3D
			// 
			this.m_radio3D.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
			this.m_radio3D.AutoSize = true;
			this.m_radio3D.BackColor = System.Drawing.Color.Transparent;
			this.m_radio3D.Location = new System.Drawing.Point(235, 7);
			this.m_radio3D.Margin = new System.Windows.Forms.Padding(1, 3, 3, 3);
			this.m_radio3D.Name = "m_radio3D";
			this.m_radio3D.Size = new System.Drawing.Size(39, 17);
			this.m_radio3D.TabIndex = 3;
			this.m_radio3D.Text = "3D";
			this.m_radio3D.UseVisualStyleBackColor = false;
			this.m_radio3D.CheckedChanged += new System.EventHandler(this.OnChartStyleChanged);
			// 
			// m_tip
			// 
			this.m_tip.Location = new System.Drawing.Point(7, 244);
			this.m_tip.Name = "m_tip";
			this.m_tip.Size = new System.Drawing.Size(261, 63);
			this.m_tip.TabIndex = 7;
			this.m_tip.Visible = false;
			// 
			// GalleryPage
			// 
			this.Controls.Add(separator2);
			this.Controls.Add(separator1);
			this.Controls.Add(this.m_tip);
			this.Controls.Add(this.m_radio3D);
			this.Controls.Add(this.m_radio2D);
			this.Controls.Add(this.m_lblGallery);
			this.Controls.Add(this.m_cmbChartTypes);
			this.Controls.Add(this.m_panelImages);
			this.Name = "GalleryPage";
			this.Size = new System.Drawing.Size(274, 310);
			this.ResumeLayout(false);
			this.PerformLayout();
		}
		#endregion
		/// <summary>
		/// The label auto-sizes, so its width after the text change shows how much room the new
		/// title takes. If it grew, the combo moves right and shrinks by the same amount, keeping
		/// its right edge: a label going from 42 to 60 pixels gives delta 18, moving the combo X
		/// from 52 to 70 and its width from 139 to 121. A shorter title leaves the combo as it is.
		/// </summary>
		private void setComboTitle(string title)
		{
			int oldWidth = m_lblGallery.Width;
			m_lblGallery.Text = title;
			int delta = m_lblGallery.Width - oldWidth;
			if (delta > 0)
			{
				m_cmbChartTypes.Location = new Point(m_cmbChartTypes.Location.X + delta, m_cmbChartTypes.Location.Y);
				m_cmbChartTypes.Width -= delta;
				m_cmbChartTypes.BringToFront();
			}
		}
		#region IWizardCompiled implementation
		/// <summary>
		/// Keeps the preview chart and exports its current state as the snapshot that
		/// restoreChartState reloads before each trial. After that it reads the optional WizardForm
		/// element; without a page element or WizardForm it stops once the snapshot is taken.
		/// ShowComboIcons turns icons off for any text other than exactly True.
		/// </summary>
		void IWizardPage.Init(Wizard form, PageInfo pageInfo)
		{
			this.m_wizForm = form;
			this.m_chart = this.m_wizForm.ComponentPreview.Chart;

			this.m_swMemoryChartState = new MemoryStream();
			this.m_chart.Export(this.m_swMemoryChartState);

			m_clvIcons.ItemImage = this.m_imgTypesStrip;

			XmlElement mainPageNode = pageInfo.XmlElement;
			XmlElement form2GNode;
			XmlElement node;
			if (mainPageNode == null) return;
			if (null == (form2GNode = mainPageNode["WizardForm"])) return;
			node = form2GNode["Title"];
			if (node != null) m_wizForm.Text = node.InnerText;
			node = form2GNode["ComboTitle"];
			if (node != null) setComboTitle(node.InnerText);
			node = form2GNode["ShowComboIcons"];
			if (node != null) this.m_bShowIcons = node.InnerText == "True";
		}
		/// <summary>
		/// Accept stays disabled on entry until UpdateGallery validates a variant.
		/// </summary>
		bool IWizardPage.LoadState(object state, PageInfo pageInfo)
		{
			pageInfo.AcceptEnabled = false;
			this.m_wizForm.UpdateNavigationButtons();
			return true;
		}
		bool IWizardPage.ValidateNext()
		{
			return true;
		}
		IWizardPage IWizardPage.Next(ref object state, PageInfo currentPage)
		{
			return null;
		}
		#endregion
		#region Chart type list
		/// <summary>
		/// Collects the selected type's variant elements whose ThreeD attribute matches the radio
		/// state, where "0" means 2D; every element needs a ThreeD attribute. If none match, the
		/// loop flips the mode and collects the other kind: with 2D checked and only 3D variants,
		/// the first pass adds nothing and the second adds all the 3D ones.
		/// </summary>
		private void UpdateChartTypes()
		{
			ChartTypeItem item = (ChartTypeItem)m_cmbChartTypes.SelectedItem;
			bool b3D = m_radio3D.Checked;
			int count = 0;
			bool bHas2D = false, bHas3D = false;
			ArrayList items = new ArrayList();
			do
			{
				foreach (XmlNode node in item)
				{
					if (node.NodeType != XmlNodeType.Element) continue;
					bool bNode3D = node.Attributes.GetNamedItem("ThreeD").Value != "0";
					if (bNode3D) bHas3D = true;
					else bHas2D = true;
					if (b3D != bNode3D) continue;
					items.Add(createGalleryItem(node, item));
					count ++;
				}
				b3D = !b3D;
			} while (count == 0 && b3D != m_radio3D.Checked);

			// The radios show only when the type has both kinds. The combo's right edge is moved
			// to 7 pixels left of the 2D radio, or flush with the gallery area when the radios are
			// hidden.
			bool bShowRadios = bHas2D && bHas3D;
			m_radio2D.Visible = bShowRadios;
			m_radio3D.Visible = bShowRadios;
			int right = bShowRadios ? m_radio2D.Left - 7 : m_panelImages.Bounds.Right;
			if (m_cmbChartTypes.Bounds.Right != right)
				m_cmbChartTypes.Width += right - m_cmbChartTypes.Bounds.Right;

			// Only one view is filled and shown, chosen by the type's ShowTextOnly flag; the tip
			// and Accept are reset because no variant is selected yet.
			fillTextList(item.GetShowTextOnly(), ref items);
			fillIconView(!item.GetShowTextOnly(), ref items);
			m_tip.Visible = false;
			m_pageInfo.AcceptEnabled = false;
			m_wizForm.UpdateNavigationButtons();
		}
		/// <summary>
		/// Missing attributes fall back to null or zero. The icon index is shifted by the type's
		/// icon count, so a type with external icons points past the built-in ones: 10 built-in
		/// icons and Icon="2" give index 12. Numeric attributes go through int.Parse and
		/// long.Parse, so a non-numeric value throws.
		/// </summary>
		private ItemComparer createGalleryItem(XmlNode node, ChartTypeItem type)
		{
			XmlAttribute attr = node.Attributes["FUNC"];
			string func = null;
			if (attr != null) func = attr.Value;
			attr = node.Attributes["Text"];
			string text = null;
			if (attr != null) text = attr.Value;
			attr = node.Attributes["Icon"];
			int icon = 0;
			if (attr != null) icon = int.Parse(attr.Value) + type.GetIconCount();
			attr = node.Attributes["Tip"];
			string tip = null;
			if (attr != null) tip = attr.Value;
			attr = node.Attributes["RequiredSeries"];
			int requiredSeries = 0;
			if (attr != null) requiredSeries = int.Parse(attr.Value);
			attr = node.Attributes["ValidationHint"];
			long validationHint = 0;
			if (attr != null) validationHint = long.Parse(attr.Value);
			return new ItemComparer(func, text, type.GetLabel(), true, tip, icon, requiredSeries, validationHint);
		}
		private void fillTextList(bool bShow, ref ArrayList items)
		{
			this.m_lbxTexts.Visible = bShow;
			if (!bShow) return;
			this.m_lbxTexts.Items.Clear();
			foreach (ItemComparer item in items)
				this.m_lbxTexts.Items.Add(item);
			this.m_lbxTexts.SuspendLayout();
			this.m_lbxTexts.ResumeLayout(true);
		}
		private void fillIconView(bool bShow, ref ArrayList items)
		{
			this.m_clvIcons.Visible = bShow;
			if (bShow)
			{
				this.m_clvIcons.SuspendLayout();
				this.m_clvIcons.Clear();
				foreach (ItemComparer item in items)
					this.m_clvIcons.AddItem(item);
				// No variant starts selected, so the preview changes only after the user picks
				// one.
				this.m_clvIcons.SelectedIndex = -1;
				this.m_clvIcons.ResumeLayout(true);
			}
			this.m_tip.Visible = false;
			this.m_pageInfo.AcceptEnabled = false;
			this.m_wizForm.UpdateNavigationButtons();
		}
		#endregion
		#region IWizardCompiler implementation
		/// <summary>
		/// m_wizForm and m_pageInfo must be set first, because setting SelectedIndex at the end
		/// raises OnChartTypeChanged, and UpdateChartTypes then uses both. The Types node and the
		/// code builder are cached across calls, but the builder is reset and its assembly rebuilt
		/// on every call.
		/// </summary>
		void IWizardCompiler.PrepareDependencies(Wizard wizardForm, PageInfo pageInfo)
		{
			this.m_wizForm = wizardForm;
			this.m_pageInfo = pageInfo;
			int g = 0;
			XmlElement pageNode = pageInfo.XmlElement;
			if (null == this.m_nGallery)
				this.m_nGallery = pageNode["Types"];
			// Cache API info for each chart type we handle
			if (null == this.m_codeBuilder)
				this.m_codeBuilder = new ChartCodeBuilder();
			if (this.m_nGallery == null || !this.m_nGallery.HasChildNodes) return;

			XmlNodeList typeNodes = this.m_nGallery.ChildNodes;
			this.m_codeBuilder.ResetState();
			this.m_codeBuilder.FolderPath = wizardForm.WizardPath;
			this.m_codeBuilder.BuildAssembly(typeNodes, pageNode, wizardForm);
			// Only TYPE children become combo entries. LoadStripImage may append a type's external
			// icons to the shared strip, replacing m_imgTypesStrip.
			foreach (XmlNode nTypeNode in typeNodes)
			{
				if (nTypeNode.Name != "TYPE") continue;
				ChartTypeItem gci = new ChartTypeItem(nTypeNode);
				gci.LoadStripImage(ref this.m_imgTypesStrip);
				m_cmbChartTypes.Items.Add(gci);
				g ++;
			}

			// The first type shown comes from the Types node's SelectedIndex attribute, or 0 when
			// it is absent.
			int selectedIndex = 0;
			XmlAttribute attr = this.m_nGallery.Attributes["SelectedIndex"];
			if (attr != null) selectedIndex = int.Parse(attr.Value);
			m_cmbChartTypes.SelectedIndex = selectedIndex;
		}
		#endregion
		#region Gallery validation
		/// <summary>
		/// With a data source and a design-time table, the variant first runs on a scratch chart to
		/// learn its gallery and whether it uses FromValues or XValues. The cross-tab, series-count
		/// and validation-hint checks then run in that order. The first failure returns at once,
		/// leaving the preview chart untouched. On success, or with no data, the preview is
		/// restored from the snapshot, reset with the ResetChart sample, its field usages adjusted,
		/// the data provider refreshed, and then the variant's Key run as a sample function.
		/// </summary>
		private bool isValidGallery(ItemComparer gi, out string error)
		{
			error = null;
			IDataWizard w = this.m_wizForm;
			DataTable dt = w.DesignTimeDataTable;
			bool bCurrentXValues = false, bFromValues = false, bXValues = false;
			Cursor curBackup = Cursor;
			this.Cursor = Cursors.WaitCursor;
			if (this.m_wizForm.IsDataSourceAssigned && dt != null)
			{
				// Read from the preview chart as it stands, before the restore below.
				bCurrentXValues = (m_chart.RandomData.Style & RandomDataStyles.XValues) != 0;
				Gallery gallery;
				IGalleryType galleryInfo = assignGalleryAttribute(gi, out bFromValues, out bXValues, out gallery);
				bool isValid = validateCrossTab(galleryInfo, gallery, bXValues, out error);
				if (isValid)
					isValid = validateRequirements(galleryInfo, gallery, gi.Weight, bCurrentXValues, bFromValues, bXValues, out error);
				if (isValid)
					isValid = validateHint(galleryInfo, gi.Timestamp, bFromValues, bXValues, out error);
				if (!isValid)
				{
					Cursor = curBackup;
					return false;
				}
			}
			restoreChartState(m_chart);
			// Read again after the restore, so field adjustment compares against the snapshot
			// rather than the last applied variant.
			bCurrentXValues = (m_chart.RandomData.Style & RandomDataStyles.XValues) != 0;
			resetChart(m_chart, "ResetChart");
			// Without a data source, bFromValues and bXValues stay false, so trySetFields treats
			// the variant as plain values.
			if (dt != null)
				trySetFields(bCurrentXValues, bFromValues, bXValues);
			this.m_wizForm.UpdateDataProvider();
			resetChart(m_chart, gi.Key);
			Cursor = curBackup;
			return true;
		}
		/// <summary>
		/// Column data comes from the mapped fields found in the table, skipping names it can't
		/// find, or from every column when nothing is mapped. The counts of integral, non-integral
		/// numeric, string and date columns go to ValidationHelper.ApplyOverride with the variant's
		/// style flags and hint. A false result returns the helper's ErrorMessageProblem text.
		/// </summary>
		private bool validateHint(IGalleryType galleryInfo, long validationHint, bool bFromValues, bool bXValues, out string ermsg)
		{
			ermsg = string.Empty;
			IDataWizard w = this.m_wizForm;
			DataTable dt = w.DesignTimeDataTable;
			RandomDataStyles style = 0;
			if (bFromValues) style |= RandomDataStyles.FromValues;
			if (bXValues) style |= RandomDataStyles.XValues;
			WizardColumnData.Collection wcdc = new WizardColumnData.Collection();
			FieldMapCollection fields = m_chart.DataSourceSettings.Fields;
			if (!FieldMapCollection.IsNullOrEmpty(fields))
			{
				foreach (FieldMap fm in fields)
				{
					int j = dt.Columns.IndexOf(fm.Name);
					if (j > -1)
						wcdc.Add(new WizardColumnData(dt.Columns[j]));
				}
			}
			else
			{
				foreach (DataColumn dc in dt.Columns)
					wcdc.Add(new WizardColumnData(dc));
			}
			ValidationColumnInfo columnInfo = new ValidationColumnInfo(wcdc.Integrals, wcdc.NumericNonIntegrals, wcdc.Strings, wcdc.Dates);
			ValidationInfo validInfo = new ValidationInfo(columnInfo, style, false, validationHint);
			if (ValidationHelper.ApplyOverride(galleryInfo as IGalleryTypeEx, validInfo)) return true;
			ermsg = validInfo.ErrorMessageProblem;
			return false;
		}
		/// <summary>
		/// Builds a throwaway chart from the snapshot, resets it, gives it the preview chart's data
		/// source and runs the variant's sample on it. This reads the variant's flags, gallery and
		/// attributes without changing the preview chart.
		/// </summary>
		private IGalleryType assignGalleryAttribute(ItemComparer gi, out bool bFromValues, out bool bXValues, out Gallery gallery)
		{
			DravoTec.WinForms.Chart chart = new DravoTec.WinForms.Chart();
			restoreChartState(chart);
			resetChart(chart, "ResetChart");
			if (m_chart.DataSource != null)
				chart.DataSource = m_chart.DataSource;
			resetChart(chart, gi.Key);
			bFromValues = (chart.RandomData.Style & RandomDataStyles.FromValues) != 0;
			bXValues = (chart.RandomData.Style & RandomDataStyles.XValues) != 0;
			gallery = chart.Gallery;
			return chart.GalleryAttributes as IGalleryType;
		}
		/// <summary>
		/// Rewinds first, since each Export or Import leaves the stream at its end, where a read
		/// finds nothing.
		/// </summary>
		private void restoreChartState(DravoTec.WinForms.Chart chart)
		{
			this.m_swMemoryChartState.Position = 0;
			chart.Import(this.m_swMemoryChartState);
		}
		/// <summary>
		/// Runs the compiled sample function of this name on the given chart; the code text it
		/// produces is not used here.
		/// </summary>
		private void resetChart(DravoTec.WinForms.Chart chart, string function)
		{
			string code = null;
			this.m_codeBuilder.ExecuteSample(chart, ref code, function);
		}
		/// <summary>
		/// Turns the numeric column count into a series count and checks it. One numeric goes to X
		/// values, and FromValues needs the rest in pairs: 5 numerics with both flags leave 4,
		/// which is even, giving 2 series. A nonzero RequiredSeries must match exactly. Otherwise
		/// the gallery's GetNumSeries count must divide the series count, unless it is 0 or 1, so 3
		/// per point with 4 series fails.
		/// </summary>
		private bool validateRequirements(IGalleryType gt, Gallery gallery, int nRequiredSeries, bool bCurrentXValues, bool bFromValues, bool bXValues, out string ermsg)
		{
			ermsg = null;
			int nNumerics = 0;
			if (!checkDataColumns(bCurrentXValues, bFromValues, bXValues, out nNumerics, out ermsg)) return false;
			if (nNumerics == 0)
			{
				ermsg = Wizard.GetResourceString("GalleryErrNoNumericsFound");
				return false;
			}
			if (bXValues) nNumerics --;
			if (nNumerics == 0)
			{
				ermsg = Wizard.GetResourceString("ErrNotEnoughNumericsXChart");
				return false;
			}
			if (bFromValues)
			{
				if (nNumerics == 1)
				{
					ermsg = Wizard.GetResourceString("GalleryErrNotEnoughNumericsFromValues");
					return false;
				}
				if (nNumerics % 2 != 0)
				{
					ermsg = string.Format(Wizard.GetResourceString("GalleryErrMultiple2NumericsFromValues"), nNumerics);
					return false;
				}
				nNumerics /= 2;
			}
			if (nRequiredSeries != 0)
			{
				if (nRequiredSeries == nNumerics) return true;
				ermsg = string.Format(Wizard.GetResourceString("GalleryErrRequiredSeriesProb"), gallery.ToString(), nRequiredSeries, nNumerics);
				return false;
			}
			int nSeries = gt.GetNumSeries((int)gallery);
			if (nSeries <= 1 || nNumerics % nSeries == 0) return true;
			if (bXValues)
				ermsg = string.Format(Wizard.GetResourceString("GalleryErrRequiredSeriesProbXChart"), gallery.ToString(), nSeries + 1);
			else
				ermsg = string.Format(Wizard.GetResourceString("GalleryErrRequiredSeriesProb"), gallery.ToString(), nSeries, nNumerics);
			return false;
		}
		#region Error message & requirement checker
		/// <summary>
		/// With field maps, counting is left to checkDataFields; otherwise every numeric column
		/// counts and this path never fails.
		/// </summary>
		private bool checkDataColumns(bool bCurrentXValues, bool bFromValues, bool bXValues, out int nSeriesFound, out string ermsg)
		{
			nSeriesFound = 0;
			ermsg = null;
			IDataWizard w = this.m_wizForm;
			DataTable dt = w.DesignTimeDataTable;
			FieldMapCollection fields = m_chart.DataSourceSettings.Fields;
			if (!FieldMapCollection.IsNullOrEmpty(fields))
				return checkDataFields(dt, fields, bCurrentXValues, bXValues, out nSeriesFound, out ermsg);
			foreach (DataColumn dc in dt.Columns)
			{
				if (!WizardColumnData.IsNumericType(dc.DataType)) continue;
				nSeriesFound++;
			}
			return true;
		}
		/// <summary>
		/// Counts Value, FromValue and eligible XValue fields; Label fields and other usages never
		/// count, and a Label field rules out an X-value variant.
		/// </summary>
		private bool checkDataFields(DataTable dt, FieldMapCollection fields, bool bCurrentXValues, bool bXValues, out int nSeriesFound, out string ermsg)
		{
			nSeriesFound = 0;
			ermsg = null;
			DataColumnCollection columns = dt.Columns;
			foreach (FieldMap fm in fields)
			{
				switch (fm.Usage)
				{
					case FieldUsage.Label:
						if (bXValues)
						{
							ermsg = Wizard.GetResourceString("GalleryErrNoStringXChart");
							return false;
						}
						break;
					case FieldUsage.Value:
						nSeriesFound++;
						break;
					// An X field counts when the preview already uses X values or its column isn't
					// DateTime. A DateTime X column is an error for an X-value variant and is
					// skipped otherwise. The lookup needs the field name to exist in the table.
					case FieldUsage.XValue:
						if (bCurrentXValues)
							nSeriesFound++;
						else if (columns[fm.Name].DataType != typeof(DateTime))
							nSeriesFound++;
						else if (bXValues)
						{
							ermsg = Wizard.GetResourceString("GalleryErrNoDateTimeXChart");
							return false;
						}
						break;
					case FieldUsage.FromValue:
						nSeriesFound++;
						break;
				}
			}
			return true;
		}
		/// <summary>
		/// Acts only in cross-tab mode: X-value variants fail there, as do galleries that
		/// CrossTabPage.SupportsGallery rejects.
		/// </summary>
		private bool validateCrossTab(IGalleryType gt, Gallery gallery, bool bXValues, out string ermsg)
		{
			IDataWizard w = this.m_wizForm;
			if (w.UsingCrossTab)
			{
				if (bXValues)
				{
					ermsg = Wizard.GetResourceString("GalleryErrCrosstabXChart");
					return false;
				}
				if (!CrossTabPage.SupportsGallery(w, gt, (int)gallery))
				{
					ermsg = string.Format(Wizard.GetResourceString("GalleryErrCrossTabBadGallery"), gallery.ToString());
					return false;
				}
			}
			ermsg = null;
			return true;
		}
		#endregion
		#region Field validator/setter
		/// <summary>
		/// Rewrites the preview chart's field usages to suit the variant. With FromValues, fields
		/// at even positions among Value and FromValue fields become FromValue, so A,B,C,D gives A
		/// and C as FromValue and B and D as Value. FromValue fields drop to Value when the variant
		/// lacks FromValues. XValue fields drop to Value when the variant lacks X values but the
		/// snapshot had them.
		/// </summary>
		private void trySetFields(bool bCurrentXValues, bool bFromValues, bool bXValues)
		{
			int count = 0;
			FieldMap fmOne = null;
			bool bHasX = false;
			bool bBubble = m_chart.Gallery == Gallery.Bubble;
			foreach (FieldMap fm in m_chart.DataSourceSettings.Fields)
			{
				// Bubble charts get each field's name as its display name when it has none.
				if (bBubble && string.IsNullOrEmpty(fm.DisplayName))
					fm.DisplayName = fm.Name;
				switch (fm.Usage)
				{
					case FieldUsage.Value:
						if (bFromValues && count % 2 == 0)
							fm.Usage = FieldUsage.FromValue;
						else if (bXValues && fmOne == null)
							fmOne = fm;
						count ++;
						break;
					case FieldUsage.XValue:
						if (!bXValues && bCurrentXValues)
							fm.Usage = FieldUsage.Value;
						bHasX = true;
						break;
					case FieldUsage.FromValue:
						if (!bFromValues)
							fm.Usage = FieldUsage.Value;
						if (bXValues && fmOne == null)
							fmOne = fm;
						count ++;
						break;
				}
			}
			// For an X-value variant with no X field, the first numeric field not turned into
			// FromValue becomes X: Value fields A,B give A as X and B as Value.
			if (!bHasX && fmOne != null)
				fmOne.Usage = FieldUsage.XValue;
		}
		#endregion
		#endregion
		#region Event management
		private void OnGalleryChanged(object sender, System.EventArgs e)
		{
			UpdateGallery();
		}
		private void OnChartTypeChanged(object sender, System.EventArgs e)
		{
			UpdateChartTypes();
		}
		/// <summary>
		/// The combo strip holds 16-pixel icons side by side. The column is the type's
		/// ComboBoxIcon, or else its combo index, so index 3 without ComboBoxIcon draws from x 48.
		/// The text moves 20 pixels right to clear the icon.
		/// </summary>
		private void OnComboDraw(object sender, DrawItemEventArgs e)
		{
			// An index below zero means there is no item to draw.
			if (e.Index < 0) return;
			var gi = (ChartTypeItem)this.m_cmbChartTypes.Items[e.Index];
			Rectangle stringBounds = e.Bounds;
			e.DrawBackground();
			if (m_bShowIcons)
			{
				int g = e.Index;
				if (gi.GetComboIconIndex() >= 0)
					g = gi.GetComboIconIndex();
				e.Graphics.DrawImage(m_imgTypesCombo, e.Bounds.X + 2, e.Bounds.Y, new Rectangle(16 * g, 0, 16, 16), GraphicsUnit.Pixel);
				int n = 20;
				stringBounds.X += n;
				stringBounds.Width -= n;
			}
			Brush brush = new SolidBrush(e.ForeColor);
			e.Graphics.DrawString(gi.ToString(), e.Font, brush, stringBounds);
			brush.Dispose();
		}
		/// <summary>
		/// Both radios share this handler, and a switch changes both Checked values, so one click
		/// rebuilds the list twice.
		/// </summary>
		private void OnChartStyleChanged(object sender, System.EventArgs e)
		{
			UpdateChartTypes();
		}
		#endregion
		/// <summary>
		/// Reads the selection from whichever view is visible. No selection, as right after a
		/// rebuild, does nothing. A valid variant enables Accept and shows its Source text as a tip
		/// when present; an invalid one shows the error.
		/// </summary>
		private void UpdateGallery()
		{
			object selItem;
			if (m_clvIcons.Visible)
			{
				selItem = m_clvIcons.SelectedItem;
			}
			else
			{
				selItem = m_lbxTexts.SelectedItem;
			}
			var gi = (ItemComparer)selItem;
			if (gi == null) return;
			string error;
			bool isValid = isValidGallery(gi, out error);
			this.m_bValidated = !isValid;
			m_pageInfo.AcceptEnabled = isValid;
			if (isValid)
			{
				if (gi.Source == null)
				{
					m_tip.Visible = false;
				}
				else
				{
					m_tip.Text = gi.Source;
					m_tip.Style = InfoLabelStyle.Tip;
					m_tip.Visible = true;
				}
			}
			else
			{
				m_tip.Style = InfoLabelStyle.Error;
				m_tip.Text = error;
				m_tip.Visible = true;
			}
			m_tip.Invalidate();
			m_wizForm.UpdateNavigationButtons();
		}
		#endregion
		#region class ChartTypeItem
		/// <summary>
		/// Wraps one TYPE element. Its required TEXT attribute is the combo label, and enumerating
		/// it yields its child nodes as variants.
		/// </summary>
		private sealed class ChartTypeItem : IEnumerable
		{
			private XmlNode m_node;
			private bool m_bShowTextOnly;
			private string m_label;
			private int m_iconCount;
			private string m_externalIcons;
			/// <summary>
			/// -1 means no ComboBoxIcon, so OnComboDraw falls back to the combo index.
			/// </summary>
			private int m_comboIcon = -1;

			public ChartTypeItem(XmlNode node)
			{
				m_node = node;
				m_label = node.Attributes["TEXT"].Value;
				XmlAttribute attr = node.Attributes["ComboBoxIcon"];
				if (attr != null) m_comboIcon = int.Parse(attr.Value);
				attr = node.Attributes["ShowTextOnly"];
				if (attr != null) m_bShowTextOnly = attr.Value == "True";
				attr = node.Attributes["ExternalIcons"];
				if (attr != null) m_externalIcons = attr.Value;
				m_iconCount = 0;
			}
			public override string ToString()
			{
				return m_label;
			}
			public int GetComboIconIndex()
			{
				return m_comboIcon;
			}
			public bool GetShowTextOnly()
			{
				return m_bShowTextOnly;
			}
			public string GetLabel()
			{
				return m_label;
			}
			public int GetIconCount()
			{
				return m_iconCount;
			}
			/// <summary>
			/// Runs only for types with ExternalIcons, and only once, because m_iconCount is set
			/// here. It records how many 48-pixel icons the strip holds, draws the named type's
			/// GalleryStrip.png after them, and swaps the combined bitmap into the caller's
			/// reference, disposing the old one. A 480-pixel strip plus 96 pixels gives 576,
			/// m_iconCount 10, and new icons at 10 and 11. Each type records the width before its
			/// own icons, so offsets stay right when several types add icons.
			/// </summary>
			public bool LoadStripImage(ref Image strip)
			{
				if (m_externalIcons == null) return false;
				if (m_iconCount != 0) return false;
				m_iconCount = strip.Width / GALLERY_ICON_HEIGHT;
				Bitmap external = new Bitmap(Type.GetType(m_externalIcons), "GalleryStrip.png");
				Bitmap combined = new Bitmap(strip.Width + external.Width, GALLERY_ICON_HEIGHT);
				Graphics g = Graphics.FromImage(combined);
				g.DrawImageUnscaled(strip, 0, 0);
				g.DrawImageUnscaled(external, strip.Width, 0);
				g.Dispose();
				external.Dispose();
				strip.Dispose();
				strip = combined;
				return true;
			}
			public IEnumerator GetEnumerator()
			{
				return new ChartTypeItemEnumerator(m_node);
			}

			/// <summary>
			/// For a TYPES node it walks the children of each child in turn, moving to the next
			/// group when one runs out; for any other node it walks the direct children. All node
			/// kinds are returned, and UpdateChartTypes skips non-elements.
			/// </summary>
			private sealed class ChartTypeItemEnumerator : IEnumerator
			{
				private XmlNode m_root;
				private XmlNode m_current;
				private XmlNode m_group;
				private bool m_bGrouped;

				internal ChartTypeItemEnumerator(XmlNode node)
				{
					m_root = node;
					if (m_root.Name.ToUpper() == "TYPES")
					{
						m_bGrouped = true;
						m_root = m_root.FirstChild;
						m_group = m_root;
					}
				}
				public void Reset()
				{
					m_current = null;
				}
				object IEnumerator.Current
				{
					get { return m_current; }
				}
				public bool MoveNext()
				{
					if (m_bGrouped)
					{
						if (m_current == null)
						{
							m_current = m_root.FirstChild;
						}
						else
						{
							m_current = m_current.NextSibling;
							if (m_current == null)
							{
								m_group = m_group.NextSibling;
								if (m_group != null)
									m_current = m_group.FirstChild;
							}
						}
					}
					else
					{
						if (m_current != null)
							m_current = m_current.NextSibling;
						else
							m_current = m_root.FirstChild;
					}
					return m_current != null;
				}
			}
		}
		#endregion
	}
	#endregion
}
