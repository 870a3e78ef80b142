using System;
using Microsoft.Win32;
using ValnoVo.Data;

namespace ValnoVo
{
    /// <summary>
    /// Opens or creates the given subkey under the parent and holds it until Close.
    /// </summary>
    class RegistryPersistBase
    {
        protected RegistryKey registryKey;
        protected PersWrapperFlags wrapperFlags;

        public RegistryPersistBase(RegistryKey parentKey, string subKeyName, bool create)
        {
            if (create)
                registryKey = parentKey.CreateSubKey(subKeyName);
            else
                registryKey = parentKey.OpenSubKey(subKeyName);
        }

        public PersWrapperFlags Flags
        {
            get
            {
                return wrapperFlags;
            }
            set
            {
                wrapperFlags = value;
            }
        }

        public void Close()
        {
            registryKey.Close();
        }
    }
}
