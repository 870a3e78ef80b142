using System.Windows.Forms;


using ValnoVo.Data;

//
// General type defintions.
// 
namespace ValnoVo.MobileClient
{
}

namespace ValnoVo
{
}

namespace ValnoVo.MobileClient
{
}
