// Stands in for Windows PowerShell's engine (System.Management.Automation): snap-ins (the installer
// classes that register an assembly of cmdlets, and the lookup of a registered snap-in by name) and
// RunspaceInvoke, which runs script text in a runspace of its own.
namespace System.Management.Automation
{
  using System;
  using System.Collections;
  using System.Collections.ObjectModel;
  using System.Configuration.Install;
  using System.IO;
  using System.Management.Automation.Runspaces;
  using System.Reflection;
  using System.Xml;
  using Microsoft.Win32;

  public abstract class PSInstaller : Installer
  {
    /// <summary>Where Windows PowerShell 1.0 keeps its registered snap-ins, under HKLM.</summary>
    internal const string SnapInsKey = @"Software\Microsoft\PowerShell\1\PowerShellSnapIns";

    internal PSInstaller()
    {
    }

    /// <summary>Writes the snap-in's registry entry.</summary>
    public sealed override void Install(IDictionary stateSaver)
    {
      base.Install(stateSaver);
      using (RegistryKey key = Registry.LocalMachine.CreateSubKey(SnapInsKey + "\\" + RegistryName))
      {
        foreach (DictionaryEntry value in RegistryValues)
          key.SetValue((string)value.Key, value.Value);
      }
    }

    /// <summary>Removes the snap-in's registry entry.</summary>
    public sealed override void Uninstall(IDictionary savedState)
    {
      base.Uninstall(savedState);
      using (RegistryKey key = Registry.LocalMachine.OpenSubKey(SnapInsKey, true))
      {
        if (key != null) key.DeleteSubKeyTree(RegistryName, false);
      }
    }

    public sealed override void Rollback(IDictionary savedState)
    {
      Uninstall(savedState);
    }

    internal abstract string RegistryName { get; }

    internal abstract IDictionary RegistryValues { get; }
  }

  public abstract class PSSnapInInstaller : PSInstaller
  {
    protected PSSnapInInstaller()
    {
    }

    public abstract string Name { get; }

    public abstract string Vendor { get; }

    public abstract string Description { get; }

    internal override string RegistryName { get { return Name; } }

    internal override IDictionary RegistryValues
    {
      get
      {
        Assembly assembly = GetType().Assembly;
        Hashtable values = new Hashtable();
        values["ApplicationBase"] = Path.GetDirectoryName(assembly.Location);
        values["AssemblyName"] = assembly.FullName;
        values["ModuleName"] = assembly.Location;
        values["PowerShellVersion"] = "1.0";
        values["Vendor"] = Vendor;
        values["Description"] = Description;
        values["Version"] = assembly.GetName().Version.ToString();
        return values;
      }
    }
  }

  /// <summary>The class a snap-in assembly derives to name itself; its cmdlets are found by their CmdletAttribute.</summary>
  public abstract class PSSnapIn : PSSnapInInstaller
  {
    protected PSSnapIn()
    {
    }
  }

  public class PSSnapInInfo
  {
    private string name;
    private bool isDefault;
    private string assemblyName;
    private string moduleName;
    private string vendor;
    private string description;

    internal PSSnapInInfo(string name, bool isDefault, string assemblyName, string moduleName, string vendor, string description)
    {
      this.name = name;
      this.isDefault = isDefault;
      this.assemblyName = assemblyName;
      this.moduleName = moduleName;
      this.vendor = vendor;
      this.description = description;
    }

    public string Name { get { return name; } }

    /// <summary>True for the snap-ins that every shell loads by itself; false for added ones.</summary>
    public bool IsDefault { get { return isDefault; } }

    internal string AssemblyName { get { return assemblyName; } }

    internal string ModuleName { get { return moduleName; } }

    internal string Vendor { get { return vendor; } }

    internal string Description { get { return description; } }

    public override string ToString()
    {
      return name;
    }

    /// <summary>
    /// Finds a snap-in by name: first its registry entry (written when it was installed), then a
    /// loaded assembly that holds a PSSnapIn of that name, then the file NAME.dll beside the
    /// program.
    /// </summary>
    internal static PSSnapInInfo Find(string name)
    {
      PSSnapInInfo info = FromRegistry(name);
      if (info != null) return info;
      foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
      {
        try
        {
          info = FromAssembly(assembly, name);
        }
        catch (Exception)
        {
          // An assembly whose types cannot be read holds no usable snap-in.
          info = null;
        }
        if (info != null) return info;
      }
      string file = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, name + ".dll");
      if (File.Exists(file))
      {
        info = FromAssembly(Assembly.LoadFrom(file), name);
        if (info != null) return info;
      }
      throw new PSSnapInException(name, "The Windows PowerShell snap-in '" + name + "' is not installed on this machine.", false);
    }

    private static PSSnapInInfo FromRegistry(string name)
    {
      try
      {
        using (RegistryKey key = Registry.LocalMachine.OpenSubKey(PSInstaller.SnapInsKey + "\\" + name))
        {
          if (key == null) return null;
          string module = key.GetValue("ModuleName") as string;
          if (string.IsNullOrEmpty(module) || !File.Exists(module)) return null;
          return new PSSnapInInfo(name, false, key.GetValue("AssemblyName") as string ?? module, module,
            key.GetValue("Vendor") as string ?? "", key.GetValue("Description") as string ?? "");
        }
      }
      catch (Exception)
      {
        // No registry, or no access to it: the snap-in is looked for in the assemblies instead.
        return null;
      }
    }

    private static PSSnapInInfo FromAssembly(Assembly assembly, string name)
    {
      if (assembly.IsDynamic || assembly == typeof(PSSnapIn).Assembly) return null;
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
        if (type == null || type.IsAbstract || !typeof(PSSnapIn).IsAssignableFrom(type)) continue;
        PSSnapIn snapIn = (PSSnapIn)Activator.CreateInstance(type);
        if (string.Equals(snapIn.Name, name, StringComparison.OrdinalIgnoreCase))
          return new PSSnapInInfo(snapIn.Name, false, assembly.FullName, assembly.Location, snapIn.Vendor, snapIn.Description);
      }
      return null;
    }
  }

  /// <summary>Runs script text in a runspace that it opens for itself.</summary>
  public class RunspaceInvoke : IDisposable
  {
    private Runspace _runspace;

    public RunspaceInvoke()
    {
      _runspace = RunspaceFactory.CreateRunspace();
      _runspace.Open();
    }

    public RunspaceInvoke(RunspaceConfiguration runspaceConfiguration)
    {
      if (runspaceConfiguration == null) throw new ArgumentNullException("runspaceConfiguration");
      _runspace = RunspaceFactory.CreateRunspace(runspaceConfiguration);
      _runspace.Open();
    }

    /// <summary>
    /// Opens a runspace with the snap-ins that a console file (.psc1) lists in its
    /// PSConsoleFile/PSSnapIns/PSSnapIn elements.
    /// </summary>
    public RunspaceInvoke(string consoleFilePath)
    {
      if (consoleFilePath == null) throw new ArgumentNullException("consoleFilePath");
      XmlDocument document = new XmlDocument();
      document.Load(consoleFilePath);
      RunspaceConfiguration configuration = RunspaceConfiguration.Create();
      foreach (XmlElement snapIn in document.SelectNodes("/PSConsoleFile/PSSnapIns/PSSnapIn"))
      {
        PSSnapInException warning;
        configuration.AddPSSnapIn(snapIn.GetAttribute("Name"), out warning);
      }
      _runspace = RunspaceFactory.CreateRunspace(configuration);
      _runspace.Open();
    }

    public Collection<PSObject> Invoke(string script)
    {
      return Invoke(script, null);
    }

    /// <summary>Runs the script with the given objects as its input ($input).</summary>
    public Collection<PSObject> Invoke(string script, IEnumerable input)
    {
      if (script == null) throw new ArgumentNullException("script");
      using (Pipeline pipeline = _runspace.CreatePipeline(script))
        return pipeline.Invoke(input);
    }

    public void Dispose()
    {
      _runspace.Dispose();
    }
  }
}
