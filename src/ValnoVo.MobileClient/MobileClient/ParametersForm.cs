/*
 * Lays out editable controls for a set of Parameter objects through ParameterUI in a dialog, and
 * applies the edits when the dialog closes with OK. ShowParameters snapshots each CurrentValue
 * into PreviousValue, runs the dialog modally and compares afterwards to report whether anything
 * changed. Subclasses set ParamStyle before calling InitializeParameters themselves. ParamStyle
 * also decides whether OnPaint draws separator lines.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using ValnoVo.Data;
using ValnoVo.Data.Stockholm;
using System.Globalization;

namespace ValnoVo.MobileClient
{
	public class ParametersForm : System.Windows.Forms.Form
    {
        private ParameterUI m_paramUI;
        internal ParametersStyles ParamStyle = ParametersStyles.MultiLine | ParametersStyles.ShowLines;
        private System.ComponentModel.IContainer components;
        private MainMenu mainMenu1;
        private MenuItem m_menuCancel;

		public ParametersForm()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
            if (CultureInfo.CurrentUICulture.Name != "en-US")
            {
                m_menuCancel.Text = Resources.Cancel;
                Text = Resources.ParametersTitle;
            }
		}
		public ParametersForm(IEnumerable<Parameter> parameters)
            : this()
		{
            InitializeParameters(parameters);
		}

        /// <summary>
        /// Returns true only if the dialog closed with OK and some value differs from its snapshot;
        /// e.g. PreviousValue null and CurrentValue "x" counts as modified.
        /// </summary>
        internal static bool ShowParameters(IEnumerable<Parameter> parameters)
        {
            foreach (Parameter p in parameters)
                p.PreviousValue = p.CurrentValue;
            ParametersForm fmParams = new ParametersForm(parameters);
            DialogResult rv = fmParams.ShowDialog();
            // The form is disposed before the result is examined, because Apply already ran in
            // OnClosing.
            fmParams.Dispose();
            // On cancel the PreviousValue snapshots are left set.
            if (rv != DialogResult.OK)
                return false;
            bool bModified = false;
            try
            {
                foreach (Parameter p in parameters)
                {
                    // After the first change is found, comparing stops, but PreviousValue is still
                    // cleared on every parameter.
                    if (!bModified)
                    {
                        object obj = p.PreviousValue;
                        if (obj == null)
                        {
                            if (p.CurrentValue != null)
                                bModified = true;
                        }
                        else if (!obj.Equals(p.CurrentValue))
                            bModified = true;
                    }
                    p.PreviousValue = null;
                }
            }
            catch
            {
                // An exception while comparing is treated as a modification.
                bModified = true;
            }
            return bModified;
        }

        /// <summary>
        /// Builds the controls with the current ParamStyle, then applies the large or medium device
        /// font to the whole form.
        /// </summary>
        protected void InitializeParameters(IEnumerable<Parameter> parameters)
        {
            m_paramUI = new ParameterUI();
            m_paramUI.CreateControls(parameters, this, null, 4, 0, ParamStyle);

            Font font = ((ParamStyle & ParametersStyles.LargeFont) != 0)
                ? DeviceSettings.Font : DeviceSettings.FontMedium;
            DeviceSettings.CustomizeForm(this, font);
        }

        /// <summary>
        /// Edits are applied only on OK; when Apply reports a change, Gadget.DirtyList is set.
        /// </summary>
        protected override void OnClosing(CancelEventArgs e)
        {
            if (DialogResult == DialogResult.OK)
            {
                if (m_paramUI.Apply())
                    Gadget.DirtyList = true;
            }
        }

        private void OnCancel(object sender, EventArgs e)
        {
            DialogResult = DialogResult.Cancel;
            Close();
        }

        /// <summary>
        /// Draws a two-pixel separator, top colour then bottom colour, under each row, starting at
        /// LineHeight+2 and stepping by LineHeight; e.g. LineHeight 20 and 3 rows gives lines at y
        /// 22/23, 42/43 and 62/63.
        /// </summary>
        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            Graphics g = e.Graphics;

            if ((ParamStyle & ParametersStyles.ShowLines) != 0)
            {
                DeviceSettingsBase settings = DeviceSettings.Instance;

                Pen penTop = new Pen(settings.LineTop);
                Pen penBottom = new Pen(settings.LineBottom);

                int width = ClientSize.Width;
                int count = m_paramUI.Count;
                int dy = m_paramUI.LineHeight;
                int y = dy + 2;

                for (int i = 0; i < count; i++)
                {
                    g.DrawLine(penTop, 0, y, width, y);
                    g.DrawLine(penBottom, 0, y + 1, width, y + 1);

                    y += dy;
                }
                penTop.Dispose();
                penBottom.Dispose();
            }
        }
        #region Windows Form Designer generated code
	
		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            this.mainMenu1 = new System.Windows.Forms.MainMenu();
            this.m_menuCancel = new System.Windows.Forms.MenuItem();
            this.SuspendLayout();
            // 
            // mainMenu1
            // 
            this.mainMenu1.MenuItems.Add(this.m_menuCancel);
            // 
            // m_menuCancel
            // 
            this.m_menuCancel.Text = "Cancel";
            this.m_menuCancel.Click += new System.EventHandler(this.OnCancel);
            // 
            // ParametersForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.AutoScroll = true;
            this.ClientSize = new System.Drawing.Size(240, 268);
            this.Font = new System.Drawing.Font("Tahoma", 12F, System.Drawing.FontStyle.Regular);
            this.Menu = this.mainMenu1;
            this.Name = "ParametersForm";
            this.Text = "Parameters";
            this.ResumeLayout(false);

		}
		#endregion
	}
}
