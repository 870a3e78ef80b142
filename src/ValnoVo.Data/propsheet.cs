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
        DisabledFinish = 8,
        // Other names some property pages use for the same bits
        BACK = Back, NEXT = Next, FINISH = Finish, DISABLEDFINISH = DisabledFinish,
        PSWIZB_BACK = Back, PSWIZB_NEXT = Next, PSWIZB_FINISH = Finish, PSWIZB_DISABLEDFINISH = DisabledFinish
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
