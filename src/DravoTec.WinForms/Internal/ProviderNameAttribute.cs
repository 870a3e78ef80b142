/*
 * Class-level attribute that carries a provider name string; GetProviderName returns it, or an
 * empty string when the attribute was constructed with null.
 */
using System;
using System.Security.Cryptography;

namespace DravoTec.WinForms.Internal
{
	[AttributeUsage(AttributeTargets.Class)]
	internal sealed class ProviderNameAttribute : Attribute
	{
		private readonly string providerName;
		public ProviderNameAttribute(string name)
		{
			this.providerName = name;
		}

		public string GetProviderName()
		{
			if (this.providerName != null)
			{
				return this.providerName;
			}
			return string.Empty;
		}
	}
}
