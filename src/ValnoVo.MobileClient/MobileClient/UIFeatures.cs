namespace ValnoVo.MobileClient
{
}
