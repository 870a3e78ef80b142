/*
 * Loads the data-selection step but reports failure when any wizard data column is not numeric.
 * The base load still runs in that case, so its state is loaded before false is returned.
 */
namespace DravoTec.Designer.Maps
{
    using System.ComponentModel;
    using DravoTec.Wizard;

    [ToolboxItem(false)]
    public class ShowSimplePage : DataSimplePage
    {
        protected override bool IWizardPage_LoadState(object currentState, PageInfo pageInfo)
        {
            IDataWizard wizard = this.Wizard;
            WizardColumnData.Collection columns = wizard.DataColumns;
            foreach (WizardColumnData data in columns)
            {
                if (!data.IsNumeric)
                {
                    base.IWizardPage_LoadState(currentState, pageInfo);
                    return false;
                }
            }
            return base.IWizardPage_LoadState(currentState, pageInfo);
        }
    }
}
