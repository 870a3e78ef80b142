/*
 * Pairs a data source page with its Span, which ComputeTargetPage adds up; Span starts at 0.
 */
namespace ValnoVo.Configuration.Data
{
    internal class PageEntry
    {
        public int Span;
        public ValnoVo.Data.DataSourceItemPage Page;

        public PageEntry(ValnoVo.Data.DataSourceItemPage page)
        {
            this.Page = page;
        }
    }
}
