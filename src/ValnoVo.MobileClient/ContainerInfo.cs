/*
 * Per-group layout state for ParameterUI: target control collection, optional group box, current
 * and starting tops, item count.
 */
namespace ValnoVo
{
    using System.Windows.Forms;
    using OpenNETCF.Windows.Forms;

    internal class ContainerInfo
    {
        public Control.ControlCollection Controls;
        public GroupBox GroupBox;
        public int Position;
        public int FirstPosition;
        public int Items;
    }
}
