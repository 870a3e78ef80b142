// Stands in for Windows PowerShell's engine (System.Management.Automation): the session state of a
// runspace (current location, variables), the engine's execution context that cmdlets reach
// through their host, and the invocation details of a running cmdlet.
namespace System.Management.Automation
{
  using System;
  using System.Collections.Generic;
  using System.Globalization;
  using System.IO;
  using System.Management.Automation.Host;
  using System.Management.Automation.Runspaces;

  public class ProviderInfo
  {
    private string name;

    internal ProviderInfo(string name)
    {
      this.name = name;
    }

    public string Name { get { return name; } }

    public override string ToString()
    {
      return name;
    }
  }

  /// <summary>A location: only the file system provider exists in this engine.</summary>
  public sealed class PathInfo
  {
    internal static readonly ProviderInfo FileSystem = new ProviderInfo("FileSystem");
    private string path;

    internal PathInfo(string path)
    {
      this.path = path;
    }

    public string Path { get { return path; } }

    public string ProviderPath { get { return path; } }

    public ProviderInfo Provider { get { return FileSystem; } }

    public override string ToString()
    {
      return path;
    }
  }

  public sealed class PathIntrinsics
  {
    private string location;

    internal PathIntrinsics(string location)
    {
      this.location = location;
    }

    public PathInfo CurrentLocation { get { return new PathInfo(location); } }

    public PathInfo CurrentFileSystemLocation { get { return new PathInfo(location); } }

    /// <summary>Moves to a folder given absolute or relative to the current location.</summary>
    internal void SetLocation(string path)
    {
      string full = System.IO.Path.GetFullPath(System.IO.Path.Combine(location, path));
      if (!Directory.Exists(full))
        throw new RuntimeException(new ErrorRecord(new DirectoryNotFoundException("Cannot find path '" + full + "' because it does not exist."), "PathNotFound,SetLocation", ErrorCategory.ObjectNotFound, path));
      location = full;
    }

    /// <summary>A path made absolute against the current location.</summary>
    internal string Resolve(string path)
    {
      return System.IO.Path.GetFullPath(System.IO.Path.Combine(location, path));
    }
  }

  public sealed class PSVariableIntrinsics
  {
    private Dictionary<string, object> variables = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);

    internal PSVariableIntrinsics()
    {
    }

    /// <summary>The variable's value, or null when no such variable is set.</summary>
    public object GetValue(string name)
    {
      object value;
      variables.TryGetValue(name, out value);
      return value;
    }

    internal void Set(string name, object value)
    {
      variables[name] = value;
    }
  }

  public sealed class SessionState
  {
    private PathIntrinsics path;
    private PSVariableIntrinsics variables = new PSVariableIntrinsics();

    internal SessionState(string location)
    {
      path = new PathIntrinsics(location);
    }

    public PathIntrinsics Path { get { return path; } }

    public PSVariableIntrinsics PSVariable { get { return variables; } }
  }

  public class EngineIntrinsics
  {
    private ExecutionContext context;

    internal EngineIntrinsics(ExecutionContext context)
    {
      this.context = context;
    }

    public SessionState SessionState { get { return context.SessionState; } }
  }

  /// <summary>The engine's state for one runspace, reached by cmdlets as Host.Context.</summary>
  internal sealed class ExecutionContext
  {
    private Runspace runspace;
    private SessionState sessionState;
    private EngineIntrinsics engineIntrinsics;
    private InternalHost host;

    internal ExecutionContext(Runspace runspace, PSHost externalHost)
    {
      this.runspace = runspace;
      sessionState = new SessionState(Directory.GetCurrentDirectory());
      engineIntrinsics = new EngineIntrinsics(this);
      host = new InternalHost(externalHost ?? new DefaultHost(), this);
    }

    internal Runspace CurrentRunspace { get { return runspace; } }

    internal SessionState SessionState { get { return sessionState; } }

    internal EngineIntrinsics EngineIntrinsics { get { return engineIntrinsics; } }

    internal InternalHost EngineHost { get { return host; } }
  }

  /// <summary>
  /// The host that cmdlets see: it hands everything on to the host the runspace was made with and
  /// adds the engine's context.
  /// </summary>
  internal sealed class InternalHost : PSHost
  {
    private PSHost external;
    private ExecutionContext context;

    internal InternalHost(PSHost external, ExecutionContext context)
    {
      this.external = external;
      this.context = context;
    }

    internal ExecutionContext Context { get { return context; } }

    internal PSHost ExternalHost { get { return external; } }

    public override CultureInfo CurrentCulture { get { return external.CurrentCulture; } }

    public override CultureInfo CurrentUICulture { get { return external.CurrentUICulture; } }

    public override Guid InstanceId { get { return external.InstanceId; } }

    public override string Name { get { return external.Name; } }

    public override PSHostUserInterface UI { get { return external.UI; } }

    public override Version Version { get { return external.Version; } }

    public override void EnterNestedPrompt()
    {
      external.EnterNestedPrompt();
    }

    public override void ExitNestedPrompt()
    {
      external.ExitNestedPrompt();
    }

    public override void NotifyBeginApplication()
    {
      external.NotifyBeginApplication();
    }

    public override void NotifyEndApplication()
    {
      external.NotifyEndApplication();
    }

    public override void SetShouldExit(int exitCode)
    {
      external.SetShouldExit(exitCode);
    }
  }

  public class InvocationInfo
  {
    private string line;
    private int offset;
    private int pipelineLength;
    private int pipelinePosition;
    private string scriptName;
    private string commandName;

    internal InvocationInfo(string commandName, string line, int offset, int pipelinePosition, int pipelineLength, string scriptName)
    {
      this.commandName = commandName;
      this.line = line ?? "";
      this.offset = offset;
      this.pipelinePosition = pipelinePosition;
      this.pipelineLength = pipelineLength;
      this.scriptName = scriptName ?? "";
    }

    internal string InvocationName { get { return commandName; } }

    /// <summary>The text of the whole command line this command is part of.</summary>
    public string Line { get { return line; } }

    /// <summary>Position of this command in its pipeline, from 1.</summary>
    public int PipelinePosition { get { return pipelinePosition; } }

    public int PipelineLength { get { return pipelineLength; } }

    public string ScriptName { get { return scriptName; } }

    /// <summary>"At line:1 char:N" and the line, N being the column of the command, from 1.</summary>
    public string PositionMessage
    {
      get
      {
        string where = scriptName.Length > 0 ? "At " + scriptName + ":1 char:" : "At line:1 char:";
        return where + (offset + 1).ToString(CultureInfo.InvariantCulture) + "\n+ " + line;
      }
    }
  }
}
