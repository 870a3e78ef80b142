namespace DravoTec.WinForms.Internal
{
	using System.Drawing;
	using System.Windows.Forms;

	public sealed partial class PaintXP
	{
		/// <summary>
		/// Builds the brushes, pens and colors of the highlight frames from the current system
		/// colors, and fills the shared menu CommandPaint. Painting calls it lazily the first time
		/// a highlighted, checked or menu item is drawn; force rebuilds everything, for example
		/// after the system colors or the menu style changed.
		/// </summary>
		public void SyncSystem(bool force, CommandStyles style)
		{
			if (m_synced && !force && m_brushMenu != null && s_paintMenuCommand.brushBack != null)
				return;

			DeleteBrushes();

			// Hover, pressed and checked fills are the highlight color blended toward white by
			// different amounts; the frame is drawn in the plain highlight color.
			Color highlight = GetColor(SystemColors.Highlight);
			m_colorBorder = highlight;
			m_brushBack = SolidBrush(highlight, 64);
			m_brushMenu = SolidBrush(highlight, 128);
			m_brushMenuBar = SolidBrush(highlight, 32);
			m_penSel = new Pen(m_colorBorder);

			m_colorSelectedBegin = ProfessionalColors.ButtonSelectedGradientBegin;
			m_colorSelectedMiddle = ProfessionalColors.ButtonSelectedGradientMiddle;
			m_colorSelectedEnd = ProfessionalColors.ButtonSelectedGradientEnd;
			m_colorPushedBegin = ProfessionalColors.ButtonPressedGradientBegin;
			m_colorPushedMiddle = ProfessionalColors.ButtonPressedGradientMiddle;
			m_colorPushedEnd = ProfessionalColors.ButtonPressedGradientEnd;
			m_colorMenuBarBegin = ProfessionalColors.ImageMarginGradientBegin;
			m_colorMenuBarMiddle = ProfessionalColors.ImageMarginGradientMiddle;
			m_colorMenuBarEnd = ProfessionalColors.ImageMarginGradientEnd;
			m_colorChecked = ProfessionalColors.ButtonCheckedHighlight;

			// The menu reserves room for its own check mark, which OnMeasureItem takes back.
			s_wArrow = SystemInformation.MenuCheckSize.Width;

			if (m_fontText == null && CommandUi != null)
				m_fontText = CommandUi.MenuFont;

			s_paintMenuCommand.Dispose();
			s_paintMenuCommand.painterBack = null;
			s_paintMenuCommand.brushBack = new SolidBrush(SystemColors.Menu);
			s_paintMenuCommand.brushText = SystemBrushes.MenuText;
			s_paintMenuCommand.brushTextDisabled = new SolidBrush(SystemColors.GrayText);
			s_paintMenuCommand.fontText = m_fontText != null ? m_fontText : SystemInformation.MenuFont;
			s_paintMenuCommand.xGapText = ListGapText;
			s_paintMenuCommand.cmdStyle = style;
			s_paintMenuCommand.imageGap = -1;

			m_synced = true;
		}
	}
}
