using System.Windows.Forms;

namespace ValnoVo
{
    /// <summary>
    /// Inserts toolbar items at two running positions, one in the main collection and one in the
    /// sub collection, so that successive inserts keep the order of the calls.
    /// </summary>
    internal class ToolStripItemAdder
    {
        private ToolStripItemCollection m_mainitems;
        private int m_mainpos;
        private ToolStripItemCollection m_subitems;
        private int m_subpos;
        private int m_lastgroup;

        /// <summary>
        /// mainpos and subpos are the first insert indexes; lastgroup is the index in subitems of
        /// the drop-down parent, or -1 when there is none.
        /// </summary>
        public ToolStripItemAdder(ToolStripItemCollection mainitems, int mainpos, ToolStripItemCollection subitems, int subpos, int lastgroup)
        {
            m_mainitems = mainitems;
            m_mainpos = mainpos;
            m_subitems = subitems;
            m_subpos = subpos;
            m_lastgroup = lastgroup;
        }
        public void InsertRight(ToolStripItem item)
        {
            // The post-increment makes the next item land after this one, not before it.
            m_subitems.Insert(m_subpos++, item);
        }
        public void InsertLeft(ToolStripItem item)
        {
            m_mainitems.Insert(m_mainpos++, item);
        }
        public void AddToParentDropDown(ToolStripItem item)
        {
            // The cast assumes the item at lastgroup is a drop-down item; check HasParent first,
            // since -1 is not a valid index.
            ToolStripDropDownItem ch = (ToolStripDropDownItem)m_subitems[m_lastgroup];
            ch.DropDownItems.Add(item);
        }
        public bool HasParent
        {
            get
            {
                return m_lastgroup != -1;
            }
        }
    }
}
