using System;
using System.ComponentModel.Design;
using System.Drawing;
using System.Globalization;
using System.Reflection;
using System.Runtime.InteropServices;

namespace DravoTec.Designer {
	/// <summary>
	/// Helpers of the designer: value conversions of the persisters, the type and assembly checks
	/// of the extension manager and the window calls of the resource center launcher.
	/// </summary>
	internal static class AssemblyFilter {

		internal static Color ApplyAlpha(Color color, int alpha) {
			return Color.FromArgb(alpha, color);
		}

		/// <summary>
		/// Dates travel in the binary files as OLE automation dates (ToDateTime reads them back).
		/// </summary>
		internal static double EncodeDate(DateTime date) {
			return date.ToOADate();
		}

		internal static DateTime ToDateTime(double value) {
			return DateTime.FromOADate(value);
		}

		/// <summary>
		/// Reads "True"/"False" (any case) or a number (non-zero is true); anything else leaves
		/// value false and returns false.
		/// </summary>
		internal static bool ParseBool(string text, out bool value) {
			value = false;
			if (text == null)
				return false;
			text = text.Trim();
			if (bool.TryParse(text, out value))
				return true;
			int n;
			if (int.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out n)) {
				value = n != 0;
				return true;
			}
			return false;
		}

		/// <summary>
		/// Reads a colour as the XML writer writes it: a colour name ("Red") or "#" with the ARGB
		/// hex digits of an unnamed colour ("#ff102030", also "#RRGGBB").
		/// </summary>
		internal static Color StringToColor(string text) {
			text = text.Trim();
			if (text.StartsWith("#")) {
				string hex = text.Substring(1);
				uint argb = uint.Parse(hex, NumberStyles.HexNumber, CultureInfo.InvariantCulture);
				if (hex.Length <= 6)
					argb |= 0xFF000000;
				return Color.FromArgb(unchecked((int)argb));
			}
			return Color.FromName(text);
		}

		/// <summary>
		/// Reads a point as Point.ToString writes it ("{X=3,Y=4}"), or a plain "3,4".
		/// </summary>
		internal static Point StringToPoint(string text) {
			string[] parts = text.Trim().Trim('{', '}').Split(',');
			int[] values = new int[2];
			for (int i = 0; i < 2 && i < parts.Length; i++) {
				string part = parts[i];
				int eq = part.IndexOf('=');
				if (eq >= 0)
					part = part.Substring(eq + 1);
				values[i] = int.Parse(part.Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture);
			}
			return new Point(values[0], values[1]);
		}

		/// <summary>
		/// An extension assembly can be referenced by the project without problems when it is
		/// loaded from a file of its own; one that comes from the global assembly cache, or from
		/// no file at all, is not copied with the project, and the user is warned.
		/// </summary>
		internal static bool IsAllowed(Assembly assembly) {
			if (assembly == null)
				return false;
			if (assembly.GlobalAssemblyCache)
				return false;
			string location;
			try {
				location = assembly.Location;
			}
			catch (NotSupportedException) {
				return false;
			}
			return !string.IsNullOrEmpty(location);
		}

		/// <summary>
		/// Finds a type by its full name: through the designer's type resolution (with the full
		/// assembly name, then the assembly's short name), then in the main assembly, then by the
		/// assembly-qualified name. Gives null when none knows it.
		/// </summary>
		internal static Type TryGetFullTypeByShortName(string typeName, string assemblyName, ITypeResolutionService typeResolution, Assembly mainAssembly) {
			Type type = null;
			string shortAssemblyName = assemblyName;
			if (assemblyName != null) {
				int comma = assemblyName.IndexOf(',');
				if (comma >= 0)
					shortAssemblyName = assemblyName.Substring(0, comma).Trim();
			}
			if (typeResolution != null) {
				if (assemblyName != null)
					type = typeResolution.GetType(typeName + ", " + assemblyName, false);
				if (type == null && shortAssemblyName != null)
					type = typeResolution.GetType(typeName + ", " + shortAssemblyName, false);
				if (type == null)
					type = typeResolution.GetType(typeName, false);
			}
			if (type == null && mainAssembly != null)
				type = mainAssembly.GetType(typeName, false);
			if (type == null && assemblyName != null)
				type = Type.GetType(typeName + ", " + assemblyName, false);
			if (type == null && shortAssemblyName != null)
				type = Type.GetType(typeName + ", " + shortAssemblyName, false);
			return type;
		}

		[DllImport("user32.dll")]
		[return: MarshalAs(UnmanagedType.Bool)]
		internal static extern bool IsIconic(IntPtr hWnd);

		[DllImport("user32.dll")]
		[return: MarshalAs(UnmanagedType.Bool)]
		internal static extern bool OpenIcon(IntPtr hWnd);

		[DllImport("user32.dll")]
		[return: MarshalAs(UnmanagedType.Bool)]
		internal static extern bool SetForegroundWindow(IntPtr hWnd);
	}
}
