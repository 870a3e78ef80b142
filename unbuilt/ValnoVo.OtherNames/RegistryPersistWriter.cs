using System;
using ValnoVo.Data;
using Microsoft.Win32;

namespace ValnoVo
{
	/// <summary>
	/// Stores every value, defaults included, as a named value under the key.
	/// </summary>
	internal class RegistryPersistWriter: RegistryPersistBase, IPersistWrapper
	{
		public RegistryPersistWriter(RegistryKey rootRegKey, string regKeyPath):base (rootRegKey, regKeyPath, true)
		{
		}

		#region IPersistWrapper Members

		ValnoVo.Data.ISecureText ValnoVo.Data.IPersistWrapper.SecureText
		{
			get
			{
				return null;
			}
			set
			{
				;
			}
		}

		void ValnoVo.Data.IPersistWrapper.Serialize(string name, ref string s)
		{
			key.SetValue(name, s);
		}

		object ValnoVo.Data.IPersistWrapper.Serialize(string name, Enum valueObj, Enum defaultValue)
		{
			key.SetValue(name, valueObj.ToString());
			return valueObj;
		}

		void ValnoVo.Data.IPersistWrapper.Serialize(string name, ref bool b, bool bDefault)
		{
			// Booleans are stored as the integers 1 or 0, which the reader turns back with n != 0.
			key.SetValue(name, b? 1:0);
		}

		void ValnoVo.Data.IPersistWrapper.Serialize(string name, ref int n, int nDefault)
		{
			key.SetValue(name, n);
		}

		void ValnoVo.Data.IPersistWrapper.SerializeSecure(string name, ref string s)
		{
			// Secrets use SecretProtector rather than the ISecureText instance, which this writer
			// ignores.
			key.SetValue(name, SecretProtector.EncryptString(s));
		}
		#endregion
	}
}
