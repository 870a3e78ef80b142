/*
 * Keeps an ordered list of StylePerformance entries. The Performances getter returns a new typed
 * array, the setter replaces all entries, and AddPerformance appends one and returns its index.
 */
using System.Collections;

namespace DravoTec.Designer.Gauge.StylePerformances
{
	public class LibraryPerformance
	{
		private ArrayList performances=new ArrayList();
		public StylePerformance[] Performances
		{
			get
			{
				return (StylePerformance[])this.performances.ToArray(typeof(StylePerformance));
			}
			set
			{
				this.performances.Clear();
				this.performances.AddRange(value);
			}
		}

		public int AddPerformance( StylePerformance performance )
		{
			return performances.Add( performance );
		}
	}
}
