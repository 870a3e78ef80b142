using System.Windows.Forms;

namespace ValnoVo
{
    /// <summary>
    /// ToolStripInserter provides context and positioning for the merge of a
    /// new ToolStripItem into an existing collection of ToolStripItems.
    /// </summary>
    class ToolStripInserter
    {
        private ToolStripItemCollection parent;
        private int pos;
        private ToolStripItemCollection grandParent;
        private int gpPos;
        private int gggPos;

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="parent">The parent ToolStripItem collection to operate on
        /// during the merging process.</param>
        /// <param name="pos">The initial position within the parent ToolStripItem
        /// collection.</param>
        /// <param name="grandParent">The grandParent ToolStripItem collection to operate on
        /// during the merging process.</param>
        /// <param name="gpPos">The initial position within the grandParent ToolStripItem
        /// collection.</param>
        /// <param name="gggPos">The index of the drop-down item within the grandParent ToolStripItem
        /// collection.</param>
        public ToolStripInserter(ToolStripItemCollection parent, int pos, ToolStripItemCollection grandParent, int gpPos, int gggPos)
        {
            this.parent = parent;
            this.pos = pos;
            this.grandParent = grandParent;
            this.gpPos=gpPos;
            this.gggPos=gggPos;
        }

        /// <summary>
        /// Inserts into the grandparent collection and advances gpPos, so repeated calls keep the
        /// items in call order.
        /// </summary>
        public void InsertAtTail(ToolStripItem item)
        {
            grandParent.Insert(gpPos++, item);
        }

        /// <summary>
        /// Advances pos after each insert, so successive items land after one another rather than
        /// reversing.
        /// </summary>
        public void InsertAtHead(ToolStripItem item)
        {
            parent.Insert(pos++, item);
        }

        /// <summary>
        /// Needs HasDropDownIndex to be true; with gggPos at -1 the indexer throws.
        /// </summary>
        public void AddToDropDown(ToolStripItem item)
        {
            ((ToolStripDropDownItem)grandParent[gggPos]).DropDownItems.Add(item);
        }

        public bool HasDropDownIndex
        {
            get { return (gggPos != -1); }
        }
    }
}
