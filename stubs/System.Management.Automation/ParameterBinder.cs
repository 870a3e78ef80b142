// Stands in for Windows PowerShell's engine (System.Management.Automation): binding a cmdlet's
// parameters (its properties and fields marked [Parameter]) from named and positional arguments
// and from pipeline input, with PowerShell's conversions of argument values to parameter types.
namespace System.Management.Automation
{
  using System;
  using System.Collections;
  using System.Collections.Generic;
  using System.ComponentModel;
  using System.Globalization;
  using System.Management.Automation.Host;
  using System.Reflection;
  using System.Security;

  internal static partial class ScriptEngine
  {
    private sealed class ParameterBinder
    {
      private sealed class Parameter
      {
        internal string Name;
        internal Type Type;
        internal ParameterAttribute Attribute;
        internal MemberInfo Member;
        internal bool IsCredential;
        internal bool Bound;

        internal void Set(object target, object value)
        {
          PropertyInfo property = Member as PropertyInfo;
          try
          {
            if (property != null)
              property.SetValue(target, value, null);
            else
              ((FieldInfo)Member).SetValue(target, value);
          }
          catch (TargetInvocationException e)
          {
            throw new ParameterBindingException("Cannot bind parameter '" + Name + "'. " + e.InnerException.Message, Name, e.InnerException);
          }
          Bound = true;
        }
      }

      private Cmdlet cmdlet;
      private PSHost host;
      private List<Parameter> parameters = new List<Parameter>();

      internal ParameterBinder(Cmdlet cmdlet, PSHost host)
      {
        this.cmdlet = cmdlet;
        this.host = host;
        foreach (MemberInfo member in cmdlet.GetType().GetMembers(BindingFlags.Public | BindingFlags.Instance))
        {
          if (!(member is PropertyInfo) && !(member is FieldInfo)) continue;
          object[] attributes = member.GetCustomAttributes(typeof(ParameterAttribute), true);
          if (attributes.Length == 0) continue;
          if (Find(member.Name, true) != null) continue;
          parameters.Add(new Parameter
          {
            Name = member.Name,
            Type = member is PropertyInfo ? ((PropertyInfo)member).PropertyType : ((FieldInfo)member).FieldType,
            Attribute = (ParameterAttribute)attributes[0],
            Member = member,
            IsCredential = member.GetCustomAttributes(typeof(CredentialAttribute), true).Length > 0
          });
        }
      }

      /// <summary>The parameter of that name, or the only one whose name starts with it.</summary>
      private Parameter Find(string name, bool exactOnly)
      {
        List<Parameter> prefixed = new List<Parameter>();
        foreach (Parameter parameter in parameters)
        {
          if (string.Equals(parameter.Name, name, StringComparison.OrdinalIgnoreCase)) return parameter;
          if (parameter.Name.StartsWith(name, StringComparison.OrdinalIgnoreCase)) prefixed.Add(parameter);
        }
        if (exactOnly || prefixed.Count == 0) return null;
        if (prefixed.Count == 1) return prefixed[0];
        string names = "";
        foreach (Parameter parameter in prefixed) names += (names.Length > 0 ? ", " : "") + parameter.Name;
        throw new ParameterBindingException("Parameter cannot be processed because the parameter name '" + name + "' is ambiguous. Possible matches include: " + names + ".", name, null);
      }

      internal void BindArguments(List<KeyValuePair<Argument, object>> arguments, bool hasPipelineInput)
      {
        List<object> positional = new List<object>();
        List<object> remaining = new List<object>();
        Parameter remainingParameter = parameters.Find(p => p.Attribute.ValueFromRemainingArguments);
        for (int i = 0; i < arguments.Count; i++)
        {
          Argument argument = arguments[i].Key;
          object value = arguments[i].Value;
          if (argument.ParameterName == null)
          {
            positional.Add(value);
            continue;
          }
          Parameter parameter = Find(argument.ParameterName, false);
          if (parameter == null)
          {
            if (remainingParameter == null)
              throw new ParameterBindingException("A parameter cannot be found that matches parameter name '" + argument.ParameterName + "'.", argument.ParameterName, null);
            // An unknown -name goes on to the remaining arguments with its value, if it has one.
            remaining.Add(argument.ParameterText);
            if (argument.Value != null)
              remaining.Add(value);
            else if (i + 1 < arguments.Count && arguments[i + 1].Key.ParameterName == null)
              remaining.Add(arguments[++i].Value);
            continue;
          }
          if (parameter.Bound)
            throw new ParameterBindingException("Cannot bind parameter because parameter '" + parameter.Name + "' is specified more than once.", parameter.Name, null);
          bool isSwitch = parameter.Type == typeof(SwitchParameter) || parameter.Type == typeof(bool);
          if (argument.Value == null)
          {
            if (isSwitch)
            {
              parameter.Set(cmdlet, ConvertTo(true, parameter.Type));
              continue;
            }
            if (i + 1 >= arguments.Count || arguments[i + 1].Key.ParameterName != null)
              throw new ParameterBindingException("Missing an argument for parameter '" + parameter.Name + "'. Specify a parameter of type '" + parameter.Type.FullName + "' and try again.", parameter.Name, null);
            value = arguments[++i].Value;
          }
          Bind(parameter, value);
        }
        List<Parameter> byPosition = parameters.FindAll(p => p.Attribute.Position != int.MinValue && !p.Bound);
        byPosition.Sort((a, b) => a.Attribute.Position.CompareTo(b.Attribute.Position));
        int next = 0;
        foreach (object value in positional)
        {
          if (next < byPosition.Count)
            Bind(byPosition[next++], value);
          else if (remainingParameter != null)
            remaining.Add(value);
          else
            throw new ParameterBindingException("A positional parameter cannot be found that accepts argument '" + ToText(value) + "'.", null, null);
        }
        if (remaining.Count > 0)
          Bind(remainingParameter, remaining.ToArray());
        if (!hasPipelineInput) CheckMandatory(false);
      }

      /// <summary>Mandatory parameters left unbound are an error; pipeline parameters count only once input has come.</summary>
      internal void CheckMandatory(bool pipelineBound)
      {
        foreach (Parameter parameter in parameters)
        {
          if (!parameter.Attribute.Mandatory || parameter.Bound) continue;
          if (parameter.Attribute.ValueFromPipeline && !pipelineBound) continue;
          throw new ParameterBindingException("Cannot process command because of one or more missing mandatory parameters: " + parameter.Name + ".", parameter.Name, null);
        }
      }

      /// <summary>Gives one input object to the parameter that takes pipeline input.</summary>
      internal void BindPipelineObject(object item)
      {
        Parameter parameter = parameters.Find(p => p.Attribute.ValueFromPipeline);
        if (parameter == null)
          throw new ParameterBindingException("The input object cannot be bound to any parameters for the command because the command does not take pipeline input.", null, null);
        // An object parameter takes pipeline input as a PSObject, as PowerShell hands it on.
        if (parameter.Type == typeof(object) || parameter.Type == typeof(PSObject))
          parameter.Set(cmdlet, item == null ? null : PSObject.AsPSObject(item));
        else
          Bind(parameter, item);
        CheckMandatory(true);
      }

      private void Bind(Parameter parameter, object value)
      {
        object converted;
        if (parameter.IsCredential && parameter.Type == typeof(PSCredential) && Unwrap(value) is string)
        {
          // A user name given for a credential parameter: the host asks for the password.
          converted = host.UI.PromptForCredential("Credential", "Enter your credentials.", (string)Unwrap(value), "");
        }
        else
        {
          try
          {
            converted = parameter.Type == typeof(object) ? KeepPSObject(value) : ConvertTo(value, parameter.Type);
          }
          catch (Exception e)
          {
            throw new ParameterBindingException("Cannot convert '" + ToText(value) + "' to the type '" + parameter.Type.FullName + "' required by parameter '" + parameter.Name + "'. " + e.Message, parameter.Name, e);
          }
        }
        parameter.Set(cmdlet, converted);
      }

      /// <summary>An object parameter gets a PSObject only when it holds note properties.</summary>
      private static object KeepPSObject(object value)
      {
        PSObject psObject = value as PSObject;
        if (psObject == null) return value;
        return psObject.BaseObject is PSCustomObject || psObject.Notes.Count > 0 ? psObject : psObject.BaseObject;
      }
    }

    /// <summary>
    /// Converts a value as PowerShell does for parameters: unwraps PSObject, reads numbers, bools,
    /// enums (names or numbers, several joined by commas for flags), TimeSpan and DateTime from
    /// text, wraps a single value for an array parameter and converts each item, and otherwise
    /// asks the type's TypeConverter.
    /// </summary>
    internal static object ConvertTo(object value, Type type)
    {
      if (type == typeof(PSObject)) return value == null ? null : PSObject.AsPSObject(value);
      if (type == typeof(object)) return value;
      value = value is PSObject ? ((PSObject)value).BaseObject : value;
      if (value == null)
      {
        if (type == typeof(string)) return null;
        if (type == typeof(SwitchParameter)) return new SwitchParameter(false);
        if (type.IsValueType) return Activator.CreateInstance(type);
        return null;
      }
      if (type.IsInstanceOfType(value)) return value;
      Type nullable = Nullable.GetUnderlyingType(type);
      if (nullable != null) return ConvertTo(value, nullable);
      if (type.IsArray)
      {
        Type itemType = type.GetElementType();
        List<object> items = new List<object>();
        foreach (object item in Enumerate(value)) items.Add(item);
        Array array = Array.CreateInstance(itemType, items.Count);
        for (int i = 0; i < items.Count; i++) array.SetValue(ConvertTo(items[i], itemType), i);
        return array;
      }
      if (value is object[] && ((object[])value).Length == 1) return ConvertTo(((object[])value)[0], type);
      if (type == typeof(string)) return ToText(value);
      if (type == typeof(SwitchParameter)) return new SwitchParameter(IsTrue(value));
      if (type == typeof(bool))
      {
        if (value is SwitchParameter) return ((SwitchParameter)value).IsPresent;
        if (IsNumber(value)) return IsTrue(value);
        string flag = value as string;
        if (flag != null && (string.Equals(flag, "true", StringComparison.OrdinalIgnoreCase) || flag == "$true")) return true;
        if (flag != null && (string.Equals(flag, "false", StringComparison.OrdinalIgnoreCase) || flag == "$false")) return false;
        throw new InvalidCastException("Cannot convert '" + value + "' to System.Boolean.");
      }
      if (type == typeof(ScriptBlock))
        throw new InvalidCastException("Cannot convert '" + value + "' to a script block; give it in braces.");
      string text = value as string;
      if (type.IsEnum)
      {
        if (text != null) return Enum.Parse(type, text.Trim(), true);
        if (value is object[])
        {
          long bits = 0;
          foreach (object item in (object[])value) bits |= Convert.ToInt64(ConvertTo(item, type), CultureInfo.InvariantCulture);
          return Enum.ToObject(type, bits);
        }
        return Enum.ToObject(type, value);
      }
      if (type.IsPrimitive || type == typeof(decimal))
      {
        if (text != null)
        {
          text = text.Trim();
          if (text.Length == 0) return Activator.CreateInstance(type);
          return Convert.ChangeType(double.Parse(text, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture), type, CultureInfo.InvariantCulture);
        }
        if (value is char && type != typeof(char)) return Convert.ChangeType((int)(char)value, type, CultureInfo.InvariantCulture);
        if (value is IConvertible)
        {
          if ((type == typeof(int) || type == typeof(long) || type == typeof(short) || type == typeof(byte)) && (value is double || value is float || value is decimal))
            value = Math.Round(Convert.ToDecimal(value, CultureInfo.InvariantCulture), MidpointRounding.ToEven);
          return Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
        }
      }
      if (type == typeof(TimeSpan))
      {
        if (text != null) return TimeSpan.Parse(text, CultureInfo.InvariantCulture);
        if (IsIntegral(value)) return new TimeSpan(Convert.ToInt64(value, CultureInfo.InvariantCulture));
      }
      if (type == typeof(DateTime) && text != null) return DateTime.Parse(text, CultureInfo.InvariantCulture);
      TypeConverter converter = TypeDescriptor.GetConverter(type);
      if (converter != null && converter.CanConvertFrom(value.GetType()))
        return converter.ConvertFrom(null, CultureInfo.InvariantCulture, value);
      TypeConverter from = TypeDescriptor.GetConverter(value.GetType());
      if (from != null && from.CanConvertTo(type))
        return from.ConvertTo(null, CultureInfo.InvariantCulture, value, type);
      ConstructorInfo constructor = type.GetConstructor(new Type[] { value.GetType() });
      if (constructor != null) return constructor.Invoke(new object[] { value });
      throw new InvalidCastException("Cannot convert \"" + ToText(value) + "\" of type " + value.GetType().FullName + " to " + type.FullName + ".");
    }
  }
}
