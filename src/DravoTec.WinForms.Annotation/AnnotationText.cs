/*
 * Draws text inside a filled, outlined box that can be turned in quarter turns, sized to its
 * measured text, and edited in place with a TextBox. Sizing needs the container's graphics, so
 * without an owner SizeToFit only sets PendingSizeFit, and SetOwner finishes the job later.
 * Activation places a borderless multiline TextBox over TextRect inside the container's window.
 * Deactivation copies the box's text back and disposes it. Scaling down shrinks the font and keeps
 * the earlier font, so RestoreBounds can return it until the next bounds commit.
 */
using System.Drawing;

using DravoTec.WinForms.Internal;

namespace DravoTec.WinForms.Annotation
{
	/// <summary>
	/// Annotation object that displays text.
	/// </summary>
	public class AnnotationText: AnnotationObject
	{
		/// <summary>
		/// When null, MyFont falls back to the container's default font, or to null if there is no
		/// container.
		/// </summary>
		internal System.Drawing.Font CustomFont;
		/// <summary>
		/// Font in use before the first downscale since the last commit; BackupFontSaved tells a
		/// saved null apart from nothing saved.
		/// </summary>
		internal System.Drawing.Font BackupFont;
		bool BackupFontSaved;
		internal System.Windows.Forms.TextBox Editor;
		internal string TextValue;
		internal int RotationQuarters;
		internal System.Drawing.Color TextColorValue;
		internal System.Drawing.StringAlignment HorizontalAlign;
		internal System.Drawing.StringAlignment LineAlignmentValue;
		/// <summary>
		/// Set when a size-to-fit was asked for before a container existed; SetOwner runs it later
		/// and a manual resize cancels it.
		/// </summary>
		internal bool PendingSizeFit;
		DrawTextStyles myTextStyle;
		
		/// <summary>
		/// Default construction
		/// </summary>
		public AnnotationText()
		{
			myTextStyle = DrawTextStyles.WordWrap;
			HorizontalAlign = StringAlignment.Near;
			LineAlignmentValue = StringAlignment.Near;
			TextValue = "Text";
			TextColorValue = System.Drawing.Color.Black;
			PendingSizeFit = false;
		}
		
		/// <summary>
		/// Constructor with Text
		/// </summary>
		/// <param name="text"></param>
		public AnnotationText(string text) : this()
		{
			TextValue = text;
			// With no container yet this only marks PendingSizeFit.
			SizeToFit();
		}
		
		/// <summary>
		/// Position of text
		/// </summary>
		protected virtual Rectangle TextRect
		{
			get
			{
				Rectangle rc = DisplayBounds;
				// Shrinks each side by the border width, so a 100x40 box with a 2-pixel border
				// gives a 96x36 text area.
				rc.Inflate(-BorderLine.Width, -BorderLine.Width);
				return rc;
			}
		}

		/// <summary>
		/// Updates the boundings size
		/// </summary>
		/// <param name="reAttach"></param>
		protected override void CommitBounds(bool reAttach)
		{
			base.CommitBounds(reAttach);
			UpdateEditorBounds();
			// After a commit the scaled font becomes the baseline, so the next ApplyScale records
			// a fresh backup and RestoreBounds stops swapping fonts.
			BackupFontSaved = false;
		}
		
		/// <summary>
		/// The paint method with clip region
		/// </summary>
		/// <param name="gx"></param>
		/// <param name="hitTest"></param>
		/// <param name="r"></param>
		protected override void IntPaint(IGraphicsEx gx, bool hitTest, Rectangle r)
		{
			Rectangle rc = NormalizeRect(r);
			
            gx.FillRectangle(FillBrush, rc.X, rc.Y, rc.Width, rc.Height);
			gx.DrawRectangle(OutlinePen, rc.X, rc.Y, rc.Width, rc.Height);
			DrawRotatedText(gx);
		}
		
		/// <summary>
		/// Size to fit method.
		/// </summary>
		/// <param name="gx"></param>
		protected virtual void SizeToFit(IGraphicsEx gx)
		{
			Size sz = gx.MeasureString(TextValue, MyFont).ToSize();

			// Odd quarter counts (90° and 270°) swap the measured size, so 80x20 text becomes a
			// 20x80 box.
			if((RotationQuarters & 1) == 1)
			{
				int t = sz.Width;
				sz.Width = sz.Height;
				sz.Height = t;
			}

			Rectangle rc = ObjectRect;
			// Adds the border on both sides plus one pixel; 80 wide text with a 2-pixel border
			// gives 85.
			rc.Width = sz.Width + BorderLine.Width * 2 + 1;
			rc.Height = sz.Height + BorderLine.Width * 2 + 1;
			ObjectRect = rc;
			PendingSizeFit = false;
			CommitBounds(false);
		}
		
		internal void DrawRotatedText(IGraphicsEx gx)
		{
			Rectangle rc = TextRect;
			
			// Center is rounded up, so Left 10 and Right 50 give X = 30; the rect is then moved so
			// this center sits at the origin.
			Point cen = new Point((rc.Left + rc.Right + 1) / 2, (rc.Top + rc.Bottom + 1) / 2);
			rc.Offset(-cen.X, -cen.Y);

			for(int i = 0; i < RotationQuarters; i ++)
			{
				// Each pass turns the rect 90° about the origin, mapping (x, y) to (-y, x). For
				// example, L-20 T-5 R20 B5 becomes L5 T-20 R-5 B20, an inverted rect that
				// NormalizeRect later turns into a 10x40 box.
				rc = Rectangle.FromLTRB(-rc.Top, rc.Left, -rc.Bottom, rc.Right);
			}
			rc.Offset(cen.X, cen.Y);
			
			rc = NormalizeRect(rc);
            DrawText txt = new DrawText(TextColorValue, HorizontalAlign, LineAlignmentValue, myTextStyle, RotationQuarters * 900, true);
			txt.DrawString(gx, MyFont, TextValue, ref rc);
			txt.Dispose();
		}
		
		internal override void ResizeBy(int dx, int dy, bool commit, HitFlag handle, bool reAttach)
		{
			base.ResizeBy(dx, dy, commit, handle, reAttach);
			// A manual resize wins over a deferred size-to-fit, so SetOwner will not overwrite the
			// user's size.
			PendingSizeFit = false;
		}

		internal void UpdateEditorBounds()
		{
			if(Editor != null)
			{
				Rectangle rc = TextRect;
				Editor.Location = new Point(rc.X, rc.Y);
				Editor.Width = rc.Width;
				Editor.Height = rc.Height;
				Editor.Refresh();
			}
		}
		
		internal override void SetOwner(Annotations ann)
		{
			base.SetOwner(ann);
			// Runs the deferred fit now that an owner is set; if the container is still null it is
			// simply deferred again.
			if(PendingSizeFit)
			{
				SizeToFit();
			}
			// Without a container the editor cannot stay parented, so editing ends.
			if(Container == null)
			{
				OnStateChanged(false);
			}
		}
		
		/// <summary>
		/// Font with default
		/// </summary>
		protected Font MyFont
		{
			get
			{
				if(CustomFont != null)
					return CustomFont;
				if(Container != null)
					return Container.DefaultFont();
				return null;
			}
		}
		
		internal override HitFlag HitTest(Point devPt)
		{
			if(!IsVisible)
				return HitFlag.NoHit;

			// Any handle hit, meaning a nonzero flag, takes priority over body hits.
			HitFlag rc = HitTestHandles(devPt);
			if(rc > 0)
				return rc;

			// While not editing, a modifiable object reports Move|OverText for points inside the
			// text area, before the wider bounds test.
			if(Editor == null && (Permissions & AnnotationPermissions.Modify) == AnnotationPermissions.Modify)
			{
				Rectangle textRect = TextRect;
				if(textRect.Contains(devPt))
				{
					return HitFlag.Move | HitFlag.OverText;
				}
			}

			Rectangle rect = DisplayBounds;
			// Gives a 3-pixel tolerance around the displayed bounds.
			rect.Inflate(3, 3);
			if(!rect.Contains(devPt))
				return HitFlag.NoHit;

			rc = HitFlag.Select;
			if((Permissions & AnnotationPermissions.Move) == AnnotationPermissions.Move)
			{
				rc |= HitFlag.Move;
			}
			if((Permissions & AnnotationPermissions.Modify) == AnnotationPermissions.Modify)
			{
				rc |= HitFlag.Modify;
			}
			return rc;
		}
		
		internal override void OnStateChanged(bool bActive)
		{
			if(bActive)
			{
				// Already editing; a second activation does nothing.
				if(Editor != null)
					return;

				Editor = new System.Windows.Forms.TextBox();
				Editor.Font = MyFont;
				Editor.Location = new Point(0, 0);
				Editor.Text = TextValue;
				Editor.BorderStyle = System.Windows.Forms.BorderStyle.None;
				Editor.AcceptsReturn = true;
				Editor.Multiline = true;
				// A transparent fill gets a white editor; any other fill is made fully opaque by
				// forcing alpha to 255.
				if(FillColor == Color.Transparent)
					Editor.BackColor = Color.White;
				else
					Editor.BackColor = Color.FromArgb(255, FillColor);
				// Without word wrap the editor shows both scrollbars so long lines stay reachable.
				if((myTextStyle & DrawTextStyles.WordWrap) != 0)
					Editor.WordWrap = true;
				else
					Editor.ScrollBars = System.Windows.Forms.ScrollBars.Both;
				
				UpdateEditorBounds();
				// Requires a container whose Window is a Control; activation with no container
				// would fail here.
				Editor.Parent = (System.Windows.Forms.Control)Container.Window;
				Editor.Show();
				FocusEditor();
				InvalidateObject();
			}
			else
			{
				if(Editor == null)
					return;

				// Selecting everything makes SelectedText the whole content, which becomes the new
				// text; the box is not resized to fit it.
				Editor.SelectAll();
				TextValue = Editor.SelectedText;
				// A SecurityException while detaching is ignored, and the editor is still disposed
				// and cleared.
				try
				{
					Editor.Hide();
                    Editor.Parent.Controls.Remove( Editor );
				}
				catch(System.Security.SecurityException){}
				Editor.Dispose();
				Editor = null;
				if(Container != null)
				{
					try
					{
						System.Windows.Forms.Control window = (System.Windows.Forms.Control)Container.Window;
						window.Parent.Focus();
					}
					catch(System.Security.SecurityException){}
				}
				InvalidateObject();
			}
		}
		
		internal void FocusEditor()
		{
			try			
			{
				if(Editor != null)
				{
					Editor.Focus();
					Editor.SelectAll();
				}
			}
			catch(System.Security.SecurityException)
			{}
		}
		
		internal override void RotateRect(bool clockwise, Point center)
		{
			// Clockwise adds 3, which is -1 mod 4, and counter-clockwise adds 1, so 0 clockwise
			// gives 3 and 3 counter-clockwise gives 0.
			int quarters = RotationQuarters;
			if(clockwise)
				quarters += 3;
			else
				quarters += 1;
			RotationQuarters = quarters % 4;
			base.RotateRect(clockwise, center);
		}
		
		internal override bool ApplyScale(Point numerator, Point denominator)
		{
			bool result = base.ApplyScale(numerator, denominator);
			if(result)
			{
				// The font is rescaled only when the ratio makes it smaller.
				if(numerator.Y < denominator.Y)
				{
					Font mf = MyFont;
					// Converts points to pixels (96/72) and scales by numerator.Y/denominator.Y. For example,
					// 12pt is 16px, and a ratio of 100/200 gives 8px.
					Font newFont = new Font(mf.FontFamily, mf.SizeInPoints * 96.0f / 72.0f * numerator.Y / denominator.Y, mf.Style, GraphicsUnit.Pixel, mf.GdiCharSet, mf.GdiVerticalFont);
					// Keeps the previous font so RestoreBounds can undo the scaling.
					if(!BackupFontSaved)
					{
						BackupFont = CustomFont;
						BackupFontSaved = true;
					}
					CustomFont = newFont;
				}
			}
			return result;
		}
		
		internal override void RestoreBounds()
		{
			// The flag is read before the base call, so the font swap follows the state as it was
			// when the restore began.
			bool saved = BackupFontSaved;
			base.RestoreBounds();
			if(saved)
			{
				CustomFont = BackupFont;
				BackupFont = null;
				BackupFontSaved = false;
			}
		}
		
		/// <summary>
		/// Serialize
		/// </summary>
		/// <param name="saving"></param>
		/// <param name="pers"></param>
		protected override void Serialize(bool saving, IPersistBase pers)
		{
			base.Serialize(saving, pers);
			
			// Each key has a default; a missing Orientation gives 0, and a missing TextStyle gives
			// WordWrap.
			pers.Serialize("Orientation", ref RotationQuarters, 0);
			myTextStyle = (DrawTextStyles)pers.Serialize("TextStyle", (System.Enum)myTextStyle, (System.Enum)DrawTextStyles.WordWrap);
			pers.Serialize("Text", ref TextValue);
			pers.Serialize("TextColor", ref TextColorValue);
			pers.Serialize("Font", ref CustomFont);
			HorizontalAlign = (System.Drawing.StringAlignment)pers.Serialize("Align", (System.Enum)HorizontalAlign, (System.Enum)System.Drawing.StringAlignment.Near);
			LineAlignmentValue = (System.Drawing.StringAlignment)pers.Serialize("LineAlignment", (System.Enum)LineAlignmentValue, (System.Enum)System.Drawing.StringAlignment.Near);
		}

		/// <summary>
		/// Garbage collect
		/// </summary>
		/// <param name="disposing"></param>
		protected override void Dispose(bool disposing)
		{
			// A font assigned through the Font property is disposed with this object, so callers
			// should not share it elsewhere.
			if(CustomFont != null)
			{
				CustomFont.Dispose();
				CustomFont = null;
			}
			
			base.Dispose(disposing);
		}
		
		/// <summary>
		/// Text of the label
		/// </summary>
		public string Text
		{
			get { return TextValue; }
			set
			{
				TextValue = value;
				// Text and Font resize the box; color, alignment and orientation setters do not.
				SizeToFit();
			}
		}

		/// <summary>
		/// Font of the label
		/// </summary>
		public Font Font
		{
			get { return CustomFont; }
			set
			{
				CustomFont = value;
				SizeToFit();
			}
		}
		
		/// <summary>
		/// Text color
		/// </summary>
		public Color TextColor
		{
			get { return TextColorValue; }
			set { TextColorValue = value; }
		}

		/// <summary>
		/// Alignment of text
		/// </summary>
		public StringAlignment Align
		{
			get { return HorizontalAlign; }
			set { HorizontalAlign = value; }
		}

		/// <summary>
		/// Alignment of text lines
		/// </summary>
		public StringAlignment LineAlignment
		{
			get { return LineAlignmentValue; }
			set { LineAlignmentValue = value; }
		}
		
		/// <summary>
		/// Text orientation
		/// from 0-3 (0, 90, 180, 270)
		/// </summary>
		public int Orientation
		{
			get { return RotationQuarters; }
			// Stores the value as given, without wrapping to 0-3 and without resizing;
			// DrawRotatedText turns once per quarter.
			set { RotationQuarters = value; }
		}
		
		/// <summary>
		/// Size to default fit of the text
		/// </summary>
		public void SizeToFit()
		{
			if(Container != null)
			{
				// Measures with the container's graphics, which are disposed right after sizing.
				GraphicsEx gx = new GraphicsEx(Container.CreateGraphics());
				SizeToFit(gx);
				gx.Dispose();
			}
			else 
			{
				PendingSizeFit = true;
			}
		}
		
		/// <summary>
		/// Automatic text wrap
		/// </summary>
		public bool WordWrap
		{
			get { return ((myTextStyle & DrawTextStyles.WordWrap) != 0); }
			set
			{
				if(value)
					myTextStyle |= DrawTextStyles.WordWrap;
				else
					myTextStyle &= ~DrawTextStyles.WordWrap;
			}
		}
		
		/// <summary>
		/// Clip text flag
		/// </summary>
		public bool Clip
		{
			// Clip is inverted from the flag: true means ClipText is clear.
			get { return (myTextStyle & DrawTextStyles.ClipText) == 0; }
			set
			{
				if(!value)
					myTextStyle |= DrawTextStyles.ClipText;
				else
					myTextStyle &= ~DrawTextStyles.ClipText;
			}
		}
		
		/// <summary>
		/// Active status (text flags)
		/// </summary>
		public bool Active
		{
			get { return Editor != null; }
			set
			{
				// Only a real change reaches OnStateChanged, so setting the same value twice has
				// no effect.
				if(value != Active)
				{
					OnStateChanged(value);
				}
			}
		}
	}
}
