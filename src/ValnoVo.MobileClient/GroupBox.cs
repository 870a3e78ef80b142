using System.Windows.Forms;

namespace ValnoVo
{
    // to change background color
    class GroupBox : Control
    {
    }
}
