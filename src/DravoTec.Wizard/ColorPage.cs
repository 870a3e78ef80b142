/*
 * Lets the user pick a color palette for the wizard's preview chart from two lists: palettes and
 * schemes. Init reads the page's XML to build both arrays. The palettes come either from the
 * chart's built-in palette names, when a UseDravoTecPalettes element exists, or from a Palettes
 * element, and the schemes come from a Schemes element. LoadState then fills the list box with
 * whichever array contains the chart's current palette, and the radio buttons swap between the
 * arrays. Choosing an item writes its Name to chart.Palette at once. Each item is owner-drawn in
 * the colors of its own palette.
 */
using DravoTec.WinForms.Adornments;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Design;
using System.Windows.Forms;
using ContentAlignment = System.Drawing.ContentAlignment;
using System.Xml;
using DravoTec.WinForms.Internal;
using Drawing_Region = System.Drawing.Region;
using System.Globalization;
namespace DravoTec.Wizard
{
	[ToolboxItem(false)]
	public sealed class ColorPage : UserControl, IWizardPage
	{
		class PaletteItem
		{
			public PaletteItem(string name,string label)
			{
				this.Name=name;
				this.Label=label;
			}
			public string Name,Label;
		}
		
		System.ComponentModel.Container components=null;
		DravoTec.WinForms.Chart chart;
		Wizard m_wizard;
		Label label2;
		RadioButton m_radioScheme;
		RadioButton m_radioPalette;
		Label m_infoTitle;
		ListBox m_listPalettes;
		/// <summary>
		/// Arrays built by GetSchemes are trimmed to the matching entries, so they hold no null
		/// slots.
		/// </summary>
		PaletteItem[] m_palettes=null;
		PaletteItem[] m_schemes=null;
		/// <summary>
		/// Physical pixel width of the swatch area at each item's right edge; it stays zero unless
		/// Init finds XML.
		/// </summary>
		int m_itemIconZone=0;

		#region Code

		public ColorPage()
		{			
			SetStyle(ControlStyles.UserPaint|ControlStyles.AllPaintingInWmPaint,true);
			InitializeComponent();
		}

		protected override void Dispose(bool disposing)
		{
			if(disposing)
			{
				if(components!=null)
				{
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}

		#region Component Designer generated code
		private void InitializeComponent()
		{						
			this.m_infoTitle=new Label();
			this.m_listPalettes=new ListBox();
			this.label2=new Label();
			this.m_radioScheme=new RadioButton();
			this.m_radioPalette=new RadioButton();
			this.SuspendLayout();
			// 
			// label1
			// 
			this.m_infoTitle.AutoSize=true;
			this.m_infoTitle.BackColor=Color.Transparent;
			this.m_infoTitle.Location=new System.Drawing.Point(7,9);
			this.m_infoTitle.Margin=new Padding(3,3,3,2);
			this.m_infoTitle.Name="label1";
			this.m_infoTitle.Size=new System.Drawing.Size(110,14);
			this.m_infoTitle.TabIndex=0;
			this.m_infoTitle.Text="Select Color &Scheme";
			// 
			// m_listPalettes
			// 					
			this.m_listPalettes.BorderStyle=BorderStyle.None;
			this.m_listPalettes.DrawMode=DrawMode.OwnerDrawFixed;
			this.m_listPalettes.ForeColor=Color.Black;
			this.m_listPalettes.FormattingEnabled=true;
			this.m_listPalettes.Location=new System.Drawing.Point(14,64);					
			this.m_listPalettes.Name="m_listPalettes";
			this.m_listPalettes.Size=new System.Drawing.Size(244,240);
			this.m_listPalettes.TabIndex=3;					
			this.m_listPalettes.SelectedIndexChanged+=new EventHandler(this.OnSelectionChanged);
			this.m_listPalettes.DrawItem+=new DrawItemEventHandler(this.DrawPaletteItem);			
			// 
			// label2
			// 
			this.label2.BackColor=System.Drawing.SystemColors.ControlDark;
			this.label2.Location=new System.Drawing.Point(4,32);
			this.label2.Margin=new Padding(3,1,3,3);
			this.label2.Name="separator1";
			this.label2.Size=new System.Drawing.Size(266,1);
			this.label2.TabIndex=2;
			// 
			// m_radioScheme
			// 					
			this.m_radioScheme.AutoSize=true;			
			this.m_radioScheme.BackColor=System.Drawing.Color.Transparent;
			this.m_radioScheme.Location=new System.Drawing.Point(149,40);						
			this.m_radioScheme.Name="m_radioScheme";
			this.m_radioScheme.Size=new System.Drawing.Size(112,17);
			this.m_radioScheme.TabIndex=2;
			this.m_radioScheme.Text="&Windows Schemes";			
			this.m_radioScheme.CheckedChanged+=new EventHandler(this.OnRadioSchemeCheckedChanged);
			// 
			// m_radioPalette
			// 																							
			this.m_radioPalette.AutoSize=true;						
			this.m_radioPalette.BackColor=System.Drawing.Color.Transparent;
			this.m_radioPalette.Location=new System.Drawing.Point(14,40);						
			this.m_radioPalette.Name="m_radioPalette";
			this.m_radioPalette.Size=new System.Drawing.Size(103,17);
			this.m_radioPalette.TabIndex=1;
			this.m_radioPalette.Text="&DravoTec Palettes";			
			this.m_radioPalette.CheckedChanged+=new EventHandler(this.OnPaletteCheckedChanged);			
			// 
			// ColorPage
			// 
			this.Controls.Add(this.m_radioPalette);
			this.Controls.Add(this.m_radioScheme);
			this.Controls.Add(this.label2);
			this.Controls.Add(this.m_infoTitle);
			this.Controls.Add(this.m_listPalettes);			
			this.Name="ColorPage";
			this.Size=new System.Drawing.Size(274,310);
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		#endregion

		#endregion

		#region IWizardPage Members

		/// <summary>
		/// Init must run before LoadState, because chart and both arrays are only assigned here.
		/// </summary>
		void IWizardPage.Init(Wizard wizard,PageInfo pageInfo)
		{
			m_wizard=wizard;
			chart=m_wizard.ComponentPreview.Chart;

			XmlElement xmlRes=pageInfo.XmlElement;
			if(xmlRes!=null)
			{
				m_listPalettes.ItemHeight=Utils.LogicalToPhysical(20);
				if(!CheckUseDravoTecPalettes(xmlRes))
				{
					m_palettes=GetSchemes(xmlRes,"Palettes");
				}
				else
				{
					m_palettes=GetDravoTecPalettes();
				}
				if(m_palettes==null){
					m_radioPalette.Enabled=false;
				}
				m_schemes=GetSchemes(xmlRes,"Schemes");
				if(m_schemes==null){
					m_radioScheme.Enabled=false;
				}
				m_itemIconZone=Utils.LogicalToPhysical(72);
			}
		}

		/// <summary>
		/// Returns null when the element is absent or has no children. Tag names match PALETTE
		/// case-insensitively, so with three children of which two are PALETTE the result is [a, b].
		/// </summary>
		private PaletteItem[] GetSchemes(XmlElement xmlRes,string name)
		{
			XmlElement element=xmlRes[name];
			if(element!=null){				
				if(!element.HasChildNodes)
				{
					return null;
				}
			
				XmlNodeList nl=element.ChildNodes;
				if(nl!=null){
					int j=0;
					PaletteItem[] schemes=new PaletteItem[nl.Count];
					foreach(XmlNode node in nl){
						if(node.Name.ToUpper(CultureInfo.CurrentCulture).Equals("PALETTE")){

							XmlAttributeCollection atts=node.Attributes;
							if(atts!=null){
								schemes[j++]=new PaletteItem(atts.GetNamedItem("NAME").Value,atts.GetNamedItem("TEXT").Value);
							}							
						}
					}
					Array.Resize(ref schemes,j);
					return schemes;
				}			
			}
			return null;
		}

		private bool CheckUseDravoTecPalettes(XmlElement xmlRes)
		{
			return (xmlRes["UseDravoTecPalettes"]!=null);
		}

		private PaletteItem[] GetDravoTecPalettes()
		{
			PaletteItem[] schemes;
			string[] pal=((IContainerX)chart).PaletteNames;
			if(pal==null){
				return null;
			}
			int cnt=pal.Length;
			schemes=new PaletteItem[cnt];
			
			for(int i=0;i<cnt;i++){
				string paletteName=pal[i];
				schemes[i]=new PaletteItem(paletteName,PaletteName(paletteName));
			}
			return schemes;
		}

		/// <summary>
		/// Keeps only the text after the last dot, so "A.B" becomes "B"; a name without a dot is
		/// returned whole.
		/// </summary>
		private string PaletteName(string s){
			int p=s.LastIndexOf('.');

			return (p!=-1)?s.Substring(p+1):s;
		}

		bool IWizardPage.LoadState(object state,PageInfo pageInfo)
		{
			SuspendLayout();
			
			// An exact match among palettes is preferred, then among schemes; otherwise palettes
			// are shown with nothing selected. Setting Checked also raises CheckedChanged, which
			// repopulates the list through the radio handlers.
			string id=chart.Palette;
			if(UpdateListAndSelect(m_palettes,id,false)){
				m_radioPalette.Checked=true;
			}else if(UpdateListAndSelect(m_schemes,id,false)){
				m_radioScheme.Checked=true;
			}else if(UpdateListAndSelect(m_palettes,id,true)){
				m_radioPalette.Checked=true;
			}
			
			ResumeLayout();
			return true;
		}

		/// <summary>
		/// Returns true only when the list was repopulated, which happens on a match or when
		/// forced. A forced call with no match leaves SelectedIndex at -1.
		/// </summary>
		private bool UpdateListAndSelect(PaletteItem[] schemes,string id,bool forceUpdate)
		{
			if(schemes==null){
				return false;
			}
			int selected=-1;int i=0;
			
			while(i<schemes.Length)
			{
				PaletteItem scheme=schemes[i];
				if(scheme!=null){
					if(scheme.Name==id){
						selected=i;
						break;
					}
				}
				i++;
			}
			
			if(selected>=0 || forceUpdate)
			{
				this.m_listPalettes.SuspendLayout();
				// Height fits every slot so the list never scrolls, for example 20 logical pixels
				// times 5 entries.
				m_listPalettes.Height=m_listPalettes.ItemHeight*schemes.Length;
				m_listPalettes.Items.Clear();
				m_listPalettes.Items.AddRange(schemes);
				// This raises SelectedIndexChanged, so a match is applied to the chart through
				// OnSelectionChanged. With -1 SelectedItem is null and nothing is applied.
				m_listPalettes.SelectedIndex=selected;
				m_listPalettes.ResumeLayout();
				return true;
			}
			return false;
		}

		bool IWizardPage.ValidateNext() {
			return true;
		}

		IWizardPage IWizardPage.Next(ref object state,PageInfo pageInfo) {
			state=null;
			return null;
		}

		#endregion

		#region Paint handling

		protected override void OnPaint(PaintEventArgs e)
		{
			// The brush spans the whole client area while only the clip is filled, so partial
			// repaints line up with the rest of the background.
			using(Brush fillBrush=Designer.ShadowedForm.CreateBackgroundBrush(ClientRectangle)){
				e.Graphics.FillRectangle(fillBrush,e.ClipRectangle);				
			}
		}
		#endregion
		
		private void OnSelectionChanged(object sender, EventArgs e)
		{
			PaletteItem item=this.m_listPalettes.SelectedItem as PaletteItem;		
			if(item!=null){
				if(chart.Palette!=item.Name)
				{
					chart.Palette=item.Name;
				}
			}				
		}

		private void DrawPaletteItem(object sender, DrawItemEventArgs e)
		{
			PaletteItem item=(PaletteItem)this.m_listPalettes.Items[e.Index];		

			DravoTec.WinForms.Internal.Palette palette=new DravoTec.WinForms.Internal.Palette(item.Name);
			
			// The item is composed offscreen, then copied to the screen in one call.
			Bitmap bmp=new Bitmap(e.Bounds.Width,e.Bounds.Height);
			Graphics g=Graphics.FromImage(bmp);
				
			Rectangle rt=new Rectangle(0,0,e.Bounds.Width,e.Bounds.Height);
			// The brush spans the parent's client area mapped into this page's coordinates, so
			// item backgrounds line up with the page background.
			using(Brush bkBrush=Designer.ShadowedForm.CreateBackgroundBrush(
				RectangleToClient(Parent.RectangleToScreen(Parent.ClientRectangle)))){
				g.FillRectangle(bkBrush,rt);
			}

			g.SmoothingMode=System.Drawing.Drawing2D.SmoothingMode.HighQuality;

			rt.Inflate(-1,-1);
			Fill(g,palette.GetElementColor(ElementColor.Border),rt);
			
			//image
			Rectangle imgRt=rt;imgRt.Inflate(-8,-3);
			imgRt.X=imgRt.Right-m_itemIconZone;imgRt.Width=m_itemIconZone;
			Fill(g,palette.GetElementColor(ElementColor.AxisTick),imgRt);
			// With a 72-pixel zone, inflating leaves 64, and each swatch is 64/6-3 = 7 wide with
			// an 11-pixel step, so six swatches take 62.
			imgRt.Inflate(-4,-3);imgRt.Width=imgRt.Width/6-3;

			for(int i=0;i<6;i++){
				Fill(g,palette.GetSeriesColor(i),imgRt);
				imgRt.X+=imgRt.Width+4;
			}

			using(Brush itemBrush=new SolidBrush(palette.GetElementColor(ElementColor.ForeColor))){
				// A selected item gets an 8-pixel dot, vertically centered at the left.
				if((e.State & DrawItemState.Selected)!=0){
					g.FillEllipse(itemBrush,rt.X+3, (rt.Y+rt.Bottom)/2-4, 8, 8);
				}
				using(StringFormat format = new StringFormat()) {
					rt.Inflate(-12,0);
					// The label is kept clear of the dot margin and of the swatch zone.
					rt.Width-=m_itemIconZone;
					format.LineAlignment=StringAlignment.Center;
					
					g.DrawString(item.Label, Font,itemBrush,rt,format);
				}
			}

			Graphics graphics=e.Graphics;
			graphics.DrawImageUnscaled(bmp,e.Bounds.Location);

			bmp.Dispose();
			g.Dispose();
		}

		/// <summary>
		/// Transparent colors draw nothing at all. The outline keeps alpha but scales each channel
		/// by 6/8, so (200,100,40) becomes (150,75,30).
		/// </summary>
		private static void Fill(Graphics g, Color c, Rectangle rt){
			if(c==Color.Transparent)return;

			Color f=Color.FromArgb(c.A,(c.R*6)/8,(c.G*6)/8,(c.B*6)/8);
			using(Brush bgBrush=new SolidBrush(c)){
				using(Pen pen=new Pen(f,1)){
					g.FillRectangle(bgBrush,rt);
					g.DrawRectangle(pen,rt);
				}			
			}		
		}


		/// <summary>
		/// Unchecking also raises CheckedChanged, so only the newly checked button acts. It forces
		/// a repopulate, so the list fills even when the chart's palette is absent from it.
		/// </summary>
		private void OnPaletteCheckedChanged(object sender,EventArgs e)
		{
			if(m_radioPalette.Checked){
				UpdateListAndSelect(m_palettes,chart.Palette,true);
			}
		}

		private void OnRadioSchemeCheckedChanged(object sender, EventArgs e)
		{
			if(m_radioScheme.Checked){
				UpdateListAndSelect(m_schemes,chart.Palette,true);
			}
		}

	}
}
