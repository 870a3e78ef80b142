namespace DravoTec.WinForms.Internal
{
}
