/*
 * Supplies shared helpers for cmdlets that run PowerShell script apart from the calling pipeline.
 * Location and runspace configuration are read from the calling cmdlet's host execution context
 * through property lookups by name. CreateRunspaceInvoke builds a RunspaceInvoke from that
 * configuration, from listed snap-ins or from a console file, and the script-block helpers use it
 * to set the working location before turning text into a ScriptBlock. FormatOutputValue then runs
 * such blocks per input object through ScriptBlockInvoker, or flattens plain values and arrays
 * into strings, while the remaining methods pick elements out of result collections.
 */
using System;
using System.Management.Automation;
using System.Management.Automation.Runspaces;
using System.Collections.Specialized;
using System.Collections.ObjectModel;
using System.Reflection;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Collections;

namespace ValnoVo.Commands {

	static class CommandHelpers {

		/// <summary>
		/// Any exception thrown while reading CommandTypes.Cmdlet turns into false.
		/// </summary>
		public static bool IsCommandTypeSupported() {
			try {
				GetCmdletCommandType();
				return true;
			} catch { return false; }
		}

		static object GetCmdletCommandType() {
			return CommandTypes.Cmdlet;
		}

		public static bool TryGetPropertyType(PSPropertyInfo property, StringCollection typeNames, out Type type) {
			// Note properties yield false with a null type; other properties resolve their
			// declared type name, and false also results when Type.GetType cannot find that type.
			if (property.MemberType == PSMemberTypes.NoteProperty) {
				type = null;
				return false;
			}
			type = Type.GetType(property.TypeNameOfValue);
			return type != null;
		}

		public static PSObject GetFirstObject(ICollection<PSObject> objects) {
			if (objects == null) return null;

			IEnumerator<PSObject> enumerator;
			enumerator = objects.GetEnumerator();

			// An empty collection returns null, the same as a null collection.
			if (enumerator.MoveNext() == false) return null;
			return enumerator.Current;
		}

		public static object GetFirstBaseObject(ICollection<PSObject> objects) {
			PSObject first;
			first = GetFirstObject(objects);
			if (first == null) return null;
			return first.BaseObject;
		}

		public static PSObject GetObjectAt(ICollection<PSObject> objects, int index) {
			IList<PSObject> list;
			IEnumerator<PSObject> enumerator;
			int position;

			if (index < 0) return null;
			if (objects == null) return null;
			// Indexes at or beyond Count are rejected before any enumeration, so the walk below
			// only runs for indexes that exist.
			if (index < objects.Count == false) return null;
			// Lists are indexed directly; other collections are walked from the start.
			list = objects as IList<PSObject>;
			if (list != null) return list[index];
			enumerator = objects.GetEnumerator();
			// Position starts before the first element; for index 2, MoveNext runs three times,
			// leaving position at 2 and Current on the third element.
			position = -1;
			while (position < index) {
				if (enumerator.MoveNext() == false) return null;
				position++;
			}
			return enumerator.Current;
		}

		public static bool IsGroupInfo(ICollection<PSObject> objects) {
			PSObject first;
			first = GetFirstObject(objects);
			if (first == null) return false;
			// Only the first object's most specific type name is checked, so the collection counts
			// as grouped output when it starts with a GroupInfo.
			return first.TypeNames[0] == "Microsoft.PowerShell.Commands.GroupInfo";
		}

		public static string GetCurrentLocation(Cmdlet cmdlet) {
			object context;
			return GetLocation(cmdlet, false, out context);
		}

		public static string GetCurrentFileSystemLocation(Cmdlet cmdlet) {
			object context;
			return GetLocation(cmdlet, true, out context);
		}

		public static object GetExecutionContext(Cmdlet cmdlet) {
			// The host's Context property is read by name through AppHelpers.GetPropertyValue; the
			// result feeds GetLocation and GetRunspaceConfigurationFrom.
			return AppHelpers.GetPropertyValue(cmdlet.CommandRuntime.Host, "Context");
		}

		/// <summary>
		/// Returns the file-system location when fileSystem is true, otherwise the
		/// provider-qualified form such as FileSystem::C:\Temp; the context is handed back so
		/// callers can reuse it.
		/// </summary>
		static string GetLocation(Cmdlet cmdlet, bool fileSystem, out object context) {
			PathIntrinsics path;
			string providerName;
			string providerPath;

			context = GetExecutionContext(cmdlet);
			path = ((SessionState)AppHelpers.GetPropertyValue(context, "SessionState")).Path;
			if (fileSystem) return path.CurrentFileSystemLocation.Path;
			providerName = path.CurrentLocation.Provider.Name;
			providerPath = path.CurrentLocation.ProviderPath;
			return providerName + "::" + providerPath;
		}

		public static void SetDefaultRunspace(RunspaceInvoke invoke) {
			FieldInfo runspaceField;

			// Reads the RunspaceInvoke's non-public _runspace field by reflection and makes that
			// runspace the thread's default runspace.
			runspaceField = invoke.GetType().GetField("_runspace", BindingFlags.NonPublic | BindingFlags.Instance);
			Runspace.DefaultRunspace = (Runspace)runspaceField.GetValue(invoke);
		}

		public static void ApplyRunspace(CommandState state) {
			string location;

			RunspaceInvoke invoke;
			// With no cmdlet, the runspace comes from the state's snap-ins or the console file, as
			// chosen in CreateRunspaceInvoke.
			invoke = CreateRunspaceInvoke(null, state, null, out location);
			SetDefaultRunspace(invoke);
		}

		public static RunspaceConfiguration GetRunspaceConfiguration(Cmdlet cmdlet) {
			string dummy;
			return GetRunspaceConfigurationWithPath(cmdlet, out dummy);
		}

		public static RunspaceConfiguration GetRunspaceConfigurationWithPath(Cmdlet cmdlet, out string location) {
			object context;
			location = GetLocation(cmdlet, false, out context);
			return GetRunspaceConfigurationFrom(context);
		}

		public static RunspaceConfiguration GetRunspaceConfigurationFrom(object context) {
			Runspace currentRunspace;

			currentRunspace = (Runspace)AppHelpers.GetPropertyValue(context, "CurrentRunspace");
			return currentRunspace.RunspaceConfiguration;
		}

		public static RunspaceInvoke CreateRunspaceInvoke(Cmdlet cmdlet, CommandState state, string snapIns, out string location) {
			RunspaceConfiguration runspaceConfiguration;
			string[] names;
			RunspaceInvoke invoke;

			// A cmdlet takes precedence: the new runspace copies the caller's configuration and
			// location, and state and snapIns are ignored.
			if (cmdlet != null) {
				runspaceConfiguration = GetRunspaceConfigurationWithPath(cmdlet, out location);
				invoke = new RunspaceInvoke(runspaceConfiguration);
				return invoke;
			}

			// The snapIns argument wins over state.SnapIns; names are separated by '|', so "A|B"
			// adds two snap-ins, and each snap-in warning is discarded.
			if ((state != null && string.IsNullOrEmpty(state.SnapIns) == false) || string.IsNullOrEmpty(snapIns) == false) {
				runspaceConfiguration = RunspaceConfiguration.Create();
				if (string.IsNullOrEmpty(snapIns))
					snapIns = state.SnapIns;
				names = snapIns.Split('|');
				for (int i = 0; i < names.Length; i++) {
					PSSnapInException warning;
					runspaceConfiguration.AddPSSnapIn(names[i], out warning);
				}
				invoke = new RunspaceInvoke(runspaceConfiguration);
			} else {
				// Without snap-ins, the ValnoVo.psc1 console file in the application path is tried
				// first; any failure falls back to a default runspace.
				try {
					invoke = new RunspaceInvoke(Path.Combine(Settings.AppPath, "ValnoVo.psc1"));
				} catch {
					invoke = new RunspaceInvoke();
				}
			}

			// Outside the cmdlet path the location comes from the state, or stays null when there
			// is none.
			if (state == null)
				location = null;
			else
				location = state.CurrentLocation;
			return invoke;
		}

		public static ScriptBlock CreateScriptBlock(string script, Cmdlet cmdlet, CommandState state) {
			return CreateScriptBlockWithArgument(script, cmdlet, state, null);
		}

		public static ScriptBlock CreateScriptBlockWithArgument(string script, Cmdlet cmdlet, CommandState state, object argument) {
			string location;

			RunspaceInvoke invoke;
			invoke = CreateRunspaceInvoke(cmdlet, state, null, out location);
			return CreateScriptBlockFromInvoke(script, invoke, location, argument);
		}

		public static ScriptBlock CreateScriptBlockFromInvoke(string script, RunspaceInvoke invoke, string location, object argument) {
			Collection<PSObject> psObject;
			ScriptBlock scriptBlock;
			// The location is set before the block is created so relative paths inside it resolve
			// there; a null location becomes an empty quoted literal.
			invoke.Invoke("set-location " + QuoteLiteral(location));
			// Wrapping the text in braces makes the pipeline return a ScriptBlock object rather
			// than run the script; the first result is taken.
			psObject = invoke.Invoke("{" + script + "}");
			scriptBlock = psObject[0].BaseObject as ScriptBlock;
			// A non-null argument is piped into the runspace and stored in the variable $a.
			if (argument != null)
				invoke.Invoke("$a = $input | write-output;", new object[] { argument });

			return scriptBlock;
		}

		/// <summary>
		/// Builds a single-quoted PowerShell literal by doubling each straight or typographic
		/// single quote, so it's becomes 'it''s'.
		/// </summary>
		static string QuoteLiteral(string value) {
			StringBuilder builder = new StringBuilder("'");
			if (value != null) {
				foreach (char ch in value) {
					if (ch == '\'' || ch == '\u2018' || ch == '\u2019' || ch == '\u201A' || ch == '\u201B')
						builder.Append(ch);
					builder.Append(ch);
				}
			}
			builder.Append('\'');
			return builder.ToString();
		}

		public static object FormatOutputValue(object value, bool isScript, object input, string propertyName, PowershellSource source) {
			ScriptBlockInvoker invoker;
			object invokeResult;
			ScriptBlock scriptBlock;
			StringBuilder result;
			bool first;
			object[] values;

			// Script values register the block with the source when one is given, run it on the
			// input and return its text, with null for a null result.
			if (isScript) {
				scriptBlock = value as ScriptBlock;
				if (scriptBlock != null) {
					if (source != null)
						source.AddProperty(propertyName, scriptBlock);
					invoker = new ScriptBlockInvoker(scriptBlock);
					invokeResult = invoker.Invoke(input);
					if (invokeResult == null) return null;
					return invokeResult.ToString();
				}
			}

			// Non-script values and non-ScriptBlock values reach here: arrays are joined with
			// commas, so {1, 2} becomes "1,2", and anything else uses ToString.
			values = value as object[];
			if (values == null) return value.ToString();
			result = new StringBuilder();
			first = true;
			foreach (object item in values) {
				if (first)
					first = false;
				else
					result.Append(",");
				result.Append(item.ToString());
			}
			return result.ToString();
		}

		/// <summary>
		/// Calls ScriptBlock's non-public InvokeRaw through reflection, reusing one argument array
		/// across calls; the input goes both in the first slot and inside the parameter array.
		/// </summary>
		internal class ScriptBlockInvoker {

			public ScriptBlockInvoker(ScriptBlock scriptBlock) {
				parameters = new object[1];
				parametersForPrivateMethod = new object[3];
				parametersForPrivateMethod[1] = parameters;
				parametersForPrivateMethod[2] = new object[] { };
				invokeRawMethod = typeof(ScriptBlock).GetMethod("InvokeRaw", BindingFlags.NonPublic | BindingFlags.Instance, null, new Type[] { typeof(object), typeof(object), typeof(object[]) }, null);
				this.scriptBlock = scriptBlock;
			}

			/// <summary>
			/// Each call overwrites the shared argument arrays, so concurrent calls on one instance
			/// would share them.
			/// </summary>
			public object Invoke(object input) {
				parametersForPrivateMethod[0] = input;
				parameters[0] = input;
				return invokeRawMethod.Invoke(scriptBlock, parametersForPrivateMethod);
			}

			object[] parameters;

			object[] parametersForPrivateMethod;

			MethodInfo invokeRawMethod;

			ScriptBlock scriptBlock;

		}

		public static ICollection<PSObject> InvokeScript(ScriptBlock scriptBlock) {
			// Runs the block with no arguments and returns its output objects.
			return scriptBlock.Invoke(new object[0]);
		}

		public static ICollection<PSObject> InvokeScriptWithArgs(ScriptBlock scriptBlock, params object[] args) {
			return scriptBlock.Invoke(args);
		}

	}
}
