using System;
using System.Collections;

namespace DravoTec.WinForms.Maps
{
	/// <summary>
	/// Class MapElementComparer. Implements the <see cref="System.Collections.IComparer" />
	/// </summary>
	/// <seealso cref="System.Collections.IComparer" />
	internal class MapElementComparer : System.Collections.IComparer {
		int IComparer.Compare(Object x, Object y) {
			MapElement a=x as MapElement;
			MapElement b=y as MapElement;
			// Case-sensitive compare in the second element's culture; a non-MapElement or null
			// argument makes the cast null and the access throw.
			return String.Compare(a.DataText,b.DataText,false,b.Culture);
		}
	}
}
