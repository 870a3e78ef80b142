using System;
using System.Globalization;
using System.IO;

using Microsoft.Win32;

using DravoTec.WinForms.Internal;

namespace DravoTec.Designer
{
    public sealed class ProductInfo
    {
        public const string Version = "7.0";

        public const string VirtualFolder = "dravotec70";

        public const string Name = "DravoTec for .NET";

        internal static string InstallRoot;

        private ProductInfo()
        {
        }

        public static string RegistryPath
        {
            get
            {
                string text;
                // The registry key is built from Name and Version, so changing either constant
                // points at a different key. The result is Software\Example Vendor\DravoTec for
                // .NET\7.0.
                text = string.Format(CultureInfo.InvariantCulture, "Software\\Example Vendor\\{0}\\{1}", new object[] { ProductInfo.Name, ProductInfo.Version });
                return text;
            }
        }

        internal static string ResolveInstallPath(string fileName)
        {
            string text;
            text = ProductInfo.InstallRoot;
            // An InstallRoot that was already set takes precedence over the registry lookup.
            if (text == null)
            {
                text = ProductInfo.GetSubdirectory("bin");
            }
            return Path.Combine(text, fileName);
        }

        internal static string ResolveInstallUri(string fileName, bool asUri)
        {
            string text;
            text = ProductInfo.ResolveInstallPath(fileName);
            if (asUri)
            {
                return "file:///" + text.Replace("\\", "/");
            }
            return text;
        }

        public static string GetSubdirectory(string folder)
        {
            string text;
            text = null;
            IPersistBase persistBase;
            // Passing null opens the product key itself rather than a subkey.
            persistBase = ProductInfo.ReadMachineConfiguration(null);
            persistBase.Serialize("PathName", ref text);
            persistBase.Dispose();
            // A missing PathName value yields an empty base, so the result becomes a path relative
            // to the current directory, for example "bin".
            if (text == null)
            {
                text = string.Empty;
            }
            if (folder != null)
            {
                text = Path.Combine(text, folder);
            }
            return text;
        }

        public static IPersistBase ReadMachineConfiguration(string value)
        {
            string text;
            text = ProductInfo.RegistryPath;
            if (value != null)
            {
                // The value must be non-empty, because value[0] throws on an empty string. A
                // leading backslash is kept as given so that no second separator is added.
                if (value[0] != '\\')
                {
                    text += "\\";
                }
                text += value;
            }
            IPersistBase persistBase;
            persistBase = new RegistryPersistReader(Registry.LocalMachine, text);
            // When the key cannot be opened, callers get a reader that returns defaults. Because
            // of KeepOldValues, string reads leave the caller's value unchanged.
            if (!persistBase.Start(null, null, PersFlags.User))
            {
                persistBase = new TransientPersistence(PersFlags.KeepOldValues);
            }
            return persistBase;
        }
    }
}
