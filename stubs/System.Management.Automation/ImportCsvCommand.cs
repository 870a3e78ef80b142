// Stands in for Windows PowerShell's Import-Csv (Microsoft.PowerShell.Commands.Utility): reads a
// CSV file (header row, optional #TYPE line, "..." quoting) into one object per row with a note
// property per column, each value a string, as PowerShell gives them. A gadget that re-runs the
// earlier commands of its pipeline (Import-Csv data.csv | Out-Chart -Refresh ...) reads the file
// again through it.
[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("ValnoVo.PSHost")]

namespace System.Management.Automation
{
  using System;
  using System.Collections.Generic;
  using System.IO;
  using System.Text;

  [Cmdlet("Import", "Csv")]
  internal sealed class ImportCsvCommand : Cmdlet
  {
    [Parameter(Position = 0, Mandatory = true)]
    public string Path { get; set; }

    [Parameter(Position = 1)]
    public char Delimiter { get; set; }

    protected override void ProcessRecord()
    {
      string file = Path;
      if (!System.IO.Path.IsPathRooted(file))
      {
        string location = ((InternalHost)CommandRuntime.Host).Context.SessionState.Path.CurrentLocation.Path;
        file = System.IO.Path.Combine(location, file);
      }
      char delimiter = Delimiter == '\0' ? ',' : Delimiter;
      using (TextReader reader = new StreamReader(file))
      {
        foreach (PSObject row in ReadRows(reader, delimiter))
          WriteObject(row);
      }
    }

    /// <summary>
    /// The rows after the header row (a leading "#TYPE" line is skipped), one object each with a
    /// note property per column; a row with fewer fields leaves the rest null. The host program
    /// reads its --csv file through it too.
    /// </summary>
    internal static IEnumerable<PSObject> ReadRows(TextReader reader, char delimiter)
    {
      string[] header = null;
      List<string> fields;
      while ((fields = ReadRecord(reader, delimiter)) != null)
      {
        if (header == null)
        {
          if (fields.Count > 0 && fields[0].StartsWith("#TYPE", StringComparison.OrdinalIgnoreCase)) continue;
          header = fields.ToArray();
          continue;
        }
        if (fields.Count == 1 && fields[0].Length == 0) continue;
        PSObject row = new PSObject();
        for (int i = 0; i < header.Length; i++)
          row.Properties.Add(new PSNoteProperty(header[i], i < fields.Count ? fields[i] : null));
        yield return row;
      }
    }

    /// <summary>One record: fields split at the delimiter, with "..." quoting (doubled quotes, line breaks inside).</summary>
    private static List<string> ReadRecord(TextReader reader, char delimiter)
    {
      int ch = reader.Read();
      if (ch < 0) return null;
      List<string> fields = new List<string>();
      StringBuilder field = new StringBuilder();
      bool quoted = false;
      while (true)
      {
        if (ch < 0)
        {
          fields.Add(field.ToString());
          return fields;
        }
        char c = (char)ch;
        if (quoted)
        {
          if (c == '"')
          {
            if (reader.Peek() == '"') { field.Append('"'); reader.Read(); }
            else quoted = false;
          }
          else
            field.Append(c);
        }
        else if (c == '"')
          quoted = true;
        else if (c == delimiter)
        {
          fields.Add(field.ToString());
          field.Length = 0;
        }
        else if (c == '\r' || c == '\n')
        {
          if (c == '\r' && reader.Peek() == '\n') reader.Read();
          fields.Add(field.ToString());
          return fields;
        }
        else
          field.Append(c);
        ch = reader.Read();
      }
    }
  }
}
