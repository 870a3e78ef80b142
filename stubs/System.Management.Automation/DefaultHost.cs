// Stands in for Windows PowerShell's engine (System.Management.Automation): the plain console host
// that a runspace uses when it is made without a host of the program's own. It reads from and
// writes to the process console.
namespace System.Management.Automation
{
  using System;
  using System.Collections.Generic;
  using System.Collections.ObjectModel;
  using System.Globalization;
  using System.Management.Automation.Host;
  using System.Security;
  using System.Threading;

  internal sealed class DefaultHost : PSHost
  {
    private static readonly Guid id = Guid.NewGuid();
    private CultureInfo culture = Thread.CurrentThread.CurrentCulture;
    private CultureInfo uiCulture = Thread.CurrentThread.CurrentUICulture;
    private ConsoleUserInterface ui = new ConsoleUserInterface();

    public override CultureInfo CurrentCulture { get { return culture; } }

    public override CultureInfo CurrentUICulture { get { return uiCulture; } }

    public override Guid InstanceId { get { return id; } }

    public override string Name { get { return "Default Host"; } }

    public override PSHostUserInterface UI { get { return ui; } }

    public override Version Version { get { return new Version(1, 0); } }

    public override void EnterNestedPrompt()
    {
      throw new NotSupportedException();
    }

    public override void ExitNestedPrompt()
    {
      throw new NotSupportedException();
    }

    public override void NotifyBeginApplication()
    {
    }

    public override void NotifyEndApplication()
    {
    }

    public override void SetShouldExit(int exitCode)
    {
    }
  }

  internal sealed class ConsoleUserInterface : PSHostUserInterface
  {
    private ConsoleRawUserInterface raw = new ConsoleRawUserInterface();

    public override PSHostRawUserInterface RawUI { get { return raw; } }

    /// <summary>Asks for each field on its own line; the answers come back by field name.</summary>
    public override Dictionary<string, PSObject> Prompt(string caption, string message, Collection<FieldDescription> descriptions)
    {
      WriteCaption(caption, message);
      Dictionary<string, PSObject> answers = new Dictionary<string, PSObject>();
      foreach (FieldDescription field in descriptions)
      {
        Console.Out.Write((field.Label.Length > 0 ? field.Label : field.Name) + ": ");
        string answer = Console.In.ReadLine();
        if (answer == null) return null;
        answers[field.Name] = PSObject.AsPSObject(answer);
      }
      return answers;
    }

    /// <summary>
    /// Lists the choices and reads an answer: the hot key after '&amp;', the label, or the number
    /// of the choice. An empty answer or the end of input takes the default.
    /// </summary>
    public override int PromptForChoice(string caption, string message, Collection<ChoiceDescription> choices, int defaultChoice)
    {
      WriteCaption(caption, message);
      for (int i = 0; i < choices.Count; i++)
        Console.Out.WriteLine("[{0}] {1}{2}", i + 1, choices[i].Label.Replace("&", ""), i == defaultChoice ? " (default)" : "");
      while (true)
      {
        Console.Out.Write("? ");
        string answer = Console.In.ReadLine();
        if (answer == null || answer.Trim().Length == 0)
        {
          if (defaultChoice >= 0) return defaultChoice;
          if (answer == null) throw new PromptingException("No choice was made.");
          continue;
        }
        answer = answer.Trim();
        int number;
        if (int.TryParse(answer, NumberStyles.Integer, CultureInfo.InvariantCulture, out number) && number >= 1 && number <= choices.Count)
          return number - 1;
        for (int i = 0; i < choices.Count; i++)
        {
          string label = choices[i].Label;
          int amp = label.IndexOf('&');
          if (amp >= 0 && amp + 1 < label.Length && string.Equals(label.Substring(amp + 1, 1), answer, StringComparison.OrdinalIgnoreCase))
            return i;
          if (string.Equals(label.Replace("&", ""), answer, StringComparison.OrdinalIgnoreCase))
            return i;
        }
      }
    }

    public override PSCredential PromptForCredential(string caption, string message, string userName, string targetName)
    {
      return PromptForCredential(caption, message, userName, targetName, PSCredentialTypes.Default, PSCredentialUIOptions.Default);
    }

    public override PSCredential PromptForCredential(string caption, string message, string userName, string targetName, PSCredentialTypes allowedCredentialTypes, PSCredentialUIOptions options)
    {
      WriteCaption(caption, message);
      if (string.IsNullOrEmpty(userName))
      {
        Console.Out.Write("User: ");
        userName = Console.In.ReadLine();
        if (string.IsNullOrEmpty(userName)) return null;
      }
      Console.Out.Write("Password for " + userName + ": ");
      return new PSCredential(userName, ReadLineAsSecureString());
    }

    public override string ReadLine()
    {
      return Console.In.ReadLine();
    }

    public override SecureString ReadLineAsSecureString()
    {
      SecureString secure = new SecureString();
      string line = Console.In.ReadLine() ?? "";
      foreach (char ch in line)
        secure.AppendChar(ch);
      secure.MakeReadOnly();
      return secure;
    }

    public override void Write(string value)
    {
      Console.Out.Write(value);
    }

    public override void Write(ConsoleColor foregroundColor, ConsoleColor backgroundColor, string value)
    {
      Console.Out.Write(value);
    }

    public override void WriteLine(string value)
    {
      Console.Out.WriteLine(value);
    }

    public override void WriteDebugLine(string message)
    {
      Console.Out.WriteLine("DEBUG: " + message);
    }

    public override void WriteErrorLine(string value)
    {
      Console.Error.WriteLine(value);
    }

    public override void WriteProgress(long sourceId, ProgressRecord record)
    {
    }

    public override void WriteVerboseLine(string message)
    {
      Console.Out.WriteLine("VERBOSE: " + message);
    }

    public override void WriteWarningLine(string message)
    {
      Console.Error.WriteLine("WARNING: " + message);
    }

    private static void WriteCaption(string caption, string message)
    {
      if (!string.IsNullOrEmpty(caption)) Console.Out.WriteLine(caption);
      if (!string.IsNullOrEmpty(message)) Console.Out.WriteLine(message);
    }
  }

  /// <summary>Console window state kept in memory: nothing here draws on a real screen buffer.</summary>
  internal sealed class ConsoleRawUserInterface : PSHostRawUserInterface
  {
    private Size bufferSize = new Size(120, 3000);
    private Size windowSize = new Size(120, 50);
    private Coordinates cursor;
    private Coordinates window;
    private string title = "";

    public override ConsoleColor BackgroundColor { get; set; }

    public override Size BufferSize { get { return bufferSize; } set { bufferSize = value; } }

    public override Coordinates CursorPosition { get { return cursor; } set { cursor = value; } }

    public override int CursorSize { get; set; }

    public override ConsoleColor ForegroundColor { get; set; }

    public override bool KeyAvailable { get { return false; } }

    public override Size MaxPhysicalWindowSize { get { return windowSize; } }

    public override Size MaxWindowSize { get { return windowSize; } }

    public override Coordinates WindowPosition { get { return window; } set { window = value; } }

    public override Size WindowSize { get { return windowSize; } set { windowSize = value; } }

    public override string WindowTitle { get { return title; } set { title = value ?? ""; } }

    public override void FlushInputBuffer()
    {
    }

    public override BufferCell[,] GetBufferContents(Rectangle rectangle)
    {
      throw new NotSupportedException();
    }

    public override KeyInfo ReadKey(ReadKeyOptions options)
    {
      int ch = Console.In.Read();
      if (ch < 0) throw new PromptingException("The end of input was reached.");
      return new KeyInfo { Character = (char)ch };
    }

    public override void ScrollBufferContents(Rectangle source, Coordinates destination, Rectangle clip, BufferCell fill)
    {
      throw new NotSupportedException();
    }

    public override void SetBufferContents(Coordinates origin, BufferCell[,] contents)
    {
      throw new NotSupportedException();
    }

    public override void SetBufferContents(Rectangle rectangle, BufferCell fill)
    {
      throw new NotSupportedException();
    }
  }

  /// <summary>A prompt that could not be answered.</summary>
  internal sealed class PromptingException : RuntimeException
  {
    internal PromptingException(string message) : base(message)
    {
    }
  }
}
