using System;
using System.Drawing;
using System.Windows.Forms;

namespace DravoTec.WinForms
{
#if CFXDESIGN
	using DravoTec.WinForms.Design.Internal;
#else
    using DravoTec.WinForms.Internal;
#endif
	/// <summary>
	/// Represents the printing capabilities of a <b>Chart</b> control.
	/// </summary>
	public class Printer : IPersistable, IRequiresAmbient, IDisposable {
        /// <summary>
        /// Initializes a new instance of <see cref="Printer"/> with the specified Chart.
        /// </summary>
        internal Printer(Chart chart) : this() {
            m_chart = chart;
            m_ambient = chart;
        }

        void IDisposable.Dispose() {
            if( m_document != null )
                m_document.Dispose();
        }

        void IRequiresAmbient.SetAmbient(IAmbient ambient) {
			m_ambient = ambient;
			m_chart = (Chart)ambient;
		}

        void IPersistable.Serialize(bool isWriting, IPersistBase persist) {
			persist.Serialize("ForceColors", ref m_bForceColors, false);
			persist.Serialize("UsePrinterResolution", ref m_bUsePrinterResolution, false);
			persist.Serialize("Compress", ref m_bCompress, false);
			m_orientation = (PageOrientation)persist.Serialize("Orientation", m_orientation, PageOrientation.Default);
			m_margins = (PrintMargins)persist.Serialize("Margins", m_margins, "PrintMargins", ObjFlags.NoBrowse);
			persist.Serialize("DrawBackground", ref m_bDrawBackground, false);
		}

        private Chart m_chart;
        private IAmbient m_ambient;

        private bool m_bForceColors;
        private bool m_bUsePrinterResolution;
        private bool m_bCompress;
        private bool m_bDrawBackground;
        private PageOrientation m_orientation;
        private PrintMargins m_margins;
        private LayoutFlag m_layoutFlag, m_repaintFlag;
        private ChartStyles m_oldExtraStyle;
        private int[] m_iOldScrollPos;
        private int m_nFromPage;
        private int m_nToPage;
        private System.Drawing.Printing.PrintDocument m_document;
        private int m_nCurrentPage;
        private bool m_bFirstPrint;
        private bool m_bPrintOnlySelection;

        /// <summary>
        /// Initializes a new instance of <see cref="Printer"/>.
        /// </summary>
        public Printer() {
            m_margins = new PrintMargins(50, 50, 50, 50);
        }

        private void DocumentAccess() {
			if(m_document != null)
				return;
			m_document = new System.Drawing.Printing.PrintDocument();
			if(!m_chart.ShouldSerializeTitles() || m_chart.Titles[0] == null)
                m_document.DocumentName = m_ambient.GetStringFromTable("Chart");
			else
                m_document.DocumentName = m_chart.Titles[0].Text;
			if(m_orientation != (int)PageOrientation.Default)
                m_document.DefaultPageSettings.Landscape = m_orientation == PageOrientation.Landscape;
			if(m_margins != null)
                m_document.DefaultPageSettings.Margins = m_margins;
			m_document.BeginPrint += new System.Drawing.Printing.PrintEventHandler(PrintStarted);
			m_document.EndPrint += new System.Drawing.Printing.PrintEventHandler(PrintEnded);
			m_document.PrintPage += new System.Drawing.Printing.PrintPageEventHandler(PrintPage);
			m_bPrintOnlySelection = false;
		}

		/// <summary>
		/// <b>PUBLIC</b> - Gets or sets the System.Drawing.Printing.PrintDocument the control will print to.
		/// </summary>
		/// <exclude/>
		public System.Drawing.Printing.PrintDocument Document {
			get {
				if(m_document == null)
					DocumentAccess();
				return m_document;
			}
			set {
				if(m_document != null)
					m_document.Dispose();
				m_document = value;
			}
		}

		/// <summary>
		/// Simple printing.
		/// </summary>
		public void Print() {
			Print(0, 0);
		}

		/// <summary>
		/// <b>PUBLIC</b> - Sends output to the printer.
		/// </summary>
		/// <param name="fromPage">First page to print; -1 together with a <paramref name="toPage"/> of -1 prints only the current view.</param>
		/// <param name="toPage">Last page to print; -1 together with a <paramref name="fromPage"/> of -1 prints only the current view.</param>
		/// <exclude/>
		public void Print(int fromPage, int toPage) {
			DocumentAccess();
			if(fromPage == -1 && toPage == -1) {
				m_bPrintOnlySelection = true;
			}
			else {
				if(fromPage >= 0)
					m_document.PrinterSettings.FromPage = fromPage;
				if(toPage >= 0)
					m_document.PrinterSettings.ToPage = toPage;
			}
			m_document.Print();
			m_document.Dispose();
			m_document = null;
		}

		/// <summary>
		/// Simple visual printing.
		/// </summary>
		public DialogResult PrintDialog() {
			return PrintDialog(false);
		}

		/// <summary>
		/// <b>PUBLIC</b> - Displays the PrintDialog box to display visual print options.
		/// </summary>
		public DialogResult PrintDialog(bool fromTo) {
			DocumentAccess();
			System.Windows.Forms.PrintDialog printDlg = new System.Windows.Forms.PrintDialog();
			printDlg.Document = m_document;
			printDlg.AllowSomePages = fromTo;
			printDlg.AllowSelection = true;
			DialogResult result = printDlg.ShowDialog();
			if(result == DialogResult.OK) {
				m_document = printDlg.Document;
				m_bPrintOnlySelection = printDlg.PrinterSettings.PrintRange == System.Drawing.Printing.PrintRange.Selection;
				m_document.Print();
			}
			printDlg.Dispose();
			m_document.Dispose();
			m_document = null;
			return result;
		}

		/// <summary>
		/// <b>PUBLIC</b> - Displays the Print Preview window.
		/// </summary>
		public DialogResult PrintPreview() {
			DocumentAccess();
			DialogResult result;
			System.Windows.Forms.PrintPreviewDialog preview = new System.Windows.Forms.PrintPreviewDialog();
			preview.Document = m_document;
			result = preview.ShowDialog();
			preview.Dispose();
			m_document.Dispose();
			m_document = null;
			return result;
		}

		/// <summary>
		/// <b>PUBLIC</b> - Displays the Page Setup dialog to set the margins and the orientation.
		/// </summary>
		public DialogResult PageSetup() {
			DialogResult result = DialogResult.Cancel;
			System.Windows.Forms.PageSetupDialog pageSetupDlg = new System.Windows.Forms.PageSetupDialog();
			System.Drawing.Printing.PageSettings settings = new System.Drawing.Printing.PageSettings();
			if(m_margins != null)
				settings.Margins = m_margins;
			if(m_orientation != (int)PageOrientation.Default)
				settings.Landscape = m_orientation == PageOrientation.Landscape;
			pageSetupDlg.PageSettings = settings;
			pageSetupDlg.AllowPaper = false;
			pageSetupDlg.AllowPrinter = false;
			result = pageSetupDlg.ShowDialog();
			if(result == DialogResult.OK) {
				m_margins = new PrintMargins(settings.Margins);
				m_orientation = settings.Landscape ? PageOrientation.Landscape : PageOrientation.Portrait;
			}
			pageSetupDlg.Dispose();
			return result;
		}

		private void PrintStarted(object sender, System.Drawing.Printing.PrintEventArgs e) {
			m_chart.BeginUpdate();
			m_chart.Frame.IgnoreLayout--;
			if(!m_bPrintOnlySelection) {
				m_nFromPage = m_document.PrinterSettings.FromPage;
				m_nToPage = m_document.PrinterSettings.ToPage;
				if(m_nFromPage <= 0)
					m_nFromPage = 1;
			}
			else {
				m_nFromPage = 1;
				m_nToPage = 1;
			}
			m_oldExtraStyle = m_chart.ExtraStyle;
			Axis[] iaxis = m_chart.GetAllAxes(true);
			m_iOldScrollPos = new int[iaxis.Length];
			int count = 0;
			foreach(Axis axis in iaxis) {
				if(axis != null)
					m_iOldScrollPos[count++] = axis.ScrollPosition;
			}
			if(m_bCompress)
				m_chart.ExtraStyle &= ~ChartStyles.BackgroundDefault;
			if(!m_document.PrinterSettings.SupportsColor && !m_bForceColors)
				m_chart.ExtraStyle |= ChartStyles.Monochrome;
			ScaleInfoBase info = m_ambient.ScaleInfo;
			if(m_bUsePrinterResolution) {
				info.m_nLogX = (short)m_document.DefaultPageSettings.PrinterResolution.X;
				info.m_nLogY = (short)m_document.DefaultPageSettings.PrinterResolution.Y;
			}
			else {
				info.m_nLogX = info.m_nLogY = 0;
			}
			m_bFirstPrint = true;
		}

		private void PrintEnded(object sender, System.Drawing.Printing.PrintEventArgs e) {
			ScaleInfoBase info = m_ambient.ScaleInfo;
			info.m_nLogX = info.m_nLogY = 0;
			m_chart.ExtraStyle = m_oldExtraStyle;
			Axis[] iaxis = m_chart.GetAllAxes(true);
			int count = 0;
			foreach(Axis axis in iaxis) {
				if(axis != null)
					axis.ScrollPosition = m_iOldScrollPos[count++];
			}
			m_chart.Frame.EndPaint(null, m_repaintFlag);
			m_chart.Frame.IgnoreLayout++;
			m_chart.CancelUpdate();
		}

		private void PrintPage(object sender, System.Drawing.Printing.PrintPageEventArgs e) {
			Rectangle r;

			r = e.MarginBounds;

			ScaleInfoBase info = m_ambient.ScaleInfo;

			if(m_bUsePrinterResolution) {
				e.Graphics.PageUnit = GraphicsUnit.Pixel;

				Rectangle rect = r;

				r.X = ChartUtils.MulDiv(rect.X, info.m_nLogX, 100);
				r.Width = ChartUtils.MulDiv(rect.Width, info.m_nLogX, 100);
				r.Y = ChartUtils.MulDiv(rect.Y, info.m_nLogY, 100);
				r.Height = ChartUtils.MulDiv(rect.Height, info.m_nLogY, 100);
			}

			IGraphicsEx gr;
			PaintBar paintbar;

			gr = new GraphicsEx(e.Graphics);

			paintbar = PaintBar.Frame | PaintBar.Content;
			if(m_bDrawBackground)
				paintbar |= PaintBar.Background | PaintBar.Border;

			if(m_bFirstPrint) {
				m_bFirstPrint = false;
				m_chart.InvalidateChart(RepaintFlags.AllContent | RepaintFlags.RestoreHotSpot);

				// print incremental layout
				m_chart.RecalculatePendingLayout(gr);
				m_chart.Frame.BeginPaint(gr, ref r, paintbar, out m_layoutFlag, out m_repaintFlag);

				// update total number of pages for this document
				int iPageCount;

				if(info.m_nNumMark == 0)
					iPageCount = 0;
				else
					iPageCount = (m_chart.AxisX.ScrollSize + info.m_nNumMark - 1) / info.m_nNumMark + 1;

				if(m_nToPage <= 0 || m_nToPage > iPageCount)
					m_nToPage = iPageCount;

				if(m_nFromPage > m_nToPage)
					m_nFromPage = m_nToPage;

				m_nCurrentPage = m_nFromPage;
			}

			if(!m_bPrintOnlySelection)
				m_chart.AxisX.ScrollPosition = (int)((m_nCurrentPage - 1) * info.m_nNumMark / Math.Abs(m_chart.AxisX.MinorStep));

			// paint chart
			m_chart.Frame.DoPaint(gr, ref r, paintbar, m_layoutFlag);

			m_nCurrentPage++;
			e.HasMorePages = m_nCurrentPage <= m_nToPage;
		}

		/// <summary>
		/// Specifies whether the chart keeps its colors (<b>True</b>) when the printer does not
		/// support color, instead of switching to a monochrome color scheme.
		/// </summary>
		public bool ForceColors {
			get {
				return m_bForceColors;
			}
			set {
				m_bForceColors = value;
			}
		}

		/// <summary>
		/// <b>PUBLIC</b> - Determines if the printed output should be compressed when the document 
		/// exceeds printable page area.
		/// </summary>
		public bool Compress {
			get {
				return m_bCompress;
			}
			set {
				m_bCompress = value;
			}
		}

		/// <summary>
		/// <b>PUBLIC</b> - If true, the output will be printed using the printer's native resolution.
		/// Otherwise, the output will be printed using the aspect ratio of the <b>Chart</b> control.
		/// </summary>
		public bool UsePrinterResolution {
			get {
				return m_bUsePrinterResolution;
			}
			set {
				m_bUsePrinterResolution = value;
			}
		}

		/// <summary>
		/// <b>PUBLIC</b> - Gets or sets the orientation for the print output.
		/// Values can be PageOrientation.Portrait or PageOrientation.Landscape.
		/// </summary>
		/// <exclude/>
		public PageOrientation Orientation {
			get {
				return m_orientation;
			}
			set {
				m_orientation = value;
			}
		}

		/// <summary>
		/// Gets or sets the printed margins on a page, in hundredths of an inch.
		/// </summary>
		public System.Drawing.Printing.Margins Margins {
			get {
				return m_margins;
			}
			set {
				m_margins = new PrintMargins(value);
			}
		}

		/// <summary>
		/// Specifies whether the chart background has to be drawn.
		/// </summary>
		public bool DrawBackground {
			get {
				return m_bDrawBackground;
			}
			set {
				m_bDrawBackground = value;
			}
		}

		/// <summary>
		/// Specifies the 1-based index of the current page been printed.
		/// </summary>
		public int CurrentPage {
			get {
				return m_nCurrentPage;
			}
		}
	}
}
