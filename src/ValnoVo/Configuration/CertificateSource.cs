namespace ValnoVo.Configuration
{
    /// <summary>
    /// How a gadget opened in the designer is signed: not at all, signed for its layout only, or
    /// signed so that its data may be used too.
    /// </summary>
    internal enum CertificateSource
    {
        None = 0,
        Signed = 1,
        SignedWithData = 2
    }
}
