/*
 * The part of OutChartCommand that declares its fields: the chart description and control this
 * command builds, the title and statistical switches, the sections both ChartBinder passes leave
 * out, and the default template (My Documents\DefaultChart.pgt) cached once per process and
 * refreshed when the file watcher reports a change.
 */
using System.Collections.Specialized;
using System.IO;
using DravoTec.WinForms;

namespace ValnoVo.Commands {
	public partial class OutChartCommand {
		/// <summary>
		/// The chart description made in the constructor; it is also the command's BaseInfo (bi).
		/// </summary>
		internal ChartInfo m_chartInfo;
		/// <summary>
		/// The chart control of m_chartInfo, set when SetupDefaultChart creates it.
		/// </summary>
		internal Chart m_chart;
		private object m_titleObj;
		private bool m_doStatisitcal;
		private StringCollection m_ignoreList;

		/// <summary>
		/// The default template exported to XML, shared by every Out-Chart in the process; null
		/// when My Documents holds no DefaultChart.pgt.
		/// </summary>
		private static MemoryStream m_defaultTemplate;
		private static bool m_initalizedTemplate;
		/// <summary>
		/// Set by the watcher when the default template changed; the next chart rereads it.
		/// </summary>
		private static bool s_refreshSettings;
	}
}
