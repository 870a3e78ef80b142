/*
 * Builds and tears down the Web Service editing panel: a method list, a parameter list filled from
 * the reflected method's parameters, and a value input made by the source for the chosen
 * parameter. AddControls must run first, since it creates the font and the controls that the other
 * methods use, and RemoveControls disposes them. When the user picks another parameter, the value
 * input is swapped for a fresh one from the source, keeping its position and stacking order.
 */
namespace ValnoVo.Data
{
    using System;
    using System.Reflection;
    using System.Windows.Forms;
    using System.Drawing;

    using ValnoVo;

    internal class WebServiceEditor : IDataSourceEditor
    {
        /// <summary>
        /// Shared width, in pixels, of the method list, the parameter list and the value input.
        /// </summary>
        const int ComboWidth = 160;

        /// <summary>
        /// Supplies the method entries, the reflected method and each value input; the editor only
        /// arranges and styles them.
        /// </summary>
        WebServiceSource source;

        Label methodLabel;
        ComboBox methodCombo;
        Label parameterLabel;
        ComboBox parameterCombo;
        Label valueLabel;
        /// <summary>
        /// Whatever input the source made for the current parameter; replaced on each parameter
        /// change and left null when no parameter was selected at setup.
        /// </summary>
        Control valueControl;
        /// <summary>
        /// Created in AddControls and copied onto every label and list; RemoveControls disposes it
        /// after the controls.
        /// </summary>
        Font font;
        /// <summary>
        /// Where the value input goes; set from the layout in AddControls and refreshed from the
        /// live control before each swap.
        /// </summary>
        Point valueLocation;

        public WebServiceEditor(WebServiceSource source)
        {
            this.source = source;
        }

        string IDataSourceEditor.Title
        {
            get { return "Web Service:"; }
        }

        /// <summary>
        /// Labels are white on a transparent background and size to their text; they read the font
        /// field, so it must already be set.
        /// </summary>
        private Label CreateLabel()
        {
            Label label = new Label();
            label.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
            label.BackColor = Color.Transparent;
            label.AutoSize = true;
            label.ForeColor = Color.White;
            label.Font = font;
            return label;
        }

        private void SetupComboBox(ComboBox comboBox)
        {
            comboBox.DropDownStyle = ComboBoxStyle.DropDownList;
            comboBox.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
            comboBox.Font = font;
        }

        private void SetupTextBox(TextBox textBox)
        {
            textBox.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
            textBox.Font = font;
        }

        private ComboBox CreateComboBox()
        {
            ComboBox comboBox = new ComboBox();
            this.SetupComboBox(comboBox);
            return comboBox;
        }

        /// <summary>
        /// Lays out three rows 30 pixels apart from the top-left of bounds, labels at the left edge
        /// and inputs 70 pixels in; labels sit 3 pixels lower to line up with the inputs' text. For
        /// bounds at (10, 20): method label at (10, 28) and list at (80, 25), the parameter row at
        /// y 55, the value row at y 85.
        /// </summary>
        void IDataSourceEditor.AddControls(Control parent, Rectangle bounds)
        {
            // Must come before any CreateLabel or CreateComboBox call, since both copy this font
            // onto their control.
            font = new Font(Settings.FontUI, 9.0F);

            int y = bounds.Y + 5;
            int x = bounds.X + 70;

            methodLabel = this.CreateLabel();
            methodLabel.Text = "Method:";
            methodLabel.Location = new Point(bounds.X, y + 3);

            methodCombo = this.CreateComboBox();
            methodCombo.Location = new Point(x, y);
            // The method list is shown but disabled; its entries come from the source.
            methodCombo.Enabled = false;
            methodCombo.Width = ComboWidth;

            source.PopulateMethods(methodCombo);

            y += 30;
            parameterLabel = this.CreateLabel();
            parameterLabel.Text = "Parameter:";
            parameterLabel.Location = new Point(bounds.X, y + 3);

            this.parameterCombo = this.CreateComboBox();
            this.parameterCombo.Location = new Point(x, y);
            this.parameterCombo.Width = ComboWidth;

            object methodState;
            MethodInfo methodInfo = source.GetMethodInfo(out methodState);
            ComboBox.ObjectCollection parameters = this.parameterCombo.Items;
            // Each parameter of the reflected method becomes one list entry, displayed by its
            // name.
            foreach (ParameterInfo parameter in methodInfo.GetParameters())
            {
                parameters.Add(new ParameterItem(parameter));
            }

            // Preselect the first parameter so CreateValueControl has one to build an input for;
            // with no parameters nothing is selected and no value input is made.
            if (parameters.Count > 0)
            {
                this.parameterCombo.SelectedIndex = 0;
            }

            y += 30;
            this.valueLabel = this.CreateLabel();
            this.valueLabel.Text = "Value:";
            this.valueLabel.Location = new Point(bounds.X, y + 3);
            this.valueLocation = new Point(x, y);
            this.CreateValueControl();
            Control[] controls = new Control[] { this.methodLabel, methodCombo, parameterLabel, this.parameterCombo, this.valueLabel, valueControl };
            parent.Controls.AddRange(controls);
            // Subscribed only after the initial selection, so setting index 0 above does not run
            // the swap logic before the controls are on the parent.
            this.parameterCombo.SelectedIndexChanged += new EventHandler(this.OnParameterChanged);
        }

        /// <summary>
        /// Asks the source for an input suited to the selected parameter, places it at
        /// valueLocation, gives it the editor's anchor and font when it is a combo box or text box,
        /// then disables it and sets the shared width.
        /// </summary>
        private void CreateValueControl()
        {
            ParameterItem methodParameter = (ParameterItem)this.parameterCombo.SelectedItem;
            // With no selected parameter the field keeps its previous control; OnParameterChanged
            // relies on this to put that same control back.
            if (methodParameter == null)
            {
                return;
            }

            valueControl = source.AddInput(methodParameter.Parameter, true);
            valueControl.Location = this.valueLocation;
            ComboBox comboBox = valueControl as ComboBox;
            if (comboBox != null)
            {
                this.SetupComboBox(comboBox);
            }
            else
            {
                TextBox textBox = valueControl as TextBox;
                if (textBox != null)
                {
                    this.SetupTextBox(textBox);
                }
            }

            valueControl.Enabled = false;
            valueControl.Width = ComboWidth;
        }

        /// <summary>
        /// Replaces the value input for the newly chosen parameter without disturbing the rest of
        /// the panel.
        /// </summary>
        private void OnParameterChanged(object sender, EventArgs e)
        {
            if (valueControl == null)
            {
                return;
            }

            Control parent = valueControl.Parent;
            // Read back from the live control so the replacement lands exactly where the old one
            // is now.
            valueLocation = valueControl.Location;

            // Layout is suspended so the removal and the re-add are handled in one layout pass.
            parent.SuspendLayout();
            // The old control's position in the collection is kept so SetChildIndex restores the
            // same stacking order; if it sat at index 5, the new control goes back to index 5
            // rather than the end.
            int index = parent.Controls.IndexOf(valueControl);
            Control oldControl = valueControl;
            parent.Controls.RemoveAt(index);
            this.CreateValueControl();
            parent.Controls.Add(valueControl);
            parent.Controls.SetChildIndex(valueControl, index);
            parent.ResumeLayout();
            // CreateValueControl may leave the old control in place when nothing is selected; only
            // a control that was actually replaced is disposed.
            if (oldControl != valueControl)
            {
                oldControl.Dispose();
            }
        }

        void IDataSourceEditor.RemoveControls(Control parent)
        {
            Control.ControlCollection controls = parent.Controls;
            controls.Remove(methodLabel);
            controls.Remove(methodCombo);
            controls.Remove(parameterLabel);
            controls.Remove(this.parameterCombo);
            controls.Remove(this.valueLabel);
            controls.Remove(valueControl);
            // valueControl may be null when no parameter was selected, so each control is
            // null-checked before disposal.
            foreach (Control control in new Control[] { methodLabel, methodCombo, parameterLabel, this.parameterCombo, this.valueLabel, valueControl })
            {
                if (control != null)
                {
                    control.Dispose();
                }
            }

            // font is null if AddControls never ran.
            if (font != null)
            {
                font.Dispose();
            }
        }

        void IDataSourceEditor.UpdateControls()
        {
        }

        /// <summary>
        /// Represents an item in the combo box in the Parameter field. Representing the
        /// names of the parameters.
        /// </summary>
        private class ParameterItem
        {
            public ParameterInfo Parameter;
            public ParameterItem(ParameterInfo parameter)
            {
                Parameter = parameter;
            }

            /// <summary>
            /// The combo box shows each entry by its ToString text, so this override is what puts
            /// the parameter name in the list.
            /// </summary>
            public override string ToString()
            {
                return Parameter.Name;
            }
        }
    }
}
