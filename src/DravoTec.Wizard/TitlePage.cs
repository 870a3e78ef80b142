/*
 * Lets the user edit the preview chart's header, sub-header and footer one at a time. LoadState
 * looks for each title among the chart's titles by dock side and order. If none is found it makes
 * a detached one, and wraps each in a TitleChoice for the combo box. Choosing an entry copies its
 * text, font, colour and alignment into the controls. Each control's change handler writes back
 * into the chosen title and then calls NotifyChartTitlesUpdate, which adds a detached title to the
 * chart once it has text.
 */
using System;
using System.Windows.Forms;
using DravoTec.Designer;
using System.Drawing;
using DravoTec.WinForms;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using DravoTec.WinForms.Internal;

namespace DravoTec.Wizard
{
    [ToolboxItem(false)]
    public partial class TitlePage : UserControl, IWizardPage
    {
        public TitlePage()
        {
            // Together with the OnPaint override, the page paints its own background instead of
            // the default control fill.
            SetStyle(ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint, true);
            InitializeComponent();
        }

        #region IWizardPage Members

        /// <summary>
        /// This is the preview chart itself, so every edit shows at once.
        /// </summary>
        DravoTec.WinForms.Chart m_chart;
        Wizard m_wizard;
        /// <summary>
        /// The entry being edited; every change handler reads and writes through it, so it must be
        /// set before any of them runs.
        /// </summary>
        TitleChoice m_currentTitle;

        void IWizardPage.Init(Wizard sender, PageInfo info)
        {
            m_wizard = sender;
            m_chart = m_wizard.ComponentPreview.Chart;
            m_fontPicker.BindChart(m_chart);

            m_alignment.Font = new Font(Font, FontStyle.Bold);
        }

        bool IWizardPage.LoadState(object obj, PageInfo info)
        {
            m_dockSelector.Icon = m_wizard.ComponentPreview.CurrentGalleryIcon;

            // The list is rebuilt on every load, so it matches the chart's titles as they are now.
            m_chooseTitle.Items.Clear();

            bool newHeader;
            // Header is the first Top-docked title, sub-header the second Top-docked one, footer
            // the first Bottom-docked one.
            Title header = GetTitleContainer(DockArea.Top, 0, out newHeader);
            m_chooseTitle.Items.Add(new TitleChoice("Header", header, newHeader));

            Title subheader = GetTitleContainer(DockArea.Top, 1, out newHeader);
            m_chooseTitle.Items.Add(new TitleChoice("Sub-Header", subheader, newHeader));

            Title footer = GetTitleContainer(DockArea.Bottom, 0, out newHeader);
            m_chooseTitle.Items.Add(new TitleChoice("Footer", footer, newHeader));
            // Setting the index raises SelectedIndexChanged, which fills the controls from the
            // header.
            m_chooseTitle.SelectedIndex = 0;

            return true;
        }

        [SuppressMessage("Microsoft.Usage", "CA2213:DisposableFieldsShouldBeDisposed", MessageId = "result"), 
         SuppressMessage("Microsoft.Performance", "CA1800:DoNotCastUnnecessarily")]
        Title GetTitleContainer(DockArea dockArea, int elementNumber, out bool newTitleCreated)
        {
            TitleDockable resultTitle = null;
            newTitleCreated = false;

            // elementNumber counts down over matching titles only. Asking for Top with 1 skips the
            // first Top title (1 becomes 0) and returns the second (0 matches).
            foreach (TitleDockable title in m_chart.Titles)
            {
                if (title.Dock == dockArea)
                {
                    if (elementNumber-- == 0)
                    {
                        resultTitle = title;
                        break;
                    }
                }
            }

            // When no title matches, a new one is created on the chart's ambient settings and dock
            // side but not added to m_chart.Titles. newTitleCreated marks it as pending.
            if (resultTitle == null)
            {
                newTitleCreated = true;

                TitleDockable title = new TitleDockable();
                ((IRequiresAmbient)title).SetAmbient(m_chart);
                title.Dock = dockArea;

                return title;
            }

            return resultTitle;
        }

        bool IWizardPage.ValidateNext()
        {
            return true;
        }

        IWizardPage IWizardPage.Next(ref object data, PageInfo info)
        {
            // This page leads to no further page and passes no data on.
            data = null;
            return null;
        }

        #endregion

        protected override void OnPaint(PaintEventArgs e)
        {
            // The brush spans the whole client area while only the clip rectangle is filled, so
            // partial repaints line up with the rest.
            using (Brush backgroundBrush = ShadowedForm.CreateBackgroundBrush(ClientRectangle))
                e.Graphics.FillRectangle(backgroundBrush, e.ClipRectangle); 
        }

        void NotifyChartTitlesUpdate()
        {
            // A pending title joins the chart only once its text is non-empty. Changing only its
            // font or alignment adds nothing yet, but those settings stay on the object and show
            // once text is typed. Clearing the flag keeps it from being added twice.
            if (!string.IsNullOrEmpty(m_currentTitle.GetTitle().Text) && m_currentTitle.GetIsNew())
            {
                m_chart.Titles.Add((TitleDockable)m_currentTitle.GetTitle());
                m_currentTitle.SetIsNew(false);
            }
        }

        DockArea CurrentTitleDockArea
        {
            get
            {
                // A title that is not a TitleDockable is treated as docked at Top.
                if (m_currentTitle.GetTitle() is TitleDockable)
                    return ((TitleDockable)m_currentTitle.GetTitle()).Dock;
                return DockArea.Top;
            }
        }

        void 
            m_chooseTitle_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Assigning m_titleText.Text below raises TextChanged, which writes into
            // m_currentTitle, so this must come first.
            m_currentTitle = m_chooseTitle.SelectedItem as TitleChoice;

            Title title = m_currentTitle.GetTitle();
            m_titleText.Text = title.Text;
            m_fontPicker.SelectedFont = title.Font;
            m_fontPicker.SelectedColor = title.TextColor;
            UpdateAlignment();
             
            DockArea dockArea = CurrentTitleDockArea;
            // Only the title's own side is shown. The selector's three partitions match
            // StringAlignment by value: Near 0, Center 1, Far 2.
            m_dockSelector.VisibleAnchors = DockedSelector.AnchorStyleFromDock(dockArea);
            m_dockSelector.CurrentAnchor = dockArea;
            m_dockSelector.CurrentPartition = (int)TitleAlignment;
        }

        void UpdateAlignment()
        {
            m_alignment.Text = TitleAlignment.ToString();
        }

        StringAlignment TitleAlignment
        {
            get
            {
                return m_currentTitle.GetTitle().Alignment;
            }
            set
            {
                // Writes the alignment, refreshes the label, then adds a pending title if it now
                // has text.
                m_currentTitle.GetTitle().Alignment = value;
                UpdateAlignment();
                NotifyChartTitlesUpdate();
            }
        }

        void m_titleText_TextChanged(object sender, EventArgs e)
        {
            m_currentTitle.GetTitle().Text = m_titleText.Text;
            NotifyChartTitlesUpdate();
        }

        void m_fontPicker_TextColorChanged(object sender, EventArgs e)
        {
            m_currentTitle.GetTitle().TextColor = m_fontPicker.SelectedColor;
            NotifyChartTitlesUpdate();
        }

        void m_fontPicker_FontChanged(object sender, EventArgs e)
        {
            Font font = m_fontPicker.SelectedFont;
            // The font is assigned only when it differs, but a pending title is still checked
            // either way.
            if(!font.Equals(m_currentTitle.GetTitle().Font))
            {
                m_currentTitle.GetTitle().Font = font;
            }
            NotifyChartTitlesUpdate();
        }

        private void m_dockSelector_SelectionChanged(object sender, EventArgs e)
        {
            // The partition index is cast straight to StringAlignment; the middle of the three, 1,
            // gives Center.
            TitleAlignment = (StringAlignment)m_dockSelector.CurrentPartition;
        }

        /// <summary>
        /// Pairs a combo-box label with its Title and the pending flag; ToString supplies the text
        /// the combo box shows.
        /// </summary>
        private class TitleChoice
        {
            Title m_title;
            string m_text;
            bool m_isNew;

            public TitleChoice(string text, Title title, bool isNew)
            {
                m_title = title;
                m_text = text;
                m_isNew = isNew;
            }

            public Title GetTitle()
            {
                return m_title;
            }

            public void SetTitle(Title title)
            {
                m_title = title;
            }

            public bool GetIsNew()
            {
                return m_isNew;
            }

            public void SetIsNew(bool isNew)
            {
                m_isNew = isNew;
            }

            public override string ToString()
            {
                return m_text;
            }
        }
    }
}
