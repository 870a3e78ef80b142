using System.Windows.Forms;
using System.IO;
using System.Xml;
using System.Xml.Serialization;
using System.Drawing;

namespace ValnoVo
{
    /// <summary>
    /// Identifier passed to the presenter. Full form is "Group|Name|Identifier|Source|Actions". The
    /// parser also accepts "Identifier|Source" or a bare source.
    /// </summary>
    internal class PresenterSpec
    {
        #region Public Instance Methods (2)
        public const string SerializedFormat = "{0}|{1}|{2}|{3}|{4}";

        public string Identifier;

        public string Group;
        public string Source;

        public string Name;

        public PresenterActions Actions;

        public Stream DataStream;

        public object Payload;
        public ReportKind Mode;
        public Stream ExportStream;
        public PresenterSpec()
        {
            this.DataStream = null;
            this.Payload = null;
            this.Mode = ReportKind.Unknown;

            this.ExportStream = null;
        }

        private PresenterSpec(string text)
        {
            if (text == null)
                return;

            // With no '|' the whole text is the source, and the identifier is derived from it as a
            // template.
            if (text.Split(new char[] { '|' }).Length == 1)
            {
                this.Identifier = BaseInfo.GetTypeFromTemplate(text, null);
                this.Source = text;

                return;
            }

            string[] parts = text.Split(new char[] { '|' });

            if (parts.Length == 2)
            {
                this.Identifier = parts[0];
                this.Source = parts[1];

                return;
            }

            // Three parts, or an empty or non-matching fifth part, throw an exception here. Any
            // parts after the fifth are ignored.
            this.Group = parts[0];
            this.Name = parts[1];
            this.Identifier = parts[2];
            this.Source = parts[3];
            this.Actions =
                (PresenterActions)System.Enum.Parse(typeof(PresenterActions), parts[4]);
        }

        public static PresenterSpec Parse(string text)
        {
            return new PresenterSpec(text);
        }

        /// <summary>
        /// Produces the five-part form read by the constructor. With no info the name is empty and
        /// the identifier is "File". Group, name and source must not contain '|', or parsing will
        /// shift the fields.
        /// </summary>
        public static string Serialize(GlobalInfo globalInfo, BaseInfo info, 
            string source, PresenterActions actions)
        {
            string name, identifier;

            if (info == null)
            {
                name = string.Empty;
                identifier = "File";
            }
            else
            {
                name = info.Name;
                identifier = info.Identifier;
            }

            return string.Format(PresenterSpec.SerializedFormat, globalInfo.Group, name, identifier, source, actions);
        }

        #endregion
    }

    /// <summary>
    /// Manages application settings
    /// </summary>
    public class Settings
    {
        #region Fields (23)

        internal const string ProductName = "ValnoVo";

        internal const string CreatorName = "ValnoVo Creator";

        internal const string PresenterName = "ValnoVo Presenter";

        internal const string TemplateCreatorName = "ValnoVo Template Creator";

        internal const string TemplateExtension = ".pgt";

        internal const string GadgetExtension = ".pgf";

        internal const string SidebarPresenterName = "ValnoVo.SidebarPresenter";

        internal const string FileIdentifier = "File";

        internal const string ChartIdentifier = "Chart";

        internal const string MapIdentifier = "Map";

        internal const string CloseArgument = "/Close";

        internal const string GadgetsWildcard = "*gadgets";

        internal const string DataSettingsName = "DataSettings";

        internal const string SecuritySettingsName = "SecuritySettings";

        private MailSettings mail;
        private static Settings current;

        private static string appPath;
        private static string userPath;
        private static AppFlags appFlags;

        private static Font fontRegular;
        private static Font fontSmaller;

        private static ExecutionPolicy executionPolicy;
        private static ImageList toolIcons;

        #endregion Fields

        #region Constructors (1)

        public Settings()
        {
            this.mail = new MailSettings();
        }

        #endregion Constructors

        #region Properties (18)

        internal static string RegistryKeyName
        {
            get
            {
                return string.Format("Software\\ValnoVo, LLC\\{0}\\1.0", ProductName);
            }
        }

        /// <summary>
        /// Retrieves the current instance for procesing.
        /// </summary>
        public static Settings CurrentInstance
        {
            get
            {
                return current;
            }
        }

        internal static string GadgetFilter
        {
            get
            {
                return string.Format(Resources.GadgetFilter, GadgetExtension);
            }
        }

        internal static ExecutionPolicy ExecutionPolicy
        {
            get
            {
                return executionPolicy;
            }
        }

        internal static string FlyoutImagePath
        {
            get
            {
                return GetUserPathDirectory("Flyout");
            }
        }

        internal static string CustomizedPgfPath
        {
            get
            {
                return GetUserPathDirectory("Gadgets");
            }
        }

        internal static string MapsPath
        {
            get {
                return Path.Combine(AppPath, "Maps");
            }
        }

        /// <summary>
        /// Creates the subfolder under the user path when it is missing. It requires Load to have
        /// run first so that userPath is set.
        /// </summary>
        internal static string GetUserPathDirectory(string name)
        {
            string directory = Path.Combine(userPath, name);

            if (!Directory.Exists(directory))
                Directory.CreateDirectory(directory);

            return directory;
        }

        internal static Size DefaultChartSize
        {
            get
            {
                return new Size(518, 320);
            }
        }

        internal static string FontUI
        {
            get
            {
                if (AppHelpers.IsVistaOrLater())
                    return "Segoe UI";

                return "Tahoma";
            }
        }

        internal static float FontUISize
        {
            get
            {
                if (AppHelpers.IsVistaOrLater())
                    return 9f;

                return 8.25f;
            }
        }

        internal static string FontMonospaced
        {
            get
            {
                if (AppHelpers.IsVistaOrLater())
                    return "Consolas";

                return "Lucida Console";
            }
        }

        /// <summary>
        /// Created on first use and kept for the life of the process. The size depends on the OS: 9
        /// pt on Vista or later, otherwise 8.25 pt.
        /// </summary>
        internal static Font FontUIRegular
        {
            get
            {
                if (fontRegular == null)
                    fontRegular = new Font(FontUI, FontUISize);

                return fontRegular;
            }
        }

        internal static Font FontUISmaller
        {
            get
            {
                if (fontSmaller == null)
                    fontSmaller = new Font(FontUI, 8.25f);

                return fontSmaller;
            }
        }

        internal static ImageList ToolIcons
        {
            get
            {
                if (toolIcons == null)
                {
                    toolIcons = new ImageList();
                    toolIcons.ColorDepth = ColorDepth.Depth32Bit;
                    toolIcons.Images.AddStrip(Resources.ToolIcons);
                }

                return toolIcons;
            }
        }

        /// <summary>
        /// Must run before CurrentInstance, UserPath or the user-folder properties are used. It
        /// always leaves CurrentInstance non-null.
        /// </summary>
        internal static void Load(string path, AppFlags flags)
        {
            appPath = path;
            appFlags = flags;
            // AllSigned is the fallback when the stored value is missing or does not parse as a
            // policy name. Matching is case-insensitive.
            executionPolicy = ExecutionPolicy.AllSigned;

            try
            {
                string policy = AppHelpers.ReadSettingValue("ExecutionPolicy", "AllSigned");
                executionPolicy = (ExecutionPolicy)System.Enum.Parse(typeof(ExecutionPolicy), policy, true);
            }
            catch
            {
            }

            userPath = System.IO.Path.Combine(
                System.Environment.GetFolderPath(
                    System.Environment.SpecialFolder.ApplicationData),
                "ValnoVo, LLC");
            userPath = System.IO.Path.Combine(userPath, ProductName);

            if (Directory.Exists(userPath) == false)
                Directory.CreateDirectory(userPath);

            string settingsFile = Path.Combine(userPath, "GlobalSettings.xml");
            if (File.Exists(settingsFile))
            {
                System.IO.FileStream stream = null;

                try
                {
                    var serializer = new XmlSerializer(typeof(Settings));
                    stream = new FileStream(
                        settingsFile, FileMode.Open, FileAccess.Read);

                    var readerSettings = new XmlReaderSettings();
                    // DTDs and external resolution are turned off while reading the user-writable
                    // settings file.
                    readerSettings.DtdProcessing = DtdProcessing.Prohibit;
                    readerSettings.XmlResolver = null;

                    current = (Settings)serializer.Deserialize(XmlReader.Create(stream, readerSettings));
                }
                catch
                {
                    current = new Settings();
                }
                finally
                {
                    if (stream != null)
                        stream.Close();
                }
            }
            else
                current = new Settings();
        }

        /// <summary>
        /// Gets the full path to the application directory.
        /// </summary>
        public static string AppPath
        {
            get
            {
                return appPath;
            }
        }

        /// <summary>
        /// Gets the full path to the current user's settings directory.
        /// </summary>
        public static string UserPath
        {
            get
            {
                return userPath;
            }
        }

        internal static AppFlags AppFlags
        {
            get
            {
                return appFlags;
            }
        }

        /// <summary>
        /// Gets the settings for mail delivery.
        /// </summary>
        [XmlElement("send-mail")]
        public MailSettings Mail
        {
            get
            {
                return this.mail;
            }
            set
            {
                this.mail = value;
            }
        }
        #endregion
    }
}
