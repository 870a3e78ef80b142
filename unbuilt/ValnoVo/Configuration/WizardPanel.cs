/*
 * Shows the wizard tab's designer actions as link labels and check boxes with icons. The
 * constructor tags each control with a designer action member name, copies the matching display
 * name into its text, and hides and drops any control whose action is absent. The owning pane may
 * then insert extra controls into ActionControls and calls LayoutTaskItems, which stacks the
 * controls vertically and attaches the click handlers. Painting draws a bottom gradient, a
 * separator line above the gallery link and an icon beside each visible link.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;
using System.ComponentModel;
using ValnoVo.Data;
using System.ComponentModel.Design;

namespace ValnoVo.Configuration {
  class WizardPanel : UserControl {
    
        
        ColorScheme m_cs;
        /// <summary>
        /// Ordered list of action controls; its order decides vertical placement in
        /// LayoutTaskItems, and only controls left in it get click handlers.
        /// </summary>
        internal List<Control> ActionControls;

        
        /// <summary>
        /// Set by the owner when a Data link was inserted at index 1 of ActionControls; OnPaint
        /// then draws the data-source icon next to it.
        /// </summary>
        internal bool HasDataLink;
        ObjectType m_objType;
 
        /// <summary>
        /// Required designer variable.
        /// </summary>
        IContainer components;



        public WizardPanel() {
            InitializeComponent();
            SetStyle (ControlStyles.UserPaint | 
                ControlStyles.ResizeRedraw | 
                ControlStyles.AllPaintingInWmPaint | 
                ControlStyles.OptimizedDoubleBuffer, true);
        }
       #region Initialization and field access

        public WizardPanel (ColorScheme cs, ObjectType objType, System.ComponentModel.Design.DesignerActionItemCollection dalcList):this() {
            m_cs = cs;
            m_objType = objType;
            BackColor = m_cs.TasksBackground;
            

            // prepare links and check boxes
            this.linkGallery.Tag = "SelectGallery";
            // Tags must equal member names of designer action items, since they select display
            // text here and are looked up again when clicked.
            this.DataLink.Tag = "DataWizard";
            this.linkFormat.Tag = "AutoFormat";
            this.linkAxes.Tag = "AxisPanes";
            this.linkLegend.Tag = "LegendTitlesLabels";
            this.linkEditInPlace.Tag = "EditChart";
            this.DataGridCheck.Tag = "DataGrid";
            this.ToolBarCheck.Tag = "ToolBar";
            this.DataLink.Enabled = false;
            Font f = Settings.FontUISmaller;
            labelText1.ForeColor = m_cs.LabelColor;
            labelText1.BackColor = m_cs.TasksBackground;
            labelText1.Font = f;
            ActionControls = new List<Control>();
            ActionControls.Add (this.linkGallery);
            ActionControls.Add (this.DataLink);
            ActionControls.Add (this.linkFormat);
            ActionControls.Add (this.linkAxes);
            ActionControls.Add (this.linkLegend);
            ActionControls.Add (this.linkEditInPlace);
            ActionControls.Add (this.DataGridCheck);
            ActionControls.Add (this.ToolBarCheck);
            Dictionary <string, string> dict = new System.Collections.Generic.Dictionary<string, string>();
            // Maps each method or property item's member name to its display name; a repeated
            // member name makes Dictionary.Add throw.
            foreach(System.ComponentModel.Design.DesignerActionItem item in dalcList) {
                DesignerActionPropertyItem dapi = item as DesignerActionPropertyItem;
                if (dapi != null)
                    dict.Add(dapi.MemberName, dapi.DisplayName);
                else {
                    DesignerActionMethodItem methItem = item as DesignerActionMethodItem;
                    if (methItem != null)
                        dict.Add(methItem.MemberName, methItem.DisplayName);
                }
            }
            // Controls without a matching item are hidden and removed; counter and i both step
            // back so the control shifted into slot i is checked next. With eight controls and no
            // DataWizard item, index 1 is removed, i returns to 1 after the increment and examines
            // AutoFormat, and counter drops to 7.
            for (int counter=ActionControls.Count, i=0; i < counter; i++) {
                Control c = ActionControls[i];
                string name = (string) c.Tag;
                string text;
                if (dict.TryGetValue(name, out text))
                    c.Text = text;
                else {
                    c.Visible = false;
                    ActionControls.RemoveAt(i);
                    counter--;
                    i--;
                  }
            } 

        }
        /// <summary>
        /// Multiple process are needed after constructor, cannot be done in ctor.
        /// </summary>
        public void LayoutTaskItems (LinkLabelLinkClickedEventHandler btn_lnkhandler, EventHandler chkbx_clickhandler) {
            /*
             * Set up locations of the linklabels and checkboxes
             * 
             * */

            Graphics g = CreateGraphics();
            DPIAwarePaint dis = new DPIAwarePaint (g);
            // Controls start at (32, 125) and step down 24 each, scaled; check boxes shift left by
            // 15 into the icon column DrawImage uses for links. Before scaling, the first three
            // controls land at Y 125, 149 and 173.
            Point px = dis.TransformToPoint (32, 125);
            Size linkLabelSize = dis.TransformToSize (15, 24);            
            g.Dispose();
           
           

            int counterY = px.Y;

            foreach (Control cntrl in ActionControls) {
                    int counterX = px.X;
                    CheckBox cb = cntrl as CheckBox;
                    if ((cb) != null) {
                        counterX -= linkLabelSize.Width;
                        ConfigureCheckBox(cb,chkbx_clickhandler);
                    }
                    else {
                        LinkLabel ll = cntrl as LinkLabel;
                        if (ll != null)
                             ConfigureLinkLabel (ll, btn_lnkhandler);
                    }

                    // Controls built outside the designer code, such as the inserted Data link,
                    // have no parent yet and are added here.
                    if (cntrl.Parent == null)
                        this.Controls.Add (cntrl);
                    cntrl.Location = new Point(counterX,counterY);
                    counterY += linkLabelSize.Height;
            }
            linkGallery.BackColor = m_cs.TasksBackground;
            DataLink.BackColor = m_cs.TasksBackground;
            linkFormat.BackColor = m_cs.TasksBackground;
       }


        /// <summary>
        /// Handlers are added with +=, so each call of LayoutTaskItems adds another subscription.
        /// </summary>
        void ConfigureLinkLabel (LinkLabel ll, LinkLabelLinkClickedEventHandler linkhandler) {
            ll.AutoSize = true;
            ll.BackColor = Color.Transparent;
            ll.Font = Settings.FontUISmaller;
            ll.ForeColor = Color.FromArgb (0x00, 0x3D, 0xB2);
            ll.LinkBehavior = LinkBehavior.NeverUnderline;
            ll.LinkColor = m_cs.LinkColor;
            ll.Size = new Size(205, 13);
            ll.TabStop = true;
            ll.LinkClicked += linkhandler;
        }

        void ConfigureCheckBox (CheckBox cb, EventHandler eventh) {
            cb.AutoSize = true;
            cb.BackColor = Color.Transparent;
            cb.Font = Settings.FontUISmaller;
            cb.ForeColor = m_cs.LinkColor;
            cb.Size = new Size(106, 17);
            cb.UseVisualStyleBackColor = false;
            cb.Click += eventh;
            
        }
#endregion





#region Painting
        /// <summary>
        /// The bottom gradient image is tiled across the width with its lower edge on the panel
        /// bottom; the separator line sits 18 units above the gallery link, wherever layout placed
        /// it.
        /// </summary>
        protected override void OnPaint (PaintEventArgs e) {
            base.OnPaint (e);
            Graphics g = e.Graphics;
            DPIAwarePaint dis = new DPIAwarePaint (g);
            
            Image gradBottom = m_cs.GradientBottom;
            ControlPainter.DrawXBackgoundSprite (g, gradBottom, ClientSize.Height - gradBottom.Height, 0, this.ClientSize.Width);
            
            Pen pen = new Pen (m_cs.TasksBorder, 2.0f);
            float horYoffset = linkGallery.Location.Y-dis.TransformY (18);
            g.DrawLine (pen, dis.TransformX (12), horYoffset, dis.TransformX (260), horYoffset);
            pen.Dispose();

            /* Get horizontal icons */
            ImageList images = Settings.ToolIcons;

            DrawImage (dis, images, (m_objType == ObjectType.Map)? ToolIconIndex.MapGallery : ToolIconIndex.ChartGallery, linkGallery);
            // ActionControls[1] is the Data link only when the owner inserted it at index 1 and
            // set HasDataLink.
            if (this.HasDataLink)
                DrawImage (dis, images, ToolIconIndex.DataSource, ActionControls[1]);
            DrawImage (dis, images, ToolIconIndex.Data, DataLink);
            DrawImage (dis, images, ToolIconIndex.Format, linkFormat);
            DrawImage (dis, images, ToolIconIndex.Axis, linkAxes);
            DrawImage (dis, images, ToolIconIndex.Legend, linkLegend);
            DrawImage (dis, images, ToolIconIndex.Pencil, linkEditInPlace);


        }

        /// <summary>
        /// Hidden controls, including those dropped in the constructor, get no icon; the icon is
        /// drawn 15 units left of the control, the same column check boxes are shifted into.
        /// </summary>
        static void DrawImage (DPIAwarePaint dis, ImageList images, ToolIconIndex imgIndex, Control cntrl) {
            if (!cntrl.Visible)
                return;
            
            Point linkLoc = cntrl.Location;
            using (Image image = images.Images[(int) imgIndex])
                dis.DrawImageUnscaled (image, linkLoc.X - dis.TransformX (15), linkLoc.Y);
        } 


#endregion

    #region Designer stuff
        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose (bool disposing) {
            if (disposing && (components != null))
                components.Dispose();

            base.Dispose(disposing);
        }

        #region Component Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        void InitializeComponent() {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(WizardPanel));
            this.labelText1 = new System.Windows.Forms.Label();
            this.ToolBarCheck = new System.Windows.Forms.CheckBox();
            this.DataGridCheck = new System.Windows.Forms.CheckBox();
            this.linkEditInPlace = new System.Windows.Forms.LinkLabel();
            this.linkLegend = new System.Windows.Forms.LinkLabel();
            this.linkAxes = new System.Windows.Forms.LinkLabel();
            this.linkFormat = new System.Windows.Forms.LinkLabel();
            this.DataLink = new System.Windows.Forms.LinkLabel();
            this.linkGallery = new System.Windows.Forms.LinkLabel();
            this.SuspendLayout();
            // 
            // labelText1
            // 
            this.labelText1.BackColor = System.Drawing.Color.White;
            this.labelText1.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.labelText1.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(45)))), ((int)(((byte)(134)))));
            this.labelText1.Location = new System.Drawing.Point(8, 9);
            this.labelText1.Name = "labelText1";
            this.labelText1.Size = new System.Drawing.Size(239, 80);
            this.labelText1.TabIndex = 19;
            this.labelText1.Text = resources.GetString("labelText1.Text");
            // 
            // checkToolBar
            // 
            this.ToolBarCheck.Location = new System.Drawing.Point(32, 300);
            this.ToolBarCheck.Name = "checkToolBar";
            this.ToolBarCheck.Size = new System.Drawing.Size(107, 17);
            this.ToolBarCheck.TabIndex = 18;
            this.ToolBarCheck.Text = "Enable ToolBar";
            // 
            // checkDataGrid
            // 
            this.DataGridCheck.Location = new System.Drawing.Point(32, 278);
            this.DataGridCheck.Name = "checkDataGrid";
            this.DataGridCheck.Size = new System.Drawing.Size(119, 17);
            this.DataGridCheck.TabIndex = 17;
            this.DataGridCheck.Text = "Enable Data Grid";
            // 
            // linkEditInPlace
            // 
            this.linkEditInPlace.Location = new System.Drawing.Point(32, 256);
            this.linkEditInPlace.Name = "linkEditInPlace";
            this.linkEditInPlace.Size = new System.Drawing.Size(97, 13);
            this.linkEditInPlace.TabIndex = 16;
            this.linkEditInPlace.TabStop = true;
            this.linkEditInPlace.Text = "Edit Chart In-Place";
            // 
            // linkLegend
            // 
            this.linkLegend.Location = new System.Drawing.Point(32, 234);
            this.linkLegend.Name = "linkLegend";
            this.linkLegend.Size = new System.Drawing.Size(205, 13);
            this.linkLegend.TabIndex = 15;
            this.linkLegend.TabStop = true;
            this.linkLegend.Text = "Configure Legend, Titles and Point Labels";
            // 
            // linkAxes
            // 
            this.linkAxes.Location = new System.Drawing.Point(32, 212);
            this.linkAxes.Name = "linkAxes";
            this.linkAxes.Size = new System.Drawing.Size(134, 13);
            this.linkAxes.TabIndex = 14;
            this.linkAxes.TabStop = true;
            this.linkAxes.Text = "Configure Axes and Panes";
            // 
            // linkFormat
            // 
            this.linkFormat.Location = new System.Drawing.Point(32, 190);
            this.linkFormat.Name = "linkFormat";
            this.linkFormat.Size = new System.Drawing.Size(67, 13);
            this.linkFormat.TabIndex = 13;
            this.linkFormat.TabStop = true;
            this.linkFormat.Text = "Auto Format";
            // 
            // linkData
            // 
            this.DataLink.Location = new System.Drawing.Point(32, 168);
            this.DataLink.Name = "linkData";
            this.DataLink.Size = new System.Drawing.Size(107, 13);
            this.DataLink.TabIndex = 12;
            this.DataLink.TabStop = true;
            this.DataLink.Text = "Adjust Data to Chart";
            // 
            // linkGallery
            // 
            this.linkGallery.Location = new System.Drawing.Point(32, 146);
            this.linkGallery.Name = "linkGallery";
            this.linkGallery.Size = new System.Drawing.Size(102, 13);
            this.linkGallery.TabIndex = 11;
            this.linkGallery.TabStop = true;
            this.linkGallery.Text = "Select Chart Gallery";
            // 
            // WizardPanel
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.labelText1);
            this.Controls.Add(this.ToolBarCheck);
            this.Controls.Add(this.DataGridCheck);
            this.Controls.Add(this.linkEditInPlace);
            this.Controls.Add(this.linkLegend);
            this.Controls.Add(this.linkAxes);
            this.Controls.Add(this.linkFormat);
            this.Controls.Add(this.DataLink);
            this.Controls.Add(this.linkGallery);
            this.Name = "WizardPanel";
            this.Size = new System.Drawing.Size(261, 352);
            this.ResumeLayout(false);

        }
        #endregion

    #endregion

    System.Windows.Forms.Label labelText1;
    /// <summary>
    /// Read directly by TaskPane.UpdateWizard, which sets their checked state from the tagged
    /// designer properties.
    /// </summary>
    internal CheckBox ToolBarCheck;
    internal CheckBox DataGridCheck;
    LinkLabel linkEditInPlace;
    LinkLabel linkLegend;
    LinkLabel linkAxes;
    LinkLabel linkFormat;
    internal LinkLabel DataLink;
    LinkLabel linkGallery;
  }
}
