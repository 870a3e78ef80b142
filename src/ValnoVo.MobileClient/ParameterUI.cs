namespace ValnoVo
{
    using System;
    using System.Collections.Generic;
    using System.Drawing;
    using System.Windows.Forms;
    using OpenNETCF.Windows.Forms;
    using ValnoVo.Data;
    using ValnoVo.MobileClient;

    /// <summary>
    /// Lays out one label and one editor per parameter on a form, then writes the edited values
    /// back. m_values holds one slot per parameter, in the same order, so Apply can pair them by
    /// index.
    /// </summary>
    internal class ParameterUI
    {
        private List<Control> m_values;
        private IEnumerable<Parameter> m_parameters;
        private int m_maxWidth;
        private int m_maxHeight;
        private int m_lineHeight;

        public void CreateControls(IEnumerable<Parameter> parameters, Form form, Label label1, int titleToParamsGap, int groupExtraGap, ParametersStyles style)
        {
            this.m_parameters = parameters;
            bool isMultiLine = (style & ParametersStyles.MultiLine) != 0;
            Control.ControlCollection containerControls = form.Controls;
            int maxLabelWidth = 0;
            int initialPosition = titleToParamsGap;
            int labelLeft = 4;
            // The width is taken before labelLeft may be replaced by label1.Left below.
            int groupWidth = form.Width - 2 * labelLeft;
            this.m_maxWidth = form.Width - labelLeft;
            if (label1 != null)
            {
                initialPosition += label1.Bottom;
                labelLeft = label1.Left;
            }
            // A throwaway TextBox measures row heights: one with the form font and one with the
            // default font.
            TextBox box = new TextBox();
            box.Font = form.Font;
            int hiddenLabelHeight = box.Height;
            box.Dispose();
            TextBox box2 = new TextBox();
            int labelHeight = box2.Height;
            box2.Dispose();
            int unitHeight = labelHeight + 6;
            int labelToControlGap = 2;
            int gapNoLabel = (int)(hiddenLabelHeight * 1.2);
            this.m_lineHeight = unitHeight + gapNoLabel;
            Dictionary<string, ContainerInfo> infoDict = new Dictionary<string, ContainerInfo>();
            ContainerInfo info;
            // Fixed at true, so every parameter keys to the empty group and the group-box branches
            // are not reached.
            bool noGroups = true;

            foreach (Parameter parameter in parameters)
            {
                string str2 = noGroups ? string.Empty : parameter.Group;
                // The first pass only counts items per container, so group heights are known
                // before anything is placed.
                if (!infoDict.TryGetValue(str2, out info))
                {
                    info = new ContainerInfo();
                    info.Items = 1;
                    if (string.IsNullOrEmpty(str2))
                    {
                        info.Controls = form.Controls;
                        info.Position = initialPosition;
                    }
                    else
                    {
                        GroupBox box3 = new GroupBox();
                        box3.Text = str2;
                        form.Controls.Add(box3);
                        info.GroupBox = box3;
                        info.Controls = box3.Controls;
                        info.Position = titleToParamsGap + groupExtraGap;
                    }
                    info.FirstPosition = info.Position;
                    infoDict.Add(str2, info);
                }
                else
                {
                    info.Items++;
                }
            }
            int groupTop = initialPosition;
            foreach (ContainerInfo info2 in infoDict.Values)
            {
                GroupBox groupBox = info2.GroupBox;
                if (groupBox == null)
                {
                    info2.FirstPosition = groupTop;
                    info2.Position = groupTop;
                    // Dictionary order is not guaranteed, so the form-level container simply takes
                    // the current offset and stops.
                    break;
                }
                int height = (info2.Items * unitHeight) + (2 * (titleToParamsGap + groupExtraGap));
                groupTop += height;
            }
            foreach (Parameter parameter2 in parameters)
            {
                string str3 = noGroups ? string.Empty : parameter2.Group;
                infoDict.TryGetValue(str3, out info);
                // Bool rows get no separate label, because the checkbox carries its own text in
                // multiline mode.
                if (parameter2.Type != typeof(bool))
                {
                    Label label2 = new Label();
                    // A void-typed parameter is a heading: no colon and no editor.
                    if (parameter2.Type == typeof(void))
                    {
                        label2.Text = parameter2.DisplayName;
                        // a line of text takes the size of the font the form applies after this
                        label2.AutoSize = true;
                    }
                    else
                    {
                        label2.Text = parameter2.DisplayName + ":";
                    }
                    label2.Height = labelHeight;
                    label2.Left = labelLeft;
                    label2.Top = info.Position + labelToControlGap;
                    if (isMultiLine)
                    {
                        label2.Width = groupWidth;
                    }
                    info.Controls.Add(label2);
                    maxLabelWidth = Math.Max(maxLabelWidth, label2.Width);
                    this.m_maxHeight = label2.Bottom;
                }
                info.Position += unitHeight;
                if (isMultiLine && (parameter2.Type != typeof(void)))
                {
                    info.Position += gapNoLabel;
                }
            }
            // The second pass stacks group boxes from their measured heights, then rewinds each
            // Position so editors are placed from the top again.
            groupTop = initialPosition;
            foreach (ContainerInfo info3 in infoDict.Values)
            {
                GroupBox box5 = info3.GroupBox;
                if (box5 != null)
                {
                    // Example: 3 rows with unitHeight 30, a gap of 10 and extra 5 give
                    // 90+10+10=110.
                    int num2 = (info3.Position - info3.FirstPosition) + titleToParamsGap + (2 * groupExtraGap);
                    box5.Left = 6;
                    box5.Top = groupTop;
                    box5.Height = num2;
                    box5.Width = form.ClientSize.Width - 12;
                    box5.Anchor = AnchorStyles.Left | AnchorStyles.Right;
                    groupTop += num2;
                }
                else
                {
                    groupTop += info3.Position - info3.FirstPosition;
                }
                info3.Position = info3.FirstPosition;
            }
            {
                // In single-line mode, editors line up 10 pixels to the right of the widest label.
                int containerLeft = labelLeft + maxLabelWidth + 10;
                this.m_values = new List<Control>();
                foreach (Parameter parameter3 in parameters)
                {
                    string str4 = noGroups ? string.Empty : parameter3.Group;
                    infoDict.TryGetValue(str4, out info);
                    if (parameter3.Type == typeof(void))
                    {
                        // A null slot keeps the index in step with the parameters, and Apply skips
                        // it.
                        this.m_values.Add(null);
                        info.Position += unitHeight;
                    }
                    else
                    {
                        Control item = this.BuildControl(parameter3);
                        if (isMultiLine)
                        {
                            item.Left = labelLeft;
                            int num3 = info.Position;
                            if (parameter3.Type != typeof(bool))
                            {
                                // In multiline mode the editor sits one row under its label. Bools
                                // skip this because they have no label.
                                num3 += unitHeight;
                            }
                            item.Top = num3;
                            item.Width = groupWidth;
                        }
                        else
                        {
                            item.Left = containerLeft;
                            item.Top = info.Position;
                            item.Width = 100;
                        }
                        if ((parameter3.Type == typeof(bool)) || (parameter3.Type == typeof(DateTime)))
                        {
                            item.Height = hiddenLabelHeight;
                        }
                        if (item is MobileComboBox)
                        {
                            item.Height = hiddenLabelHeight;
                        }
                        if (isMultiLine && (parameter3.Type == typeof(bool)))
                        {
                            item.Text = parameter3.DisplayName;
                            // This centres the checkbox vertically within the line.
                            item.Top += (this.m_lineHeight - hiddenLabelHeight) / 2;
                        }
                        if (parameter3.Prompt == ParameterPrompt.ReadOnly)
                        {
                            item.Enabled = false;
                        }
                        info.Controls.Add(item);
                        info.Position += unitHeight;
                        if (isMultiLine)
                        {
                            info.Position += gapNoLabel;
                        }
                        this.m_values.Add(item);
                        this.m_maxHeight = item.Bottom;
                    }
                }
                // When the content is taller than the form, a vertical scrollbar will appear, so
                // widths shrink by its width and a 6-pixel spacer panel pads the bottom.
                if (this.m_maxHeight > form.Height)
                {
                    int systemMetrics = NativeMethods.GetSystemMetrics(NativeMethods.SM.CXVSCROLL);
                    groupWidth -= systemMetrics;
                    this.m_maxWidth -= systemMetrics;
                    this.m_maxHeight += 2;
                    foreach (Control ctl in this.m_values)
                    {
                        if (ctl != null)
                        {
                            ctl.Width = groupWidth;
                        }
                    }
                    Panel panel = new Panel();
                    panel.Top = this.m_maxHeight;
                    panel.Height = 6;
                    this.m_maxHeight += 6;
                    containerControls.Add(panel);
                }
            }
        }

        public Size MaxSize
        {
            get
            {
                return new Size(this.m_maxWidth, this.m_maxHeight);
            }
        }

        public int LineHeight
        {
            get
            {
                return this.m_lineHeight;
            }
        }

        public int Count
        {
            get
            {
                return this.m_values.Count;
            }
        }

        /// <summary>
        /// Precedence: predefined choices, then date, then bool, then a numeric range, then plain
        /// text.
        /// </summary>
        private Control BuildControl(Parameter parameter)
        {
            if ((parameter.PredefinedItems != null) && (parameter.PredefinedItems.Count != 0))
            {
                MobileComboBox box = new MobileComboBox();
                box.Title = parameter.DisplayName;
                foreach (PredefinedItem item in parameter.PredefinedItems)
                {
                    // Each item's Value must parse to a non-null value of the parameter's type, or
                    // the Equals call throws.
                    object obj2 = parameter.ParseValue(item.Value, true);
                    string name = item.Name;
                    int index = box.Items.Add(name);
                    if (obj2.Equals(parameter.CurrentValue))
                    {
                        box.SelectedIndex = index;
                    }
                }
                box.DropDownStyle = parameter.PredefinedOnly ? ComboBoxStyle.DropDownList : ComboBoxStyle.DropDown;
                return box;
            }
            Type type = parameter.Type;
            if (type == typeof(DateTime))
            {
                DateTimePicker picker = new DateTimePicker();
                picker.Format = DateTimePickerFormat.Short;
                if (parameter.CurrentValue is DateTime)
                {
                    picker.Value = (DateTime)parameter.CurrentValue;
                }
                return picker;
            }
            if (type == typeof(bool))
            {
                CheckBox box3 = new CheckBox();
                // Writing it as true.Equals covers a null or non-bool value, which leaves the box
                // unchecked.
                box3.Checked = true.Equals(parameter.CurrentValue);
                return box3;
            }
            if (((type == typeof(int)) || (type == typeof(double))) || (((type == typeof(short)) || (type == typeof(long))) || (((type == typeof(byte)) || (type == typeof(float))))))
            {
                // A range maps onto 0..100. Example: min 10, max 20 and current 15 give 50. The
                // value must lie within the range and Min must not equal Max, or the slider value
                // is out of range or undefined.
                if ((parameter.Min != null) && (parameter.Max != null))
                {
                    TrackBar bar = new TrackBar();
                    bar.TickStyle = TickStyle.None;
                    bar.TickFrequency = 5;
                    bar.Minimum = 0;
                    bar.Maximum = 100;
                    double num = Convert.ToDouble(parameter.Min);
                    double num2 = Convert.ToDouble(parameter.Max);
                    double num3 = Convert.ToDouble(parameter.CurrentValue);
                    int num4 = (int)(((num3 - num) / (num2 - num)) * 100.0);
                    bar.Value = num4;
                    return bar;
                }
            }
            TextBox box4 = new TextBox();
            box4.Text = parameter.ToString(false);
            return box4;
        }

        /// <summary>
        /// Returns true if any parameter changed. It relies on m_values being in the same order as
        /// m_parameters.
        /// </summary>
        public bool Apply()
        {
            int index = 0;
            bool flag = false;
            foreach (Parameter parameter in this.m_parameters)
            {
                object obj2;
                Control control = this.m_values[index];
                if (control != null)
                {
                    if (parameter.Type == typeof(bool))
                    {
                        obj2 = ((CheckBox) control).Checked;
                    }
                    else
                    {
                        MobileComboBox box = control as MobileComboBox;
                        if ((box != null) && (box.SelectedIndex != -1))
                        {
                            // Predefined values are parsed with the invariant culture here, as
                            // when the list is built.
                            obj2 = parameter.ParseValue(parameter.PredefinedItems[box.SelectedIndex].Value, true);
                        }
                        else
                        {
                            TrackBar bar = control as TrackBar;
                            if (bar != null)
                            {
                                double num4 = Convert.ToDouble(parameter.Min);
                                double num2 = Convert.ToDouble(parameter.Max);
                                // This is the inverse of the slider mapping, and the cast
                                // truncates. Example: min 10, max 20 and slider 33 give 13.3, so
                                // an int gets 13.
                                double num3 = num4 + ((bar.Value / 100.0) * (num2 - num4));
                                if (parameter.Type == typeof(int))
                                {
                                    obj2 = (int)num3;
                                }
                                else if (parameter.Type == typeof(short))
                                {
                                    obj2 = (short)num3;
                                }
                                else if (parameter.Type == typeof(long))
                                {
                                    obj2 = (long)num3;
                                }
                                else if (parameter.Type == typeof(byte))
                                {
                                    obj2 = (byte)num3;
                                }
                                else if (parameter.Type == typeof(float))
                                {
                                    obj2 = (float)num3;
                                }
                                else
                                {
                                    obj2 = num3;
                                }
                            }
                            else
                            {
                                // Editable combo boxes with no selection, and date pickers, end up
                                // here. Unparseable text throws, and unsupported types yield null.
                                obj2 = parameter.ParseValue(this.m_values[index].Text, false);
                            }
                        }
                    }
                    bool flag2 = (obj2 == null) ? (parameter.CurrentValue == null) : obj2.Equals(parameter.CurrentValue);
                    if (!flag2)
                    {
                        flag = true;
                        parameter.ChangeValue(obj2, ParameterSource.UserInput);
                    }
                }
                index++;
            }
            return flag;
        }
    }
}
