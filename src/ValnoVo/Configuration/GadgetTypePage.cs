/*
 * Hosts GadgetTypeControl as a wizard page. BuildContent creates the control with the page's
 * sheet. GetNext writes the chosen type tag into the sheet's GadgetSelection result, and
 * QueryFocus hands focus to the icon selector. Both use the control from BuildContent, so that
 * call must come first.
 */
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


        public override string HeaderTitle
        {
            get { return "Choose Gadget Type"; }
        }

        public override string HeaderSubtitle
        {
            get { return "Select the type of gadget"; }
        }

        public override Control BuildContent( )
        {
            _userControl = new GadgetTypeControl(this.PropertySheet);
            return _userControl;
        }

        public override void Buttons(out PSWIZB prevButton, out PSWIZB nextButton)
        {
            // With existing data the page offers Back and Finish, otherwise Back and Next; both
            // out parameters get the same flags.
            if (_hasData)
                prevButton = PSWIZB.Back | PSWIZB.Finish;
            else
            {
                prevButton = PSWIZB.Back | PSWIZB.Next;
            }
            nextButton = prevButton;
        }

        public override Size Size
        {
            // Matches the 500 by 324 designer size of GadgetTypeControl.
            get { return new Size(500, 324); }
        }

        public override int GetNext()
        {
            GadgetSelection returnValue = (GadgetSelection)PropertySheet.ReturnValue;
            // The selected type tag becomes the wizard's control type.
            returnValue.ControlType = _userControl.GetSelectedType();
            // The next page index is always 1.
            return 1;
        }

        public override Control QueryFocus
        {
            get { return _userControl.GetSelectorControl(); }
        }
    }
}
