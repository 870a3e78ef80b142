/*
 * Each item measures and places itself, then paints and hit-tests from what it measured, so the
 * owning IconSelector can stack items down its client area. ComputeLayout receives the item's
 * top-left point and returns its height, and the caller adds that height to find the next item's
 * point. It also stores the selector, the item's index, the icon's x position and the measured
 * sizes. When the selector shows radio buttons, it creates a RadioButton and adds it to the
 * selector. PaintItem, IsClick, the Location setter and the accessibility bounds all read that
 * stored state, so ComputeLayout must run first. A radio click and an accessible TakeSelection
 * both end in IconSelector.OnSelected with the stored index.
 */
using System;
using System.Resources;
using System.Drawing;
using System.Windows.Forms;

namespace ValnoVo.Data
{
    /// <summary>
    /// Bit flags that may be combined: Compact makes PaintItem use the grey brush and the disabled
    /// image, and ShowText selects between the two layout branches in ComputeLayout and PaintItem.
    /// </summary>
    [Flags]
    internal enum ItemFlags
    {
        Compact = 1,
        ShowText = 2
    }

    public class IconSelectorItem
    {
        /// <summary>
        /// ComputeLayout and PaintItem both add this width left of the icon when a radio button
        /// exists, so the painted icon and the hit-tested icon (m_iconX) line up.
        /// </summary>
        const int RadioWidth = 22;

        Image m_image;
        Point m_location;
        string m_text;
        string m_title;
        /// <summary>
        /// Set by ComputeLayout, but the Height setter may overwrite it; radio centring in the
        /// Location setter uses whatever value is current.
        /// </summary>
        int m_height;
        /// <summary>
        /// Both sizes are cached by ComputeLayout and reused by IsClick as the title and text hit
        /// rectangles.
        /// </summary>
        Size m_titleSize;
        Size m_textSize;
        object m_tag;
        Image m_imageDisabled;
        /// <summary>
        /// Resource key of the icon, kept so LoadDisabled can build the disabled image's key from
        /// it.
        /// </summary>
        string m_prefix;

        // for CreateChildControls
        IconSelector m_selector;
        /// <summary>
        /// Position passed back to OnSelected when this item is chosen.
        /// </summary>
        int m_index;
        ResourceManager m_resMgr;
        bool m_enabled;
        ButtonBase m_radioButton;
        /// <summary>
        /// X where the icon starts, already past any radio space; used by IsClick and the Location
        /// setter.
        /// </summary>
        int m_iconX;

        /// <summary>
        /// Keys are built by suffixing the prefixes: a prefix "Sql" reads "Sql_Icon", "Sql_Text"
        /// and "Sql_Title". The disabled image is not read here; LoadDisabled fetches it on demand.
        /// </summary>
        public IconSelectorItem(ResourceManager resMgr, string prefixIcon, string prefixText)
        {
            m_resMgr = resMgr;

            m_prefix = prefixIcon + "_Icon";
            m_image = (Image) resMgr.GetObject(m_prefix);

            m_text = resMgr.GetString(prefixText + "_Text");
            m_title = resMgr.GetString(prefixText + "_Title");

            m_enabled = true;
        }

        /// <summary>
        /// The disabled image is supplied directly, which makes a later LoadDisabled call return
        /// without touching resources.
        /// </summary>
        public IconSelectorItem(string title, string text, Image image, Image imageDisabled)
        {
            m_image     = image;
            m_text      = text;
            m_title     = title;
            m_imageDisabled = imageDisabled;
            m_enabled   = true;
        }

        public IconSelectorItem(ResourceManager resMgr, string prefix)
            : this(resMgr, prefix, prefix)
        {}

        public string Text
        {
            get { return m_text; }
            // The selector repaints the item only after ComputeLayout has attached it; before that
            // only the field changes. The cached text size and height are not remeasured.
            set
            {
                m_text = value;
                if (m_selector != null)
                    m_selector.Invalidate(this);
            }
        }

        /// <summary>
        /// Read only by PaintItem to choose the brush and image; IsClick ignores it.
        /// </summary>
        public bool Enabled
        {
            get { return m_enabled; }
            set { m_enabled = value; }
        }

        /// <summary>
        /// Null unless ComputeLayout ran while the selector had RadioButtons set.
        /// </summary>
        internal ButtonBase Button
        {
            get { return m_radioButton; }
        }

        /// <summary>
        /// Does nothing if a disabled image is already present; otherwise it looks up the icon key
        /// with "Disabled" appended, e.g. "Sql_IconDisabled".
        /// </summary>
        public void LoadDisabled()
        {
            if (m_imageDisabled != null)
                return;

            m_imageDisabled = (Image) m_resMgr.GetObject(m_prefix + "Disabled");
        }

        /// <summary>
        /// ComputeLayout calls this only when a radio button exists. The point it passes lies right
        /// of the icon, at the text's vertical offset.
        /// </summary>
        public virtual void CreateChildControls(Control parent, Point location)
        {
        }

        /// <summary>
        /// The Location setter calls this to keep child controls with the item after it moves.
        /// </summary>
        public virtual void MoveChildControls(Point location)
        {
        }

        /// <summary>
        /// Example: at X 0 with radio buttons, m_iconX is 22; with IconGap 4 and a 32-pixel icon, x
        /// becomes 58, and with globWidth 300 the text wraps within 242 pixels.
        /// </summary>
        internal int ComputeLayout(Point pt, Graphics g, int globWidth, Font fTitle, Font fText, IconSelector selector, 
            int index, ItemFlags flags)
        {
            m_selector = selector;
            m_location = pt;
            m_index = index;

            // Measured without a width limit, so the title stays on one line unless it contains
            // line breaks.
            m_titleSize = g.MeasureString(m_title, fTitle).ToSize();

            int x = m_location.X;
            int w;

            // our radio 
            if (selector.RadioButtons)
            {
                x += RadioWidth; 

                m_radioButton = new RadioButton(); 
                m_radioButton.Text = "";
                m_radioButton.AutoSize = true;
                m_radioButton.BackColor = System.Drawing.Color.Transparent;
                // The radio's left edge is fixed at 11, independent of m_location.X.
                m_radioButton.Left = 11;
                // Selection is reported on Click.
                m_radioButton.Click += new EventHandler(m_radioButton_Click);
            }

            // icon
            m_iconX = x;
            x += selector.IconGap;
            if (m_image != null)
                x += m_image.Width;

            w = globWidth - x;

            // calc height
            if ((flags & ItemFlags.ShowText) == 0)
            {
                SizeF szf = g.MeasureString(m_text, fText, w);
                m_textSize = szf.ToSize();

                m_height = selector.TitleGap + selector.TitleSeparation + m_textSize.Height + 5;      // adding some space under the text
                if (m_image != null)
                    m_height = System.Math.Max(m_image.Height, m_height);
            }
            else
            {
                // No text is measured here, so IsClick's text rectangle is empty; the image sits
                // above the title and both heights add up with TitleGap between them.
                m_textSize = new Size(0, 0);
                m_height = m_titleSize.Height;
                if (m_image != null)
                    m_height += m_image.Height + selector.TitleGap;
            }

            // Centres the radio on the item on the assumption that it is 12 pixels high: a height
            // of 55 puts its top at Y + 21.
            if (m_radioButton != null)
            {
                // vertical align
                m_radioButton.Top = m_location.Y + (m_height - 12) / 2;
                selector.Controls.Add(m_radioButton);

                CreateChildControls(selector, new Point(x, m_location.Y + selector.TitleGap + selector.TitleSeparation));
            }

            return m_height;
        }

        /// <summary>
        /// Passes the stored index and true to the selector.
        /// </summary>
        void m_radioButton_Click(object sender, EventArgs e)
        {
            m_selector.OnSelected(m_index, true);
        }

        public int Height
        {
            get { return m_height; }
            set { m_height = value; }
        }

        public Point Location
        {
            get { return m_location; }
            // Moves the radio and child controls but does not repaint. Precondition: when a radio
            // exists, ComputeLayout has run and m_image is set.
            set 
            { 
                m_location = value;
                if (m_radioButton != null)
                {
                    m_radioButton.Top = m_location.Y + (m_height - 12) / 2;
                    MoveChildControls(new Point(m_iconX + m_selector.IconGap + m_image.Width, m_location.Y + m_selector.TitleGap + m_selector.TitleSeparation));
                }
            }
        }

        public object Tag
        {
            get { return m_tag; }
            set { m_tag = value; }
        }

        /// <summary>
        /// The grey brush and disabled image (if loaded) are used when the Compact bit is set or
        /// the item is disabled; otherwise black and the normal image. Only dpiPaint.Graphics is
        /// used, so images are drawn at pixel size.
        /// </summary>
        internal void PaintItem(DPIAwarePaint dpiPaint, Font fTitle, Font fText, IconSelector selector, 
            ItemFlags flags, int width)
        {
            Graphics g = dpiPaint.Graphics;
            Image image = m_image;
            Brush brush;

            if ((flags & ItemFlags.Compact) == 0 && m_enabled)
                brush = Brushes.Black;
            else
            {
                if (m_imageDisabled != null)
                    image = m_imageDisabled;
                brush = Brushes.DarkGray;
            }

            int x = m_location.X;
            int y = m_location.Y;
            int imageX = m_location.X;

            // room for the radio
            if (m_radioButton != null)
            {
                x += RadioWidth;
                imageX += RadioWidth;
            }

            // locating x and y for text 
            if ((flags & ItemFlags.ShowText) == 0)
            {
                // Mirrors ComputeLayout: the text column starts past IconGap and the icon, and the
                // title drops by TitleGap.
                x += selector.IconGap;
                if (image != null)
                    x += image.Width;
                y += selector.TitleGap;
            }
            else
            {
                // Centres the image and title over the given width: with width 200, a 48-wide
                // image shifts by 76 and a 60-wide title by 70. This branch requires an image.
                y += image.Height + selector.TitleGap;
                imageX += (width - image.Width) / 2;
                x += (width - m_titleSize.Width) / 2;
            }

            // draw image
            if (image != null)
                g.DrawImageUnscaled(image, imageX, m_location.Y);

            // draw title 
            g.DrawString(m_title, fTitle, brush, x, y);

            // An item without text paints only its icon and title.
            if (string.IsNullOrEmpty(m_text))
                return;

            // text
            int centerWidth = selector.Width - x;
            // The rectangle spans the selector's width minus x and is fixed at 100 high, so
            // wrapped text taller than that falls outside it.
            Rectangle r = new Rectangle(x, y + selector.TitleSeparation,
                centerWidth, 100);

            g.DrawString(m_text, fText, brush, r, StringFormat.GenericDefault);

            // draw radio handled by m_radioButton
        }

        /// <summary>
        /// Tests three rectangles in turn: icon, title right of the icon at TitleGap, and text
        /// below it by TitleSeparation. Example: m_iconX 22 and a 32×32 icon at Y 100 give
        /// (22,100,32,32), which contains (30,110). Requires m_image.
        /// </summary>
        public bool IsClick(Point p, IconSelector selector)
        {
            // checking for icon
            Rectangle r = new Rectangle(new Point(m_iconX, m_location.Y), m_image.Size);
            if (r.Contains(p))
            {
                // select this item
                return true;
            }

            int x = m_iconX + selector.IconGap + m_image.Width;
            int y = m_location.Y + selector.TitleGap;

            // checking for title
            r = new Rectangle(new Point(x, y), m_titleSize);
            if (r.Contains(p))
            {
                // select this item
                return true;
            }

            // checking for text
            r = new Rectangle(new Point(x, y + selector.TitleSeparation), m_textSize);
            if (r.Contains(p))
            {
                // select this item
                return true;
            }

            // Points in the radio area or between the rectangles count as misses.
            return false;
        }

        /// <summary>
        /// A new accessible object is created on every read.
        /// </summary>
        internal AccessibleObject AccessibilityObject
        {
            get 
            {
                return new ItemAccessibleObject(this);
            }
        }

        internal class ItemAccessibleObject : AccessibleObject
        {
            IconSelectorItem m_owner;

            internal ItemAccessibleObject(IconSelectorItem owner)
            {
                m_owner = owner;
            }

            /// <summary>
            /// Reports the full selector width by the item's height, converted to screen
            /// coordinates.
            /// </summary>
            public override System.Drawing.Rectangle Bounds
            {
                get 
                {
                    IconSelector box = m_owner.m_selector;
                    Point orig = box.PointToScreen(m_owner.Location);
                    Size size = new Size(box.Width, m_owner.Height);
                    return new System.Drawing.Rectangle(orig, size);
                }
            }

            /// <summary>
            /// Both flags may be set in one call; TakeSelection follows the same OnSelected path as
            /// a radio click.
            /// </summary>
            public override void Select(AccessibleSelection flags)
            {
                IconSelector box = m_owner.m_selector;
                if ((flags & AccessibleSelection.TakeFocus) != 0)
                    box.Focus();
                if ((flags & AccessibleSelection.TakeSelection) != 0)
                    box.OnSelected(m_owner.m_index, true);
            }

            public override AccessibleRole Role
            {
                get { return AccessibleRole.ListItem; }
            }

			/// <summary>
			/// Exposes the title; assigned values are ignored.
			/// </summary>
			public override string  Name
			{
				get
				{
					return m_owner.m_title;
				}
				set
				{
				}
			}
        }
    }
}
