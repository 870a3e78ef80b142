/*
 * List of settings whose FindEntry scans in order and returns the first entry matching both name
 * and category, or null.
 */
namespace ValnoVo
{
    using System.Collections.Generic;

    internal class SettingList : List<SettingEntry>
    {
        internal SettingEntry FindEntry(string name, string category)
        {
            foreach (SettingEntry entry in this)
            {
                // string.Compare with ignoreCase true compares case-insensitively under the
                // current culture.
                if ((string.Compare(name, entry.Name, true) == 0) && (string.Compare(category, entry.Category, true) == 0))
                {
                    return entry;
                }
            }
            return null;
        }
    }
}
