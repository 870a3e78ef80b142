/*
 * Splits a numeric range into a chosen number of equal-width conditional attributes on the preview
 * chart, and colors each one by stepping a blender from a first color to a last color. Init
 * captures the preview chart and must run before LoadState, which reads any existing attributes
 * back into the controls. Changing the interval count or either color rebuilds the blender and
 * then regenerates every attribute. The min and max boxes undo any edit that does not parse as a
 * number.
 */
namespace DravoTec.Designer.Maps
{
    using System;
    using System.ComponentModel;
    using System.Drawing;
    using System.Windows.Forms;
    using DravoTec.Wizard;
    using DravoTec.WinForms;
    using DravoTec.WinForms.Maps;

	[ToolboxItem(false)]
	public partial class MultiSeriesConditionalAttributesPage : System.Windows.Forms.UserControl, IWizardPage
	{
        #region Fields

        /// <summary>
        /// Rebuilt whenever the colors or interval count change; Recondition takes one color per
        /// interval from it, in order.
        /// </summary>
        private ColorBlender colorBlender;
        private Chart m_ch;
        private Wizard m_wizard;
        private Map m_map;
        private PageInfo info;
        /// <summary>
        /// Last text in each range box that parsed as a double, used to restore the box after a bad
        /// edit.
        /// </summary>
        private string min;
        private string max;

        #endregion Fields

        #region Constructors

        public MultiSeriesConditionalAttributesPage()
		{	
            InitializeComponent();
		}

        #endregion Constructors

        #region Methods and Functions

        #region IWizardPage interface implementation

        void IWizardPage.Init(Wizard wizard, PageInfo pageInfo)
		{
			m_wizard = wizard;
			info = pageInfo;

			m_ch = m_wizard.ComponentPreview.Chart;

			m_firstColor.InitInfo(m_ch);
			m_lastColor.InitInfo(m_ch);

			m_map = (Map)m_ch.Extensions.Find(typeof(Map));

			this.info.NextEnabled = PageInfo.Next.Enabled;
			this.info.AcceptEnabled = true;
		}

		bool IWizardPage.LoadState(object currentState, PageInfo pageInfo)
		{
			// Only the first and last attributes are read: the first gives min and first color,
			// the last gives max and last color, and the count becomes the interval count.
			if (m_ch.ConditionalAttributes.Count > 0)
			{
				ConditionalAttributes ca = m_ch.ConditionalAttributes[0];
				this.m_txtMin.Text = ca.Condition.From.ToString();
				this.m_firstColor.LoadColor(ca.Color);

				ca = m_ch.ConditionalAttributes[m_ch.ConditionalAttributes.Count - 1];
				this.m_lastColor.LoadColor(ca.Color);
				this.m_txtMax.Text = ca.Condition.To.ToString();

				// Setting the count can raise ValueChanged, which rebuilds the attributes from the
				// values just loaded.
				m_Intervals.Value = m_ch.ConditionalAttributes.Count;				
			}
			ColorBlender();
			return true;
		}

		IWizardPage IWizardPage.Next(ref object state, PageInfo pageInfo)
		{
			return null;
		}

		bool IWizardPage.ValidateNext()
		{
			return true;
		}

		#endregion

		protected override void OnPaint(PaintEventArgs e)
		{
			using (Brush brush = ShadowedForm.CreateBackgroundBrush(this.ClientRectangle))
			{
				e.Graphics.FillRectangle(brush, e.ClipRectangle);
			}
		}

        /// <summary>
        /// Keeps parseable text and records it in saved; otherwise clears the box and puts back the
        /// last accepted text, leaving it empty if none was recorded.
        /// </summary>
        private void ValidateTextBoxData(ref string saved, TextBox txtMin)
        {
            double dummy;
            if (double.TryParse(txtMin.Text, out dummy))
            {
                saved = txtMin.Text;
            }
            else
            {
                txtMin.Text = "";
                if (!string.IsNullOrEmpty(saved))
                {
                    txtMin.AppendText(saved);
                }
            }
        }

        private void m_txtMax_TextChanged(object sender, EventArgs e)
        {
            TextBox tb = (TextBox) sender;
            // Detached while validating because rewriting Text would raise TextChanged again.
            tb.TextChanged -= this.m_txtMax_TextChanged;
            ValidateTextBoxData(ref this.max, tb);
            tb.TextChanged += this.m_txtMax_TextChanged;
        }

        private void m_txtMin_TextChanged(object sender, EventArgs e)
        {
            TextBox tb = (TextBox)sender;
            tb.TextChanged -= this.m_txtMin_TextChanged;
            ValidateTextBoxData(ref this.min, tb);
            tb.TextChanged += this.m_txtMin_TextChanged;
        }

        private void Recondition()
        {
            m_ch.ConditionalAttributes.Clear();
            // Zero intervals leave the chart with no attributes.
            if (m_Intervals.Value <= 0)
            {
                return;
            }
            m_ch.ConditionalAttributes.SuspendUpdate();
               
            // A box left empty (the validator keeps no earlier number for it) reads as 0.
            double min, max;
            double.TryParse(m_txtMin.Text, out min);
            double.TryParse(m_txtMax.Text, out max);
            
            // Equal widths that end at max: min 0, max 2.5 and 2 intervals give width 1.25 and
            // ranges 0-1.25, 1.25-2.5.
            double blockSize = (double)((decimal)(max - min) / m_Intervals.Value);

            for (int i = 0; (decimal)i < m_Intervals.Value; i++)
            {
                ConditionalAttributes ca = new ConditionalAttributes();
                ca.Condition.From = blockSize * i + min;
                ca.Condition.To = blockSize * (i + 1) + min;
                // Each interval takes the blender's next color, so the blender must be freshly
                // built before this loop.
                ca.Color = colorBlender.NextColor();
                ca.Text = String.Format("{0}-{1}", ca.Condition.From, ca.Condition.To);
                m_ch.ConditionalAttributes.Add(ca);                
            }
            m_ch.ConditionalAttributes.ResumeUpdate();
            m_ch.ConditionalAttributes.Recalculate();            
        }

        private void ColorBlender()
        {
            colorBlender = new ColorBlender(m_firstColor.SelectedColor, m_lastColor.SelectedColor, (int)m_Intervals.Value);
            m_pnlBlender.Invalidate();
        }

        private void m_pnlBlender_Paint(object sender, PaintEventArgs e)
        {
        }

        /// <summary>
        /// Also handles both color pickers' ColorChanged; the blender is rebuilt first so that the
        /// colors restart from the first color.
        /// </summary>
        private void m_Intervals_ValueChanged(object sender, EventArgs e)
        {
            ColorBlender();
            Recondition();
        }

        #endregion Methods and Functions
    }
}
