// Stands in for Windows PowerShell's engine (System.Management.Automation): the host interfaces a
// program implements to give the engine a user interface, their value types, credentials and
// progress records, and the plain console host used when a runspace is made without a host.
namespace System.Management.Automation.Host
{
  using System;
  using System.Collections.Generic;
  using System.Collections.ObjectModel;
  using System.Globalization;
  using System.Security;

  public abstract class PSHost
  {
    protected PSHost()
    {
    }

    public abstract CultureInfo CurrentCulture { get; }

    public abstract CultureInfo CurrentUICulture { get; }

    public abstract Guid InstanceId { get; }

    public abstract string Name { get; }

    public abstract PSHostUserInterface UI { get; }

    public abstract Version Version { get; }

    public abstract void EnterNestedPrompt();

    public abstract void ExitNestedPrompt();

    public abstract void NotifyBeginApplication();

    public abstract void NotifyEndApplication();

    public abstract void SetShouldExit(int exitCode);
  }

  public abstract class PSHostUserInterface
  {
    protected PSHostUserInterface()
    {
    }

    public abstract PSHostRawUserInterface RawUI { get; }

    public abstract Dictionary<string, PSObject> Prompt(string caption, string message, Collection<FieldDescription> descriptions);

    public abstract int PromptForChoice(string caption, string message, Collection<ChoiceDescription> choices, int defaultChoice);

    public abstract PSCredential PromptForCredential(string caption, string message, string userName, string targetName);

    public abstract PSCredential PromptForCredential(string caption, string message, string userName, string targetName, PSCredentialTypes allowedCredentialTypes, PSCredentialUIOptions options);

    public abstract string ReadLine();

    public abstract SecureString ReadLineAsSecureString();

    public abstract void Write(string value);

    public abstract void Write(ConsoleColor foregroundColor, ConsoleColor backgroundColor, string value);

    public virtual void WriteLine()
    {
      WriteLine("");
    }

    public abstract void WriteLine(string value);

    public virtual void WriteLine(ConsoleColor foregroundColor, ConsoleColor backgroundColor, string value)
    {
      Write(foregroundColor, backgroundColor, value + Environment.NewLine);
    }

    public abstract void WriteDebugLine(string message);

    public abstract void WriteErrorLine(string value);

    public abstract void WriteProgress(long sourceId, ProgressRecord record);

    public abstract void WriteVerboseLine(string message);

    public abstract void WriteWarningLine(string message);
  }

  public abstract class PSHostRawUserInterface
  {
    protected PSHostRawUserInterface()
    {
    }

    public abstract ConsoleColor BackgroundColor { get; set; }

    public abstract Size BufferSize { get; set; }

    public abstract Coordinates CursorPosition { get; set; }

    public abstract int CursorSize { get; set; }

    public abstract ConsoleColor ForegroundColor { get; set; }

    public abstract bool KeyAvailable { get; }

    public abstract Size MaxPhysicalWindowSize { get; }

    public abstract Size MaxWindowSize { get; }

    public abstract Coordinates WindowPosition { get; set; }

    public abstract Size WindowSize { get; set; }

    public abstract string WindowTitle { get; set; }

    public abstract void FlushInputBuffer();

    public abstract BufferCell[,] GetBufferContents(Rectangle rectangle);

    public abstract KeyInfo ReadKey(ReadKeyOptions options);

    public abstract void ScrollBufferContents(Rectangle source, Coordinates destination, Rectangle clip, BufferCell fill);

    public abstract void SetBufferContents(Coordinates origin, BufferCell[,] contents);

    public abstract void SetBufferContents(Rectangle rectangle, BufferCell fill);
  }

  [Flags]
  public enum ReadKeyOptions
  {
    AllowCtrlC = 1,
    NoEcho = 2,
    IncludeKeyDown = 4,
    IncludeKeyUp = 8
  }

  public struct BufferCell
  {
  }

  public struct Coordinates
  {
  }

  public struct Rectangle
  {
  }

  public struct Size
  {
    public Size(int width, int height) : this()
    {
      Width = width;
      Height = height;
    }

    public int Width { get; set; }

    public int Height { get; set; }

  }

  public struct KeyInfo
  {
    public char Character { get; set; }
  }

  public sealed class ChoiceDescription
  {
    private string label;
    private string helpMessage;

    public ChoiceDescription(string label)
    {
      if (string.IsNullOrEmpty(label)) throw new ArgumentNullException("label");
      this.label = label;
    }

    public ChoiceDescription(string label, string helpMessage) : this(label)
    {
      this.helpMessage = helpMessage ?? "";
    }

    /// <summary>The text of the choice; an '&amp;' marks its hot key.</summary>
    public string Label { get { return label; } }
  }

  public class FieldDescription
  {
    private string name;
    private string label = "";

    public FieldDescription(string name)
    {
      if (string.IsNullOrEmpty(name)) throw new ArgumentNullException("name");
      this.name = name;
    }

    public string Name { get { return name; } }

    public string Label { get { return label; } set { label = value ?? ""; } }
  }
}

namespace System.Management.Automation
{
  using System;
  using System.Net;
  using System.Security;

  [Flags]
  public enum PSCredentialTypes
  {
    Generic = 1,
    Domain = 2,
    Default = 3
  }

  [Flags]
  public enum PSCredentialUIOptions
  {
    None = 0,
    ValidateUserNameSyntax = 1,
    AlwaysPrompt = 2,
    ReadOnlyUserName = 3,
    Default = 1
  }

  public sealed class PSCredential
  {
    private string userName;
    private SecureString password;

    public PSCredential(string userName, SecureString password)
    {
      if (string.IsNullOrEmpty(userName)) throw new ArgumentNullException("userName");
      if (password == null) throw new ArgumentNullException("password");
      this.userName = userName;
      this.password = password;
    }

    public string UserName { get { return userName; } }

    public SecureString Password { get { return password; } }

    /// <summary>The credential as a NetworkCredential; "DOMAIN\user" is split into domain and user.</summary>
    public NetworkCredential GetNetworkCredential()
    {
      string domain = "";
      string user = userName;
      int slash = user.IndexOf('\\');
      if (slash >= 0)
      {
        domain = user.Substring(0, slash);
        user = user.Substring(slash + 1);
      }
      return new NetworkCredential(user, password, domain);
    }
  }

  /// <summary>The progress of an activity, as a host is told of it.</summary>
  public class ProgressRecord
  {
    internal ProgressRecord()
    {
    }
  }
}
