using System;
using System.Text;
using System.Globalization;

namespace System.Web
{
	internal class HttpUtility
	{
		static char[] g_chars = new char[] {'<', '>', '"', '&'};

		public static string HtmlEncode(string s)
		{
			// Null passes straight through, and a string with none of the four characters is
			// returned as the same instance without copying.
			if (s == null)
				return null;

		
			int rchpos; // first occurrence of special character
			rchpos = s.IndexOfAny(g_chars);
			if (rchpos == -1)
				return s;

			// Capacity leaves room for a few extra entity characters; the builder grows if more
			// are needed, so a low guess only costs reallocations.
			StringBuilder sb = new StringBuilder(s.Length + 5);
			int len = s.Length;
			int start = 0; // starting position of region to process
			do {
				if (rchpos > start)
					sb.Append(s, start, rchpos - start);
				char achar = s[rchpos];
				switch (achar) {
						case '>': sb.Append("&gt;"); start = rchpos + 1; break;
						case '<': sb.Append("&lt;"); start = rchpos + 1; break;
						case '&': sb.Append("&amp;"); start = rchpos + 1; break;
						case '"': sb.Append("&quot;"); start = rchpos + 1; break;
						// Only reachable if g_chars gains a character without its own case; it
						// then writes a decimal numeric entity, e.g. an apostrophe becomes
						// "&#39;".
						default: sb.Append("&#" + ((int) achar).ToString(NumberFormatInfo.InvariantInfo) + ';');
							start = rchpos + 1;
							break;
					}
				// IndexOfAny with a start equal to the length is avoided here; a special character
				// as the last character ends the loop with start == len.
				if (start < len) {
					rchpos = s.IndexOfAny(g_chars, start);
				}
				else {
					rchpos = -1;
				}
			} while (rchpos != -1);
			// Appends the tail after the last special character; with start == len this appends
			// nothing, e.g. "a<" yields "a&lt;".
			sb.Append(s, start, len - start); // rest of string after specials incl. entire string if no specials
			return sb.ToString();

		}

	}
}
