// Stands in for Windows PowerShell's engine (System.Management.Automation): a script block, the
// text of a piece of script that the engine runs on request, with $_ and $args set.
namespace System.Management.Automation
{
  using System;
  using System.Collections.Generic;
  using System.Collections.ObjectModel;
  using System.Management.Automation.Runspaces;

  public class ScriptBlock
  {
    private string text;
    private Runspace origin;
    private ScriptEngine.Block parsed;

    internal ScriptBlock(string text, Runspace origin)
    {
      this.text = text;
      this.origin = origin;
    }

    /// <summary>Runs the block with $args set to the arguments and returns everything it wrote.</summary>
    public Collection<PSObject> Invoke(params object[] args)
    {
      Collection<PSObject> results = new Collection<PSObject>();
      foreach (object item in Run(null, null, args))
        results.Add(item == null ? null : PSObject.AsPSObject(item));
      return results;
    }

    /// <summary>Runs the block: null when it wrote nothing, the one object it wrote, or an array.</summary>
    public object InvokeReturnAsIs(params object[] args)
    {
      List<object> results = Run(null, null, args);
      if (results.Count == 0) return null;
      if (results.Count == 1) return results[0];
      return results.ToArray();
    }

    /// <summary>
    /// Runs the block with $_ set to dollarUnder and $input to input. One result comes back
    /// as a PSObject, several as a PSObject around an array, none as null.
    /// </summary>
    internal object InvokeRaw(object dollarUnder, object input, object[] args)
    {
      List<object> results = Run(dollarUnder, input, args);
      if (results.Count == 0) return null;
      if (results.Count == 1) return results[0] == null ? null : PSObject.AsPSObject(results[0]);
      return new PSObject(results.ToArray());
    }

    private List<object> Run(object dollarUnder, object input, object[] args)
    {
      if (parsed == null) parsed = ScriptEngine.Parse(text);
      Runspace runspace = Runspace.DefaultRunspace ?? origin;
      List<object> inputList = null;
      if (input != null)
      {
        inputList = new List<object>();
        foreach (object item in ScriptEngine.Enumerate(input)) inputList.Add(item);
      }
      return ScriptEngine.RunBlock(runspace, parsed, dollarUnder, inputList, args ?? new object[0], false);
    }

    public override string ToString()
    {
      return text;
    }
  }
}
