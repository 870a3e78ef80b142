namespace ValnoVo.Data
{
    /// <summary>
    /// The client's strings as the forms in ValnoVo.MobileClient reach them through ValnoVo.Data;
    /// they are the strings of ValnoVo.Resources.
    /// </summary>
    internal class Resources : ValnoVo.Resources
    {
    }
}
