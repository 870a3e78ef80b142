/*
 * Gathers static helpers for the gauge designer: angle arithmetic, type checks, embedded resource
 * loading, property-descriptor filtering, and a few system lookups. Resource paths are built from
 * the namespace of the type returned by GetDesignerType, so images and resource managers resolve
 * within that type's assembly. The angle helpers feed into each other: ReflectAngle and
 * NormalizeAngleSingle both end in NormalizeAngleDouble, which maps any angle into 0 to 360. The
 * property helpers return new collections and leave their input unchanged. Most methods keep no
 * state and depend on no call order.
 */
using Microsoft.Win32;
using System;
using System.Collections;
using System.Collections.Specialized;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.IO;
using System.Reflection;
using System.Resources;
using System.Windows.Forms;


namespace DravoTec.Designer.Gauge {

	internal class GaugeDesignerHelpers {

		public const string CultureNeutralPart = "Culture=neutral";

		public const string PublicKeyTokenPart = "PublicKeyToken=a1878e2052c08dce";

		public const string NeutralCultureAndKeyPart = "Culture=neutral, PublicKeyToken=a1878e2052c08dce";

		public const string GaugeTypeName = "DravoTec.Designer.Gauge";

		public const string GaugeDesignerName = "DravoTec.Designer.Gauge";

		public const string QualifiedGaugeTypeName = "DravoTec.Designer.Gauge, Culture=neutral, PublicKeyToken=a1878e2052c08dce";

		public static bool IsNumericType(Type type)
		{
			// Five types count as numeric: float, double, int, decimal and short. Others such as
			// long or byte return false.
			if (!(type == typeof(float) || type == typeof(double) || type == typeof(int) || type == typeof(decimal)))
			{
				return type == typeof(short);
			}
			return true;
		}

		public static Type GetDesignerType()
		{
			return typeof(LocationEditor);
		}

		public static object PassThrough(object value)
		{
			return value;
		}

		public static Stream GetResourceStream(string name)
		{
			// Names follow "<namespace>.Res.<name>". For example, a name "Arrow.png" becomes
			// "<namespace>.Res.Arrow.png".
			string resourceName = string.Format("{0}.Res.{1}", GetDesignerType().Namespace, name);
			return GetDesignerType().Assembly.GetManifestResourceStream(resourceName);
		}


		public static Bitmap LoadImageResource(string iconName)
		{
			Stream stream = GetResourceStream(string.Format("{0}.png", iconName));
			// A missing resource yields a null stream, which is turned into an exception naming
			// the icon.
			if (stream == null)
			{
				throw new InvalidOperationException(string.Format("The image resource was not found. Name: {0} ", iconName));
			}
			return new Bitmap(stream);
		}

		public static FrameworkVersion GetRuntimeVersionTag()
		{
			// Only runtime major version 1 maps to Net11; every later major version maps to Net20.
			if (Environment.Version.Major == 1)
			{
				return FrameworkVersion.Net11;
			}
			return FrameworkVersion.Net20;
		}

		public static float NormalizeAngleDouble(double value)
		{
			// IEEERemainder returns a value in -180 to 180, so negatives are shifted up. For
			// example, 370 gives 10 and -90 gives 270. 540 gives -180, which becomes 180.
			double angle = Math.IEEERemainder(value, 360.0);
			if (angle < 0.0)
			{
				angle += 360.0;
			}
			return (float)angle;
		}

		public static float NormalizeAngleSingle(float value)
		{
			return NormalizeAngleDouble(value);
		}

		public static float WrapDegrees(float angle)
		{
			// Unlike NormalizeAngleDouble, this keeps the sign of the input and returns ±360
			// unchanged instead of 0. For example, -370 gives -10 and 720 gives 0.
			if (angle == 360f || angle == -360f)
			{
				return angle;
			}
			return angle % 360f;
		}

		public static bool IsBindable(PropertyDescriptor pd)
		{
			BindableAttribute bindableAttribute;
			PropertyInfo property;
			// The first attribute that matches either test decides the result; a descriptor with
			// neither returns false.
			foreach (Attribute attribute in pd.Attributes)
			{
				if (attribute.GetType() == typeof(BindableAttribute))
				{
					bindableAttribute = (BindableAttribute)attribute;
					return bindableAttribute.Bindable;
				}
				// This second attribute type is matched by its simple name and read through
				// reflection, since its type is not referenced here.
				if (attribute.GetType().Name == "EldevexBindableAttribute")
				{
					property = attribute.GetType().GetProperty("Bindable");
					return (bool)property.GetValue(attribute, new object[0]);
				}

			}
			return false;
		}

		public static Matrix CreateFlipYMatrix()
		{
			// Negating the y scale maps (x, y) to (x, -y), flipping drawing vertically.
			return new Matrix(1f, 0f, 0f, -1f, 0f, 0f);
		}

		public static ResourceManager CreateResourceManager(string baseName)
		{
			Type type = GetDesignerType();
			ResourceManager resourceManager = new ResourceManager(string.Format("{0}.Res.{1}", type.Namespace, baseName), type.Assembly);
			// IgnoreCase lets resource lookups match keys regardless of letter case.
			resourceManager.IgnoreCase = true;
			return resourceManager;
		}

		public static int ToIntFromSingle(float value)
		{
			return new NumericConverter(value).ToInt();
		}

		public static int ToIntFromDouble(double value)
		{
			return new NumericConverter(value).ToInt();
		}

		public static float GetAngleOfPoint(PointF point)
		{
			// Points on an axis are handled first, avoiding division by zero when X is 0. They
			// also avoid atan(0), which would give 0 instead of 180 for negative X.
			if (point.X == 0f)
			{
				return (point.Y < 0f) ? 270 : 90;
			}
			if (point.Y == 0f)
			{
				return (point.X < 0f) ? 180 : 0;
			}
			float angle = (float)(Math.Atan(point.Y / point.X) * 57.29577951308232);
			// Atan only covers -90 to 90, so quadrants are corrected. (-1, 1): -45+180=135. (-1,
			// -1): 45+180=225. (1, -1): -45+360=315.
			if (point.X < 0f && point.Y > 0f)
			{
				angle += 180f;
			}
			else if (point.X < 0f && point.Y < 0f)
			{
				angle += 180f;
			}
			else if (!(point.X > 0f && point.Y > 0f))
			{
				angle += 360f;
			}
			// A result of exactly 360 is folded to 0, keeping the range at 0 up to, but not
			// including, 360.
			if (angle != 360f)
			{
				return angle;
			}
			return 0f;
		}

		public static float ReflectAngle(float a, ReflectionMode orientation)
		{
			float value = 0f;
			switch (orientation)
			{
				// Horizontal mirrors across the x axis, so 30 becomes -30 and then 330. Vertical
				// mirrors across the y axis, so 30 becomes 150.
				case ReflectionMode.Horizontal:
					value = 0f - a;
					break;
				case ReflectionMode.Vertical:
					value = 0f - a + 180f; break;
				default:
					throw new InvalidEnumArgumentException();
			}
			return NormalizeAngleSingle(value);
		}

		public static void SwapSingles(ref float x, ref float y)
		{
			float temp = x;
			x = y;
			y = temp;
		}


		public static void SwapDoubles(ref double x, ref double y)
		{
			double temp = x;
			x = y;
			y = temp;
		}

		public static Font CreateDefaultFont()
		{
			return GaugeDesignerHelpers.CreateSansFont(8f);
		}

		public static Font CreateSansFont(float size)
		{
			return new Font(FontFamily.GenericSansSerif, size, FontStyle.Regular);
		}

		public static void OpenInBrowser(string url, string description)
		{
			// The URL is opened through the shell. Any failure is caught and reported in a message
			// box that uses the description, not the URL.
			try
			{
				Process process = new Process();
				process.StartInfo.FileName = url;
				process.StartInfo.UseShellExecute = true;
				process.Start();

			}
			catch
			{
				MessageBox.Show(string.Format("Error when accessing {0}.", description), "WebBrowser Error", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
			}

		}

		public static void NotifyComponentChanged(IComponent component)
		{
			if (component != null && component.Site != null)
			{
				IComponentChangeService componentChangeService = (IComponentChangeService) component.Site.GetService(typeof(IComponentChangeService));
				if (componentChangeService != null)
				{
					// Passing null member and values raises a generic ComponentChanged event for
					// the whole component.
					componentChangeService.OnComponentChanged(component, null, null, null);
				}
			}
		}

		public static DirectoryInfo[] GetAssemblyFolders()
		{
			// Each subkey's default value is read as a folder path. Only string values naming an
			// existing directory are kept. If the key is absent, the result is an empty array.
			RegistryKey registryKey = Registry.LocalMachine.OpenSubKey("Software\\Microsoft\\.NETFramework\\AssemblyFolders");
			ArrayList arrayList = new ArrayList();
			if (registryKey != null)
			{
				foreach (string name in registryKey.GetSubKeyNames())
				{
					RegistryKey subKey = registryKey.OpenSubKey(name);
					object value = subKey.GetValue(null);
					if (value != null && value is string && Directory.Exists((string)value))
					{
						arrayList.Add(new DirectoryInfo((string)value));
					}
					subKey.Close();
				}
				registryKey.Close();
			}
			return (DirectoryInfo[])arrayList.ToArray(typeof(DirectoryInfo));
		}

		public static Assembly GetDesignerAssembly()
		{
			return typeof(GaugeDesignerHelpers).Assembly;
		}

		private static string NormalizeName(string str)
		{
			return str.ToLower().Trim();
		}

		public static PropertyDescriptorCollection RemoveDuplicateProperties(PropertyDescriptorCollection pdc)
		{
			Hashtable hashtable = new Hashtable();
			ArrayList arrayList = new ArrayList();
			// The first descriptor for each name wins, in original order. Name matching here is
			// case-sensitive.
			foreach (PropertyDescriptor pd in pdc)
			{
				string name = pd.Name;
				if (!hashtable.Contains(name))
				{
					hashtable[name] = pd;
					arrayList.Add(pd);
				}
			}
			return new PropertyDescriptorCollection((PropertyDescriptor[])arrayList.ToArray(typeof(PropertyDescriptor)));
		}

		public static PropertyDescriptorCollection FilterPropertiesByNames(PropertyDescriptorCollection pdc, StringCollection names)
		{
			ArrayList arrayList = new ArrayList();
			StringCollection stringCollection = new StringCollection();
			foreach (string str in names)
			{
				stringCollection.Add(NormalizeName(str));
			}
			foreach (PropertyDescriptor pd in pdc)
			{
				// Matching uses DisplayName, lowercased and trimmed on both sides. So " Color " in
				// names removes a property displayed as "color".
				if (!stringCollection.Contains(NormalizeName(pd.DisplayName)))
				{
					arrayList.Add(pd);
				}
			}
			return new PropertyDescriptorCollection((PropertyDescriptor[])arrayList.ToArray(typeof(PropertyDescriptor)));
		}

		public static PropertyDescriptorCollection ExcludeProperty(PropertyDescriptorCollection pdc, string name)
		{
			StringCollection names = new StringCollection();
			names.Add(name);
			return FilterPropertiesByNames(pdc, names);
		}

		public static bool IsInnerType(Type type)
		{
			// The prefix test is case-sensitive and checks only the simple type name.
			return type.Name.StartsWith("Inner");
		}

		private static bool MatchesInterfaceName(Type type, object name)
		{
			string text = (string)name;
			return type.Name == text;
		}

		public static Type[] FindInterfacesNamed(Type type, string name)
		{
			// Interfaces are compared by simple name, so same-named interfaces from different
			// namespaces all match.
			return type.FindInterfaces(new TypeFilter(GaugeDesignerHelpers.MatchesInterfaceName), name);
		}

	}
}
