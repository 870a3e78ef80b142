// Stands in for Windows PowerShell's engine (System.Management.Automation): the commands a
// runspace knows (the cmdlets of its configuration's assemblies, found by their CmdletAttribute,
// and the engine's own Set-Location, Get-Location, Write-Output, Out-Default and Out-Null).
namespace System.Management.Automation
{
  using System;
  using System.Collections;
  using System.Collections.Generic;
  using System.IO;
  using System.Management.Automation.Runspaces;
  using System.Reflection;
  using System.Text;

  internal sealed class CommandTable
  {
    private Dictionary<string, Type> commands = new Dictionary<string, Type>(StringComparer.OrdinalIgnoreCase);

    internal CommandTable(RunspaceConfiguration configuration)
    {
      AddAssembly(typeof(CommandTable).Assembly);
      commands["cd"] = typeof(SetLocationCommand);
      commands["echo"] = typeof(WriteOutputCommand);
      foreach (AssemblyConfigurationEntry entry in configuration.Assemblies)
        AddAssembly(Load(entry));
    }

    /// <summary>An assembly already loaded under the entry's name, else its file, else its name.</summary>
    private static Assembly Load(AssemblyConfigurationEntry entry)
    {
      foreach (Assembly loaded in AppDomain.CurrentDomain.GetAssemblies())
      {
        if (loaded.IsDynamic) continue;
        if (string.Equals(loaded.FullName, entry.Name, StringComparison.OrdinalIgnoreCase)
          || (!string.IsNullOrEmpty(entry.FileName) && string.Equals(loaded.Location, Path.GetFullPath(entry.FileName), StringComparison.OrdinalIgnoreCase)))
          return loaded;
      }
      if (!string.IsNullOrEmpty(entry.FileName) && File.Exists(entry.FileName))
        return Assembly.LoadFrom(entry.FileName);
      return Assembly.Load(entry.Name);
    }

    private void AddAssembly(Assembly assembly)
    {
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
        if (type == null || type.IsAbstract || !typeof(Cmdlet).IsAssignableFrom(type)) continue;
        object[] attributes = type.GetCustomAttributes(typeof(CmdletAttribute), false);
        if (attributes.Length == 0) continue;
        CmdletAttribute cmdlet = (CmdletAttribute)attributes[0];
        commands[cmdlet.VerbName + "-" + cmdlet.NounName] = type;
      }
    }

    /// <summary>Adds the cmdlets of an assembly entry added to an open runspace (Add-PSSnapin).</summary>
    internal void Add(AssemblyConfigurationEntry entry)
    {
      AddAssembly(Load(entry));
    }

    internal Type Find(string name)
    {
      Type type;
      return commands.TryGetValue(name, out type) ? type : null;
    }
  }

  [Cmdlet("Set", "Location")]
  internal sealed class SetLocationCommand : Cmdlet
  {
    [Parameter(Position = 0)]
    public string Path { get; set; }

    protected override void ProcessRecord()
    {
      ExecutionContext context = ((InternalHost)CommandRuntime.Host).Context;
      string target = string.IsNullOrEmpty(Path) ? Environment.GetFolderPath(Environment.SpecialFolder.UserProfile) : Path;
      if (target.StartsWith("FileSystem::", StringComparison.OrdinalIgnoreCase)) target = target.Substring("FileSystem::".Length);
      context.SessionState.Path.SetLocation(target);
    }
  }

  [Cmdlet("Get", "Location")]
  internal sealed class GetLocationCommand : Cmdlet
  {
    protected override void ProcessRecord()
    {
      WriteObject(((InternalHost)CommandRuntime.Host).Context.SessionState.Path.CurrentLocation);
    }
  }

  [Cmdlet("Write", "Output")]
  internal sealed class WriteOutputCommand : Cmdlet
  {
    [Parameter(Position = 0, ValueFromPipeline = true, ValueFromRemainingArguments = true)]
    public PSObject[] InputObject { get; set; }

    protected override void ProcessRecord()
    {
      if (InputObject == null) return;
      foreach (PSObject item in InputObject) WriteObject(item, true);
    }
  }

  [Cmdlet("Out", "Null")]
  internal sealed class OutNullCommand : Cmdlet
  {
    [Parameter(ValueFromPipeline = true)]
    public PSObject InputObject { get; set; }
  }

  /// <summary>
  /// Shows objects on the host: an error record as an error line, text and numbers as they are,
  /// and other objects as a list of their properties.
  /// </summary>
  [Cmdlet("Out", "Default")]
  internal sealed class OutDefaultCommand : Cmdlet
  {
    [Parameter(ValueFromPipeline = true)]
    public PSObject InputObject { get; set; }

    protected override void ProcessRecord()
    {
      if (InputObject == null) return;
      Host.PSHostUserInterface ui = CommandRuntime.Host.UI;
      object value = InputObject.BaseObject;
      ErrorRecord error = value as ErrorRecord;
      if (error == null && value is RuntimeException) error = ((RuntimeException)value).ErrorRecord;
      if (error != null)
      {
        ui.WriteErrorLine(error.ToString());
        return;
      }
      if (value is string || value.GetType().IsPrimitive || value is decimal || value is DateTime || value is Enum)
      {
        ui.WriteLine(ScriptEngine.ToText(value));
        return;
      }
      List<PSPropertyInfo> properties = new List<PSPropertyInfo>(InputObject.Properties);
      if (properties.Count == 0)
      {
        ui.WriteLine(value.ToString());
        return;
      }
      int width = 0;
      foreach (PSPropertyInfo property in properties) width = Math.Max(width, property.Name.Length);
      ui.WriteLine();
      foreach (PSPropertyInfo property in properties)
      {
        object shown;
        try { shown = property.Value; }
        catch (Exception e) { shown = e.InnerException != null ? e.InnerException.Message : e.Message; }
        ui.WriteLine(property.Name.PadRight(width) + " : " + ScriptEngine.ToText(shown));
      }
    }
  }
}
