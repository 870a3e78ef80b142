// Stands in for Windows PowerShell's engine (System.Management.Automation): running parsed script.
// Statements run in order; the elements of a pipeline run one after the other, each command
// getting the previous one's output as its input. A cmdlet is made, its parameters are bound,
// and its BeginProcessing, ProcessRecord (once for each input object) and EndProcessing run.
namespace System.Management.Automation
{
  using System;
  using System.Collections;
  using System.Collections.Generic;
  using System.Management.Automation.Runspaces;

  internal static partial class ScriptEngine
  {
    /// <summary>The variables seen by running script: $_, $input, $args, locals, then the session's.</summary>
    internal sealed class Scope
    {
      private Dictionary<string, object> locals = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
      private bool global;

      internal Scope(Runspace runspace, object dollarUnder, List<object> input, object[] args, bool global, bool mergeErrors)
      {
        Runspace = runspace;
        DollarUnder = dollarUnder;
        Input = input;
        Args = args ?? new object[0];
        this.global = global;
        MergeErrors = mergeErrors;
      }

      internal Runspace Runspace;
      internal object DollarUnder;
      internal List<object> Input;
      internal object[] Args;
      internal bool MergeErrors;

      internal object Get(string name)
      {
        switch (name.ToLowerInvariant())
        {
          case "_": return DollarUnder;
          case "input": return Input == null ? new object[0] : Input.ToArray();
          case "args": return Args;
          case "true": return true;
          case "false": return false;
          case "null": return null;
        }
        if (name.StartsWith("env:", StringComparison.OrdinalIgnoreCase))
          return Environment.GetEnvironmentVariable(name.Substring(4));
        object value;
        if (locals.TryGetValue(name, out value)) return value;
        if (Runspace != null) return Runspace.Context.SessionState.PSVariable.GetValue(name);
        return null;
      }

      /// <summary>Script run by a pipeline sets session variables; a script block sets its own.</summary>
      internal void Set(string name, object value)
      {
        if (global && Runspace != null)
          Runspace.Context.SessionState.PSVariable.Set(name, value);
        else
          locals[name] = value;
      }
    }

    /// <summary>Runs one command of a Pipeline: script text, or a command by name.</summary>
    internal static List<object> RunCommand(Runspace runspace, string text, bool isScript, List<object> input, bool mergeErrors)
    {
      if (isScript)
        return RunBlock(runspace, Parse(text), null, input, null, mergeErrors, true);
      Statement statement = new Statement { Line = text, LineStart = 0 };
      statement.Elements.Add(new CommandElement { Name = text, Offset = 0 });
      Scope scope = new Scope(runspace, null, input, null, true, mergeErrors);
      return RunPipeline(scope, statement, input);
    }

    internal static List<object> RunBlock(Runspace runspace, Block block, object dollarUnder, List<object> input, object[] args, bool mergeErrors)
    {
      return RunBlock(runspace, block, dollarUnder, input, args, mergeErrors, false);
    }

    private static List<object> RunBlock(Runspace runspace, Block block, object dollarUnder, List<object> input, object[] args, bool mergeErrors, bool global)
    {
      return RunStatements(new Scope(runspace, dollarUnder, input, args, global, mergeErrors), block);
    }

    internal static List<object> RunStatements(Scope scope, Block block)
    {
      List<object> output = new List<object>();
      foreach (Statement statement in block.Statements)
      {
        // Only the first command of the first statement reads the pipeline's input; $input
        // stays readable in every statement.
        List<object> input = statement == block.Statements[0] ? scope.Input : null;
        List<object> results = RunPipeline(scope, statement, input);
        if (statement.AssignTo != null)
        {
          scope.Set(statement.AssignTo, results.Count == 0 ? null : results.Count == 1 ? results[0] : results.ToArray());
          if (statement.PassThru) output.AddRange(results);
        }
        else
          output.AddRange(results);
      }
      return output;
    }

    private static List<object> RunPipeline(Scope scope, Statement statement, List<object> input)
    {
      List<object> stream = input;
      int count = statement.Elements.Count;
      for (int i = 0; i < count; i++)
      {
        Element element = statement.Elements[i];
        ExpressionElement expression = element as ExpressionElement;
        if (expression != null)
        {
          stream = new List<object>();
          foreach (object item in Enumerate(expression.Expression.Eval(scope)))
            stream.Add(item);
          continue;
        }
        CommandElement command = (CommandElement)element;
        InvocationInfo invocation = new InvocationInfo(command.Name, statement.Line, element.Offset - statement.LineStart, i + 1, count, "");
        stream = RunCmdlet(scope, command, invocation, i == 0 ? stream : (stream ?? new List<object>()));
      }
      return stream ?? new List<object>();
    }

    /// <summary>The items of a value sent down a pipeline: an array or list gives its items, anything else itself.</summary>
    internal static IEnumerable Enumerate(object value)
    {
      if (value == null) return new object[0];
      object bare = value is PSObject ? ((PSObject)value).BaseObject : value;
      if (bare is string || bare is IDictionary) return new object[] { value };
      IEnumerable items = bare as IEnumerable;
      return items ?? new object[] { value };
    }

    private static List<object> RunCmdlet(Scope scope, CommandElement element, InvocationInfo invocation, List<object> input)
    {
      if (scope.Runspace == null)
        throw Fail(new InvalidOperationException("There is no runspace to run the command '" + element.Name + "' in."), "NoRunspace");
      if (element.Name == "&")
        return CallOperator(scope, element, input);
      Type type = scope.Runspace.Commands.Find(element.Name);
      if (type == null)
        throw new RuntimeException(new ErrorRecord(new InvalidOperationException("The term '" + element.Name + "' is not recognized as a cmdlet, function, operable program, or script file."), "CommandNotFoundException", ErrorCategory.ObjectNotFound, element.Name));
      Cmdlet cmdlet = (Cmdlet)Activator.CreateInstance(type);
      CommandRuntime runtime = new CommandRuntime(scope.Runspace, cmdlet, invocation, scope.MergeErrors);
      cmdlet.CommandRuntime = runtime;
      cmdlet.SetInvocation(invocation);
      ParameterBinder binder = new ParameterBinder(cmdlet, scope.Runspace.Context.EngineHost);
      List<KeyValuePair<Argument, object>> arguments = new List<KeyValuePair<Argument, object>>();
      foreach (Argument argument in element.Arguments)
        arguments.Add(new KeyValuePair<Argument, object>(argument, argument.Value == null ? null : argument.Value.Eval(scope)));
      try
      {
        binder.BindArguments(arguments, input != null && input.Count > 0);
        cmdlet.DoBeginProcessing();
        if (input == null)
        {
          binder.CheckMandatory(false);
          cmdlet.DoProcessRecord();
        }
        else
        {
          foreach (object item in input)
          {
            binder.BindPipelineObject(item);
            cmdlet.DoProcessRecord();
          }
        }
        cmdlet.DoEndProcessing();
      }
      catch (RuntimeException e)
      {
        e.ErrorRecord.SetInvocationInfo(invocation);
        throw;
      }
      catch (Exception e)
      {
        Exception inner = e is System.Reflection.TargetInvocationException && e.InnerException != null ? e.InnerException : e;
        ErrorRecord record = new ErrorRecord(inner, inner.GetType().Name + "," + type.FullName, ErrorCategory.NotSpecified, null);
        record.SetInvocationInfo(invocation);
        throw new RuntimeException(record);
      }
      return runtime.Output;
    }

    /// <summary>&amp; {script} args or &amp; name args: runs a script block, or the named command.</summary>
    private static List<object> CallOperator(Scope scope, CommandElement element, List<object> input)
    {
      object target = Unwrap(element.Arguments[0].Value.Eval(scope));
      ScriptBlock block = target as ScriptBlock;
      List<object> args = new List<object>();
      for (int i = 1; i < element.Arguments.Count; i++)
      {
        Argument argument = element.Arguments[i];
        if (argument.ParameterName != null) args.Add(argument.ParameterText);
        if (argument.Value != null) args.Add(argument.Value.Eval(scope));
      }
      if (block != null)
        return RunBlock(scope.Runspace, Parse(block.ToString()), null, input, args.ToArray(), scope.MergeErrors);
      CommandElement named = new CommandElement { Name = ToText(target), Offset = element.Offset };
      for (int i = 1; i < element.Arguments.Count; i++) named.Arguments.Add(element.Arguments[i]);
      Statement statement = new Statement { Line = named.Name, LineStart = element.Offset };
      statement.Elements.Add(named);
      return RunPipeline(scope, statement, input);
    }

    /// <summary>Where a running cmdlet's output, errors and warnings go.</summary>
    private sealed class CommandRuntime : ICommandRuntime
    {
      private Runspace runspace;
      private Cmdlet cmdlet;
      private InvocationInfo invocation;
      private bool mergeErrors;
      internal List<object> Output = new List<object>();

      internal CommandRuntime(Runspace runspace, Cmdlet cmdlet, InvocationInfo invocation, bool mergeErrors)
      {
        this.runspace = runspace;
        this.cmdlet = cmdlet;
        this.invocation = invocation;
        this.mergeErrors = mergeErrors;
      }

      public Host.PSHost Host { get { return runspace.Context.EngineHost; } }

      public void WriteObject(object sendToPipeline)
      {
        Output.Add(sendToPipeline);
      }

      public void WriteObject(object sendToPipeline, bool enumerateCollection)
      {
        if (!enumerateCollection)
        {
          Output.Add(sendToPipeline);
          return;
        }
        foreach (object item in Enumerate(sendToPipeline)) Output.Add(item);
      }

      /// <summary>An error merged into output travels on as its record; otherwise the host shows it.</summary>
      public void WriteError(ErrorRecord errorRecord)
      {
        errorRecord.SetInvocationInfo(invocation);
        if (mergeErrors)
          Output.Add(errorRecord);
        else
          Host.UI.WriteErrorLine(cmdlet.MyInvocation.InvocationName + " : " + errorRecord);
      }

      public void WriteWarning(string text)
      {
        Host.UI.WriteWarningLine(text);
      }

      public void ThrowTerminatingError(ErrorRecord errorRecord)
      {
        errorRecord.SetInvocationInfo(invocation);
        throw new RuntimeException(errorRecord);
      }
    }
  }
}
