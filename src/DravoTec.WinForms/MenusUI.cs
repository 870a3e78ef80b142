/*
 * Turns a command tree into a WinForms context menu and shows it over a window. ContextMenuUI
 * builds a fresh ContextMenu on each ShowMenu call and hands population to CommandMenuItem. It
 * reports system menu metrics for sizing. CommandItem captures, at construction, a command's
 * style, handlers and id, and derives the paint flags used for its menu.
 */
using System.Windows.Forms;
using System.Drawing;
using System.Resources;

using DravoTec.WinForms.Internal;
using MenuStyles=DravoTec.WinForms.CommandStyles;

namespace DravoTec.WinForms 
{
	internal sealed class ContextMenuUI :
		ICommandUI
	{
		private static ContextMenu BuildCtxMenu(ICommandCollection commands, 
			ICommand root,
			CommandEventHandler entry,
			CommandMenuFlags flags,
			CommandEventHandler notify, 
			IUIObject uiObject)
		{
			ContextMenu menu = new ContextMenu();
			// The painter style is synced to the root's style before population, so the items are
			// created under that style; the ExternalHandler bit is passed on as a plain bool.
			CommandMenuItem.SyncPainterStyle (commands, root.Style);
			CommandMenuItem.PopulateMenu (commands, root, menu,
				entry, (flags & CommandMenuFlags.ExternalHandler) != 0,
				notify, uiObject);

			return menu;
		}

		void ICommandUI.ShowMenu(object window, Point pt, 
			ICommandCollection commands, 
			ICommand root,
			CommandEventHandler entry, 
			CommandMenuFlags flags,
			CommandEventHandler notify, 
			IUIObject uiObject)
		{
			ContextMenu menu = BuildCtxMenu (
				commands, root, entry, flags, notify, uiObject);
			// A window handle is resolved to its Control; without a Control the menu is not shown.
			Control control = window as Control;
			if (control == null && window is System.IntPtr)
				control = Control.FromHandle ((System.IntPtr) window);
			if (control == null)
				return;
			menu.Show (control, pt);
		}

		/// <summary>
		/// Comes from current system settings, not from the root command's style.
		/// </summary>
		Font ICommandUI.MenuFont
		{
			get
			{
				return SystemInformation.MenuFont;
			}
		}

		Size ICommandUI.MenuCheckSize 
		{
			get 
			{
				return SystemInformation.MenuCheckSize;
			}
		}

		bool ICommandUI.IsClient
		{
			get { return true; }
		}
	}

	internal sealed class CommandItem 
	{
		internal MenuStyles				Style; 
		internal ICommandCollection		Collection;
		internal CommandPaintFlags		PaintFlags;
		internal ICommand				Command;
		internal CommandEventHandler	ClickHandler;
		internal CommandEventHandler	ExtraHandler;
		internal int					Id;
		internal bool					OwnerDraw;
		internal bool					ExternalHandler;
		internal IUIObject				UiObject;

		public CommandItem(
			ICommandCollection	cmds, 
			ICommand			root,
			CommandEventHandler	entry,
			bool				externalHandler, 
			CommandEventHandler notify,
			IUIObject			uiObject)
		{
			this.Collection			= cmds;
			this.Command			= root;
			this.Style				= root.Style;
			this.ClickHandler		= entry;
			this.ExtraHandler		= notify;
			this.Id					= root.ID;
			// OwnerDraw starts from the style bit but is forced on below for VirtualList, even
			// without OwnerDraw set.
			this.OwnerDraw			= (this.Style & MenuStyles.OwnerDraw) != 0;
			this.ExternalHandler	= externalHandler;
			this.UiObject			= uiObject;

			// List, NoSelector, MenuBar and Text are always set; later steps add or remove bits.
			// Example: VirtualList|PreferImage with an entry handler gives
			// List|NoSelector|Text|NoImage|NoListSel|MenuFixes, because PreferImage clears
			// MenuBar.
			this.PaintFlags		= CommandPaintFlags.List;
			this.PaintFlags		|= CommandPaintFlags.NoSelector;
			this.PaintFlags		|= CommandPaintFlags.MenuBar;
			this.PaintFlags		|= CommandPaintFlags.Text;

			if ((this.Style & MenuStyles.VirtualList) != 0) 
			{
				this.PaintFlags |= CommandPaintFlags.NoImage;
				this.OwnerDraw = true;
			} 
			else 
			{
				this.PaintFlags |= CommandPaintFlags.ComboEdit;
			}

			if (entry != null) 
			{
				this.PaintFlags |= CommandPaintFlags.NoListSel;
			}

			if ((this.Style & MenuStyles.PreferImage) != 0) 
			{
				this.PaintFlags |= CommandPaintFlags.MenuFixes;
				this.PaintFlags &= ~CommandPaintFlags.MenuBar;
			}
		}
	}
}
