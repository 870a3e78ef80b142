/*
 * A list of IconSelectorItems stacked down the client area. Each item measures itself in
 * ComputeLayout (called once per Items assignment, since it creates the item's radio button),
 * paints itself in PaintItem and hit-tests itself in IsClick; the selector keeps the selected
 * index, draws the selection behind the selected item and reports user choices through
 * OnSelected.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace ValnoVo.Data
{
    public class IconSelector : UserControl
    {
        IconSelectorItem[] m_items;
        int m_selectedIndex;
        int m_iconGap = 4;
        int m_titleGap = 4;
        int m_titleSeparation = -1;
        int m_topGap;
        int m_extraSelection;
        bool m_titleBottom;
        bool m_radioButtons = true;
        bool m_integralHeight;
        bool m_layoutDone;
        Font m_titleFont;
        ColorScheme m_colorScheme;

        public event EventHandler SelectedIndexChanged;
        public event EventHandler DoubleClickedItem;

        public IconSelector()
        {
            SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer |
                ControlStyles.ResizeRedraw | ControlStyles.UserPaint, true);
        }

        public IconSelector(ColorScheme colorScheme)
            : this()
        {
            m_colorScheme = colorScheme;
        }

        protected ColorScheme ColorScheme
        {
            get { return m_colorScheme; }
        }

        /// <summary>
        /// Assigning a new array drops the radio buttons of the old items; the new items are laid
        /// out on the next paint.
        /// </summary>
        public IconSelectorItem[] Items
        {
            get { return m_items; }
            set
            {
                if (m_items != null)
                {
                    foreach (IconSelectorItem item in m_items)
                    {
                        if (item != null && item.Button != null)
                            Controls.Remove(item.Button);
                    }
                }
                m_items = value;
                m_layoutDone = false;
                Invalidate();
            }
        }

        /// <summary>
        /// Setting the index from code does not raise SelectedIndexChanged; only OnSelected does.
        /// </summary>
        public int SelectedIndex
        {
            get { return m_selectedIndex; }
            set
            {
                m_selectedIndex = value;
                UpdateRadioButtons();
                Invalidate();
            }
        }

        public int IconGap
        {
            get { return m_iconGap; }
            set { m_iconGap = value; m_layoutDone = false; Invalidate(); }
        }

        public int TitleGap
        {
            get { return m_titleGap; }
            set { m_titleGap = value; m_layoutDone = false; Invalidate(); }
        }

        /// <summary>
        /// Distance from the title's top to the text's top; by default the title font's height
        /// and two pixels.
        /// </summary>
        public int TitleSeparation
        {
            get { return m_titleSeparation < 0 ? TitleFont.Height + 2 : m_titleSeparation; }
            set { m_titleSeparation = value; m_layoutDone = false; Invalidate(); }
        }

        /// <summary>
        /// Pixels left free above the first item.
        /// </summary>
        public int TopGap
        {
            get { return m_topGap; }
            set { m_topGap = value; m_layoutDone = false; Invalidate(); }
        }

        /// <summary>
        /// Puts the title under the icon instead of beside it; the item's text is not shown.
        /// </summary>
        public bool TitleBottom
        {
            get { return m_titleBottom; }
            set { m_titleBottom = value; m_layoutDone = false; Invalidate(); }
        }

        public bool RadioButtons
        {
            get { return m_radioButtons; }
            set { m_radioButtons = value; m_layoutDone = false; Invalidate(); }
        }

        /// <summary>
        /// Pixels by which the selection rectangle reaches past the selected item on each side.
        /// </summary>
        public int ExtraSelection
        {
            get { return m_extraSelection; }
            set { m_extraSelection = value; Invalidate(); }
        }

        /// <summary>
        /// Gives every item the height of the tallest one, so the items stand evenly spaced.
        /// </summary>
        public bool IntegralHeight
        {
            get { return m_integralHeight; }
            set { m_integralHeight = value; m_layoutDone = false; Invalidate(); }
        }

        public Font BuildTitleFont()
        {
            return new Font(Font, FontStyle.Bold);
        }

        public void Invalidate(IconSelectorItem item)
        {
            Invalidate(new Rectangle(0, item.Location.Y - m_extraSelection, Width, item.Height + 2 * m_extraSelection));
        }

        /// <summary>
        /// Called when the user picks an item (click, radio button or accessibility); notify
        /// raises SelectedIndexChanged and HandleSelectionChanged.
        /// </summary>
        internal void OnSelected(int index, bool notify)
        {
            if (m_items == null || index < 0 || index >= m_items.Length)
                return;
            bool changed = index != m_selectedIndex;
            SelectedIndex = index;
            if (notify && changed)
            {
                if (SelectedIndexChanged != null)
                    SelectedIndexChanged(this, EventArgs.Empty);
                HandleSelectionChanged(this, EventArgs.Empty);
            }
        }

        protected virtual void HandleSelectionChanged(object sender, EventArgs e)
        {
        }

        ItemFlags Flags
        {
            get
            {
                ItemFlags flags = 0;
                if (!Enabled)
                    flags |= ItemFlags.Compact;
                if (m_titleBottom)
                    flags |= ItemFlags.ShowText;
                return flags;
            }
        }

        Font TitleFont
        {
            get
            {
                if (m_titleFont == null)
                    m_titleFont = BuildTitleFont();
                return m_titleFont;
            }
        }

        protected override void OnFontChanged(EventArgs e)
        {
            m_titleFont = null;
            m_layoutDone = false;
            base.OnFontChanged(e);
        }

        void LayoutItems(Graphics g)
        {
            m_layoutDone = true;
            if (m_items == null)
                return;

            int y = m_topGap;
            int maxHeight = 0;
            for (int i = 0; i < m_items.Length; i++)
            {
                IconSelectorItem item = m_items[i];
                if (item.Button != null)
                    Controls.Remove(item.Button);
                int height = item.ComputeLayout(new Point(0, y), g, Width, TitleFont, Font, this, i, Flags);
                maxHeight = Math.Max(maxHeight, height);
                y += height + m_titleGap;
            }

            if (m_integralHeight)
            {
                y = m_topGap;
                foreach (IconSelectorItem item in m_items)
                {
                    item.Height = maxHeight;
                    item.Location = new Point(0, y);
                    y += maxHeight + m_titleGap;
                }
            }
            UpdateRadioButtons();
        }

        void UpdateRadioButtons()
        {
            if (m_items == null)
                return;
            for (int i = 0; i < m_items.Length; i++)
            {
                RadioButton radio = m_items[i].Button as RadioButton;
                if (radio != null)
                    radio.Checked = i == m_selectedIndex;
            }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            if (!m_layoutDone)
                LayoutItems(e.Graphics);
            if (m_items == null)
                return;

            if (m_selectedIndex >= 0 && m_selectedIndex < m_items.Length)
            {
                IconSelectorItem selected = m_items[m_selectedIndex];
                Rectangle r = new Rectangle(0, selected.Location.Y, Width - 1, selected.Height);
                r.Inflate(0, m_extraSelection);
                using (Brush brush = new SolidBrush(Enabled ? SystemColors.Highlight : SystemColors.ControlDark))
                using (Brush back = new SolidBrush(Color.FromArgb(48, Enabled ? SystemColors.Highlight : SystemColors.ControlDark)))
                using (Pen pen = new Pen(brush))
                {
                    e.Graphics.FillRectangle(back, r);
                    e.Graphics.DrawRectangle(pen, r);
                }
            }

            DPIAwarePaint dpiPaint = new DPIAwarePaint(e.Graphics);
            foreach (IconSelectorItem item in m_items)
                item.PaintItem(dpiPaint, TitleFont, Font, this, Flags, Width);
        }

        int HitItem(Point pt)
        {
            if (m_items == null || !m_layoutDone)
                return -1;
            for (int i = 0; i < m_items.Length; i++)
            {
                if (m_items[i].IsClick(pt, this))
                    return i;
            }
            return -1;
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
            Focus();
            int index = HitItem(e.Location);
            if (index >= 0)
                OnSelected(index, true);
        }

        protected override void OnMouseDoubleClick(MouseEventArgs e)
        {
            base.OnMouseDoubleClick(e);
            if (HitItem(e.Location) >= 0 && DoubleClickedItem != null)
                DoubleClickedItem(this, EventArgs.Empty);
        }

        protected override void OnResize(EventArgs e)
        {
            m_layoutDone = false;
            base.OnResize(e);
        }

        protected override AccessibleObject CreateAccessibilityInstance()
        {
            return new SelectorAccessibleObject(this);
        }

        class SelectorAccessibleObject : ControlAccessibleObject
        {
            IconSelector m_owner;

            public SelectorAccessibleObject(IconSelector owner)
                : base(owner)
            {
                m_owner = owner;
            }

            public override AccessibleRole Role
            {
                get { return AccessibleRole.List; }
            }

            public override int GetChildCount()
            {
                return m_owner.m_items == null ? 0 : m_owner.m_items.Length;
            }

            public override AccessibleObject GetChild(int index)
            {
                return m_owner.m_items[index].AccessibilityObject;
            }
        }
    }
}
