/*
 * Keeps an array of toolbar items, lays them out along the bar and paints them through the command
 * collection's painter. CommandList_Change (no arguments) gives each item a rectangle, and
 * PaintList, hit testing and the mouse handlers all rely on those rectangles. The mouse handlers
 * share hilitePos, mouseDownItem and flgsHilite to move a hover or pressed state between items,
 * and they run the command when the button is released over the pressed item. Changes raised by
 * the command collection come in through its CommandChange event and repaint only the affected
 * items. Editing methods build a new array and then call SetItems, which marks the layout dirty,
 * lays it out again and repaints.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel;

using DravoTec.WinForms.Internal;

namespace DravoTec.WinForms
{
	// ToolBar --------------------------------------------
	[
	TypeConverter (typeof (ExpandableObjectConverter)),
	ToolboxItem (false)
	]
	public sealed class ToolBar : DockableBar, IDockableBarMouse, IToolBar, IPersistable, IHitTest, IEnumerable, IPainter, IHitTestElement, IBarInfo
	{
		/// <summary>
		/// Returned from OnBarEvent for ChangeDock; every other event returns 0.
		/// </summary>
		const int				defaultHei = 28;
		
		ICommandCollection		commands;
		ToolBarItem[]			items;
		ToolBarFlags			barFlags;
		/// <summary>
		/// Index of the highlighted item, or -1 for none; FindPoint starts its search here.
		/// </summary>
		int						hilitePos = -1;
		/// <summary>
		/// Item under the mouse as last set by OnMouseMove; GetTooltip reads it.
		/// </summary>
		int						mouseOverItem = -1;
		/// <summary>
		/// Item that received the left button press, or -1; while it is set, highlighting stays on
		/// this item.
		/// </summary>
		int						mouseDownItem = -1;
		HiliteFlags				flgsHilite;
		/// <summary>
		/// Strip that holds the commands after AlignCommands, not the whole display rectangle;
		/// OnMouseMove tests the cross axis against it.
		/// </summary>
		Rectangle				rcClient;
		/// <summary>
		/// Size of a space in the toolbar font, measured during layout; InitCommandPaint uses half
		/// its width as the text gap.
		/// </summary>
		Size					gap;

#region Constructors

		public ToolBar () :
		base (ElementColor.Toolbar)
		{
			Flags |= BarFlags.PaintBackground;
			Flags |= BarFlags.AdornmentGrabber;
			Flags |= BarFlags.InteractiveOnly;
			Border = DockBorder.None;
			ZOrder = 10;
			AutoSize = true;
		}
		
		internal ToolBar (IFrameAmbient ambient) :
		this ()
		{
			((IRequiresFrameAmbient) this).SetAmbient (ambient);
		}
#endregion

		public override string ToString ()
		{
			return "ToolBar";
		}
		/// <summary>
		/// With NoLayout set the bar is simply hidden rather than laid out.
		/// </summary>
		void UpdateLayout ()
		{
			if ((barFlags & ToolBarFlags.NoLayout) != 0)
			{
				Visible = false;
			}
		}
		
#region IDockablePersist members
		
		/// <summary>
		/// Base bar state is handled first, and newer formats stop there. Items are stored only
		/// when LayoutDirty is set. On the fixup pass nothing is subscribed, so the event is hooked
		/// and the layout rebuilt once, on the final pass.
		/// </summary>
		void IPersistable.Serialize (bool bFixup, IPersistBase pers)
		{
			Serialize (bFixup, pers);
			
			if ((pers.Flags & PersFlags.VersionGreaterThan2) != 0)
			{
				return;
			}
			
			barFlags = (ToolBarFlags) pers.Serialize (
				"Flags",
				barFlags,
				ToolBarFlags.None
				);
			
			commands = (ICommandCollection) pers.Serialize (
				"Commands", commands, null, ObjFlags.None
				);

			if ((barFlags & ToolBarFlags.LayoutDirty) != 0)
			{
				items = (ToolBarItem[]) pers.Serialize (
					"Items", this.items, null, ObjFlags.CanBeNull
					);
				
				// Loaded items must point back to this bar before layout and painting read their
				// commands.
				if (! bFixup && (this.items != null))
				{
					ToolBarItem[] list = this.items;
					
					for (int i = 0; i < list.Length; i++)
					{
						list[i].ToolBar = this;
					}
				}
			}
			
			if (bFixup) return;
			
			// A stored InPopup flag would make OnMouseUp and OnMouseLeave ignore input, so it is
			// cleared.
			barFlags &= ~ToolBarFlags.InPopup;
			// The settings (XML) file holds no commands: the chart hands the bar its own after
			// loading (ChartCommands.Copy2ToolBar sets Commands).
			if (commands == null) return;
			commands.CommandChange += new CommandEventHandler (this.CommandList_Change);
			CommandList_Change ();
		}
		
#endregion
		
#region IEnumerable
		
		IEnumerator IEnumerable.GetEnumerator ()
		{
			if (items == null)
			{
				return (new ToolBarItem[0]).GetEnumerator ();
			}
			
			return (items.GetEnumerator ());
		}
#endregion
		
#region IHitTestElement
		
		IHitTestElement IHitTest.HitTest (int x, int y)
		{
			return this;
		}
		
		HitType IHitTestElement.HitType
		{
			get { return HitType.ToolBar; }
		}
		
		object IHitTestElement.ContextData
		{
			get { return null; }
		}
		
#endregion
		
#region Paint
		
		/// <summary>
		/// Item rectangles are kept relative to the bar, so each one is offset by the paint
		/// rectangle's origin. Items with an empty rectangle (not laid out) are skipped. The
		/// counter always equals the item index, so it matches hilitePos and mouseDownItem
		/// directly.
		/// </summary>
		void PaintList (IGraphicsEx gx, Rectangle cmdRect)
		{
			if (items == null)
			{
				return;
			}
			
			CommandPaint cp;
			CommandPaintFlags flags = InitCommandPaint (out cp);
			ICommandPaint paint = commands.Painter;
			
			paint.SyncSystem (false, CommandStyles.None);
			
			int command = 0;
			
			for (int i = 0; i < items.Length; i++)
			{
				ToolBarItem item = items[i];
				Rectangle r = item.Rect;
				
				if (! r.IsEmpty)
				{
					HiliteFlags hilite = HiliteFlags.None;
					
					if (command == this.hilitePos)
					{
						hilite |= HiliteFlags.On;
					}
					
					if (command == this.mouseDownItem)
					{
						hilite |= HiliteFlags.Pushed;
					}
					
					r.Offset (cmdRect.Location);
					
					paint.Paint (
						commands,
						gx,
						ref r,
						flags,
						item.Command,
						hilite,
						ref cp,
						item.CommandIndex,
						0
						);
				}
				
				command++;
			}
			// Disposes the paint resources that InitCommandPaint created.
			cp.Dispose ();
		}
		
		protected override bool PaintClient (PaintBar paint, ref PaintInfo paintInfo)
		{
			PaintList (paintInfo.gx, paintInfo.r);
			return true;
		}
#endregion
		
#region Events

		protected override int OnBarEvent (BarEvent barEvent, object param)
		{
			switch (barEvent)
			{
				case BarEvent.ChangeClient:
				{
					CommandList_Change ();
					break;
				}
				
				case BarEvent.Init:
				{
					UpdateLayout ();
					break;
				}
				
				case BarEvent.VisibleChanged:
				{
					IAmbient amb = Ambient as IAmbient;
					
					if (amb != null)
					{
						amb.Repaint (RepaintFlags.ScrollChange);
					}
					break;
				}
				
				case BarEvent.ChangeDock:
				{
					// Docking decides the orientation flag that layout, painting and hit testing
					// read.
					if (IsHorizontal)
					{
						barFlags &= ~ToolBarFlags.Vertical;
					}
					else
					{
						barFlags |= ToolBarFlags.Vertical;
					}
					return defaultHei;
				}
			}
			return 0;
		}
#endregion
		
#region Layout
		
#region IBarInfo
		
		bool IBarInfo.DoTooltip ()
		{
			return (barFlags & ToolBarFlags.NoGlyphs) == 0;
		}
		
		/// <summary>
		/// Returns the text of the hovered item, or null when nothing is hovered or the item is a
		/// separator with no command.
		/// </summary>
		string IBarInfo.GetTooltip (Point point)
		{
			if (mouseOverItem < 0)
			{
				return null;
			}
			
			ICommand cmd = items[mouseOverItem].Command;
			
			if (cmd != null)
			{
				return (cmd.Text);
			}
			
			return null;
		}
#endregion

#region IToolBar
		
		internal void SetInitialized ()
		{
			barFlags |= ToolBarFlags.Initialized;
		}
		
		/// <summary>
		/// Virtual lists are left alone. Otherwise the sub-list's selection moves to controlIndex,
		/// and with ChildImage the parent takes the image of the selected child, so the button
		/// shows the current choice.
		/// </summary>
		internal void SyncImageIndex (
			ICommand command, int controlIndex
			)
		{
			if ((command.Style & CommandStyles.VirtualList) != 0)
			{
				return;
			}
			
			ISubCommandList subCommands = command.SubCommands;
			subCommands.SelectedIndex = controlIndex;
			
			if ((command.Style & CommandStyles.ChildImage) != 0)
			{
				command.ImageIndex = commands[subCommands[controlIndex]].ImageIndex;
			}
		}

		/// <summary>
		/// Builds one item per command id and lays them out.
		/// </summary>
		void IToolBar.Init (int[] ids)
		{
			int count = ids.Length;
			
			items = new ToolBarItem[count];
			for (int i = 0; i < count; i++)
			{
				items[i] = new ToolBarItem (this, ids[i]);
			}
			CommandList_Change ();
		}

		bool IToolBar.HasItems
		{
			get { return items != null; }
		}

		ICommandCollection IToolBar.Commands
		{
			get { return commands; }
			// Subscribes to change notifications every time a collection is assigned.
			set
			{
				commands = value;
				commands.CommandChange += new CommandEventHandler (this.CommandList_Change);
			}
		}
		
		bool IToolBar.Dirty
		{
			get { return (barFlags & ToolBarFlags.LayoutDirty) != 0; }
			set
			{
				if (value)
				{
					barFlags |= ToolBarFlags.LayoutDirty;
				}
				else
				{
					barFlags &= ~ToolBarFlags.LayoutDirty;
				}
			}
		}
		
		ICollection IToolBar.Items
		{
			get { return items; }
		}
#endregion
		
		/// <summary>
		/// Uses the command collection's font when set, otherwise the ambient font.
		/// </summary>
		private Font Font
		{
			get
			{
				Font font = commands.Font;
				
				if (font != null) return font;
				
				return Ambient.AmbientFont;
			}
		}
		
		/// <summary>
		/// All item-list edits pass through here, so the layout is marked dirty, which also makes
		/// Serialize store the items.
		/// </summary>
		private void SetItems (ToolBarItem[] items)
		{
			barFlags |= ToolBarFlags.LayoutDirty;
			this.items = items;
			CommandList_Change ();
			Repaint ();
		}
		
		void IPainter.Paint (IGraphicsEx gx, Rectangle rc)
		{
			PaintBackground (gx, rc);
		}
		
		/// <summary>
		/// Builds the shared paint settings for every item. NoGlyphs forces text-only painting, and
		/// the Horz flag is added unless the bar is vertical.
		/// </summary>
		private CommandPaintFlags InitCommandPaint (out CommandPaint paint)
		{
			CommandPaintFlags flags;
			
			Color BackColor = this.BackColor;
			Color colorHilite;
			Color colorShadow;
			
			ChartUtils.GetHiliteShadowColors (
				BackColor,
				out colorHilite,
				out colorShadow
				);
			
			paint.painterBack			= this;
			paint.brushBack = new SolidBrush (BackColor);
			paint.penSeparatorDark		= null;
			paint.penSeparatorLight		= null;
			paint.fontText				= this.Font;
			paint.xGapText				= this.gap.Width / 2;
			paint.brushText				= SystemBrushes.ControlText;
			paint.brushTextDisabled		= new SolidBrush (
														  SystemColors.GrayText
														  );
			paint.cmdStyle				= CommandStyles.None;
			paint.imageGap				= 0;
			
			if ((barFlags & ToolBarFlags.NoGlyphs) != 0)
			{
				paint.cmdStyle |= CommandStyles.ShowTextOnly;
			}
			
			flags = CommandPaintFlags.ComboEdit | CommandPaintFlags.Toolbar;
			
			if ((barFlags & ToolBarFlags.Vertical) == 0)
			{
				flags |= CommandPaintFlags.Horz;
			}
			
			return (flags);
		}
		
		/// <summary>
		/// Fits the command strip to the painter's full button size. It is centred on the cross
		/// axis and inset by the painter's gap on the main axis. Example: a horizontal bar 28 high
		/// with a 22-high button gives an offset of (28-22)/2 = 3.
		/// </summary>
		private void AlignCommands (ref Rectangle cmdRect)
		{
			Size cmdSize = commands.Painter.SizeFull;
			Size cmdGap = commands.Painter.SizeGap;
			int gap;
			
			if ((barFlags & ToolBarFlags.Vertical) != 0)
			{
				gap = (cmdRect.Width - cmdSize.Width) / 2;
				
				cmdRect.X += gap;
				cmdRect.Y += cmdGap.Height;
			}
			else
			{
				gap = (cmdRect.Height - cmdSize.Height) / 2;
				
				cmdRect.X += cmdGap.Width;
				cmdRect.Y += gap;
			}
			cmdRect.Size = cmdSize;
		}
		
		/// <summary>
		/// Gives every item its rectangle along the main axis, with a one-pixel step between items.
		/// It exits early with no items, no ambient or a zero-sized display. A separator gets
		/// SeparatorGap. An image button gets the strip's own main-axis size. A text item gets the
		/// text width plus a letter width, and an owner-drawn item gets the size reported by
		/// OnMeasureItem. Example: horizontal, a 24-wide strip, an image then text 40 wide with
		/// selW 5 gives X = x0 (width 24), then X = x0+25 (width 45).
		/// </summary>
		private void CommandList_Change ()
		{
			if (this.items == null)
			{
				return;
			}
			
			if (Ambient == null)
			{
				return;
			}
			
			this.rcClient = DisplayRectangle;
			
			if ((this.rcClient.Width == 0) || (this.rcClient.Height == 0))
			{
				return;
			}
			
			// The strip is stored back into rcClient, so later mouse tests use the aligned area.
			AlignCommands (ref this.rcClient);

			Rectangle	rc = this.rcClient;
			Graphics	gx = null;
			int			sepGap = this.commands.Painter.SeparatorGap;
			int			szSel = this.commands.Painter.SelectorBox;
			bool		textOnly = (barFlags & ToolBarFlags.NoGlyphs) != 0;
			bool		vertical = (barFlags & ToolBarFlags.Vertical) != 0;
			Font		font = null;
			int			selW = 0;
			
			ToolBarItem[] items = this.items;
			
			for (int i = 0; i < items.Length; i++)
			{
				ToolBarItem item = items[i];
				ICommand cmd = item.Command;
				int length;
				
				if (cmd == null)
				{
					length = sepGap;
				}
				else
				{
					int sel = cmd.ImageIndex;
					
					if (textOnly)
					{
						// In text-only mode the image index is ignored, so only PreferImage can
						// still show an image.
						sel = -1;
					}
					
					bool showImage =
						((sel != -1) || ((cmd.Style & CommandStyles.PreferImage) != 0)) &&
						((cmd.Style & CommandStyles.ShowTextOnly) == 0);
					
					if (showImage)
					{
						length = vertical ? rc.Height : rc.Width;
					}
					else
					{
						// The graphics object and font metrics are created only when the first
						// text item needs measuring, and are reused for the rest. The graphics
						// object is disposed after the loop.
						if (gx == null)
						{
							gx = CreateGraphics ().Graphics;
							font = this.Font;
							this.gap = gx.MeasureString (" ", font).ToSize ();
							selW = gx.MeasureString ("W", font).ToSize ().Width;
							
							// With images shown, the extra text padding is half a letter width
							// instead of a full one.
							if (! textOnly)
							{
								selW /= 2;
							}
						}
						
						if ((cmd.Style & CommandStyles.OwnerDraw) == 0)
						{
							Size size = gx.MeasureString (cmd.Text, font).ToSize ();
							
							length = size.Width + selW;
						}
						else
						{
							int ctl = cmd.ID;
							
							if ((cmd.Style & CommandStyles.ChildImage) != 0)
							{
								// For ChildImage the selected child is measured instead of the
								// parent.
								ctl = cmd.SubCommands[cmd.SubCommands.SelectedIndex];
							}
							
							MeasureItemCmdEventArgs e = new MeasureItemCmdEventArgs (
																					 gx,
																					 font,
																					 ctl,
																					 0
																					 );
							this.commands.OnMeasureItem (e);
							length = vertical ? e.ItemHeight : e.ItemWidth;
						}
					}
					
					// Selector buttons get the painter's selector box added, but only when images
					// are shown.
					if (((cmd.Style & CommandStyles.Selector) != 0) && ! textOnly)
					{
						length += szSel;
					}
				}

				if (vertical)
				{
					item.Rect = new Rectangle (
						rc.X,
						rc.Y,
						rc.Width,
						length
						);

					rc.Y = item.Rect.Bottom + 1;
				}
				else
				{
					item.Rect = new Rectangle (
						rc.X,
						rc.Y,
						length,
						rc.Height
						);
					
					rc.X = item.Rect.Right + 1;
				}
			}
			
			if (gx != null)
			{
				gx.Dispose ();
			}
		}
		
		private void RepaintCommand (int index)
		{
			ToolBarItem			item = items[index];
			Rectangle			rc = item.Rect;
			
			// Grows the area by one pixel per side so the edges of the highlight are redrawn too.
			rc.Inflate (1, 1);
			Repaint (rc);
		}
		
#endregion
		
		/// <summary>
		/// Finds the item that shows the command at collection index cmdIndex. Once the bar is
		/// initialized, it also finds a Selector item whose sub-list contains the command id, and
		/// returns the sub position in ctl. Items with index -1 are skipped. It returns -1 when
		/// nothing matches.
		/// </summary>
		private int FindCommandPos (int cmdIndex, int command, out int ctl)
		{
			ctl = -1;
			
			if (items == null)
			{
				return (-1);
			}
			
			int count = items.Length;
			bool initialized = (barFlags & ToolBarFlags.Initialized) != 0;
			
			for (int i = 0; i < count; i++)
			{
				int index = items[i].CommandIndex;
				
				if (index == -1)
				{
					continue;
				}
				
				if (index == cmdIndex)
				{
					return (i);
				}
				
				if (! initialized)
				{
					continue;
				}
				
				ICommand cmd = commands.GetCommandFromIndex (index);
				
				if ((cmd.Style & CommandStyles.Selector) == 0)
				{
					continue;
				}
				
				ISubCommandList sub = cmd.SubCommands;
				int pos = sub.IndexOf (command);
				
				if (pos == -1)
				{
					continue;
				}
				
				ctl = pos;
				return (i);
			}
			
			return (-1);
		}
		
		/// <summary>
		/// With nothing highlighted, this is a linear search. Otherwise it walks from the
		/// highlighted item toward the pointer and stops once the pointer lies behind the walk.
		/// Example: rects at X 0-23, 24-47 and 48-71, hilitePos 0, x 50: it moves forward, 24-47
		/// misses, 48-71 contains the point, and it returns 2.
		/// </summary>
		private int FindPoint (int x, int y)
		{
			int i;
			int cmdCount = items.Length;
			ToolBarItem item;
			bool vertical = (barFlags & ToolBarFlags.Vertical) != 0;
			int pos = vertical ? y : x;
			
			if (this.hilitePos == -1)
			{
				for (i = 0; i < cmdCount; i++)
				{
					if (items[i].Rect.Contains (x, y))
					{
						return (i);
					}
				}
				return (-1);
			}
			
			i = this.hilitePos;
			item = items[i];
			
			if (item.Rect.Contains (x, y))
			{
				return (i);
			}
			
			bool backward = vertical ? (pos < item.Rect.Top) : (pos < item.Rect.Left);
			
			for (;;)
			{
				if (backward)
				{
					if (--i < 0) return (-1);
				}
				else
				{
					if (++i >= cmdCount) return (-1);
				}
				
				item = items[i];
				
				if (item.Rect.Contains (x, y))
				{
					return (i);
				}
				
				if (backward)
				{
					if (pos >= (vertical ? item.Rect.Bottom : item.Rect.Right))
					{
						return (-1);
					}
				}
				else
				{
					if (pos < (vertical ? item.Rect.Top : item.Rect.Left))
					{
						return (-1);
					}
				}
			}
		}
		
		/// <summary>
		/// Called with the previous position and flags after the fields have changed. It repaints
		/// both the old and the new item, unless nothing changed.
		/// </summary>
		private void Hilite (int command, HiliteFlags hilite)
		{
			if ((this.hilitePos == command) && (this.flgsHilite == hilite))
			{
				return;
			}
			
			if (command != -1)
			{
				RepaintCommand (command);
			}
			
			if (this.hilitePos != -1)
			{
				RepaintCommand (this.hilitePos);
			}
		}

		/// <summary>
		/// Outside the display area it is ignored, unless a button is held. While a button is held,
		/// highlighting stays on the pressed item, and Pushed is shown only while the pointer is
		/// over it. Otherwise the item under the pointer is found. Disabled items get no highlight
		/// unless they are the pressed one.
		/// </summary>
		bool IDockableBarMouse.OnMouseMove (MouseEventArgs args)
		{
			int x = args.X;
			int y = args.Y;

			Rectangle rect = DisplayRectangle;
			
			if ((mouseDownItem == -1) && ! rect.Contains (x, y))
			{
				return false;
			}
			
			if (items == null)
			{
				return false;
			}
			
			bool fCommandStuff;
			
			if ((barFlags & ToolBarFlags.Vertical) != 0)
			{
				fCommandStuff = (x >= rcClient.Left) && (x < rcClient.Right);
			}
			else
			{
				fCommandStuff = (y >= rcClient.Top) && (y < rcClient.Bottom);
			}
			
			int command = this.hilitePos;
			HiliteFlags hilite = this.flgsHilite;
			this.flgsHilite = HiliteFlags.On;
			
			// The pointer is beside the command strip on its cross axis. Only the pressed item, if
			// any, keeps the highlight, and it is drawn unpushed.
			if (! fCommandStuff)
			{
				this.hilitePos = mouseDownItem;
			}
			else if (mouseDownItem != -1)
			{
				if (items[mouseDownItem].Rect.Contains (x, y))
				{
					this.flgsHilite |= HiliteFlags.Pushed;
				}
				this.hilitePos = mouseDownItem;
			}
			else
			{
				this.hilitePos = FindPoint (x, y);
			}
			
			this.mouseOverItem = this.hilitePos;
			
			if ((this.hilitePos != -1) && (this.hilitePos != mouseDownItem))
			{
				ICommand cmd = items[this.hilitePos].Command;
				
				if ((cmd != null) && (cmd.Enabled == false))
				{
					this.hilitePos = -1;
				}
			}
			
			Hilite (command, hilite);
			return true;
		}
		
		/// <summary>
		/// Only a left press over a highlighted item starts a press, so disabled items and gaps
		/// never become pressed.
		/// </summary>
		bool IDockableBarMouse.OnMouseDown (MouseEventArgs args)
		{
			if (args.Button != MouseButtons.Left)
			{
				return (false);
			}

			Rectangle rc = DisplayRectangle;

			if (rc.Contains (args.X, args.Y) == false)
			{
				return (false);
			}
			
			if (this.hilitePos == -1)
			{
				return (false);
			}

			mouseDownItem = this.hilitePos;
			this.flgsHilite = HiliteFlags.On | HiliteFlags.Pushed;

			RepaintCommand (this.hilitePos);

			return (true);
		}

		/// <summary>
		/// The command runs only if the button is released while the pressed item is still shown
		/// pushed. Otherwise the item is just redrawn. Either way the press and the highlight are
		/// cleared.
		/// </summary>
		bool IDockableBarMouse.OnMouseUp (MouseEventArgs args)
		{
			if ((barFlags & ToolBarFlags.InPopup) != 0)
			{
				return (false);
			}
			
			if (this.mouseDownItem == -1)
			{
				return (false);
			}
			
			if (((this.flgsHilite & HiliteFlags.Pushed) != 0) && (this.hilitePos != -1))
			{
				CommandMenuFlags menuFlags = 0;
				ToolBarItem item = this.items[this.hilitePos];
				
				// InPopup stays set while PushCommand runs, so mouse events during a popup are
				// ignored. A popup opens at the item's lower-left corner.
				barFlags |= ToolBarFlags.InPopup;
				
				if ((barFlags & ToolBarFlags.NoGlyphs) != 0)
				{
					menuFlags |= CommandMenuFlags.TopMenu;
				}
				
				commands.PushCommand (
					Control,
					item.CommandIndex,
					item.Command,
					new Point (
					item.Rect.Left,
					item.Rect.Bottom
					),
					null,
					menuFlags
					);
				RepaintCommand (this.hilitePos);

				barFlags &= ~ToolBarFlags.InPopup;
			}
			else if (this.hilitePos != -1)
			{
				RepaintCommand (this.hilitePos);
			}

			this.mouseDownItem = -1;
			this.hilitePos = -1;
			
			return (true);
		}
		
		void IDockableBarMouse.OnMouseLeave ()
		{
			// During a popup the highlight is kept, so the open item still shows as active.
			if ((barFlags & ToolBarFlags.InPopup) == 0)
			{
				if (this.hilitePos != -1)
				{
					RepaintCommand (this.hilitePos);
					this.hilitePos = -1;
				}
			}
		}
		
		void IDockableBarMouse.OnMouseEnter ()
		{
			
		}
		
		void IDockableBarMouse.OnMouseHover ()
		{
			
		}
		
		void IDockableBarMouse.OnCancel ()
		{
			
		}
		
		/// <summary>
		/// Handler for the collection's CommandChange event. An nID of -1 means a general change,
		/// so the whole bar is repainted. Before initialization, changes raised by this bar itself
		/// are ignored for the first command. After it, a Selector hit resyncs its image, and other
		/// changes raised by this bar are not repainted. A second command in nID2 is repainted as
		/// well.
		/// </summary>
		private void CommandList_Change (object sender, CommandsEventArgs evArgs)
		{
			if (this.IgnoreLayout != 0)
			{
				return;
			}
			
			if (evArgs.nID == -1)
			{
				Repaint ();
				return;
			}
			
			bool initialized = (barFlags & ToolBarFlags.Initialized) != 0;
			
			if ((this != evArgs.control) || initialized)
			{
				int ctl;
				int pos = FindCommandPos (evArgs.nPos, evArgs.nID, out ctl);
				
				if (pos != -1)
				{
					if (initialized)
					{
						ICommand cmd = items[pos].Command;
						
						if (((cmd.Style & CommandStyles.Selector) != 0) && (ctl >= 0))
						{
							SyncImageIndex (cmd, ctl);
						}
						else if (this == evArgs.control)
						{
							return;
						}
					}
					
					RepaintCommand (pos);
				}
			}
			
			if (evArgs.nID2 != -1)
			{
				int ctl2;
				int pos2 = FindCommandPos (evArgs.nPos2, evArgs.nID2, out ctl2);
				
				if (pos2 != -1)
				{
					RepaintCommand (pos2);
				}
			}
		}
		
		protected override DockBorder DefaultDockBorder
		{
			get { return (DockBorder.None); }
		}

		protected override DockArea DefaultDock
		{
			get { return DockArea.Top; }
		}
		
		[Browsable(false), DesignerSerializationVisibility (DesignerSerializationVisibility.Hidden)]
		public int Length
		{
			get
			{
				// A bar whose items were dropped (to be rebuilt from the commands) has none.
				return items == null ? 0 : items.Length;
			}
		}
		
		[Browsable(false), DesignerSerializationVisibility (DesignerSerializationVisibility.Hidden)]
		public bool ShowImages
		{
			get
			{
				return (barFlags & ToolBarFlags.NoGlyphs) == 0;
			}
			set
			{
				if (value)
				{
					barFlags &= ~ToolBarFlags.NoGlyphs;
				}
				else
				{
					barFlags |= ToolBarFlags.NoGlyphs;
				}
			}
		}
		
		/// <summary>
		/// Setting an item attaches it to this bar and lays the bar out again, but there is no
		/// repaint here.
		/// </summary>
		[Browsable(false), DesignerSerializationVisibility (DesignerSerializationVisibility.Hidden)]
		public ToolBarItem this[int n]
		{
			get
			{
				return items[n];
			}
			set
			{
				items[n] = value;
				value.ToolBar = this;
				CommandList_Change ();
				barFlags |= ToolBarFlags.LayoutDirty;
			}
		}
		
		[Browsable(false), DesignerSerializationVisibility (DesignerSerializationVisibility.Hidden)]
		public CommandCollection Commands
		{
			get
			{
				return commands as CommandCollection;
			}
		}

		public void Clear ()
		{
			SetItems (null);
		}

		/// <summary>
		/// count is clamped to the end of the array. Example: 5 items, RemoveAt(3, 4) gives last 5
		/// and count 2, and the 3 items before index 3 are kept. A position at or past the end does
		/// nothing.
		/// </summary>
		public void RemoveAt (int position, int count)
		{
			int last;
			int lengthOld = Length;
			
			if (position >= lengthOld)
			{
				return;
			}

			if ((position + count) <= lengthOld)
			{
				last = position + count;
			}
			else
			{
				last = lengthOld;
			}
			count = last - position;

			ToolBarItem[] itemsNew = new ToolBarItem[lengthOld - count];
			
			if (position != 0)
			{
				Array.Copy (items, 0, itemsNew, 0, position);
			}

			if (last != lengthOld)
			{
				Array.Copy (items, last, itemsNew, position, lengthOld - last);
			}
			
			SetItems (itemsNew);
		}

		public void RemoveAt (int position)
		{
			RemoveAt (position, 1);
		}

		/// <summary>
		/// A position past the end appends. With no list yet, an array of position+1 empty items is
		/// made and the item is placed last. This path does not go through SetItems.
		/// </summary>
		public void Insert (int position, ToolBarItem item)
		{
			int lengthOld;
			ToolBarItem[] itemsNew;

			item.ToolBar = this;
			
			if (items == null)
			{
				this.items = new ToolBarItem[position + 1];
				Init (items, 0, position + 1);
				items[position] = item;
				return;
			}

			lengthOld = items.Length;
			
			if (position > lengthOld)
			{
				position = lengthOld;
			}

			itemsNew = new ToolBarItem[lengthOld + 1];
			
			if (position != 0)
			{
				Array.Copy (items, 0, itemsNew, 0, position);
			}
			
			if (position < lengthOld)
			{
				Array.Copy (items, position, itemsNew, position + 1, lengthOld - position);
			}

			itemsNew[position] = item;
			item.ToolBar = this;
			
			SetItems (itemsNew);
		}

		/// <summary>
		/// Fills itemMax slots from itemCount with items that have no command (-1).
		/// </summary>
		private void Init (ToolBarItem[] items, int itemCount, int itemMax)
		{
			for (int i = 0; i < itemMax; i++, itemCount++)
			{
				items[itemCount] = new ToolBarItem (this, -1);
			}
		}

		public int FindCommand (CommandId id)
		{
			return FindCommand ((int) id);
		}

		/// <summary>
		/// Returns the index of the first item whose CommandId equals id, or -1.
		/// </summary>
		public int FindCommand (int id)
		{
			if (this.items == null)
			{
				return (-1);
			}

			int count = 0;

			ToolBarItem[] items = this.items;
			int itemCount = items.Length;
			
			for (int i = 0; i < itemCount; i++)
			{
				ToolBarItem item = items[i];
				
				if (item.CommandId == id)
				{
					return count;
				}
				
				count++;
			}
			
			return (-1);
		}
	}
}
