using System;
using System.Drawing;
using System.Windows.Forms;
using System.Security.Permissions;
using ValnoVo.Data;

namespace ValnoVo.Configuration
{
    internal class GadgetTypePage : PropertyPage
    {
        private GadgetTypeControl _userControl;
        private bool _hasData;

        public GadgetTypePage(bool hasData) : base()
        {
            _hasData = hasData;
        }


        public override string GetTitle()
        {
            return "Choose Gadget Type";
        }

        public override string GetDescription()
        {
            return "Select the type of gadget";
        }

        public override Control CreateControl( )
        {
            _userControl = new GadgetTypeControl(this.PropertySheet);
            return _userControl;
        }

        public override void GetWizardButtons(out Data.PSWIZB prevButton, out Data.PSWIZB nextButton)
        {
            // With existing data, the wizard can finish straight from this page; without it, the
            // user must go on to the next page.
            if (_hasData)
                prevButton = PSWIZB.PSWIZB_BACK | PSWIZB.PSWIZB_FINISH;
            else
            {
                prevButton = PSWIZB.PSWIZB_BACK | PSWIZB.PSWIZB_NEXT;
            }
            // Both outputs carry the same button set.
            nextButton = prevButton;
        }

        public override Size GetSize()
        {
            // Matches the design size of GadgetTypeControl.
            return new Size(500, 324);
        }

        public override int ApplyChanges()
        {
            SettingsContext returnValue = (SettingsContext)PropertySheet.ReturnValue;
            // The selected type tag is written into the title field of the shared SettingsContext.
            returnValue.title = _userControl.GetSelectedType();
            return 1;
        }

        public override Control GetPageControl()
        {
            return _userControl.GetSelectorControl();
        }
    }
}
