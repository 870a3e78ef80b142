namespace DravoTec.WinForms
{
	using System.Collections;
	using Microsoft.Win32;

	/// <summary>
	/// Reads saved settings from a registry key: values are read as text and nested objects are
	/// subkeys. A key that does not exist reads as if every value were missing.
	/// </summary>
	internal sealed class RegistryPersister : SerializerBase
	{
		private RegistryKey key;

		public RegistryPersister(RegistryKey root, string path)
		{
			key = root.OpenSubKey(path);
		}

		/// <summary>
		/// Objects are identified only by their subkey name, which is also their type name.
		/// </summary>
		protected override object LookupObject(string name)
		{
			return name;
		}

		protected override string ReadValue(string name)
		{
			if (key == null)
				return null;
			object value = key.GetValue(name);
			if (value == null)
				return null;
			return value.ToString();
		}

		/// <summary>
		/// Opens the subkey and makes it current; the previous key is returned so FinishObject
		/// can restore it. A missing subkey returns null and leaves the current key.
		/// </summary>
		protected override object GetChildObject(object node)
		{
			if (key == null)
				return null;
			RegistryKey child = key.OpenSubKey((string)node);
			if (child == null)
				return null;
			RegistryKey parent = key;
			key = child;
			return parent;
		}

		protected override void FinishObject(object node)
		{
			if (key != null)
				key.Close();
			key = (RegistryKey)node;
		}

		protected override string GetObjectName(object node)
		{
			return (string)node;
		}

		/// <summary>
		/// The registry has no separate attribute storage: attributes are values of the same key.
		/// </summary>
		protected override string ReadAttribute(string name)
		{
			return ReadValue(name);
		}

		protected override IEnumerable GetChildren()
		{
			if (key == null)
				return new string[0];
			return key.GetSubKeyNames();
		}

		protected override void ReleaseItem(object item)
		{
			RegistryKey itemKey = item as RegistryKey;
			if (itemKey != null)
				itemKey.Close();
		}

		public override void ReleaseAll()
		{
			base.ReleaseAll();
			if (key != null)
				key.Close();
		}

		/// <summary>
		/// Starting fails when the path did not exist.
		/// </summary>
		public override bool Start(object target, string name, DravoTec.WinForms.Internal.PersFlags persFlags)
		{
			if (key == null)
				return false;
			return base.Start(target, name, persFlags);
		}
	}
}
