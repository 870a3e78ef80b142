/*
 * Supplies date editing for a Parameter: a short-format DateTimePicker for literal values, and a
 * drop-down of Today, Yesterday and Tomorrow for ambient defaults. Non-ambient reads and writes go
 * straight to the picker, while ambient ones defer to ParameterHelper, which stores and selects
 * the key. ValueFromAmbient turns a stored key back into a DateTime each time it is called.
 */
namespace ValnoVo.Data
{
    using System;
    using System.Resources;
    using System.Windows.Forms;

    internal class DateTimeParameterHelper : ParameterHelper
    {
        public DateTimeParameterHelper(Parameter parameter) : base(parameter)
        {
        }

        public override Control BuildEditor()
        {
            DateTimePicker picker = new DateTimePicker();
            picker.Format = DateTimePickerFormat.Short;
            return picker;
        }

        public override Control BuildAmbientEditor(Control previousAmbientEditor, ResourceManager resourceMgr)
        {
            // The base returns the previous editor when it was already a ComboBox, so the items
            // are cleared before the three keys are added; the displayed text comes from the
            // resource manager.
            ComboBox box = base.BuildAmbientEditor(previousAmbientEditor, resourceMgr) as ComboBox;
            box.Items.Clear();
            box.Items.Add(new ParameterAmbientValue("Today", resourceMgr.GetString("Today")));
            box.Items.Add(new ParameterAmbientValue("Yesterday", resourceMgr.GetString("Yesterday")));
            box.Items.Add(new ParameterAmbientValue("Tomorrow", resourceMgr.GetString("Tomorrow")));
            box.SelectedIndex = 0;
            return box;
        }

        public override object ValueFromEditor(Control control, bool isAmbient)
        {
            if (!isAmbient)
            {
                return ((DateTimePicker) control).Value;
            }
            return base.ValueFromEditor(control, isAmbient);
        }

        public override void ValueToEditor(Control control, bool isAmbient, object value)
        {
            if (!isAmbient)
            {
                // A null value leaves the picker's current date in place.
                if (value != null)
                {
                    ((DateTimePicker)control).Value = (DateTime) value;
                }
            }
            else
            {
                base.ValueToEditor(control, isAmbient, value);
            }
        }

        public override object ValueFromAmbient(string ambient)
        {
            switch (ambient)
            {
                case "Today":
                    // DateTime.Now keeps the time of day, unlike the DateTime.Today used by the
                    // integer helper.
                    return DateTime.Now;

                case "Yesterday":
                    return DateTime.Now.AddDays(-1.0);

                case "Tomorrow":
                    return DateTime.Now.AddDays(1.0);
            }
            // An unrecognised key, including null, falls back to the current moment.
            return DateTime.Now;
        }
    }
}
