// Stands in for Windows PowerShell's engine (System.Management.Automation): the cmdlet base class,
// the attributes that declare cmdlets and their parameters, and SwitchParameter.
namespace System.Management.Automation
{
  using System;
  using System.Management.Automation.Host;

  [AttributeUsage(AttributeTargets.Class)]
  public sealed class CmdletAttribute : Attribute
  {
    private string verbName;
    private string nounName;

    public CmdletAttribute(string verbName, string nounName)
    {
      this.verbName = verbName;
      this.nounName = nounName;
    }

    public string VerbName { get { return verbName; } }

    public string NounName { get { return nounName; } }
  }

  [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property, AllowMultiple = true)]
  public sealed class ParameterAttribute : Attribute
  {
    private int position = int.MinValue;

    public bool Mandatory { get; set; }

    /// <summary>int.MinValue when the parameter is bound by name only.</summary>
    public int Position { get { return position; } set { position = value; } }

    public bool ValueFromPipeline { get; set; }

    public bool ValueFromRemainingArguments { get; set; }
  }

  /// <summary>Marks a PSCredential parameter whose user name may be given as plain text.</summary>
  [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
  public sealed class CredentialAttribute : Attribute
  {
    public CredentialAttribute()
    {
    }
  }

  public static class VerbsData
  {
    public const string Out = "Out";
  }

  [Flags]
  public enum CommandTypes
  {
    Alias = 1,
    Function = 2,
    Filter = 4,
    Cmdlet = 8,
    ExternalScript = 16,
    Application = 32,
    Script = 64,
    All = 127
  }

  public struct SwitchParameter
  {
    private bool isPresent;

    public SwitchParameter(bool isPresent)
    {
      this.isPresent = isPresent;
    }

    public bool IsPresent { get { return isPresent; } }

    public static implicit operator bool(SwitchParameter switchParameter)
    {
      return switchParameter.isPresent;
    }

    public static implicit operator SwitchParameter(bool value)
    {
      return new SwitchParameter(value);
    }

    public override string ToString()
    {
      return isPresent.ToString();
    }
  }

  /// <summary>What a running cmdlet writes to and reads its host from.</summary>
  public interface ICommandRuntime
  {
    PSHost Host { get; }

    void WriteObject(object sendToPipeline);

    void WriteObject(object sendToPipeline, bool enumerateCollection);

    void WriteError(ErrorRecord errorRecord);

    void WriteWarning(string text);

    void ThrowTerminatingError(ErrorRecord errorRecord);
  }

  public abstract class Cmdlet
  {
    private ICommandRuntime commandRuntime;
    private InvocationInfo myInvocation;

    protected Cmdlet()
    {
    }

    public ICommandRuntime CommandRuntime
    {
      get { return commandRuntime; }
      set { commandRuntime = value; }
    }

    /// <summary>How this cmdlet was called: its line, position and place in the pipeline.</summary>
    public InvocationInfo MyInvocation
    {
      get { return myInvocation; }
    }

    internal void SetInvocation(InvocationInfo invocation)
    {
      myInvocation = invocation;
    }

    protected virtual void BeginProcessing()
    {
    }

    protected virtual void ProcessRecord()
    {
    }

    protected virtual void EndProcessing()
    {
    }

    internal void DoBeginProcessing()
    {
      BeginProcessing();
    }

    internal void DoProcessRecord()
    {
      ProcessRecord();
    }

    internal void DoEndProcessing()
    {
      EndProcessing();
    }

    public void WriteObject(object sendToPipeline)
    {
      RequireRuntime().WriteObject(sendToPipeline);
    }

    public void WriteObject(object sendToPipeline, bool enumerateCollection)
    {
      RequireRuntime().WriteObject(sendToPipeline, enumerateCollection);
    }

    public void WriteError(ErrorRecord errorRecord)
    {
      if (errorRecord == null) throw new ArgumentNullException("errorRecord");
      RequireRuntime().WriteError(errorRecord);
    }

    public void WriteWarning(string text)
    {
      RequireRuntime().WriteWarning(text);
    }

    public void ThrowTerminatingError(ErrorRecord errorRecord)
    {
      if (errorRecord == null) throw new ArgumentNullException("errorRecord");
      if (commandRuntime == null) throw new RuntimeException(errorRecord);
      commandRuntime.ThrowTerminatingError(errorRecord);
    }

    private ICommandRuntime RequireRuntime()
    {
      if (commandRuntime == null)
        throw new NotImplementedException("The cmdlet is not running in a pipeline.");
      return commandRuntime;
    }
  }
}
