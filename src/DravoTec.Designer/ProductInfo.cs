/*
 * Finds where the product is installed by reading a machine-wide registry key, then turns file
 * names into paths or file URIs under that location. ReadMachineConfiguration opens a reader on
 * the key, or hands back an in-memory store when the key cannot be opened. GetSubdirectory reads
 * the PathName value through that reader. ResolveInstallPath uses InstallRoot when it is set, and
 * otherwise the bin folder from GetSubdirectory.
 */
using System;
using System.Globalization;
using System.IO;

using Microsoft.Win32;

using DravoTec.WinForms.Internal;

namespace DravoTec.Designer
{
    public sealed class ProductInfo
    {
        /// <summary>
        /// Public constants are copied into referencing assemblies at compile time, so a change
        /// needs those assemblies rebuilt; RegistryPath also depends on this value and on Name.
        /// </summary>
        public const string Version = "7.0";

        public const string VirtualFolder = "dravotec70";

        public const string Name = "DravoTec for .NET";

        /// <summary>
        /// When non-null, ResolveInstallPath uses it directly instead of reading the registry.
        /// </summary>
        internal static string InstallRoot;

        /// <summary>
        /// The private constructor leaves only the static members usable.
        /// </summary>
        private ProductInfo()
        {
        }

        public static string RegistryPath
        {
            get
            {
                string path;
                // The registry key is built from Name and Version, so changing either constant
                // points at a different key. The result is Software\Example Vendor\DravoTec for
                // .NET\7.0.
                path = string.Format(CultureInfo.InvariantCulture, "Software\\Example Vendor\\{0}\\{1}", new object[] { ProductInfo.Name, ProductInfo.Version });
                return path;
            }
        }

        internal static string ResolveInstallPath(string fileName)
        {
            string root;
            root = ProductInfo.InstallRoot;
            if (root == null)
            {
                root = ProductInfo.GetSubdirectory("bin");
            }
            return Path.Combine(root, fileName);
        }

        internal static string ResolveInstallUri(string fileName, bool asUri)
        {
            string path;
            path = ProductInfo.ResolveInstallPath(fileName);
            if (asUri)
            {
                return "file:///" + path.Replace("\\", "/");
            }
            return path;
        }

        public static string GetSubdirectory(string folder)
        {
            string path;
            path = null;
            IPersistBase persistBase;
            persistBase = ProductInfo.ReadMachineConfiguration(null);
            // A missing value leaves path null; the fallback store is created with KeepOldValues,
            // so it also leaves path null.
            persistBase.Serialize("PathName", ref path);
            persistBase.Dispose();
            // With no registry entry, path becomes empty and Path.Combine("", "bin") yields the
            // relative path "bin".
            if (path == null)
            {
                path = string.Empty;
            }
            if (folder != null)
            {
                path = Path.Combine(path, folder);
            }
            return path;
        }

        public static IPersistBase ReadMachineConfiguration(string value)
        {
            string keyPath;
            keyPath = ProductInfo.RegistryPath;
            if (value != null)
            {
                // The separator is added only when missing, so "Options" and "\Options" both
                // resolve to RegistryPath\Options.
                if (value[0] != '\\')
                {
                    keyPath += "\\";
                }
                keyPath += value;
            }
            IPersistBase persistBase;
            persistBase = new RegistryPersistReader(Registry.LocalMachine, keyPath);
            // If the key cannot be started, a store that returns defaults is returned instead, so
            // callers always receive a non-null reader.
            if (!persistBase.Start(null, null, PersFlags.User))
            {
                persistBase = new TransientPersistence(PersFlags.KeepOldValues);
            }
            return persistBase;
        }
    }
}
