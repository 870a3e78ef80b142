/*
 * Edits double parameters as text with no ambient editor: BuildAmbientEditor returns null, and the
 * text box content is parsed with double.Parse in the current culture, so malformed text throws.
 */
namespace ValnoVo.Data
{
    using System.Resources;
    using System.Windows.Forms;

    internal class DoubleParameterHelper : ParameterHelper
    {
        public DoubleParameterHelper(Parameter parameter) : base(parameter)
        {
        }

        public override Control BuildAmbientEditor(Control previousAmbientEditor, ResourceManager resourceMgr)
        {
            return null;
        }

        public override object ValueFromEditor(Control control, bool isAmbient)
        {
            if (!isAmbient)
            {
                return double.Parse(((TextBox)control).Text);
            }
            return base.ValueFromEditor(control, isAmbient);
        }
    }
}
