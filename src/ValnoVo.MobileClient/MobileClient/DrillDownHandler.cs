#region Using directives

using System.Windows.Forms;

using ValnoVo;

#endregion

namespace ValnoVo.MobileClient
{
}
