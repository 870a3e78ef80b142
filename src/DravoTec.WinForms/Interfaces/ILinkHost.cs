using System;

namespace DravoTec.WinForms.Internal
{
	/// <summary>
	/// Resolves the urls of links: macros, relative urls, post-back and cross-post urls.
	/// </summary>
	public interface ILinkHost
	{
		bool HasUrls { get; set; }
		string ExpandMacros(string value, object obj);
		int GetExtensionIndex(object tag);
		string ResolveUrl(string url);
		string GetPostBackUrl(string target, bool dotNet);
		string GetCrossPostUrl(string target, string callback);
	}
}
