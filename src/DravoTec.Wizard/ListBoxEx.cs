/*
 * Two owner-drawn list boxes paint every row themselves. Each row is first filled with a brush
 * built from the parent's client area, so the rows blend into the parent's backdrop. IconListBox
 * cuts an embedded image strip into 25x20 icons, draws the icon at ImageOffset plus the row index,
 * and puts the text to its right. RadioListBox draws a themed radio glyph. The glyph is checked
 * when the row is selected and hot when the row is under the mouse, which the mouse handlers track
 * in one field and repaint row by row.
 */
namespace DravoTec.Wizard {
  using System;
  using System.Drawing;
  using System.Windows.Forms;
  using System.Windows.Forms.VisualStyles;
  using DravoTec.Designer;

  internal sealed class IconListBox : ListBox {
    private ImageList imageList;
    private int imageOffset;

    public IconListBox () {
      imageList = new ImageList ();
      imageList.ColorDepth = ColorDepth.Depth24Bit;
      imageList.ImageSize = new Size (25, 20);
      imageList.TransparentColor = Color.Magenta;
      // AddStrip splits this bitmap into 25-pixel-wide images, so the strip must be 20 pixels high
      // and a multiple of 25 wide; magenta pixels become transparent.
      System.Drawing.Bitmap bmp = new System.Drawing.Bitmap (GetType (), "Res.ListBoxIcons.png");
      imageList.Images.AddStrip (bmp);
      DrawMode = DrawMode.OwnerDrawFixed;
      BackColor = SystemColors.Control;
    }

    /// <summary>
    /// The control owns its image list and frees it only on explicit disposal.
    /// </summary>
    protected override void Dispose (bool disposing) {
      if (disposing) {
        imageList.Dispose ();
      }
      base.Dispose (disposing);
    }

    /// <summary>
    /// Setting the offset repaints every row; with offset 3, row 0 shows image 3 and row 2 shows
    /// image 5.
    /// </summary>
    public int ImageOffset {
      get {
        return imageOffset;
      }
      set {
        imageOffset = value;
        Invalidate ();
      }
    }

    public ImageList ImageList {
      get {
        return imageList;
      }
    }

    protected override void OnDrawItem (DrawItemEventArgs e) {
      if (e == null || e.Index < 0) {
        return;
      }
      if (e.Index >= Items.Count) {
        return;
      }
      Rectangle r = e.Bounds;
      // The parent's rectangle is mapped into this control's coordinates so the brush's pattern
      // lines up with the parent. The finally block frees the brush even if the fill throws.
      Brush background = ShadowedForm.CreateBackgroundBrush (RectangleToClient (Parent.RectangleToScreen (Parent.ClientRectangle)));
      try {
        e.Graphics.FillRectangle (background, r);
      }
      finally {
        if (background != null) {
          background.Dispose ();
        }
      }
      Graphics g = e.Graphics;
      Color foreColor = ForeColor;
      // Disabled rows never get the highlight, even when selected. The box is inset one pixel so
      // its border stays inside the row.
      if ((e.State & DrawItemState.Selected) != 0 && (e.State & DrawItemState.Disabled) == 0) {
        Rectangle imagePart = r;
        imagePart.Inflate (-1, -1);
        g.FillRectangle (Brushes.White, imagePart);
        using (Brush colorBrush = new SolidBrush (Utils.HighLightBackgroundColor)) {
          g.FillRectangle (colorBrush, imagePart);
        }
        using (Pen bPen = new Pen (Utils.HighLightBorderColor, 1)) {
          g.DrawRectangle (bPen, imagePart);
        }
        foreColor = Utils.HighlightColor;
      }
      int iIndex = imageOffset + e.Index;
      if ((e.State & DrawItemState.Disabled) != 0) {
        // The icon is centered vertically: for a row at Y 0 with height 24, the top is (0 + 24 -
        // 20 + 1) / 2 = 2.
        using (Image icon = imageList.Images[iIndex]) {
          Utils.DrawGrayScaleImage (g, icon, new Rectangle (r.X + 1, (r.Y + r.Bottom - imageList.ImageSize.Height + 1) / 2, imageList.ImageSize.Width, imageList.ImageSize.Height));
        }
        foreColor = SystemColors.GrayText;
      } else {
        using (Image icon = imageList.Images[iIndex]) {
          g.DrawImageUnscaled (icon, r.X + 1, (r.Y + r.Bottom - imageList.ImageSize.Height + 1) / 2);
        }
      }
      // The text rectangle starts one pixel past the icon and keeps the original right edge.
      r.X += imageList.ImageSize.Width + 1;
      r.Width -= imageList.ImageSize.Width + 1;
      using (Brush brush = new SolidBrush (foreColor)) {
        using (StringFormat sf = new StringFormat ()) {
          sf.LineAlignment = StringAlignment.Center;
          g.DrawString (Items[e.Index].ToString (), e.Font, brush, r, sf);
        }
      }
    }
  }

  internal sealed class RadioListBox : ListBox {
    /// <summary>
    /// Holds the row under the mouse, or -1 for none; OnDrawItem reads it to pick the hot state.
    /// </summary>
    private int highlightedIndex = -1;

    public RadioListBox () {
      DrawMode = DrawMode.OwnerDrawFixed;
      BackColor = SystemColors.Control;
    }

    protected override void OnDrawItem (DrawItemEventArgs e) {
      if (e == null || e.Index < 0) {
        return;
      }
      if (e.Index >= Items.Count) {
        return;
      }
      Graphics g = e.Graphics;
      Rectangle r = e.Bounds;
      Brush background = ShadowedForm.CreateBackgroundBrush (RectangleToClient (Parent.RectangleToScreen (Parent.ClientRectangle)));
      try {
        e.Graphics.FillRectangle (background, r);
      }
      finally {
        if (background != null) {
          background.Dispose ();
        }
      }
      bool isSelected = (e.State & DrawItemState.Selected) != 0;
      bool isHighlighted = e.Index == highlightedIndex;

      // Selection decides checked or unchecked, and hover decides hot or normal.
      RadioButtonState state;
      if (isHighlighted) {
        if (isSelected) {
          state = RadioButtonState.CheckedHot;
        }
        else {
          state = RadioButtonState.UncheckedHot;
        }
      }
      else {
        if (isSelected) {
          state = RadioButtonState.CheckedNormal;
        }
        else {
          state = RadioButtonState.UncheckedNormal;
        }
      }
      Size radioSize = RadioButtonRenderer.GetGlyphSize (g, state);
      RadioButtonRenderer.DrawRadioButton (g, new Point (r.X, (r.Y + r.Bottom - radioSize.Height) / 2), state);
      r.X += radioSize.Width + 2;
      r.Width -= radioSize.Width + 2;
      using (Brush brush = new SolidBrush (ForeColor)) {
        using (StringFormat sf = new StringFormat ()) {
          sf.LineAlignment = StringAlignment.Center;
          g.DrawString (Items[e.Index].ToString (), e.Font, brush, r, sf);
        }
      }
    }

    /// <summary>
    /// The old row is invalidated before the index changes so both rows repaint. Moving over empty
    /// space keeps the current highlight; only leaving the control clears it.
    /// </summary>
    protected override void OnMouseMove (MouseEventArgs e) {
      int i = IndexFromPoint (e.Location);
      if (i >= 0) {
        if (i != highlightedIndex) {
          if (highlightedIndex >= 0) {
            Invalidate (GetItemRectangle (highlightedIndex));
          }
          highlightedIndex = i;
          Invalidate (GetItemRectangle (i));
        }
      }
    }

    protected override void OnMouseLeave (EventArgs e) {
      if (highlightedIndex >= 0) {
        Invalidate (GetItemRectangle (highlightedIndex));
        highlightedIndex = -1;
      }
    }
  }
}
