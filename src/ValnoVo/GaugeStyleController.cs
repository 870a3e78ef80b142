/*
 * Switches a gauge between its original background and font and a display look with a transparent
 * background and a GaugeFont sized by gauge kind. The public SetEnabled, also reached through
 * IToolbarState.SetVisible, applies that look and caches the sized font. IToolbarState.SetEnabled
 * restores the saved color and font and disposes the cache. When Flags contains Selected, the
 * background stays unchanged on apply, and on restore only the background is reset.
 */
using System;
using System.Drawing;
using DravoTec.WinForms.Gauge;

namespace ValnoVo
{
	// ------------------------------------------------------
	//
	// GaugeStyleController
	//
	// ------------------------------------------------------
	
	class GaugeStyleController: IToolbarState
	{
		BaseGauge m_gauge;
		Color m_backColor;
		GaugeFont m_font;
		HitFlags m_flags;
		/// <summary>
		/// This is a cached font owned by this class, reused while the family and size class stay
		/// the same, and disposed when replaced or when the original font is restored.
		/// </summary>
		GaugeFont m_sizedFont;
		GaugeFontSize m_fontSize;

		// ------------------------------------------------------

        public GaugeStyleController(BaseGauge gauge)
		{
			// save settings
			m_gauge = gauge;
			m_backColor = gauge.BackColor;
			m_font = gauge.Font;
		}

		// ------------------------------------------------------

        public void SetEnabled(bool createFont)
		{
            if ((m_flags & HitFlags.Selected) == 0)
			{
				m_gauge.BackColor = GadgetPanel.GetTransparentColor();
			}

			GaugeFontSize gaugeFontSize;

            // Radial gauges get the Larger size class, and all other gauges get Medium.
            if (m_gauge is RadialGauge)
			{
				gaugeFontSize = GaugeFontSize.Larger;
			}
			else
			{
				gaugeFontSize = GaugeFontSize.Medium;
			}

            // The cache is rebuilt when the saved font's family or the needed size class differs
            // from the one it was made with.
            if (m_sizedFont != null && (m_sizedFont.FontFamily.Name != m_font.FontFamily.Name || m_fontSize != gaugeFontSize))
			{
				m_sizedFont.Dispose();
				m_sizedFont = null;
			}
			
            if (m_sizedFont == null)
			{
                m_sizedFont = new GaugeFont(m_font.FontFamily, gaugeFontSize, m_font.Style);
                m_fontSize = gaugeFontSize;
			}
			m_gauge.Font = m_sizedFont;
		}

		// ------------------------------------------------------

        void IToolbarState.SetVisible(bool createFont)
		{
            // The interface's SetVisible applies the display look, while its SetEnabled restores
            // the original.
            SetEnabled(createFont);
		}

		// ------------------------------------------------------

        void IToolbarState.SetEnabled(bool restoreFont)
		{
			m_gauge.BackColor = m_backColor;

            // For a selected gauge, the original font is not restored and the sized font stays
            // assigned and cached.
            if ((m_flags & HitFlags.Selected) != 0)
			{
				return;
			}

			m_gauge.Font = m_font;

            if (m_sizedFont != null)
			{
				// restoring to non-resized state
				m_sizedFont.Dispose();
				m_sizedFont = null;
			}
		}

		// ------------------------------------------------------

		void IToolbarState.Apply()
		{
		}

		// ------------------------------------------------------

        HitFlags IToolbarState.Flags
		{
			get
			{
				return m_flags;
			}
			set
			{
				m_flags = value;
			}
		}
	}
}
