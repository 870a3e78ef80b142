/*
 * Captures where the current cmdlet sits in its PowerShell pipeline and saves or restores that
 * context. It records the pipeline text before the cmdlet, the lower-cased name of the command
 * after it, the session location, and the loaded non-default snap-ins. Initialize must run first
 * with a live cmdlet. It reads InvocationInfo, parses its PositionMessage and Line in
 * ReadCommandInfo, and then replaces $variables in the earlier pipeline text with their values,
 * saving any PSCredential found into a CredentialCache. Persist either writes these fields or
 * reads them back through one IPersistWrapper. Snap-ins are kept as a single '|'-separated string.
 */
using System;
using System.Collections.Specialized;
using System.Data;
using System.IO;
using System.Management.Automation;
using System.Management.Automation.Runspaces;
using System.Text;
using ValnoVo.Data;

namespace ValnoVo.Commands
{
    class NavigationState
    {
        /// <summary>
        /// Characters that make ExpandVariables wrap a substituted value in single quotes, so that
        /// the value stays one literal in the command text.
        /// </summary>
        private static readonly char[] QuotedChars = new char[] { ' ', '\t', '\r', '\n', '"', '\'', '$', '`', ';', '|', '&', '(', ')', '{', '}' };

        /// <summary>
        /// Read from the cmdlet's MyInvocation in Initialize. It is null before that, or when the
        /// value could not be read.
        /// </summary>
        private InvocationInfo invocationInfo;
        /// <summary>
        /// Lower-cased first word of the command after this one in the pipeline. It is set by
        /// ReadCommandInfo or loaded by Persist, and stays null when nothing follows.
        /// </summary>
        private string commandName;
        /// <summary>
        /// Pipeline text left of this command, trimmed at the end. After Initialize its $variables
        /// may be replaced with values.
        /// </summary>
        private string prevCommands;
        /// <summary>
        /// Provider-qualified location in the form "Provider::path", taken from
        /// GetQualifiedCurrentLocation when saving.
        /// </summary>
        private string currentLocation;
        /// <summary>
        /// Non-null once Initialize has run, which makes later Initialize calls do nothing. Persist
        /// also needs it to refresh location and snap-ins.
        /// </summary>
        private Cmdlet thisCmdlet;
        /// <summary>
        /// Snap-in names joined with '|'. JoinSnapIns leaves it null when there are none and
        /// CaptureSnapIns leaves it empty; every reader tests both with IsNullOrEmpty.
        /// </summary>
        private string m_snapIns;
        /// <summary>
        /// True only when the next command is a chart output and its text contains "-drilldown_",
        /// compared in lower case.
        /// </summary>
        private bool nextCommandDrillDown;

        public InvocationInfo GetInvocationInfo()
        {
            return invocationInfo;
        }

        public string GetPrevCommands()
        {
            return prevCommands;
        }

        public void SetPrevCommands(string value)
        {
            prevCommands = value;
        }

        public string GetNextCommand()
        {
            return commandName;
        }

        public string GetCurrentLocation()
        {
            return currentLocation;
        }

        public string GetSnapIns()
        {
            return m_snapIns;
        }

        /// <summary>
        /// Inverse of JoinSnapIns: "A|B" gives ["A","B"]. Null or empty gives an empty collection
        /// rather than one empty entry.
        /// </summary>
        public StringCollection SplitSnapIns()
        {
            StringCollection collection = new StringCollection();
            if (!String.IsNullOrEmpty(m_snapIns))
            {
                foreach (string snapIn in m_snapIns.Split('|'))
                {
                    collection.Add(snapIn);
                }
            }
            return collection;
        }

        public void SetSnapIns(StringCollection value)
        {
            m_snapIns = NavigationState.JoinSnapIns(value);
        }

        public bool GetNextCommandDrillDown()
        {
            return nextCommandDrillDown;
        }

        /// <summary>
        /// Returns null, not "", for a null or empty collection. ["A","B"] gives "A|B"; a separator
        /// is added only once the builder already holds text.
        /// </summary>
        public static string JoinSnapIns(StringCollection collection)
        {
            if ((collection == null) || (collection.Count == 0))
            {
                return null;
            }

            StringBuilder builder = new StringBuilder();
            foreach (string str in collection)
            {
                if (builder.Length != 0)
                {
                    builder.Append("|");
                }
                builder.Append(str);
            }
            return builder.ToString();
        }

        private static InvocationInfo ReadInvocationInfo(Cmdlet cmdlet)
        {
            // The property is looked up by name through Helpers.GetPropertyValue, and the result
            // is cast to InvocationInfo.
            return (InvocationInfo) Helpers.GetPropertyValue(cmdlet, "MyInvocation");
        }

        /// <summary>
        /// One method serves both directions: each ref passed to Serialize is written on save or
        /// filled on load under a fixed key. When saving with a live cmdlet, location and snap-ins
        /// are first refreshed from the running session. With no cmdlet, the values last loaded or
        /// set are written unchanged.
        /// </summary>
        internal void Persist(bool save, IPersistWrapper persist)
        {
            RunspaceConfiguration runspaceConfiguration = null;
            object context = null;
            if (save && (thisCmdlet != null))
            {
                context = PowerShellHelper.GetExecutionContext(thisCmdlet);
                runspaceConfiguration = PowerShellHelper.GetRunspaceConfigurationFromContext(context);
                currentLocation = PowerShellHelper.GetQualifiedCurrentLocation(thisCmdlet);
                CaptureSnapIns(runspaceConfiguration);
            }
            
            persist.Serialize("Data.NextCommand", ref commandName);
            persist.Serialize("Data.PrevCommands", ref prevCommands);
            persist.Serialize("Data.CurrentLocation", ref currentLocation);
            persist.Serialize("Data.SnapIns", ref m_snapIns);
            persist.Serialize("Data.NextCommandDrillDown", ref nextCommandDrillDown, false);
        }

        /// <summary>
        /// Walks every assembly entry of the runspace configuration and keeps only those that
        /// belong to a snap-in whose IsDefault is false. Their names are joined with '|'. The
        /// result is "" when no entry qualifies.
        /// </summary>
        internal void CaptureSnapIns(RunspaceConfiguration runspaceConfiguration)
        {
            StringBuilder builder = new StringBuilder();
            foreach (AssemblyConfigurationEntry entry in runspaceConfiguration.Assemblies)
            {
                PSSnapInInfo sii = entry.PSSnapIn;
                if (sii != null && !sii.IsDefault)
                {
                    if (builder.Length != 0)
                    {
                        builder.Append("|");
                    }
                    builder.Append(sii.Name);
                }
            }
            m_snapIns = builder.ToString();
        }

        private static string Encode(PSCredential psCred, CredentialCache store)
        {
            string username = psCred.UserName;
            if (username.StartsWith("\\"))
            {
                username = username.Substring(1);
            }
            if (store != null)
            {
                store.Save(username, psCred);
            }
            return username;
        }

        /// <summary>
        /// Replaces $name tokens in x with variable values from the session. A token counts only
        /// when '$' is at the start or after a space, and the name runs up to the next space, '}'
        /// or the end. Tokens for undefined or null variables are copied unchanged. Example: "get-x
        /// -path $p | sort" with $p = "C:\My Files" gives "get-x -path 'C:\My Files' | sort". A
        /// PSCredential becomes its user name.
        /// </summary>
        internal static string ExpandVariables(EngineIntrinsics ei, string x, CredentialCache store)
        {
            int startIndex = 0;
            int markDollar = 0;

            StringBuilder sb = new StringBuilder();
            int len = x.Length;
            char[] terminator = new char[] { ' ', '}' };
            while ((markDollar = x.IndexOf("$", markDollar)) != -1)
            {
                // A '$' inside a word, as in "a$b", is skipped and the search resumes at the next
                // character.
                if ((markDollar != 0) && (x[(markDollar - 1)] != ' '))
                {
                    markDollar++;
                    if (markDollar >= len)
                    {
                        break;
                    }
                    continue;
                }
                markDollar++;
                // A '$' that is the last character cannot start a name, so scanning ends.
                if (markDollar >= len)
                {
                    break;
                }
                // don't expanding automatic PowerShell variables
                if (x[markDollar] == '_')
                {
                    // Names starting with '_' such as $_ are passed over and stay in the text as
                    // written.
                    markDollar++;
                    continue;
                }

                int pos = x.IndexOfAny(terminator, markDollar);
                if (pos == -1)
                {
                    pos = len;
                }
                string varName = x.Substring(markDollar, pos - markDollar);
                // The variable name is looked up in the current session state, and a PSObject
                // wrapper is removed before the type test.
                object target = ei.SessionState.PSVariable.GetValue(varName);
                
                PSObject wrapper = target as PSObject;
                if ( wrapper != null )
                {
                    target = wrapper.BaseObject;
                }

                if (target != null)
                {
                    // Copies the text between the end of the previous substitution and the '$'.
                    // The subtraction of 1 drops the '$' itself.
                    sb.Append(x.Substring(startIndex, markDollar - startIndex - 1));

                    if (target.GetType() == typeof(PSCredential)) {
                        PSCredential psCred = target as PSCredential;
                        if (psCred != null) {
                            string username = Encode(psCred, store);
                            sb.Append(username);
                        } else {
                            sb.Append("\u0001\u0003" + varName);
                        }
                    }
                    else
                    {
                        string target2 = target.ToString();
                        
                        // Values with spaces, quotes, pipes or other listed characters are
                        // single-quoted, and embedded quotes are doubled: it's becomes 'it''s'.
                        if (target2.IndexOfAny(QuotedChars) != -1)
                        {
                            sb.Append('\'');
                            sb.Append(target2.Replace("'", "''"));
                            sb.Append('\'');
                        }
                        else
                        {
                            sb.Append(target2);
                        }
                    }
                    // Resumes at the terminator, so that the space or '}' is copied with the next
                    // segment.
                    markDollar = pos;
                    startIndex = markDollar;
                }
            }
            // Appends whatever follows the last substitution, or the whole string if nothing was
            // replaced.
            sb.Append(x.Substring(startIndex, len - startIndex));

            return sb.ToString();
        }

        /// <summary>
        /// Runs once per instance. It reads the invocation, splits the pipeline text, and then,
        /// only when needed, uses the engine to expand variables and to seed an empty credential
        /// cache from $pgCredential. Any exception in that engine step is ignored, so prevCommands
        /// keeps its unexpanded text and the cache may stay empty.
        /// </summary>
        internal void Initialize(Cmdlet cmdlet, CredentialCache props)
        {
            if (thisCmdlet != null)
            {
                return;
            }
            thisCmdlet = cmdlet;
            
            invocationInfo = ReadInvocationInfo(cmdlet);
            if (invocationInfo == null)
            {
                return;
            }
            
            ReadCommandInfo();

            // Expansion is attempted only when the earlier pipeline text contains a '$'.
            bool substitutePS = prevCommands != null && prevCommands.Contains("$");
            if (substitutePS || props != null)
            {
                try
                {
                    object context = PowerShellHelper.GetExecutionContext(thisCmdlet);
                    EngineIntrinsics ei = (EngineIntrinsics)Helpers.GetPropertyValue(context, "EngineIntrinsics");
                    if (substitutePS)
                    {
                        prevCommands = ExpandVariables(ei, prevCommands, props);
                    }
                    // The cache is seeded only when it is empty, so entries added by
                    // ExpandVariables just above block this step.
                    if (props != null && props.Count == 0)
                    {
                        object value = ei.SessionState.PSVariable.GetValue("pgCredential");
                        if (value != null)
                        {
                            PSObject wrapper = value as PSObject;
                            if (wrapper != null)
                            {
                                value = wrapper.BaseObject;
                            }
                            PSCredential psCred = value as PSCredential;
                            if (psCred != null)
                            {
                                Encode(psCred, props);
                            }
                        }
                    }
                }
                catch
                {
                    
                }
            }
        }

        /// <summary>
        /// Finds this command's character position within invocationInfo.Line from the digits after
        /// a colon in PositionMessage. With a newline present, it is the last colon before the
        /// first newline. Without one, it is the second colon, or the third when the first is
        /// followed by a backslash, as in a drive path. For "At line:1 char:15" followed by a
        /// newline, the digits are "15", and lineno becomes 14 as a zero-based index into Line.
        /// </summary>
        private void ReadCommandInfo()
        {
            string XPositionMessage = invocationInfo.PositionMessage;

            int linePos = XPositionMessage.IndexOf('\n', 1);
            if (linePos == -1)
            {
                linePos = XPositionMessage.IndexOf(':');
                if (XPositionMessage[linePos + 1] == '\\')
                {
                    linePos = XPositionMessage.IndexOf(':', linePos + 1);
                }
                linePos = XPositionMessage.IndexOf(':', linePos + 1);
            }
            else
            {
                linePos = XPositionMessage.LastIndexOf(':', linePos);                
            }

            if (linePos == -1)
            {
                return;
            }

            int startPos = linePos + 1;
            
            int i = startPos;
            for( ; i<XPositionMessage.Length; i++ )
            {
                if (XPositionMessage[i] < '0' || XPositionMessage[i] > '9')
                {
                    break;
                }
            }

            int lineno;
            if (!int.TryParse(XPositionMessage.Substring(startPos, i - startPos), out lineno))
            {
                return;
            }

            lineno--;
            string commandLine = invocationInfo.Line;
            int prevCommandsEnd;
            // Scans backward from just before this command for the nearest '|'; everything before
            // it, trimmed, becomes prevCommands. Example: in "get-a | this-cmd | next-b -x", with
            // this-cmd at index 8, it finds '|' at 6, giving "get-a". When no '|' is found,
            // prevCommands is left unchanged.
            for (prevCommandsEnd = lineno - 1; prevCommandsEnd >= 0; prevCommandsEnd--)
            {
                if (commandLine[prevCommandsEnd] == '|')
                {
                    prevCommands = commandLine.Substring(0, prevCommandsEnd).TrimEnd();
                    break;
                }
            }

            bool inQuote = false;
            // Scans forward from this command to the first '|' outside double quotes and stops
            // just past it. Without one, there is no next command and the method returns.
            for (i = lineno; i < commandLine.Length; i++)
            {
                char ch = commandLine[i];
                if (ch == '\"')
                {
                    inQuote = !inQuote;
                    continue;
                }
                if ((ch == '|') && !inQuote)
                {
                    i++;
                    break;
                }
            }
            if (i >= commandLine.Length)
            {
                return;
            }

            // Skips spaces after the pipe, then takes the next command's name up to the following
            // space. In the example above this gives "next-b".
            while (i < commandLine.Length)
            {
                if (commandLine[i] != ' ')
                {
                    break;
                }
                i++;
            }
            if (i >= commandLine.Length)
            {
                return;
            }

            int startcmdpos = i;
            for (; i < commandLine.Length; i++)
            {
                if (commandLine[i] == ' ')
                {
                    break;
                }
            }
            // The whole remaining text is lower-cased, so the "-drilldown_" test also matches
            // other letter cases.
            string command = commandLine.Substring(startcmdpos).ToLowerInvariant();
            commandName = command.Substring(0, i - startcmdpos);
            if (Helpers.IsChartOutput(commandName))
            {
                nextCommandDrillDown = command.Contains("-drilldown_");
            }
        }

        /// <summary>
        /// Returns the script file's directory when the command came from a script, or else the
        /// session's current file-system location. It falls back to the process's current directory
        /// when Initialize has not read an invocation.
        /// </summary>
        public string GetScriptDirectory()
        {
            if (invocationInfo != null)
            {
                if (!String.IsNullOrEmpty(invocationInfo.ScriptName))
                {
                    return Path.GetDirectoryName(invocationInfo.ScriptName);
                }
                if (thisCmdlet != null)
                {
                    return PowerShellHelper.GetCurrentFileSystemPath(thisCmdlet);
                }
            }
            return Directory.GetCurrentDirectory();
        }

    }
}
