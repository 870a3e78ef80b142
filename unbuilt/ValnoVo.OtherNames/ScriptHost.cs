using System;
using System.Management.Automation;
using System.Management.Automation.Host;
using System.Globalization;
using System.Security;
using System.Threading;
using System.Runtime.InteropServices;
using System.Diagnostics.CodeAnalysis;
using System.Windows.Forms;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace ValnoVo
{
    /// <summary>
    /// Provides a minimal host implementation. Ignores much of the input, but
    /// implements the info/warning/error methods by writing the output to 
    /// the gadget console
    /// </summary>
    class ScriptHost : PSHost
    {
        private HostUserInterface m_colorProxy;
        /// <summary>
        /// Cultures are taken from the constructing thread, so background runs use the UI thread's
        /// culture.
        /// </summary>
        private CultureInfo m_cultureInfo = Thread.CurrentThread.CurrentCulture;
        private CultureInfo m_cultureUIInfo = Thread.CurrentThread.CurrentUICulture;
        /// <summary>
        /// Static, so every host instance in the process reports the same InstanceId.
        /// </summary>
        private static Guid s_thisId = Guid.NewGuid();

        public ScriptHost(IConsoleHost console, CredentialCache userInfo)
        {
            m_colorProxy = new HostUserInterface(console, userInfo);
        }

        #region overriden PSHost methods

        public override CultureInfo CurrentCulture
        {
            get
            {
                return m_cultureInfo;
            }
        }

        public override CultureInfo CurrentUICulture
        {
            get
            {
                return m_cultureUIInfo;
            }
        }

        public override void EnterNestedPrompt()
        {
            throw new NotSupportedException();
        }

        public override void ExitNestedPrompt()
        {
            throw new NotSupportedException();
        }

        public override Guid InstanceId
        {
            get
            {
                return s_thisId;
            }
        }

        public override string Name
        {
            get
            {
                return "ValnoVoHost";
            }
        }

        public override void NotifyBeginApplication()
        {
            return;
        }

        public override void NotifyEndApplication()
        {
            return;
        }

        /// <summary>
        /// Requests to exit from scripts are ignored.
        /// </summary>
        public override void SetShouldExit(int exitCode)
        {
            return;
        }

        public override PSHostUserInterface UI
        {
            get
            {
                return m_colorProxy;
            }
        }

        public override Version Version
        {
            get
            {
                return new Version(1, 0, 0, 0);
            }
        }
        #endregion
    }

    /// <summary>
    /// A sample implementation of the PSHostUserInterface.
    /// </summary>
    /// <remarks>
    /// The raw user interface is provided by the <see cref="RawHostUserInterface">RawHostUserInterface</see> class.
    /// </remarks>
    class HostUserInterface : PSHostUserInterface
    {
        private IConsoleHost m_console;
        private RawHostUserInterface m_rawUI;
        private CredentialCache m_userInfo;

        /// <summary>
        /// Routes all host text to the gadget console and keeps a credential cache that may be
        /// created lazily.
        /// </summary>
        public HostUserInterface(IConsoleHost console, CredentialCache userInfo)
        {
            m_console = console;
            m_rawUI = new RawHostUserInterface(console);
            m_userInfo = userInfo;
        }

        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0", Justification = "Copying code from DLR developers")]
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "1", Justification = "Copying code from DLR developers")]
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "2", Justification = "Copying code from DLR developers")]
        public override Dictionary<string, PSObject> Prompt(string caption, string message, Collection<FieldDescription> descriptions)
        {
            Write(ConsoleColor.Blue, ConsoleColor.Black, string.Format(CultureInfo.CurrentCulture, "{0}\n{1} ", caption, message));
            Dictionary<string, PSObject> results = new Dictionary<string, PSObject>();
            // One line of input is read per field, in order; end of input returns null and drops
            // any answers already given.
            foreach (FieldDescription fd in descriptions)
            {
                // Only the plain label is shown; the hotkey part is unused here.
                string[] label = GetHotkeyAndLabel(fd.Label);
                WriteLine(label[1]);
                string userData = Console.ReadLine();
                if (userData == null)
                    return null;
                else
                    results[fd.Name] = PSObject.AsPSObject(userData);
            }

            return results;
        }

        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0", Justification = "Copying code from DLR developers")]
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "1", Justification = "Copying code from DLR developers")]
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "2", Justification = "Copying code from DLR developers")]
        public override int PromptForChoice(string caption, string message, Collection<ChoiceDescription> choices, int defaultChoice)
        {
            WriteLine(ConsoleColor.Blue, ConsoleColor.Black, caption + "\n" + message + "\n");
            // Row 0 holds the upper-cased hotkeys, row 1 the plain labels without '&'.
            string[,] choicesText = GetHotkeysAndPlainLabels(choices);

            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            for (int element = 0; element < choices.Count; element++)
            {
                // Example: labels "&Yes" and "&No" give "|Y> Yes |N> No ".
                sb.Append(string.Format(null, "|{0}> {1} ", choicesText[0, element], choicesText[1, element]));
            }

            // defaultChoice indexes the hotkey row directly, so it must be a valid index into
            // choices.
            sb.Append(string.Format(CultureInfo.CurrentCulture, PresenterResources.HostPromptDefault, choicesText[0, defaultChoice]));

            while (true)
            {
                WriteLine(ConsoleColor.Cyan, ConsoleColor.Black, sb.ToString());
                // Console.ReadLine returns null at end of input, and Trim would then throw.
                string data = Console.ReadLine().Trim().ToUpper(CultureInfo.CurrentCulture);
                // An empty line selects the default choice.
                if (data.Length == 0)
                {
                    return defaultChoice;

                }

                // Only hotkeys are matched, not labels; a choice with no '&' has an empty hotkey
                // and cannot be picked by typing.
                for (int element = 0; element < choices.Count; element++)
                {
                    if (choicesText[0, element] == data)
                        return element;
                }

                // Keeps prompting until a valid hotkey or an empty line is entered.
                WriteErrorLine("Invalid choice: " + data);
            }
        }

        #region static private methods
        /// <summary>
        /// Splits a label on '&amp;'. Example: "Sa&amp;ve" gives hotkey "V" and label "Save". With
        /// no '&amp;', or more than one, the label is kept unchanged and the hotkey is empty.
        /// </summary>
        private static string[] GetHotkeyAndLabel(string input)
        {
            string[] result = new string[] { string.Empty, string.Empty };
            string[] fragments = input.Split('&');
            if (fragments.Length == 2)
            {
                // A trailing '&' gives no hotkey.
                if (fragments[1].Length > 0)
                    result[0] = fragments[1][0].ToString().ToUpper(CultureInfo.CurrentCulture);

                result[1] = (fragments[0] + fragments[1]).Trim();
            }
            else
            {
                result[1] = input;
            }

            return result;
        }

        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0", Justification = "Copying code from DLR developers")]
        private static string[,] GetHotkeysAndPlainLabels(Collection<ChoiceDescription> choices)
        {
            string[,] hotkeysAndPlainLabels = new string[2, choices.Count];

            for (int i = 0; i < choices.Count; ++i)
            {
                string[] hotkeyAndLabel = GetHotkeyAndLabel(choices[i].Label);
                hotkeysAndPlainLabels[0, i] = hotkeyAndLabel[0];
                hotkeysAndPlainLabels[1, i] = hotkeyAndLabel[1];
            }

            return hotkeysAndPlainLabels;
        }
        #endregion
        
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0", Justification = "Copying code from DLR developers")]
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "1", Justification = "Copying code from DLR developers")]
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "2", Justification = "Copying code from DLR developers")]
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "3", Justification = "Copying code from DLR developers")]
        public override PSCredential PromptForCredential(string caption, string message, string userName, string targetName)
        {
            return PromptForCredential(caption, message, userName, targetName, PSCredentialTypes.Default, PSCredentialUIOptions.Default);
        }

        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0", Justification = "Copying code from DLR developers")]
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "1", Justification = "Copying code from DLR developers")]
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "2", Justification = "Copying code from DLR developers")]
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "3", Justification = "Copying code from DLR developers")]
        public override PSCredential PromptForCredential(string caption, string message, string userName, string targetName, PSCredentialTypes allowedCredentialTypes, PSCredentialUIOptions options)
        {
            PSCredential credential = null;

            // A cached credential for userName is returned without showing any dialog.
            if (m_userInfo != null)
            {
                credential = m_userInfo.GetCredential(userName) as PSCredential;
                if (credential != null)
                    return credential;
            }

            NativeMethods.CREDUI_INFO credUI = new NativeMethods.CREDUI_INFO();
            credUI.pszCaptionText = caption;
            credUI.pszMessageText = message;

            // Sizes 513 and 256 are the buffer capacities passed to the native prompt and must
            // match the lengths given in the call.
            System.Text.StringBuilder userNameBuilder = new System.Text.StringBuilder(userName, 513);
            System.Text.StringBuilder passwordBuilder = new System.Text.StringBuilder(256);
            int save = 0;

            credUI.cbSize = Marshal.SizeOf(credUI);
            // The native dialog is never asked to store the credential; caching here is in-memory
            // only.
            NativeMethods.CredUIFlags flags = NativeMethods.CredUIFlags.DO_NOT_PERSIST;

            // Generic credentials and forced prompting are requested only when domain credentials
            // are not allowed.
            if ((allowedCredentialTypes & PSCredentialTypes.Domain) != PSCredentialTypes.Domain)
            {
                flags |= NativeMethods.CredUIFlags.GENERIC_CREDENTIALS;

                if ((options & PSCredentialUIOptions.AlwaysPrompt) == PSCredentialUIOptions.AlwaysPrompt)
                {
                    flags |= NativeMethods.CredUIFlags.ALWAYS_SHOW_UI;
                }
            }

            NativeMethods.CredUIReturnCodes result = NativeMethods.CredUIPromptForCredentials(ref credUI, targetName, IntPtr.Zero, 0, userNameBuilder, 513, passwordBuilder, 256, ref save, flags);
            if (result == NativeMethods.CredUIReturnCodes.NO_ERROR)
            {
                string username = userNameBuilder == null ? null : userNameBuilder.ToString();
                SecureString password = new SecureString();
                // Each character is copied into the SecureString and then overwritten in the
                // builder.
                for (int i = 0; i < passwordBuilder.Length; i++)
                {
                    password.AppendChar(passwordBuilder[i]);
                    passwordBuilder[i] = '\0';
                }

                // An empty user name yields no credential, even when the dialog succeeded.
                if (!string.IsNullOrEmpty(username))
                {
                    credential = new PSCredential(username, password);
                }
            }

            if (credential != null)
            {
                if (m_userInfo == null)
                    m_userInfo = new CredentialCache();

                m_userInfo.SaveCredential(credential.UserName, credential);
                // Also cached under the requested name, so a later prompt for the same name is
                // found at the earlier lookup.
                if (credential.UserName != userName) // Save the target name also, if different
                    m_userInfo.SaveCredential(userName, credential);
            }

            return credential;
        }

        public override PSHostRawUserInterface RawUI
        {
            get
            {
                return m_rawUI;
            }
        }

        public override string ReadLine()
        {
            return Console.ReadLine();
        }

        [SuppressMessage("Microsoft.Design", "CA1024:UsePropertiesWhereAppropriate", Justification = "Copying code from DLR developers")]
        public override System.Security.SecureString ReadLineAsSecureString()
        {
            throw new NotSupportedException();
        }

        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0", Justification = "Copying code from DLR developers")]
        public override void Write(string value)
        {
            m_console.AppendResults(ConsoleColor.White, ConsoleColor.Black, value, OutputOptions.None);
        }

        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "2", Justification = "Copying code from DLR developers")]
        public override void Write(ConsoleColor foregroundColor, ConsoleColor backgroundColor, string value)
        {
            m_console.AppendResults(foregroundColor, backgroundColor, value, OutputOptions.None);
        }

        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "2", Justification = "Copying code from DLR developers")]
        public override void WriteLine(ConsoleColor foregroundColor, ConsoleColor backgroundColor, string value)
        {
            m_console.AppendResults(foregroundColor, backgroundColor, value, OutputOptions.NewLine);
        }

        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0", Justification = "Copying code from DLR developers")]
        public override void WriteDebugLine(string message)
        {
            WriteLine(ConsoleColor.DarkYellow, ConsoleColor.Black, string.Format(CultureInfo.CurrentCulture, PresenterResources.HostDebug, message));
        }

        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0", Justification = "Copying code from DLR developers")]
        public override void WriteErrorLine(string value)
        {
            // Each error line also sets HasErrors, which RunQuiet clears before every run.
            m_console.AppendResults(ConsoleColor.Red, ConsoleColor.Black, value, OutputOptions.NewLine | OutputOptions.Error);
            m_console.HasErrors = true;
        }

        public override void WriteLine()
        {
            m_console.AppendResults(ConsoleColor.White, ConsoleColor.Black, "", OutputOptions.NewLine);
        }

        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0", Justification = "Copying code from DLR developers")]
        public override void WriteLine(string value)
        {
            m_console.AppendResults(ConsoleColor.White, ConsoleColor.Black, value, OutputOptions.NewLine);
        }

        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0", Justification = "Copying code from DLR developers")]
        public override void WriteVerboseLine(string message)
        {
            WriteLine(ConsoleColor.Green, ConsoleColor.Black, string.Format(CultureInfo.CurrentCulture, PresenterResources.HostVerbose, message));
        }

        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0", Justification = "Copying code from DLR developers")]
        public override void WriteWarningLine(string message)
        {
            WriteLine(ConsoleColor.Yellow, ConsoleColor.Black, string.Format(CultureInfo.CurrentCulture, PresenterResources.HostWarning, message));
        }

        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "1", Justification = "Copying code from DLR developers")]
        public override void WriteProgress(long sourceId, ProgressRecord record)
        {
        }
    }

    /// <summary>
    /// A sample implementation handling only some of the inputs needed for a ReadKey/Key down.
    /// </summary>
    class RawHostUserInterface : PSHostRawUserInterface
    {
        private ConsoleColor m_foregroundColor;
        private Size m_bufferSize;
        private Coordinates m_cursorPosition;
        private int m_cursorSize;
        private ConsoleColor m_backgroundColor;
        private Coordinates m_winPosition;
        private Size m_windowSize;
        private string m_title;

        public RawHostUserInterface(IConsoleHost console)
        {
            // Only the window size comes from the console; buffer size and cursor start out zero.
            Size consoleSize = console.GetConsoleSize();
            m_windowSize = consoleSize;
        }

        /// <summary>
        /// The foreground color of the display.
        /// </summary>
        public override ConsoleColor ForegroundColor
        {
            get { return m_foregroundColor; }
            set { m_foregroundColor = value; }
        }

        /// <summary>
        /// The dimensions of the buffer.
        /// </summary>
        public override Size BufferSize
        {
            get { return m_bufferSize; }
            set { m_bufferSize = value; }
        }

        /// <summary>
        /// The current location of the cursor.
        /// </summary>
        public override Coordinates CursorPosition
        {
            get { return m_cursorPosition; }
            set { m_cursorPosition = value; }
        }

        /// <summary>
        /// The current size of the cursor.
        /// </summary>
        public override int CursorSize
        {
            get { return m_cursorSize; }
            set { m_cursorSize = value; }
        }

        /// <summary>
        /// Flush the keyboard input buffer.
        /// </summary>
        public override void FlushInputBuffer()
        {
            return;
        }

        /// <summary>
        /// The background color of the display.
        /// </summary>
        public override ConsoleColor BackgroundColor
        {
            get { return m_backgroundColor; }
            set { m_backgroundColor = value; }
        }

        /// <summary>
        /// Clip part of a display buffer.
        /// </summary>
        public override BufferCell[,] GetBufferContents(Rectangle rectangle)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// true if a key is presenting in the buffer, otherwise false.
        /// </summary>
        public override bool KeyAvailable
        {
            get { return false; }
        }

        /// <summary>
        /// The maximum dimensions of the window for the current buffer dimensions and screen resolution.
        /// </summary>
        public override Size MaxPhysicalWindowSize
        {
            get { return new Size(80,25); }
        }

        /// <summary>
        /// The maximum dimensions of the window for the current buffer dimensions and screen resolution.
        /// </summary>
        public override Size MaxWindowSize
        {
            get { return new Size(120,30); }
        }

        /// <summary>
        /// Read a key down.
        /// </summary>
        public override KeyInfo ReadKey(ReadKeyOptions options)
        {
            // Reads from the process console, echoing the key; only the character is returned and
            // the options are ignored.
            ConsoleKeyInfo input = Console.ReadKey(false);

            KeyInfo result = new KeyInfo()
            {
                Character = input.KeyChar
            };

            return result;
        }

        /// <summary>
        /// Scroll a region of the display buffer.
        /// </summary>
        public override void ScrollBufferContents(Rectangle source,
                                         Coordinates destination,
                                         Rectangle clip,
                                         BufferCell fill)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Write a buffer to the display.
        /// </summary>
        public override void SetBufferContents(Coordinates origin, BufferCell[,] contents)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Write a cell to the display.
        /// </summary>
        public override void SetBufferContents(Rectangle rectangle, BufferCell fill)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// The top left corner of the current window.
        /// </summary>
        public override Coordinates WindowPosition
        {
            get { return m_winPosition; }
            set { m_winPosition = value; }
        }

        /// <summary>
        /// The current physical window size.
        /// </summary>
        public override Size WindowSize
        {
            get { return m_windowSize; }
            set { m_windowSize = value; }
        }

        /// <summary>
        /// The title of the window.
        /// </summary>
        public override string WindowTitle
        {
            get { return m_title; }
            set { m_title = value; }
        }
    }

}
