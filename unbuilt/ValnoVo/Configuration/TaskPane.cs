/*
 * Hosts the designer's task pane: a two-tab header that switches between a wizard panel of action
 * links and a property grid panel, painted with a color scheme chosen from app settings.
 * BuildTasks creates a WizardPanel from the first designer action list and shows it through
 * ShowPanel. ShowProperties must also have run before the header is clicked, because switching
 * tabs toggles both panels. A link click either runs a built-in command on the gadget or invokes a
 * designer action method by name, between CollapsedMode and ExpandedMode, so a busy pattern is
 * painted and the gadget is refreshed afterward. Check boxes write and read designer properties
 * through reflection.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Data;
using System.Windows.Forms;
using System.Management.Automation;
using System.Management.Automation.Runspaces;

using ValnoVo.Data;
using System.Reflection;
using System.ComponentModel.Design;


namespace ValnoVo.Configuration {
    class TaskPane : UserControl {
      
        
        private const int GaugePanelHeight = 423;
        private const int PanelHeight = 343;
    internal const int DefaultIconIndex = 7;
    internal const int HeaderLeft = 9;
    /// <summary>
    /// Sorted items of the first action list; every name lookup from a link or check box tag
    /// searches this collection.
    /// </summary>
    private DesignerActionItemCollection actionItems;
    private DesignerActionListCollection actionLists;
        private ColorScheme colorScheme;
        /// <summary>
        /// True while the mouse is over headerRect; kept so the cursor changes only when the
        /// pointer crosses the header edge.
        /// </summary>
        bool headerHovered;
        /// <summary>
        /// True when the wizard tab is selected and activePanel is visible; false when the property
        /// grid panel is shown instead.
        /// </summary>
        bool showingTasks;
        Control activePanel;
        PropertyGridPanel propertyPanel;
        /// <summary>
        /// Set between CollapsedMode and ExpandedMode; while it is set and patternEnabled is true,
        /// OnPaint tiles the background pattern.
        /// </summary>
        bool busy;
        ObjectType objectKind;
        Point panelLocation;
        Size propertyPanelSize;
        Size panelSize;
        Size gaugePanelSize;
      Rectangle headerRect;
        /// <summary>
        /// X coordinate dividing the header: clicks left of it select the wizard tab, clicks right
        /// of it select Advanced Settings.
        /// </summary>
        int headerSplitX;
      
    System.ComponentModel.IContainer components;

        public TaskPane() {
            showingTasks = true;

            // Scheme names compare case-insensitively, and any name other than blue or brown falls
            // back to the blue theme.
            string colorSchemeName = AppSettings.GetValue ("ColorScheme", "blue");
            if (String.Compare (colorSchemeName, "blue", true) == 0)
                colorScheme = new BlueTheme();
            else if (String.Compare (colorSchemeName, "brown", true) == 0)
                colorScheme = new BrownTheme();
            else
                colorScheme = new BlueTheme();

            SetStyle (ControlStyles.UserPaint | 
                ControlStyles.ResizeRedraw | 
                ControlStyles.AllPaintingInWmPaint | 
                ControlStyles.OptimizedDoubleBuffer, true);
            InitializeComponent();

            // Geometry is scaled once here through a temporary Graphics, and later layout and
            // painting reuse the stored points and sizes.
            Graphics g = CreateGraphics();
            DPIAwarePaint hdis = new DPIAwarePaint (g);
            
            panelLocation = hdis.TransformToPoint (10, 27);                               
            propertyPanelSize = hdis.TransformToSize (274, 200);
            gaugePanelSize = hdis.TransformToSize (274, 423);
            panelSize = hdis.TransformToSize (274, 343);
            headerRect = hdis.TransformToRectangle (9, 6, 275, 20);
            headerSplitX = (int) hdis.TransformX (145);
            g.Dispose();
        }


    #region GadgetDesigner-Specific Properties
        BaseDesignerForm gadget;
        public BaseDesignerForm GetActions() {return gadget;}
        public void SetActions(BaseDesignerForm value) {gadget = value;}
        public Control GetActivePanel() {return activePanel;}
        /// <summary>
        /// Creates the property grid panel hidden, at the same location as task panels; it becomes
        /// visible only when SetShowingTasks(false) runs.
        /// </summary>
        public void ShowProperties (PropertyGrid pg) {
            propertyPanel =new PropertyGridPanel (colorScheme, pg);
            propertyPanel.Location = panelLocation;
            propertyPanel.Size = propertyPanelSize;
            propertyPanel.Anchor = AnchorStyles.Top|AnchorStyles.Left;
            propertyPanel.Visible = false;
            Controls.Add (propertyPanel);
        }
        public void ShowPanel(Control c,ObjectType objtype) {
            Control oldControl = activePanel;
            activePanel = c;
            objectKind = objtype;
            activePanel.Location =panelLocation;
            // Gauges get the taller panel, 423 against 343 before scaling.
            activePanel.Size = (objtype == ObjectType.Gauge) ? gaugePanelSize : panelSize;
            activePanel.Anchor = AnchorStyles.Top|AnchorStyles.Left;
            // Layout is suspended so removing the old panel and adding the new one are laid out in
            // one pass; any exception from the removal or UpdateWizard is swallowed and the new
            // panel is still added.
            SuspendLayout();
            ControlCollection cc = Controls;
            if (oldControl != null)
                try {
                    cc.Remove (oldControl);
                    UpdateWizard();
                }
                catch{;}
            cc.Add (activePanel);
            ResumeLayout();
        }
        /// <summary>
        /// Only the first action list's sorted items are used, both for the panel's labels and for
        /// later lookups. When hasData is set, a Data link tagged with the built-in prefix is
        /// inserted at index 1 before layout, so it is placed second and is the control WizardPanel
        /// draws the data-source icon beside.
        /// </summary>
        public void BuildTasks(bool hasData, DesignerActionListCollection dalcList, ObjectType objtype) {
            LinkLabelLinkClickedEventHandler btn_lnkhandler = new LinkLabelLinkClickedEventHandler (LinkClicked);
            EventHandler chkbx_clickhandler = new EventHandler (CheckClicked);
            
            actionLists = dalcList;
            if (actionLists != null)
                actionItems = dalcList[0].GetSortedActionItems();

            WizardPanel wp = new WizardPanel(colorScheme, objtype, actionItems);
            wp.HasDataLink = hasData;
            wp.AccessibleName="WizardPanel";
            LinkLabel ll=null;
            if (hasData) {
                ll = new LinkLabel();
                ll.Text = "Data";
                ll.Tag = "ValnoVo.Data";
                wp.ActionControls.Insert (1,ll);
            }
            
           
            // Layout runs after the insertion so the added link also gets a position and the click
            // handler.
            wp.LayoutTaskItems (btn_lnkhandler, chkbx_clickhandler);
            ShowPanel (wp, objtype);
        }
    #endregion

    #region LinkLabel Event Handling
        /// <summary>
        /// Tags starting with "ValnoVo." are built-in commands and the 13-character prefix is
        /// removed; every other tag names a designer action method.
        /// </summary>
        void LinkClicked (object sender,LinkLabelLinkClickedEventArgs e) {
            LinkLabel ll = sender as LinkLabel;
            
            // The busy state is painted before the action runs and cleared afterward, and
            // ExpandedMode refreshes the gadget with the tag name whichever branch ran.
            CollapsedMode();
            string nameField = (string)ll.Tag;
            if (nameField.StartsWith ("ValnoVo.")) {
                nameField = nameField.Substring (13);
                switch (nameField) {
                    case "Data":
                            gadget.ShowDataWiz (sender,e);
                        break;
                }

            } else
                HandleMenuClicked(nameField);
            ExpandedMode(nameField);
            
        }

        /// <summary>
        /// Pushes the check box's new state into the designer property named by its tag, so that
        /// property has to accept a bool.
        /// </summary>
        void CheckClicked (object sender, EventArgs e) {
            CheckBox cb = sender as CheckBox;
            DesignerActionPropertyItem pitem = FindActionItem(cb.Tag.ToString()) as DesignerActionPropertyItem;
            object oTarget;
            PropertyInfo pi = GetPropertyInfo (pitem, null, out oTarget);
            pi.SetValue (oTarget, cb.Checked, null);
        }

        /// <summary>
        /// Find the designeraction item from sorted list
        /// </summary>
        DesignerActionItem FindActionItem (string membername) {
            DesignerActionMethodItem methItem;
            DesignerActionPropertyItem pitem; 
            // Linear search returning the first method or property item whose member name matches;
            // other item kinds are skipped, and null is returned when nothing matches.
            foreach (DesignerActionItem item in actionItems) {
                if ((methItem = item as DesignerActionMethodItem) != null) {
                    if (methItem.MemberName == membername)
                        return methItem;
                } else {
                    if ((pitem = item as DesignerActionPropertyItem) != null) {
                        if (pitem.MemberName == membername)
                            return pitem;
                    }
                }
            }
            return null;
        }
        void HandleMenuClicked(string methodName) {
            DesignerActionMethodItem dami = FindActionItem(methodName) as DesignerActionMethodItem;
            // The check boxes are reloaded so they show the property values current after the
            // method has run.
            dami.Invoke();
            UpdateWizard();
            
        }

        /// <summary>
        /// The target is the item's related component when set, otherwise the given action list, or
        /// the first stored list when none is passed. Returns null when the target type has no
        /// public property of that name.
        /// </summary>
        PropertyInfo GetPropertyInfo (DesignerActionPropertyItem pi, DesignerActionList inputDAL, out object oTarget) {
            if (inputDAL == null)
                inputDAL = actionLists[0];
            if (pi.RelatedComponent == null)
                oTarget = inputDAL;
            else
                oTarget = pi.RelatedComponent ;
            
            Type t = oTarget.GetType();
            return t.GetProperty (pi.MemberName);
            
        }

      /// <summary>
      /// Only a WizardPanel has these check boxes; any other active panel is left untouched.
      /// </summary>
      void UpdateWizard () {
            WizardPanel wp = activePanel as WizardPanel;
            if (wp != null) {
                CheckBox cb = wp.DataGridCheck;
                UpdateCB (cb);
                cb = wp.ToolBarCheck;
                UpdateCB (cb);
            }
        }

        void UpdateCB (CheckBox cb) {
            DesignerActionPropertyItem pi = FindActionItem(cb.Tag.ToString()) as DesignerActionPropertyItem;
            object oTarget;
            PropertyInfo propInfo = GetPropertyInfo (pi, null, out oTarget);
            // The cast requires the property to hold a bool.
            cb.Checked = (bool) propInfo.GetValue(oTarget,null);

        }
    #endregion

        protected override void OnResize (EventArgs e) {
            base.OnResize (e);
            // The property panel is stretched only while it is the visible tab; the wizard panel
            // keeps its fixed size.
            if (!showingTasks)
                ResetPGLoc();
        }

        void ResetPGLoc() {
            int cy = ClientSize.Height;
            // Keeps an 8-pixel margin at the bottom: with a client height of 515 and a panel top
            // of 27, the height becomes 480.
            propertyPanel.Height=cy-8-propertyPanel.Top;
        }

        protected override void OnPaint (PaintEventArgs e) {
            base.OnPaint (e);
            int height = ClientSize.Height, width = ClientSize.Width;
            Graphics g = e.Graphics;

            // Fills a vertical gradient over the whole client area, then draws only the top and
            // left border lines.
            Pen borderPen = new Pen (colorScheme.OuterBorder, 1.0f);
            Brush b = new System.Drawing.Drawing2D.LinearGradientBrush (
                new Point (0,0), new Point (0,height), colorScheme.OuterFrom, colorScheme.OuterTo);
            //draw border and interior
            g.FillRectangle (b, 0, 0, width, height);
            g.DrawLine (borderPen, 0, 0, width, 0);
            g.DrawLine (borderPen, 0, 0, 0, height);
            b.Dispose();
            borderPen.Dispose();
            //optionally draw background
            if (patternEnabled && busy) {
                Image bkimg = Utility.Resources.Pattern;
                int imgHeight = bkimg.Height;
                // Tiles the pattern in rows one image tall; a 515-pixel pane with a 40-pixel image
                // gets rows at 0, 40 and so on up to 480, thirteen in all.
                for (int i=0;i<height;i+=imgHeight)
                    ControlPainter.DrawXBackgoundSprite (g, bkimg,i, 3, ClientSize.Width);
                   
            }

            //draw upper image
            Image upperImg = showingTasks==true ? colorScheme.WizardImage : colorScheme.PropertiesImage;
            DPIAwarePaint dis = new DPIAwarePaint (g);
            PointF upleft = dis.Transform (9, 7);
            
            
            // upleft moves down by the drawn image height, so the bordered area starts directly
            // under the header image.
            upleft.Y += dis.DrawImageUnscaled (upperImg, upleft).Height;
            Font f = new Font (Settings.FontUIRegular, FontStyle.Bold);

            
            Brush br1,br2;
            // The selected tab's title is drawn in black and the other in white.
            if (showingTasks) {
                br1 = Brushes.Black;
                br2 = Brushes.White;
            }
            else {
                br1 = Brushes.White;
                br2 = Brushes.Black;
            }
            string title1 = null;
            // Object kinds other than these three leave the wizard title null.
            switch (objectKind) {
                case ObjectType.Chart:
                    title1 = "Chart Wizard";
                    break;
                case ObjectType.Gauge:
                    title1 = "Gauge Type";
                    break;
                case ObjectType.Map:
                    title1 = "Map Wizard";
                    break;
            }
            Rectangle r1 = headerRect;
            r1.Y += 1;
            r1.Height -= 1;
            // The header rectangle is halved: the wizard title is centered in the left half, then
            // X moves by one half width for Advanced Settings. With the 275-wide header starting
            // at 9, the halves begin at 9 and 146 before scaling.
            r1.Width /= 2;
            StringFormat drawFormatCenter = new System.Drawing.StringFormat();
            drawFormatCenter.Alignment = StringAlignment.Center;
            drawFormatCenter.LineAlignment = StringAlignment.Center;
            g.DrawString (title1, f, br1, r1, drawFormatCenter);

            //draw "Advanced Settings"
            r1.X += r1.Width;
            g.DrawString ("Advanced Settings", f, br2, r1, drawFormatCenter);
            drawFormatCenter.Dispose();
            f.Dispose();

            //draw the white area below it
            if (activePanel != null) {
                borderPen = new Pen (colorScheme.TasksBorder);
                // The border reaches the bottom of whichever panel is visible, so propertyPanel
                // must exist when the properties tab is shown.
                int bottomY = showingTasks ? activePanel.Bottom : propertyPanel.Bottom;
                g.DrawRectangle (borderPen, upleft.X, upleft.Y,dis.TransformX (275), bottomY - upleft.Y);
                borderPen.Dispose();
            }
        }

        internal ColorScheme GetPalette() {return colorScheme;}
  


        protected override void OnMouseMove (MouseEventArgs e) {
            base.OnMouseMove (e);
            bool innerState = headerRect.Contains (e.Location);

            // Returning early when the hover state is unchanged avoids reassigning the cursor on
            // every mouse move.
            if (innerState == headerHovered)
                return;
            headerHovered = innerState;
            Cursor = headerHovered ? Cursors.Hand : Cursors.Default;
        }

        protected override void OnMouseClick (MouseEventArgs e) {
            base.OnMouseClick (e);
            if (!headerHovered)
                return;
            // Clicks on the already selected half do nothing; otherwise the tab switches and the
            // header is repainted.
            bool isWizardAreaClicked = e.X < headerSplitX;
            if (showingTasks==isWizardAreaClicked)
                return;
            SetShowingTasks (isWizardAreaClicked);
            Invalidate();
        }

        public bool GetShowingTasks() {return showingTasks;}

        /// <summary>
        /// Both panels are dereferenced, so ShowPanel and ShowProperties must have run before the
        /// state changes. The grid is refreshed before it becomes visible, and its height is
        /// recomputed to fill the pane.
        /// </summary>
        public void SetShowingTasks(bool value) {
            if (showingTasks != value) {
                showingTasks = value;
                if (!showingTasks)
                    propertyPanel.RefreshPropertyGrid();
                activePanel.Visible = showingTasks;
                propertyPanel.Visible = !showingTasks;
                ResetPGLoc();
            }
        }

        public ObjectType GetObjectKind() {return objectKind;}

        public void SetObjectKind(ObjectType value) {objectKind = value;}

        /// <summary>
        /// Marks the pane busy; invalidation is needed only when the pattern is drawn, since busy
        /// has no other visual effect.
        /// </summary>
        void CollapsedMode() {
            busy = true;
            if (patternEnabled)
                Invalidate();      
            Update();       //force repaint, so background image is drawn before linklabel is removed
        }

       
        /// <summary>
        /// Clears busy and asks the gadget to refresh, passing the name taken from the clicked
        /// link's tag.
        /// </summary>
        void ExpandedMode (string methodName) {
            busy = false;
            if (patternEnabled)
                Invalidate();
            gadget.RefreshGadget(methodName);
        }
    
        /// <summary>
        /// When false, the busy state paints nothing and CollapsedMode and ExpandedMode skip
        /// invalidation.
        /// </summary>
        bool patternEnabled = true;
        protected override void Dispose (bool disposing) {
            if (disposing && (components != null))
                components.Dispose();
            base.Dispose(disposing);
        }

        /// <summary>
        /// Sets font-based autoscaling from a 6 by 13 base, the link foreground color and the
        /// default 262 by 515 size.
        /// </summary>
        void InitializeComponent() {
            SuspendLayout();
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;            
            this.ForeColor = Color.FromArgb (0x00, 0x3D, 0xB2);
            this.Name = "TaskPane";
            this.Size = new System.Drawing.Size(262, 515);
            
            ResumeLayout (false);
            PerformLayout();
        }
    }
}
