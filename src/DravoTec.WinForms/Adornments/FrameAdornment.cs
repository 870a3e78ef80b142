using System.Drawing.Drawing2D;

using DravoTec.WinForms.Internal;

namespace DravoTec.WinForms.Adornments
{
}
