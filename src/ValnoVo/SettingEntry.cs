/*
 * Plain holder for one setting's name, category, value, description and visibility.
 */
namespace ValnoVo
{
    internal class SettingEntry
    {
        public string Name;
        public string Category;
        public object Value;
        public string Description;
        public bool IsVisible;
    }
}
