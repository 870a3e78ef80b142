// Stands in for Windows PowerShell's engine (System.Management.Automation): runspaces, their
// configuration (the snap-ins and assemblies whose cmdlets they offer), pipelines and commands.
namespace System.Management.Automation.Runspaces
{
  using System;
  using System.Collections;
  using System.Collections.Generic;
  using System.Collections.ObjectModel;
  using System.Management.Automation.Host;

  [Flags]
  public enum PipelineResultTypes
  {
    None = 0,
    Output = 1,
    Error = 2
  }

  public abstract class RunspaceConfigurationEntry
  {
    private string name;
    private PSSnapInInfo snapIn;

    protected RunspaceConfigurationEntry(string name)
    {
      if (string.IsNullOrEmpty(name)) throw new ArgumentNullException("name");
      this.name = name;
    }

    public string Name { get { return name; } }

    /// <summary>The snap-in the entry came with, or null when it was added on its own.</summary>
    public PSSnapInInfo PSSnapIn { get { return snapIn; } }

    internal void SetSnapIn(PSSnapInInfo info)
    {
      snapIn = info;
    }
  }

  /// <summary>An assembly whose cmdlets the runspace offers.</summary>
  public sealed class AssemblyConfigurationEntry : RunspaceConfigurationEntry
  {
    private string fileName;

    public AssemblyConfigurationEntry(string name, string fileName) : base(name)
    {
      this.fileName = fileName;
    }

    internal string FileName { get { return fileName; } }
  }

  public sealed class RunspaceConfigurationEntryCollection<T> : IEnumerable<T> where T : RunspaceConfigurationEntry
  {
    private List<T> items = new List<T>();

    internal RunspaceConfigurationEntryCollection()
    {
    }

    public void Append(T item)
    {
      if (item == null) throw new ArgumentNullException("item");
      items.Add(item);
    }

    public IEnumerator<T> GetEnumerator()
    {
      return items.GetEnumerator();
    }

    IEnumerator IEnumerable.GetEnumerator()
    {
      return items.GetEnumerator();
    }
  }

  public abstract class RunspaceConfiguration
  {
    private RunspaceConfigurationEntryCollection<AssemblyConfigurationEntry> assemblies = new RunspaceConfigurationEntryCollection<AssemblyConfigurationEntry>();
    private List<PSSnapInInfo> snapIns = new List<PSSnapInInfo>();

    protected RunspaceConfiguration()
    {
    }

    /// <summary>A configuration with the engine's own commands and no snap-in.</summary>
    public static RunspaceConfiguration Create()
    {
      return new LocalRunspaceConfiguration();
    }

    public virtual RunspaceConfigurationEntryCollection<AssemblyConfigurationEntry> Assemblies
    {
      get { return assemblies; }
    }

    /// <summary>
    /// Adds the registered snap-in of that name and its assembly. A snap-in already added is
    /// not added twice and comes back with a warning.
    /// </summary>
    public PSSnapInInfo AddPSSnapIn(string name, out PSSnapInException warning)
    {
      warning = null;
      if (string.IsNullOrEmpty(name)) throw new ArgumentNullException("name");
      foreach (PSSnapInInfo added in snapIns)
      {
        if (string.Equals(added.Name, name, StringComparison.OrdinalIgnoreCase))
        {
          warning = new PSSnapInException(name, "The snap-in \"" + name + "\" is already loaded.", true);
          return added;
        }
      }
      PSSnapInInfo info = PSSnapInInfo.Find(name);
      AssemblyConfigurationEntry entry = new AssemblyConfigurationEntry(info.AssemblyName, info.ModuleName);
      entry.SetSnapIn(info);
      assemblies.Append(entry);
      snapIns.Add(info);
      return info;
    }
  }

  internal sealed class LocalRunspaceConfiguration : RunspaceConfiguration
  {
  }

  public sealed class RunspaceFactory
  {
    private RunspaceFactory()
    {
    }

    internal static Runspace CreateRunspace()
    {
      return new Runspace(null, RunspaceConfiguration.Create());
    }

    public static Runspace CreateRunspace(PSHost host)
    {
      if (host == null) throw new ArgumentNullException("host");
      return new Runspace(host, RunspaceConfiguration.Create());
    }

    public static Runspace CreateRunspace(RunspaceConfiguration runspaceConfiguration)
    {
      if (runspaceConfiguration == null) throw new ArgumentNullException("runspaceConfiguration");
      return new Runspace(null, runspaceConfiguration);
    }
  }

  /// <summary>A session of the engine: its configuration, host, location and variables.</summary>
  public class Runspace : IDisposable
  {
    [ThreadStatic]
    private static Runspace defaultRunspace;

    private RunspaceConfiguration configuration;
    private ExecutionContext context;
    private CommandTable commands;
    private bool opened;

    internal Runspace(PSHost host, RunspaceConfiguration configuration)
    {
      this.configuration = configuration;
      context = new ExecutionContext(this, host);
    }

    /// <summary>The runspace that script blocks run in on this thread when none is given.</summary>
    public static Runspace DefaultRunspace
    {
      get { return defaultRunspace; }
      set { defaultRunspace = value; }
    }

    public RunspaceConfiguration RunspaceConfiguration { get { return configuration; } }

    internal ExecutionContext Context { get { return context; } }

    /// <summary>Loads the cmdlets of the configuration's assemblies.</summary>
    public void Open()
    {
      if (opened)
        throw new InvalidOperationException("The runspace is already open.");
      commands = new CommandTable(configuration);
      opened = true;
    }

    public Pipeline CreatePipeline()
    {
      return new Pipeline(this);
    }

    internal Pipeline CreatePipeline(string command)
    {
      Pipeline pipeline = new Pipeline(this);
      pipeline.Commands.AddScript(command);
      return pipeline;
    }

    internal CommandTable Commands
    {
      get
      {
        if (!opened)
          throw new InvalidOperationException("The runspace is not open.");
        return commands;
      }
    }

    public void Dispose()
    {
      opened = false;
      if (defaultRunspace == this) defaultRunspace = null;
    }
  }

  public sealed class Command
  {
    private string commandText;
    private bool isScript;
    private PipelineResultTypes mergeError = PipelineResultTypes.None;

    public Command(string command) : this(command, false)
    {
    }

    public Command(string command, bool isScript)
    {
      if (command == null) throw new ArgumentNullException("command");
      commandText = command;
      this.isScript = isScript;
    }

    internal string CommandText { get { return commandText; } }

    internal bool IsScript { get { return isScript; } }

    /// <summary>Sends this command's errors on with its output when myResult is Error and toResult is Output.</summary>
    public void MergeMyResults(PipelineResultTypes myResult, PipelineResultTypes toResult)
    {
      if (myResult == PipelineResultTypes.None && toResult == PipelineResultTypes.None)
      {
        mergeError = PipelineResultTypes.None;
        return;
      }
      if (myResult != PipelineResultTypes.Error || toResult != PipelineResultTypes.Output)
        throw new ArgumentException("Only errors can be merged into output.");
      mergeError = toResult;
    }

    internal bool MergesErrors { get { return mergeError == PipelineResultTypes.Output; } }

    public override string ToString()
    {
      return commandText;
    }
  }

  public sealed class CommandCollection : Collection<Command>
  {
    internal CommandCollection()
    {
    }

    public void Add(string command)
    {
      Add(new Command(command));
    }

    public void AddScript(string scriptContents)
    {
      Add(new Command(scriptContents, true));
    }
  }

  /// <summary>A list of commands run one after the other, each one's output going to the next.</summary>
  public class Pipeline : IDisposable
  {
    private Runspace runspace;
    private CommandCollection commands = new CommandCollection();
    private bool invoked;

    internal Pipeline(Runspace runspace)
    {
      this.runspace = runspace;
    }

    public CommandCollection Commands { get { return commands; } }

    public Collection<PSObject> Invoke()
    {
      return Invoke(null);
    }

    /// <summary>
    /// Runs the commands with the given objects as the first command's input and returns what
    /// the last one wrote. Errors that no command merges into its output go to the host. A
    /// pipeline runs once.
    /// </summary>
    public Collection<PSObject> Invoke(IEnumerable input)
    {
      if (invoked) throw new InvalidOperationException("A pipeline can be invoked only once.");
      invoked = true;
      if (commands.Count == 0) throw new InvalidOperationException("The pipeline has no command.");
      Runspace previous = Runspace.DefaultRunspace;
      if (previous == null) Runspace.DefaultRunspace = runspace;
      try
      {
        List<object> stream = input == null ? null : new List<object>();
        if (input != null)
          foreach (object item in input) stream.Add(item);
        for (int i = 0; i < commands.Count; i++)
        {
          Command command = commands[i];
          stream = ScriptEngine.RunCommand(runspace, command.CommandText, command.IsScript, stream, command.MergesErrors);
        }
        Collection<PSObject> results = new Collection<PSObject>();
        if (stream != null)
          foreach (object item in stream)
            results.Add(item == null ? null : PSObject.AsPSObject(item));
        return results;
      }
      finally
      {
        if (previous == null && Runspace.DefaultRunspace == runspace) Runspace.DefaultRunspace = null;
      }
    }

    public void Dispose()
    {
    }
  }

  /// <summary>A snap-in that could not be added, or a warning about one that was.</summary>
  [Serializable]
  public class PSSnapInException : RuntimeException
  {
    private string snapInName;
    private bool warning;

    public PSSnapInException()
    {
    }

    public PSSnapInException(string message) : base(message)
    {
    }

    public PSSnapInException(string message, Exception innerException) : base(message, innerException)
    {
    }

    internal PSSnapInException(string snapInName, string message, bool warning) : base(message)
    {
      this.snapInName = snapInName;
      this.warning = warning;
    }

    internal string SnapInName { get { return snapInName; } }

    internal bool IsWarning { get { return warning; } }
  }
}
