/*
 * Base for the per-type editor helpers. FromParameter picks a subclass from the parameter's Type,
 * and each helper builds an editing control and moves values between that control and the
 * parameter. Every method handles two modes: a plain editor (a TextBox here) for literal values,
 * and an ambient editor, which is a drop-down of ParameterAmbientValue keys. ValueFromAmbient
 * later turns a stored key into a real value.
 */
namespace ValnoVo.Data
{
    using System;
    using System.Resources;
    using System.Windows.Forms;

    public abstract class ParameterHelper
    {
        protected Parameter m_parameter;

        /// <summary>
        /// int, short, long and byte share the integer helper; bool, float and every other type
        /// fall through to the string helper.
        /// </summary>
        public static ParameterHelper FromParameter(Parameter parameter)
        {
            Type type = parameter.Type;
            if ((((type == typeof(int)) || (type == typeof(short))) || ((type == typeof(long)) || (type == typeof(byte)))))
            {
                return new IntegerParameterHelper(parameter);
            }
            if (type == typeof(DateTime))
            {
                return new DateTimeParameterHelper(parameter);
            }
            if (type == typeof(double))
            {
                return new DoubleParameterHelper(parameter);
            }
            return new StringParameterHelper(parameter);
        }

        public ParameterHelper(Parameter parameter)
        {
            this.m_parameter = parameter;
        }

        public Parameter Parameter
        {
            get
            {
                return this.m_parameter;
            }
        }
        public virtual Control BuildEditor()
        {
            return new TextBox();
        }

        public virtual Control BuildAmbientEditor(Control previousAmbientEditor, ResourceManager resourceMgr)
        {
            // Returning an existing ComboBox lets subclasses clear and refill it instead of
            // creating a new control.
            if (previousAmbientEditor is ComboBox)
            {
                return previousAmbientEditor;
            }
            ComboBox box = new ComboBox();
            box.DropDownStyle = ComboBoxStyle.DropDownList;
            return box;
        }

        public virtual object ValueFromEditor(Control control, bool isAmbient)
        {
            if (isAmbient)
            {
                // Returns the key of the selected ParameterAmbientValue. Any other item is
                // returned as it is, and no selection yields null.
                ParameterAmbientValue selectedItem = ((ComboBox)control).SelectedItem as ParameterAmbientValue;
                if (selectedItem != null)
                {
                    return selectedItem.Key;
                }
                return ((ComboBox)control).SelectedItem;
            }
            return ((TextBox)control).Text;
        }

        public virtual void ValueToEditor(Control control, bool isAmbient, object value)
        {
            // A null value leaves the control unchanged.
            if (value != null)
            {
                if (isAmbient)
                {
                    // Selects the first item whose key equals the value's text; if none matches,
                    // SelectedItem is set to the string itself.
                    string str = value.ToString();
                    ComboBox.ObjectCollection items = ((ComboBox) control).Items;
                    int count = items.Count;
                    for (int i = 0; i < count; i++)
                    {
                        ParameterAmbientValue ambientValue = items[i] as ParameterAmbientValue;
                        if (ambientValue != null)
                        {
                            if (ambientValue.Key == str)
                            {
                                ((ComboBox) control).SelectedIndex = i;
                                return;
                            }
                        }
                    }
                    ((ComboBox)control).SelectedItem = str;
                }
                else
                {
                    ((TextBox)control).Text = value.ToString();
                }
            }
        }

        public virtual object ValueFromAmbient(string ambient)
        {
            // The key itself serves as the value.
            return ambient;
        }
    }
}
