/*
 * Shows one page of a gadget as an image the server renders for the current client size,
 * orientation and rotation, and lets the user page through, refresh, rotate and drill down. A
 * request goes from the constructors or a menu, key, timer or resize handler into Download and
 * DownloadPage. Those either keep a cached image that is still fresh or start
 * Gadget.BeginGetImage, whose reply goes to OnDownloadFinished and then OnFinished, which updates
 * the menus, rearms the per-page refresh timer and repaints through OnPaintBackground. Taps are
 * split into single and double clicks by a 500 ms timer: a single click toggles a status band or a
 * tooltip, and a double click hit-tests the image maps to change this gadget's parameters or open
 * a modal child form. When a child's gadget is not known yet, its XML is fetched first through a
 * DisplayFormPending. Setting m_ignoreRefresh on closing turns late callbacks and timer ticks into
 * no-ops.
 */
using ValnoVo.Data;

namespace ValnoVo.MobileClient
{
    using System;
    using System.Collections.Generic;
    using System.Windows.Forms;
    using System.Drawing;
    using System.IO;
    using System.Text;

    /// <summary>
    /// Its state is the current page index, the current image with its click maps, the refresh and
    /// click timers, and the flags for the status and tooltip overlays drawn over the image.
    /// </summary>
    internal class DisplayForm : Form
    {
        /// <summary>
        /// Null in a form built from a DisplayFormPending until OnXmlFinished assigns the
        /// downloaded gadget.
        /// </summary>
        private Gadget m_gadget;
        /// <summary>
        /// Owned by this form and disposed whenever it is replaced or on closing; while null, the
        /// paint shows m_errorMessage or "Downloading ...".
        /// </summary>
        private Image m_image;
        /// <summary>
        /// Index into m_gadget.Pages of the page shown; ChangeItem keeps it in range by wrapping.
        /// </summary>
        private int m_position;
        /// <summary>
        /// Shown in place of the image while m_image is null; DownloadPage clears it before each
        /// request, and preload failures never set it.
        /// </summary>
        private string m_errorMessage;
        /// <summary>
        /// Page for which the refresh timer was last set up; starting at -1 makes the first
        /// OnFinished build the timer for page 0.
        /// </summary>
        private int m_oldPosition;
        /// <summary>
        /// Exists only while the current page has RefreshEnabled; OnFinished rebuilds it on a page
        /// change, and StopRefreshTimer disposes it.
        /// </summary>
        private System.Windows.Forms.Timer m_timer;
        /// <summary>
        /// Set in OnClosing; every download callback, timer tick and new DownloadPage request
        /// checks it and returns early.
        /// </summary>
        private bool m_ignoreRefresh;
        /// <summary>
        /// Clickable regions of the current image, loaded together with it from the cache or the
        /// server so that hit-testing matches what is drawn.
        /// </summary>
        private List<PageMap> m_maps;
        /// <summary>
        /// Non-null from a mouse-up until the 500 ms single-click wait ends or a second press
        /// cancels it.
        /// </summary>
        private Timer m_timerClick;
        /// <summary>
        /// True when the last press began a fresh tap, false when it came during a pending
        /// single-click wait, which makes it a double click.
        /// </summary>
        private bool m_checkForSingleClick;
        /// <summary>
        /// Last mouse-up position; used both for hit-testing and for placing the tooltip next to
        /// the tap.
        /// </summary>
        private Point m_lastClick;
        /// <summary>
        /// Makes the first resize, from the designer setting ClientSize, skip the download check.
        /// </summary>
        private bool m_first;
        /// <summary>
        /// Client size at the previous resize, so that only a real size change triggers a new
        /// image.
        /// </summary>
        private Size m_oldSize;
        /// <summary>
        /// Drill-down context, set only when the child gadget's definition must still be
        /// downloaded.
        /// </summary>
        private DisplayFormPending m_pending;
        /// <summary>
        /// Rotation of the image last accepted; Download compares it with m_gadget.Rotate to notice
        /// a rotate toggle.
        /// </summary>
        private bool m_oldRotate;
        /// <summary>
        /// Status band visible; a tap on an empty area sets it, and the next tap or any download
        /// result clears it.
        /// </summary>
        private bool m_showingStatus;
        /// <summary>
        /// Recomputed on each resize as width &gt; height; together with the rotate flag it selects
        /// the cache entry and the image variant.
        /// </summary>
        private bool m_isLandscape;

        /// <summary>
        /// Tooltip text and visibility are set by HandleClick from a map item's title; ResetState
        /// and each download result hide it.
        /// </summary>
        private bool m_showingTooltip;
        private string m_tooltip;
        /// <summary>
        /// Area of the last painted tooltip including its arrow margin, so a tap inside it
        /// dismisses the tooltip.
        /// </summary>
        private Rectangle m_rectTip;

        /// <summary>
        /// Digits typed on the keypad since the last Return, used as a scanned value.
        /// </summary>
        private StringBuilder m_barCode;
        /// <summary>
        /// Time of the first digit in m_barCode; a Return more than 3 seconds later discards the
        /// digits.
        /// </summary>
        private DateTime m_barCodeStart;

        /// <summary>
        /// Shared setup for both public constructors; m_first is set before InitializeComponent so
        /// the resize raised there is skipped.
        /// </summary>
        public DisplayForm()
        {
            m_first = true;
            this.InitializeComponent();
            this.m_oldPosition = -1;
            this.BackColor = DeviceSettings.Instance.Background;

            // For any UI culture other than en-US, the designer's English menu texts and title are
            // replaced with localized resources.
            if (System.Globalization.CultureInfo.CurrentUICulture.Name!="en-US")
            {
                this.m_menuPrevious.Text = ValnoVo.Data.Resources.Prev;
                this.m_menuNext.Text = ValnoVo.Data.Resources.Next;
                this.m_menuRefresh.Text = ValnoVo.Data.Resources.Refresh;
                this.m_menuSettings.Text = ValnoVo.Data.Resources.Settings;
                this.m_menuRotate.Text = ValnoVo.Data.Resources.Rotate;
                this.m_menuParameters.Text = ValnoVo.Data.Resources.Parameters;
                Text = ValnoVo.Data.Resources.BrowseTitle;
            }
        }

        /// <summary>
        /// Opens a gadget that is already known locally. Cached page timestamps are cleared, and a
        /// forced download follows, when Settings.RefreshOnReentry is on or the gadget has a
        /// nonzero Parent, which OnXmlFinished gives to drill-down targets and which
        /// DoDrillDownGadget reaches right after changing their parameters. Otherwise forceDownload
        /// is false and a fresh, coherent cache entry can be shown without contacting the server.
        /// </summary>
        public DisplayForm(Gadget gadget)
            : this()
        {
            m_gadget = gadget;
            m_oldRotate = m_gadget.Rotate;

            bool forceDownload = true;
            bool resetCoherence = (m_gadget.Parent != 0);
            // With LastUpdated cleared, DownloadPage finds DateTime.MinValue and skips its cache
            // shortcut for every page.
            if (Settings.RefreshOnReentry || resetCoherence)
            {
                foreach (GadgetPage page in m_gadget.Pages)
                {
                    page.ResetLastUpdated();
                }
            }
            else
            {
                forceDownload = false;
            }
            // Title and menu state come from page 0 before the first download is started.
            UpdateTitle();
            UpdatePageRelated();
            Download(forceDownload, resetCoherence);
        }

        /// <summary>
        /// Opens a drill-down target not yet known locally: the target name replaces the last path
        /// segment of the parent's URL, e.g. "dir/a.xml" with target "b.xml" gives "dir/b.xml" and
        /// the title "b". With no '/' in the parent URL, LastIndexOf gives -1, the prefix becomes
        /// empty and the target is used as it stands.
        /// </summary>
        public DisplayForm(DisplayFormPending pending)
            : this()
        {
            m_pending = pending;

            string url = m_pending.GadgetParent.URL;
            int i = url.LastIndexOf('/');
            url = url.Substring(0, i + 1);
            string pendingUrl = url + pending.GadgetPageItem.DrillDownTarget;
            Text = System.IO.Path.GetFileNameWithoutExtension(pendingUrl);

            // The new gadget is parked in m_pending before BeginUpdate so OnXmlFinished can adopt
            // it; m_gadget stays null meanwhile, so paint shows the waiting text.
            Gadget gadget = new Gadget();
            m_pending.GadgetDownloading = gadget;
            gadget.URL = pendingUrl;
            Cursor.Current = Cursors.WaitCursor;
            gadget.BeginUpdate(this, OnDownloadXmlFinished);
        }

        /// <summary>
        /// Keeps the current image when the request is not forced, the cached page is younger than
        /// Settings.RefreshIfOlder seconds and its coherence still holds; this path returns without
        /// calling OnFinished. For example, with RefreshIfOlder 300 a page cached 120 s ago is kept
        /// if coherent, while one cached 400 s ago is fetched again, with coherence reset when the
        /// request is for the visible page. context is null for the visible page and 1 for a
        /// preload, and it travels to OnDownloadFinished unchanged.
        /// </summary>
        private void DownloadPage(int position, Size clientSize, bool isLandscape, bool rotate, bool forceDownload, bool resetCoherence, object context)
        {
            GadgetPage page = m_gadget.Pages[position];
            if (!forceDownload)
            {
                // check if cache is obsolete and if coherence is still valid
                DateTime date = page.LastUpdated(isLandscape, rotate);
                if (date != DateTime.MinValue)
                {
                    if ((DateTime.Now - date).TotalSeconds < Settings.RefreshIfOlder)
                    {
                        if (page.CheckCoherence(isLandscape, rotate))
                        {
                            m_oldRotate = rotate;
                            // The image on screen is kept, so only the overlay state is reset and
                            // a repaint requested.
                            ResetState();
                            Invalidate();
                            return;
                        }
                    }
                    else if (context == null)
                    {
                        resetCoherence = true;
                    }
                }
            }
            if (resetCoherence)
            {
                page.ResetCoherence();
            }

            // A closing form starts no new request; clearing the error lets the paint fall back to
            // "Downloading ..." while no image is shown.
            if (m_ignoreRefresh) { return; }
            m_errorMessage = null;
            Cursor.Current = Cursors.WaitCursor;
            m_gadget.BeginGetImage(position, clientSize, rotate, Settings.DPI, this, OnDownloadFinished, context);
        }

        /// <summary>
        /// First tries to show a cached image at once when there is none yet, or when rotation or
        /// client size differ from the current image. A 240x268 image on a 268x240 client, for
        /// example, counts as changed and loads the cached landscape variant. If the image still
        /// does not match the client size after that, the request is forced so the server renders
        /// the right size.
        /// </summary>
        private void Download(bool forceDownload, bool resetCoherence)
        {
            bool rotate = m_gadget.Rotate;
            Size clientSize = ClientSize;

            bool rotateChanged = (rotate != m_oldRotate);
            if (m_image!=null)
            {
                if (m_image.Width!=clientSize.Width || m_image.Height!=clientSize.Height)
                {
                    rotateChanged = true;
                }
            }

            if (m_image == null || rotateChanged)
            {
                // Cache entries are keyed by page, orientation and rotation; the maps are loaded
                // with the image so that taps hit the regions drawn.
                Image image = m_gadget.LoadCachedImage(m_position, m_isLandscape, rotate);
                if (image!=null)
                {
                    m_maps = m_gadget.LoadCachedMap(m_position, m_isLandscape, rotate);
                    if (m_image!=null)
                    {
                        m_image.Dispose();
                    }
                    m_image = image;
                    ResetState();
                }
            }

            if (!forceDownload && m_image != null)
            {
                if (m_image.Width != clientSize.Width || m_image.Height != clientSize.Height)
                {
                    forceDownload = true;
                }
            }

            DownloadPage(m_position, clientSize, m_isLandscape, rotate, forceDownload, resetCoherence, null);
        }

        /// <summary>
        /// Handles the reply to BeginGetImage. Overlays are cleared first, even for replies that
        /// are later dropped. A failed preload (non-null context) stays silent. A reply for a page,
        /// orientation or rotation no longer current, such as one for the page the user just left,
        /// is dropped without calling OnFinished. A preload reply is therefore shown only if the
        /// user has switched to that variant by the time it arrives.
        /// </summary>
        private void OnDownloadFinished(object sender, GadgetEventArgs args)
        {
            if (m_ignoreRefresh) { return; }

            m_showingStatus = false;
            m_showingTooltip = false;

            if (args.Exception != null)
            {
                if (args.Context == null)
                {
                    m_errorMessage = args.Exception.Message;
                }
            }
            else
            {
                if (args.Position!=m_position || args.Landscape!=m_isLandscape || args.Rotate!=m_gadget.Rotate)
                {
                    return;
                }

                m_oldRotate = args.Rotate;

                // A result that is not an ImageOutput leaves the current image in place, but
                // OnFinished still runs.
                ImageOutput output = args.Result as ImageOutput;
                if (output != null)
                {
                    if (m_image != null)
                    {
                        m_image.Dispose();
                    }

                    m_image = output.Image;
                    m_maps = output.Maps;
                }

                // After a visible download succeeds, the other variant is requested with context 1
                // so that rotating is quick. With an accelerometer this is the swapped size in the
                // opposite orientation, unrotated; without one it is the same size with the rotate
                // flag flipped. The non-null context keeps that preload from chaining another.
                if (args.Context == null && (Settings.Preload == PreloadStyle.Rotation || Settings.Preload == PreloadStyle.RotationAndNavigation))
                {
                    Size clientSize = ClientSize;
                    if (DeviceSettings.Instance.HasAccelerometer)
                    {
                        Size opSize = Utils.InvertSize(clientSize);
                        DownloadPage(m_position, opSize, !m_isLandscape, false, false, false, 1);
                    }
                    else
                    {
                        DownloadPage(m_position, clientSize, m_isLandscape, !m_gadget.Rotate, false, false, 1);
                    }
                }
            }
            OnFinished(this, EventArgs.Empty);
        }

        /// <summary>
        /// A failed XML download leaves m_gadget null and m_image null, so the paint shows the
        /// exception message in the centre of the form.
        /// </summary>
        private void OnDownloadXmlFinished(object sender, GadgetEventArgs args)
        {
            if (m_ignoreRefresh) { return; }

            if (args.Exception != null)
            {
                m_errorMessage = args.Exception.Message;
                Cursor.Current = Cursors.Default;
                Invalidate();
                return;
            }
            OnXmlFinished(this, EventArgs.Empty);
        }

        /// <summary>
        /// Adopts the downloaded gadget. It is linked to the parent's page item by object and by ID
        /// so later double-clicks reuse it through DrillDownGadget or Gadget.Find, the parent is
        /// marked dirty, and the gadget is added to the global list, which is then saved.
        /// Drill-down values are applied before the forced Download so the first image already
        /// reflects them.
        /// </summary>
        private void OnXmlFinished(object sender, EventArgs e)
        {
            m_gadget = m_pending.GadgetDownloading;
            m_gadget.UpdateID();
            m_pending.GadgetPageItem.DrillDownGadget = m_gadget;
            m_pending.GadgetPageItem.DrillDownKey = m_gadget.ID;
            m_pending.GadgetParent.ForceDirty();

            // A nonzero Parent makes later openings through the Gadget constructor reset
            // coherence.
            m_gadget.Parent = m_pending.GadgetParent.ID;
            Gadget.Add(m_gadget);
            Gadget.SaveList();

            SetDrillDownParameters(m_pending.PageMap, m_pending.PageMapItem, m_pending.GadgetPageItem, m_gadget);
            Text = m_gadget.Caption;
            Download(true, false);
        }

        /// <summary>
        /// Each tick forces a full refresh of the current page; the m_timer check covers a tick
        /// that arrives after the timer was stopped, and any exception from Download ends here.
        /// </summary>
        private void OnTimerTick(object sender, EventArgs e)
        {
            try
            {
                if (!m_ignoreRefresh && m_timer != null)
                {
                    Download(true, true);
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Does nothing when no timer exists, so OnFinished and OnClosing can both call it.
        /// </summary>
        private void StopRefreshTimer()
        {
            if (m_timer != null)
            {
                m_timer.Enabled = false;
                m_timer.Dispose();
                m_timer = null;
            }
        }

        /// <summary>
        /// The Parameters menu is enabled only when the current page uses at least one parameter.
        /// </summary>
        private void UpdatePageRelated()
        {
            List<Parameter> parameters = m_gadget.Pages[m_position].UsedParameters(m_gadget);
            m_menuParameters.Enabled = parameters != null && parameters.Count > 0;
        }

        /// <summary>
        /// Runs after every accepted download result and after a failed one for the visible page.
        /// The refresh timer is rebuilt only when the page changed, so a periodic refresh does not
        /// restart its own interval. With RefreshMilliseconds 60000, for example, the page is
        /// re-fetched every minute until another page is shown.
        /// </summary>
        private void OnFinished(object sender, EventArgs e)
        {
            bool multiple = m_gadget.Pages.Count > 1;
            m_menuNext.Enabled = multiple;
            m_menuPrevious.Enabled = multiple;
            UpdatePageRelated();
            Cursor.Current = Cursors.Default;

            if (m_oldPosition != m_position)
            {
                m_oldPosition = m_position;
                StopRefreshTimer();
                GadgetPage page = m_gadget.Pages[m_position];
                if (page.RefreshEnabled)
                {
                    m_timer = new System.Windows.Forms.Timer();
                    m_timer.Tick += new EventHandler(OnTimerTick);
                    m_timer.Interval = page.RefreshMilliseconds;
                    m_timer.Enabled = true;
                }
            }
            // Refresh paints immediately instead of waiting for the invalidation to be processed.
            Invalidate();
            Refresh();
        }

        /// <summary>
        /// m_isLandscape is updated before any Download so the cache key fits the new shape. A new
        /// image is requested only when one is already shown and the size really changed; while the
        /// first download is pending, a resize only records the size.
        /// </summary>
        protected override void OnResize(EventArgs e)
        {
            m_isLandscape = ClientSize.Width > ClientSize.Height;

            if (m_first)
            {
                m_first = false;
            }
            else if (m_image != null)
            {
                if (m_oldSize.Width != ClientSize.Width || m_oldSize.Height != ClientSize.Height)
                {
                    Download(false, false);
                }
            }
            m_oldSize = ClientSize;
        }

        /// <summary>
        /// Says where the tooltip bubble lies relative to the tap: PaintTooltip sets one vertical
        /// and one horizontal flag, and the bubble corner nearest the tap gets an arrow instead of
        /// a rounded corner.
        /// </summary>
        [Flags]
        internal enum PointArrow
        {
            Left = 1,
            Right = 2,
            Up = 4,
            Down = 8
        };

        /// <summary>
        /// Draws a band 0.4 inch thick with the page's last-updated time, e.g. 38 px at 96 DPI
        /// (38.4 truncated). Unrotated, it is a strip across the top with a line at its bottom
        /// edge. When the gadget is rotated and the device supports rotated text, it is a
        /// full-height strip at the right edge with vertical text and a line on its left side.
        /// </summary>
        private void PaintStatus(Graphics g)
        {
            DeviceSettingsBase deviceSettings = DeviceSettings.Instance;

            int width = ClientSize.Width;
            int height = (int)(Settings.DPI * 0.4f);

            bool rotateText = m_gadget.Rotate && deviceSettings.SupportsRotatedText;
            Rectangle rect;
            if (rotateText)
            {
                rect = new Rectangle(width - height, 0, height, ClientSize.Height);
            }
            else
            {
                rect = new Rectangle(0, 0, width, height);
            }

            Brush backBrush = new SolidBrush(deviceSettings.StatusBackground);
            g.FillRectangle(backBrush, rect);
            backBrush.Dispose();

            Brush foreBrush = new SolidBrush(deviceSettings.StatusForeground);
            string message = Utils.DateFriendlyString(m_gadget.Pages[m_position].LastUpdated(m_isLandscape, m_gadget.Rotate));
            Pen pen = new Pen(deviceSettings.LineTop);
            StringFormat stringFormat = new StringFormat();
            stringFormat.FormatFlags |= StringFormatFlags.NoWrap;
            if (rotateText)
            {
                Size size = g.MeasureString(message, DeviceSettings.Font).ToSize();
                stringFormat.FormatFlags |= StringFormatFlags.NoClip;
                // Centres the vertical text inside the strip: for a 240x268 client, a 38 px band
                // and text measuring 100x14, x = 240 - (38 - 14) / 2 = 228 and y = (268 - 100) / 2
                // = 84.
                Compatibility.DrawStringVertical(g, message, DeviceSettings.FontVertical, foreBrush, width - (height - size.Height) / 2, (ClientSize.Height - size.Width) / 2, stringFormat);
                g.DrawLine(pen, width - height, 0, width - height, rect.Height);
            }
            else
            {
                stringFormat.Alignment = StringAlignment.Center;
                stringFormat.LineAlignment = StringAlignment.Center;
                g.DrawString(message, DeviceSettings.Font, foreBrush, rect, stringFormat);
                g.DrawLine(pen, 0, height - 1, width, height - 1);
            }
            stringFormat.Dispose();
            foreBrush.Dispose();
            pen.Dispose();
        }

        /// <summary>
        /// Draws a rounded bubble whose arrow points at m_lastClick. pad is 0.06 inch and arrow
        /// 0.12 inch, so 5 and 11 px at 96 DPI. Multi-line text is trimmed line by line before it
        /// is measured. When rotated, the measured size is swapped so width and height are screen
        /// extents.
        /// </summary>
        private void PaintTooltip(Graphics g)
        {
            Font font = DeviceSettings.FontSmall;
            DeviceSettingsBase deviceSettings = DeviceSettings.Instance;

            int pad = (int)(Settings.DPI * 0.06);
            int arrow = (int)(Settings.DPI * 0.12);

            string text = m_tooltip;
            string[] parts = null;
            if (text.IndexOf('\n') != -1)
            {
                parts = text.Split('\n');
                StringBuilder restored = new StringBuilder();
                for (int i = 0; i < parts.Length; i++)
                {
                    parts[i] = parts[i].Trim();
                    restored.Append(parts[i]);
                    if (i != parts.Length - 1)
                    {
                        restored.Append("\n");
                    }
                }
                text = restored.ToString();
            }

            Size sizeText = g.MeasureString(text, font).ToSize();
            sizeText.Width += pad * 2;
            sizeText.Height += pad * 2;

            PointArrow pointArrow = 0;

            bool isRotated = m_gadget.Rotate && deviceSettings.SupportsRotatedText;

            if (isRotated)
            {
                Utils.Swap(ref sizeText);
            }

            Size sizeFull = new Size(sizeText.Width + arrow, sizeText.Height + arrow);
            int top;
            int left;

            // Rotated bubbles prefer to sit below the tap and unrotated ones above; each falls
            // back to the other side and then clamps to the top edge. Horizontally, the bubble
            // prefers the right side and falls back to the left, clamped at 0. Example at 96 DPI:
            // a text of 80x14 gives a 90x24 body and a 101x35 full size. A tap at (200,20) on a
            // 240x268 client gives top -15, so it moves below to 31 (Down); left 211 overflows, so
            // it becomes 99 (Left).
            if (isRotated)
            {
                top = m_lastClick.Y + arrow;
                if ((top + sizeText.Height) > ClientSize.Height)
                {
                    top = m_lastClick.Y - sizeFull.Height;
                    pointArrow |= PointArrow.Up;
                    if (top < 0)
                    {
                        top = 0;
                    }
                }
                else
                {
                    pointArrow |= PointArrow.Down;
                }
            }
            else
            {
                top = m_lastClick.Y - sizeFull.Height;
                if (top < 0)
                {
                    top = m_lastClick.Y + arrow;
                    pointArrow |= PointArrow.Down;
                    if ((top + sizeText.Height) > ClientSize.Height)
                    {
                        top = 0;
                    }
                }
                else
                {
                    pointArrow |= PointArrow.Up;
                }
            }

            left = m_lastClick.X + arrow;
            if ((left + sizeText.Width) > ClientSize.Width)
            {
                left = m_lastClick.X - sizeFull.Width;
                pointArrow |= PointArrow.Left;
                if (left < 0)
                {
                    left = 0;
                }
            }
            else
            {
                pointArrow |= PointArrow.Right;
            }

            Brush back = new SolidBrush(deviceSettings.TipBackground);

            // The body is two overlapping rectangles inset by arrow2, with circles of diameter
            // round filling the corners. Every path above sets exactly one vertical and one
            // horizontal flag, so exactly one corner takes the arrow branch and fills points
            // before FillPolygon. In the (200,20) example, the Left|Down branch puts points[0] at
            // (99 + 90 + 11, 31 - 11) = (200,20), the tap itself.
            int round = pad * 2;
            int arrow2 = round / 2;
            Point[] points = new Point[4];

            if (pointArrow != (PointArrow.Right | PointArrow.Down))
            {
                g.FillEllipse(back, new Rectangle(left, top, round, round));
            }
            else
            {
                int y = top - arrow;
                points[0] = new Point(left - arrow, y);
                y += arrow;
                points[1] = new Point(left + arrow2, y);
                points[2] = new Point(left + arrow2, y + arrow2);
                points[3] = new Point(left, y + arrow2);
            }

            if (pointArrow != (PointArrow.Left | PointArrow.Down))
            {
                g.FillEllipse(back, new Rectangle(left + sizeText.Width - round - 1, top, round, round));
            }
            else
            {
                int x = left + sizeText.Width;
                int y = top - arrow;
                points[0] = new Point(x + arrow, y);
                y += arrow;
                points[1] = new Point(x - arrow2, y);
                points[2] = new Point(x - arrow2, y + arrow2);
                points[3] = new Point(x, y + arrow2);
            }

            if (pointArrow != (PointArrow.Right | PointArrow.Up))
            {
                g.FillEllipse(back, new Rectangle(left, top + sizeText.Height - round - 1, round, round));
            }
            else
            {
                int y = top + sizeFull.Height;
                points[0] = new Point(left - arrow, y);
                y -= (arrow + arrow2);
                points[1] = new Point(left, y);
                points[2] = new Point(left + arrow2, y);
                points[3] = new Point(left + arrow2, y + arrow2);
            }

            if (pointArrow != (PointArrow.Left | PointArrow.Up))
            {
                g.FillEllipse(back, new Rectangle(left + sizeText.Width - round - 1, top + sizeText.Height - round - 1, round, round));
            }
            else
            {
                int x = left + sizeText.Width;
                int y = top + sizeFull.Height;
                points[0] = new Point(x + arrow, y);
                y -= (arrow + arrow2);
                points[1] = new Point(x, y);
                points[2] = new Point(x - arrow2, y);
                points[3] = new Point(x - arrow2, y + arrow2);
            }

            g.FillPolygon(back, points);
            g.FillRectangle(back, new Rectangle(left + arrow2, top, sizeText.Width - round, sizeText.Height));
            g.FillRectangle(back, new Rectangle(left, top + arrow2, sizeText.Width, sizeText.Height - round));

            back.Dispose();

            // Recorded so that HandleClick can tell a tap on the tooltip from a tap elsewhere.
            m_rectTip = new Rectangle(left, top, sizeFull.Width, sizeFull.Height);

            Brush fore = new SolidBrush(deviceSettings.TipForeground);

            // Rotated text is drawn one line per vertical column from right to left, with the
            // inner width split evenly. For example, three lines in a 50 px wide body with pad 5
            // step by (50 - 10) / 3 = 13 px.
            if (isRotated)
            {
                StringFormat stringFormat = new StringFormat();
                stringFormat.FormatFlags |= StringFormatFlags.NoClip;
                if (parts == null)
                {
                    parts = text.Split('\n');
                }

                int X = left + sizeText.Width - pad;
                int Y = top + pad;
                int Add = (sizeText.Width - (pad * 2)) / parts.Length;
                foreach (string part in parts)
                {
                    Compatibility.DrawStringVertical(g, part, DeviceSettings.FontSmallVertical, fore, X, Y, stringFormat);
                    X -= Add;
                }
                stringFormat.Dispose();
            }
            else
            {
                g.DrawString(text, font, fore, left + pad, top + pad);
            }
            fore.Dispose();
        }

        /// <summary>
        /// Called whenever a different image becomes current, so a tooltip placed for the old map
        /// is not drawn over the new one.
        /// </summary>
        private void ResetState()
        {
            m_showingTooltip = false;
        }

        /// <summary>
        /// All drawing happens here. The image is drawn unscaled at the origin, since it was
        /// requested at the client size; status and tooltip are painted over it. Without an image,
        /// the background is filled and the error or the waiting text is centred, wrapping allowed.
        /// </summary>
        protected override void OnPaintBackground(PaintEventArgs e)
        {
            Graphics g = e.Graphics;
            if (m_image != null)
            {
                g.DrawImage(m_image, 0, 0);
                if (m_showingStatus)
                {
                    PaintStatus(g);
                }
                if (m_showingTooltip)
                {
                    PaintTooltip(g);
                }
            }
            else
            {
                Rectangle rect = ClientRectangle;
                Brush backBrush = new SolidBrush(BackColor);
                g.FillRectangle(backBrush, rect);
                backBrush.Dispose();

                DeviceSettingsBase deviceSettings = DeviceSettings.Instance;

                Brush foreBrush = new SolidBrush(deviceSettings.Foreground);
                StringFormat stringFormat = new StringFormat();
                stringFormat.Alignment = StringAlignment.Center;
                stringFormat.LineAlignment = StringAlignment.Center;
                stringFormat.FormatFlags &= ~StringFormatFlags.NoWrap;
                string message = (m_errorMessage != null) ? m_errorMessage : "Downloading ...";
                g.DrawString(message, Font, foreBrush, rect, stringFormat);
                stringFormat.Dispose();
                foreBrush.Dispose();
            }
        }

        /// <summary>
        /// Uses the page title and falls back to the gadget caption when the title is null or
        /// empty.
        /// </summary>
        private void UpdateTitle()
        {
            string title = m_gadget.Pages[m_position].Title;
            if (String.IsNullOrEmpty(title))
            {
                title = m_gadget.Caption;
            }
            Text = title;
        }

        /// <summary>
        /// Moves with wrap-around: with 3 pages, position 0 and delta -1 give -1 + 3 = 2, and
        /// position 2 and delta +1 give 3 % 3 = 0. With a single page the candidate equals the
        /// position and nothing happens. The old image is disposed first, so the waiting text shows
        /// until the cache or the server supplies the new page, and Download(false, false) may
        /// serve it from the cache.
        /// </summary>
        private void ChangeItem(int delta)
        {
            List<GadgetPage> pages = m_gadget.Pages;
            int candidate = m_position + delta;
            if (candidate < 0)
            {
                candidate += pages.Count;
            }
            else
            {
                candidate = candidate % pages.Count;
            }
            if (candidate == m_position)
            {
                return;
            }

            m_position = candidate;
            CleanupImages();
            UpdateTitle();
            UpdatePageRelated();
            Invalidate();

            Download(false, false);
        }

        /// <summary>
        /// Disposes the image and nulls the field so the paint falls back to the message view and
        /// no disposed image is drawn.
        /// </summary>
        private void CleanupImages()
        {
            if (m_image != null)
            {
                m_image.Dispose();
                m_image = null;
            }
        }

        private void OnNext(object sender, EventArgs e)
        {
            ChangeItem(1);
        }

        private void OnPrevious(object sender, EventArgs e)
        {
            ChangeItem(-1);
        }

        /// <summary>
        /// Bypasses the cache age check and resets coherence, so the server renders the page again.
        /// </summary>
        private void OnRefresh(object sender, EventArgs e)
        {
            Download(true, true);
        }

        /// <summary>
        /// ParametersForm.ShowParameters returns whether to refresh; coherence is then reset on the
        /// whole gadget before a forced download.
        /// </summary>
        private void OnParameters(object sender, EventArgs e)
        {
            List<Parameter> parameters = m_gadget.Pages[m_position].UsedParameters(m_gadget);
            if (parameters == null) { return; }

            bool refresh = ParametersForm.ShowParameters(parameters);
            if (refresh)
            {
                m_gadget.ResetCoherence();
                Download(true, true);
            }
        }

        /// <summary>
        /// m_ignoreRefresh is set first so callbacks arriving after this point do not touch the
        /// image being disposed. The gadget is saved only if it exists, because a pending form can
        /// close before its XML arrives.
        /// </summary>
        protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
        {
            Cursor.Current = Cursors.Default;

            m_ignoreRefresh = true; // abort pending downloads
            if (m_gadget != null) { m_gadget.Save(); }

            CleanupImages();
            base.OnClosing(e);
            StopRefreshTimer();
        }

        /// <summary>
        /// The rotate flag is stored on the gadget; Download then sees it differ from m_oldRotate
        /// and loads the cached variant or requests one.
        /// </summary>
        private void OnRotate(object sender, EventArgs e)
        {
            m_gadget.Rotate = !m_gadget.Rotate;
            Download(false, false);
        }

        /// <summary>
        /// Requires m_timerClick to be non-null: OnMouseDown checks it first, and
        /// OnSingleClickTimer only runs from that timer.
        /// </summary>
        private void StopClickTimer()
        {
            m_timerClick.Enabled = false;
            m_timerClick.Dispose();
            m_timerClick = null;
        }

        /// <summary>
        /// The same scanned string is written to every parameter of type string, int or long, then
        /// the page is fetched again with coherence reset.
        /// </summary>
        private void ChangeParameter(string s)
        {
            // a gadget without parameters (none sent by the server) has none to change
            foreach (Parameter parameter in m_gadget.Parameters ?? new List<Parameter>())
            {
                Type type = parameter.Type;
                if (type == typeof(string) || type == typeof(int) || type == typeof(long))
                {
                    parameter.ChangeValue(s, ParameterSource.UserInput);
                }
            }
            Download(true, true);
        }

        /// <summary>
        /// Only exact KeyData values match, so keys held with modifiers are ignored. Left and Right
        /// page through the gadget. Digits collect in m_barCode, and a Return within 3 seconds of
        /// the first digit applies them as a parameter value: with the first digit at t = 0, a
        /// Return at 2.5 s applies it, while one at 4 s discards it. The buffer is cleared in both
        /// cases.
        /// </summary>
        protected override void OnKeyDown(KeyEventArgs e)
        {
            base.OnKeyDown(e);

            Keys keys = e.KeyData;

            if (keys == Keys.Right)
            {
                OnNext(this, EventArgs.Empty);
            }
            else if (keys == Keys.Left)
            {
                OnPrevious(this, EventArgs.Empty);
            }
            else if (keys == Keys.Return)
            {
                if (m_barCode != null && m_barCode.Length != 0)
                {
                    DateTime now = DateTime.Now;
                    TimeSpan span = now - m_barCodeStart;
                    string sBarCode = m_barCode.ToString();
                    m_barCode.Length = 0;
                    if (span.TotalSeconds < 3)
                    {
                        ChangeParameter(sBarCode);
                        return;
                    }
                }
            }
            else if (keys >= Keys.D0 && keys <= Keys.D9)
            {
                if (m_barCode == null)
                {
                    m_barCode = new StringBuilder();
                }
                if (m_barCode.Length == 0)
                {
                    m_barCodeStart = DateTime.Now;
                }
                // Keys.D0 to Keys.D9 are consecutive values, so the difference gives the digit 0
                // to 9.
                int number = (int)keys - (int)Keys.D0;
                char c = (char)('0' + number);
                m_barCode.Append(c);
            }
        }

        /// <summary>
        /// A press while the single-click timer is still running is the second tap of a double
        /// click, so the pending single click is cancelled.
        /// </summary>
        protected override void OnMouseDown(MouseEventArgs e)
        {
            if (m_timerClick != null)
            {
                StopClickTimer();
                m_checkForSingleClick = false;
            }
            else
            {
                m_checkForSingleClick = true;
            }
        }

        /// <summary>
        /// A single tap starts a 500 ms wait before HandleClick runs; a double click is handled at
        /// once. m_lastClick is stored before HandleDoubleClick because its hit-test reads it.
        /// </summary>
        protected override void OnMouseUp(MouseEventArgs e)
        {
            if (m_checkForSingleClick)
            {
                m_timerClick = new System.Windows.Forms.Timer();
                m_timerClick.Interval = 500;
                m_timerClick.Tick += new EventHandler(OnSingleClickTimer);
                m_timerClick.Enabled = true;
            }
            m_lastClick = new Point(e.X, e.Y);
            if (!m_checkForSingleClick)
            {
                HandleDoubleClick();
            }
        }

        /// <summary>
        /// Finds the map region at the tap, then the first page item whose ID equals the map's ID.
        /// DrillDownStyle.Refresh changes this gadget's parameters; None and ModalGadget open a
        /// child form. Any other style does nothing.
        /// </summary>
        private void HandleDoubleClick()
        {
            List<GadgetPageItem> pageItems = m_gadget.Pages[m_position].Items;
            if (pageItems == null) { return; }
            PageMap map;
            PageMapItem mapItem = Detect(m_lastClick, out map);
            if (mapItem != null)
            {
                foreach (GadgetPageItem item in pageItems)
                {
                    if (item.ID == map.ID)
                    {
                        switch (item.DrillDownStyle)
                        {
                            case DrillDownStyle.Refresh:
                                DoDrillDownRefresh(map, mapItem, item);
                                return;
                            case DrillDownStyle.None:
                            case DrillDownStyle.ModalGadget:
                                DoDrillDownGadget(map, mapItem, item);
                                return;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// The i-th drill-down parameter receives the tapped region's i-th drill-down value,
        /// written to the first gadget parameter with the same name; a forced download with
        /// coherence reset follows.
        /// </summary>
        private void DoDrillDownRefresh(PageMap map, PageMapItem mapItem, GadgetPageItem pageItem)
        {
            int count = pageItem.DrillDownParameters.Count;
            for (int i = 0; i < count; i++)
            {
                DrillDownParameter ddp = pageItem.DrillDownParameters[i];
                foreach (Parameter parameter in m_gadget.Parameters)
                {
                    if (parameter.Name == ddp.Name)
                    {
                        parameter.ChangeValue(mapItem.DrillDownValue(i), ParameterSource.DrillDown);
                        break;
                    }
                }
            }
            Download(true, true);
        }

        /// <summary>
        /// For each drill-down parameter, its Value is looked up among the map's DrillDown names,
        /// and the region's value at that index goes to the target parameter named ddp.Name. For
        /// example, with DrillDown ["region","year"] and a ddp with Value "year" and Name "Y", i is
        /// 1, so target parameter "Y" receives DrillDownValue(1). A parameter whose Value is not
        /// found leaves the target unchanged.
        /// </summary>
        private void SetDrillDownParameters(PageMap pageMap, PageMapItem pageMapItem, GadgetPageItem gadgetPageItem, Gadget gadgetTarget)
        {
            foreach (DrillDownParameter ddp in gadgetPageItem.DrillDownParameters)
            {
                int i = 0;
                foreach (string mapValue in pageMap.DrillDown)
                {
                    if (ddp.Value == mapValue)
                    {
                        foreach (Parameter parameter in gadgetTarget.Parameters)
                        {
                            if (parameter.Name == ddp.Name)
                            {
                                parameter.ChangeValue(pageMapItem.DrillDownValue(i), ParameterSource.DrillDown);
                                break;
                            }
                        }
                        break;
                    }
                    i++;
                }
            }
        }

        /// <summary>
        /// A child known only by key is looked up first. A known child is loaded, given the
        /// drill-down values and opened through the Gadget constructor, where its nonzero Parent
        /// resets coherence. Otherwise a pending form downloads its XML first. ShowDialog blocks
        /// until the child form closes.
        /// </summary>
        private void DoDrillDownGadget(PageMap map, PageMapItem mapItem, GadgetPageItem pageItem)
        {
            if (pageItem.DrillDownGadget == null && pageItem.DrillDownKey != 0)
            {
                pageItem.DrillDownGadget = Gadget.Find(pageItem.DrillDownKey);
            }

            DisplayForm displayForm;
            if (pageItem.DrillDownGadget != null)
            {
                pageItem.DrillDownGadget.Load();
                SetDrillDownParameters(map, mapItem, pageItem, pageItem.DrillDownGadget);
                displayForm = new DisplayForm(pageItem.DrillDownGadget);
            }
            else
            {
                DisplayFormPending pending = new DisplayFormPending();
                pending.GadgetParent = m_gadget;
                pending.GadgetPageItem = pageItem;
                pending.PageMap = map;
                pending.PageMapItem = mapItem;
                displayForm = new DisplayForm(pending);
            }
            displayForm.ShowDialog();
        }

        /// <summary>
        /// Hit-tests m_lastClick against each map in order with a tolerance of 0.25 inch (24 px at
        /// 96 DPI); the first map that reports an item wins.
        /// </summary>
        private PageMapItem Detect(Point point, out PageMap mapFound)
        {
            if (m_maps != null)
            {
                int touchRange = (int)(Settings.DPI * 0.25);
                foreach (PageMap map in m_maps)
                {
                    PageMapItem item = map.Detect(m_lastClick, touchRange);
                    if (item != null)
                    {
                        mapFound = map;
                        return item;
                    }
                }
            }
            mapFound = null;
            return null;
        }

        // return false if refresh is not needed
        private bool HandleClick()
        {
            // Priority order: an open status band is closed first. A tap inside the tooltip closes
            // it. A tap on a region shows the region's title as a tooltip when ShowMessage returns
            // false; when it returns true, an open tooltip is closed, and if none was open no
            // repaint happens. A tap on an empty area closes the tooltip, or else opens the status
            // band.
            if (m_showingStatus)
            {
                m_showingStatus = false;
                return true;
            }

            if (m_showingTooltip && m_rectTip.Contains(m_lastClick))
            {
                m_showingTooltip = false;
                m_tooltip = null;
                return true;
            }

            PageMap map;
            PageMapItem item = Detect(m_lastClick, out map);
            if (item != null)
            {
                if (!item.ShowMessage())
                {
                    m_showingTooltip = true;
                    m_tooltip = item.Title;
                    return true;
                }
                if (m_showingTooltip)
                {
                    m_showingTooltip = false;
                    m_tooltip = null;
                    return true;
                }
                return false;
            }
            else if (m_showingTooltip)
            {
                m_showingTooltip = false;
                m_tooltip = null;
                return true;
            }
            else
            {
                m_showingStatus = true;
                return true;
            }
        }

        /// <summary>
        /// Fires 500 ms after a mouse-up with no second press; the timer is stopped first so the
        /// next tap starts a new single-click wait.
        /// </summary>
        private void OnSingleClickTimer(object sender, EventArgs e)
        {
            StopClickTimer();
            if (HandleClick())
            {
                Invalidate();
                Refresh();
            }
        }

        /// <summary>
        /// Menu items created in InitializeComponent; their texts may be replaced with localized
        /// ones in the default constructor.
        /// </summary>
        private MenuItem m_menuPrevious;
        private MenuItem m_menuNext;
        private MenuItem m_menuRefresh;
        private MenuItem m_menuSettings;
        private MenuItem m_menuRotate;
        private MenuItem m_menuParameters;
        private System.ComponentModel.IContainer components;
        private MainMenu mainMenu1;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Top-level menu: previous, next, refresh and settings, with rotate and parameters under
        /// settings. Setting ClientSize to 240x268 here raises the first resize that m_first skips.
        /// </summary>
        private void InitializeComponent()
        {
            this.mainMenu1 = new System.Windows.Forms.MainMenu();
            this.m_menuPrevious = new System.Windows.Forms.MenuItem();
            this.m_menuNext = new System.Windows.Forms.MenuItem();
            this.m_menuRefresh = new System.Windows.Forms.MenuItem();
            this.m_menuSettings = new System.Windows.Forms.MenuItem();
            this.m_menuRotate = new System.Windows.Forms.MenuItem();
            this.m_menuParameters = new System.Windows.Forms.MenuItem();
            this.SuspendLayout();
            // 
            // mainMenu1
            // 
            this.mainMenu1.MenuItems.Add(this.m_menuPrevious);
            this.mainMenu1.MenuItems.Add(this.m_menuNext);
            this.mainMenu1.MenuItems.Add(this.m_menuRefresh);
            this.mainMenu1.MenuItems.Add(this.m_menuSettings);
            // 
            // m_menuPrevious
            // 
            this.m_menuPrevious.Text = "  «  ";
            this.m_menuPrevious.Click += new System.EventHandler(this.OnPrevious);
            // 
            // m_menuNext
            // 
            this.m_menuNext.Text = "  »  ";
            this.m_menuNext.Click += new System.EventHandler(this.OnNext);
            // 
            // m_menuRefresh
            // 
            this.m_menuRefresh.Text = "  Refresh  ";
            this.m_menuRefresh.Click += new System.EventHandler(this.OnRefresh);
            // 
            // m_menuSettings
            // 
            this.m_menuSettings.MenuItems.Add(this.m_menuRotate);
            this.m_menuSettings.MenuItems.Add(this.m_menuParameters);
            this.m_menuSettings.Text = "  Settings  ";
            // 
            // m_menuRotate
            // 
            this.m_menuRotate.Text = "Rotate";
            this.m_menuRotate.Click += new System.EventHandler(this.OnRotate);
            // 
            // m_menuParameters
            // 
            this.m_menuParameters.Text = "Parameters";
            this.m_menuParameters.Click += new System.EventHandler(this.OnParameters);
            // 
            // DisplayForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.AutoScroll = true;
            this.ClientSize = new System.Drawing.Size(240, 268);
            this.Menu = this.mainMenu1;
            this.Name = "DisplayForm";
            this.Text = "GadgetDisplayForm";
            this.ResumeLayout(false);

        }
    }

    /// <summary>
    /// Carries drill-down context from DoDrillDownGadget to the pending constructor and
    /// OnXmlFinished: the tapped map and region supply the parameter values, the page item receives
    /// the link to the new gadget, the parent supplies the URL base and the Parent ID, and
    /// GadgetDownloading holds the gadget while its XML loads.
    /// </summary>
    internal class DisplayFormPending
    {
        public PageMap PageMap;
        public PageMapItem PageMapItem;
        public GadgetPageItem GadgetPageItem;
        public Gadget GadgetParent;
        public Gadget GadgetDownloading;
    }
}
