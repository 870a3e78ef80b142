// Stands in for Windows PowerShell's Out-String (Microsoft.PowerShell.Commands.Utility) with its
// default formatting: all input objects become one string, lines ending in CRLF as on Windows.
// Text and numbers stand as they are; objects of up to four properties form a table (a blank
// line, the header, a line of dashes, one row per object, two blank lines; numbers right-aligned),
// objects of more properties a list of "Name : Value" lines. ValnoVo's Send-Mail formats the
// piped objects with it ("$args[0] | out-string") and cuts the table at those line breaks.
namespace System.Management.Automation
{
  using System;
  using System.Collections.Generic;
  using System.Text;

  [Cmdlet("Out", "String")]
  internal sealed class OutStringCommand : Cmdlet
  {
    private const string NewLine = "\r\n";
    private readonly List<PSObject> objects = new List<PSObject>();

    [Parameter(ValueFromPipeline = true)]
    public PSObject InputObject { get; set; }

    protected override void ProcessRecord()
    {
      if (InputObject != null) objects.Add(InputObject);
    }

    protected override void EndProcessing()
    {
      StringBuilder text = new StringBuilder();
      int i = 0;
      while (i < objects.Count)
      {
        object value = objects[i].BaseObject;
        List<PSPropertyInfo> properties = new List<PSPropertyInfo>(objects[i].Properties);
        if (IsScalar(value) || properties.Count == 0)
        {
          text.Append(ScriptEngine.ToText(value)).Append(NewLine);
          i++;
          continue;
        }
        // the objects that follow with the same property names share one table or list
        int end = i + 1;
        while (end < objects.Count && SameShape(properties, objects[end])) end++;
        if (properties.Count <= 4) Table(text, properties, i, end);
        else List(text, properties, i, end);
        i = end;
      }
      WriteObject(text.ToString());
    }

    private static bool IsScalar(object value)
    {
      return value is string || value.GetType().IsPrimitive || value is decimal || value is DateTime || value is Enum;
    }

    private static bool SameShape(List<PSPropertyInfo> properties, PSObject other)
    {
      if (IsScalar(other.BaseObject)) return false;
      List<PSPropertyInfo> others = new List<PSPropertyInfo>(other.Properties);
      if (others.Count != properties.Count) return false;
      for (int i = 0; i < others.Count; i++)
        if (!string.Equals(others[i].Name, properties[i].Name, StringComparison.OrdinalIgnoreCase)) return false;
      return true;
    }

    private static object ValueOf(PSObject item, string name)
    {
      try
      {
        PSPropertyInfo property = item.Properties[name];
        return property == null ? null : property.Value;
      }
      catch (Exception e)
      {
        return e.InnerException != null ? e.InnerException.Message : e.Message;
      }
    }

    private static bool IsNumber(object value)
    {
      if (value is PSObject) value = ((PSObject)value).BaseObject;
      return value != null && (value is decimal || (value.GetType().IsPrimitive && !(value is bool) && !(value is char)));
    }

    private void Table(StringBuilder text, List<PSPropertyInfo> properties, int start, int end)
    {
      int columns = properties.Count;
      string[,] cells = new string[end - start, columns];
      int[] widths = new int[columns];
      bool[] right = new bool[columns];
      for (int c = 0; c < columns; c++)
      {
        widths[c] = properties[c].Name.Length;
        right[c] = true;
        for (int r = start; r < end; r++)
        {
          object value = ValueOf(objects[r], properties[c].Name);
          string cell = value == null ? "" : ScriptEngine.ToText(value);
          cells[r - start, c] = cell;
          widths[c] = Math.Max(widths[c], cell.Length);
          if (value != null && !IsNumber(value)) right[c] = false;
        }
      }
      text.Append(NewLine);
      StringBuilder header = new StringBuilder(), dashes = new StringBuilder();
      for (int c = 0; c < columns; c++)
      {
        if (c > 0) { header.Append(' '); dashes.Append(' '); }
        string name = properties[c].Name;
        header.Append(right[c] ? name.PadLeft(widths[c]) : name.PadRight(widths[c]));
        string line = new string('-', name.Length);
        dashes.Append(right[c] ? line.PadLeft(widths[c]) : line.PadRight(widths[c]));
      }
      text.Append(header.ToString().TrimEnd()).Append(NewLine);
      text.Append(dashes.ToString().TrimEnd()).Append(NewLine);
      for (int r = 0; r < end - start; r++)
      {
        StringBuilder row = new StringBuilder();
        for (int c = 0; c < columns; c++)
        {
          if (c > 0) row.Append(' ');
          row.Append(right[c] ? cells[r, c].PadLeft(widths[c]) : cells[r, c].PadRight(widths[c]));
        }
        text.Append(row.ToString().TrimEnd()).Append(NewLine);
      }
      text.Append(NewLine).Append(NewLine);
    }

    private void List(StringBuilder text, List<PSPropertyInfo> properties, int start, int end)
    {
      int width = 0;
      foreach (PSPropertyInfo property in properties) width = Math.Max(width, property.Name.Length);
      text.Append(NewLine);
      for (int r = start; r < end; r++)
      {
        foreach (PSPropertyInfo property in properties)
        {
          object value = ValueOf(objects[r], property.Name);
          text.Append(property.Name.PadRight(width)).Append(" : ").Append(value == null ? "" : ScriptEngine.ToText(value)).Append(NewLine);
        }
        text.Append(NewLine);
      }
      text.Append(NewLine);
    }
  }
}
