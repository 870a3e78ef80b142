// Stands in for the Windows PowerShell console in which ValnoVo's cmdlets run: it loads the
// cmdlet assemblies (their snap-in, when they have one), reads input objects from a CSV or text
// file, and runs one pipeline of cmdlets on them, showing what comes out.
//
// usage: ValnoVo.PSHost [options] [--] PIPELINE...
//   --assembly FILE   load the cmdlets of FILE (repeatable; default: ValnoVo.dll beside this program)
//   --snapin NAME     add the registered snap-in NAME (repeatable)
//   --csv FILE        input: one object per row, with a note property per column (as Import-Csv); '-' reads standard input
//   --delimiter C     the CSV field separator (default ',')
//   --typed           CSV values that read as numbers become numbers instead of text
//   --lines FILE      input: each line of FILE as a string ('-' reads standard input)
//   --location DIR    the session's current location (default: the current folder)
//   --script TEXT     the pipeline as one text, instead of the arguments after the options
//   --install         write what ValnoVo's and PowerShell's installers write (HKLM: ValnoVo's PathName, this
//                     program's folder; PowerShell's console path, this program) and stop
//   -NoExit           as powershell.exe -NoExit (a drill-down's new console): after the pipeline, run each
//                     line read from standard input as another pipeline, until its end
//   PIPELINE          commands and arguments as in PowerShell, e.g. Out-Chart -Gallery Bar -Output out.png;
//                     an argument '|' starts the next command
// Exit code: 0 when the pipeline ran, 1 when it stopped with an error, 2 for a usage error.
namespace ValnoVo.PSHost
{
  using System;
  using System.Collections.Generic;
  using System.Globalization;
  using System.IO;
  using System.Management.Automation;
  using System.Management.Automation.Runspaces;
  using System.Reflection;
  using System.Text;

  internal static class Program
  {
    [STAThread]
    private static int Main(string[] args)
    {
      List<string> assemblies = new List<string>();
      List<string> snapIns = new List<string>();
      string csv = null;
      string lines = null;
      char delimiter = ',';
      bool typed = false;
      string location = null;
      string script = null;
      bool noExit = false;
      List<string> pipelineArgs = new List<string>();
      try
      {
        int i = 0;
        for (; i < args.Length; i++)
        {
          string arg = args[i];
          if (arg == "--") { i++; break; }
          if (arg == "-NoExit") { noExit = true; continue; }
          if (!arg.StartsWith("--", StringComparison.Ordinal)) break;
          switch (arg)
          {
            case "--assembly": assemblies.Add(Next(args, ref i)); break;
            case "--snapin": snapIns.Add(Next(args, ref i)); break;
            case "--csv": csv = Next(args, ref i); break;
            case "--lines": lines = Next(args, ref i); break;
            case "--delimiter":
              string d = Next(args, ref i);
              delimiter = d == "\\t" ? '\t' : d[0];
              break;
            case "--typed": typed = true; break;
            case "--location": location = Next(args, ref i); break;
            case "--script": script = Next(args, ref i); break;
            case "--help": Usage(Console.Out); return 0;
            case "--install": Install(); return 0;
            default: throw new ArgumentException("Unknown option " + arg);
          }
        }
        for (; i < args.Length; i++) pipelineArgs.Add(args[i]);
        if (script == null)
        {
          if (pipelineArgs.Count == 0) throw new ArgumentException("No pipeline to run.");
          script = JoinArguments(pipelineArgs);
        }
        if (assemblies.Count == 0 && snapIns.Count == 0)
        {
          string valnovo = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ValnoVo.dll");
          if (File.Exists(valnovo)) assemblies.Add(valnovo);
        }
      }
      catch (ArgumentException e)
      {
        Console.Error.WriteLine(e.Message);
        Usage(Console.Error);
        return 2;
      }

      try
      {
        RunspaceConfiguration configuration = RunspaceConfiguration.Create();
        foreach (string file in assemblies) AddAssembly(configuration, file);
        foreach (string name in snapIns) AddSnapIn(configuration, name);

        List<object> input = null;
        if (csv != null) input = ReadCsv(csv, delimiter, typed);
        else if (lines != null) input = new List<object>(ReadLines(lines));

        using (Runspace runspace = RunspaceFactory.CreateRunspace(configuration))
        {
          runspace.Open();
          Runspace.DefaultRunspace = runspace;
          if (location != null)
            using (Pipeline setLocation = runspace.CreatePipeline())
            {
              setLocation.Commands.AddScript("Set-Location '" + location.Replace("'", "''") + "'");
              setLocation.Invoke();
            }
          using (Pipeline pipeline = runspace.CreatePipeline())
          {
            pipeline.Commands.AddScript(script);
            pipeline.Commands.Add("Out-Default");
            pipeline.Invoke(input);
          }
          string line;
          while (noExit && (line = Console.In.ReadLine()) != null)
          {
            if (line.Trim().Length == 0) continue;
            using (Pipeline next = runspace.CreatePipeline())
            {
              next.Commands.AddScript(line);
              next.Commands.Add("Out-Default");
              try
              {
                next.Invoke();
              }
              catch (RuntimeException e)
              {
                Console.Error.WriteLine(e.ErrorRecord.ToString());
              }
            }
          }
        }
        return 0;
      }
      catch (RuntimeException e)
      {
        ErrorRecord record = e.ErrorRecord;
        Console.Error.WriteLine(record.ToString());
        if (record.InvocationInfo != null) Console.Error.WriteLine(record.InvocationInfo.PositionMessage);
        if (Environment.GetEnvironmentVariable("PSHOST_TRACE") != null) Console.Error.WriteLine(record.Exception);
        return 1;
      }
      catch (Exception e)
      {
        Console.Error.WriteLine(e);
        return 1;
      }
    }

    /// <summary>
    /// Stands in for ValnoVo's installer: its registry value PathName under HKLM\Software\ValnoVo,
    /// LLC\ValnoVo\1.0 (Settings.RegistryKeyName; Mono's registry here), the application folder
    /// that ValnoVo reads at start (ChartLicense -> Settings.AppPath: its Maps folder, ValnoVo.psc1,
    /// the wizard files). The folder is this program's, where the build puts ValnoVo.dll. Also
    /// PowerShell's installer's value: the console program's path (this program).
    /// </summary>
    private static void Install()
    {
      string folder = AppDomain.CurrentDomain.BaseDirectory.TrimEnd(Path.DirectorySeparatorChar);
      using (Microsoft.Win32.RegistryKey key = Microsoft.Win32.Registry.LocalMachine.CreateSubKey(@"Software\ValnoVo, LLC\ValnoVo\1.0"))
        key.SetValue("PathName", folder);
      // PowerShell's console, which a drill-down starts for its script (PowershellSource.DrillDown)
      using (Microsoft.Win32.RegistryKey key = Microsoft.Win32.Registry.LocalMachine.CreateSubKey(@"SOFTWARE\Microsoft\PowerShell\1\ShellIds\Microsoft.PowerShell"))
        key.SetValue("Path", Assembly.GetEntryAssembly().Location);
      Console.WriteLine("ValnoVo installed in " + folder);
    }

    private static string Next(string[] args, ref int i)
    {
      if (i + 1 >= args.Length) throw new ArgumentException("Option " + args[i] + " needs a value.");
      return args[++i];
    }

    private static void Usage(TextWriter writer)
    {
      writer.WriteLine("usage: ValnoVo.PSHost [--assembly FILE]... [--snapin NAME]... [--csv FILE [--delimiter C] [--typed] | --lines FILE]");
      writer.WriteLine("                      [--location DIR] (--script TEXT | [--] COMMAND [ARGS...] [| COMMAND [ARGS...]]...)");
      writer.WriteLine("example: ValnoVo.PSHost --csv sales.csv Out-Chart -Gallery Bar -Values Sales -Output chart.png");
    }

    /// <summary>
    /// The arguments as script text: parameter names, '|', numbers, lists and values written in
    /// script syntax ({...}, @{...}, $..., quoted) stay as they are; other text is quoted, so a
    /// value with blanks stays one argument.
    /// </summary>
    private static string JoinArguments(List<string> args)
    {
      StringBuilder text = new StringBuilder();
      for (int i = 0; i < args.Count; i++)
      {
        string arg = args[i];
        if (i > 0) text.Append(' ');
        bool plain = arg.Length > 0 && arg.IndexOfAny(new char[] { ' ', '\t', '\'', '"', ';', '(', ')', '{', '}', '#', '`' }) < 0;
        bool script = arg == "|" || arg.StartsWith("{", StringComparison.Ordinal) || arg.StartsWith("@{", StringComparison.Ordinal)
          || arg.StartsWith("@(", StringComparison.Ordinal) || arg.StartsWith("(", StringComparison.Ordinal) || arg.StartsWith("$", StringComparison.Ordinal)
          || arg.StartsWith("'", StringComparison.Ordinal) || arg.StartsWith("\"", StringComparison.Ordinal);
        if (plain || script)
          text.Append(arg);
        else
          text.Append('\'').Append(arg.Replace("'", "''")).Append('\'');
      }
      return text.ToString();
    }

    /// <summary>Adds an assembly's snap-in when it has one, else the assembly's cmdlets alone.</summary>
    private static void AddAssembly(RunspaceConfiguration configuration, string file)
    {
      string path = Path.GetFullPath(file);
      Assembly assembly = Assembly.LoadFrom(path);
      Type[] types;
      try
      {
        types = assembly.GetTypes();
      }
      catch (ReflectionTypeLoadException e)
      {
        types = e.Types;
      }
      foreach (Type type in types)
      {
        if (type != null && !type.IsAbstract && typeof(PSSnapIn).IsAssignableFrom(type))
        {
          AddSnapIn(configuration, ((PSSnapIn)Activator.CreateInstance(type)).Name);
          return;
        }
      }
      configuration.Assemblies.Append(new AssemblyConfigurationEntry(assembly.FullName, path));
    }

    private static void AddSnapIn(RunspaceConfiguration configuration, string name)
    {
      PSSnapInException warning;
      configuration.AddPSSnapIn(name, out warning);
      if (warning != null) Console.Error.WriteLine("WARNING: " + warning.Message);
    }

    private static TextReader Open(string file)
    {
      return file == "-" ? Console.In : new StreamReader(file, Encoding.UTF8, true);
    }

    private static IEnumerable<string> ReadLines(string file)
    {
      using (TextReader reader = Open(file))
      {
        string line;
        while ((line = reader.ReadLine()) != null) yield return line;
      }
    }

    /// <summary>
    /// Rows of a CSV file as objects, read as Import-Csv reads them; typed turns number-like
    /// values into numbers.
    /// </summary>
    private static List<object> ReadCsv(string file, char delimiter, bool typed)
    {
      List<object> rows = new List<object>();
      using (TextReader reader = Open(file))
      {
        foreach (PSObject row in ImportCsvCommand.ReadRows(reader, delimiter))
        {
          if (typed)
          {
            foreach (PSPropertyInfo property in row.Properties)
              property.Value = Typed((string)property.Value);
          }
          rows.Add(row);
        }
      }
      return rows;
    }

    private static object Typed(string value)
    {
      if (value == null) return null;
      int integer;
      if (int.TryParse(value, NumberStyles.Integer, CultureInfo.InvariantCulture, out integer)) return integer;
      double number;
      if (double.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out number)) return number;
      return value;
    }
  }
}
