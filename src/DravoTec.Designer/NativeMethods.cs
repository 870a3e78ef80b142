using System;
using System.Collections.Generic;
using System.ComponentModel.Design;
using System.Drawing;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace DravoTec.Designer {
	/// <summary>
	/// Window calls of the designer's forms and wizard placement. Each goes to user32 where it
	/// exists; where it does not (Mono on X11), the same answer is taken from Windows Forms.
	/// </summary>
	internal static class NativeMethods {

		[DllImport("user32.dll", EntryPoint = "GetWindowDC")]
		static extern IntPtr User32GetWindowDC(IntPtr hWnd);

		[DllImport("user32.dll", EntryPoint = "ReleaseDC")]
		static extern int User32ReleaseDC(IntPtr hWnd, IntPtr hDC);

		[DllImport("user32.dll", EntryPoint = "GetActiveWindow")]
		static extern IntPtr User32GetActiveWindow();

		[DllImport("user32.dll", EntryPoint = "GetWindowRect")]
		[return: MarshalAs(UnmanagedType.Bool)]
		static extern bool User32GetWindowRect(IntPtr hWnd, ref WindowRect rect);

		static bool noUser32;
		static readonly Dictionary<IntPtr, Graphics> managedDCs = new Dictionary<IntPtr, Graphics>();

		/// <summary>
		/// Mixes the colour with white: alpha 255 keeps the colour, 0 gives white.
		/// </summary>
		internal static Color BlendColor(Color color, int alpha) {
			int r = (color.R * alpha + 255 * (255 - alpha)) / 255;
			int g = (color.G * alpha + 255 * (255 - alpha)) / 255;
			int b = (color.B * alpha + 255 * (255 - alpha)) / 255;
			return Color.FromArgb(r, g, b);
		}

		internal static IntPtr GetWindowDC(IntPtr hWnd) {
			if (!noUser32) {
				try {
					return User32GetWindowDC(hWnd);
				}
				catch (DllNotFoundException) { noUser32 = true; }
				catch (EntryPointNotFoundException) { noUser32 = true; }
			}
			Control control = Control.FromHandle(hWnd);
			if (control == null)
				return IntPtr.Zero;
			Graphics graphics = control.CreateGraphics();
			IntPtr hDC = graphics.GetHdc();
			lock (managedDCs)
				managedDCs[hDC] = graphics;
			return hDC;
		}

		internal static int ReleaseDC(IntPtr hWnd, IntPtr hDC) {
			Graphics graphics = null;
			lock (managedDCs) {
				if (managedDCs.TryGetValue(hDC, out graphics))
					managedDCs.Remove(hDC);
			}
			if (graphics != null) {
				graphics.ReleaseHdc(hDC);
				graphics.Dispose();
				return 1;
			}
			return User32ReleaseDC(hWnd, hDC);
		}

		internal static IntPtr GetActiveWindow() {
			if (!noUser32) {
				try {
					return User32GetActiveWindow();
				}
				catch (DllNotFoundException) { noUser32 = true; }
				catch (EntryPointNotFoundException) { noUser32 = true; }
			}
			Form form = Form.ActiveForm;
			return form != null ? form.Handle : IntPtr.Zero;
		}

		/// <summary>
		/// The window's bounds in screen coordinates.
		/// </summary>
		internal static bool GetWindowRect(IntPtr hWnd, ref WindowRect rect) {
			if (!noUser32) {
				try {
					return User32GetWindowRect(hWnd, ref rect);
				}
				catch (DllNotFoundException) { noUser32 = true; }
				catch (EntryPointNotFoundException) { noUser32 = true; }
			}
			Control control = Control.FromHandle(hWnd);
			if (control == null)
				return false;
			Rectangle bounds = control.Parent == null ? control.Bounds : control.Parent.RectangleToScreen(control.Bounds);
			rect.Left = bounds.Left;
			rect.Top = bounds.Top;
			rect.Right = bounds.Right;
			rect.Bottom = bounds.Bottom;
			return true;
		}

		/// <summary>
		/// Resolves a type chosen in a property editor (see AssemblyFilter.TryGetFullTypeByShortName).
		/// </summary>
		internal static Type GetType(string typeName, string assemblyName, ITypeResolutionService typeResolution, Assembly mainAssembly) {
			return AssemblyFilter.TryGetFullTypeByShortName(typeName, assemblyName, typeResolution, mainAssembly);
		}
	}
}
