/*
 * Records the pipeline context of a running cmdlet and saves or restores it through an
 * IPersistWrapper. The context is the commands before it in the pipeline, the command after it,
 * the current location and the loaded non-default snap-ins. Initialize must run first: it stores
 * the cmdlet, reads its MyInvocation and parses the invocation line around the cmdlet's position.
 * It can also expand $variables in the preceding commands and collect PSCredential values into a
 * NamedValueList. PersistState needs the stored cmdlet to refresh location and snap-ins before
 * saving, and snap-in names travel as one pipe-separated string.
 */
using System;
using System.Collections.Specialized;
using System.IO;
using System.Management.Automation;
using System.Management.Automation.Runspaces;
using System.Text;
using ValnoVo.Data;

namespace ValnoVo.Commands
{
	internal class CommandState
	{
		private InvocationInfo invocation;
		private string nextCommand;
		private string prevCommands;
		private string currentLocation;
		private Cmdlet cmdlet;
		private string snapIns;
		private bool nextCommandDrillDown;

		public InvocationInfo Invocation
		{
			get { return invocation; }
		}

		public string PrevCommands
		{
			get { return prevCommands; }
			set { prevCommands = value; }
		}

		public string NextCommand
		{
			get { return nextCommand; }
		}

		public string CurrentLocation
		{
			get { return currentLocation; }
		}

		public string SnapIns
		{
			get { return snapIns; }
		}

		public bool NextCommandDrillDown
		{
			get { return nextCommandDrillDown; }
		}

		/// <summary>
		/// Both a null and an empty collection give null, so an empty list is never stored as an
		/// empty string; {"A","B"} gives "A|B".
		/// </summary>
		public static string JoinWithPipes(StringCollection values)
		{
			if (values != null)
			{
				if (values.Count == 0)
				{
					return null;
				}
				StringBuilder sb = new StringBuilder();
				foreach (string value in values)
				{
					if (sb.Length > 0)
					{
						sb.Append("|");
					}
					sb.Append(value);
				}
				return sb.ToString();
			}
			return null;
		}

		public StringCollection SnapInCollection
		{
			get
			{
				// Null or empty snapIns gives an empty collection, so callers never receive null
				// here.
				StringCollection collection = new StringCollection();
				if (!string.IsNullOrEmpty(snapIns))
				{
					string[] parts = snapIns.Split(new char[]
					{
						'|'
					});
					for (int i = 0; i < parts.Length; i++)
					{
						collection.Add(parts[i]);
					}
				}
				return collection;
			}
			set
			{
				snapIns = JoinWithPipes(value);
			}
		}

		private static InvocationInfo GetInvocation(Cmdlet source)
		{
			return (InvocationInfo)AppHelpers.GetPropertyValue(source, "MyInvocation");
		}

		/// <summary>
		/// The same call both saves and loads: each field is passed by ref, so the wrapper can
		/// assign it when loading. Location and snap-ins are refreshed only when saving after
		/// Initialize has stored a cmdlet.
		/// </summary>
		internal void PersistState(bool saving, IPersistWrapper persist)
		{
			if (saving)
			{
				if (cmdlet != null)
				{
					object context = CommandHelpers.GetExecutionContext(cmdlet);
					RunspaceConfiguration runspaceConfiguration = CommandHelpers.GetRunspaceConfigurationFrom(context);
					currentLocation = CommandHelpers.GetCurrentLocation(cmdlet);
					CollectSnapIns(runspaceConfiguration);
				}
			}
			persist.Serialize("Data.NextCommand", ref nextCommand);
			persist.Serialize("Data.PrevCommands", ref prevCommands);
			persist.Serialize("Data.CurrentLocation", ref currentLocation);
			persist.Serialize("Data.SnapIns", ref snapIns);
			persist.Serialize("Data.NextCommandDrillDown", ref nextCommandDrillDown, false);
		}

		/// <summary>
		/// Entries without a snap-in and default snap-ins are skipped; with none left the result is
		/// "" rather than the null the setter would store.
		/// </summary>
		internal void CollectSnapIns(RunspaceConfiguration runspaceConfiguration)
		{
			StringBuilder sb = new StringBuilder();
			foreach (AssemblyConfigurationEntry entry in runspaceConfiguration.Assemblies)
			{
				PSSnapInInfo snapIn = entry.PSSnapIn;
				if (snapIn != null && !snapIn.IsDefault)
				{
					if (sb.Length > 0)
					{
						sb.Append("|");
					}
					sb.Append(snapIn.Name);
				}
			}
			snapIns = sb.ToString();
		}

		/// <summary>
		/// One leading backslash is dropped, e.g. "\admin" becomes "admin", and the credential is
		/// recorded under that trimmed name.
		/// </summary>
		private static string FormatCredential(PSCredential credential, NamedValueList values)
		{
			string userName = credential.UserName;
			if (userName.StartsWith("\\"))
			{
				userName = userName.Substring(1);
			}
			if (values != null)
			{
				values.AddPair(userName, credential);
			}
			return userName;
		}

		/// <summary>
		/// A token counts as a variable only if its $ starts the string or follows a space; $_ is
		/// skipped, and the name runs to the next space or '}'. With $a = "b c", "get-x $a}"
		/// becomes "get-x "b c"}", because values containing spaces are quoted.
		/// </summary>
		internal static string ExpandVariables(EngineIntrinsics engine, string input, NamedValueList values)
		{
			int start = 0;
			int index = 0;
			StringBuilder builder = new StringBuilder();
			int length = input.Length;
			char[] terminators = new char[] { ' ', '}' };
			while (true)
			{
				index = input.IndexOf("$", index);
				if (index == -1)
				{
					break;
				}
				if (index != 0 && input[index - 1] != ' ')
				{
					index++;
					if (index >= length)
					{
						break;
					}
					continue;
				}
				index++;
				if (index >= length)
				{
					break;
				}
				if (input[index] == '_')
				{
					index++;
					continue;
				}
				int end = input.IndexOfAny(terminators, index);
				if (end == -1)
				{
					end = length;
				}
				string name = input.Substring(index, end - index);
				object value = engine.SessionState.PSVariable.GetValue(name);
				PSObject psObject = value as PSObject;
				if (psObject != null)
				{
					value = psObject.BaseObject;
				}
				// An unset variable leaves start unchanged, so its $name text is copied through as
				// written.
				if (value == null)
				{
					continue;
				}
				// Subtracting one more leaves out the '$' itself.
				builder.Append(input.Substring(start, index - start - 1));
				if (value.GetType() == typeof(PSCredential))
				{
					builder.Append(FormatCredential((PSCredential)value, values));
				}
				else
				{
					string s = value.ToString();
					if (s.IndexOf(' ') == -1)
					{
						builder.Append(s);
					}
					else
					{
						builder.Append('"');
						builder.Append(s);
						builder.Append('"');
					}
				}
				// start moves to the terminator, so the space or '}' is kept by the next copy.
				index = end;
				start = index;
			}
			builder.Append(input.Substring(start, length - start));
			return builder.ToString();
		}

		/// <summary>
		/// Only the first call has effect: cmdlet is set before the invocation check, so later
		/// calls return even if that check failed.
		/// </summary>
		internal void Initialize(Cmdlet source, NamedValueList values)
		{
			if (cmdlet != null)
			{
				return;
			}
			cmdlet = source;
			invocation = GetInvocation(source);
			if (invocation == null)
			{
				return;
			}
			ParseInvocation();
			bool hasVariables = prevCommands != null && prevCommands.Contains("$");
			if (!hasVariables && values == null)
			{
				return;
			}
			// Any failure in reaching the engine or its variables is swallowed, leaving
			// prevCommands as ParseInvocation left it.
			try
			{
				object context = CommandHelpers.GetExecutionContext(cmdlet);
				EngineIntrinsics engine = (EngineIntrinsics)AppHelpers.GetPropertyValue(context, "EngineIntrinsics");
				if (hasVariables)
				{
					prevCommands = ExpandVariables(engine, prevCommands, values);
				}
				// An empty but non-null list falls back to the pgCredential session variable.
				if (values != null && values.Count == 0)
				{
					object value = engine.SessionState.PSVariable.GetValue("pgCredential");
					if (value != null)
					{
						PSObject psObject = value as PSObject;
						if (psObject != null)
						{
							value = psObject.BaseObject;
						}
						PSCredential credential = value as PSCredential;
						if (credential != null)
						{
							FormatCredential(credential, values);
						}
					}
				}
			}
			catch
			{
			}
		}

		/// <summary>
		/// Finds the cmdlet's column from PositionMessage: before the first newline past index 0 it
		/// takes the last colon. With no newline it skips one colon, skips another if the first is
		/// followed by a backslash, and takes the next.
		/// </summary>
		private void ParseInvocation()
		{
			string position = invocation.PositionMessage;
			int colon = position.IndexOf('\n', 1);
			if (colon != -1)
			{
				colon = position.LastIndexOf(':', colon);
			}
			else
			{
				colon = position.IndexOf(':');
				if (position[colon + 1] == '\\')
				{
					colon = position.IndexOf(':', colon + 1);
				}
				colon = position.IndexOf(':', colon + 1);
			}
			if (colon == -1)
			{
				return;
			}
			int digitsStart = colon + 1;
			int index = digitsStart;
			while (index < position.Length && position[index] >= '0' && position[index] <= '9')
			{
				index++;
			}
			int column;
			if (!int.TryParse(position.Substring(digitsStart, index - digitsStart), out column))
			{
				return;
			}
			// The parsed column is 1-based; this makes it a 0-based index into Line.
			column--;
			string line = invocation.Line;
			// For "get-a | my-cmd | out-x" with the column at my-cmd, the first '|' found backward
			// gives prevCommands "get-a".
			for (int i = column - 1; i >= 0; i--)
			{
				if (line[i] == '|')
				{
					prevCommands = line.Substring(0, i).TrimEnd();
					break;
				}
			}
			// Moves past the first '|' not inside double quotes, then past spaces; the next word,
			// e.g. "out-x", becomes nextCommand.
			bool inQuotes = false;
			index = column;
			while (index < line.Length)
			{
				char ch = line[index];
				if (ch == '"')
				{
					inQuotes = !inQuotes;
				}
				else if (ch == '|' && !inQuotes)
				{
					index++;
					break;
				}
				index++;
			}
			while (index < line.Length && line[index] == ' ')
			{
				index++;
			}
			if (index >= line.Length)
			{
				return;
			}
			int commandStart = index;
			while (index < line.Length && line[index] != ' ')
			{
				index++;
			}
			// Lowercasing makes both nextCommand and the -drilldown_ check case-insensitive.
			string rest = line.Substring(commandStart).ToLowerInvariant();
			nextCommand = rest.Substring(0, index - commandStart);
			if (AppHelpers.IsOutputType(nextCommand))
			{
				nextCommandDrillDown = rest.Contains("-drilldown_");
			}
		}

		/// <summary>
		/// Prefers the script's folder, then the cmdlet's file-system location, then the process
		/// working directory.
		/// </summary>
		public string GetScriptDirectory()
		{
			if (invocation != null)
			{
				if (!string.IsNullOrEmpty(invocation.ScriptName))
				{
					return Path.GetDirectoryName(invocation.ScriptName);
				}
				if (cmdlet != null)
				{
					return CommandHelpers.GetCurrentFileSystemLocation(cmdlet);
				}
			}
			return Directory.GetCurrentDirectory();
		}
	}
}
