/*
 * Adapts an IPersistBase to IPersistWrapper. Plain values are forwarded directly, and secure
 * strings are encrypted on save and decrypted on load. The save flag passed in fixes the direction
 * for the wrapper's whole lifetime. Flags start as NoConvert.
 */
using System;

using SysaVo.DravoTec.Base;

using ValnoVo.Data;

namespace ValnoVo
{
	// ------------------------------------------------------

	class GaugePersistBaseWrapper: IPersistWrapper
	{
		private IPersistBase _object;
		private ISecureText secureText;
		private bool save;
		private PersWrapperFlags flags;
		public GaugePersistBaseWrapper(IPersistBase obj, bool save)
		{
			this._object = obj;
			this.save = save;
			this.flags = PersWrapperFlags.NoConvert;
		}
		void IPersistWrapper.Serialize(string name, ref int value, int defaultValue)
		{
			this._object.Serialize(name, ref value, defaultValue);
		}
		void IPersistWrapper.Serialize(string name, ref bool value, bool defaultValue)
		{
			this._object.Serialize(name, ref value, defaultValue);
		}
		object IPersistWrapper.Serialize(string name, Enum value, Enum defaultValue)
		{
			return this._object.Serialize(name, value, defaultValue);
		}
		public void Serialize(string name, ref string _string)
		{
			this._object.Serialize(name, ref _string);
		}
		PersWrapperFlags IPersistWrapper.Flags
		{
			get
			{
				return this.flags;
			}
			set
			{
				this.flags = value;
			}
		}
		ISecureText IPersistWrapper.SecureText
		{
			get
			{
				return this.secureText;
			}
			set
			{
				this.secureText = value;
			}
		}
		/// <summary>
		/// SecureText must be set first. On save, only an encrypted copy is written and the
		/// caller's text stays plain. On load, the stored value is read and then replaced by its
		/// decryption.
		/// </summary>
		void IPersistWrapper.SerializeSecure(string name, ref string text)
		{
			if (this.save)
			{
				string _string = this.secureText.Encrypt(text);
				this.Serialize(name, ref _string);
			}
			else
			{
				this.Serialize(name, ref text);
				text = this.secureText.Decrypt(text);
			}
		}
	}
}
