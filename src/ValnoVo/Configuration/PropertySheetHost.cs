namespace ValnoVo.Configuration
{
    using ValnoVo.Data;

    using System;
    using System.Collections.Generic;
    using System.Drawing;
    using System.Runtime.InteropServices;
    using System.Windows.Forms;

    /// <summary>
    /// Hosts property pages in a native wizard-style property sheet.
    /// </summary> 
    internal class PropertySheetHost : IPropertySheet, IDisposable
    {
        private const int WM_NOTIFY = 0x004E;
        private const int WM_INITDIALOG = 0x0110;
        private const int PSN_SETACTIVE = -200;
        private const int PSN_WIZBACK = -206;
        private const int PSN_WIZNEXT = -207;
        private const int PSN_WIZFINISH = -208;
        private const int PSN_QUERYINITIALFOCUS = -213;
        private const int PSM_SETCURSEL = 0x0400 + 101;
        private const int PSM_SETWIZBUTTONS = 0x0400 + 112;
        private const int PSM_SHOWWIZBUTTONS = 0x0400 + 138;
        private const int PSM_ENABLEWIZBUTTONS = 0x0400 + 139;
        private const int WS_EX_CONTROLPARENT = 0x10000;
        private const string FontTestString = "ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz";

        private NativeMethods.PropSheetHeader m_header;

        private NativeMethods.PropSheetPage[] m_pageData;

        private PropertyPage[] m_pages;

        private int m_index;

        private PropertyPage m_current;

        private NativeMethods.PageCallbackDelegate m_callback;

        private GCHandle m_callbackHandle;

        private Stack<int> m_stack;

        private short m_fontHeight;

        private double m_scaleX;

        private double m_scaleY;

        private byte m_charSet;

        private IntPtr m_fontName;

        private IntPtr m_hostWindow;

        private object m_returnValue;

        private bool m_aero;

        private PSWIZB m_buttons;

        private Icon m_icon;

        private int m_dpiX;

        private int m_dpiY;

        /// <summary>
        /// Outside Windows there is no comctl32 property sheet; the pages run in its stand-in.
        /// </summary>
        private ValnoVo.PropertySheet.WizardSheet m_standIn;

        #region Public members
        public PropertySheetHost()
        {
            m_aero = AppHelpers.IsVistaOrLater();
            m_header = new NativeMethods.PropSheetHeader();
            m_header.Size = Marshal.SizeOf(m_header);
            // Every page is hosted as a wizard page; Aero and Wizard97 are mutually exclusive
            // styles, so exactly one is added.
            m_header.Flags = NativeMethods.PropSheetFlags.PropSheetPage | NativeMethods.PropSheetFlags.Wizard;
            if (m_aero) m_header.Flags |= NativeMethods.PropSheetFlags.AeroWizard; else m_header.Flags |= NativeMethods.PropSheetFlags.Wizard97;
            m_callback = new NativeMethods.PageCallbackDelegate(this.DialogProc);
            // The delegate is passed to native code as a function pointer for each page, so it
            // must stay reachable for as long as the sheet can call it.
            m_callbackHandle = GCHandle.Alloc(m_callback);
            m_stack = new Stack<int>();
            if (Environment.OSVersion.Platform != PlatformID.Win32NT)
            {
                m_standIn = new ValnoVo.PropertySheet.WizardSheet();
                return;
            }
            // Font metrics must be known before any page is added, because BuildTemplate writes
            // the font size and scale into each template.
            this.InitializeFontMetrics();
        }

        #region Finalization
        ~PropertySheetHost()
        {
        }

        public void Dispose()
        {
            GC.SuppressFinalize(this);
        }
        #endregion
        #endregion

        #region IPropertySheet Members
        #region Properties
        public Icon GetIcon()
        {
            return m_icon;
        }

        public void SetIcon(Icon value)
        {
            m_icon = value;
        }

        public IntPtr HostWindow
        {
            get { return m_hostWindow; }
        }

        public string Caption
        {
            get { return m_header.Caption; }
        }

        public void SetCaption(string value)
        {
            m_header.Caption = value;
        }

        object IPropertySheet.ReturnValue
        {
            get { return m_returnValue; }
            set { m_returnValue = value; }
        }
        #endregion

        #region Functions public
        /// <summary>
        /// Changes the page currently shown in the property sheet.
        /// </summary>
        /// <param name="Count">
        /// Number of pages to jump from the current page. For example,
        /// to move to the next page, set this parameter to 1.
        /// </param>
        public void MoveToPage(int Count)
        {
            if (m_standIn != null)
            {
                m_standIn.MoveToPage(Count);
                return;
            }
            // The current page's result is not checked here, so the jump happens even when GetNext
            // would refuse it.
            m_current.GetNext();
            // The index is pushed so that a later Back returns to this page, not simply to the one
            // before it.
            m_stack.Push(m_index);
            m_index += Count;
            // Posted rather than sent, so the page change happens after the current message has
            // been handled.
            NativeMethods.PostMessage(m_hostWindow, PSM_SETCURSEL, new IntPtr(m_index), IntPtr.Zero);
        }
        #endregion
        #region Functions protected
        /// <summary>
        /// Enables or disables a button on PropertySheet
        /// </summary>
        /// <param name="Buttons">One or more members of the PSWIZB enumeration or 0</param>
        /// <param name="Enable">True if the button should be enabled, false if disabled.</param>
        public void EnableButton(PSWIZB Buttons, bool Enable)
        {
            if (m_standIn != null)
            {
                m_standIn.EnableButton(Buttons, Enable);
                return;
            }
            // Aero takes separate masks for which buttons to change and their new state; a zero
            // state disables every button in the mask.
            if (m_aero)
            {
                NativeMethods.PostMessage(m_hostWindow, PSM_ENABLEWIZBUTTONS, new IntPtr(Enable ? (int)Buttons : 0), new IntPtr((int)Buttons));
                return;
            }

            // Before Aero, PSM_SETWIZBUTTONS replaces the whole button set, so the full state is
            // rebuilt here, starting from Back.
            PSWIZB btns = PSWIZB.Back;
            if (m_index == 0)
                btns &= ~PSWIZB.Back;
            if ((Buttons & PSWIZB.Next) != 0)
            {
                if (Enable)
                    btns |= PSWIZB.Next;
            }
            if ((Buttons & PSWIZB.Finish) != 0)
            {
                if (Enable)
                    btns |= PSWIZB.Finish;
                else
                    btns |= PSWIZB.DisabledFinish;
            }
            else
            {
                // Once Finish has been shown on this page, it stays visible but disabled instead
                // of disappearing.
                if ((m_buttons & PSWIZB.Finish) != 0)
                    btns |= PSWIZB.DisabledFinish;
            }
            NativeMethods.PostMessage(m_hostWindow, PSM_SETWIZBUTTONS, IntPtr.Zero, new IntPtr((int)btns));
        }

        /// <summary>
        /// Shows a button on PropertySheet
        /// </summary>
        /// <param name="Buttons">One or more members of the PSWIZB enumeration or 0</param>
        public void ShowButton(PSWIZB Buttons)
        {
            if (m_standIn != null)
            {
                m_standIn.ShowButton(Buttons);
                return;
            }
            // Back is left out on the first page, because there is nothing to go back to.
            PSWIZB btns = PSWIZB.Back;
            if (m_index == 0)
                btns &= ~PSWIZB.Back;
            if (m_aero)
            {
                btns |= Buttons;
                // The mask of 0x0f covers all wizard buttons, so any button not in btns is hidden.
                NativeMethods.PostMessage(m_hostWindow, PSM_SHOWWIZBUTTONS, new IntPtr((int)btns), new IntPtr(0x0f)); // All wizard buttons
                return;
            }

            if ((Buttons & PSWIZB.Next) != 0)
                btns |= PSWIZB.Next;
            else if ((Buttons & PSWIZB.Finish) != 0)
                btns |= PSWIZB.Finish;

            NativeMethods.PostMessage(m_hostWindow, PSM_SETWIZBUTTONS, IntPtr.Zero, new IntPtr((int)btns));
        }
        #endregion
        #endregion

        #region Private members
        #region Functions private
        // Sets the result of the current dialog message
        private static void SetResult(IntPtr Dialog, int Value)
        {
            // A dialog procedure returns its real result through the message result slot; the
            // return value only reports whether the message was handled.
            NativeMethods.SetWindowLong(Dialog, NativeMethods.WindowLongIndex.MsgResult, NativeMethods.MessageFlags.Dialog, new IntPtr(Value));
        }

        // Sets the result of the current dialog message
        private static void SetResult(IntPtr Dialog, IntPtr Value)
        {
            NativeMethods.SetWindowLong(Dialog, NativeMethods.WindowLongIndex.MsgResult, NativeMethods.MessageFlags.Dialog, Value);
        }

        /// <summary>
        /// Returns the width of the test string in pixels as X, and as Y the ratio 8 / the cell
        /// height. The point size is returned through pointSize.
        /// </summary>
        private PointF MeasureFont(ref NativeMethods.LogFont lf, out short pointSize)
        {
            IntPtr dc = NativeMethods.GetDC(IntPtr.Zero);
            IntPtr fnt = NativeMethods.CreateFontIndirect(ref lf);
            IntPtr oldfont = NativeMethods.SelectObject(dc, fnt);
            m_dpiX = NativeMethods.GetDeviceCaps(dc, NativeMethods.DeviceCapIndex.LogPixelsX);
            m_dpiY = NativeMethods.GetDeviceCaps(dc, NativeMethods.DeviceCapIndex.LogPixelsY);
            int height = lf.Height;
            // A negative LOGFONT height is a character height in pixels; it is turned into points
            // at the screen DPI. For example, -16 at 96 DPI gives 16 * 72 / 96 = 12 pt.
            if (lf.Height < 0)
            {
                height = -height;
                pointSize = (short)(height * 72 / m_dpiY);
            }
            else
            {
                // A positive height is written as is, without conversion to points.
                pointSize = (short)height;
            }
            NativeMethods.TextExtent size;
            NativeMethods.GetTextExtentPoint32(dc, FontTestString,
                FontTestString.Length, out size);
            float horizontal = size.Width;
            // The height is not checked for zero; a zero height in the font makes this value
            // infinite.
            float vertical = 8f / height;
            NativeMethods.SelectObject(dc, oldfont);
            NativeMethods.DeleteObject(fnt);
            NativeMethods.ReleaseDC(IntPtr.Zero, dc);
            return new PointF(horizontal, vertical);
        }

        /// <summary>
        /// Reads the system message font and works out the page scale. Before Aero, the width is
        /// compared with the same font set to Tahoma.
        /// </summary>
        private void InitializeFontMetrics()
        {
            NativeMethods.NonClientMetrics getFont;
            getFont = new NativeMethods.NonClientMetrics();
            getFont.Size = Marshal.SizeOf(typeof(NativeMethods.NonClientMetrics));
            NativeMethods.SystemParametersInfo(NativeMethods.SystemParameter.GetNonClientMetrics, 0, ref getFont, 0);
            PointF perAverage = PointF.Empty;
            if (!m_aero)
            {
                // Determine size change relative to Tahoma
                string fn = getFont.MessageFont.FaceName;
                // The face name is swapped only for the comparison and then restored, so the real
                // metrics use the user's own font.
                getFont.MessageFont.FaceName = "Tahoma";
                perAverage = MeasureFont(ref getFont.MessageFont, out this.m_fontHeight);
                getFont.MessageFont.FaceName = fn;
            }
            // This second call overwrites the font height set by the Tahoma measurement, so the
            // template uses the real font's size.
            PointF per = MeasureFont(ref getFont.MessageFont, out this.m_fontHeight);
            if (!m_aero)
            {
                // For example, if the font measures 400 px against Tahoma's 320, that is 1.25,
                // softened to 1.125, and the height becomes 1.15.
                m_scaleX = per.X / perAverage.X;
                m_scaleY = 1.0d;
                // Fonts narrower than Tahoma keep their ratio unchanged; only wider ones are
                // softened and also made taller.
                if (m_scaleX > 1.0d)
                {
                    m_scaleX = 1.0d + (m_scaleX - 1.0d) / 2.0d;
                    m_scaleY = 1.15d;
                }
            }
            // The template keeps this pointer, so the string is kept for the life of the host.
            m_fontName = Marshal.StringToHGlobalUni("MS Shell Dlg");
            m_charSet = getFont.MessageFont.CharSet;
        }

        private IntPtr BuildTemplate(PropertyPage Page)
        {
            // This builds an extended dialog template with no controls. The page content is hosted
            // later as a child in WM_INITDIALOG.
            IntPtr table = Marshal.AllocHGlobal(64);
            Marshal.WriteInt16(table, 0, 1);
            short isDialog = -1;
            Marshal.WriteInt16(table, 2, isDialog);              // Indicate that this is an extended dialog template
            Marshal.WriteInt32(table, 4, 0);                     // Help id
            Marshal.WriteInt32(table, 8, 0);			   // Extended styles
            Marshal.WriteInt32(table, 12, 72);             // Styles
            Marshal.WriteInt16(table, 16, 0);              // No controls
            Marshal.WriteInt16(table, 18, 0);              // Window (x y cx cy)
            Marshal.WriteInt16(table, 20, 0);
            if (m_aero)
            {
                // Aero uses fixed dialog-unit sizes, with one size for exactly 96 DPI and another
                // for every other DPI.
                if (m_dpiY == 96)
                {
                    Marshal.WriteInt16(table, 22, 285);
                    Marshal.WriteInt16(table, 24, 172);
                }
                else
                {
                    Marshal.WriteInt16(table, 22, 312);
                    Marshal.WriteInt16(table, 24, 190);
                }
            }
            else
            {
                // For example, with m_scaleX 1.125 the width is 335 * 1.125, truncated to 376
                // dialog units.
                Marshal.WriteInt16(table, 22, (short)(335 * m_scaleX));
                Marshal.WriteInt16(table, 24, (short)(190 * m_scaleY));
            }
            Marshal.WriteInt16(table, 26, 0);
            Marshal.WriteInt16(table, 28, 0);
            Marshal.WriteInt16(table, 30, 0);
            // These are the point size, the weight (400) and the italic flag, followed by the
            // character set.
            Marshal.WriteInt16(table, 32, m_fontHeight);
            Marshal.WriteInt16(table, 34, 400);
            Marshal.WriteByte(table, 36, 0);
            Marshal.WriteByte(table, 37, m_charSet);
            // This writes a pointer to the face name where the template would normally hold the
            // name inline.
            Marshal.WriteIntPtr(table, 38, m_fontName);
            return table;
        }

        private IntPtr DialogProc(IntPtr h, int msg, IntPtr wParam, IntPtr lParam)
        {
            switch (msg)
            {
                case WM_NOTIFY:
                    {
                        NativeMethods.PropSheetNotify notify = (NativeMethods.PropSheetNotify)Marshal.PtrToStructure(lParam, typeof(NativeMethods.PropSheetNotify));
                        // Any notification not listed here falls through with a result of zero.
                        switch (notify.Code)
                        {
                            case PSN_SETACTIVE:
                                {     // Set up buttons
                                    PSWIZB enabled;
                                    // The page reports the buttons to show and which of them are
                                    // enabled. The shown set is kept in m_buttons for later calls
                                    // to EnableButton.
                                    m_current.Buttons(out m_buttons, out enabled);
                                    if (m_index == 0)
                                        enabled &= ~PSWIZB.Back;
                                    if (m_aero)
                                    {
                                        NativeMethods.PostMessage(h, PSM_SHOWWIZBUTTONS, new IntPtr((int)m_buttons), new IntPtr(0x0f)); // All wizard buttons
                                        NativeMethods.PostMessage(h, PSM_ENABLEWIZBUTTONS, new IntPtr((int)enabled), new IntPtr((int)m_buttons));
                                    }
                                    else
                                    {
                                        NativeMethods.PostMessage(notify.From, PSM_SETWIZBUTTONS, IntPtr.Zero, new IntPtr((int)m_buttons));
                                        EnableButton(enabled, true);
                                    }
                                    return IntPtr.Zero;
                                }
                            case PSN_QUERYINITIALFOCUS:
                                {
                                    Control c = m_current.QueryFocus;
                                    if (c != null)
                                    {	// Try to change focused Control
                                        // Returning 1 with a control handle makes the sheet focus
                                        // that control instead of the default one.
                                        SetResult(h, c.Handle);
                                        return new IntPtr(1);
                                    }
                                    return IntPtr.Zero;
                                }
                            case PSN_WIZNEXT:
                                {
                                    int offset = m_current.GetNext();
                                    // A result of -1 keeps the wizard on the current page.
                                    if (offset == 0)
                                    {		// Cancel
                                        SetResult(h, -1);
                                        return new IntPtr(1);
                                    }
                                    m_stack.Push(m_index);
                                    m_index += offset;
                                    m_current = m_pages[m_index];

                                    // System call: Set page
                                    if (offset != 1)
                                        SetResult(h, m_pageData[m_index].Template);
                                    return new IntPtr(1);
                                }
                            case PSN_WIZBACK:
                                {
                                    // Back pops the page that was pushed by Next or MoveToPage, so
                                    // skipped pages stay skipped. An empty stack throws here.
                                    m_index = m_stack.Pop();
                                    m_current = m_pages[m_index];

                                    // System call: Set page
                                    SetResult(h, m_pageData[m_index].Template);
                                    return new IntPtr(1);
                                }
                            case PSN_WIZFINISH:
                                {
                                    // If the page refuses to finish, a nonzero result keeps the
                                    // sheet open.
                                    if (m_current.GetNext() == 0)
                                    {
                                        SetResult(h, new IntPtr(1));
                                        return new IntPtr(1);
                                    }
                                    return IntPtr.Zero;
                                }
                        }
                        break;
                    }
                case WM_INITDIALOG:
                    {
                        // This runs for each page dialog as it is created, so the host window and
                        // content are set up again each time.
                        m_current = m_pages[m_index];
                        this.m_hostWindow = h;
                        Control content = m_current.BuildContent();
                        // The page's logical 96-DPI size is scaled to the screen DPI. For example,
                        // a width of 400 at 120 DPI becomes 500.
                        if (m_dpiY != 96 || m_dpiX != 96)
                        {
                            Size s = m_current.Size;
                            if (m_dpiX != 96)
                                s.Width = s.Width * m_dpiX / 96;
                            if (m_dpiY != 96)
                                s.Height = s.Height * m_dpiY / 96;
                            content.Size = s;
                        }

                        Color bg;
                        if (m_aero)
                        {
                            bg = SystemColors.Window;
                        }
                        else
                        {
                            bg = SystemColors.Control;
                            // Before Aero, the window passed in is the page, not the sheet, so the
                            // parent is used for the button messages and the caption.
                            m_hostWindow = NativeMethods.GetParent(m_hostWindow);
                            if (m_index == 0)
                                NativeMethods.SetWindowText(m_hostWindow, m_header.Caption);
                        }
                        content.BackColor = bg;
                        content.CreateControl();

                        Control container = new Control();
                        container.CreateControl();
                        IntPtr handle = container.Handle;
                        int windowLong = NativeMethods.GetWindowLong(handle, NativeMethods.WindowLongIndex.ExStyle);
                        // WS_EX_CONTROLPARENT lets Tab move focus into the child controls of the
                        // hosted content.
                        NativeMethods.SetWindowLong(handle, NativeMethods.WindowLongIndex.ExStyle, NativeMethods.MessageFlags.Window, new IntPtr(windowLong | WS_EX_CONTROLPARENT));
                        container.Controls.Add(content);
                        IntPtr disp = Marshal.GetIDispatchForObject(container);
                        // The container is handed to native code as an IDispatch. The local
                        // reference is released afterwards, because Host receives its own.
                        PropertySheetHelper.Host(h, disp);
                        Marshal.Release(disp);

                        return IntPtr.Zero;
                    }
            }
            return IntPtr.Zero;
        }
        #endregion
        #endregion

        int IPropertySheet.Pages
        {
            get
            {
                return m_header.PageCount;
            }
        }

        /// <summary>
        /// Adds a page to a wizard.
        /// </summary>
        /// <param name="Page">
        /// A handle to the <see cref="PropertyPage"/> object which defines the content of 
        /// the wizard page.
        /// </param>
        public void AddPage(PropertyPage Page)
        {
            // A null page is ignored, so the page count does not change.
            if (Page == null)
                return;
            Page.PropertySheet = this;
            if (m_standIn != null)
            {
                m_standIn.AddPage(Page);
                m_header.PageCount++;
                return;
            }
            NativeMethods.PropSheetPage[] newn = m_pageData;
            PropertyPage[] newcb = m_pages;
            int num = m_header.PageCount;
            // The arrays grow by one for each page. Index num stays in step between m_pageData and
            // m_pages, and the pages are reached by index in DialogProc.
            m_pageData = new NativeMethods.PropSheetPage[num + 1];
            m_pages = new PropertyPage[num + 1];
            if (num != 0)
            {
                Array.Copy(newn, m_pageData, num);
                Array.Copy(newcb, m_pages, num);
            }
            m_pageData[num].Size = Marshal.SizeOf(typeof(NativeMethods.PropSheetPage));
            m_pageData[num].Flags = NativeMethods.PageFlags.DlgIndirect | NativeMethods.PageFlags.UseHeaderTitle | NativeMethods.PageFlags.UseHeaderSubtitle;
            m_pageData[num].HeaderTitle = Marshal.StringToHGlobalUni(Page.HeaderTitle);
            m_pageData[num].HeaderSubtitle = Marshal.StringToHGlobalUni(Page.HeaderSubtitle);
            m_pageData[num].Template = BuildTemplate(Page);
            // Every page shares the one callback, and pages are told apart through m_index.
            m_pageData[num].DialogProc = Marshal.GetFunctionPointerForDelegate(m_callback);
            m_pages[num] = Page;
            m_header.PageCount++;
        }

        /// <summary>
        /// Initiates the display of the wizard and enables the user to interact with it.
        /// </summary>
        /// <param name="Owner">
        /// The control that owns the wizard.
        /// </param>
        /// <returns>A member of the <see cref="DialogResult"/> enumeration.</returns>
        public DialogResult Run(Control Owner)
        {
            if (m_standIn != null)
                return m_standIn.Run(Owner, m_header.Caption, m_icon, m_header.StartPage.ToInt32());
            m_header.Parent = Owner.Handle;

            // The page array is pinned because the native header stores its address during the
            // modal call.
            GCHandle h_0 = GCHandle.Alloc(m_pageData, GCHandleType.Pinned);
            m_header.Pages = Marshal.UnsafeAddrOfPinnedArrayElement(m_pageData, 0);
            // StartPage is never set in the code shown here, so it depends on how the header
            // struct starts out. It must be a valid index into m_pages.
            m_index = m_header.StartPage.ToInt32();
            m_current = m_pages[m_index];

            // A custom title icon is used only before Aero.
            if (m_icon != null && !m_aero)
            {
                m_header.Flags |= NativeMethods.PropSheetFlags.UseHIcon;
                m_header.Icon = m_icon.Handle;
            }

            // Invoke modal property sheet
            int res = NativeMethods.PropertySheet(ref m_header);
            // The handle is not freed on this path, because the exception leaves before Free is
            // called.
            if (res == -1)
            {
                string win32Err = Marshal.GetLastWin32Error().ToString();
                throw new Exception(string.Format(Resources.Win32Error, win32Err));
            }

            h_0.Free();

            // A nonzero result means the sheet was closed with Finish.
            if (res != 0)
                return DialogResult.OK;
            return DialogResult.Cancel;
        }
    }
}
