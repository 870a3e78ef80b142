namespace ValnoVo
{
    using System;
    using System.Windows.Forms;

    /// <summary>
    /// Clipboard entry holding one gadget's template with its data (BaseInfo.CopyData) as text, under its own
    /// clipboard format so another ValnoVo instance can paste it.
    /// </summary>
    [Serializable]
    internal class CustomItem
    {
        internal static readonly DataFormats.Format DataFormat = DataFormats.GetFormat(typeof(CustomItem).FullName);

        private string text;

        public CustomItem(string text)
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
