/*
 * One named choice in a parameter's predefined list: Name is the text shown in the drop-down, and
 * Value is text that is parsed with the parameter's type and the invariant culture, both when the
 * list is built and when it is applied. Serialize reads or writes both strings.
 */
namespace ValnoVo.Data
{
    public class PredefinedItem : IPersistableWrapper
    {
        private string m_name;
        private string m_value;

        public PredefinedItem()
        {
        }

        public PredefinedItem(string name, string value)
        {
            this.m_name = name;
            this.m_value = value;
        }

        public string Name
        {
            get
            {
                return this.m_name;
            }
            set
            {
                this.m_name = value;
            }
        }

        public string Value
        {
            get
            {
                return this.m_value;
            }
            set
            {
                this.m_value = value;
            }
        }

        void IPersistableWrapper.Serialize(bool saving, IPersistWrapper pers)
        {
            pers.Serialize("Name", ref this.m_name);
            pers.Serialize("Value", ref this.m_value);
        }
    }
}
