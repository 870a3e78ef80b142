/*
 * Pairs a data source page with the number of wizard pages it added.
 */
using ValnoVo.Data;

namespace ValnoVo.Configuration.Data
{
	internal class DataSourceEntry
	{
		public int PageCount;
		public DataSourceItemPage Page;

		public DataSourceEntry(DataSourceItemPage page)
		{
			this.Page = page;
		}
	}
}
