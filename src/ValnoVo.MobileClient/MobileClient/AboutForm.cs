using System;
using System.Collections.Generic;
using System.Reflection;
using System.Windows.Forms;
using ValnoVo.Data;
using System.IO;
using System.Xml;
using System.Globalization;
using Microsoft.WindowsCE.Forms;

namespace ValnoVo.MobileClient
{
	public class AboutForm : ParametersForm
	{
		private System.ComponentModel.IContainer components;
		private MainMenu mainMenu1;

		public AboutForm()
		{
			InitializeComponent();
			
            // Under en-US the designer title "AboutForm" is kept.
            if (CultureInfo.CurrentUICulture.Name != "en-US")
				Text = Resources.AboutTitle;

            List<Parameter> parameters = new List<Parameter>();
            try
            {
                // Any failure reading or parsing about.xml is swallowed, so the list may keep
                // lines added before the error.
                AddCustomizableText(parameters);
            }
            catch { }
            AddVersionText(parameters);
            // The style must be set before InitializeParameters, which reads ParamStyle to build
            // controls and pick the font; ShowLines from the base default stays on.
            ParamStyle &= ~ParametersStyles.MultiLine;
            ParamStyle |= ParametersStyles.LargeFont;
			InitializeParameters(parameters);
		}
        private void AddVersionText(List<Parameter> parameters)
        {
            ValnoVo.Data.Parameter p = new Parameter();
            p.DisplayName = Resources.ValnoVoClient;
            p.Type = typeof(void);
            parameters.Add(p);
            p = new Parameter();
            p.DisplayName = Assembly.GetExecutingAssembly().GetName().Version.ToString();
            p.Type = typeof(void);
            parameters.Add(p);
            p = new Parameter();
            p.DisplayName = "Copyright © 2006-2010";
            p.Type = typeof(void);
            parameters.Add(p);
            p = new Parameter();
            p.DisplayName = "Contoso Ltd.";
            p.Type = typeof(void);
            parameters.Add(p);
        }

		/// <summary>
		/// Each child node of the root becomes one line from its InnerText, so nested markup is
		/// flattened to text; the stream is closed even if parsing throws.
		/// </summary>
		private void AddCustomizableText(List<Parameter> parameters)
		{
			if (!Settings.FileExists("about.xml"))
				return;
			Stream stream = Settings.FileOpen("about.xml");
			try
			{
			XmlDocument doc = Compatibility.XmlFromStream(stream);
			XmlElement root = Compatibility.XmlRootElement(doc);
			foreach (XmlNode node in root.ChildNodes)
			{
                Parameter p = new Parameter();
                p.DisplayName = node.InnerText;
                p.Type = typeof(void);
                parameters.Add(p);
			}
			}
			finally
			{
				stream.Close();
			}
		}

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

		#region Windows Form Designer generated code

		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.mainMenu1 = new System.Windows.Forms.MainMenu();

			this.Menu = this.mainMenu1;
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.Text = "AboutForm";
            this.AutoScroll = true;
		}
		#endregion
	}
}
