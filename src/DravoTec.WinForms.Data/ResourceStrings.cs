/*
 * Loads the assembly's StringTable resources for the current UI culture on the first lookup and
 * keeps that one set for all later lookups; the other members only build the resource name and
 * manager for that single load.
 */
namespace DravoTec.WinForms.DataProviders
{
    using System;
    using System.Globalization;
    using System.Reflection;
    using System.Resources;
    using System.Runtime.CompilerServices;

    /// <summary>
    ///    <para>
    ///       Represents a strongly typed resource 
    ///       class used for looking up localized strings, etc.</para>
    /// </summary>
    internal static class ResourceStrings
    {
        #region Private Fields

        static ResourceSet resourceSet;

        #endregion

        #region Methods

        private static string GetResourceFullName(string resourceName)
        {
            // With this namespace the result is DravoTec.WinForms.DataProviders.StringTable, which
            // Replace turns into DravoTec.WinForms.Data.StringTable; every occurrence of
            // DataProviders is replaced.
            string result = typeof(ResourceStrings).Namespace+"."+resourceName;
            return result.Replace("DataProviders", "Data");
        }

        private static ResourceManager CreateResourceManager(string resourceName, Type resourceManager)
        {
            return new ResourceManager(GetResourceFullName(resourceName), typeof(ResourceStrings).Assembly, resourceManager);
        }

        private static ResourceSet CreateResourceSet(string resourceName, Type resourceManager)
        {
            ResourceManager manager = CreateResourceManager(resourceName, resourceManager);
            // The two true flags create the set if it is not yet loaded and fall back to parent
            // cultures.
            return manager.GetResourceSet(CultureInfo.CurrentUICulture, true, true);
        }

        private static void LoadResourceSet()
        {
            if (resourceSet == null)
            {
                resourceSet = CreateResourceSet("StringTable", null);
            }
        }

        /// <summary>
        ///    <para>
        ///          Gets a string from DravoTec for Windows
        ///          resources.
        ///    </para>
        /// </summary>
        internal static string GetString(string key)
        {
            if (resourceSet == null)
            {
                LoadResourceSet();
            }
            // A key that is not in the set gives null.
            return resourceSet.GetString(key);
        }

        #endregion
    }
}
