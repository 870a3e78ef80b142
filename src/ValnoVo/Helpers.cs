/*
 * Static helpers for a WinForms charting tool. They cover parsing point and size arguments that
 * may arrive wrapped in PSObject, OS and process-bitness checks cached on first use,
 * registry-backed settings, and saving and loading drawing values through an IPersistWrapper bag.
 * They also do per-pixel work on locked 32-bit ARGB bitmaps, show error and message dialogs (a
 * TaskDialog on Windows 6.0 and later, with a MessageBox fallback), and sign and verify saved
 * gadget XML with CAPICOM. The only shared state is the cached OS flags, which UpdateCache fills
 * the first time IsVistaOrLater, Is64Bit or IsRunningInWow64 is read. SignAndSaveXml and
 * VerifySignature work as a pair: the text hashed when verifying must match the text hashed when
 * signing.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Management.Automation;
using System.Management.Automation.Runspaces;
using System.Reflection;
using System.Text;
using Microsoft.Win32;
using System.Runtime.InteropServices;
using System.Xml;
using System.Diagnostics;
using System.Windows.Forms;
using System.Drawing.Imaging;
using ValnoVo.Data;
using CAPICOM;
using System.Security;

using Point = System.Drawing.Point;
using Size = System.Drawing.Size;
using Color = System.Drawing.Color;
using Rectangle = System.Drawing.Rectangle;
using ResourceManager = System.Resources.ResourceManager;
using StringReader = System.IO.StringReader;

namespace ValnoVo
{
	static class AppHelpers
	{
		internal const Anchor TopRightAnchor = Anchor.TopRight;
		internal const Anchor BottomLeftAnchor = Anchor.BottomLeft;

		internal static Icon GetMainIcon()
		{
			return Resources.MainIcon;
		}

		/// <summary>
		/// Accepts int, short, uint, ushort, float, double and decimal; long, ulong, byte, sbyte
		/// and char are not matched here.
		/// </summary>
		internal static bool IsIntegralType(Type x)
		{
			return x == typeof(int) || x == typeof(short) || x == typeof(uint) || x == typeof(ushort) ||
							x == typeof(float) || x == typeof(double) || x == typeof(decimal);
		}

		/// <summary>
		/// Widens IsIntegralType by long and ulong; byte, sbyte and char still return false.
		/// </summary>
		internal static bool IsNumericType(Type x)
		{
			return IsIntegralType(x) || x == typeof(long) || x == typeof(ulong);
		}

		/// <summary>
		/// GetWindowRect gives screen coordinates as left, top, right and bottom edges, which are
		/// turned into an origin plus a size, e.g. Left 10 and Right 110 give Width 100.
		/// </summary>
		internal static Rectangle GetWindowBounds(IntPtr hWnd)
		{
			NativeMethods.NativeRect r;
			NativeMethods.GetWindowRect(hWnd, out r);
			return new Rectangle(r.Left, r.Top, r.Right - r.Left, r.Bottom - r.Top);
		}

		/// <summary>
		/// Boxes the coordinates in X, Y order, the same shape ParsePoint accepts back as two
		/// arguments.
		/// </summary>
		internal static object[] PointToArray(Point p)
		{
			return new object[] { p.X, p.Y };
		}

		/// <summary>
		/// float.TryParse uses the current culture, so "1,2" only parses where a comma is the
		/// decimal separator. A trailing f or F, as in "2.5f", is stripped and the rest retried;
		/// anything else throws FormatException with the localized message.
		/// </summary>
		internal static float ParseFloat(string s)
		{
			float f;
			// "1.2", "1,2"
			if (float.TryParse(s, out f))
			{
				return f;
			}
			
			if (s.EndsWith("f") || s.EndsWith("F"))
			{
				string s2 = s.Substring(0, s.Length - 1);
				if (float.TryParse(s2, out f))
				{
					return f;
				}
			}
			
			throw new FormatException(string.Format(Resources.CannotConvertToNumber, s));
		}

		/// <summary>
		/// Takes either one argument (an int used for both coordinates, or text holding "x,y" or a
		/// single number) or two arguments x and y. Arguments past the second are ignored, and an
		/// empty array throws when args[0] is read. Each part goes through ConvertToInt, so
		/// non-numeric text throws.
		/// </summary>
		internal static Point ParsePoint(object[] args)
		{
			int x = -1;
			int y = -1;

			// specified 1 argument -> both x and y
			if (args.Length == 1)
			{
				// 300
				object oWidth = args[0];
				if (oWidth is int)
				{
					x = y = (int)oWidth;
				}
				// "300,100" or "300"
				else
				{
					string s = oWidth.ToString();
					// Split always yields at least one part, so text with no comma takes the
					// single-value branch, and "300,100,5" uses only its first two parts.
					string[] ss = s.Split(',');
					if (ss.Length >= 2)
					{
						x = ConvertToInt(ss[0]);
						y = ConvertToInt(ss[1]);
					}
					// (300)
					else if (ss.Length == 1)
					{
						x = y = ConvertToInt(ss[0]);
					}
				}
			}
			// specified 2 arguments -> x y 
			else
			{
				x = ConvertToInt(args[0]);
				y = ConvertToInt(args[1]);
			}
			return new Point(x, y);
		}

		internal static object[] SizeToArray(Size p)
		{
			return new object[] { p.Width, p.Height };
		}

		/// <summary>
		/// Works like ParsePoint but also understands named sizes. "Maximize" returns a screen's
		/// working area and writes that area's top-left corner into actualLocation. Names such as
		/// "Small" set predefinedSize and return Size.Empty, so callers must check predefinedSize
		/// rather than the returned size. Each ref parameter is written only on its own path.
		/// </summary>
		internal static Size ParseSize(object[] args, ref Point actualLocation, ref PredefinedSize predefinedSize)
		{
			int width = -1;
			int height = -1;

			// specified 1 argument -> both width and height
			if (args.Length == 1)
			{
				// 300
				object oWidth = args[0];
				if (oWidth is int)
				{
					width = height = (int)oWidth;
				}
				// (300)
				else
				{
					// "300,100", Maximize
					string s = oWidth.ToString();
					string[] ss = s.Split(',');
					// "300,300"
					if (ss.Length >= 2)
					{
						// "Maximize,1"
						string s1 = ss[0].ToString().ToLower();
						// The test is prefix-wise: s1 must be a leading part of "maximize", so
						// "max" matches but "maximized" does not.
						if ("maximize".StartsWith(s1))
						{
							// The second part picks a monitor by its position in
							// Screen.AllScreens; an index at or past the count falls back to the
							// primary screen, e.g. "Maximize,3" with two monitors uses the primary
							// one.
							int index = ConvertToInt(ss[1]);
							Rectangle r = index < Screen.AllScreens.Length ? Screen.AllScreens[index].WorkingArea : Screen.PrimaryScreen.WorkingArea;
							actualLocation = r.Location;
							return r.Size;
						}

						// "300,300"
						width = ConvertToInt(ss[0]);
						height = ConvertToInt(ss[1]);
					}
					// (300)
					else if (ss.Length == 1)
					{
						// "Maximize"
						string s1 = ss[0].ToString().ToLower();
						// Checked before the named sizes; none of "icon", "smaller", "small",
						// "medium", "large" or "larger" is a prefix of "maximize", so each still
						// reaches its own test.
						if ("maximize".StartsWith(s1))
						{
							Rectangle r = Screen.PrimaryScreen.WorkingArea;
							actualLocation = r.Location;
							return r.Size;
						}

						// "Icon"
						if (string.Compare(s1, "icon", true) == 0)
						{
							predefinedSize = PredefinedSize.Icon;
							return Size.Empty;
						}

						// "Smaller"
						if (string.Compare(s1, "smaller", true) == 0)
						{
							predefinedSize = PredefinedSize.Smaller;
							return Size.Empty;
						}

						// "Small"
						if (string.Compare(s1, "small", true) == 0)
						{
							predefinedSize = PredefinedSize.Small;
							return Size.Empty;
						}

						// "Medium"
						if (string.Compare(s1, "medium", true) == 0)
						{
							predefinedSize = PredefinedSize.Medium;
							return Size.Empty;
						}

						// "Large"
						if (string.Compare(s1, "large", true) == 0)
						{
							predefinedSize = PredefinedSize.Large;
							return Size.Empty;
						}

						// "Larger"
						if (string.Compare(s1, "larger", true) == 0)
						{
							predefinedSize = PredefinedSize.Larger;
							return Size.Empty;
						}

						// "300"
						width = height = Convert.ToInt32(s1);
					}
				}
			}
			// specified 2 arguments -> width height 
			else
			{
				// With two arguments the first may be "Maximize" (or a prefix of it) and the
				// second a screen index, the same rule as the "Maximize,1" text form; otherwise
				// both are converted to width and height.
				string s = args[0].ToString().ToLower();
				// "Maximize" 1
				if ("maximize".StartsWith(s))
				{
					int index = ConvertToInt(args[1]);
					Rectangle r = index < Screen.AllScreens.Length ? Screen.AllScreens[index].WorkingArea : Screen.PrimaryScreen.WorkingArea;
					actualLocation = r.Location;
					return r.Size;
				}

				width = ConvertToInt(args[0]);
				height = ConvertToInt(args[1]);
			}
			return new Size(width, height);
		}

		/// <summary>
		/// Unwraps a PSObject to its base value first so Convert.ToInt32 sees the underlying int,
		/// string or double. Text such as "300" parses and non-numeric text throws FormatException;
		/// doubles round to even, so 2.5 gives 2.
		/// </summary>
		internal static int ConvertToInt(object value)
		{
			PSObject p = value as PSObject;
			if (p != null) value = p.BaseObject;
			return Convert.ToInt32(value);
		}

		/// <summary>
		/// Fills all cached OS and process flags in one pass, and the accessors check
		/// cacheInitialized so the work runs once. As a side effect of the first query it also
		/// copies the UI font name into DataSettings.
		/// </summary>
		private static void UpdateCache()
		{
			OperatingSystem osInfo = Environment.OSVersion;
			// True for Windows NT major version 6 or above, e.g. 6.1 gives true and 5.1 gives
			// false.
			isVistaOrLater = osInfo.Platform == PlatformID.Win32NT && osInfo.Version.Major >= 6;
			cacheInitialized = true;

			// A pointer size of 8 means a 64-bit process, which is never WOW64, so the WOW64 probe
			// runs only for 32-bit processes.
			is64Bit = Marshal.SizeOf(typeof(IntPtr)) >= 8;
			if (!is64Bit)
			{
				// This is a 32-bit process.
				try
				{
					IntPtr hProcess = NativeMethods.GetCurrentProcess();
					int isWow64Process;
					// IsWow64Process returns nonzero on success. If it fails, or the call throws
					// and the exception is swallowed, isWow64 stays false.
					if (NativeMethods.IsWow64Process(hProcess, out isWow64Process) != 0)
					{
						isWow64 = (isWow64Process != 0);
					}
				}
				catch
				{
				}
			}
			DataSettings.FontName = Settings.FontUI;
		}

		/// <summary>
		/// Filled by UpdateCache and false until then, so these are read only through the accessors
		/// below.
		/// </summary>
		private static bool isVistaOrLater;
		private static bool cacheInitialized;
		private static bool is64Bit;
		private static bool isWow64;

		// Check if operating system is Microsoft Windows Vista or higher
		internal static bool IsVistaOrLater()
		{
			if (!cacheInitialized) UpdateCache();
			return isVistaOrLater;
		}

		// Check if process is 64-bit.
		internal static bool Is64Bit
		{
			get
			{
				if (!cacheInitialized) UpdateCache();
				return is64Bit;
			}
		}

		// Check if process is 32-bit on 64-bit OS.
		internal static bool IsRunningInWow64()
		{
			if (!cacheInitialized) UpdateCache();
			return isWow64;
		}

		internal static bool IsAeroEnabled()
		{
			// DWM composition does not exist before version 6, so the native call is made only on
			// later systems.
			if (!IsVistaOrLater()) return false;
			bool compositionEnabled;
			IntPtr hr = NativeMethods.DwmIsCompositionEnabled(out compositionEnabled);
			// An HRESULT of zero (S_OK) with composition on counts as enabled; any failure code
			// reads as disabled.
			return hr == IntPtr.Zero && compositionEnabled;
		}

		/// <summary>
		/// Margins are pixels measured in from each client edge; reading control.Handle creates the
		/// window handle if the control has none yet.
		/// </summary>
		internal static void ExtendGlassFrame(Control control, int left, int right, int top, int bottom)
		{
			NativeMethods.DwmMargins margins = new NativeMethods.DwmMargins();
			margins.left = left;
			margins.right = right;
			margins.top = top;
			margins.bottom = bottom;
				
			NativeMethods.DwmExtendFrameIntoClientArea(control.Handle, ref margins); 
		}

		/// <summary>
		/// Gets value of private or public or internal property.
		/// </summary>
		internal static object GetPropertyValue(object target, string propertyName)
		{
			// Finds instance properties only, public or not; static properties are not found, and
			// a missing name yields null rather than an exception.
			PropertyInfo p = target.GetType().GetProperty(propertyName,
				BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
			if (p == null) return null;
			return p.GetValue(target, null);
		}

		/// <summary>
		/// Get instance from type name by invoking default constructor.
		/// </summary>
		internal static object CreateInstanceByName(string fullName)
		{
			// throwOnError is true, so an unknown name throws instead of returning null. A type
			// without a public parameterless constructor makes GetConstructor return null, and the
			// Invoke call then throws.
			Type t = Type.GetType(fullName, true);
			return t.GetConstructor(Type.EmptyTypes).Invoke(null);
		}

		/// <summary>
		/// Any exception, such as from a locked file or denied access, is swallowed; File.Delete
		/// itself does nothing when the file does not exist.
		/// </summary>
		internal static void DeleteFileQuietly(string path)
		{
			try
			{
				File.Delete(path);
			}
			catch
			{ }
		}

		/// <summary>
		/// Create file from Stream and returns file path.
		/// </summary>
		internal static string SaveStreamToTempFile(Stream source)
		{
			// GetTempFileName already creates an empty file, which File.Create truncates and
			// reopens. The caller owns the returned file and the source stream, which is read from
			// its current position and left open.
			string tempFile = Path.GetTempFileName();
			FileStream destination = File.Create(tempFile);
			try
			{
				byte[] buffer = new byte[256];
				int size;
				// Copies in 256-byte chunks until Read returns 0; the final pass writes zero
				// bytes.
				do
				{
					size = source.Read(buffer, 0, buffer.Length);
					destination.Write(buffer, 0, size);
				}
				while (size > 0);
			}
			finally
			{
				destination.Close();
			}
			return tempFile;
		}

		/// <summary>
		/// Encodes as PNG whatever the image's original format, so transparency is kept; any
		/// failure returns null.
		/// </summary>
		internal static string ImageToBase64(Image value)
		{
			try
			{
				MemoryStream ms = new MemoryStream();
				value.Save(ms, ImageFormat.Png);

				ms.Position = 0;
				// GetBuffer can return more bytes than were written, so only the first Length
				// bytes are encoded.
				return Convert.ToBase64String(ms.GetBuffer(), 0, (int)ms.Length);
			}
			catch
			{
				return null;
			}
		}

		/// <summary>
		/// Null, empty or undecodable text all return null. The MemoryStream is not disposed
		/// because GDI+ needs the source stream for as long as the Image is used.
		/// </summary>
		internal static Image Base64ToImage(string value)
		{
			if (string.IsNullOrEmpty(value))
			{
				return null;
			}

			try
			{
				MemoryStream ms = new MemoryStream(Convert.FromBase64String(value));
				return Image.FromStream(ms);
			}
			catch
			{
				return null;
			}
		}

		/// <summary>
		/// When f is true the current value is handed to the bag; when f is false the values come
		/// back from the bag and are written into address. Width and Height go under key + ".Width"
		/// and key + ".Height" with default 0.
		/// </summary>
		internal static void SerializeSize(bool f, IPersistWrapper bag, string key, ref Size address)
		{
			int value1 = address.Width;
			int value2 = address.Height;
			bag.Serialize(key + ".Width", ref value1, 0);
			bag.Serialize(key + ".Height", ref value2, 0);
			if (!f) address = new Size(value1, value2);
		}

		/// <summary>
		/// Colors travel as invariant-culture text, such as "Red" for a named color, and are
		/// converted back the same way on load.
		/// </summary>
		internal static void SerializeColor(bool f, IPersistWrapper bag, string key, ref Color address)
		{
			System.Drawing.ColorConverter cc = new System.Drawing.ColorConverter();
			string s = f ? cc.ConvertToInvariantString(address) : null;
			bag.Serialize(key, ref s);
			if (!f) address = (Color)cc.ConvertFromInvariantString(s);
		}

		/// <summary>
		/// Stored as whole milliseconds, so fractions are dropped, e.g. 1.5 s becomes 1500 and 0.4
		/// ms becomes 0.
		/// </summary>
		internal static void SerializeTimeSpan(bool f, IPersistWrapper bag, string key, ref TimeSpan address, int defaultValue)
		{
			int d = (int)address.TotalMilliseconds;
			bag.Serialize(key, ref d, defaultValue);
			if (!f) address = TimeSpan.FromMilliseconds(d);
		}

		/// <summary>
		/// Same scheme as SerializeSize, with keys ".X" and ".Y" and default -1.
		/// </summary>
		internal static void SerializePoint(bool f, IPersistWrapper bag, string key, ref Point address)
		{
			int value1 = address.X;
			int value2 = address.Y;
			bag.Serialize(key + ".X", ref value1, -1);
			bag.Serialize(key + ".Y", ref value2, -1);
			if (!f) address = new Point(value1, value2);
		}

		/// <summary>
		/// Returns bits 16 to 31 as a non-negative int, e.g. 0x00030002 gives 3 and 0xFFFF0000
		/// gives 65535. The 64-bit branch uses ToInt64 because IntPtr.ToInt32 throws there for
		/// values outside int range, and its mask keeps only the low 32 bits.
		/// </summary>
		internal static int GetHighWord(IntPtr i)
		{
			int result = 0;

			if (Is64Bit)
			{
				unchecked
				{
					UInt64 v = (UInt64)i.ToInt64();
					UInt64 mask = (UInt64)0xFFFF0000;

					result = (int)((v & mask) >> 16);
				}
			}
			else
			{
				unchecked
				{
					UInt32 v = (UInt32)i.ToInt32();
					UInt32 mask = (UInt32)0xFFFF0000;

					result = (int)((v & mask) >> 16);
				}
			}

			return result;
		}

		/// <summary>
		/// Null, empty or non-existent paths fall back to the user's Documents folder
		/// (SpecialFolder.Personal).
		/// </summary>
		internal static string GetExistingFolderOrDefault(string path)
		{
			if (string.IsNullOrEmpty(path) || !Directory.Exists(path))
				path = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
			return path;
		}

		internal static string ReadSettingValue(string valueName, string defaultValue)
		{
			return ReadMachineSetting(Settings.RegistryKeyName, valueName, defaultValue);
		}

		/// <summary>
		/// Reads from HKEY_LOCAL_MACHINE. A missing key, a missing value or a non-string value (the
		/// cast throws and is caught) all yield defaultValue, and the key is closed in every case.
		/// </summary>
		internal static string ReadMachineSetting(string subKeyName, string valueName, string defaultValue)
		{
			string value;
			RegistryKey key = Registry.LocalMachine.OpenSubKey(subKeyName);
			if (key != null)
			{
				try
				{
					value = (string)key.GetValue(valueName);
					if (value != null) return value;
				}
				catch { }
				finally { key.Close(); }
			}

			return defaultValue;
		}

		/// <summary>
		/// Same fallback rules as ReadMachineSetting, but on a key the caller opened and still
		/// owns; it is not closed here.
		/// </summary>
		internal static string ReadValueOrDefault(RegistryKey key, string valueName, string defaultValue)
		{
			if (key == null) return defaultValue;

			try
			{
				string value = (string)key.GetValue(valueName);
				if (value != null) return value;
			}
			catch
			{ }
			return defaultValue;
		}

		/// <summary>
		/// Reads under HKEY_CURRENT_USER at the application key, or at a child of it when subKey is
		/// given, e.g. subKey "Recent" reads the Recent key below it.
		/// </summary>
		internal static string ReadUserSetting(string name, string defaultValue, string subKey)
		{
			string keyName = Settings.RegistryKeyName;
			if (subKey != null) keyName += @"\" + subKey;
			
			RegistryKey key = Registry.CurrentUser.OpenSubKey(keyName);
			string result = AppHelpers.ReadValueOrDefault(key, name, defaultValue);
			if (key != null) key.Close();
			return result;
		}

		/// <summary>
		/// Passes a null subKey, so the value is read directly under the application key.
		/// </summary>
		internal static string ReadUserSettingOrNull(string name, string defaultValue)
		{
			return ReadUserSetting(name, defaultValue, null);
		}

		/// <summary>
		/// Skips a null key silently; otherwise SetValue stores the text as a registry string
		/// value.
		/// </summary>
		internal static void WriteValue(RegistryKey key, string name, string value)
		{
			if (key == null) return;

			key.SetValue(name, value);
		}

		/// <summary>
		/// CreateSubKey opens the key, or creates the whole path when it is missing. The key is
		/// closed even if the write throws, and the exception still reaches the caller.
		/// </summary>
		internal static void WriteUserSetting(string name, string value, string subKey)
		{
			string keyName = Settings.RegistryKeyName;
			if (subKey != null) keyName += @"\" + subKey;

			RegistryKey key = null;
			try
			{
				key = Registry.CurrentUser.CreateSubKey(keyName);

				AppHelpers.WriteValue(key, name, value);
			}
			finally
			{
				if (key != null)
				{
					key.Close();
				}
			}
		}

		internal static void WriteUserSettingOrNull(string name, string value)
		{
			WriteUserSetting(name, value, null);
		}

		/// <summary>
		/// Compares image against onTop pixel by pixel, skipping pixels that are transparent or
		/// nearly black in image. Pixels equal in both get the opaqueColor bytes in the thumbnail.
		/// Every other pixel is zeroed in the thumbnail, recolored in place in image as translucent
		/// gray, and has its coordinate appended to buffer in row-major order. All rows are
		/// addressed with image's stride and width, so onTop and thumbnail must be at least as
		/// large.
		/// </summary>
		internal static void CompareBitmaps(ColoredImage image, Bitmap thumbnail, List<Point> buffer, Cookie mask, ColoredImage onTop)
		{
			// Cleared first, so afterwards buffer holds only the points changed by this call,
			// ready for ClearPixelsAt.
			if (buffer != null) buffer.Clear();

			Bitmap bitmapControl = image.GetImage();
			Bitmap bitmapOnTop = onTop.GetImage();
			BitmapData dataControl = bitmapControl.LockBits(
				new Rectangle(0, 0, bitmapControl.Width, bitmapControl.Height),
				ImageLockMode.ReadWrite,
				PixelFormat.Format32bppArgb);
			BitmapData dataOnTop = bitmapOnTop.LockBits(
				new Rectangle(0, 0, bitmapOnTop.Width, bitmapOnTop.Height),
				ImageLockMode.ReadWrite,
				PixelFormat.Format32bppArgb);
			BitmapData dataThumbnail = null;
			if (thumbnail != null)
			{
				dataThumbnail = thumbnail.LockBits(
					new Rectangle(0, 0, thumbnail.Width, thumbnail.Height),
					ImageLockMode.ReadWrite,
					PixelFormat.Format32bppArgb);
			}
			
			try
			{
				IntPtr ptrControlY;
				IntPtr ptrOnTopY;
				IntPtr ptrThumbnailY = IntPtr.Zero;
				// Format32bppArgb stores 4 bytes per pixel as B, G, R, A in memory, which is why
				// index i + 3 is alpha and index i is blue below.
				int stride = Math.Abs(dataControl.Stride);
				byte[] arrayControl = new byte[stride];
				byte[] arrayOnTop = new byte[stride];
				byte[] opaqueColor = new byte[4] { 128, 0, 0, 255 };
				byte[] inactiveColor = new byte[4];

				for (int y = 0; y < bitmapControl.Height; y++)
				{
					// Each row is copied out whole into a managed array; only changed pixels are
					// written back, 4 bytes at a time.
					ptrControlY = new IntPtr(dataControl.Scan0.ToInt64() + y * stride);
					Marshal.Copy(ptrControlY, arrayControl, 0, stride);

					ptrOnTopY = new IntPtr(dataOnTop.Scan0.ToInt64() + y * stride);
					Marshal.Copy(ptrOnTopY, arrayOnTop, 0, stride);

					if (dataThumbnail != null)
					{
						ptrThumbnailY = new IntPtr(dataThumbnail.Scan0.ToInt64() + y * stride);
					}
					int i = 0;
					for (int x = 0; x < bitmapControl.Width; x++, i += 4)
					{
						// Skip if current pixel is transparent or nearly black.
						byte a1 = arrayControl[i + 3];
						byte r1 = arrayControl[i + 2];
						byte g1 = arrayControl[i + 1];
						byte b1 = arrayControl[i];

						if (a1 == 0) continue;
						if (r1 < 8 && g1 < 8 && b1 < 8) continue;

						byte a0 = arrayOnTop[i + 3];
						byte r0 = arrayOnTop[i + 2];
						byte b0 = arrayOnTop[i];
						byte g0 = arrayOnTop[i + 1];

						bool match = a0 == a1 && r0 == r1 && b0 == b1 && g0 == g1;
						if (match)
						{
							if (dataThumbnail != null)
								Marshal.Copy(opaqueColor, 0, new IntPtr(ptrThumbnailY.ToInt64() + x * 4), 4);
							continue;
						}

						if (dataThumbnail != null)
							Marshal.Copy(inactiveColor, 0, new IntPtr(ptrThumbnailY.ToInt64() + x * 4), 4);

						// Derives a translucent gray from the original color. With r1 200 and g1
						// 100, a1 becomes 255 + 100 - 200 = 155 and h becomes 255 * 100 / 155 =
						// 164. Alpha is then capped at 192 (staying 155) and h is clamped to
						// 96..128 (becoming 128).
						a1 = (byte)(255 + g1 - r1);
						byte h = (byte)(255.0 * g1 / a1);
						a1 = Math.Min(a1, (byte)192);
						h = Math.Min(Math.Max(h, (byte)96), (byte)128);
						arrayControl[i + 3] = a1;
						arrayControl[i + 2] = h; // R
						arrayControl[i + 1] = h; // G
						arrayControl[i] = h; // B

						Marshal.Copy(arrayControl, i, new IntPtr(ptrControlY.ToInt64() + x * 4), 4);

						if (buffer != null)
						{
							buffer.Add(new Point(x, y));
						}
					}
				}
			}
			finally // Unlock bitmaps.
			{
				// Unlocks every locked bitmap even if copying throws.
				bitmapControl.UnlockBits(dataControl);
				bitmapOnTop.UnlockBits(dataOnTop);
				if (thumbnail != null)
				{
					thumbnail.UnlockBits(dataThumbnail);
				}
			}
		}

		/// <summary>
		/// Replace the color of every fully opaque pixel with specified color.
		/// </summary>
		internal static void TintOpaquePixels(Bitmap value, Color color)
		{
			// Lock source bitmap into system memory
			const PixelFormat pixelFormat = PixelFormat.Format32bppArgb;
			// Pixels with alpha below 255 are left untouched, and opaque pixels keep their alpha,
			// so antialiased edges keep their original color.
			BitmapData data = value.LockBits(
				new Rectangle(0, 0, value.Width, value.Height),
				ImageLockMode.ReadWrite, pixelFormat);

			try
			{
				IntPtr ptrY;
				// Get scan line width.
				int stride = Math.Abs(data.Stride);
				byte[] array = new byte[stride];
				byte r = color.R;
				byte g = color.G;
				byte b = color.B;
				for (int y = 0; y < value.Height; y++)
				{
					// Go to next line
					ptrY = new IntPtr(data.Scan0.ToInt64() + y * stride);
					// Get line data.
					Marshal.Copy(ptrY, array, 0, stride);

					int i = 0;
					for (int x = 0; x < value.Width; x++, i += 4)
					{
						byte a = array[i + 3];
						if (a != 255) continue;

						array[i + 2] = r;
						array[i + 1] = g;
						array[i] = b;

						// Copy opaque color.
						Marshal.Copy(array, i, new IntPtr(ptrY.ToInt64() + x * 4), 4);
					}
				}
			}
			finally // Unlock bitmap.
			{
				value.UnlockBits(data);
			}
		}

		/// <summary>
		/// Make the listed pixels fully transparent.
		/// </summary>
		internal static void ClearPixelsAt(Bitmap value, List<Point> buffer)
		{
			// Points need not be sorted, but the row pointer is recomputed only when Y changes, so
			// the row-major order from CompareBitmaps is cheapest. Each point must lie inside the
			// bitmap because the write goes straight to the locked memory.
			if (buffer == null) return;

			// Lock source bitmap into system memory
			const PixelFormat pixelFormat = PixelFormat.Format32bppArgb;
			BitmapData data = value.LockBits(
				new Rectangle(0, 0, value.Width, value.Height),
				ImageLockMode.ReadWrite, pixelFormat);

			try
			{
				IntPtr ptrX = data.Scan0;
				int stride = Math.Abs(data.Stride);
				int y_ = -1;
				byte[] transparent = new byte[4] { 0, 0, 0, 0 };
				foreach (Point point in buffer)
				{
					if (point.Y != y_)
					{
						y_ = point.Y;
						ptrX = new IntPtr(data.Scan0.ToInt64() + y_ * stride);
					}

					Marshal.Copy(transparent, 0, new IntPtr(ptrX.ToInt64() + point.X * 4), 4);
				}
			}
			finally // Unlock bitmap.
			{
				value.UnlockBits(data);
			}
		}

		/// <summary>
		/// Repeats image left to right on row y, starting at x and clipping the last tile at x +
		/// width; note y comes before x in the parameters. Example: with x 0, width 250 and a
		/// 100-pixel image, full tiles go at 0 and 100, a 50-pixel slice at 200, and the loop stops
		/// at x 300. The do-while makes at least one draw call even when width is 0.
		/// </summary>
		internal static void DrawTiledImage(Graphics graphics, Image image, int y, int x, int width)
		{
			int maxRight = x + width;
			int imageWidth = image.Width;

			// Draw BackgroundImage unscaled
			do
			{
				// If it can't be drawn entirely at the target position, partial drawing is performed.
				if (x + imageWidth > maxRight)
				{
					graphics.DrawImage(image,
						new Rectangle(x, y, maxRight - x, image.Height), // It fits the size of target position.
						new Rectangle(0, 0, maxRight - x, image.Height), // From left side of image until fit to target position.
						GraphicsUnit.Pixel);
				}
				else
				{
					// Unscaled copy to the target position.
					graphics.DrawImageUnscaled(image, x, y);
				}

				// continue until filled to the right of the target position.
				x += imageWidth;
			} while (x <= maxRight);
		}

		/// <summary>
		/// Prefers the file version from the assembly's file. If reading it is denied, or the
		/// assembly has no file location, the version from the AssemblyName metadata is used
		/// instead.
		/// </summary>
		internal static Version GetAssemblyVersion(Assembly assembly)
		{
			Version f;
			try
			{
				f = GetVersionFromFile(assembly);
			}
			catch (System.Security.SecurityException)
			{
				f = null;
			}

			// If there is no file or if it is not accessible, use stored version in assembly metadata.
			if (f == null)
			{
				f = assembly.GetName().Version;
			}
			return f;
		}

		private static Version GetVersionFromFile(Assembly assembly)
		{
			if (!string.IsNullOrEmpty(assembly.Location))
			{
				FileVersionInfo info = FileVersionInfo.GetVersionInfo(assembly.Location);
				return new Version(info.FileMajorPart, info.FileMinorPart, info.FileBuildPart, info.FilePrivatePart); ;
			}

			return null;
		}

		/// <summary>
		/// Reports ex in turn as two Application event log entries (message, then stack trace),
		/// then as a TaskDialog on version 6 and later, or as a plain MessageBox if that dialog is
		/// unavailable or throws. Exceptions raised through reflection are unwrapped one level so
		/// the inner cause is shown.
		/// </summary>
		internal static void ShowError(ChartForm owner, IWin32Window window, Exception ex, string caption)
		{
			if (ex is TargetInvocationException && ex.InnerException != null)
				ex = ex.InnerException;

			string displayName = ChartForm.DescribeChart(owner);
			if (window == null)
				window = owner;

			// Save detail exception to Windows Event Log.
			try
			{
				string eventLogName = "ValnoVo";
				// Creating an event source can need administrative rights; any failure while
				// logging is swallowed so the user still sees the message.
				if (!EventLog.SourceExists(eventLogName))
					EventLog.CreateEventSource(eventLogName, "Application");

				EventLog eventLog = new EventLog();
				eventLog.Source = eventLogName;

				// You can use the Event Viewer to view error details.
				eventLog.WriteEntry(ex.Message);
				eventLog.WriteEntry(ex.StackTrace);
				eventLog.Close();
			}
			catch
			{ }

			if (IsVistaOrLater())
			{
				try
				{
					// The chart's description becomes the window title and caption the main
					// instruction; ex.Message goes into the collapsible details area because of
					// ExpandDetails.
					AppHelpers.ShowTaskMessage(
						window,
						displayName,
						caption,
						ex.Message,
						null,
						null,
						MessageBoxButtons.OK,
						MessageBoxIcon.Error,
						null,
						DialogOptions.ExpandDetails);

					return;
				}
				catch { }
			}

			MessageBox.Show(window, ex.Message, displayName);
		}

		internal static void ShowViewer(IWin32Window window)
		{
			try
			{
				ViewerForm form = new ViewerForm();
				form.ShowDialog(window);
			}
			catch
			{
				MessageBox.Show(Resources.Viewer_Message, "ValnoVo");
			}
		}

		/// <summary>
		/// Shortcut to ShowTaskMessage with no custom icon and no options; defaultButton is the
		/// MessageBoxIcon that selects the main icon.
		/// </summary>
		internal static DialogResult ShowMessage(
			IWin32Window owner,
			string caption,
			string mainInstruction,
			string content,
			string buttonYes,
			string buttonNo,
			MessageBoxButtons buttons,
			MessageBoxIcon defaultButton)
		{
			return ShowTaskMessage(owner, caption, mainInstruction,
				content, buttonYes, buttonNo, buttons, defaultButton,
				null, 0);
		}

		/// <summary>
		/// Builds a TaskDialog and maps its result to DialogResult: custom button ids 6 and 7 (the
		/// Win32 IDYES and IDNO values) give Yes and No, and any other result gives Cancel. Only
		/// YesNoCancel adds a common Cancel button; no other buttons value adds one here.
		/// </summary>
		internal static DialogResult ShowTaskMessage(
			IWin32Window owner,
			string caption,
			string mainInstruction,
			string content,
			string buttonYes,
			string buttonNo,
			MessageBoxButtons buttons,
			MessageBoxIcon defaultButton,
			Icon mainIcon,
			DialogOptions options)
		{
			using (TaskDialog dialog = new TaskDialog())
			{
				dialog.Title = caption;
				dialog.MainInstruction = mainInstruction;
				// ExpandDetails moves content into the expandable area; otherwise it is shown as
				// the dialog body.
				if ((options & DialogOptions.ExpandDetails) != 0)
				{
					dialog.ExpandedInformation = content;
				}
				else
				{
					dialog.Content = content;
				}
				if (buttons == MessageBoxButtons.YesNoCancel)
				{
					dialog.Buttons = TaskDialogButtons.Cancel;
				}
				if (buttonYes != null)
				{
					// A null label adds no custom button.
					dialog.CustomButtons.Add(new TaskDialogButton(buttonYes, 6));
				}
				if (buttonNo != null)
				{
					dialog.CustomButtons.Add(new TaskDialogButton(buttonNo, 7));
				}
				if (mainIcon != null)
				{
					dialog.CustomMainIcon = mainIcon;
					dialog.MainIcon = TaskDialogIcon.CustomMainIconSet;
				}
				else
				{
					// Question is shown with the Information icon. Asterisk, Hand and Exclamation
					// share enum values with Information, Error and Warning, so they map the same
					// way.
					switch (defaultButton)
					{
						case MessageBoxIcon.Information:
							dialog.MainIcon = TaskDialogIcon.Information;
							break;
						case MessageBoxIcon.Warning:
							dialog.MainIcon = TaskDialogIcon.Warning;
							break;
						case MessageBoxIcon.Error:
							dialog.MainIcon = TaskDialogIcon.Error;
							break;
						case MessageBoxIcon.Question:
							dialog.MainIcon = TaskDialogIcon.Information;
							break;
						default:
							dialog.MainIcon = TaskDialogIcon.None;
							break;
					}
				}

				int x = dialog.ShowDialog(owner);
				if (x == 6) return DialogResult.Yes;
				if (x == 7) return DialogResult.No;
			}
			return DialogResult.Cancel;
		}

		/// <summary>
		/// MessageBox path: the text comes from the resource key + "XP" or, when that is missing,
		/// from key + "VistaInstruction", formatted with args.
		/// </summary>
		private static DialogResult ShowCompatibleMessageBox(
			ChartForm owner,
			IWin32Window window,
			string key,
			MessageBoxButtons buttons,
			MessageBoxIcon icon,
			Icon mainIcon,
			params object[] args)
		{
			ResourceManager resources = Resources.ResourceManager;
			string displayName = ChartForm.DescribeChart(owner);
			if (window == null)
				window = owner;
			string pattern = resources.GetString(key + "XP");
			if (pattern == null)
			{
				pattern = resources.GetString(key + "VistaInstruction");
			}
			string message = string.Format(pattern, args);
			return MessageBox.Show(window, message, displayName, buttons, icon);
		}

		/// <summary>
		/// Looks up key + "VistaInstruction", key + "VistaContent", key + "ButtonYes" and key +
		/// "ButtonNo". Missing button resources come back null and add no button. A missing
		/// instruction or content makes string.Format throw, which ShowLocalizedMessage catches.
		/// </summary>
		private static DialogResult ShowTaskDialogInternalMessageBox(
			ChartForm owner,
			IWin32Window window,
			string key,
			MessageBoxButtons buttons,
			MessageBoxIcon icon,
			Icon mainIcon,
			params object[] args)
		{
			ResourceManager resources = Resources.ResourceManager;
			string displayName = ChartForm.DescribeChart(owner);
			if (window == null)
				window = owner;

			string instruction = string.Format(resources.GetString(key + "VistaInstruction"), args);
			string content = string.Format(resources.GetString(key + "VistaContent"), args);

			string buttonYes = resources.GetString(key + "ButtonYes");
			string buttonNo = resources.GetString(key + "ButtonNo");

			return ShowTaskMessage(window, displayName, instruction, content,
				buttonYes, buttonNo, buttons, icon,
				mainIcon, 0);
		}

		/// <summary>
		/// Tries the TaskDialog form on version 6 and later, and falls back to the MessageBox form
		/// on older systems or whenever the dialog path throws.
		/// </summary>
		internal static DialogResult ShowLocalizedMessage(
			ChartForm owner,
			IWin32Window window,
			string key,
			MessageBoxButtons buttons,
			MessageBoxIcon icon,
			Icon mainIcon,
			params object[] args)
		{
			if (IsVistaOrLater())
			{
				try
				{
					return ShowTaskDialogInternalMessageBox(owner, window, key, buttons, icon, mainIcon, args);
				}
				catch { }
			}
			return ShowCompatibleMessageBox(owner, window, key, buttons, icon, mainIcon, args);
		}

		/// <summary>
		/// Returns the trimmed text that follows "key=" up to the next ';', or an empty string.
		/// </summary>
		internal static string GetFieldValue(string full, string key)
		{
			// Matching is by plain IndexOf, so the first occurrence anywhere wins. With full
			// "Server=a; Port=80", key "Port" gives "80", but key "ort" would also match inside
			// "Port=". A missing key gives an empty string, and a last field without ';' runs to
			// the end.
			key += "=";
			int start = full.IndexOf(key);
			if (start == -1) return string.Empty;
			start += key.Length;

			int end = full.IndexOf(';', start);
			if (end == -1) end = full.Length;

			string result = full.Substring(start, end - start);
			return result.Trim();
		}

		internal static void StyleLabel(Label titleLabel)
		{
			// Creates a new Font on each call and hands it to the label.
			titleLabel.ForeColor = Color.FromArgb(0x61, 0x81, 0xBF);
			titleLabel.Font = new Font(Settings.FontUI, 10);
		}

		internal static void DrawFooter(Graphics graphics, Form form)
		{
			// Paints a 48-pixel band at the bottom of the client area in the control color and
			// draws a dark separator line along its top edge.
			Size size = form.ClientSize;
			int top = size.Height - 48;
			graphics.FillRectangle(SystemBrushes.Control, 0,
				top, size.Width, size.Height - top);

			graphics.DrawLine(SystemPens.ControlDark, 0, top, size.Width, top);
		}

		/// <summary>
		/// Test if cmdlet is a chart, gauge or map output cmdlet.
		/// </summary>
		internal static bool IsOutputType(string cmdletName)
		{
			// Case-sensitive exact match, so names must already be lower case.
			return cmdletName == "out-chart" || cmdletName == "out-gauge" || cmdletName == "out-map";
		}

		/// <summary>
		/// Adds or overwrites, the same effect as the dictionary indexer setter.
		/// </summary>
		internal static void SetDictionaryValue(Dictionary<string,string> dictionary, string key, string value)
		{
			if (dictionary.ContainsKey(key))
			{
				dictionary[key] = value;
			}
			else
			{
				dictionary.Add(key, value);
			}
		}

		/// <summary>
		/// Signs the saved gadget XML with the certificate and writes it with a Signature element.
		/// </summary>
		internal static void SignAndSaveXml(GlobalInfo env, Certificate certificate, string gpfFilePath)
		{
			// The string from SavePGF is signed exactly as produced. The signature is detached
			// (second argument true), so it holds only the base64 PKCS #7 signature, not the
			// content.
			string xmlData = env.SavePGF();
			Signer signer = new SignerClass();
			signer.Certificate = certificate;
			SignedData signedData = new SignedDataClass();

			// [NOTE] Do not insert blank space or return. This data will be hashed.
			signedData.Content = xmlData;
			string signatureValue = signedData.Sign(signer, true, CAPICOM_ENCODING_TYPE.CAPICOM_ENCODE_BASE64);

			// The signed text is parsed and a Signature element holding the base64 signature is
			// appended as the root's last child, then the document is written indented in UTF-8.
			// VerifySignature removes this element before rebuilding the hashed text.
			XmlDocument xmldoc = new XmlDocument();
			xmldoc.Load(new StringReader(xmlData));

			XmlElement root = xmldoc.CreateElement("Signature");
			root.InnerText = signatureValue;
			xmldoc.DocumentElement.AppendChild(root);

			XmlTextWriter writer = new XmlTextWriter(
				gpfFilePath, Encoding.UTF8);
			writer.Formatting = Formatting.Indented;
			xmldoc.WriteContentTo(writer);
			writer.Close();
		}

		internal static Certificate FindCertificateBySubject(
			string storeName,
			string subjectName)
		{
			// Opens the current user's named store only if it already exists, so an unknown store
			// name makes Open throw. Returns the first certificate whose subject string is exactly
			// equal, or null; the store is closed on both return paths.
			Store store = new StoreClass();

			store.Open(
				CAPICOM_STORE_LOCATION.CAPICOM_CURRENT_USER_STORE,
				storeName, CAPICOM_STORE_OPEN_MODE.CAPICOM_STORE_OPEN_EXISTING_ONLY);

			ICertificates certificates = store.Certificates;
			foreach (Certificate certificate in certificates)
			{
				if (certificate.SubjectName == subjectName)
				{
					// Close _store object.
					store.Close();

					return certificate;
				}
			}

			// Close _store object.
			store.Close();

			return null;
		}

		internal static Certificate FindCertificateBySerial(
			string storeName,
			string serialNumber)
		{
			// Same search as FindCertificateBySubject, but by exact serial number string.
			Store store = new StoreClass();

			store.Open(
				CAPICOM_STORE_LOCATION.CAPICOM_CURRENT_USER_STORE,
				storeName, CAPICOM_STORE_OPEN_MODE.CAPICOM_STORE_OPEN_EXISTING_ONLY);

			ICertificates certificates = store.Certificates;
			foreach (Certificate certificate in certificates)
			{
				if (certificate.SerialNumber == serialNumber)
				{
					// Close _store object.
					store.Close();

					return certificate;
				}
			}

			// Close _store object.
			store.Close();

			return null;
		}

		// Get "A Publisher" from "CN="A Publisher"" or "CN=A Publisher" or "OU=A Publisher"
		internal static string GetCommonName(string distinguishedName)
		{
			// Strings not starting with "CN=" or "OU=" come back unchanged. A quoted value runs to
			// the closing quote and an unquoted one to the next comma or the end, so "CN=A
			// Publisher, O=X" gives "A Publisher". The exact string "CN=" throws because index 3
			// does not exist.
			if (!(distinguishedName.StartsWith("CN=") || distinguishedName.StartsWith("OU=")))
			{
				return distinguishedName;
			}

			char quote;
			int begin;
			if (distinguishedName[3] == '"')
			{
				quote = '"';
				begin = 4;
			}
			else
			{
				quote = ',';
				begin = 3;
			}

			int end = distinguishedName.IndexOf(quote, begin);
			if (end == -1)
			{
				return distinguishedName.Substring(begin);
			}

			return distinguishedName.Substring(begin, end - begin);
		}

		/// <summary>
		/// Returns Unsigned when there is no non-empty Signature element, and Invalid when even the
		/// signature-only check fails. Returns Unknown when only the signature verifies or the
		/// signer's issuer is not in the Root store, UntrustedRoot when the issuer is in Root but
		/// the serial is not in TrustedPublisher, and Trusted when both are found. certificate and
		/// subject describe the signer once one has been read.
		/// </summary>
		internal static SignatureStatus VerifySignature(string gpfFilePath, out object certificate, out string subject)
		{
			certificate = null;
			subject = Resources.UnknownPublisher;

			XmlDocument xmlDocument = new XmlDocument();
			// With no resolver, external DTDs and entities referenced by the file are not fetched.
			xmlDocument.XmlResolver = null;
			xmlDocument.Load(gpfFilePath);

			// [NOTE] Only raw base64 is assigned to node.InnerText.
			XmlElement signatureNode = xmlDocument.DocumentElement["Signature"];
			string signatureValue = signatureNode == null ? null : signatureNode.InnerText.Trim();
			if (string.IsNullOrEmpty(signatureValue))
			{
				// Unsigned.
				return SignatureStatus.Unsigned;
			}

			// [NOTE] Do not insert blank space. This data will be hashed.
			xmlDocument.DocumentElement.RemoveChild(signatureNode);
			// The Signature element has just been removed and the rest is written without
			// indentation, so for the hashes to agree the text given to SignedData must equal what
			// SavePGF produced at signing time.
			StringWriter stringWriter = new StringWriter();
			XmlTextWriter writer = new XmlTextWriter(stringWriter);
			xmlDocument.WriteContentTo(writer);
			writer.Close();
			string content = stringWriter.ToString();

			SignedData signedData = new SignedDataClass();
			signedData.Content = content;
			
			try
			{
				// Full verification also checks the signer's certificate. If it fails, the
				// signature-only check tells a changed file (Invalid) apart from a valid signature
				// whose certificate could not be verified (Unknown).
				signedData.Verify(signatureValue,
					true, CAPICOM_SIGNED_DATA_VERIFY_FLAG.CAPICOM_VERIFY_SIGNATURE_AND_CERTIFICATE);
			}
			catch
			{
				try
				{
					// Check the signature only.
					signedData.Verify(signatureValue,
						true, CAPICOM_SIGNED_DATA_VERIFY_FLAG.CAPICOM_VERIFY_SIGNATURE_ONLY);
				}
				catch
				{
					return SignatureStatus.Invalid;
				}
			
				subject = Resources.UnknownPublisher;
				return SignatureStatus.Unknown; 
			}

			bool isTrustedRoot = false;
			bool isTrustedPublisher = false;

			// Every path through the loop body ends in break, so only the first certificate is
			// examined; with no certificates the result is Unknown.
			foreach (Certificate signer in signedData.Certificates)
			{
				certificate = signer;
				subject = GetCommonName(signer.SubjectName);
				
				// The root is found by matching the signer's issuer name against subject names in
				// the current user's Root store.
				Certificate signerRootCertificate = FindCertificateBySubject("Root", signer.IssuerName);
				
				// Unknown root issuer.
				if (signerRootCertificate == null) break;
				
				isTrustedRoot = true;

				Certificate publisherCertificate = FindCertificateBySerial(
					"TrustedPublisher", signer.SerialNumber);
				
				if (publisherCertificate == null) break;

				// Certificate is located in the local store.
				isTrustedPublisher = true;
				// For a trusted publisher, the certificate from the local store replaces the one
				// taken from the signature.
				certificate = publisherCertificate;
				break;
			}

			if (isTrustedPublisher) return SignatureStatus.Trusted;

			if (isTrustedRoot) return SignatureStatus.UntrustedRoot;

			return SignatureStatus.Unknown;
		}
	}
}
