namespace ValnoVo
{
    using System;
    using System.Windows.Forms;

    /// <summary>
    /// Clipboard entry holding the whole gadget file (GlobalInfo.Copy, SavePGF) as text, under its own
    /// clipboard format so another ValnoVo instance can paste it.
    /// </summary>
    [Serializable]
    internal class CustomGroup
    {
        internal static readonly DataFormats.Format DataFormat = DataFormats.GetFormat(typeof(CustomGroup).FullName);

        private string text;

        public CustomGroup(string text)
        {
            this.text = text;
        }

        public string Text
        {
            get { return this.text; }
        }

        public override string ToString()
        {
            return this.text;
        }
    }
}
