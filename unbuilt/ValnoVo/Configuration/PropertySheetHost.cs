namespace ValnoVo.Configuration
{
	using System;
	using System.Collections;
	using System.Collections.Generic;
	using System.Runtime.InteropServices;
	using System.Drawing;
	using System.Windows.Forms;
	
	using ValnoVo.Data;

	/// <summary>
	/// Hosts managed pages in a native wizard: each page gets an in-memory dialog template, and one
	/// dialog procedure serves every page, dispatching on Index.
	/// </summary>
	internal class PropertySheetHost : IPropertySheet, IDisposable
	{
		private const int WM_NOTIFY = 0x004E;
		private const int WM_INITDIALOG = 0x0110;
		private const int PSM_SETCURSEL = 0x0465;
		private const int PSM_SETWIZBUTTONS = 0x0470;
		private const int PSM_SHOWWIZBUTTONS = 0x048A;
		private const int PSM_ENABLEWIZBUTTONS = 0x048B;
		private const int PSN_SETACTIVE = -200;
		private const int PSN_WIZBACK = -206;
		private const int PSN_WIZNEXT = -207;
		private const int PSN_WIZFINISH = -208;
		private const int PSN_QUERYINITIALFOCUS = -213;
		private const int WS_EX_CONTROLPARENT = 0x10000;

		// The P/Invoke structure for the wizard.
		private NativeMethods.PropertySheetHeader PropertySheetHeader;

		// The P/Invoke structure for the pages in the wizard.
		private NativeMethods.PropertyPageTemplate[] PropertySheets;

		// The managed pages of the wizard.
		private ValnoVo.Data.PropertyPage[] PropertyPages;

		// The index into the wizard pages array.
		private int Index;

		// The current page being managed by the shell. 
		private ValnoVo.Data.PropertyPage CurrentPage;

		// The P/Invoke delegate for the dialog procedure.
		NativeMethods.PropertySheetCallback Callback;

		// Keeps the dialog procedure delegate alive.
		GCHandle Retrieval;

		// Indices of the visited pages, popped when going back.
		Stack<int> Pop;

		// Point size, scaling, character set and face name of the dialog font.
		short Temp;
		double ScaleX;
		double ScaleY;
		byte FontSize;
		IntPtr FontR;

		// Handle of the wizard window.
		IntPtr hWnd;

		object ret;

		// True when the aero wizard style is available.
		readonly bool aero;

		// The buttons shown on the current page.
		PSWIZB buttons;

		Icon icon;

		// Screen resolution in dots per inch.
		int dpiX;
		int dpiY;

		public PropertySheetHost()
		{
			// The style chosen here decides page sizes, colours, which window gets button messages
			// and whether the icon is used, so it is fixed for the object's lifetime.
			this.aero = AppHelpers.IsVistaOrLater();

			this.PropertySheetHeader = new NativeMethods.PropertySheetHeader();
			this.PropertySheetHeader.dwSize = Marshal.SizeOf(this.PropertySheetHeader);

			this.PropertySheetHeader.dwFlags =
				NativeMethods.PropertySheetFlags.PSH_WIZARD |
				NativeMethods.PropertySheetFlags.PSH_PROPSHEETPAGE;
			if (this.aero)
				this.PropertySheetHeader.dwFlags |= NativeMethods.PropertySheetFlags.PSH_AEROWIZARD;
			else
				this.PropertySheetHeader.dwFlags |= NativeMethods.PropertySheetFlags.PSH_WIZARD97;

			// The delegate is kept in a field and in a GCHandle because native code calls it
			// through a raw function pointer; if it were collected, that callback would crash.
			this.Callback = new NativeMethods.PropertySheetCallback(this.WindowProc);
			this.Retrieval = GCHandle.Alloc(this.Callback);

			this.Pop = new Stack<int>();

			this.SetScaleFactor();
		}

		~PropertySheetHost()
		{
		}

		public void Dispose()
		{
			GC.SuppressFinalize(this);
		}

		/// <summary>
		/// Icon of the wizard window.
		/// </summary>
		public Icon GetIcon()
		{
			return this.icon;
		}

		public void SetIcon(Icon value)
		{
			this.icon = value;
		}

		/// <summary>
		/// Handle of the wizard window.
		/// </summary>
		public IntPtr GetWindowHandle()
		{
			return this.hWnd;
		}

		/// <summary>
		/// Title of the wizard.
		/// </summary>
		public string GetTitle()
		{
			return PropertySheetHeader.pszCaption;
		}

		public void SetTitle(string value)
		{
			PropertySheetHeader.pszCaption = value;
		}

		object IPropertySheet.ReturnValue
		{
			get { return this.ret; }
			set { this.ret = value; }
		}

		public void MoveToPage(int after)
		{
			// The result is discarded; only the call is made before the jump.
			CurrentPage.GetNext();
			Pop.Push(this.Index);
			this.Index += after;
			// Posted rather than sent, so the page change runs after the current message returns;
			// Index already points at the target page.
			NativeMethods.PostMessage(hWnd, PSM_SETCURSEL, new IntPtr(this.Index), IntPtr.Zero);
			return;
		}

		#region WinApi
		private static void SetDialogState(IntPtr hDlg, int value)
		{
			NativeMethods.SetWindowLong(hDlg, NativeMethods.WindowLongIndex.MsgResult, NativeMethods.WindowLongFlag.Dialog, new IntPtr(value));
		}

		private static void SetDialogState(IntPtr hDlg, IntPtr param)
		{
			NativeMethods.SetWindowLong(hDlg, NativeMethods.WindowLongIndex.MsgResult, NativeMethods.WindowLongFlag.Dialog, param);
		}

		/// <summary>
		/// Returns the width of the 52-letter alphabet in X and 8 divided by the font height in Y,
		/// and reports the point size through point. It also records the screen DPI, which later
		/// sizing relies on.
		/// </summary>
		private PointF FindTextPointSize(ref NativeMethods.LogFontInfo value, out short point)
		{
			IntPtr hdc = NativeMethods.GetDC(IntPtr.Zero);
			IntPtr handle = NativeMethods.CreateFontIndirect(ref value);
			IntPtr old = NativeMethods.SelectObject(hdc, handle);
			this.dpiX = NativeMethods.GetDeviceCaps(hdc, NativeMethods.DeviceCapIndex.LogPixelsX);
			this.dpiY = NativeMethods.GetDeviceCaps(hdc, NativeMethods.DeviceCapIndex.LogPixelsY);
			int logical = value.lfHeight;

			if (value.lfHeight >= 0)
			{
				point = (short)logical;
			}
			else
			{
				// A negative height is the character height in logical units.
				logical = -logical;
				// Example: a height of -16 at 120 dpi gives 16 * 72 / 120 = 9 points; integer
				// division truncates.
				point = (short)(logical * 72 / this.dpiY);
			}

			NativeMethods.TextSizeInfo z;
			NativeMethods.GetTextExtentPoint32(hdc, "ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz", 52, out z);
			float x = z.cx;
			// logical is never negative here, but a zero height would divide by zero, giving
			// Infinity.
			float y = 8f / logical;
			NativeMethods.SelectObject(hdc, old);
			NativeMethods.DeleteObject(handle);
			NativeMethods.ReleaseDC(IntPtr.Zero, hdc);
			return new PointF(x, y);
		}

		/// <summary>
		/// Compares the message font with Tahoma to set the scale of the pages.
		/// </summary>
		private void SetScaleFactor()
		{
			NativeMethods.NonClientMetrics metrics = new NativeMethods.NonClientMetrics();
			metrics.cbSize = Marshal.SizeOf(typeof(NativeMethods.NonClientMetrics));
			NativeMethods.SystemParametersInfo(NativeMethods.SystemParameterKind.GetNonClientMetrics, 0, ref metrics, 0);

			PointF Value = PointF.Empty;
			// The classic wizard measures Tahoma first so the message font can be compared against
			// it; the aero wizard skips the comparison.
			if (!this.aero)
			{
				string temp = metrics.lfMessageFont.lfFaceName;
				metrics.lfMessageFont.lfFaceName = "Tahoma";
				// The face name is restored afterwards so the second measurement uses the real
				// message font.
				Value = this.FindTextPointSize(ref metrics.lfMessageFont, out this.Temp);
				metrics.lfMessageFont.lfFaceName = temp;
			}

			PointF message = this.FindTextPointSize(ref metrics.lfMessageFont, out this.Temp);
			if (!this.aero)
			{
				// The ratio of alphabet widths sets the horizontal scale. Example: 364 / 312 is
				// about 1.17, halved past 1.0 to about 1.08. Height then becomes 1.15; a font
				// narrower than Tahoma leaves the width ratio as is and the height at 1.0.
				this.ScaleX = message.X / Value.X;
				this.ScaleY = 1.0;
				if (this.ScaleX > 1.0)
				{
					this.ScaleX = 1.0 + (this.ScaleX - 1.0) / 2;
					this.ScaleY = 1.15;
				}
			}

			// This unmanaged string is referenced by every page template and must stay allocated
			// while the sheet is shown.
			this.FontR = Marshal.StringToHGlobalUni("MS Shell Dlg");
			this.FontSize = metrics.lfMessageFont.lfCharSet;
			return;
		}

		private IntPtr CreatePropertySheet(ValnoVo.Data.PropertyPage page)
		{
			// 64 bytes hold the fixed header plus the font fields up to offset 38; the face name
			// is stored as a pointer, not inline text.
			IntPtr template = Marshal.AllocHGlobal(64);

			// version and signature of an extended dialog template
			Marshal.WriteInt16(template, 0, (short)1);
			Marshal.WriteInt16(template, 2, (short)-1);
			// help id
			Marshal.WriteInt32(template, 4, 0);
			// extended window style
			Marshal.WriteInt32(template, 8, 0);
			// dialog style (DS_SETFONT | DS_FIXEDSYS)
			Marshal.WriteInt32(template, 12, 0x48);
			// item count and position
			Marshal.WriteInt16(template, 16, (short)0);
			Marshal.WriteInt16(template, 18, (short)0);
			Marshal.WriteInt16(template, 20, (short)0);
			// size in dialog units
			if (!this.aero)
			{
				// Example: with ScaleX 1.08 the width is 335 * 1.08 = 361 dialog units, truncated
				// by the cast.
				Marshal.WriteInt16(template, 22, (short)(335d * this.ScaleX));
				Marshal.WriteInt16(template, 24, (short)(190d * this.ScaleY));
			}
			else if (this.dpiY != 96)
			{
				Marshal.WriteInt16(template, 22, (short)312);
				Marshal.WriteInt16(template, 24, (short)190);
			}
			else
			{
				Marshal.WriteInt16(template, 22, (short)285);
				Marshal.WriteInt16(template, 24, (short)172);
			}
			// menu, class and title
			Marshal.WriteInt16(template, 26, (short)0);
			Marshal.WriteInt16(template, 28, (short)0);
			Marshal.WriteInt16(template, 30, (short)0);
			// font point size, weight, italic and character set
			Marshal.WriteInt16(template, 32, this.Temp);
			Marshal.WriteInt16(template, 34, (short)400);
			Marshal.WriteByte(template, 36, (byte)0);
			Marshal.WriteByte(template, 37, this.FontSize);
			Marshal.WriteIntPtr(template, 38, this.FontR);

			return template;
		}

		/// <summary>
		/// Dialog procedure of the wizard pages.
		/// </summary>
		private IntPtr WindowProc(IntPtr hWnd, int uMsg, IntPtr wParam, IntPtr lParam)
		{
			switch (uMsg)
			{
				// WM_INITDIALOG arrives for the page at Index, so Index must already be updated by
				// the notifications below before a new page is created.
				case WM_INITDIALOG:
					CurrentPage = PropertyPages[this.Index];
					this.hWnd = hWnd;
					Control WizardPage = CurrentPage.BuildContent();

					// Page sizes are designed for 96 dpi. Example: 400 pixels wide at 120 dpi
					// becomes 400 * 120 / 96 = 500.
					if (this.dpiY != 96 || this.dpiX != 96)
					{
						Size Set = CurrentPage.Size;
						if (this.dpiX != 96)
							Set.Width = Set.Width * this.dpiX / 96;
						if (this.dpiY != 96)
							Set.Height = Set.Height * this.dpiY / 96;
						WizardPage.Size = Set;
					}

					Color back;
					if (this.aero)
					{
						back = SystemColors.Window;
					}
					else
					{
						back = SystemColors.Control;
						// In the classic wizard the dialog is a child page, so button and caption
						// messages must go to its parent sheet.
						this.hWnd = NativeMethods.GetParent(this.hWnd);
						if (this.Index == 0)
							NativeMethods.SetWindowText(this.hWnd, this.PropertySheetHeader.pszCaption);
					}

					WizardPage.BackColor = back;
					WizardPage.CreateControl();

					Control container = new Control();
					container.CreateControl();
					IntPtr temp = container.Handle;
					int exStyle = NativeMethods.GetWindowLong(temp, NativeMethods.WindowLongIndex.ExStyle);
					// WS_EX_CONTROLPARENT lets dialog keyboard navigation tab into the hosted
					// managed controls.
					NativeMethods.SetWindowLong(temp, NativeMethods.WindowLongIndex.ExStyle, NativeMethods.WindowLongFlag.Window, new IntPtr(exStyle | WS_EX_CONTROLPARENT));
					container.Controls.Add(WizardPage);

					IntPtr result = Marshal.GetIDispatchForObject(container);
					PropertySheetHelper.Host(hWnd, result);
					// Releases only this method's reference to the IDispatch pointer.
					Marshal.Release(result);
					return IntPtr.Zero;

				case WM_NOTIFY:
					NativeMethods.NotifyHeader header = (NativeMethods.NotifyHeader)Marshal.PtrToStructure(lParam, typeof(NativeMethods.NotifyHeader));
					switch (header.code)
					{
						case PSN_QUERYINITIALFOCUS:
							Control focus = CurrentPage.QueryFocus;
							if (focus == null)
								return IntPtr.Zero;
							SetDialogState(hWnd, focus.Handle);
							return new IntPtr(1);

						case PSN_WIZFINISH:
							// The wizard stays open when the page has a next page.
							if (CurrentPage.GetNext() != 0)
								return IntPtr.Zero;
							SetDialogState(hWnd, new IntPtr(1));
							return new IntPtr(1);

						case PSN_WIZNEXT:
							int next = CurrentPage.GetNext();
							if (next == 0)
							{
								// Returning -1 as the message result keeps the wizard on the
								// current page.
								SetDialogState(hWnd, -1);
								return new IntPtr(1);
							}
							// The index is pushed before moving so Back can return here even after
							// skipping pages.
							this.Pop.Push(this.Index);
							this.Index += next;
							this.CurrentPage = this.PropertyPages[this.Index];
							// A step of 1 is the sheet's own default; any other step names the
							// target page's template explicitly.
							if (next != 1)
								SetDialogState(hWnd, this.PropertySheets[this.Index].pResource);
							return new IntPtr(1);

						case PSN_WIZBACK:
							// Assumes at least one forward step was pushed; Back is disabled on
							// page 0 below.
							this.Index = this.Pop.Pop();
							this.CurrentPage = this.PropertyPages[this.Index];
							SetDialogState(hWnd, this.PropertySheets[this.Index].pResource);
							return new IntPtr(1);

						case PSN_SETACTIVE:
							PSWIZB enabled;
							CurrentPage.Buttons(out this.buttons, out enabled);
							if (this.Index == 0)
								enabled &= ~PSWIZB.Back;
							if (this.aero)
							{
								// The 15 in lParam is the mask of all four buttons, so buttons not
								// set in this.buttons are hidden.
								NativeMethods.PostMessage(hWnd, PSM_SHOWWIZBUTTONS, new IntPtr((int)this.buttons), new IntPtr(15));
								NativeMethods.PostMessage(hWnd, PSM_ENABLEWIZBUTTONS, new IntPtr((int)enabled), new IntPtr((int)this.buttons));
							}
							else
							{
								NativeMethods.PostMessage(header.hwndFrom, PSM_SETWIZBUTTONS, IntPtr.Zero, new IntPtr((int)this.buttons));
								this.EnableButton(enabled, true);
							}
							return IntPtr.Zero;
					}
					return IntPtr.Zero;

				default:
					return IntPtr.Zero;
			}
		}

		int IPropertySheet.Pages
		{
			get
			{
				// nPages grows only in AddPage, so it always equals the length of both arrays.
				return this.PropertySheetHeader.nPages;
			}
		}
		#endregion

		public void AddPage(ValnoVo.Data.PropertyPage page)
		{
			if (page == null)
			{
				return;
			}

			// Give the user the page.
			page.PropertySheet = this;

			// Copy the arrays.
			NativeMethods.PropertyPageTemplate[] Cache = PropertySheets;
			ValnoVo.Data.PropertyPage[] Shelf = this.PropertyPages;

			int Pages = this.PropertySheetHeader.nPages;

			// The arrays grow by one per page, copying the old entries. Each element stores
			// unmanaged pointers that remain allocated.
			this.PropertySheets = new NativeMethods.PropertyPageTemplate[Pages + 1];
			this.PropertyPages = new ValnoVo.Data.PropertyPage[Pages + 1];

			if (Pages != 0)
			{
				Array.Copy(Cache, this.PropertySheets, Pages);
				Array.Copy(Shelf, this.PropertyPages, Pages);
			}

			this.PropertySheets[Pages].dwSize = Marshal.SizeOf(typeof(NativeMethods.PropertyPageTemplate));
			this.PropertySheets[Pages].dwFlags =
				NativeMethods.PageFlags.PSP_DLGINDIRECT |
				NativeMethods.PageFlags.PSP_USEHEADERTITLE |
				NativeMethods.PageFlags.PSP_USEHEADERSUBTITLE;

			this.PropertySheets[Pages].pszHeaderTitle = Marshal.StringToHGlobalUni(page.HeaderTitle);
			this.PropertySheets[Pages].pszHeaderSubTitle = Marshal.StringToHGlobalUni(page.HeaderSubtitle);

			// Setup the graphical area of the page by passing the winapi a dialog template.
			this.PropertySheets[Pages].pResource = this.CreatePropertySheet(page);

			this.PropertySheets[Pages].pfnDlgProc = Marshal.GetFunctionPointerForDelegate(this.Callback);
			
			this.PropertyPages[Pages] = page;

			this.PropertySheetHeader.nPages++;
			return;
		}

		public DialogResult ShowSheet(Control topLevel)
		{
			this.PropertySheetHeader.hwndParent = topLevel.Handle;

			// The page array is pinned because native code reads it through ppsp until
			// PropertySheet returns.
			GCHandle PropertySheetDescription = GCHandle.Alloc(this.PropertySheets, GCHandleType.Pinned);
			this.PropertySheetHeader.ppsp = Marshal.UnsafeAddrOfPinnedArrayElement(this.PropertySheets, 0);
			this.Index = this.PropertySheetHeader.nStartPage.ToInt32();
			// Throws if nStartPage is outside the pages added; with no pages the array is null.
			this.CurrentPage = this.PropertyPages[this.Index];

			if (this.icon != null && !this.aero)
			{
				this.PropertySheetHeader.dwFlags |= NativeMethods.PropertySheetFlags.PSH_USEHICON;
				this.PropertySheetHeader.hIcon = this.icon.Handle;
			}

			// Blocks until the wizard closes. On -1 the exception leaves the pin in place.
			int result = NativeMethods.PropertySheet(ref this.PropertySheetHeader);
			if (result == -1)
			{
				int id = Marshal.GetLastWin32Error();
				throw new Exception(string.Format(Resources.Win32Error, id.ToString()));
			}
			PropertySheetDescription.Free();

			if (result == 0)
			{
				return DialogResult.Cancel;
			}
			return DialogResult.OK;
		}

		public void EnableButton(PSWIZB flags, bool enable)
		{
			if (this.aero)
			{
				NativeMethods.PostMessage(this.hWnd, PSM_ENABLEWIZBUTTONS, new IntPtr(enable ? (int)flags : 0), new IntPtr((int)flags));
				return;
			}

			// The classic wizard replaces the whole button state, so the Back state and the
			// current Finish state are rebuilt on every call.
			PSWIZB state = PSWIZB.Back;
			if (this.Index == 0)
				state &= ~PSWIZB.Back;

			if ((flags & PSWIZB.Next) != 0 && enable)
				state |= PSWIZB.Next;

			if ((flags & PSWIZB.Finish) != 0)
			{
				if (enable)
					state |= PSWIZB.Finish;
				else
					state |= PSWIZB.DisabledFinish;
			}
			else if ((this.buttons & PSWIZB.Finish) != 0)
			{
				state |= PSWIZB.DisabledFinish;
			}

			NativeMethods.PostMessage(this.hWnd, PSM_SETWIZBUTTONS, IntPtr.Zero, new IntPtr((int)state));
			return;
		}


		public void ShowButton(PSWIZB flags)
		{
			PSWIZB Cache = PSWIZB.Back;
			if (this.Index == 0)
				Cache &= ~PSWIZB.Back;

			if (this.aero)
			{
				Cache |= flags;
				NativeMethods.PostMessage(this.hWnd, PSM_SHOWWIZBUTTONS, new IntPtr((int)Cache), new IntPtr(15));
				return;
			}

			// Next takes precedence; Finish is shown only when Next is not requested.
			if ((flags & PSWIZB.Next) != 0)
				Cache |= PSWIZB.Next;
			else if ((flags & PSWIZB.Finish) != 0)
				Cache |= PSWIZB.Finish;

			NativeMethods.PostMessage(this.hWnd, PSM_SETWIZBUTTONS, IntPtr.Zero, new IntPtr((int)Cache));
			return;
		}
	}
}
