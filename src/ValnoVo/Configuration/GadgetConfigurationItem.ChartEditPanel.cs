/*
 * Builds a task list of links and checkboxes, keeps only those whose tag matches a designer action
 * member name, and renames them with that action's display name. ArrangeTaskLayout then stacks the
 * remaining controls in a DPI-scaled column and wires the caller's click handlers. OnPaint draws a
 * tiled bottom gradient, a separator line and an icon beside each visible link. TaskControls is
 * the shared state: the constructor filters it, layout positions it, and paint indexes into it.
 * The layout call must follow construction for controls to leave their designer positions.
 */
#region Using directives

using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel.Design;
using System.Collections.Generic;
using ValnoVo.Data;

#endregion

namespace ValnoVo.Configuration
{
  #region WizardPanel Class

  internal class WizardPanel : UserControl
  {
    #region Private properties

    private ColorScheme m_color_scheme;
    /// <summary>
    /// Visible task controls in display order; after the constructor only those with a matching
    /// designer action remain.
    /// </summary>
    internal List<Control> TaskControls;
    internal bool isExpanded;
    private ObjectType objectType;

    private IContainer components;
    private Label labelText1;
    internal CheckBox ToolBarCheck;
    internal CheckBox DataGridCheck;
    private LinkLabel linkEditInPlace;
    private LinkLabel linkLegend;
    private LinkLabel linkAxes;
    private LinkLabel linkFormat;
    internal LinkLabel DataLink;
    private LinkLabel linkGallery;

    #endregion

    #region Constructor

    /// <summary>
    /// Double-buffered user paint with resize redraw lets OnPaint's background and icons repaint
    /// cleanly on resize.
    /// </summary>
    public WizardPanel()
    {
      InitializeComponent();

      SetStyle(
        ControlStyles.UserPaint |
        ControlStyles.ResizeRedraw |
        ControlStyles.AllPaintingInWmPaint |
        ControlStyles.OptimizedDoubleBuffer, true);
    }

    public WizardPanel(
      ColorScheme color_scheme,
      ObjectType objectType,
      DesignerActionItemCollection designerAction)
      : this()
    {
      m_color_scheme = color_scheme;
      this.objectType = objectType;
      BackColor = m_color_scheme.TasksBackground;

      // These tags are the keys looked up among designer action member names below; a control
      // whose tag has no match is hidden.
      linkGallery.Tag = "SelectGallery";
      DataLink.Tag = "DataWizard";
      linkFormat.Tag = "AutoFormat";
      linkAxes.Tag = "AxisPanes";
      linkLegend.Tag = "LegendTitlesLabels";
      linkEditInPlace.Tag = "EditChart";
      DataGridCheck.Tag = "DataGrid";
      ToolBarCheck.Tag = "ToolBar";

      // Starts disabled even when a matching designer action exists.
      DataLink.Enabled = false;

      Font font = Settings.FontUISmaller;
      labelText1.ForeColor = m_color_scheme.LabelColor;
      labelText1.BackColor = m_color_scheme.TasksBackground;
      labelText1.Font = font;

      TaskControls = new List<Control>();
      TaskControls.Add(linkGallery);
      TaskControls.Add(DataLink);
      TaskControls.Add(linkFormat);
      TaskControls.Add(linkAxes);
      TaskControls.Add(linkLegend);
      TaskControls.Add(linkEditInPlace);
      TaskControls.Add(DataGridCheck);
      TaskControls.Add(ToolBarCheck);

      // Only property and method items are collected; Add throws if two items share a member name.
      Dictionary<string, string> actionItems = new Dictionary<string, string>();
      foreach (DesignerActionItem a in designerAction)
      {
        DesignerActionPropertyItem p = a as DesignerActionPropertyItem;
        if (p != null)
          actionItems.Add(p.MemberName, p.DisplayName);
        else
        {
          DesignerActionMethodItem m = a as DesignerActionMethodItem;
          if (m != null)
            actionItems.Add(m.MemberName, m.DisplayName);
        }
      }
      // Walks backwards so RemoveAt does not shift entries still to be visited; removing index 3
      // of 8 leaves indices 0–2 unchanged.
      for (int i = TaskControls.Count; --i >= 0; )
      {
        Control c = TaskControls[i];
        string tag = (string)c.Tag;
        string txt_from_deignerAction;
        if (actionItems.TryGetValue(tag, out txt_from_deignerAction))
          c.Text = txt_from_deignerAction;
        else
        {
          c.Visible = false;
          TaskControls.RemoveAt(i);
        }
      }
    }

    #endregion

    #region Public methods

    /// <summary>
    /// Each call subscribes the given handlers again, so every call adds another subscription.
    /// </summary>
    public void ArrangeTaskLayout(
      LinkLabelLinkClickedEventHandler clickEventHnadler,
      EventHandler checkClickEventHnadler)
    {
      using (Graphics graphics = CreateGraphics())
      {
        DPIAwarePaint wrapper = new DPIAwarePaint(graphics);
        // Start point and step before DPI scaling: if the transforms leave values unchanged, three
        // controls land at y 125, 149 and 173.
        Point point = wrapper.TransformToPoint(32, 125);
        Size size = wrapper.TransformToSize(15, 24);

        int y = point.Y;

        foreach (Control ctrl in TaskControls)
        {
          int x = point.X;
          CheckBox check = ctrl as CheckBox;
          if (check != null)
          {
            // Checkboxes move left by the 15-unit icon width, so the box sits where a link's icon
            // would be.
            x -= size.Width;
            InitCheckBox(check, checkClickEventHnadler);
          }
          else
          {
            LinkLabel link = ctrl as LinkLabel;
            if (link != null)
              InitLinkLabel(link, clickEventHnadler);
          }

          // Designer-created controls already have this panel as parent; only unparented ones are
          // added.
          if (ctrl.Parent == null)
            Controls.Add(ctrl);

          ctrl.Location = new Point(x, y);
          y += size.Height;
        }
        // Overrides the transparent background InitLinkLabel just set on these three links.
        linkGallery.BackColor = m_color_scheme.TasksBackground;
        DataLink.BackColor = m_color_scheme.TasksBackground;
        linkFormat.BackColor = m_color_scheme.TasksBackground;
      }
    }

    private void InitLinkLabel(
      LinkLabel linkLabel,
      LinkLabelLinkClickedEventHandler clickEventHnadler)
    {
      linkLabel.AutoSize = true;
      linkLabel.BackColor = Color.Transparent;
      linkLabel.Font = Settings.FontUISmaller;
      linkLabel.ForeColor = Color.FromArgb(0, 61, 178);
      linkLabel.LinkBehavior = LinkBehavior.NeverUnderline;
      linkLabel.LinkColor = m_color_scheme.LinkColor;
      linkLabel.Size = new Size(205, 13);
      linkLabel.TabStop = true;
      linkLabel.LinkClicked += clickEventHnadler;
    }

    private void InitCheckBox(CheckBox check, EventHandler clickEventHnadler)
    {
      check.AutoSize = true;
      check.BackColor = Color.Transparent;
      check.Font = Settings.FontUISmaller;
      check.ForeColor = m_color_scheme.LinkColor;
      check.Size = new Size(106, 17);
      check.UseVisualStyleBackColor = false;
      check.Click += clickEventHnadler;
    }

    protected override void OnPaint(PaintEventArgs e)
    {
      base.OnPaint(e);

      Graphics g = e.Graphics;
      DPIAwarePaint wrapper = new DPIAwarePaint(g);
      Image background = m_color_scheme.GradientBottom;
      // Tiles the gradient image along the bottom edge across the full client width.
      AppHelpers.DrawTiledImage(g, background, ClientSize.Height - background.Height, 0, ClientSize.Width);
      Pen pen = new Pen(m_color_scheme.TasksBorder, 2.0f);
      Point p = linkGallery.Location;
      // The separator sits 18 scaled units above the gallery link and runs from x 12 to 260.
      float y = p.Y - wrapper.TransformY(18.0f);
      g.DrawLine(
        pen,
        wrapper.TransformX(12.0f), y,
        wrapper.TransformX(260.0f), y);

      pen.Dispose();

      ImageList toolIcons = Settings.ToolIcons;
      DrawIcon(wrapper, toolIcons, objectType == ObjectType.Map ? ToolIconKind.Map : ToolIconKind.Chart, linkGallery);

      // Indexes by position, so this is whichever control is second after unmatched ones were
      // removed.
      if (isExpanded)
        DrawIcon(wrapper, toolIcons, ToolIconKind.Maximize, TaskControls[1]);

      DrawIcon(wrapper, toolIcons, ToolIconKind.DataGrid, DataLink);
      DrawIcon(wrapper, toolIcons, ToolIconKind.AutoFormat, linkFormat);
      DrawIcon(wrapper, toolIcons, ToolIconKind.Table, linkAxes);
      DrawIcon(wrapper, toolIcons, ToolIconKind.LegendTitle, linkLegend);
      DrawIcon(wrapper, toolIcons, ToolIconKind.EditInPlace, linkEditInPlace);
    }

    /// <summary>
    /// Hidden controls get no icon; the image is chosen by the enum value as index and drawn 15
    /// scaled units left of the control, top-aligned.
    /// </summary>
    private static void DrawIcon(DPIAwarePaint wrapper, ImageList toolIcons, ToolIconKind icon, Control control)
    {
      if (!control.Visible)
        return;

      Point location = control.Location;
      using (Image image = toolIcons.Images[(int)icon])
        wrapper.DrawImageUnscaled(image, location.X - wrapper.TransformX(15.0f), location.Y);
    }

    #endregion

    #region Dispose

    protected override void Dispose(bool disposing)
    {
      if (disposing && components != null)
        components.Dispose();

      base.Dispose(disposing);
    }

    #endregion

    #region Component Designer generated code

    /// <summary>
    /// Positions set here are replaced by ArrangeTaskLayout, and texts by the designer action
    /// display names.
    /// </summary>
    private void InitializeComponent()
    {
      ComponentResourceManager resources = new ComponentResourceManager(typeof(WizardPanel));
      this.labelText1 = new Label();
      this.ToolBarCheck = new CheckBox();
      this.DataGridCheck = new CheckBox();
      this.linkEditInPlace = new LinkLabel();
      this.linkLegend = new LinkLabel();
      this.linkAxes = new LinkLabel();
      this.linkFormat = new LinkLabel();
      this.DataLink = new LinkLabel();
      this.linkGallery = new LinkLabel();
      this.SuspendLayout();
      // 
      // labelText1
      // 
      this.labelText1.BackColor = Color.White;
      this.labelText1.Font = new Font("Tahoma", 8.25F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
      this.labelText1.ForeColor = Color.FromArgb(0, 45, 134);
      this.labelText1.Location = new Point(8, 9);
      this.labelText1.Name = "labelText1";
      this.labelText1.Size = new Size(239, 80);
      this.labelText1.TabIndex = 19;
      this.labelText1.Text = resources.GetString("labelText1.Text");
      // 
      // checkToolBar
      // 
      this.ToolBarCheck.Location = new Point(32, 300);
      this.ToolBarCheck.Name = "checkToolBar";
      this.ToolBarCheck.Size = new Size(107, 17);
      this.ToolBarCheck.TabIndex = 18;
      this.ToolBarCheck.Text = "Enable ToolBar";
      // 
      // checkDataGrid
      // 
      this.DataGridCheck.Location = new Point(32, 278);
      this.DataGridCheck.Name = "checkDataGrid";
      this.DataGridCheck.Size = new Size(119, 17);
      this.DataGridCheck.TabIndex = 17;
      this.DataGridCheck.Text = "Enable Data Grid";
      // 
      // linkEditInPlace
      // 
      this.linkEditInPlace.Location = new Point(32, 256);
      this.linkEditInPlace.Name = "linkEditInPlace";
      this.linkEditInPlace.Size = new Size(97, 13);
      this.linkEditInPlace.TabIndex = 16;
      this.linkEditInPlace.TabStop = true;
      this.linkEditInPlace.Text = "Edit Chart In-Place";
      // 
      // linkLegend
      // 
      this.linkLegend.Location = new Point(32, 234);
      this.linkLegend.Name = "linkLegend";
      this.linkLegend.Size = new Size(205, 13);
      this.linkLegend.TabIndex = 15;
      this.linkLegend.TabStop = true;
      this.linkLegend.Text = "Configure Legend, Titles and Point Labels";
      // 
      // linkAxes
      // 
      this.linkAxes.Location = new Point(32, 212);
      this.linkAxes.Name = "linkAxes";
      this.linkAxes.Size = new Size(134, 13);
      this.linkAxes.TabIndex = 14;
      this.linkAxes.TabStop = true;
      this.linkAxes.Text = "Configure Axes and Panes";
      // 
      // linkFormat
      // 
      this.linkFormat.Location = new Point(32, 190);
      this.linkFormat.Name = "linkFormat";
      this.linkFormat.Size = new Size(67, 13);
      this.linkFormat.TabIndex = 13;
      this.linkFormat.TabStop = true;
      this.linkFormat.Text = "Auto Format";
      // 
      // linkData
      // 
      this.DataLink.Location = new Point(32, 168);
      this.DataLink.Name = "linkData";
      this.DataLink.Size = new Size(107, 13);
      this.DataLink.TabIndex = 12;
      this.DataLink.TabStop = true;
      this.DataLink.Text = "Adjust Data to Chart";
      // 
      // linkGallery
      // 
      this.linkGallery.Location = new Point(32, 146);
      this.linkGallery.Name = "linkGallery";
      this.linkGallery.Size = new Size(102, 13);
      this.linkGallery.TabIndex = 11;
      this.linkGallery.TabStop = true;
      this.linkGallery.Text = "Select Chart Gallery";
      // 
      // WizardPanel
      // 
      this.AutoScaleDimensions = new SizeF(6F, 13F);
      this.AutoScaleMode = AutoScaleMode.Font;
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
      this.Size = new Size(261, 352);
      this.ResumeLayout(false);
    }

    #endregion
  }

  #endregion
}
