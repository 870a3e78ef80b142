/*
 * Static helpers that reach into the PowerShell engine and build runspaces and script blocks for
 * ValnoVo commands. The execution context, session state, current runspace and engine intrinsics
 * are found from a cmdlet's host by reflective property lookups, and the current location is
 * derived from them. CreateRunspaceInvoke takes its configuration from the calling cmdlet when
 * there is one. Otherwise it uses snap-in names saved in a NavigationState or passed in, or a
 * console file, and reports the location to start from. CreateScriptBlockAtLocation compiles
 * script text in that runspace, and FormatValue evaluates script blocks through the non-public
 * InvokeRaw to turn values into strings.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.IO;
using System.Management.Automation;
using System.Management.Automation.Runspaces;
using System.Reflection;
using System.Text;

namespace ValnoVo.Commands
{
    static class PowerShellHelper
    {
        /// <summary>
        /// True when calling GetCmdletCommandType raises no exception. Because the reference sits
        /// in its own method, a failure to resolve it is raised at that call inside the try rather
        /// than when the getter itself is compiled.
        /// </summary>
        public static bool IsCmdletTypeAvailable
        {
            get
            {
                try
                {
                    GetCmdletCommandType();
                    return true;
                }
                catch
                {
                    return false;
                }
            }
        }

        private static object GetCmdletCommandType()
        {
            return CommandTypes.Cmdlet;
        }

        /// <summary>
        /// Note properties always give false. Other properties give false when TypeNameOfValue does
        /// not resolve through Type.GetType, which finds names without an assembly only in the core
        /// library or the calling assembly.
        /// </summary>
        public static bool TryGetPropertyType(PSPropertyInfo propInfo, StringCollection supportedProperyValueTypes, out Type type)
        {
            if (propInfo.MemberType == PSMemberTypes.NoteProperty)
            {
                type = null;
                return false;
            }

            type = Type.GetType(propInfo.TypeNameOfValue);
            if (type == null)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Returns null for a null or empty collection; otherwise returns the first enumerated
        /// item.
        /// </summary>
        public static PSObject GetFirstObject(ICollection<PSObject> collection)
        {
            if (collection == null)
            {
                return null;
            }

            IEnumerator<PSObject> enumerator = collection.GetEnumerator();
            if (!enumerator.MoveNext())
            {
                return null;
            }

            return enumerator.Current;
        }

        public static object GetFirstBaseObject(ICollection<PSObject> collection)
        {
            PSObject firstResult = GetFirstObject(collection);
            if (firstResult == null)
            {
                return null;
            }

            return firstResult.BaseObject;
        }

        /// <summary>
        /// Returns null for a negative or out-of-range index or a null collection. A list is
        /// indexed directly. Otherwise the enumerator is advanced index+1 times, so index 2 takes
        /// three MoveNext calls.
        /// </summary>
        public static PSObject GetObjectAt(ICollection<PSObject> collection, int index)
        {
            if ((index < 0) || (collection == null) || (index >= collection.Count))
            {
                return null;
            }

            IList<PSObject> list = collection as IList<PSObject>;
            if (list != null)
            {
                return list[index];
            }

            IEnumerator<PSObject> enumerator = collection.GetEnumerator();
            for (int i = -1; i < index; i++)
            {
                if (!enumerator.MoveNext())
                {
                    return null;
                }
            }
            return enumerator.Current;
        }

        /// <summary>
        /// Decides from the first element only, by its most-derived type name, so it finds
        /// Group-Object output. An empty or null collection gives false.
        /// </summary>
        public static bool IsGroupInfo(ICollection<PSObject> collection)
        {
            PSObject firstResult = GetFirstObject(collection);
            if (firstResult == null)
            {
                return false;
            }

            return (firstResult.TypeNames[0] == "Microsoft.PowerShell.Commands.GroupInfo");
        }

        /// <summary>
        /// Returns the current file-system location, even when the session's current location is in
        /// another provider.
        /// </summary>
        public static string GetCurrentFileSystemPath(Cmdlet cmdlet)
        {
            object unused;
            return GetPath(cmdlet, true, out unused);
        }

        /// <summary>
        /// Returns the location as "Provider::ProviderPath", for example "FileSystem::C:\data".
        /// NavigationState stores this form, and CreateScriptBlockAtLocation passes it to
        /// set-location.
        /// </summary>
        public static string GetQualifiedCurrentLocation(Cmdlet cmdlet)
        {
            object unused;
            return GetPath(cmdlet, false, out unused);
        }

        public static object GetExecutionContext(Cmdlet cmdlet)
        {
            // Reads a property named Context from the host by reflection. The untyped result is
            // used only for further lookups by name: SessionState, CurrentRunspace and
            // EngineIntrinsics.
            return Helpers.GetPropertyValue(cmdlet.CommandRuntime.Host, "Context");
        }

        /// <summary>
        /// Also returns the execution context it looked up, so that
        /// GetRunspaceConfigurationWithLocation need not fetch it a second time.
        /// </summary>
        private static string GetPath(Cmdlet cmdlet, bool slashes, out object context)
        {
            context = GetExecutionContext(cmdlet);

            SessionState sessionState = (SessionState) Helpers.GetPropertyValue(context, "SessionState");
            PathIntrinsics pathIntrinsics = sessionState.Path;
            if (slashes)
            {
                return pathIntrinsics.CurrentFileSystemLocation.Path;
            }

            string provider = pathIntrinsics.CurrentLocation.Provider.Name;
            string path = pathIntrinsics.CurrentLocation.ProviderPath;

            return "" + provider + "::" + path;
        }
        
        public static void SetDefaultRunspace(RunspaceInvoke runspaceInvoke)
        {
            // Reads the private _runspace field of RunspaceInvoke and makes it
            // Runspace.DefaultRunspace for the current thread.
            FieldInfo field = runspaceInvoke.GetType().GetField("_runspace", BindingFlags.NonPublic | BindingFlags.Instance);
            Runspace runspace = (Runspace) field.GetValue(runspaceInvoke);
            Runspace.DefaultRunspace = runspace;
        }

        /// <summary>
        /// Builds a runspace without a cmdlet, from the saved snap-ins or the console file, and
        /// makes it the thread default.
        /// </summary>
        public static void InitializeRunspace(NavigationState dcfInfo)
        {
            string pathUnused;
            RunspaceInvoke runspaceInvoke = CreateRunspaceInvoke(null, dcfInfo, null, out pathUnused);
            SetDefaultRunspace(runspaceInvoke);
        }

        public static RunspaceConfiguration GetRunspaceConfiguration(Cmdlet cmdlet)
        {
            string path;
            return GetRunspaceConfigurationWithLocation(cmdlet, out path);
        }

        public static RunspaceConfiguration GetRunspaceConfigurationWithLocation(Cmdlet cmdlet, out string path)
        {
            object context;
            path = GetPath(cmdlet, false, out context);
            return GetRunspaceConfigurationFromContext(context);
        }

        /// <summary>
        /// Takes the configuration of the runspace the cmdlet is running in, found through the
        /// context's CurrentRunspace property.
        /// </summary>
        public static RunspaceConfiguration GetRunspaceConfigurationFromContext(object context)
        {
            Runspace runspace = (Runspace) Helpers.GetPropertyValue(context, "CurrentRunspace");
            return runspace.RunspaceConfiguration;
        }

        /// <summary>
        /// Three sources, in order. With a cmdlet, a new runspace shares the caller's configuration
        /// and path is the qualified current location. Without one, a non-empty snapIns argument
        /// wins over dcfInfo's saved list, and each '|'-separated name is added; the
        /// PSSnapInException output is not checked. With neither, ValnoVo.psc1 in Settings.AppPath
        /// is tried and a default runspace is used if that throws. In the last two cases, path
        /// comes from dcfInfo or is null.
        /// </summary>
        public static RunspaceInvoke CreateRunspaceInvoke(Cmdlet cmdlet, NavigationState dcfInfo, string snapIns, out string path)
        {
            RunspaceInvoke runspaceInvoke;
            if (cmdlet != null)
            {
                RunspaceConfiguration runspaceConfiguration = GetRunspaceConfigurationWithLocation(cmdlet, out path);
                runspaceInvoke = new RunspaceInvoke(runspaceConfiguration);
            }
            else
            {
                if (((dcfInfo != null) && (!String.IsNullOrEmpty(dcfInfo.GetSnapIns()))) ||
                    (!String.IsNullOrEmpty(snapIns)))
                {
                    RunspaceConfiguration runspaceConfiguration = RunspaceConfiguration.Create();
                    if (String.IsNullOrEmpty(snapIns))
                    {
                        // Reached only when dcfInfo is non-null, because the enclosing condition
                        // then required its snap-ins to be non-empty.
                        snapIns = dcfInfo.GetSnapIns();
                    }
                    foreach (string str in snapIns.Split('|'))
                    {
                        PSSnapInException exc;
                        runspaceConfiguration.AddPSSnapIn(str, out exc);
                    }

                    runspaceInvoke = new RunspaceInvoke(runspaceConfiguration);
                }
                else
                {
                    try
                    {
                        runspaceInvoke = new RunspaceInvoke(Path.Combine(Settings.AppPath, "ValnoVo.psc1"));
                    }
                    catch
                    {
                        runspaceInvoke = new RunspaceInvoke();
                    }
                }
                if (dcfInfo != null)
                {
                    path = dcfInfo.GetCurrentLocation();
                }
                else
                {
                    path = null;
                }
            }

            return runspaceInvoke;
        }

        public static ScriptBlock CreateScriptBlock(string script, Cmdlet cmdlet, NavigationState dcfInfo)
        {
            return CreateScriptBlockWithArgument(script, cmdlet, dcfInfo, null);
        }

        public static ScriptBlock CreateScriptBlockWithArgument(string script, Cmdlet cmdlet, NavigationState dcfInfo, object inputObject)
        {
            string path;
            RunspaceInvoke runspaceInvoke = CreateRunspaceInvoke(cmdlet, dcfInfo, null, out path);
            return CreateScriptBlockAtLocation(script, runspaceInvoke, path, inputObject);
        }

        /// <summary>
        /// Changes the runspace location first, doubling single quotes so the path stays one quoted
        /// literal. The script is then wrapped in braces, so running it yields the ScriptBlock
        /// itself as the first output item instead of executing its body.
        /// </summary>
        public static ScriptBlock CreateScriptBlockAtLocation(string script, RunspaceInvoke runspaceInvoke, string fromPath, object inputObject)
        {
            string location = (fromPath == null) ? null : fromPath.Replace("'", "''");
            runspaceInvoke.Invoke("set-location '" + location + "'");
            Collection<PSObject> items = runspaceInvoke.Invoke("{" + script + "}");
            ScriptBlock sb = items[0].BaseObject as ScriptBlock;

            if (inputObject != null)
            {
                // Runs in the same runspace after compilation, piping the input object through
                // write-output and storing the result in $a.
                runspaceInvoke.Invoke("$a = $input | write-output;", new object[] { inputObject });
            }

            return sb;
        }

        /// <summary>
        /// For a script block, it registers the block with powerShellSource under fieldName, runs
        /// it with inputObject, and returns the result's string or null. An object array is joined
        /// with commas, so {1,"a",2.5} gives "1,a,2.5". Anything else, including isScriptBlock with
        /// a non-ScriptBlock obj, returns obj.ToString().
        /// </summary>
        public static object FormatValue(object obj, bool isScriptBlock, object inputObject, string fieldName, PowershellSource powerShellSource)
        {
            if (isScriptBlock)
            {
                ScriptBlock sb = obj as ScriptBlock;
                if (sb != null)
                {
                    if (powerShellSource != null)
                    {
                        powerShellSource.AddProperty(fieldName, sb);
                    }
                    RawScriptInvoker invoker = new RawScriptInvoker(sb);

                    object o = invoker.Invoke(inputObject);
                    if (o == null)
                    {
                        return null;
                    }

                    return o.ToString();
                }
            }

            object[] values = obj as object[];
            if (values != null)
            {
                StringBuilder builder = new StringBuilder();
                bool first = true;
                foreach (object value in values)
                {
                    if (first)
                    {
                        first = false;
                    }
                    else
                    {
                        builder.Append(",");
                    }
                    builder.Append(value.ToString());
                }
                return builder.ToString();
            }

            return obj.ToString();
        }

        public static ICollection<PSObject> InvokeScript(ScriptBlock block)
        {
            return block.Invoke();
        }

        public static ICollection<PSObject> InvokeScriptWithArguments(ScriptBlock block, params object[] args)
        {
            return block.Invoke(args);
        }

        /// <summary>
        /// Calls ScriptBlock's non-public InvokeRaw(object, object, object[]), found by reflection
        /// in the constructor. One parameter array is reused across calls. Slot 0 holds the input,
        /// slot 1 a one-element array holding the same input as the arguments, and slot 2 an empty
        /// array. Concurrent calls on one instance would therefore overwrite each other's
        /// arguments.
        /// </summary>
        internal class RawScriptInvoker
        {
            private const BindingFlags INVOK_BINDING_FLAGS = BindingFlags.NonPublic | BindingFlags.Instance;
            public RawScriptInvoker(ScriptBlock scriptBlock)
            {
                this._args = new object[1];
                this._invokeParams = new object[3];
                this._invokeParams[1] = this._args;
                this._invokeParams[2] = new object[0];
                _invokeRaw = typeof(ScriptBlock).GetMethod("InvokeRaw", INVOK_BINDING_FLAGS, null, new Type[] { typeof(object), typeof(object), typeof(object[]) }, null);
                this._scriptBlock = scriptBlock;
            }

            public object Invoke(object inputArg)
            {
                this._invokeParams[0] = inputArg;
                this._args[0] = inputArg;

                // The raw result object is returned as it is; FormatValue converts it to a string.
                return _invokeRaw.Invoke(this._scriptBlock, this._invokeParams);
            }
            private object[] _args;
            private object[] _invokeParams;
            private MethodInfo _invokeRaw;
            private ScriptBlock _scriptBlock;
        }
    }
}
