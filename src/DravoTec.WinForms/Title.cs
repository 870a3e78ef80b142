/*
 * Keeps a title's text, colours, font, alignments, dock side and flags, and turns them into
 * reserved margin space, painting, saving, menu commands and in-place editing for the chart that
 * hosts it. The host supplies ambient objects through SetAmbient. Setters that can change the
 * title's size call UpdateMargin so the host reserves space again; setters that only change its
 * look call Repaint. Layout measures the text and grows the margin for the dock side. Draw then
 * takes a strip from the matching area rectangle, paints it and records textBounds, which
 * ShowEditor later reads to place a TextBox over the title. Colours and font come from ambient
 * values until they are set explicitly.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Design;
using System.Globalization;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using DravoTec.WinForms.Internal;
namespace DravoTec.WinForms
{
	/// <summary>
	/// Specifies the text and other styles of title of a <see cref="Axis"/> or <see cref="Chart"/> element.
	/// </summary>
    [DefaultProperty("Text")]
	public class Title : MarshalByRefObject, IRequiresAmbient, IRequiresFrameAmbient, IPersistable, IUIObject, IRequiresIndex, IDisposable
	{
		/// <summary>
		/// Matches the constructor's separation of 2 and the DefaultValue attribute on Separation;
		/// Serialize passes it as the default.
		/// </summary>
		private const int DefaultSeparation = 2;
		private const int DefaultIndentation = 0;
		/// <summary>
		/// Null when only a frame ambient was supplied, and then the menu, the commands and
		/// BeginEdit do nothing.
		/// </summary>
		private IAmbient ambient;
		private IFrameAmbient frameAmbient;
		/// <summary>
		/// When set, the element definition string is built from the owner's definition instead of
		/// from index.
		/// </summary>
		private IUIObject owner;
		private string titleText;
		private AmbientColor ambientTextColor;
		private AmbientColor ambientBackColor;
		private StringAlignment alignment;
		/// <summary>
		/// The value Alignment is compared against by ShouldSerializeAlignment and Serialize; it
		/// can differ from the constructor's Center through AlignmentDefault.
		/// </summary>
		private StringAlignment alignmentDefault;
		private StringAlignment lineAlignment;
		private StringAlignment lineAlignmentDefault;
		private DockArea dock;
		private AmbientFont ambientFont;
		private AdornmentFlags2 flags;
		private int separation;
		private int indentation;
		private Link link;
		/// <summary>
		/// The rectangle last painted by Draw, before indentation is applied; ShowEditor places the
		/// editor on it, so it stays empty until the first paint.
		/// </summary>
		private Rectangle textBounds;
		/// <summary>
		/// Stays -1 until SetIndex is called, and is then written into the element definition.
		/// </summary>
		private int index;
		/// <summary>
		/// The delegates are kept in fields so OnEditorLostFocus can unsubscribe the same instances
		/// it subscribed.
		/// </summary>
		private EventHandler lostFocusHandler;
		private KeyEventHandler keyDownHandler;
		/// <summary>
		/// Becomes true when an edit alters the text or BeginEdit inserts default text; it triggers
		/// one AfterUserChange and is then cleared.
		/// </summary>
		private bool changed;

        /// <summary>
        /// Initializes a new instance of the <see cref="Title"/> class.
        /// </summary>
		public Title()
		{
			ambientTextColor=new AmbientColor(ElementColor.TitleText);
			ambientBackColor=new AmbientColor(ElementColor.TitleBack);
			ambientFont=new AmbientFont();
			dock=DockArea.Top;
			alignmentDefault=alignment=StringAlignment.Center;
			lineAlignmentDefault=lineAlignment=StringAlignment.Center;
			// PlotAreaOnly is set at the start, so Draw keeps the dock area's own extent unless
			// the flag is cleared.
			flags=AdornmentFlags2.PlotAreaOnly;
			separation=2;
			indentation=0;
			index=-1;
		}

		/// <summary>
		/// The font holder is the only member released here.
		/// </summary>
		void IDisposable.Dispose() => ambientFont.Dispose();

		/// <summary>
		/// The same object serves as both the full and the frame ambient. An existing link is
		/// re-initialised against the new host, and UpdateMargin makes that host reserve space for
		/// this dock side.
		/// </summary>
		void IRequiresAmbient.SetAmbient(IAmbient newAmbient)
		{
		    ambient = newAmbient;
			frameAmbient = newAmbient;
			link?.Init(this, (ILinkHost) newAmbient);
			UpdateMargin();
		}

		/// <summary>
		/// A frame-only host clears ambient, which turns off the menu (GetCommandMenu returns -1)
		/// and in-place editing.
		/// </summary>
		void IRequiresFrameAmbient.SetAmbient(IFrameAmbient newAmbient)
		{
			ambient=null;
			frameAmbient=newAmbient;
			UpdateMargin();
		}

		/// <summary>
		/// One code path both reads and writes: each persist call receives the current value plus a
		/// default and returns the value to keep. Each group of settings is touched only when
		/// FileContents includes that group.
		/// </summary>
		void IPersistable.Serialize(bool reading, IPersistBase persist)
		{
			FileContents contents=(FileContents) persist.FileContents;
            if ((contents & FileContents.General) != 0) {
                // In the base class DefaultDock returns Dock itself, so the default handed over
                // equals the current value.
                dock = (DockArea)persist.Serialize("Dock", dock, DefaultDock);
                alignment = (StringAlignment)persist.Serialize("Alignment", alignment, alignmentDefault);
                lineAlignment = (StringAlignment)persist.Serialize("LineAlignment", lineAlignment, lineAlignmentDefault);
                link = Link.Load(persist, link);
                // In XML each of the two bits is stored under its own name; in other formats the
                // whole flags value is stored as one entry.
                if ((persist.Flags & PersFlags.Xml) != 0) {
                    flags = (AdornmentFlags2)ChartUtils.SerializeBit(persist, "PlotAreaOnly", (uint)flags, 1U, true, true);
                    flags = (AdornmentFlags2)ChartUtils.SerializeBit(persist, "RichText", (uint)flags, 16U, false, true);
                }
                else {
                    flags = (AdornmentFlags2)persist.Serialize("Flags", flags, AdornmentFlags2.PlotAreaOnly);
                }
				persist.Serialize("Indentation", ref indentation, DefaultIndentation);
                persist.Serialize("Separation", ref separation, DefaultSeparation);
			}
            // The text is stored when either Text or TitlesText content is requested.
            if ((contents & (FileContents.Text | FileContents.TitlesText)) != 0) {
                persist.Serialize("Text", ref titleText);
            }
            if ((contents & FileContents.ColorsAndStyles) != 0) {
                ambientTextColor.Serialize("TextColor", persist);
                ambientBackColor.Serialize("BackColor", persist);
            }
            if ((contents & FileContents.Fonts) != 0) {
                ambientFont.Serialize("Font", persist);
            }
		}

		/// <summary>
		/// Sets the position used in the "T,index" element definition.
		/// </summary>
		void IRequiresIndex.SetIndex(int newIndex)
		{
			index=newIndex;
		}

		HitType IHitTestElement.HitType => HitType.Title;

	    object IHitTestElement.ContextData => null;

	    /// <summary>
	    /// With a full ambient, EditTitle is enabled only for plain-text titles, because the editor
	    /// works on the raw string; 36 is returned as the menu, otherwise -1.
	    /// </summary>
	    int IUIObject.GetCommandMenu()
		{
			if(ambient!=null)
			{
				ambient.GetCommand(CommandId.EditTitle).Enabled=!RichText;
				return 36;
			}
			return -1;
		}

		/// <summary>
		/// Font and TextColor go through their setters, so margin update and repaint follow.
		/// Commands not handled here set bContinue so that others may process them.
		/// </summary>
		void IUIObject.OnCommandEvent(object sender,CommandsEventArgs args,ref bool handled)
		{
            CommandId command = (CommandId)args.nID;
            switch (command) {
                case CommandId.Font:
                    Font = ChartUtils.EditFont(Font, ref handled);
                    break;
                case CommandId.TextColor:
                    TextColor = ChartUtils.ApplyAlpha(TextColor.A, ambient.GetPaletteColor(args.nID2));
                    break;
                case CommandId.EditTitle:
                    // handled is cleared before the editor opens.
                    handled = false;
                    BeginEdit();
                    break;
                default:
                    args.bContinue = true;
                    break;
            }
		}

		/// <summary>
		/// For Text, rich text is converted to plain text. The element definition uses invariant
		/// culture so it does not change with locale: with no owner, index 2 gives "T,2"; with an
		/// owner it gives "t,0," followed by the owner's definition.
		/// </summary>
		string IUIObject.GetString(UIString kind)
		{
			switch(kind)
			{
                case UIString.Text:
                    return RichText ? DrawText.RichTextToPlainText(titleText) : titleText;
                case UIString.ElementDefinition:
                    return (owner != null)
                        ? string.Format(CultureInfo.InvariantCulture, "{0},0,{1}", 't', owner.GetString(UIString.ElementDefinition))
                        : string.Format(CultureInfo.InvariantCulture, "{0},{1}", 'T', index);
            }
			return null;
		}

	    /// <summary>
	    /// Both text colour kinds return the resolved TextColor. Link returns the field, which may
	    /// be null, and does not create a link as the Link property does.
	    /// </summary>
	    object IUIObject.GetValue(UIValue kind)
		{
			switch(kind)
			{
                case UIValue.TextColor:
                case UIValue.RelatedTextColor:
                    return TextColor;
                case UIValue.Link:
                    return link;
            }
			return null;
		}

	    /// <summary>
	    /// Always returns false.
	    /// </summary>
	    bool IUIObject.MouseTrack(int x,int y)
		{
			return false;
		}

		/// <summary>
		/// Return moves focus back to the chart, which raises LostFocus and commits through
		/// OnEditorLostFocus. Escape first restores the box to the current Text, so that commit
		/// writes back the unchanged value.
		/// </summary>
		private void OnEditorKeyDown(object sender,KeyEventArgs e)
		{
			if(e.KeyCode==Keys.Return)
			{
				ambient.SetFocus();
			}
			else if(e.KeyCode==Keys.Escape)
			{
				TextBox textBox=(TextBox) sender;
				textBox.Text=Text;
				ambient.SetFocus();
			}
		}

		private void OnEditorLostFocus(object sender,EventArgs e)
		{
			TextBox textBox=(TextBox) sender;
			string text = textBox.Text;
		    // changed is only ever raised here, so a change marked by BeginEdit survives an
		    // unchanged edit.
		    if (!changed && text != Text)
		        changed = true;
		    // An emptied box stores null, so MeasureTitle returns Size.Empty and the title
		    // reserves no space.
		    Text = (text.Length != 0) ? text : null;
		    try
		    {
		        // A SecurityException during cleanup is swallowed so that focus is still restored
		        // and the change is still reported.
		        textBox.LostFocus -= lostFocusHandler;
		        textBox.KeyDown -= keyDownHandler;
		    }
		    catch (System.Security.SecurityException) {}
		    ambient.SetFocus();
		    try
		    {
		        // The box is hidden, removed from its parent and disposed, so each edit creates a new
		        // TextBox.
		        textBox.Hide();
		        textBox.Parent.Controls.Remove(textBox);
		        textBox.Dispose();
		    }
		    catch (System.Security.SecurityException) {}
		    // The host is notified at most once per edit, and the flag is reset for the next edit.
		    if (changed)
		    {
		        ambient.AfterUserChange();
		        changed = false;
		    }
		}

        /// <summary>
        /// An empty title is first given the string-table text for "Title" and marked as changed,
        /// so even a cancelled edit reports a change. window.Update lets any pending paint run
        /// before the editor is placed from textBounds.
        /// </summary>
        internal void BeginEdit()
        {
            if (ambient != null)
            {
                Control window = (Control)((IContainerX)ambient).Window;
                if (string.IsNullOrEmpty(titleText))
                {
                    Text = ambient.GetStringFromTable("Title");
                    changed = true;
                    window.Update();
                }
                ShowEditor(window);
            }
        }

        /// <summary>
        /// textBounds must come from an earlier Draw; otherwise the box starts at the empty
        /// rectangle.
        /// </summary>
        private void ShowEditor(Control parent) {
            bool isVertical = IsVertical;
            TextBox textBox = new TextBox();
            textBox.Text = titleText;
            textBox.BorderStyle = BorderStyle.FixedSingle;
            textBox.ForeColor = TextColor;
            Color backColor = BackColor;
            try {
                // A TextBox needs an opaque colour, so a background with alpha below 255 is
                // replaced by the frame's surface colour.
                textBox.BackColor = (backColor.A == 255) ? backColor : frameAmbient.GetElementColor(ElementColor.Surface);
            }
            catch (System.Security.SecurityException) { }
            // Far alignment shows the box right-to-left so the text sits at the far edge; other
            // alignments inherit.
            textBox.RightToLeft = (alignment == StringAlignment.Far) ? System.Windows.Forms.RightToLeft.Yes : System.Windows.Forms.RightToLeft.Inherit;
            if (!isVertical)
            {
                textBox.Left = textBounds.X;
                textBox.Top = textBounds.Y;
                textBox.Size = new Size(textBounds.Width, textBounds.Height);
            }
            else
            {
                // For a side-docked title, width and height are swapped so the editor is laid out
                // horizontally; its top is at the vertical middle. Example: left dock with
                // textBounds (10,50,20,200) gives the box at x=10, y=150, size 200×20.
                int left = (dock == DockArea.Left) ? textBounds.X : textBounds.Right - textBounds.Height;
                textBox.Left = left;
                textBox.Top = (textBounds.Y + textBounds.Bottom) / 2;
                textBox.Size = new Size(textBounds.Height, textBounds.Width);
            }
            textBox.Font = Font;
            textBox.Parent = parent;
            textBox.Show();
            // The handlers are stored first so OnEditorLostFocus can later remove exactly these
            // instances.
            lostFocusHandler = OnEditorLostFocus;
            keyDownHandler = OnEditorKeyDown;
            try
            {
                // All text is selected so typing replaces it; a SecurityException here leaves the
                // box shown without handlers.
                textBox.Focus();
                textBox.SelectAll();
                textBox.LostFocus += lostFocusHandler;
                textBox.KeyDown += keyDownHandler;
            }
            catch (System.Security.SecurityException) { }
        }

        internal IUIObject Owner
		{
			get
			{
				return owner;
			}
			set
			{
				owner=value;
			}
		}

		/// <summary>
		/// When bounds is empty, the title takes its strip from areas and shrinks that area.
		/// Otherwise it is centred inside the given bounds.
		/// </summary>
		internal void Draw(SeriesPainter painter,Rectangle[] areas,ref Rectangle bounds,bool insidePlot,HighlightState highlight)
		{
			// Inside the plot only Selectable suppresses drawing; outside it, Hidden does as well.
			AdornmentFlags2 skipFlags = insidePlot
				? AdornmentFlags2.Selectable
				: (AdornmentFlags2.Selectable | AdornmentFlags2.Hidden);
			IGraphicsEx graphics = painter.m_gx;
			if ((flags & skipFlags) != 0)
			{
				return;
			}
			// Measured with rotate set, because the side-docked branch uses Width as the strip
			// thickness.
			Size size = MeasureTitle(graphics, true);
			// The dock value selects the area entry; entry 4 supplies the span when PlotAreaOnly
			// is off.
			int areaIndex = (int) dock;
			bool verticalText = IsVertical;
		    Rectangle rectangle = Rectangle.Empty;
		    // Example: Top area (0,0,400,60) with title height 20 gives the title (0,0,400,20),
		    // and the area becomes (0,20,400,40). For Right and Bottom the strip is also taken by
		    // advancing X or Y.
		    if (bounds.IsEmpty && areas != null)
			{
			    rectangle = areas[areaIndex];
				switch(dock)
				{
                    case DockArea.Left:
                    case DockArea.Right:
				    {
				        areas[areaIndex].X += size.Width;
				        areas[areaIndex].Width -= size.Width;
				        rectangle.Width = size.Width;
				        break;
				    }
				    case DockArea.Top:
                    case DockArea.Bottom:
                    {
				        areas[areaIndex].Y += size.Height;
				        areas[areaIndex].Height -= size.Height;
				        rectangle.Height = size.Height;
				        break;
				    }
				}
				// Without PlotAreaOnly, the title's length along its side is replaced by that of
				// entry 4.
				if ((flags & AdornmentFlags2.PlotAreaOnly) == 0)
				{
					if (verticalText)
					{
						rectangle.Y = areas[4].Top;
						rectangle.Height = areas[4].Height;
					}
					else
					{
						rectangle.X = areas[4].Left;
						rectangle.Width = areas[4].Width;
					}
				}
			}
			else if (verticalText)
			{
				// Example: horizontal bounds (0,100,300,40) with height 20 give (0,110,300,20).
				rectangle = new Rectangle((bounds.Left + bounds.Right - size.Width) / 2, bounds.Y, size.Width, bounds.Height);
			}
			else
			{
				rectangle = new Rectangle(bounds.X, (bounds.Top + bounds.Bottom - size.Height) / 2, bounds.Width, size.Height);
			}
			// CurrentObject is this title during drawing and is cleared afterwards on both paths.
			graphics.CurrentObject = this;
			// While detecting, only the fill brush is painted over the rectangle; no text is drawn
			// and textBounds is left unchanged.
			if (painter.m_bDetecting)
			{
				painter.m_gx.FillRectangle(painter.m_brushFill, rectangle);
			}
			else
			{
		        Color titleColor = TextColor;
		        Color backColor = BackColor;
                if (highlight == HighlightState.Dimmed)
                {
                    backColor=painter.DimmedColor(backColor);
                    titleColor=painter.DimmedColor(titleColor);
                }
				// Monochrome makes an opaque background black with white text; a transparent
				// background keeps black text.
				if (painter.IsStyle(ChartStyles.Monochrome))
				{
					if (backColor != Color.Transparent)
					{
						backColor = Color.Black;
						titleColor = Color.White;
					}
					else
					{
						titleColor = Color.Black;
					}
				}
				if (backColor != Color.Transparent)
				{
					Brush brush = new SolidBrush(backColor);
					graphics.FillRectangle(brush, rectangle);
					brush.Dispose();
				}
				// textBounds is recorded before DrawTitleText applies indentation.
				textBounds = rectangle;
				DrawTitleText(painter, rectangle, verticalText, titleColor);
			}
			graphics.CurrentObject = null;
		}

		private void DrawTitleText(SeriesPainter painter,Rectangle bounds,bool verticalText,Color color)
		{
			if (string.IsNullOrEmpty(titleText))
			{
				return;
			}
			// Indentation is converted through the painter's scale info if present, else through
			// the frame ambient, else used raw.
			int offset = indentation;
			if (painter.m_scaleInfo != null)
			{
				offset = painter.m_scaleInfo.LogicalToPhysical(offset);
			}
			else if (frameAmbient != null)
			{
				offset = frameAmbient.LogicalToPhysical(offset);
			}
			// Near shifts the start and shrinks the size, and Far only shrinks it. Example: Near,
			// indentation 5, bounds (0,0,300,20) become (5,0,295,20). Center is left unchanged.
			if (!verticalText)
			{
				if (alignment == StringAlignment.Near)
				{
					bounds.X += offset;
					bounds.Width -= offset;
				}
				else if (alignment == StringAlignment.Far)
				{
					bounds.Width -= offset;
				}
			}
			else
			{
				if (alignment == StringAlignment.Near)
				{
					bounds.Y += offset;
					bounds.Height -= offset;
				}
				else if (alignment == StringAlignment.Far)
				{
					bounds.Height -= offset;
				}
			}
			if (verticalText)
			{
				ChartUtils.Transpose(ref bounds);
			}
			// The Left and Right docks each get their own angle; Top and Bottom draw unrotated.
			int angle;
			if (dock == DockArea.Left)
			{
				angle = 900;
			}
			else if (dock == DockArea.Right)
			{
				angle = 2700;
			}
			else
			{
				angle = 0;
			}
			// NoClip is always set; RichText is added only when the RichText flag is on.
			DrawTextStyles styles = RichText
				? (DrawTextStyles.NoClip | DrawTextStyles.RichText)
				: DrawTextStyles.NoClip;
			DrawText drawText = new DrawText(color, alignment, lineAlignment, styles, angle, true);
			drawText.DrawString(painter.m_gx, Font, titleText, ref bounds);
			drawText.Dispose();
		}

		/// <summary>
		/// Empty text yields Size.Empty, so a title without text reserves no space.
		/// </summary>
		private Size MeasureTitle(IGraphicsEx graphics,bool rotate)
		{
            if (string.IsNullOrEmpty(titleText))
            {
                return Size.Empty;
            }
		    Size size = graphics.MeasureString(titleText, Font).ToSize();
		    // Indentation widens and separation heightens the size, after conversion to physical
		    // units, and only when a frame ambient exists.
		    if (frameAmbient != null)
		    {
		        IAmbientDisplay display = frameAmbient;
		        size.Width += display.LogicalToPhysical(indentation);
		        size.Height += display.LogicalToPhysical(separation);
		    }
		    if (rotate && IsVertical)
		    {
		        ChartUtils.Transpose(ref size);
		    }
		    return size;
		}

		/// <summary>
		/// Unrotated measure, so this is the text height whatever the dock side.
		/// </summary>
		internal int GetTextHeight(IGraphicsEx graphics)
		{
			return MeasureTitle(graphics,false).Height;
		}

		/// <summary>
		/// Acts only when repaintFlags includes this dock's bit, and skips Selectable or Hidden
		/// titles. maxWidth keeps the widest title seen, and the height is passed along with
		/// margins and the matching flag.
		/// </summary>
		internal void Layout(IGraphicsEx graphics,RepaintFlags repaintFlags,ref Rectangle margins,ref int maxWidth)
		{
			RepaintFlags dockFlags=GetRepaintFlags(Dock);
			if((dockFlags&repaintFlags)==0)
			{
				return;
			}
			if((flags&(AdornmentFlags2.Selectable|AdornmentFlags2.Hidden))!=0)
			{
				return;
			}
			Size size=MeasureTitle(graphics,false);
			maxWidth=Math.Max(maxWidth,size.Width);
			ChartUtils.AddToMargins(ref margins,dockFlags&repaintFlags,size.Height);
		}

		internal static RepaintFlags GetRepaintFlags(DockArea dockArea)
		{
			// One bit per dock value: a dock whose value is 2 gives 4.
			return (RepaintFlags) (1<<(int) dockArea);
		}

		protected void UpdateMargin()
		{
			// Asks the frame to redo the margin for this dock side only; nothing happens without a
			// frame ambient.
			frameAmbient?.UpdateMargin(GetRepaintFlags(Dock));
		}

		protected void Repaint()
		{
			((IAmbientDisplay) frameAmbient)?.Repaint();
		}

		/// <summary>
		/// Unlike RichText, this setter neither repaints nor updates the margin.
		/// </summary>
		internal AdornmentFlags2 Flags
		{
			get
			{
				return flags;
			}
			set
			{
				flags=value;
			}
		}

		internal StringAlignment LineAlignmentDefault
		{
			get
			{
				return lineAlignmentDefault;
			}
			set
			{
				lineAlignmentDefault=value;
			}
		}

		internal StringAlignment AlignmentDefault
		{
			get
			{
				return alignmentDefault;
			}
			set
			{
				alignmentDefault=value;
			}
		}

		/// <summary>
		/// Subclasses override this to provide a real default for persistence.
		/// </summary>
		protected virtual DockArea DefaultDock => Dock;

	    /// <summary>
	    /// Drives rotation in MeasureTitle, the strip shape in Draw and the editor shape in
	    /// ShowEditor.
	    /// </summary>
	    private bool IsVertical => ChartUtils.IsVertical(Dock);

	    /// <summary>
	    /// Where the text was drawn by the last Draw; used for hit testing.
	    /// </summary>
	    internal Rectangle TextBounds => textBounds;

	    /// <summary>
	    /// What an adornment host reports for the title element: the size of the title strip.
	    /// </summary>
	    internal object GetElementInfo(IGraphicsEx graphics) => MeasureTitle(graphics, false);

	    internal DockArea Dock
		{
			get
			{
				return dock;
			}
			set
			{
				// Changes are ignored while DockLocked is set; the setter does not update the
				// margin.
				if((flags&AdornmentFlags2.DockLocked)==0)
				{
					dock=value;
				}
			}
		}

	    /// <summary>
        /// Returns a string that represents the text of the title.
        /// </summary>
        /// <returns>A string that represents the text of the title.</returns>
        public override string ToString()
        {
            // A null or empty title shows a placeholder instead.
            return !string.IsNullOrEmpty(titleText)
                ? titleText
                : "<empty>";
        }

		/// <summary>
		/// Gets or sets the color of text associated to the title element.
		/// </summary>
		/// <remarks>
		/// This color inherits from the related object's parent.
		/// </remarks>
		[NotifyParentProperty(true)]
		[EldevexDescription("Title.TextColor")]
		public Color TextColor
		{
			get
			{
				// Resolved through the frame ambient until a colour is set explicitly.
				return ambientTextColor.Get(frameAmbient);
			}
			set
			{
				ambientTextColor.Set(value);
				Repaint();
			}
		}

		/// <summary>
        /// Gets or sets the text associated to the title element.
        /// </summary>
        /// <value>
		/// A string representation of the text shown in the title element.<br/>
        /// The default value is <b>null</b>.
		/// </value>
        [NotifyParentProperty(true)]
		[DefaultValue(null)]
		[EldevexDescription("Title.Text")]
		public string Text
		{
			get
			{
				return titleText;
			}
			set
			{
				// The text size decides the margin, so the setter updates the margin rather than
				// only repainting.
				titleText=value;
				UpdateMargin();
			}
		}

		/// <summary>
		/// Gets or sets the color of title element's background.
		/// </summary>
		/// <remarks>
		/// This color inherits from the related object's parent.
		/// </remarks>
		[NotifyParentProperty(true)]
		[EldevexDescription("Title.BackColor")]
		public Color BackColor
		{
			get
			{
				return ambientBackColor.Get(frameAmbient);
			}
			set
			{
				ambientBackColor.Set(value);
				Repaint();
			}
		}

		/// <summary>
		/// Gets or sets the string alignment.
		/// </summary>
		/// <value>
		/// This property accepts one of the following values:
		/// <list type="bullet">
		/// <item><description><see cref="StringAlignment.Near"/> left-aligns the text</description></item>
		/// <item><description><see cref="StringAlignment.Center"/> center the text into the element</description></item>
		/// <item><description><see cref="StringAlignment.Far"/> right-aligns the text</description></item>
		/// </list>
		/// The default value is <see cref="StringAlignment.Center">StringAlignment.Center</see>.
		/// </value>
		[NotifyParentProperty(true)]
		[EldevexDescription("Title.Alignment")]
		public StringAlignment Alignment
		{
			get
			{
				return alignment;
			}
			set
			{
				alignment=value;
				Repaint();
			}
		}

		/// <summary>
		/// Gets or sets the line alignment.
		/// </summary>
		/// <value>
		/// This property accepts one of the following values:
		/// <list type="bullet">
		/// <item><description><see cref="StringAlignment.Near"/>Top-aligns the text</description></item>
		/// <item><description><see cref="StringAlignment.Center"/> middle-align the text</description></item>
		/// <item><description><see cref="StringAlignment.Far"/> bottom-aligns the text</description></item>
		/// </list>
		/// The default value is <see cref="StringAlignment.Center">StringAlignment.Center</see>.
		/// </value>
        [EldevexDescription("Title.LineAlignment")]
		[NotifyParentProperty(true)]
		public StringAlignment LineAlignment
		{
			get
			{
				return lineAlignment;
			}
			set
			{
				lineAlignment=value;
				Repaint();
			}
		}

		/// <summary>
		/// Gets or sets the font used to display this element's text.
		/// </summary>
		/// <remarks>
		/// When <see cref="RichText"/> is <b>true</b>, the font is the default font used for rich text.
		/// </remarks>
		[NotifyParentProperty(true)]
		[EldevexDescription("Title.Font")]
		public Font Font
		{
			get
			{
				return ambientFont.Get(frameAmbient);
			}
			set
			{
				ambientFont.Set(value);
				UpdateMargin();
			}
		}

		/// <summary>
		/// Gets the <see cref="Link"/> object associated to this title element.
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		public Link Link
		{
			get
			{
			    // Created on first access with the current ambient as host; SetAmbient
			    // re-initialises it later.
			    if (link != null) return link;
			    link = new Link(this, (ILinkHost) ambient, false);
			    return link;
			}
		}

		/// <summary>
		/// Gets or sets the vertical size of this title element.
		/// </summary>
		/// <value>
		/// An integer, specifying the size of the element in pixels.<br/>
		/// The default value is 2.
		/// </value>
		[EldevexDescription("Title.Separation")]
		[DefaultValue(2)]
		[NotifyParentProperty(true)]
		public int Separation
		{
			get
			{
				return separation;
			}
			set
			{
				separation=value;
				UpdateMargin();
			}
		}

		/// <summary>
		/// Gets or sets an integer specifying the device indentation (in pixels). Default is 0 pixels.
		/// </summary>
		[EldevexDescription("Title.Indentation")]
		[DefaultValue(0)]
		[NotifyParentProperty(true)]
		public int Indentation
		{
			get
			{
				return indentation;
			}
			set
			{
				indentation=value;
				UpdateMargin();
			}
		}

	    /// <summary>
	    /// Gets or sets a value indicating whether the title text is displayed as rich text.
	    /// </summary>
	    [DefaultValue(false)]
	    [EldevexDescription("Title.RichText")]
	    [NotifyParentProperty(true)]
	    public bool RichText
	    {
	        get
	        {
	            // Stored as a flag bit; turning it on also disables the EditTitle menu command.
	            return (Flags & AdornmentFlags2.RichText) != 0;
	        }
	        set {
	            if (value)
	                Flags |= AdornmentFlags2.RichText;
	            else
	                Flags &= ~AdornmentFlags2.RichText;
	            Repaint();
	        }
	    }

	    /// <summary>
        /// Should the color of title's text be serialized ?
        /// </summary>
        /// <returns><b>True</b> if the color is not coming from an ambient value.</returns>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool ShouldSerializeTextColor() {
            // Only explicitly set colours are written, so ambient-derived colours keep following
            // the host.
            return !ambientTextColor.IsFromAmbient;
        }

        /// <summary>
        /// Should the title's background color be serialized ?
        /// </summary>
        /// <returns><b>True</b> if the color is not coming from an ambient value.</returns>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool ShouldSerializeBackColor() {
            return !ambientBackColor.IsFromAmbient;
        }

        /// <summary>
        /// Should the title text's font be serialized ?
        /// </summary>
        /// <returns><b>True</b> if the font is not coming from an ambient value.</returns>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool ShouldSerializeFont() {
            return !ambientFont.IsFromAmbient;
        }

        /// <summary>
        /// Should the string's <see cref="Title.Alignment">horizontal alignment</see> be serialized ?
        /// </summary>
        /// <returns><b>True</b> if the alignment is not coming from the default value.</returns>
        [EditorBrowsable(EditorBrowsableState.Never)]
		public bool ShouldSerializeAlignment()
		{
			// Compared with the possibly custom default, not with Center.
			return alignment!=alignmentDefault;
		}

        /// <summary>
        /// Should the string's <see cref="Title.LineAlignment">vertical alignment</see> be serialized ?
        /// </summary>
        /// <returns><b>True</b> if the line alignment is not coming from the default value.</returns>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public bool ShouldSerializeLineAlignment()
		{
			return lineAlignment!=lineAlignmentDefault;
		}
	}
}
