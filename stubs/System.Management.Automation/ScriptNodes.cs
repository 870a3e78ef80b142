// Stands in for Windows PowerShell's engine (System.Management.Automation): the expression parts
// of parsed script and how each is worked out, with PowerShell's rules for mixing strings and
// numbers, comparing without regard to case, and reaching members through PSObject.
namespace System.Management.Automation
{
  using System;
  using System.Collections;
  using System.Collections.Generic;
  using System.Globalization;
  using System.Reflection;
  using System.Text;
  using System.Text.RegularExpressions;

  internal static partial class ScriptEngine
  {
    internal abstract class Node
    {
      internal abstract object Eval(Scope scope);
    }

    internal sealed class ConstantNode : Node
    {
      internal object Value;

      internal ConstantNode(object value)
      {
        Value = value;
      }

      internal override object Eval(Scope scope)
      {
        return Value;
      }
    }

    internal sealed class VariableNode : Node
    {
      private string name;

      internal VariableNode(string name)
      {
        this.name = name;
      }

      internal override object Eval(Scope scope)
      {
        return scope.Get(name);
      }
    }

    internal sealed class ScriptBlockNode : Node
    {
      private string text;

      internal ScriptBlockNode(string text)
      {
        this.text = text;
      }

      internal override object Eval(Scope scope)
      {
        return new ScriptBlock(text, scope.Runspace);
      }
    }

    internal sealed class ArrayNode : Node
    {
      private List<Node> items;

      internal ArrayNode(List<Node> items)
      {
        this.items = items;
      }

      internal override object Eval(Scope scope)
      {
        object[] values = new object[items.Count];
        for (int i = 0; i < values.Length; i++) values[i] = items[i].Eval(scope);
        return values;
      }
    }

    internal sealed class HashtableNode : Node
    {
      private List<KeyValuePair<Node, Node>> entries;

      internal HashtableNode(List<KeyValuePair<Node, Node>> entries)
      {
        this.entries = entries;
      }

      internal override object Eval(Scope scope)
      {
        Hashtable table = new Hashtable(StringComparer.OrdinalIgnoreCase);
        foreach (KeyValuePair<Node, Node> entry in entries)
          table[Unwrap(entry.Key.Eval(scope))] = entry.Value.Eval(scope);
        return table;
      }
    }

    /// <summary>(...), $(...) and @(...): the output of the statements, one value or an array.</summary>
    internal sealed class SubExpressionNode : Node
    {
      private Block block;
      private bool alwaysArray;

      internal SubExpressionNode(Block block, bool alwaysArray)
      {
        this.block = block;
        this.alwaysArray = alwaysArray;
      }

      internal override object Eval(Scope scope)
      {
        List<object> results = RunStatements(scope, block);
        if (alwaysArray) return results.ToArray();
        if (results.Count == 0) return null;
        if (results.Count == 1) return results[0];
        return results.ToArray();
      }
    }

    internal sealed class ExpandableStringNode : Node
    {
      private List<Node> parts;

      internal ExpandableStringNode(List<Node> parts)
      {
        this.parts = parts;
      }

      internal override object Eval(Scope scope)
      {
        StringBuilder text = new StringBuilder();
        foreach (Node part in parts) text.Append(ToText(part.Eval(scope)));
        return text.ToString();
      }
    }

    internal sealed class MemberNode : Node
    {
      private Node target;
      private string name;

      internal MemberNode(Node target, string name)
      {
        this.target = target;
        this.name = name;
      }

      internal override object Eval(Scope scope)
      {
        return GetMember(target.Eval(scope), name);
      }
    }

    internal sealed class MethodNode : Node
    {
      private Node target;
      private string name;
      private List<Node> arguments;

      internal MethodNode(Node target, string name, List<Node> arguments)
      {
        this.target = target;
        this.name = name;
        this.arguments = arguments;
      }

      internal override object Eval(Scope scope)
      {
        object value = target.Eval(scope);
        object[] args = new object[arguments.Count];
        for (int i = 0; i < args.Length; i++) args[i] = Unwrap(arguments[i].Eval(scope));
        object obj = Unwrap(value);
        if (obj == null) throw Fail(new NullReferenceException("You cannot call a method on a null-valued expression."), "InvokeMethodOnNull");
        foreach (MethodInfo method in obj.GetType().GetMethods(BindingFlags.Public | BindingFlags.Instance))
        {
          if (!string.Equals(method.Name, name, StringComparison.OrdinalIgnoreCase)) continue;
          ParameterInfo[] parameters = method.GetParameters();
          if (parameters.Length != args.Length) continue;
          object[] converted = new object[args.Length];
          bool fits = true;
          for (int i = 0; i < args.Length && fits; i++)
          {
            try { converted[i] = ConvertTo(args[i], parameters[i].ParameterType); }
            catch (Exception) { fits = false; }
          }
          if (fits) return method.Invoke(obj, converted);
        }
        throw Fail(new MissingMethodException("Method invocation failed because [" + obj.GetType().FullName + "] doesn't contain a method named '" + name + "'."), "MethodNotFound");
      }
    }

    internal sealed class IndexNode : Node
    {
      private Node target;
      private Node index;

      internal IndexNode(Node target, Node index)
      {
        this.target = target;
        this.index = index;
      }

      internal override object Eval(Scope scope)
      {
        object value = Unwrap(target.Eval(scope));
        object key = Unwrap(index.Eval(scope));
        if (value == null) return null;
        IDictionary dictionary = value as IDictionary;
        if (dictionary != null) return dictionary[key];
        int at = (int)ConvertTo(key, typeof(int));
        string text = value as string;
        if (text != null)
        {
          if (at < 0) at += text.Length;
          return at >= 0 && at < text.Length ? (object)text[at] : null;
        }
        IList list = value as IList;
        if (list != null)
        {
          if (at < 0) at += list.Count;
          return at >= 0 && at < list.Count ? list[at] : null;
        }
        return at == 0 || at == -1 ? value : null;
      }
    }

    internal sealed class UnaryNode : Node
    {
      private string op;
      private Node operand;

      internal UnaryNode(string op, Node operand)
      {
        this.op = op;
        this.operand = operand;
      }

      internal override object Eval(Scope scope)
      {
        object value = operand.Eval(scope);
        if (op == "not") return !IsTrue(value);
        return Arithmetic("-", 0, value);
      }
    }

    internal sealed class BinaryNode : Node
    {
      private string op;
      private Node left;
      private Node right;

      internal BinaryNode(string op, Node left, Node right)
      {
        this.op = op;
        this.left = left;
        this.right = right;
      }

      internal override object Eval(Scope scope)
      {
        if (op == "and") return IsTrue(left.Eval(scope)) && IsTrue(right.Eval(scope));
        if (op == "or") return IsTrue(left.Eval(scope)) || IsTrue(right.Eval(scope));
        object a = left.Eval(scope);
        object b = right.Eval(scope);
        switch (op)
        {
          case "..":
            {
              int from = (int)ConvertTo(AsNumber(a), typeof(int)), to = (int)ConvertTo(AsNumber(b), typeof(int));
              object[] range = new object[Math.Abs(to - from) + 1];
              for (int i = 0; i < range.Length; i++) range[i] = from <= to ? from + i : from - i;
              return range;
            }
          case "+":
          case "-":
          case "*":
          case "/":
          case "%":
            return Arithmetic(op, a, b);
          default:
            return Compare(op, a, b);
        }
      }
    }

    // ---- value rules ----

    internal static object Unwrap(object value)
    {
      PSObject psObject = value as PSObject;
      if (psObject == null) return value;
      return psObject.BaseObject is PSCustomObject ? psObject : psObject.BaseObject;
    }

    /// <summary>The property of that name, through PSObject (so note properties count), or of each item of an array.</summary>
    internal static object GetMember(object value, string name)
    {
      if (value == null) return null;
      object bare = Unwrap(value);
      if (bare is ICollection && string.Equals(name, "Count", StringComparison.OrdinalIgnoreCase) && !(bare is IDictionary && ((IDictionary)bare).Contains(name)))
        return ((ICollection)bare).Count;
      if (bare is object[])
      {
        PSPropertyInfo own = PSObject.AsPSObject(bare).Properties[name];
        if (own != null) return own.Value;
        List<object> values = new List<object>();
        foreach (object item in (object[])bare) values.Add(GetMember(item, name));
        return values.ToArray();
      }
      IDictionary dictionary = bare as IDictionary;
      if (dictionary != null && dictionary.Contains(name)) return dictionary[name];
      PSPropertyInfo property = PSObject.AsPSObject(value).Properties[name];
      return property == null ? null : property.Value;
    }

    internal static bool IsTrue(object value)
    {
      value = Unwrap(value);
      if (value == null) return false;
      if (value is bool) return (bool)value;
      if (value is SwitchParameter) return ((SwitchParameter)value).IsPresent;
      string text = value as string;
      if (text != null) return text.Length > 0;
      if (IsNumber(value)) return Convert.ToDouble(value, CultureInfo.InvariantCulture) != 0;
      ICollection collection = value as ICollection;
      if (collection != null)
      {
        if (collection.Count == 0) return false;
        if (collection.Count == 1) { foreach (object item in collection) return IsTrue(item); }
      }
      return true;
    }

    internal static bool IsNumber(object value)
    {
      return value is int || value is long || value is double || value is float || value is decimal || value is short || value is byte || value is uint || value is ulong || value is ushort || value is sbyte;
    }

    private static bool IsIntegral(object value)
    {
      return value is int || value is long || value is short || value is byte || value is uint || value is ushort || value is sbyte;
    }

    /// <summary>A number from a number, a numeric string, a bool, or null (0); else an error.</summary>
    private static object AsNumber(object value)
    {
      value = Unwrap(value);
      if (value == null) return 0;
      if (IsNumber(value)) return value;
      if (value is bool) return (bool)value ? 1 : 0;
      if (value is char) return (int)(char)value;
      string text = value as string;
      if (text != null)
      {
        object number = Parser.ParseNumber(text.Trim());
        if (number != null) return number;
        if (text.Trim().Length == 0) return 0;
      }
      throw Fail(new InvalidCastException("Cannot convert value \"" + value + "\" to a number."), "InvalidCastToNumber");
    }

    private static object Arithmetic(string op, object a, object b)
    {
      a = Unwrap(a);
      b = Unwrap(b);
      if (op == "+")
      {
        if (a is string) return (string)a + ToText(b);
        if (a is object[])
        {
          List<object> joined = new List<object>((object[])a);
          if (Unwrap(b) is object[]) joined.AddRange((object[])Unwrap(b)); else joined.Add(b);
          return joined.ToArray();
        }
      }
      if (op == "*" && a is string)
      {
        StringBuilder repeated = new StringBuilder();
        int times = Convert.ToInt32(AsNumber(b), CultureInfo.InvariantCulture);
        for (int i = 0; i < times; i++) repeated.Append((string)a);
        return repeated.ToString();
      }
      object x = AsNumber(a);
      object y = AsNumber(b);
      if (x is decimal || y is decimal)
      {
        decimal dx = Convert.ToDecimal(x, CultureInfo.InvariantCulture), dy = Convert.ToDecimal(y, CultureInfo.InvariantCulture);
        switch (op)
        {
          case "+": return dx + dy;
          case "-": return dx - dy;
          case "*": return dx * dy;
          case "/": return dx / dy;
          default: return dx % dy;
        }
      }
      if (IsIntegral(x) && IsIntegral(y))
      {
        long lx = Convert.ToInt64(x, CultureInfo.InvariantCulture), ly = Convert.ToInt64(y, CultureInfo.InvariantCulture);
        double exact;
        switch (op)
        {
          case "+": exact = (double)lx + ly; break;
          case "-": exact = (double)lx - ly; break;
          case "*": exact = (double)lx * ly; break;
          case "/":
            if (ly == 0) throw Fail(new DivideByZeroException("Attempted to divide by zero."), "RuntimeException");
            if (lx % ly != 0) return (double)lx / ly;
            exact = lx / ly;
            break;
          default:
            if (ly == 0) throw Fail(new DivideByZeroException("Attempted to divide by zero."), "RuntimeException");
            exact = lx % ly;
            break;
        }
        if (exact >= int.MinValue && exact <= int.MaxValue) return (int)exact;
        if (exact >= long.MinValue && exact <= long.MaxValue) return (long)exact;
        return exact;
      }
      double fx = Convert.ToDouble(x, CultureInfo.InvariantCulture), fy = Convert.ToDouble(y, CultureInfo.InvariantCulture);
      switch (op)
      {
        case "+": return fx + fy;
        case "-": return fx - fy;
        case "*": return fx * fy;
        case "/": return fx / fy;
        default: return fx % fy;
      }
    }

    /// <summary>
    /// -eq, -ne, -gt, -ge, -lt, -le, -like, -notlike, -match, -notmatch. The left value decides
    /// how the right one is read; text compares without regard to case. With an array on the
    /// left the items that pass are returned.
    /// </summary>
    private static object Compare(string op, object a, object b)
    {
      a = Unwrap(a);
      b = Unwrap(b);
      object[] many = a as object[];
      if (many != null)
      {
        List<object> passing = new List<object>();
        foreach (object item in many)
          if ((bool)Compare(op, item, b)) passing.Add(item);
        return passing.ToArray();
      }
      switch (op)
      {
        case "like":
        case "notlike":
          {
            string pattern = "^" + Regex.Escape(ToText(b)).Replace("\\*", ".*").Replace("\\?", ".") + "$";
            bool like = Regex.IsMatch(ToText(a), pattern, RegexOptions.IgnoreCase | RegexOptions.Singleline);
            return op == "like" ? like : !like;
          }
        case "match":
        case "notmatch":
          {
            bool match = Regex.IsMatch(ToText(a), ToText(b), RegexOptions.IgnoreCase);
            return op == "match" ? match : !match;
          }
      }
      int order;
      if (a == null || b == null)
      {
        if (op == "eq") return a == null && b == null;
        if (op == "ne") return !(a == null && b == null);
        order = a == null ? (b == null ? 0 : -1) : 1;
      }
      else if (IsNumber(a) || (a is bool && !(b is string)))
      {
        double x = Convert.ToDouble(AsNumber(a), CultureInfo.InvariantCulture);
        double y;
        try { y = Convert.ToDouble(AsNumber(b), CultureInfo.InvariantCulture); }
        catch (RuntimeException)
        {
          if (op == "eq") return false;
          if (op == "ne") return true;
          throw;
        }
        order = x.CompareTo(y);
      }
      else if (a is string)
        order = string.Compare((string)a, ToText(b), StringComparison.OrdinalIgnoreCase);
      else if (a is DateTime)
        order = ((DateTime)a).CompareTo((DateTime)ConvertTo(b, typeof(DateTime)));
      else if (a is IComparable && a.GetType().IsInstanceOfType(b))
        order = ((IComparable)a).CompareTo(b);
      else
      {
        bool same = a.Equals(b) || string.Equals(ToText(a), ToText(b), StringComparison.OrdinalIgnoreCase);
        if (op == "eq") return same;
        if (op == "ne") return !same;
        order = string.Compare(ToText(a), ToText(b), StringComparison.OrdinalIgnoreCase);
      }
      switch (op)
      {
        case "eq": return order == 0;
        case "ne": return order != 0;
        case "gt": return order > 0;
        case "ge": return order >= 0;
        case "lt": return order < 0;
        default: return order <= 0;
      }
    }

    /// <summary>Text of a value as PowerShell shows it: numbers in the invariant culture, arrays joined by blanks.</summary>
    internal static string ToText(object value)
    {
      value = Unwrap(value);
      if (value == null) return "";
      object[] many = value as object[];
      if (many != null)
      {
        string[] parts = new string[many.Length];
        for (int i = 0; i < many.Length; i++) parts[i] = ToText(many[i]);
        return string.Join(" ", parts);
      }
      IFormattable formattable = value as IFormattable;
      if (formattable != null) return formattable.ToString(null, CultureInfo.InvariantCulture);
      return value.ToString();
    }

    internal static RuntimeException Fail(Exception exception, string errorId)
    {
      return new RuntimeException(new ErrorRecord(exception, errorId, ErrorCategory.InvalidOperation, null));
    }
  }
}
