/*
 * Binds the free "-name value" arguments of the commands to the object they describe: the chart
 * (Out-Chart, Out-Map), the gauge (Out-Gauge), a chart extension or a prefixed group such as
 * -Title_Text or -Condition_Color. A name is a property path whose parts are separated by "_"
 * and matched without regard to case; a number part indexes the collection before it. Examples:
 * "gallery" sets Chart.Gallery, "axisy_min" Chart.AxisY.Min, "titles_0_text" Chart.Titles[0].Text.
 * Values arrive as text and are converted to the property's type: first the gadget description is
 * asked (IPathResolver.Load turns names such as "image" or "needle" into objects), then enums
 * (names, case ignored), then the type's TypeConverter (invariant culture). Every argument that
 * cannot be bound becomes a SettingEntry (Name empty, Category the argument name, Value the value
 * given, Description the reason) in the returned list, which the commands report as errors.
 * TabCompletion lists the names (AddParameterNames) and the values (AddParameterValues) the same
 * paths accept.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.Management.Automation;
using System.Reflection;
using DravoTec.WinForms;
using DravoTec.WinForms.Gauge;

namespace ValnoVo.Commands
{
	internal static class ChartBinder
	{
		private const char PathSeparator = '_';

		/// <summary>
		/// Binds the arguments to the chart. Arguments whose first path part is in ignore are left
		/// alone. The first pass (beforeTemplate true) runs before the template and the data are
		/// loaded: arguments naming parts that do not exist yet (a series, a title) fail there
		/// silently, and every argument is bound again by the second pass, which reports the
		/// failures. Returns null when nothing failed.
		/// </summary>
		internal static SettingList Bind(ChartInfo info, Chart chart, NamedValueList args, bool beforeTemplate, StringCollection ignore)
		{
			if (args == null)
				return null;
			SettingList errors = null;
			foreach (NamedValue arg in args.ToArray())
			{
				if (ignore != null && ignore.Contains(FirstPart(arg.Key)))
					continue;
				string error = BindPath(info, chart, arg.Key, arg.Value);
				if (error != null && !beforeTemplate)
					errors = AddError(errors, arg, error);
			}
			return errors;
		}

		/// <summary>
		/// Binds every entry of bindings to target, asking host (may be null) to convert values
		/// to objects. Returns null when nothing failed.
		/// </summary>
		internal static SettingList Bind(IPathResolver host, object target, NamedValueList bindings)
		{
			if (bindings == null || target == null)
				return null;
			SettingList errors = null;
			foreach (NamedValue arg in bindings.ToArray())
			{
				string error = BindPath(host, target, arg.Key, arg.Value);
				if (error != null)
					errors = AddError(errors, arg, error);
			}
			return errors;
		}

		/// <summary>
		/// Binds the arguments to the gauge control; the gauge description turns indicator,
		/// scale and style names into objects.
		/// </summary>
		internal static SettingList Bind(GaugeInfo info, BaseGauge gauge, NamedValueList args)
		{
			return Bind((IPathResolver)info, gauge, args);
		}

		/// <summary>
		/// Takes out of args the arguments whose first path part names a property of target (an
		/// extension such as the map, made only to tell its properties) and returns them; they
		/// are bound later to the extension the chart really uses. The chart passes then no longer
		/// see them.
		/// </summary>
		internal static AmbientBinding Bind(object target, NamedValueList args)
		{
			AmbientBinding binding = new AmbientBinding();
			if (args == null || target == null)
				return binding;
			Type type = target.GetType();
			foreach (NamedValue arg in args.ToArray())
			{
				if (FindProperty(type, FirstPart(arg.Key)) != null)
				{
					args.RemoveEntry(arg);
					binding.AddPair(arg.Key, arg.Value);
				}
			}
			return binding;
		}

		private static SettingList AddError(SettingList errors, NamedValue arg, string message)
		{
			if (errors == null)
				errors = new SettingList();
			SettingEntry entry = new SettingEntry();
			entry.Name = string.Empty;
			entry.Category = arg.Key;
			entry.Value = arg.Value;
			entry.Description = message;
			// Binding failures are errors of the argument, not warnings.
			entry.IsVisible = false;
			errors.Add(entry);
			return errors;
		}

		private static string FirstPart(string name)
		{
			int sep = name.IndexOf(PathSeparator);
			return (sep < 0 ? name : name.Substring(0, sep)).ToLowerInvariant();
		}

		/// <summary>
		/// Walks the path from target and sets the last property. Returns null on success or the
		/// reason of the failure.
		/// </summary>
		private static string BindPath(IPathResolver host, object target, string name, object value)
		{
			string[] parts = name.Split(PathSeparator);
			object current = target;
			for (int i = 0; i < parts.Length - 1; i++)
			{
				current = Step(current, parts[i]);
				if (current == null)
					return string.Format(Resources.PropertyNotFound, name);
			}
			string last = parts[parts.Length - 1];
			PropertyInfo property = FindProperty(current.GetType(), last);
			if (property == null || !property.CanWrite || property.GetIndexParameters().Length != 0)
				return string.Format(Resources.PropertyNotFound, name);
			object converted;
			try
			{
				converted = Convert(host, value, property.PropertyType, property.Name);
			}
			catch (Exception e)
			{
				return string.Format("{0}: {1}", name, e.Message);
			}
			try
			{
				property.SetValue(current, converted, null);
			}
			catch (TargetInvocationException e)
			{
				return string.Format("{0}: {1}", name, (e.InnerException ?? e).Message);
			}
			catch (Exception e)
			{
				return string.Format("{0}: {1}", name, e.Message);
			}
			return null;
		}

		/// <summary>
		/// One step of a path: a number indexes a list (or a type's int indexer), a name reads a
		/// property. Null when the step cannot be taken.
		/// </summary>
		private static object Step(object current, string part)
		{
			int index;
			if (int.TryParse(part, NumberStyles.Integer, CultureInfo.InvariantCulture, out index))
			{
				IList list = current as IList;
				if (list != null)
					return (index >= 0 && index < list.Count) ? list[index] : null;
				PropertyInfo indexer = current.GetType().GetProperty("Item", new Type[] { typeof(int) });
				if (indexer == null)
					return null;
				try
				{
					return indexer.GetValue(current, new object[] { index });
				}
				catch (TargetInvocationException)
				{
					return null;
				}
			}
			PropertyInfo property = FindProperty(current.GetType(), part);
			if (property == null || property.GetIndexParameters().Length != 0)
				return null;
			try
			{
				return property.GetValue(current, null);
			}
			catch (TargetInvocationException)
			{
				return null;
			}
		}

		/// <summary>
		/// The public instance property of that name, case ignored; where a derived class hides a
		/// property of its base, the derived one is taken.
		/// </summary>
		private static PropertyInfo FindProperty(Type type, string name)
		{
			for (Type t = type; t != null; t = t.BaseType)
			{
				foreach (PropertyInfo property in t.GetProperties(BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly))
				{
					if (string.Compare(property.Name, name, StringComparison.OrdinalIgnoreCase) == 0 && property.GetIndexParameters().Length == 0)
						return property;
				}
			}
			return null;
		}

		private static object Convert(IPathResolver host, object value, Type type, string propertyName)
		{
			PSObject psObject = value as PSObject;
			if (psObject != null)
				value = psObject.BaseObject;
			if (value == null)
			{
				if (type.IsValueType)
					throw new ArgumentNullException(propertyName);
				return null;
			}
			if (type.IsInstanceOfType(value))
				return value;
			string text = value as string ?? System.Convert.ToString(value, CultureInfo.InvariantCulture);
			if (host != null)
			{
				object result = null;
				if (host.Load(ref text, type, propertyName, ref result) == LookupKind.Medium && result != null)
					return result;
			}
			Type underlying = Nullable.GetUnderlyingType(type) ?? type;
			if (underlying.IsEnum)
				return Enum.Parse(underlying, text, true);
			if (underlying == typeof(bool))
			{
				// PowerShell writes booleans as $true/$false.
				string flag = text.TrimStart('$');
				if (flag == "1")
					return true;
				if (flag == "0")
					return false;
				return bool.Parse(flag);
			}
			if (underlying == typeof(string[]))
				return text.Split(',');
			TypeConverter converter = TypeDescriptor.GetConverter(underlying);
			if (converter != null && converter.CanConvertFrom(typeof(string)))
				return converter.ConvertFromString(null, CultureInfo.InvariantCulture, text);
			return System.Convert.ChangeType(text, underlying, CultureInfo.InvariantCulture);
		}

		/// <summary>
		/// Adds "-Name" for each public property of type, declared on type or on its bases down to
		/// stop (stop included; null walks to object), whose name starts with prefix (case
		/// ignored; prefix includes the dash). Command classes list only their parameters.
		/// </summary>
		internal static void AddParameterNames(Type type, Type stop, string prefix, StringCollection vals)
		{
			if (type == null)
				return;
			bool isCommand = typeof(Cmdlet).IsAssignableFrom(type);
			for (Type t = type; t != null; t = t.BaseType)
			{
				foreach (PropertyInfo property in t.GetProperties(BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly))
				{
					if (property.GetIndexParameters().Length != 0)
						continue;
					if (isCommand)
					{
						if (!property.IsDefined(typeof(ParameterAttribute), true))
							continue;
					}
					else if (!(property.CanWrite || IsComposite(property.PropertyType)) || (IsFramework(t) && !IsBrowsable(property)))
					{
						// The object's own properties are all offered (the chart hides some from
						// the designer, such as Gallery); those of the framework base classes only
						// when they are browsable.
						continue;
					}
					string option = "-" + property.Name;
					if (option.StartsWith(prefix, StringComparison.OrdinalIgnoreCase) && !vals.Contains(option))
						vals.Add(option);
				}
				if (t == stop)
					break;
			}
		}

		/// <summary>
		/// Adds the values the parameter prop accepts that start with prefix: the names of an
		/// enum (in declaration order, so sort is turned off), $true and $false for a switch or
		/// a boolean, the named colours for a Color. prop is looked up first on the command
		/// type, then as a path on the object type.
		/// </summary>
		internal static void AddParameterValues(Type editorType, Type objectType, string prop, string prefix, StringCollection vals, ref bool sort)
		{
			Type type = null;
			if (editorType != null)
			{
				PropertyInfo property = FindProperty(editorType, prop);
				if (property != null)
					type = property.PropertyType;
			}
			if (type == null && objectType != null)
				type = PathType(objectType, prop);
			if (type == null)
				return;
			if (prefix == null)
				prefix = string.Empty;
			Type underlying = Nullable.GetUnderlyingType(type) ?? type;
			if (underlying.IsEnum)
			{
				foreach (string name in Enum.GetNames(underlying))
					AddValue(vals, name, prefix);
				sort = false;
			}
			else if (underlying == typeof(bool) || underlying == typeof(SwitchParameter))
			{
				AddValue(vals, "$true", prefix);
				AddValue(vals, "$false", prefix);
				sort = false;
			}
			else if (underlying == typeof(Color))
			{
				foreach (KnownColor known in Enum.GetValues(typeof(KnownColor)))
				{
					Color color = Color.FromKnownColor(known);
					if (!color.IsSystemColor)
						AddValue(vals, color.Name, prefix);
				}
			}
		}

		private static void AddValue(StringCollection vals, string value, string prefix)
		{
			if (value.StartsWith(prefix, StringComparison.OrdinalIgnoreCase) && !vals.Contains(value))
				vals.Add(value);
		}

		/// <summary>
		/// The type of the last property of a path on a type; a number part steps to the item
		/// type of the collection before it.
		/// </summary>
		private static Type PathType(Type type, string path)
		{
			foreach (string part in path.Split(PathSeparator))
			{
				int index;
				if (int.TryParse(part, NumberStyles.Integer, CultureInfo.InvariantCulture, out index))
				{
					PropertyInfo indexer = type.GetProperty("Item", new Type[] { typeof(int) });
					if (indexer == null)
						return null;
					type = indexer.PropertyType;
					continue;
				}
				PropertyInfo property = FindProperty(type, part);
				if (property == null)
					return null;
				type = property.PropertyType;
			}
			return type;
		}

		private static bool IsBrowsable(PropertyInfo property)
		{
			BrowsableAttribute browsable = (BrowsableAttribute)Attribute.GetCustomAttribute(property, typeof(BrowsableAttribute), true);
			return browsable == null || browsable.Browsable;
		}

		private static bool IsFramework(Type type)
		{
			Assembly assembly = type.Assembly;
			return assembly == typeof(object).Assembly || assembly == typeof(Component).Assembly || assembly == typeof(System.Windows.Forms.Control).Assembly;
		}

		private static bool IsComposite(Type type)
		{
			return type.IsClass && type != typeof(string) && !typeof(Delegate).IsAssignableFrom(type);
		}
	}
}
