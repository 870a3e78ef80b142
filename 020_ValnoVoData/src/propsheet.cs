/*
 * PSWIZB bits combine into button masks for the sheet, and DataSettings.FontName is a static field
 * shared by all code in the process.
 */
namespace ValnoVo.Data
{
    public enum PSWIZB
    {
        Back = 1,
        Next = 2,
        Finish = 4,
        DisabledFinish = 8
    }

    public interface IPropertySheet
    {
        object ReturnValue
        {
            get;
            set;
        }

        void AddPage(PropertyPage propertyPage);

        void EnableButton(PSWIZB button, bool enabled);
        void ShowButton(PSWIZB button);
        void MoveToPage(int deltaPage);

        int Pages { get; }
    }

    public static class DataSettings
    {
        public static string FontName;
    };
}
