namespace ValnoVo.Data.Stockholm
{
    // The namespace XmlStringPersist.cs and ParametersForm.cs import; none of their calls reach it.
}
