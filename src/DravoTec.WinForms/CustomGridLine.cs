/*
 * Draws a constant-value line across a chart axis with an optional text label, and persists its
 * settings. The label's placement, visibility and color are driven by a flags field. Draw asks the
 * painter to draw the line at the value. It then measures the label and places it in a band along
 * the line, either inside the chart rectangle or in a margin beside the plot. During hit detection
 * it fills the label's box instead of drawing text. Property setters update state and request a
 * repaint, a wider one for changes that can move text into margins.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Text;
using DravoTec.WinForms.Internal;
using DravoTec.WinForms.Internal.Highlight;

namespace DravoTec.WinForms
{
	[TypeConverter(typeof(InstanceDescriptorConverter))]
	public class CustomGridLine : Line, IRequiresAmbient, IRequiresIndex, ICollectionBinding, IPersistable, IUIObject
		, IDisposable, IHighlightObject
		, ILegendBoxItem
	{
		/// <summary>
		/// Collection supplied through ICollectionBinding; the Text setter hands it this line's
		/// index and the text being replaced.
		/// </summary>
		private ConditionalAttributesCollection2 m_document;
		private double m_value;
		/// <summary>
		/// Bit flags for hiding the line or text, outside-margin text, line-colored text, value
		/// display and back-only drawing; ShowText, ShowLine and OutsideText read and write bits of
		/// it.
		/// </summary>
		private CustomGridLineStyles m_extraStyle;
		private string m_strText;
		/// <summary>
		/// Ambient-backed wrappers: TextColor and Font resolve through Ambient, and
		/// ShouldSerializeFont and ShouldSerializeTextColor report whether a value was set
		/// explicitly.
		/// </summary>
		private AmbientColor m_textColor;
		private AmbientFont m_textFont;
		private Link m_link;
		/// <summary>
		/// Label alignment; a horizontal Near or Far also chooses which margin holds the label when
		/// OutsideText is on.
		/// </summary>
		private StringAlignment m_horzAlign, m_vertAlign;
		/// <summary>
		/// Position in the owning collection, used in the branch name and when the Text setter
		/// notifies the collection.
		/// </summary>
		private int m_index;
		private Axis m_axis;
		private ConditionalHighlightAttributes attrs;


		public
		CustomGridLine() : base(ElementColor.ST) 
		{ 
			m_strText = String.Empty; 
			m_textColor = new AmbientColor(ElementColor.M);
			m_textFont = new AmbientFont();
			this.attrs = new ConditionalHighlightAttributes();
		}

		/// <summary>
		/// Chains to the default constructor so the color, font and highlight objects exist before
		/// value and text are set.
		/// </summary>
		public CustomGridLine(double value, string text) : this()
		{
			m_value = value;
			m_strText = text;
		}

		#region IDisposable

		#region IDisposable Members

		void IDisposable.Dispose()
		{
			m_textFont.Dispose();
		}

		#endregion

		#endregion

		#region IRequiresAmbient implementation

		/// <summary>
		/// Sets the base ambient first, then rebinds an existing link to this line, casting the
		/// ambient to ILinkHost.
		/// </summary>
		void IRequiresAmbient.SetAmbient(IAmbient ambient)
		{
			SetAmbient(ambient);
			if (m_link != null)
				m_link.Init(this, (ILinkHost) ambient);
		}

		#endregion

		#region ICollectionBinding implementation

		void ICollectionBinding.SetLabelsItemsCollection(ConditionalAttributesCollection2 dm)
		{
			m_document = dm;
		}

		#endregion

		#region IRequiresIndex implementation

		void IRequiresIndex.SetIndex(int index)
		{
			m_index = index;
		}

		#endregion

		#region IPersistable members and custom serializers

		/// <summary>
		/// One method both loads and saves; each section runs only when its FileContents bit is
		/// set, so a fonts-only pass touches nothing else.
		/// </summary>
		void IPersistable.Serialize(bool bLoading, IPersistBase p)
		{
			FileContents fc = (FileContents)p.FileContents;
			if ((fc & FileContents.Scale) != 0)
			{
				p.Serialize("Value", ref m_value, 0.0);
			}
			if ((fc & FileContents.Text) != 0)
			{
				p.Serialize("Text", ref m_strText);
			}
			if ((fc & FileContents.General) != 0)
			{
				m_extraStyle = (CustomGridLineStyles) p.Serialize("Flags", m_extraStyle, CustomGridLineStyles.None);

				// When downgrading, HideText, HideLine and OutsideText are also exchanged as
				// separate named style entries, and the combined result replaces the flags.
				if ((p.Flags & PersFlags.Downgrade) != 0)
				{
					uint dexStyle = (uint) m_extraStyle;
					dexStyle = ChartUtils.SerializeStyleFlag(p, "ShowText", dexStyle, (uint) CustomGridLineStyles.HideText, true, false);
					dexStyle = ChartUtils.SerializeStyleFlag(p, "ShowLine", dexStyle, (uint) CustomGridLineStyles.HideLine, true, false);
					dexStyle = ChartUtils.SerializeStyleFlag(p, "OutsideText", dexStyle, (uint) CustomGridLineStyles.OutsideText, false, true);
					m_extraStyle = (CustomGridLineStyles) dexStyle;
				}

				m_horzAlign = (StringAlignment) p.Serialize("Alignment", m_horzAlign, StringAlignment.Near);
				m_vertAlign = (StringAlignment) p.Serialize("LineAlignment", m_vertAlign, StringAlignment.Near);

				// Receives the current link, which may be null.
				m_link = Link.Load(p, m_link);

				this.attrs = (ConditionalHighlightAttributes) p.Serialize("Highlight", this.attrs, "ConditionalHighlightAttributes", ObjFlags.None);
			}
			if ((fc & FileContents.Fonts) != 0)
			{
				m_textFont.Serialize("Font", p);
			}
			if ((fc & FileContents.ColorsAndStyles) != 0)
			{
				m_textColor.Serialize("TextColor", p);
				base.Serialize(p);
			}
		}

		#endregion

		#region Constants

		/// <summary>
		/// Text angle used for labels on horizontal axes; vertical axes use 0.
		/// </summary>
		const int c_fontScaling = 900;

		#endregion

		#region Draw custom grid line

		/// <summary>
		/// Without ShowValue the plain text is returned. With it and an axis, the axis-formatted
		/// value is appended, joined by "=" when text exists: "Limit" and 5 give "Limit=" plus the
		/// formatted 5. With a null axis only the text comes back.
		/// </summary>
		internal string FormatLabel(Axis axis)
		{
			if ((m_extraStyle & CustomGridLineStyles.ShowValue) == 0)
				return m_strText;

			StringBuilder sb = new StringBuilder(m_strText);
			if (axis != null)
			{
				if (sb.Length > 0)
					sb.Append("=");
				sb.Append(axis.GetValueFormat().FormatNumber(m_value));
			}
			return sb.ToString();
		}

		internal void Draw(SeriesPainter gs, Axis axis, bool bBack)
		{
			IGraphicsEx gx = gs.m_gx;
			// Hide suppresses both the line and its label.
			if ((m_extraStyle & CustomGridLineStyles.Hide) != 0)
				return;

			ScaleInfoBase si = gs.m_scaleInfo;
			gx.CurrentObject = this;

			bool bHorizontal = axis.IsHorizontal(si);
			HighlightState hstate = HighlightState.Normal;

			if(gs.IsHighlightActive)
				hstate = gs.m_highlightManager.GetState(HighlightType.CustomGridLine, this);

			// The front pass draws unless BackOnly is set; the back pass draws when BackOnly or 3D
			// is on. v stays -1 when nothing is drawn, which also suppresses the label.
			int v = -1;
			if ((!bBack && (m_extraStyle & CustomGridLineStyles.BackOnly) == 0) ||
				(bBack && ((m_extraStyle & CustomGridLineStyles.BackOnly) != 0 || gs.IsFlag(AttributesFlags.Show3D))))
				v = gs.DrawAxisLine(bBack, m_value, axis, bHorizontal, this, (m_extraStyle & CustomGridLineStyles.HideLine) == 0, hstate);

			bool bDrawText = false;
			// Labels are not drawn in a rotated view.
			if (!gs.m_rotatedView)
			{
				if ( 
					(m_extraStyle & CustomGridLineStyles.HideText) == 0 &&
					v != -1
					)
				{
					bDrawText = true;
				}
			}

			if (bDrawText)
			{
				Font font = this.Font;
				int nTextAngle = bHorizontal ? c_fontScaling : 0;
				Color col;
				// Precedence is black in monochrome, then the line color under ColorText,
				// otherwise TextColor; highlight resolution applies last.
				if (gs.IsStyle(ChartStyles.Monochrome))
					col = Color.Black;
				else if ((m_extraStyle & CustomGridLineStyles.ColorText) != 0)
					col = this.Color;
				else
					col = this.TextColor;

				if (gs.IsHighlightActive)
					col = gs.ResolveHighlightColor(col, hstate);

				StringAlignment ha = this.m_horzAlign;
				Rectangle rc;
				// Moves the label into a margin and flips its alignment toward the plot. Near uses
				// margins[3] for horizontal axes and margins[0] otherwise. Far uses margins[1] or
				// margins[2]. Centered labels ignore OutsideText, and GetRepaintFlags makes the
				// same choice.
				if ((m_extraStyle & CustomGridLineStyles.OutsideText) != 0 && m_horzAlign != StringAlignment.Center)
				{
					Rectangle[] margins = si.GetMarginsArray();
					if (m_horzAlign == StringAlignment.Near)
					{
						ha = StringAlignment.Far;
						if (bHorizontal)
							rc = margins[3];
						else
							rc = margins[0];
					}
					else
					{
						ha = StringAlignment.Near;
						if (bHorizontal)
							rc = margins[1];
						else
							rc = margins[2];
					}
				}
				else
				{
					// Keeps the entire chart as its limits.
					rc = (Rectangle) si.m_rcChart;
				}
				DrawText string_format = new DrawText(col, ha, m_vertAlign, DrawTextStyles.SingleLine, nTextAngle, true);
				string text = FormatLabel(axis);
				Size textSize = gx.MeasureString(text, font).ToSize();
				// The box becomes a band twice the text height, starting one height before v, then
				// is trimmed by 2 logical units on each side; height 12 and v 100 give 88 to 112.
				int marginPixels = si.LogicalToPhysical(2);
				if (bHorizontal)
				{
					rc.X = v - textSize.Height;
					rc.Width = textSize.Height * 2;
					rc.Inflate(0, -marginPixels);
				}
				else
				{
					rc.Y = v - textSize.Height;
					rc.Height = textSize.Height * 2;
					rc.Inflate(-marginPixels, 0);
				}
				// In detection mode the aligned text box is filled instead of drawing text. For
				// horizontal axes the size is transposed and the alignment arguments swap to match
				// the rotated text.
				if (gs.m_bDetecting)
				{
					if (bHorizontal)
						ChartUtils.Transpose(ref textSize);
					gx.FillRectangle(gs.m_brushFill, ChartUtils.AlignRectangle(ref rc, ref textSize, bHorizontal ? m_vertAlign : ha, bHorizontal ? ha : m_vertAlign, bHorizontal, false));
				}
				else
				{
					if (bHorizontal)
						ChartUtils.Transpose(ref rc);
					string_format.DrawString(gx, font, text, ref rc);
				}
				string_format.Dispose();
			}
			// Cleared on every path, including the early exit for hidden text.
			gx.CurrentObject = null;
		}

		/// <summary>
		/// Repaints all four margins plus the plot, because text and style changes may move a label
		/// into any margin.
		/// </summary>
		void RepaintAll()
		{
			if (Ambient != null)
				Ambient.Repaint(RepaintFlags.LeftMargin | RepaintFlags.TopMargin | RepaintFlags.RightMargin | RepaintFlags.BottomMargin | RepaintFlags.Plot);
		}

		/// <summary>
		/// Returns the single margin holding an outside label, or 0 when text is hidden, not
		/// outside, or centered.
		/// </summary>
		internal RepaintFlags GetRepaintFlags(ScaleInfoBase si, Axis axis)
		{
			RepaintFlags rf = 0;

			if ((m_extraStyle & CustomGridLineStyles.OutsideText) != 0 &&
				this.m_horzAlign != StringAlignment.Center &&
				(m_extraStyle & CustomGridLineStyles.HideText) == 0)
			{
				bool bHorizontal = axis.IsHorizontal(si);
				if (this.m_horzAlign == StringAlignment.Near)
				{
					if (bHorizontal)
						rf = RepaintFlags.BottomMargin;
					else
						rf = RepaintFlags.LeftMargin;
				}
				else
				{
					if (bHorizontal)
						rf = RepaintFlags.TopMargin;
					else
						rf = RepaintFlags.RightMargin;
				}
			}
			return rf;
		}

		#endregion

		#region IHitTest implementation

		HitType IHitTestElement.HitType
		{
			get
			{
				return HitType.CustomGridLine; 
			}
		}

		object IHitTestElement.ContextData
		{
			get
			{
				return null;
			}
		}

		#endregion

		#region IUIObject implementation

		int IUIObject.GetCommandMenu()
		{
			// Refreshes the ShowText check mark before returning the menu identifier.
			Ambient.GetCommand(CommandId.ShowText).Checked = ShowText;
			return 39;
		}

		void IUIObject.OnCommandEvent(object sender, CommandsEventArgs e, ref bool handled)
		{
			// Runs once: the inner break only leaves the switch. Unhandled commands set bContinue
			// so other handlers can take them.
			for (;;)
			{
				switch ((CommandId) e.nID)
				{
					case CommandId.Font:
						Font = ChartUtils.HandleFontCommand(Font, ref handled);
						break;
					case CommandId.ShowText:
						ShowText = !ShowText;
						break;
					case CommandId.TextColor:
						// The palette color replaces the RGB while the current alpha is kept; the
						// Color case does the same.
						Color c1 = TextColor;
						TextColor = Color.FromArgb(c1.A, Ambient.GetPaletteColor(e.nID2));
						break;
					case CommandId.Color:
						Color c2 = Color;
						Color = Color.FromArgb(c2.A, Ambient.GetPaletteColor(e.nID2));
						break;
					default:
						e.bContinue = true;
						break;
				}
				break;
			}
		}

		string IUIObject.GetString(UIString idx)
		{
			switch (idx)
			{
				case UIString.Default:
					return FormatLabel(null);
				case UIString.BranchName:
					// Branch name is "G,index,axis branch", built with invariant culture, or null
					// without an axis.
					if (m_axis != null)
						return String.Format(System.Globalization.CultureInfo.InvariantCulture, "{0},{1},{2}", 'G', this.m_index, ((IUIObject) m_axis).GetString(UIString.BranchName));
					else
						return null;
			}
			return null;
		}

		object IUIObject.GetValue(UIValue idx)
		{
			switch (idx)
			{
				case UIValue.Instance:
					// Instance yields the line color.
					return this.Color;
				case UIValue.Link:
					return m_link;
				case UIValue.TextColor:
					return this.TextColor;
			}
			return null;
		}

		bool IUIObject.MouseTrack(int command, int action)
		{
			return false;
		}

		#endregion

		#region IHighlight

		bool IHighlightObject.IsHighlight (Chart parent, Object hdata, HighlightEventArgs e)
		{
			// Always accepts the highlight and supplies a resolver bound to this line.
			e.Resolver = new CustomGridLineResolver (parent, this);
			return true;
		}

		#endregion

		#region Object overrides

		public override string ToString()
		{
			if (!String.IsNullOrEmpty(m_strText))
				return m_strText;
			// Falls back to "Constant" plus the value in the current culture when the text is null
			// or empty.
			return String.Format(System.Globalization.CultureInfo.CurrentCulture, "Constant {0}", m_value);
		}

		#endregion

		#region Properties

		[Browsable(false)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public Axis Axis
		{
			get
			{
				return m_axis;
			}
			internal set
			{
				m_axis = value;
			}
		}

		[DefaultValue(0.0)]
		public double Value
		{
			get
			{
				return m_value;
			}
			set
			{
				m_value = value;
				Repaint();
			}
		}

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		public CustomGridLineStyles ExtraStyle
		{
			get
			{
				return m_extraStyle;
			}
			set
			{
				m_extraStyle = value;
				RepaintAll();
			}
		}

		public Color TextColor
		{
			get
			{
				return m_textColor.Get(Ambient);
			}
			set
			{
				m_textColor.Set(value);
				Repaint();
			}
		}

		[DefaultValue("")]
		public string Text
		{
			get
			{
				return m_strText;
			}
			set
			{
				// The collection receives the old text under this line's index before it is
				// replaced.
				if (m_document != null)
					m_document.AssignTo(m_index, m_strText);
				m_strText = value;
				RepaintAll();
			}
		}

		[DefaultValue(StringAlignment.Near)]
		public StringAlignment Alignment
		{
			get
			{
				return m_horzAlign;
			}
			set
			{
				m_horzAlign = value;
				RepaintAll();
			}
		}

		[DefaultValue(StringAlignment.Near)]
		public StringAlignment LineAlignment
		{
			get
			{
				return m_vertAlign;
			}
			set
			{
				m_vertAlign = value;
				Repaint();
			}
		}

		public Font Font
		{
			get
			{
				return m_textFont.Get(Ambient);
			}
			set
			{
				m_textFont.Set(value);
				RepaintAll();
			}
		}

		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public ConditionalHighlightAttributes Highlight
		{
			get
			{
				return this.attrs;
			}
		}

		[DefaultValue(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public bool ShowText
		{
			get
			{
				return (m_extraStyle & CustomGridLineStyles.HideText) == 0;
			}
			set
			{
				if (value)
					m_extraStyle &= ~CustomGridLineStyles.HideText;
				else
					m_extraStyle |= CustomGridLineStyles.HideText;
				RepaintAll();
			}
		}

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[DefaultValue(true)]
		public bool ShowLine
		{
			get
			{
				return (m_extraStyle & CustomGridLineStyles.HideLine) == 0;
			}
			set
			{
				if (value)
					m_extraStyle &= ~CustomGridLineStyles.HideLine;
				else
					m_extraStyle |= CustomGridLineStyles.HideLine;
				Repaint();
			}
		}

		[DefaultValue(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public bool OutsideText
		{
			get
			{
				return (m_extraStyle & CustomGridLineStyles.OutsideText) != 0;
			}
			set
			{
				if (value)
					m_extraStyle |= CustomGridLineStyles.OutsideText;
				else
					m_extraStyle &= ~CustomGridLineStyles.OutsideText;
				RepaintAll();
			}
		}

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		public Link Link
		{
			get
			{
				// Created lazily on first access, with the current ambient as host.
				if (m_link == null)
					m_link = new Link(this, (ILinkHost) Ambient, false);
				return m_link;
			}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public bool ShouldSerializeFont()
		{
			// The designer writes Font only when it was set explicitly rather than taken from the
			// ambient.
			return !m_textFont.IsFromAmbient;
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public bool ShouldSerializeTextColor()
		{
			return !m_textColor.IsFromAmbient;
		}

		#endregion
	}
}
