/*
 * Takes a snapshot of a chart's plot margins, font size, legend/data-grid/toolbar visibility and
 * parent form border style when constructed. It can then switch the chart to a compact look and
 * back again. SetVisible applies the compact look: 10-pixel margins and a 7-point font, with the
 * bars hidden only for the Smaller size and a FixedSingle border on a popup form. SetEnabled
 * restores the snapshot. The Apply property returns the size index given to the constructor.
 */
using System.Drawing;
using System.Drawing.Design;
using System.Drawing.Drawing2D;
using DravoTec.WinForms;
using System.Windows.Forms;
using System.Management.Automation;

namespace ValnoVo {
	// ------------------------------------------------------
	//
	// ChartSizeManager
	//
	// ------------------------------------------------------
	
	class ChartSizeManager: CustomizerBase, IToolbarState
	{
		Chart m_chart;
		PredefinedSize m_index;
		int m_left;
		int m_top;
		int m_right;
		int m_bottom;
		float m_fontSize;
		bool m_legendboxVisible;
		bool m_datagridVisible;
		bool m_toolbarVisible;
		FormBorderStyle m_borderStyle;

		// ------------------------------------------------------

		public ChartSizeManager(Chart chart, IToolbarState backup, PredefinedSize index)
			: base(backup)
		{
			// save settings
			m_chart = chart;
			m_index = index;

			Margins margins = m_chart.PlotAreaMargin;
			m_left = margins.Left;
			m_top = margins.Top;
			m_right = margins.Right;
			m_bottom = margins.Bottom;
			m_fontSize = m_chart.Font.Size;
			m_legendboxVisible = m_chart.LegendBox.Visible;
			m_datagridVisible = m_chart.DataGrid.Visible;
			m_toolbarVisible = m_chart.ToolBar.Visible;

			// If the parent is not a Form, m_borderStyle keeps its default value.
			CaptureParentBorderStyle();
		}

		// ------------------------------------------------------

		internal void CaptureParentBorderStyle()
		{
			// are we in a popup?
			Form form = m_chart.Parent as Form;
			if (form != null)
			{
				m_borderStyle = form.FormBorderStyle;
			}
		}

		// ------------------------------------------------------

		public override PredefinedSize Apply
		{
			get
			{
				return m_index;
			}
		}

		// ------------------------------------------------------

        void SetPlotAreaMargins(int

            left, int top, int right, int bottom)
		{
			Margins margins = m_chart.PlotAreaMargin;
			margins.Left = left;
			margins.Top = top;
			margins.Right = right;
			margins.Bottom = bottom;
		}

		// ------------------------------------------------------
		
		void DisableBars()
		{
            m_chart.LegendBox.Visible = false;
            m_chart.DataGrid.Visible = false;
            m_chart.ToolBar.Visible = false;
		}

		// ------------------------------------------------------

        public void SetVisible(bool popup)
		{
			SetPlotAreaMargins(10, 10, 10, 10);
			// The 7-point size is the marker that SetEnabled checks before restoring the saved
			// size.
			m_chart.Font = new Font(m_chart.Font.Name, 7, m_chart.Font.Style);

			// Only the Smaller size hides the bars. Other sizes keep the bars as they are.
			if (m_index == PredefinedSize.Smaller)
				DisableBars();

			if (popup)
			{
				Form form = m_chart.Parent as Form;
				// Borderless forms are left as they are. Any other border becomes FixedSingle.
				if (form != null && form.FormBorderStyle != FormBorderStyle.None)
					form.FormBorderStyle = FormBorderStyle.FixedSingle;
			}
		}

		// ------------------------------------------------------

        public void SetEnabled(bool popup)
		{
			SetPlotAreaMargins(m_left, m_top, m_right, m_bottom);

			// The saved size comes back only while the font is still 7 points, so a size changed
			// in the meantime is kept.
			if (m_chart.Font.Size == 7)
				m_chart.Font = new Font(m_chart.Font.Name, m_fontSize, m_chart.Font.Style);

			m_chart.LegendBox.Visible = m_legendboxVisible;
			m_chart.DataGrid.Visible = m_datagridVisible;
			m_chart.ToolBar.Visible = m_toolbarVisible;

			if (popup)
			{
				Form form = m_chart.Parent as Form;
				// Only a FixedSingle border is reverted, so any other style set since then stays.
				if (form != null && form.FormBorderStyle == FormBorderStyle.FixedSingle)
					form.FormBorderStyle = m_borderStyle;
			}
		}

		// ------------------------------------------------------

		void IToolbarState.Apply()
		{
		}
	}
}
