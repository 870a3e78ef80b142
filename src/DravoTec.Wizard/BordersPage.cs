/*
 * Builds a wizard page that fills a two-column radio list with border choices read from the page's
 * XML settings and applies the chosen one to the preview chart. Init must run first: it takes the
 * chart from the wizard's component preview and fills the list. LoadState then reads the chart's
 * current border and color to select the matching item. Picking an item replaces the chart's
 * Border object and puts the remembered color back on it, while the color picker writes its color
 * straight to the current border. Negative border type values stand for SimpleBorder choices and
 * non-negative ones for ImageBorder types.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Xml;
using DravoTec.WinForms;
using DravoTec.Wizard;
using DravoTec.WinForms.Adornments;
using System.Drawing;
using DravoTec.Designer;

namespace DravoTec.Wizard
{
	[ToolboxItem(false)]
	public class BordersPage :
		System.Windows.Forms.UserControl, IWizardPage
	{
		/// <summary>
		/// These negative values are markers local to this page, not real ImageBorder types;
		/// OnBorderSelChanged sends every value below zero to the SimpleBorder branch.
		/// </summary>
		private const ImageBorderType BorderTypeNone = (ImageBorderType)(-1);
		private const ImageBorderType BorderTypeSimple = (ImageBorderType)(-2);
		/// <summary>
		/// Fallback used when an XML type can't be parsed and when LoadState finds neither border
		/// class on the chart.
		/// </summary>
		private const ImageBorderType BorderTypeDefault = ImageBorderType.Solid;
		private const SimpleBorderType SimpleBorderNone = SimpleBorderType.None;
		private const SimpleBorderType SimpleBorderPlain = SimpleBorderType.Color;

		private DravoTec.WinForms.Chart m_chart;
		private DravoTec.Wizard.Wizard m_parentWizard;
		/// <summary>
		/// Last color loaded or picked, kept so it survives each replacement of the chart's Border
		/// object.
		/// </summary>
		private System.Drawing.Color m_borderColor;

		private Label m_labelNoBorder;
		private RadioListBox m_listBorders;
		private ColorPicker m_borderColorPicker;
		private Container components;


		public BordersPage()
		{
			SetStyle( ControlStyles.AllPaintingInWmPaint | ControlStyles.UserPaint, true );
			InitializeComponent();
			m_listBorders.ForeColor = Utils.LinkColor;
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			m_labelNoBorder = new Label();
			m_listBorders = new RadioListBox();
			this.m_borderColorPicker = new ColorPicker();
			System.Windows.Forms.Label sep1 = new System.Windows.Forms.Label();
			System.Windows.Forms.Label _label1 = new System.Windows.Forms.Label();
			System.Windows.Forms.Label sep2 = new System.Windows.Forms.Label();
			this.SuspendLayout();
			// 
			// separator1
			// 
			sep1.BackColor = System.Drawing.SystemColors.ControlDark;
			sep1.Location = new System.Drawing.Point( 4, 32 );
			sep1.Margin = new System.Windows.Forms.Padding( 3, 1, 3, 3 );
			sep1.Name = "separator1";
			sep1.Size = new System.Drawing.Size( 266, 1 );
			sep1.TabIndex = 4;
			// 
			// label1
			// 
			_label1.AutoSize = true;
			_label1.BackColor = System.Drawing.Color.Transparent;
			_label1.Location = new System.Drawing.Point( 7, 9 );
			_label1.Margin = new System.Windows.Forms.Padding( 3, 3, 3, 2 );
			_label1.Name = "label1";
			_label1.Size = new System.Drawing.Size( 101, 14 );
			_label1.TabIndex = 3;
			_label1.Text = "Select &Border Style";
			// 
			// separator2
			// 
			sep2.BackColor = System.Drawing.SystemColors.ControlDark;
			sep2.Location = new System.Drawing.Point( 4, 229 );
			sep2.Margin = new System.Windows.Forms.Padding( 3, 1, 3, 3 );
			sep2.Name = "separator2";
			sep2.Size = new System.Drawing.Size( 266, 1 );
			sep2.TabIndex = 5;
			// 
			// m_labelColor
			// 
			this.m_labelNoBorder.AutoSize = true;
			this.m_labelNoBorder.BackColor = System.Drawing.Color.Transparent;
			this.m_labelNoBorder.Location = new System.Drawing.Point( 7, 237 );
			this.m_labelNoBorder.Name = "m_labelColor";
			this.m_labelNoBorder.Size = new System.Drawing.Size( 71, 14 );
			this.m_labelNoBorder.TabIndex = 6;
			this.m_labelNoBorder.Text = "Border &Color:";
			// 
			// m_listBorders
			// 
			this.m_listBorders.BackColor = System.Drawing.SystemColors.Control;
			this.m_listBorders.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.m_listBorders.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawFixed;
			this.m_listBorders.FormattingEnabled = true;
			this.m_listBorders.Location = new System.Drawing.Point( 22, 40 );
			this.m_listBorders.MultiColumn = true;
			this.m_listBorders.Name = "m_listBorders";
			this.m_listBorders.Size = new System.Drawing.Size( 230, 182 );
			this.m_listBorders.TabIndex = 0;
			this.m_listBorders.SelectedIndexChanged += new System.EventHandler( this.OnBorderSelChanged );
			// 
			// m_borderColorPicker
			// 
			this.m_borderColorPicker.BackColor = System.Drawing.Color.Transparent;
			this.m_borderColorPicker.Location = new System.Drawing.Point( 200, 235 );
			this.m_borderColorPicker.Name = "m_borderColorPicker";
			this.m_borderColorPicker.SelectedColor = System.Drawing.Color.FromArgb( 255, 255, 255 );
			this.m_borderColorPicker.Size = new System.Drawing.Size( 58, 23 );
			this.m_borderColorPicker.TabIndex = 7;
			this.m_borderColorPicker.ColorChanged += new System.EventHandler( this.OnColorChanged );
			// 
			// BordersPage
			// 
			this.Controls.Add( this.m_borderColorPicker );
			this.Controls.Add( this.m_labelNoBorder );
			this.Controls.Add( sep2 );
			this.Controls.Add( sep1 );
			this.Controls.Add( _label1 );
			this.Controls.Add( this.m_listBorders );
			this.Name = "BordersPage";
			this.Size = new System.Drawing.Size( 274, 310 );
			this.ResumeLayout( false );
			this.PerformLayout();
		}

		#region IWizardPage Members

		/// <summary>
		/// Reads each child named BORDER (any case) under the Types element: TYPE becomes the
		/// border type, TEXT the shown label, and NOCOLOR="true" a flag that later disables the
		/// color controls. Items keep XML order, and a missing element or an empty Types leaves the
		/// list empty.
		/// </summary>
		void IWizardPage.Init( Wizard pw, PageInfo pi )
		{
			m_parentWizard = pw;
			m_chart = m_parentWizard.ComponentPreview.Chart;
			m_borderColorPicker.InitInfo( m_chart );

			XmlElement xe = pi.XmlElement;

			XmlElement xei;
			XmlNodeList xelChildren;
			XmlAttributeCollection xelAttrs;
			string sType;
			ImageBorderType iType;
			XmlNode xe_noColor;
			bool bNoColor;

			System.Windows.Forms.ListBox.ObjectCollection items = m_listBorders.Items;

			if (xe == null)
				return;

			xei = xe["Types"];

			if ((xei == null) || !xei.HasChildNodes)
				return;

			xelChildren = xei.ChildNodes;

			if (xelChildren == null)
				return;

			foreach (XmlNode xei_ in xelChildren)
			{
				if (xei_.Name.ToUpper(System.Globalization.CultureInfo.CurrentCulture).Equals("BORDER"))
				{
					xelAttrs = xei_.Attributes;

					if (xelAttrs != null)
					{
						sType = xelAttrs.GetNamedItem("TYPE").Value;
						iType = BorderTypeDefault;

						try
						{
							// A leading dash marks a special value: "-none-" must match exactly,
							// while "-simple-" ignores case; any other dash value keeps the
							// default. Other strings must name an ImageBorderType member, and
							// Enum.Parse throws on unknown names, which the catch below absorbs.
							if (sType.StartsWith("-"))
							{
								if (sType == "-none-")
									iType = BorderTypeNone;
								else if (sType.ToLower() == "-simple-")
									iType = BorderTypeSimple;
							}
							else
								iType = (ImageBorderType)Enum.Parse(typeof(ImageBorderType), sType);
						}
						catch
						{
							// unknown types keep the default border type
						}

						xe_noColor = xelAttrs.GetNamedItem("NOCOLOR");
						bNoColor = false;

						if ((xe_noColor != null) && (xe_noColor.Value.Equals("true")))
							bNoColor = true;

						items.Add(new BorderItem(iType, xelAttrs.GetNamedItem("TEXT").Value, bNoColor));
					}
				}
			}

			// Both columns split the width, e.g. (230 - 1) / 2 = 114 pixels each, and item height
			// is twice the list height over the item count, so 14 items give 182 * 2 / 14 = 26
			// pixels and fill both columns.
			m_listBorders.ColumnWidth = (m_listBorders.Width - 1) / 2;
			if (m_listBorders.Items.Count > 0)
				m_listBorders.ItemHeight = Math.Min(255, (m_listBorders.Height * 2) / m_listBorders.Items.Count);

		}

		
		bool IWizardPage.LoadState( object userState, PageInfo pi )
		{
			m_listBorders.SuspendLayout();

			// The color is loaded before selecting an item because a selection change recreates
			// the border and applies m_borderColor to it.
			m_borderColor = m_chart.Border.Color;
			m_borderColorPicker.LoadColor( m_borderColor );

			ImageBorderType iType = BorderTypeDefault;

			if (m_chart.Border is SimpleBorder)
			{
				SimpleBorder sb = m_chart.Border as SimpleBorder;

				iType = (sb.Type == SimpleBorderNone) ? BorderTypeNone : BorderTypeSimple;
			}
			else
			{
				ImageBorder ib = m_chart.Border as ImageBorder;

				if (ib != null)
					iType = ib.Type;
			}

			// A probe item holding only a type is enough, since BorderItem equality compares
			// borderType alone and so matches the configured item of that type; when nothing ends
			// up selected, the color controls are disabled below.
			BorderItem li = new BorderItem(iType, null, false);
			m_listBorders.SelectedItem = li;
			m_listBorders.ResumeLayout();

			bool hasColor = false;

			if (m_listBorders.SelectedItem != null)
				hasColor = !((BorderItem)m_listBorders.SelectedItem).noColor;

			m_borderColorPicker.Enabled = hasColor;
			m_labelNoBorder.Enabled = hasColor;

			return true;
		}

		bool IWizardPage.ValidateNext()
		{
			return true;
		}

		IWizardPage IWizardPage.Next(ref Object userState, PageInfo pi)
		{
			userState = null;
			return null;
		}

		#endregion

		protected override void OnPaint( PaintEventArgs e )
		{
			using (Brush backgroundBrush = ShadowedForm.CreateBackgroundBrush( ClientRectangle ))
				e.Graphics.FillRectangle( backgroundBrush, e.ClipRectangle );
		}

		/// <summary>
		/// Each selection builds a new border object, so the stored color is copied onto it
		/// afterward; an empty stored color leaves the new border's own color in place.
		/// </summary>
		private void OnBorderSelChanged(object sender, System.EventArgs e)
		{
			BorderItem sel_item = m_listBorders.SelectedItem as BorderItem;

			if (sel_item != null)
			{
				if (sel_item.borderType >= 0)
					m_chart.Border = new ImageBorder(sel_item.borderType);
				else
					m_chart.Border = new SimpleBorder((sel_item.borderType == BorderTypeNone) ? SimpleBorderNone : SimpleBorderPlain);
			}

			if ((m_borderColor.IsEmpty == false) && (m_chart.Border != null))
				m_chart.Border.Color = m_borderColor;

			bool hasColor = (sel_item != null) && !sel_item.noColor;
			m_borderColorPicker.Enabled = hasColor;
			m_labelNoBorder.Enabled = hasColor;
		}

		/// <summary>
		/// Writes to whatever border is current; later selections carry the color over through
		/// m_borderColor.
		/// </summary>
		private void OnColorChanged(object sender, System.EventArgs e)
		{
			m_borderColor = m_borderColorPicker.SelectedColor;
			m_chart.Border.Color = m_borderColor;
		}

		/// <summary>
		/// ToString supplies the list's display text, and Equals and GetHashCode use only
		/// borderType, so two items with the same type and different text count as equal, which
		/// LoadState relies on.
		/// </summary>
		private class BorderItem
		{
			public ImageBorderType borderType;
			public string text;
			public bool noColor;

			public BorderItem(ImageBorderType ibt, string s, bool bNoColor)
			{
				borderType = ibt;
				text = s;
				noColor = bNoColor;
			}

			public override string ToString()
			{
				return text;
			}

			public override bool Equals(object o)
			{
				return (o is BorderItem) && ((BorderItem)o).borderType == borderType;
			}

			public override int GetHashCode()
			{
				return (int)borderType;
			}
		}

	}
}
