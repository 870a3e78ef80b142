namespace ValnoVo
{
    /// <summary>
    /// Result of checking the signature of a gadget file (AppHelpers.VerifySignature): not signed,
    /// signed by a trusted publisher, signed under a trusted root whose publisher is not yet trusted,
    /// a signature that does not match the content, or a signature that could not be judged.
    /// </summary>
    internal enum SignatureStatus
    {
        Unknown = 0,
        Unsigned = 1,
        Trusted = 2,
        UntrustedRoot = 3,
        Invalid = 4
    }
}
