namespace ValnoVo.Configuration
{
    /// <summary>
    /// What the Creator opens: the gadget spec (file, type, actions, as PresenterSpec reads it
    /// from the command line) and, when the caller has already checked the file's signature, the
    /// signing certificate and how far it vouches for the file.
    /// </summary>
    internal class GadgetFileEntry : PresenterSpec
    {
        public object m_certificate;
        public CertificateSource m_certificateSource;

        public GadgetFileEntry()
        {
            m_certificateSource = CertificateSource.None;
        }

        /// <summary>
        /// The entry for a spec in PresenterSpec's text form (the Creator's command line).
        /// </summary>
        internal static GadgetFileEntry Parse(string text)
        {
            PresenterSpec spec = PresenterSpec.Parse(text);
            GadgetFileEntry entry = new GadgetFileEntry();
            entry.Identifier = spec.Identifier;
            entry.Group = spec.Group;
            entry.Source = spec.Source;
            entry.Name = spec.Name;
            entry.Actions = spec.Actions;
            return entry;
        }
    }
}
