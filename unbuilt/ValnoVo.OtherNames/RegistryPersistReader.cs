using System;
using ValnoVo.Data;
using Microsoft.Win32;

namespace ValnoVo
{
	/// <summary>
	/// Reads values written by RegistryPersistWriter. A missing or unreadable value becomes null or
	/// the supplied default instead of an error.
	/// </summary>
	internal class RegistryPersistReader: RegistryPersistBase, IPersistWrapper
	{
		public RegistryPersistReader(RegistryKey rootRegKey, string regKeyPath):base (rootRegKey, regKeyPath, false)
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

		/// <summary>
		/// Any exception, including a null key, is reported as a missing value.
		/// </summary>
		private string ReadKeyValueAsString(string valueName)
		{
			try 
			{
				object obj = key.GetValue(valueName);
				if (obj == null) // Registry Key exists, but value does not exist
					return null;

				return obj.ToString();
			}
			catch
			{
				return null;
			}
		}

		private int ReadKeyValueAsInt32(string valueName, int defaultValue)
		{
			try 
			{
				object obj = key.GetValue(valueName);
				if (obj is Int32)
					return (int)obj;

                // A missing value gives null here and Convert.ToInt32(null) returns 0, not
                // defaultValue; only values that fail to convert fall back to the default.
                return Convert.ToInt32(obj);
			}
			catch
			{
				return defaultValue;
			}
		}

		void ValnoVo.Data.IPersistWrapper.Serialize(string name, ref string s)
		{
			s = ReadKeyValueAsString(name);
		}

		object ValnoVo.Data.IPersistWrapper.Serialize(string name, Enum valueObj, Enum defaultValue)
		{
			string s = ReadKeyValueAsString(name);
			try 
			{
				Type t = defaultValue.GetType();
				// A missing value passes null to Enum.Parse, which throws and selects
				// defaultValue. Parsing is case-sensitive, unlike the XML reader.
				valueObj = (Enum)Enum.Parse(t, s);
			}
			catch
			{
				valueObj	=	defaultValue;
			}
			return valueObj;
		}

		void ValnoVo.Data.IPersistWrapper.Serialize(string name, ref bool b, bool bDefault)
		{
			int n = ReadKeyValueAsInt32(name, bDefault? 1: 0);
			// Any nonzero integer reads as true.
			b = (n != 0);
		}

		void ValnoVo.Data.IPersistWrapper.Serialize(string name, ref int n, int nDefault)
		{
			n = ReadKeyValueAsInt32(name, nDefault);
		}

		void ValnoVo.Data.IPersistWrapper.SerializeSecure(string name, ref string s)
		{
			string sEnc = ReadKeyValueAsString(name);

			if (sEnc == null)
			{
				s = null;
				return;
			}

			s	=	SecretProtector.DecryptString(sEnc);
		}
		#endregion
	}
}
