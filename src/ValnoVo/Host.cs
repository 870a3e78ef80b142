using System;
using System.Globalization;
using System.Management.Automation;
using System.Management.Automation.Host;
using System.Runtime.InteropServices;
using System.Text;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace ValnoVo
{
    /// <summary>
    /// Host UI that sends output through IConsoleHost and reads input from the process console. It
    /// shows a credential dialog and keeps a per-instance cache of the credentials it returns.
    /// </summary>
    internal class ConsoleHostUserInterface : PSHostUserInterface
    {
        #region Fields (3)

        private ConsoleRawUserInterface rawUI;
        private IConsoleHost host;
        /// <summary>
        /// Cache keyed by user name. It may be null when constructed and is created the first time
        /// a credential has to be stored.
        /// </summary>
        private NamedValueList credentials;

        #endregion Fields

        #region Constructors (1)

        public ConsoleHostUserInterface(IConsoleHost consoleHost, NamedValueList credentialCache)
        {
            host = consoleHost;
            rawUI = new ConsoleRawUserInterface(consoleHost);
            credentials = credentialCache;
        }

        #endregion Constructors

        #region Methods (19)

        /// <summary>
        /// Writes the caption and message, then reads one console line per field, in order. Every
        /// value is returned as a plain string wrapped in a PSObject, whatever type the field asks
        /// for.
        /// </summary>
        public override Dictionary<string, PSObject> Prompt(string caption, 
            string message, Collection<FieldDescription> descriptions)
        {
            Write(ConsoleColor.Blue, ConsoleColor.Black, caption + "\n" + message + " ");
            var results = new Dictionary<string, PSObject>();

            foreach (FieldDescription field in descriptions)
            {
                var label = ParseLabel(field.Label);
                WriteLine(label[1]);
                var input = System.Console.ReadLine();

                // ReadLine returns null at end of input. The whole prompt then gives null rather
                // than a partial dictionary.
                if (input == null)
                    return null;

                // If two fields share a name, the later answer overwrites the earlier one.
                results[field.Name] = PSObject.AsPSObject(input);
            }

            return results;
        }

        /// <summary>
        /// Builds a one-line menu such as "|Y&gt; Yes |N&gt; No " followed by the default marker.
        /// It loops until the input is empty or matches a hotkey letter.
        /// </summary>
        public override int PromptForChoice(string caption, 
            string message, Collection<ChoiceDescription> choices, int defaultChoice)
        {
            WriteLine(ConsoleColor.Blue, ConsoleColor.Black, caption + "\n" + message + "\n");
            string[,] labels = ParseChoices(choices);

            var prompt = new StringBuilder();

            for (int i = 0; i < choices.Count; i++)
                prompt.Append(string.Format(
                    "|{0}> {1} ", labels[0, i], labels[1, i]));

            // defaultChoice must be a valid index into choices, or the array access throws.
            prompt.Append(string.Format(Resources.HostPromptDefault, labels[0, defaultChoice]));

            while (true)
            {
                WriteLine(ConsoleColor.Cyan, ConsoleColor.Black, prompt.ToString());

                // ReadLine returns null at end of input, so Trim throws here instead of looping
                // forever. Input is upper-cased to match the hotkeys, which are upper-cased the
                // same way.
                string answer = System.Console.ReadLine().Trim().ToUpper(
                    CultureInfo.CurrentCulture);

                // An empty or whitespace-only answer selects the default.
                if (answer.Length == 0)
                    return defaultChoice;

                // The first choice with a matching hotkey wins. A choice with no ampersand has an
                // empty hotkey, which can never match because empty input already returned the
                // default.
                for (int i = 0; i < choices.Count; i++)
                    if (labels[0, i] == answer)
                        return i;

                WriteErrorLine("Invalid choice: " + answer);
            }
        }

        /// <summary>
        /// Splits an accelerator label into [hotkey, display text]. For example "&amp;Yes" gives
        /// ["Y", "Yes"] and "Ne&amp;xt" gives ["X", "Next"]. A label with zero or several
        /// ampersands is shown unchanged with no hotkey.
        /// </summary>
        private static string[] ParseLabel(string label)
        {
            var result = new string[2]{string.Empty, string.Empty};
            string[] parts = label.Split('&');

            if (parts.Length != 2)
            {
                result[1] = label;

                return result;
            }
            else
                result[1] = (parts[0] + parts[1]).Trim();

            // If the ampersand is the last character, the text is kept but no hotkey is set.
            if (parts[1].Length > 0)
                result[0] = parts[1][0].ToString().ToUpper(
                    CultureInfo.CurrentCulture);

            return result;
        }

        /// <summary>
        /// Row 0 holds the hotkeys and row 1 holds the display texts, one column per choice in the
        /// original order.
        /// </summary>
        private static string[,] ParseChoices(
            Collection<ChoiceDescription> choices)
        {
            var result = new string[2, choices.Count];

            for (int i = 0; i < choices.Count; i++)
            {
                string[] label = ParseLabel(choices[i].Label);

                result[0, i] = label[0];
                result[1, i] = label[1];
            }

            return result;
        }

        public override PSCredential PromptForCredential(string caption, 
            string message, string userName, string targetName)
        {
            return PromptForCredential(caption, message, userName, targetName,
                PSCredentialTypes.Default,
                PSCredentialUIOptions.Default);
        }

        /// <summary>
        /// The cache is checked first by the requested user name. A hit returns at once with no
        /// dialog, even when AlwaysPrompt is set.
        /// </summary>
        public override PSCredential PromptForCredential(
            string caption, string message, string userName, string targetName,
            PSCredentialTypes allowedCredentialTypes, PSCredentialUIOptions options)
        {
            PSCredential credential = null;

            if (credentials != null)
            {
                credential = credentials[userName] as PSCredential;

                if (credential != null)
                    return credential;
            }

            NativeMethods.CREDUI_INFO info = new NativeMethods.CREDUI_INFO();

            StringBuilder user;
            StringBuilder password;
            int save = 0;

            info.pszCaptionText = caption;
            info.pszMessageText = message;
            // Buffer capacities must equal the sizes passed to CredUIPromptForCredentials below:
            // 513 characters for the user name and 256 for the password.
            user = new StringBuilder(userName, 513);
            password = new StringBuilder(256);
            save = 0;
            // cbSize must be set after the other fields and before the call, so the native side
            // can check the structure size.
            info.cbSize = Marshal.SizeOf(info);
            NativeMethods.CredUIReturnCodes result;

            // DO_NOT_PERSIST keeps the dialog from offering to save the credential in the Windows
            // store. The cache here holds it only in memory.
            NativeMethods.CredUIFlags flags = NativeMethods.CredUIFlags.DO_NOT_PERSIST;

            // Generic credentials and forced display apply only when domain credentials are not
            // allowed.
            if ((allowedCredentialTypes & PSCredentialTypes.Domain) != PSCredentialTypes.Domain)
            {
                flags |= NativeMethods.CredUIFlags.GENERIC_CREDENTIALS;

                if ((options & PSCredentialUIOptions.AlwaysPrompt) 
                    == PSCredentialUIOptions.AlwaysPrompt)
                    flags |= NativeMethods.CredUIFlags.ALWAYS_SHOW_UI;
            }

            result = NativeMethods.CredUIPromptForCredentials(ref info,
                targetName,
                IntPtr.Zero,
                0,
                user,
                513,
                password,
                256,
                ref save,
                flags);

            if (result == NativeMethods.CredUIReturnCodes.NO_ERROR)
            {
                string name = user.ToString();
                var securePassword = new System.Security.SecureString();

                // Each character is copied into the SecureString and then overwritten with NUL in
                // the managed buffer.
                for (int i = 0; i < password.Length; i++)
                {
                    securePassword.AppendChar(password[i]);
                    password[i] = '\0';
                }

                // The dialog can succeed with an empty user name. In that case null is returned
                // and nothing is cached.
                if (!string.IsNullOrEmpty(name))
                    credential = new PSCredential(name, securePassword);
            }

            if (credential != null)
            {
                if (credentials == null)
                    credentials = new NamedValueList();

                // The credential is stored under the name actually entered. When that differs, it
                // is also stored under the requested name, so a later prompt for either name
                // reuses it.
                credentials.AddPair(credential.UserName, credential);

                if (credential.UserName != userName)
                    credentials.AddPair(userName, credential);
            }

            return credential;
        }

        /// <summary>
        /// Raw UI that only stores values and does not touch the real console.
        /// </summary>
        public override PSHostRawUserInterface RawUI
        {
            get
            {
                return rawUI;
            }
        }

        public override string ReadLine()
        {
            return System.Console.ReadLine();
        }

        public override System.Security.SecureString ReadLineAsSecureString()
        {
            // Secure line input is not supported, so callers must use PromptForCredential for
            // passwords.
            throw new NotSupportedException();
        }

        public override void Write(string value)
        {
            host.WriteColored(ConsoleColor.White, ConsoleColor.Black, value, default(OptionFlags));
        }

        public override void Write(ConsoleColor foregroundColor, ConsoleColor backgroundColor, string value)
        {
            host.WriteColored(foregroundColor, backgroundColor, value, default(OptionFlags));
        }

        public override void WriteLine(ConsoleColor foregroundColor, ConsoleColor backgroundColor, string value)
        {
            host.WriteColored(foregroundColor, backgroundColor, value, OptionFlags.Sync);
        }

        public override void WriteDebugLine(string message)
        {
            WriteLine(ConsoleColor.DarkYellow, ConsoleColor.Black,
                string.Format(Resources.HostDebug, message));
        }

        /// <summary>
        /// Error lines use both sync and async flags. They also mark the host readable, unlike the
        /// other writers.
        /// </summary>
        public override void WriteErrorLine(string value)
        {
            host.WriteColored(ConsoleColor.Red, ConsoleColor.Black, value, OptionFlags.Sync | OptionFlags.Async);
            host.SetReadable(true);
        }

        public override void WriteLine()
        {
            host.WriteColored(ConsoleColor.White, ConsoleColor.Black, "", OptionFlags.Sync);
        }

        public override void WriteLine(string value)
        {
            host.WriteColored(ConsoleColor.White, ConsoleColor.Black, value, OptionFlags.Sync);
        }

        public override void WriteVerboseLine(string message)
        {
            WriteLine(ConsoleColor.Green, ConsoleColor.Black, 
                string.Format(Resources.HostVerbose, message));
        }

        public override void WriteWarningLine(string message)
        {
            WriteLine(ConsoleColor.Yellow, ConsoleColor.Black, 
                string.Format(Resources.HostWarning, message));
        }

        /// <summary>
        /// Progress records are ignored.
        /// </summary>
        public override void WriteProgress(
            long sourceId, ProgressRecord record)
        {
        }

        #endregion Methods 
    }

    internal class ConsoleRawUserInterface : PSHostRawUserInterface
    {
        #region Fields (8)

        private ConsoleColor backgroundColor;

        private Size bufferSize;
        private Coordinates cursorPosition;
        private int cursorSize;

        private ConsoleColor foregroundColor;
        private Coordinates windowPosition;
        private Size windowSize;
        private string windowTitle;
        #endregion Fields

        #region Constructors (1)

        /// <summary>
        /// The buffer size starts as the host window size. WindowSize and the other fields keep
        /// their defaults until they are set.
        /// </summary>
        public ConsoleRawUserInterface(IConsoleHost host)
        {
            bufferSize = host.WindowSize;
        }

        #endregion Constructors

        #region Properties (11)

        public override ConsoleColor BackgroundColor
        {
            get
            {
                return backgroundColor;
            }
            set
            {
                backgroundColor = value;
            }
        }

        public override Size BufferSize
        {
            get
            {
                return bufferSize;
            }
            set
            {
                bufferSize = value;
            }
        }

        public override Coordinates CursorPosition
        {
            get
            {
                return cursorPosition;
            }
            set
            {
                cursorPosition = value;
            }
        }

        public override int CursorSize
        {
            get
            {
                return cursorSize;
            }
            set
            {
                cursorSize = value;
            }
        }

        public override ConsoleColor ForegroundColor
        {
            get
            {
                return foregroundColor;
            }
            set
            {
                foregroundColor = value;
            }
        }

        /// <summary>
        /// Always false, so callers that poll for keys never see pending input.
        /// </summary>
        public override bool KeyAvailable
        {
            get
            {
                return false;
            }
        }

        public override Size MaxPhysicalWindowSize
        {
            get
            {
                return new Size(80, 25);
            }
        }

        public override Size MaxWindowSize
        {
            get
            {
                return new Size(120, 30);
            }
        }

        public override Coordinates WindowPosition
        {
            get
            {
                return windowPosition;
            }
            set
            {
                windowPosition = value;
            }
        }

        public override Size WindowSize
        {
            get
            {
                return windowSize;
            }
            set
            {
                windowSize = value;
            }
        }

        public override string WindowTitle
        {
            get
            {
                return windowTitle;
            }
            set
            {
                windowTitle = value;
            }
        }

        #endregion Properties

        #region Methods (6)

        /// <summary>
        /// Echoes the key and fills in only Character. The options and the other KeyInfo fields are
        /// ignored.
        /// </summary>
        public override KeyInfo ReadKey(ReadKeyOptions options)
        {
            ConsoleKeyInfo key = System.Console.ReadKey(false);

            var info = new KeyInfo();
            info.Character = key.KeyChar;

            return info;
        }

        public override BufferCell[,] GetBufferContents(
            Rectangle rectangle)
        {
            throw new NotSupportedException();
        }

        public override void FlushInputBuffer()
        {
        }

        public override void ScrollBufferContents(
            Rectangle source, Coordinates destination, Rectangle clip, BufferCell fill)
        {
            throw new NotSupportedException();
        }

        public override void SetBufferContents(
            Coordinates origin, BufferCell[,] contents)
        {
            throw new NotSupportedException();
        }

        public override void SetBufferContents(
            Rectangle rectangle, BufferCell fill)
        {
            throw new NotSupportedException();
        }

        #endregion Methods
    }
}
