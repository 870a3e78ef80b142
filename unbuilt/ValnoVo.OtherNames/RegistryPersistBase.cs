using System;
using ValnoVo.Data;
using Microsoft.Win32;

namespace ValnoVo
{
	/// <summary>
	/// Opens or creates one registry key that all values of a reader or writer are stored under.
	/// </summary>
	internal class RegistryPersistBase
	{
		protected RegistryKey key;
		protected PersWrapperFlags flags;

		public RegistryPersistBase(RegistryKey rootRegKey, string regKeyPath, bool bWrite)
		{
			if (bWrite)
			{
				key = rootRegKey.CreateSubKey(regKeyPath);
				return;
			}

			// OpenSubKey returns null for a missing path, so later calls on key would throw.
			key = rootRegKey.OpenSubKey(regKeyPath);
		}

		public PersWrapperFlags Flags
		{
			get
			{
				return flags;
			}
			set
			{
				flags = value;
			}
		}

		public void Close()
		{
			key.Close();
		}
	}
}
