/*
 * String parameters use the base text box for literal values and offer user, domain and machine
 * name as ambient choices labelled from resources. The ambient editor reuses an existing combo
 * box, clears and refills it, and selects the first entry.
 */
namespace ValnoVo.Data
{
    using System.Resources;
    using System.Windows.Forms;

    internal class StringParameterHelper : ParameterHelper
    {
        public StringParameterHelper(Parameter parameter) : base(parameter)
        {
        }

        public override Control BuildAmbientEditor(Control previousAmbientEditor, ResourceManager resourceMgr)
        {
            ComboBox box = base.BuildAmbientEditor(previousAmbientEditor, resourceMgr) as ComboBox;
            box.Items.Clear();
            box.Items.Add(new ParameterAmbientValue("User_Name", resourceMgr.GetString("User_Name")));
            box.Items.Add(new ParameterAmbientValue("Domain_Name", resourceMgr.GetString("Domain_Name")));
            box.Items.Add(new ParameterAmbientValue("Machine_Name", resourceMgr.GetString("Machine_Name")));
            box.SelectedIndex = 0;
            return box;
        }

        public override object ValueFromAmbient(string ambient)
        {
            return "NOT SUPPORTED";
        }
    }
}
