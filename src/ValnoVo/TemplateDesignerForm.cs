/*
 * The chart window of "-Configure -Modal": the chart opens at the designer size (ChartForm.ApplyInfo
 * gives configure mode 800 x 600) with its toolbars and menus, and when the window closes the
 * chart's appearance is written back to the template named by -Template.
 */
using System.ComponentModel;

namespace ValnoVo
{
	internal class TemplateDesignerForm : ChartForm
	{
		private string template;

		/// <summary>
		/// template may be null, then nothing is saved when the window closes.
		/// </summary>
		public TemplateDesignerForm(string template)
		{
			this.template = template;
		}

		protected override void OnClosing(CancelEventArgs e)
		{
			base.OnClosing(e);
			if (e.Cancel || string.IsNullOrEmpty(template))
				return;
			GlobalInfo info = GetGlobalInfo();
			if (info != null && info.m_currBaseInfo != null)
				info.m_currBaseInfo.ExportTemplate(template, null, SerializeFlags.None);
		}
	}
}
