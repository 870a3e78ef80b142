/*
 * Builds the parameter editing form and reads it back. CreateControls lays out a label and an
 * editing control for each parameter in several passes: it groups the parameters into containers,
 * finds the tops, places the labels, sizes any group boxes, places the controls, and widens for a
 * scroll bar when the content is taller than the form. The controls are kept in m_values in
 * parameter order, with null for label-only (void) entries. Apply walks the same parameter
 * sequence by index to read them back. CreateControls must run before Apply, Count or MaxSize.
 */
namespace ValnoVo
{
    using System;
    using System.Collections.Generic;
    using System.Drawing;
    using System.Windows.Forms;
    using OpenNETCF.Windows.Forms;
    using ValnoVo.Data;
    using ValnoVo.MobileClient;

    internal class ParameterUI
    {
        /// <summary>
        /// Holds one entry per parameter in enumeration order, with null for void parameters, so
        /// that indices stay aligned with m_parameters.
        /// </summary>
        private List<Control> m_values;
        /// <summary>
        /// Enumerated again by Apply, so it must yield the same parameters in the same order as it
        /// did during CreateControls.
        /// </summary>
        private IEnumerable<Parameter> m_parameters;
        /// <summary>
        /// Form width minus the left margin, reduced by the scroll bar width when the content
        /// overflows.
        /// </summary>
        private int m_maxWidth;
        /// <summary>
        /// Bottom of the last placed label or control, plus padding when scrolling is needed.
        /// </summary>
        private int m_maxHeight;
        private int m_lineHeight;

        public void CreateControls(IEnumerable<Parameter> parameters, Form form, Label label1, int titleToParamsGap, int groupExtraGap, ParametersStyles style)
        {
            this.m_parameters = parameters;
            bool isMultiLine = (style & ParametersStyles.MultiLine) != 0;
            Control.ControlCollection containerControls = form.Controls;
            int maxLabelWidth = 0;
            // groupWidth and m_maxWidth are taken with the 4-pixel margin before label1, when
            // given, moves the top below itself and the left edge to its own.
            int initialPosition = titleToParamsGap;
            int labelLeft = 4;
            int groupWidth = form.Width - 2 * labelLeft;
            this.m_maxWidth = form.Width - labelLeft;
            if (label1 != null)
            {
                initialPosition += label1.Bottom;
                labelLeft = label1.Left;
            }
            // A throwaway text box measures the height of a text box in the form's font; the
            // second one measures the default font. Both are disposed after measuring.
            TextBox box = new TextBox();
            box.Font = form.Font;
            int hiddenLabelHeight = box.Height;
            box.Dispose();
            TextBox defaultBox = new TextBox();
            int labelHeight = defaultBox.Height;
            defaultBox.Dispose();
            // For example, a default text box height of 20 gives unitHeight 26; a form-font text
            // box of 25 gives gapNoLabel 30 and m_lineHeight 56.
            int unitHeight = labelHeight + 6;
            int labelToControlGap = 2;
            int gapNoLabel = (int)(hiddenLabelHeight * 1.2);
            this.m_lineHeight = unitHeight + gapNoLabel;
            Dictionary<string, ContainerInfo> infoDict = new Dictionary<string, ContainerInfo>();
            ContainerInfo info;
            // Because this is true, every parameter maps to the empty group name, so all of them
            // share one container on the form itself and no group box is made.
            bool noGroups = true;

            // First pass: creates one ContainerInfo per group name and counts its parameters. The
            // empty name uses the form's controls; any other name gets a new GroupBox whose
            // content starts titleToParamsGap + groupExtraGap down.
            foreach (Parameter parameter in parameters)
            {
                string groupName = noGroups ? string.Empty : parameter.Group;
                if (!infoDict.TryGetValue(groupName, out info))
                {
                    info = new ContainerInfo();
                    info.Items = 1;
                    if (string.IsNullOrEmpty(groupName))
                    {
                        info.Controls = form.Controls;
                        info.Position = initialPosition;
                    }
                    else
                    {
                        GroupBox groupBox = new GroupBox();
                        groupBox.Text = groupName;
                        form.Controls.Add(groupBox);
                        info.GroupBox = groupBox;
                        info.Controls = groupBox.Controls;
                        info.Position = titleToParamsGap + groupExtraGap;
                    }
                    info.FirstPosition = info.Position;
                    infoDict.Add(groupName, info);
                }
                else
                {
                    info.Items++;
                }
            }
            // Second pass: adds the estimated group heights from initialPosition, in the
            // dictionary's enumeration order, until it reaches the form-level container, which
            // takes the running top and ends the loop.
            int groupTop = initialPosition;
            foreach (ContainerInfo container in infoDict.Values)
            {
                GroupBox groupBox = container.GroupBox;
                if (groupBox == null)
                {
                    container.FirstPosition = groupTop;
                    container.Position = groupTop;
                    break;
                }
                // For example, 3 items with unitHeight 26 and gaps of 4 and 2 give 78 + 12 = 90.
                int height = (container.Items * unitHeight) + (2 * (titleToParamsGap + groupExtraGap));
                groupTop += height;
            }
            // Third pass: places a label for every parameter except bool ones. Void parameters are
            // text-only lines with no colon. Each parameter moves its container down one unit, and
            // multi-line layouts add gapNoLabel except after void lines.
            foreach (Parameter parameter in parameters)
            {
                string groupName = noGroups ? string.Empty : parameter.Group;
                infoDict.TryGetValue(groupName, out info);
                if (parameter.Type != typeof(bool))
                {
                    Label label = new Label();
                    if (parameter.Type == typeof(void))
                    {
                        label.Text = parameter.DisplayName;
                        // a line of text takes the size of the font the form applies after this
                        label.AutoSize = true;
                    }
                    else
                    {
                        label.Text = parameter.DisplayName + ":";
                    }
                    label.Height = labelHeight;
                    label.Left = labelLeft;
                    label.Top = info.Position + labelToControlGap;
                    // Multi-line labels span the full group width, so maxLabelWidth becomes that
                    // width.
                    if (isMultiLine)
                    {
                        label.Width = groupWidth;
                    }
                    info.Controls.Add(label);
                    maxLabelWidth = Math.Max(maxLabelWidth, label.Width);
                    this.m_maxHeight = label.Bottom;
                }
                info.Position += unitHeight;
                if (isMultiLine && (parameter.Type != typeof(void)))
                {
                    info.Position += gapNoLabel;
                }
            }
            // Fourth pass: sizes and stacks group boxes from the height the labels used, then
            // rewinds every container's Position to FirstPosition so the controls are placed from
            // the same tops as the labels.
            groupTop = initialPosition;
            foreach (ContainerInfo container in infoDict.Values)
            {
                GroupBox groupBox = container.GroupBox;
                if (groupBox != null)
                {
                    // For example, a Position 78 past FirstPosition with gaps of 4 and 2 gives 78
                    // + 4 + 4 = 86.
                    int groupHeight = (container.Position - container.FirstPosition) + titleToParamsGap + (2 * groupExtraGap);
                    groupBox.Left = 6;
                    groupBox.Top = groupTop;
                    groupBox.Height = groupHeight;
                    groupBox.Width = form.ClientSize.Width - 12;
                    groupBox.Anchor = AnchorStyles.Left | AnchorStyles.Right;
                    groupTop += groupHeight;
                }
                else
                {
                    groupTop += container.Position - container.FirstPosition;
                }
                container.Position = container.FirstPosition;
            }
            {
                // Single-line controls start 10 pixels to the right of the widest label.
                int containerLeft = labelLeft + maxLabelWidth + 10;
                this.m_values = new List<Control>();
                foreach (Parameter parameter in parameters)
                {
                    string groupName = noGroups ? string.Empty : parameter.Group;
                    infoDict.TryGetValue(groupName, out info);
                    // A void parameter has no control but still takes a unit of height and a null
                    // slot in m_values.
                    if (parameter.Type == typeof(void))
                    {
                        this.m_values.Add(null);
                        info.Position += unitHeight;
                    }
                    else
                    {
                        Control item = this.BuildControl(parameter);
                        // Multi-line: the control spans the full width on its own row below its
                        // label. A bool has no label, so its check box stays on the label row.
                        if (isMultiLine)
                        {
                            item.Left = labelLeft;
                            int top = info.Position;
                            if (parameter.Type != typeof(bool))
                            {
                                top += unitHeight;
                            }
                            item.Top = top;
                            item.Width = groupWidth;
                        }
                        else
                        {
                            // Single-line: the control sits beside its label at a fixed width of
                            // 100 pixels.
                            item.Left = containerLeft;
                            item.Top = info.Position;
                            item.Width = 100;
                        }
                        // Check boxes, date pickers and predefined-value combo boxes take the
                        // height of a form-font text box.
                        if ((parameter.Type == typeof(bool)) || (parameter.Type == typeof(DateTime)))
                        {
                            item.Height = hiddenLabelHeight;
                        }
                        if (item is MobileComboBox)
                        {
                            item.Height = hiddenLabelHeight;
                        }
                        if (isMultiLine && (parameter.Type == typeof(bool)))
                        {
                            item.Text = parameter.DisplayName;
                            // Centres the check box within a line: with m_lineHeight 56 and a
                            // height of 25 it moves down 15.
                            item.Top += (this.m_lineHeight - hiddenLabelHeight) / 2;
                        }
                        if (parameter.Prompt == ParameterPrompt.ReadOnly)
                        {
                            // A read-only parameter gets a disabled control, but Apply still reads
                            // it.
                            item.Enabled = false;
                        }
                        info.Controls.Add(item);
                        info.Position += unitHeight;
                        if (isMultiLine)
                        {
                            info.Position += gapNoLabel;
                        }
                        this.m_values.Add(item);
                        // The last control's bottom becomes the content height.
                        this.m_maxHeight = item.Bottom;
                    }
                }
                // When the content is taller than the form, the group width and the reported width
                // shrink by the system's vertical scroll bar width, and every control is resized
                // to the narrowed width. A 6-pixel panel is then added below the content, and its
                // height is counted in MaxSize.
                if (this.m_maxHeight > form.Height)
                {
                    int scrollBarWidth = NativeMethods.GetSystemMetrics(NativeMethods.SM.CXVSCROLL);
                    groupWidth -= scrollBarWidth;
                    this.m_maxWidth -= scrollBarWidth;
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
                // Includes the null entries for void parameters, so this equals the number of
                // parameters.
                return this.m_values.Count;
            }
        }

        /// <summary>
        /// A predefined list takes priority over the type. Otherwise the result is a date picker, a
        /// check box, a 0–100 track bar for numeric types that have both Min and Max, or else a
        /// text box showing the current value in the current culture.
        /// </summary>
        private Control BuildControl(Parameter parameter)
        {
            if ((parameter.PredefinedItems != null) && (parameter.PredefinedItems.Count != 0))
            {
                MobileComboBox box = new MobileComboBox();
                box.Title = parameter.DisplayName;
                foreach (PredefinedItem item in parameter.PredefinedItems)
                {
                    // Each predefined value is parsed with the invariant culture, and the entry
                    // equal to the current value is selected; if several are equal, the last one
                    // stays selected.
                    object value = parameter.ParseValue(item.Value, true);
                    int index = box.Items.Add(item.Name);
                    if (value.Equals(parameter.CurrentValue))
                    {
                        box.SelectedIndex = index;
                    }
                }
                // PredefinedOnly turns off free-text entry.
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
                CheckBox checkBox = new CheckBox();
                checkBox.Checked = true.Equals(parameter.CurrentValue);
                return checkBox;
            }
            if (((type == typeof(int)) || (type == typeof(double))) || (((type == typeof(short)) || (type == typeof(long))) || (((type == typeof(byte)) || (type == typeof(float))))))
            {
                if ((parameter.Min != null) && (parameter.Max != null))
                {
                    TrackBar bar = new TrackBar();
                    bar.TickStyle = TickStyle.None;
                    bar.TickFrequency = 5;
                    bar.Minimum = 0;
                    bar.Maximum = 100;
                    // The current value maps linearly onto 0–100: Min 10, Max 20 and a current
                    // value of 15 give 50.
                    double min = Convert.ToDouble(parameter.Min);
                    double max = Convert.ToDouble(parameter.Max);
                    double current = Convert.ToDouble(parameter.CurrentValue);
                    bar.Value = (int)(((current - min) / (max - min)) * 100.0);
                    return bar;
                }
            }
            TextBox textBox = new TextBox();
            textBox.Text = parameter.ToString(false);
            return textBox;
        }

        /// <summary>
        /// Reads each non-null control back into its parameter in m_parameters order, calls
        /// ChangeValue with UserInput for each value that differs by Equals, and returns whether
        /// any did.
        /// </summary>
        public bool Apply()
        {
            int index = 0;
            bool changed = false;
            foreach (Parameter parameter in this.m_parameters)
            {
                object value;
                Control control = this.m_values[index];
                if (control != null)
                {
                    if (parameter.Type == typeof(bool))
                    {
                        value = ((CheckBox) control).Checked;
                    }
                    else
                    {
                        MobileComboBox box = control as MobileComboBox;
                        if ((box != null) && (box.SelectedIndex != -1))
                        {
                            // Predefined values are parsed with the invariant culture here, as
                            // when the list is built.
                            value = parameter.ParseValue(parameter.PredefinedItems[box.SelectedIndex].Value, true);
                        }
                        else
                        {
                            TrackBar bar = control as TrackBar;
                            if (bar != null)
                            {
                                double min = Convert.ToDouble(parameter.Min);
                                double max = Convert.ToDouble(parameter.Max);
                                // Reverses the track bar mapping: with Min 10 and Max 20, a bar at
                                // 50 gives 15.0, which is then cast to the parameter's type,
                                // truncating toward zero.
                                double scaled = min + ((bar.Value / 100.0) * (max - min));
                                if (parameter.Type == typeof(int))
                                {
                                    value = (int)scaled;
                                }
                                else if (parameter.Type == typeof(short))
                                {
                                    value = (short)scaled;
                                }
                                else if (parameter.Type == typeof(long))
                                {
                                    value = (long)scaled;
                                }
                                else if (parameter.Type == typeof(byte))
                                {
                                    value = (byte)scaled;
                                }
                                else if (parameter.Type == typeof(float))
                                {
                                    value = (float)scaled;
                                }
                                else
                                {
                                    value = scaled;
                                }
                            }
                            else
                            {
                                // Text boxes, and combo boxes with no selection, are parsed with
                                // the current culture, the same culture BuildControl used to
                                // display the value; bad text throws out of Apply.
                                value = parameter.ParseValue(this.m_values[index].Text, false);
                            }
                        }
                    }
                    // Comparing here keeps unchanged values from having their Source overwritten
                    // with UserInput, which ChangeValue would otherwise do.
                    bool unchanged = (value == null) ? (parameter.CurrentValue == null) : value.Equals(parameter.CurrentValue);
                    if (!unchanged)
                    {
                        changed = true;
                        parameter.ChangeValue(value, ParameterSource.UserInput);
                    }
                }
                // The index advances for every parameter, void ones included, which keeps it
                // aligned with m_values.
                index++;
            }
            return changed;
        }
    }
}
