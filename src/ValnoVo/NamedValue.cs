/*
 * Mutable key/value pair that NamedValueList stores and indexes by key.
 */
namespace ValnoVo
{
    internal class NamedValue
    {
        public string Key;
        public object Value;
        public NamedValue(string key, object value)
        {
            this.Key = key;
            this.Value = value;
        }
    }
}
