/*
 * Edits the integral types (int, short, long and byte) as text, with the current year, month or
 * day offered as ambient choices. Both typed text and an ambient key are converted to the
 * parameter's declared Type. The boxed result therefore has the same type that
 * Parameter.ParseValue produces, so Equals comparisons between the two can match.
 */
namespace ValnoVo.Data
{
    using System;
    using System.Resources;
    using System.Windows.Forms;

    internal class IntegerParameterHelper : ParameterHelper
    {
        public IntegerParameterHelper(Parameter parameter) : base(parameter)
        {
        }

        public override Control BuildAmbientEditor(Control previousAmbientEditor, ResourceManager resourceMgr)
        {
            // The combo box is reused or created by the base, then refilled with three keys whose
            // display text comes from resources; the first entry is selected.
            ComboBox box = base.BuildAmbientEditor(previousAmbientEditor, resourceMgr) as ComboBox;
            box.Items.Clear();
            box.Items.Add(new ParameterAmbientValue("Current_Year", resourceMgr.GetString("Current_Year")));
            box.Items.Add(new ParameterAmbientValue("Current_Month", resourceMgr.GetString("Current_Month")));
            box.Items.Add(new ParameterAmbientValue("Current_Day", resourceMgr.GetString("Current_Day")));
            box.SelectedIndex = 0;
            return box;
        }

        public override object ValueFromEditor(Control control, bool isAmbient)
        {
            if (!isAmbient)
            {
                // The parse method follows the declared type so that the boxed result compares
                // equal to values of that type; any type not listed is parsed as int. Malformed or
                // out-of-range text throws.
                Type type = this.m_parameter.Type;
                string s = ((TextBox)control).Text;
                if (type == typeof(long)) {
                    return long.Parse(s);
                } else if (type == typeof(short)) {
                    return short.Parse(s);
                } else if (type == typeof(byte)) {
                    return byte.Parse(s);
                } else {
                    return int.Parse(s);
                }
            }
            return base.ValueFromEditor(control, isAmbient);
        }

        public override object ValueFromAmbient(string ambient)
        {
            // An unrecognised key yields 0.
            int num = 0;
            switch (ambient)
            {
                case "Current_Year":
                    num = DateTime.Today.Year;
                    break;

                case "Current_Month":
                    num = DateTime.Today.Month;
                    break;

                case "Current_Day":
                    num = DateTime.Today.Day;
                    break;
            }
            // The number is boxed as the declared type, with int as the fallback, for the same
            // Equals reason as in ValueFromEditor.
            Type type = this.m_parameter.Type;
            if (type == typeof(long)) {
                return (long)num;
            } else if (type == typeof(short)) {
                return (short)num;
            } else if (type == typeof(byte)) {
                return (byte)num;
            } else {
                return num;
            }
        }
    }
}
