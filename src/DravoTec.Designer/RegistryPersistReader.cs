/*
 * Reads persisted settings from a registry subtree, mapping objects to subkeys and properties to
 * values. _key is the current key. WrapObject opens a child subkey, makes it current and returns
 * the parent; FinishObject closes the child and restores that parent, so each WrapObject must be
 * paired with a FinishObject.
 */
using System.Collections;
using Microsoft.Win32;

using DravoTec.WinForms.Internal;

namespace DravoTec.Designer
{
	sealed class RegistryPersistReader
		: PersistReaderBase
	{
		/// <summary>
		/// If path does not exist, _key is null and Start returns false.
		/// </summary>
		public RegistryPersistReader(RegistryKey key, string path)
		{
			_key = key.OpenSubKey(path);
		}
		protected override object CreateObject(string name)
		{
			return name;
		}

		protected override string ReadText(string name)
		{
			object val = _key.GetValue(name);
			
			if (val == null)
				return null;

			return val.ToString();
		}

		/// <summary>
		/// A missing subkey returns null and leaves _key unchanged.
		/// </summary>
		protected override object WrapObject(object item)
		{
			RegistryKey child = _key.OpenSubKey((string)item);

			if (child == null)
				return null;

			RegistryKey parent = _key;
			_key = child;

			return parent;
		}

		protected override void FinishObject(object item)
		{
			_key.Close();
			_key = (RegistryKey)item;
		}

		protected override string GetTypeName(object item)
		{
			return (string)item;
		}

		protected override string ReadAttribute(string name)
		{
			return ReadText(name);
		}

		protected override IEnumerable GetChildren()
		{
			return _key.GetSubKeyNames();
		}

		protected override void ReleaseItem(object item)
		{
			RegistryKey key = item as RegistryKey;
			if (key != null)
				key.Close();
		}

		public override void ReleaseStack()
		{
			base.ReleaseStack();
			_key.Close();
		}

		public override bool Start(object source, string root, PersFlags flags)
		{
			if (_key == null)
				return false;

			return base.Start(source, root, flags);
		}

	
		// Members
		RegistryKey _key;
	}
}
