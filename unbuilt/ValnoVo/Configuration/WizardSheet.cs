using System;
using System.Drawing;
using System.Drawing.Text;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace ValnoVo.Configuration
{
    using ValnoVo.Data;
    using ps = ValnoVo.CertificateInterop;
    
	/// <summary>
	/// Simplified wrapper around unmanaged PropertySheets
	/// </summary>
	internal class WizardSheet : IPropertySheet, IDisposable
	{	

	    #region Members
		/// <summary>
		/// Header passed to the native sheet call; its page count (g) grows by one with each
		/// AddPage and sizes both page arrays.
		/// </summary>
		private ps.f m_pshead;
        /// <summary>
        /// Native page descriptors, kept index-aligned with m_ppages_class so a page index picks
        /// both the template and the managed page.
        /// </summary>
        private ps.v[] m_ppages;
        private PropertyPage[]      m_ppages_class;
		private int m_current_page;

        private PropertyPage        m_current_page_class;
        private ps.c m_callback;
        private GCHandle            m_callback_handle;
       	/// <summary>
       	/// Indexes of pages already visited, pushed on each forward move and popped on Back, so
       	/// Back returns to the real previous page even after a jump of more than one.
       	/// </summary>
       	private Stack<int>         m_current_pages;
		private Icon m_owner_icon;

		private short m_char_w;
		private double m_zoom_x_final, m_zoom_y_final;
        private byte m_charset;

        private IntPtr m_psfont;
        private IntPtr m_sheet_hwnd;
        private PSWIZB m_buttons;
        private Object m_result_value;
        private bool m_is_wizard;
        #endregion

        #region Constants
        private const int HeaderFlags = 0x28;
        private const int PageFlags = 0x3001;               // PSP_DLGINDIRECT | PSP_USEHEADERTITLE | PSP_USEHEADERSUBTITLE
        private const int DialogStyle = 0x48;               // DS_SETFONT | DS_FIXEDSYS
        private const int WS_EX_CONTROLPARENT = 0x10000;

        private const int PSM_SETCURSEL = 1125;
        private const int PSM_SETWIZBUTTONS = 1136;
        private const int PSM_SHOWWIZBUTTONS = 1162;
        private const int PSM_ENABLEWIZBUTTONS = 1163;

        private const int PSN_SETACTIVE = -200;
        private const int PSN_WIZBACK = -206;
        private const int PSN_WIZNEXT = -207;
        private const int PSN_WIZFINISH = -208;
        private const int PSN_QUERYINITIALFOCUS = -213;
        #endregion
        
		public Icon GetIcon()
		{
			return m_owner_icon;
		}

		public void SetIcon(Icon icon)
		{
			m_owner_icon = icon;
		}

		public IntPtr GetHwnd()
		{
			return m_sheet_hwnd;
		}

		public string GetTitle()
		{
			return m_pshead.ael;
		}

		public void SetTitle(string title)
		{
			m_pshead.ael = title;
		}


        #region Constructor/Destructor
        public WizardSheet()
		{
            m_is_wizard = ControlPainter.d();
            m_pshead = new ps.f();
			m_pshead.a = Marshal.SizeOf(m_pshead);
            m_pshead.b = (ps.j)HeaderFlags;
			if(m_is_wizard)
				m_pshead.b |= ps.j.y;
			else
				m_pshead.b |= ps.j.o;

            m_callback = new ps.c(this.psp_callback);
            // The native side holds only a function pointer to this delegate; without a handle
            // keeping it alive it could be collected while the sheet still calls it.
            m_callback_handle = GCHandle.Alloc(m_callback);    // this prevent GC from removing the Callback

            m_current_pages = new Stack<int>();
            Init();

		}

        ~WizardSheet()
        {
        }

        public void Dispose()
        {
            GC.SuppressFinalize(this);
        }
        #endregion

        
		/// <summary>
		/// Adds a PropertyPage to the Sheet
		/// </summary>
		/// <param name="page">Instance of the PropertyPage</param>
		public void AddPage(PropertyPage page)
		{
			if(page == null)
				return;

			page.PropertySheet = this;

			// resize array
			ps.v[] tmp_ps = this.m_ppages;
			PropertyPage[] tmp_ppg = this.m_ppages_class;
			// The arrays are rebuilt one slot larger on every add, so adding n pages copies O(n²)
			// entries in total; this is fine for a handful of pages.
			int old_num = this.m_pshead.g;

			this.m_ppages = new ps.v[old_num+1];
			this.m_ppages_class = new PropertyPage[old_num+1];

			if(old_num > 0)
			{
				Array.Copy(tmp_ps, this.m_ppages, old_num);
				Array.Copy(tmp_ppg, this.m_ppages_class, old_num);
			}

			this.m_ppages[old_num].a = Marshal.SizeOf(typeof(ps.v));			
			this.m_ppages[old_num].b = (ps.w)PageFlags;
			this.m_ppages[old_num].k = Marshal.StringToHGlobalUni(page.HeaderTitle);
			this.m_ppages[old_num].l = Marshal.StringToHGlobalUni(page.HeaderSubtitle);

            // Each page gets its own in-memory dialog template instead of a resource, so its size
            // can follow the DPI and zoom computed in Init.
            m_ppages[old_num].d = BuildResourceHandle(page);

            // Every page shares the one callback; the current page is told apart through
            // m_current_page, not through the window handle.
            m_ppages[old_num].g = Marshal.GetFunctionPointerForDelegate(m_callback);

			m_ppages_class[old_num] = page;

			this.m_pshead.g++;
		}
		

		/// <summary>
		/// Builds and shows the property sheet
		/// </summary>
		/// <param name="owner">Window that owns the sheet</param>
		/// <returns>DialogResult.OK if Finish clicked, else Cancel</returns>
		public DialogResult ShowSheet(Control owner)
		{		
			this.m_pshead.c = owner.Handle;

            // pin the memory while calling the DLL
            GCHandle handle = GCHandle.Alloc(m_ppages, GCHandleType.Pinned);
            m_pshead.i = Marshal.UnsafeAddrOfPinnedArrayElement(m_ppages, 0);

			m_current_page = m_pshead.h.ToInt32();
			// Assumes at least one page was added; with none this index is out of range.
			m_current_page_class = m_ppages_class[m_current_page];
			
			if(m_owner_icon != null && !m_is_wizard)
			{
				m_pshead.b |= ps.j.c;
				m_pshead.e = m_owner_icon.Handle;
			}

			int ret = ps.a(ref m_pshead);

			// -1 is the error result; any other non-zero result means the sheet was finished, and
			// 0 means it was cancelled.
			if(ret == -1)
			{
				String strerr = Marshal.GetLastWin32Error().ToString();
				throw new Exception(String.Format(Resources.Win32Error, strerr));
			}

            // free memory
            handle.Free();

            if (ret != 0)
                return DialogResult.OK;
            return DialogResult.Cancel;
		}


		/// <summary>
		/// Enables a Button on the Property Sheet
		/// </summary>
		/// <param name="buttons">The buttons to enable</param>
		/// <param name="enabled">True to enable</param>
		public void EnableButton(PSWIZB buttons, bool enabled)
		{
			//enable all buttons in this list (buttons can be logical ORed)
			if(m_is_wizard)
			{
				ps.PostMessage(m_sheet_hwnd, PSM_ENABLEWIZBUTTONS, new IntPtr(enabled ? (int)buttons : 0), new IntPtr((int)buttons));
			}
			else
			{
				IntPtr p = IntPtr.Zero; 
		
				// Bit 1 is the Back button; it starts set and is cleared only on the first page.
				int but = 1;
				if(m_current_page == 0)
					but &= (~1);		// disable back button on first page

				if((buttons & PSWIZB.NEXT) != 0)
					if(enabled)
						but |= (int)PSWIZB.NEXT;
				
				if((buttons & PSWIZB.FINISH) != 0)
				{
					if(enabled)
						but |= (int)PSWIZB.FINISH;
					else
						but |= (int)PSWIZB.DISABLEDFINISH;
				}
				else if((m_buttons & PSWIZB.FINISH) != 0)
				{
					but |= (int)PSWIZB.DISABLEDFINISH;
				}

				ps.PostMessage(m_sheet_hwnd, PSM_SETWIZBUTTONS, p, new IntPtr(but));
			}
		}


		/// <summary>
		/// Shows a button on the sheet
		/// </summary>
		/// <param name="buttons">The buttons to show</param>
		public void ShowButton(PSWIZB buttons)
		{
			int but = 1;
			if(m_current_page == 0)
				but &= (~1);		// disable back button on first page

			if(m_is_wizard)
			{
				but |= (int)buttons;
				// 15 is the mask of the four button bits, so every button outside the wanted set
				// is hidden.
				ps.PostMessage(m_sheet_hwnd, PSM_SHOWWIZBUTTONS, new IntPtr(but), new IntPtr(15));
			}
			else
			{
				if((buttons & PSWIZB.NEXT) != 0)
					but |= (int)PSWIZB.NEXT;
				else if((buttons & PSWIZB.FINISH) != 0)
					but |= (int)PSWIZB.FINISH;

				ps.PostMessage(m_sheet_hwnd, PSM_SETWIZBUTTONS, IntPtr.Zero, new IntPtr(but));
			}
		}


		int IPropertySheet.Pages
		{
			get		{ return m_pshead.g; }
		}

		Object IPropertySheet.ReturnValue
		{
			get		{ return this.m_result_value;	}
			set		{ m_result_value = value; }
		}

        public void MoveToPage(int mOVE)
        {
            // The page's GetNext is called to let it save its input; its return value is ignored
            // because the caller picks the offset.
            m_current_page_class.GetNext();

            m_current_pages.Push(m_current_page);
            m_current_page += mOVE;

            // Posted rather than sent, so the page change happens after the current message
            // handling ends.
            ps.PostMessage(this.m_sheet_hwnd, PSM_SETCURSEL, new IntPtr(m_current_page), IntPtr.Zero);
        }


		#region as_macro
		private static void SetMessageResult(IntPtr hwnd, int result)
		{
			// Writes the notification result into the dialog's window data, which is how the sheet
			// reads a page's answer.
			ps.a(hwnd, ps.p.a, ps.ad.a, new IntPtr(result)); 
		}

		private static void SetMessageResult(IntPtr hwnd, IntPtr result)
		{
			ps.a(hwnd, ps.p.a, ps.ad.a, result); 
		}
        #endregion
        
		/// <summary>
		/// Retrieves font inforamtion on current computer
		/// </summary>
		/// <returns>For proper zoom factors on different machines</returns>
		private PointF GetTextInformation(ref ps.z lf, out short FontSize)
		{
			// find out the the system independent font size
			IntPtr pDC = ps.GetDC(IntPtr.Zero);
			IntPtr hFont = ps.CreateFontIndirect(ref lf);
			IntPtr hFont_save = ps.SelectObject(pDC, hFont);
            
			m_screenXdpi = ps.GetDeviceCaps(pDC, ps.x.a);
			m_screenYdpi = ps.GetDeviceCaps(pDC, ps.x.b);

			int lfHeight = lf.a;
			if(lf.a < 0)
			{
				lfHeight = -lfHeight;
				// A negative height is in pixels, turned into points: for -11 at 96 dpi, 11*72/96
				// = 8 points (integer division).
				FontSize = (short)(lfHeight * 72 / m_screenYdpi);
			}
			else
				FontSize = (short) lfHeight;

			ps.o size;
			ps.GetTextExtentPoint32(pDC, "ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz", 52, out size);

			float hizw = (float)size.aei;
			// Unused by the callers in this file, which read only X; divides by zero if the font
			// height is 0.
			float hizr = (float)8 / lfHeight;

			ps.SelectObject(pDC, hFont_save);
			ps.DeleteObject(hFont);
			ps.ReleaseDC(IntPtr.Zero, pDC);

			return new PointF(hizw, hizr);
		}


		/// <summary> Initialize essential general data (fonts, ...) </summary>
		private void Init()
		{
			ps.m ncm = new ps.m();
			ncm.a = Marshal.SizeOf(typeof(ps.m));
			// Reads the system non-client metrics; the message-box font in ncm.o sets the point
			// size and charset for the pages.
			ps.SystemParametersInfo(ps.hm.a, 0, ref ncm, 0);

			PointF wizFont = new PointF();

            if (!m_is_wizard)
			{
				// for these forms we want to use the regular Tahoma font instead
				string face = ncm.o.n;
				// Measures the sample text in Tahoma with the same height, to compare it with the
				// system font below; the face is restored afterwards.
				ncm.o.n = "Tahoma";
				wizFont = GetTextInformation(ref ncm.o, out m_char_w);
				ncm.o.n = face;
			}

			// This final call overwrites m_char_w, so the point size written to the templates is
			// always that of the system font.
			PointF newFont = GetTextInformation(ref ncm.o, out m_char_w);
            
			if(!m_is_wizard)
			{
				// Ratio of the system font's text width to Tahoma's. A larger system font widens
				// the page by only half the surplus (1.2 gives 1.1) and makes it 15% taller.
				m_zoom_x_final = newFont.X / wizFont.X;
				m_zoom_y_final = 1;

				if(m_zoom_x_final > 1)
				{
					m_zoom_x_final = 1 + (m_zoom_x_final-1)/2;
					m_zoom_y_final = 1.15;
				}
			}

			m_psfont = Marshal.StringToHGlobalUni("MS Shell Dlg");
            m_charset = ncm.o.i;
        }


		private IntPtr BuildResourceHandle(PropertyPage inst)
		{
			// we build the template dynamically
            
			// allocate memory...
			IntPtr mem = Marshal.AllocHGlobal(64);
			Marshal.WriteInt16(mem, 0*2, (short)1);						// Set dialog version
			Marshal.WriteInt16(mem, 1*2, (short)-1);					// extended template signature

			Marshal.WriteInt32(mem, 2*2, (int)0);						// help id
            Marshal.WriteInt32(mem, 4 * 2, (int)0);						// extended style
            Marshal.WriteInt32(mem, 6 * 2, DialogStyle);				// style

			Marshal.WriteInt16(mem, 8*2, (short)0);						// no dlg items
			Marshal.WriteInt16(mem, 9*2, (short)0);						// x pos in DLU
			Marshal.WriteInt16(mem, 10*2, (short)0);					// y pos in DLU
            if (m_is_wizard)
            {
                if (m_screenYdpi == 96)
                {
                    Marshal.WriteInt16(mem, 11 * 2, (short)285);			// width of 285 for 96 dpi or...
                    Marshal.WriteInt16(mem, 12 * 2, (short)172);			// height of 172 for 96 dpi
                }
                else
                {
                    Marshal.WriteInt16(mem, 11 * 2, (short)312);			// width of 312 for other dpi
                    Marshal.WriteInt16(mem, 12 * 2, (short)190);			// height of 190 for other dpi
                }
            }
            else
            {
                // Sizes are in dialog units; 335 wide with a zoom of 1.1 gives 368, truncated by
                // the cast.
                Marshal.WriteInt16(mem, 11 * 2, (short)(335 * m_zoom_x_final));	// width of 335 * ZoomX
                Marshal.WriteInt16(mem, 12 * 2, (short)(190 * m_zoom_y_final));	// height of 190 * ZoomY
            }
			Marshal.WriteInt16(mem, 13*2, (short)0);					// no menu
			Marshal.WriteInt16(mem, 14*2, (short)0);					// default dialog class
			Marshal.WriteInt16(mem, 15*2, (short)0);					// no title

			Marshal.WriteInt16(mem, 16*2, m_char_w);					// point size
			Marshal.WriteInt16(mem, 17*2, (short)400);					// weight = 400 (normal)
			Marshal.WriteByte(mem, 18*2, (byte)0);						// not italic

            Marshal.WriteByte(mem, 18 * 2 + 1, m_charset);                    // set charset
			// A pointer to the face string, not the string inline; m_psfont must stay allocated
			// for as long as any page uses this template.
			Marshal.WriteIntPtr(mem, 19*2, m_psfont);					// set character face (in this case 'MS Shell Dlg')

			return mem;
		}
		#region Overides
        private int m_screenXdpi;
        private int m_screenYdpi;

        //	This message callback procedure will be called from the Wizard's Windows message handling procedure
        private IntPtr psp_callback(IntPtr hwnd, int message, IntPtr wParam, IntPtr lParam)
        {
            ps.l nmh;
            PSWIZB enabled;
            switch (message)
            {
                case 78:			// 78 equals WM_NOTIFY
                    nmh = (ps.l)Marshal.PtrToStructure(lParam, typeof(ps.l));
                    switch (nmh.c)
                    {
                        case PSN_SETACTIVE:
                            // The page states which buttons are visible and which enabled; Back is
                            // then forced off on the first page, since there is nothing to go back
                            // to.
                            m_current_page_class.Buttons(out m_buttons, out enabled);
                            if (m_current_page == 0)
                                enabled &= (~PSWIZB.BACK);

                            if (m_is_wizard)
                            {  // Enable / Disable Buttons
                                ps.PostMessage(hwnd, PSM_SHOWWIZBUTTONS, new IntPtr((int)m_buttons), new IntPtr(15));
                                ps.PostMessage(hwnd, PSM_ENABLEWIZBUTTONS, new IntPtr((int)enabled), new IntPtr((int)m_buttons));
                            }
                            else
                            {
                                ps.PostMessage(nmh.a, PSM_SETWIZBUTTONS, IntPtr.Zero, new IntPtr((int)m_buttons));
                                EnableButton(enabled, true);
                            }
                            break;

                        case PSN_WIZBACK:
                            m_current_page = m_current_pages.Pop();

                            m_current_page_class = m_ppages_class[m_current_page];
                            // Returning the earlier page's template handle makes the sheet jump to
                            // that page instead of its default one-step move back.
                            SetMessageResult(hwnd, m_ppages[m_current_page].d);

                            return new IntPtr(1);

                        case PSN_WIZNEXT:
                            int step = m_current_page_class.GetNext();
                            if (step == 0)
                            {
                                // -1 keeps the current page when GetNext rejects the move.
                                SetMessageResult(hwnd, -1);     // Prevent Page from changing
                                return new IntPtr(1);
                            }

                            m_current_pages.Push(m_current_page);
                            m_current_page += step;
                            m_current_page_class = m_ppages_class[m_current_page];

                            // With a step of 1 the sheet's own move to the next page is already
                            // right; larger steps must name the target template.
                            if (step != 1)
                                SetMessageResult(hwnd, m_ppages[m_current_page].d);

                            return new IntPtr(1);

                        case PSN_WIZFINISH:
                            // A non-zero GetNext lets Finish close the sheet; only 0 keeps it
                            // open.
                            if (m_current_page_class.GetNext() != 0)
                                break;

                            SetMessageResult(hwnd, new IntPtr(1));   // keep the sheet open
                            return new IntPtr(1);

                        case PSN_QUERYINITIALFOCUS:
                            Control focus = m_current_page_class.QueryFocus;
                            if (focus != null)
                            {
                                SetMessageResult(hwnd, focus.Handle);
                                return new IntPtr(1);
                            }
                            break;

                    }
                    break;

                case 272:			// WM_INITDIALOG
                    m_current_page_class = m_ppages_class[m_current_page];
                    m_sheet_hwnd = hwnd;

                    Control content = m_current_page_class.BuildContent();

                    // Page sizes are designed for 96 dpi, so at other settings they are scaled:
                    // 500 wide at 120 dpi becomes 625.
                    if (m_screenYdpi != 96 || m_screenXdpi != 96)	// size is fixed on windows (96dpi) so we scaled manually to create a page
                    {
                        Size size = m_current_page_class.Size;

                        if (this.m_screenXdpi != 96)
                            size.Width = size.Width * m_screenXdpi / 96;
                        if(this.m_screenYdpi != 96)
                            size.Height = size.Height * m_screenYdpi / 96;

                        content.Size = size;
                    }

                    Color back;
                    if (m_is_wizard)
                    {
                        back = SystemColors.Window;
                    }
                    else
                    {
                        back = SystemColors.Control;
                        // Outside wizard mode the callback's window is a page, so the sheet is its
                        // parent; the title is set once, on the first page.
                        m_sheet_hwnd = ps.GetParent(m_sheet_hwnd);
                        if (m_current_page == 0)
                            ps.SetWindowText(m_sheet_hwnd, m_pshead.ael);
                    }

                    content.BackColor = back;
                    content.CreateControl();

                    // A hidden host control; with WS_EX_CONTROLPARENT, Tab can move into the
                    // managed controls and back to the sheet's buttons.
                    Control owner = new Control();
                    owner.CreateControl();

                    IntPtr owner_h = owner.Handle;

                    // let the host window take part in dialog navigation
                    int style = ps.GetWindowLong(owner_h, ps.p.b);
                    ps.a(owner_h, ps.p.b, ps.ad.b, new IntPtr(style | WS_EX_CONTROLPARENT));

                    owner.Controls.Add(content);

                    IntPtr container = Marshal.GetIDispatchForObject(owner);

					PropertySheetHelper.Host(hwnd, container);

                    // Releases only this method's COM reference; Host is expected to take its own
                    // if it keeps the pointer.
                    Marshal.Release(container);
                    
                    return IntPtr.Zero;
            }
            return IntPtr.Zero;
        }
		#endregion
    }
}
