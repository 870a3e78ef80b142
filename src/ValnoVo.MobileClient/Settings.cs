/*
 * Holds application options in static fields and provides registry and file helpers scoped to the
 * current user. Only AdjustDPI, RefreshIfOlder and Preload are persisted. Load reads them from the
 * registry with defaults, and Save writes them back. Both use the invariant culture, so numbers
 * round-trip whatever the device locale. File helpers resolve relative names against AppDataPath
 * and pass rooted paths through unchanged.
 */
using System;
using Microsoft.Win32;
using System.IO;
using System.Globalization;

namespace ValnoVo
{
    static class Settings
    {
        public static bool ShowIcons=true;
        public static float AdjustDPI=1;
        public static bool RefreshOnReentry=false;
        /// <summary>
        /// Starts at 0 and is not set by Load. DeviceSettings multiplies by it when it builds
        /// fonts.
        /// </summary>
        public static float DPI=0;
        public static bool UseMaps=true;
        public static bool BinaryMaps=true;
        public static bool ShowTime=true;
        public static bool UseCoherence=true;
        public static PreloadStyle Preload = PreloadStyle.Rotation;
        public static int RefreshIfOlder = 300;
        public static bool Delay = true;

        private static RegistryKey m_registry;
        /// <summary>
        /// On first use this opens HKEY_CURRENT_USER\ValnoVo for writing, creates the key when it
        /// is absent, and keeps the handle for later calls.
        /// </summary>
        private static RegistryKey UserKey
        {
            get
            {
                if (m_registry == null)
                {
                    m_registry = Registry.CurrentUser.OpenSubKey("ValnoVo", true);
                    if (m_registry == null)
                        m_registry=Registry.CurrentUser.CreateSubKey("ValnoVo");
                }
                return m_registry;
            }
        }

        public static string ReadString(string name, string defaultValue)
        {
            // A missing value yields defaultValue. A stored value of another type comes back as
            // its ToString text.
            return UserKey.GetValue(name, defaultValue).ToString();
        }

        public static void WriteString(string name, string value)
        {
            UserKey.SetValue(name, value);
        }

        public static string AppDataPath
        {
            get
            {
                return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "ValnoVo");
            }
        }

        public static bool DirectoryExists(string folderName)
        {
            string dir = Path.Combine(AppDataPath, folderName);
            return Directory.Exists(dir);
        }

        public static void DirectoryCreate(string folderName)
        {
            string dir = Path.Combine(AppDataPath, folderName);
            Directory.CreateDirectory(dir);
        }

        public static bool FileExists(string fileName)
        {
            // A relative name such as "maps" resolves to AppDataPath combined with "maps".
            string absFileName = Path.IsPathRooted(fileName) ? fileName : Path.Combine(AppDataPath, fileName);
            return File.Exists(absFileName);
        }

        public static Stream FileOpen(string fileName)
        {
            string absFileName = Path.IsPathRooted(fileName) ? fileName : Path.Combine(AppDataPath, fileName);
            return File.OpenRead(absFileName);
        }
        public static Stream FileCreate(string fileName)
        {
            string absFileName = Path.IsPathRooted(fileName) ? fileName : Path.Combine(AppDataPath, fileName);
            // Missing parent folders are created first, and FileMode.Create truncates an existing
            // file.
            Directory.CreateDirectory(Path.GetDirectoryName(absFileName));
            return new FileStream(absFileName, FileMode.Create);
        }
        public static void FileDelete(string fileName)
        {
            string absFileName = Path.IsPathRooted(fileName) ? fileName : Path.Combine(AppDataPath, fileName);
            File.Delete(absFileName);
        }

        public static string[] DirectoryContents(string folderName, string searchPattern)
        {
            string dir = Path.Combine(AppDataPath, folderName);
            // Returned entries include the folder path, not bare names. A missing folder throws
            // DirectoryNotFoundException.
            return Directory.GetFiles(dir, searchPattern);
        }

        public static void Load()
        {
            CultureInfo culture = CultureInfo.InvariantCulture;
            // With the invariant culture, "1.0" still parses where the locale uses a comma
            // separator. Malformed stored text throws from Parse and does not fall back to the
            // default.
            AdjustDPI = float.Parse(ReadString("AdjustDPI", "1.0"), culture);
            RefreshIfOlder = int.Parse(ReadString("RefreshIfOlder", "300"), culture);
            // The match is case-insensitive, so "rotation" is accepted. Save writes the enum name,
            // so the two round-trip.
            Preload = (PreloadStyle)Enum.Parse(typeof(PreloadStyle), ReadString("Preload", "Rotation"), true);
        }

        public static void Save()
        {
            CultureInfo culture = CultureInfo.InvariantCulture;
            WriteString("AdjustDPI", AdjustDPI.ToString(culture));
            WriteString("RefreshIfOlder", RefreshIfOlder.ToString(culture));
            WriteString("Preload", Preload.ToString());
        }

    }
}
