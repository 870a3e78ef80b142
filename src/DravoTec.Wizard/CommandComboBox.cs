/*
 * Fills an owner-drawn combo box with command indexes from a shared command collection and hands
 * all painting and measuring to that collection's painter. SyncItems walks a fixed number of
 * commands or one radio group, keeps those allowed by an expanded parent's sub-command list and by
 * GetGalleryCommandIndex, and selects the checked one. Items hold boxed command indexes, which the
 * draw overrides and GetSelectedGallery cast back.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Design;
using DravoTec.WinForms;
using DravoTec.WinForms.Internal;


namespace DravoTec.Wizard
{
	internal sealed class CommandComboBox : NoKeyUpCombo
	{
		/// <summary>
		/// Command index of gallery value 1; ToGallery subtracts 40 and GetGalleryCommandIndex adds
		/// it back.
		/// </summary>
		public const int GalleryBaseIndex=41;
		const int CommandIDBase=29440;
		const int StyleRadio=2;
		const int StyleRadioGroupStart=6;
		const int StyleSubCommands=8;
		const int StateExpanded=32;
		const CommandPaintFlags DrawFlags=CommandPaintFlags.Combo|CommandPaintFlags.NoSelector|CommandPaintFlags.NoCheck|CommandPaintFlags.List;
		const CommandPaintFlags MeasureFlags=CommandPaintFlags.NoSelector|CommandPaintFlags.NoCheck|CommandPaintFlags.List;
		const CommandPaintFlags TextFlag=CommandPaintFlags.Text;
		const CommandPaintFlags EditFlag=CommandPaintFlags.ComboEdit;
		ICommandCollection m_commands;
		/// <summary>
		/// When false, TextFlag is added to both the draw and measure flags.
		/// </summary>
		bool m_drawIcons;

		public CommandComboBox(ICommandCollection ownerCommands) {
			DrawMode=DrawMode.OwnerDrawFixed;
			m_commands=ownerCommands;
		}

		public bool GetSuspendSelection() {
			return m_drawIcons;
		}

		public void SetSuspendSelection(bool value) {
			m_drawIcons=value;
		}

		internal void SyncItems(int parentIndex,int firstIndex,int count,bool excludeBar) {
			ComboBox.ObjectCollection items=Items;
			ISubCommandList subCmds=null;
			int startIndex=firstIndex;
			if(parentIndex!=-1) {
				Command parent=m_commands.GetCommandFromIndex(parentIndex);
				// Only an expanded parent with sub-commands narrows the list; otherwise subCmds
				// stays null and every walked command passes this test.
				if(((int)parent.Style&StyleSubCommands)!=0 && ((int)((ICommand)parent).State&StateExpanded)!=0)
					subCmds=parent.SubCommands;
			}
			int processed=0;
			do {
				Command command=m_commands.GetCommandFromIndex(firstIndex);
				// A count of -1 walks one radio group: it stops at the first non-radio command, or
				// at a later command that starts a new group.
				if(count==-1) {
					if(command==null || ((int)command.Style&StyleRadio)==0)
						break;
					if(((int)command.Style&StyleRadioGroupStart)==StyleRadioGroupStart && processed!=0)
						break;
				}
				bool include;
				if(subCmds==null)
					include=true;
				else {
					include=false;
					int id=command.ID;
					foreach(int subID in subCmds) {
						if(subID==id) {
							include=true;
							break;
						}
					}
				}
				// Example: with startIndex 41 and command ID 29481, the gallery is
				// 29481-29440-41+1 = 1.
				Gallery gallery=(Gallery)(command.ID-CommandIDBase-startIndex+1);
				if(GetGalleryCommandIndex(gallery,!excludeBar)==-1)
					include=false;
				if(include) {
					int index=items.Add(firstIndex);
					// When several added commands are checked, the last one stays selected.
					if(command.Checked)
						this.SelectedIndex=index;
				}
				firstIndex++;
				processed++;
			} while(count==-1 || processed<count);
			if(subCmds==null)
				return;
			// Sub-commands outside the walked range are appended afterwards without the gallery
			// filter; Contains skips those the loop already added.
			foreach(int subID in subCmds) {
				int subCmdIndex=m_commands.GetCommandIndexFromID(subID);
				if(items.Contains(subCmdIndex))
					continue;
				Command subCommand=m_commands.GetCommandFromIndex(subCmdIndex);
				int index=items.Add(subCmdIndex);
				if(subCommand.Checked)
					this.SelectedIndex=index;
			}
		}

		protected override void OnDrawItem(DrawItemEventArgs e) {
			int index=e.Index;
			if(index==-1)
				return;
			int commandIndex=(int)Items[index];
			Command command=m_commands.GetCommandFromIndex(commandIndex);
			CommandPaintFlags flags=DrawFlags;
			if(!m_drawIcons) {
				flags|=TextFlag;
			}
			// EditFlag marks painting of the closed combo's edit area rather than a drop-down row.
			if( (e.State&DrawItemState.ComboBoxEdit)!=0) {
				flags|=EditFlag;
			}
			m_commands.Painter.OnDrawItem(m_commands,CreateDrawItemArgs(e,null,commandIndex),flags,command,commandIndex);
		}

		protected override void OnMeasureItem(MeasureItemEventArgs e) {
			int index=e.Index;
			if(index==-1)
				return;
			int commandIndex=(int)Items[index];
			Command command=m_commands.GetCommandFromIndex(commandIndex);
			CommandPaintFlags flags=MeasureFlags;
			if(!m_drawIcons) {
				flags|=TextFlag;
			}
			m_commands.Painter.OnMeasureItem(m_commands,CreateMeasureItemArgs(e,null,commandIndex,e.Index),flags,command,commandIndex);
		}
		
		/// <summary>
		/// Copies one 16x16 tile from the collection's horizontal image strip; image index 3 reads
		/// source x 48 to 63. Returns null unless the collection is a CommandCollection.
		/// </summary>
		public Bitmap GetCommandImage(int cmdIndex) {
			Command command=m_commands.GetCommandFromIndex(cmdIndex);
			int imageIndex=command.ImageIndex;
			CommandCollection coll=m_commands as CommandCollection;
			if(coll==null)
				return null;
			Image commandImage=coll.Image;
			Bitmap bitmap=new Bitmap(16,16);
			Graphics gr=Graphics.FromImage(bitmap);
			gr.DrawImage(commandImage,new Rectangle(0,0,16,16),imageIndex*16,0,16,16,GraphicsUnit.Pixel);
			gr.Dispose();
			return bitmap;
		}
		
		internal DrawItemCmdEventArgs CreateDrawItemArgs(DrawItemEventArgs e,Font font,int cmdIndex) {
			return new DrawItemCmdEventArgs(e.Graphics,font,e.Bounds,e.Index,ToCmdState(e.State),cmdIndex,0);
		}

		/// <summary>
		/// The command painter's item state for a list item's draw state.
		/// </summary>
		static DrawItemCmdState ToCmdState(DrawItemState state) {
			DrawItemCmdState cmdState = DrawItemCmdState.None;
			if ((state & DrawItemState.ComboBoxEdit) != 0)
				cmdState |= DrawItemCmdState.ComboBoxEdit;
			if ((state & (DrawItemState.Disabled | DrawItemState.Grayed)) != 0)
				cmdState |= DrawItemCmdState.Disabled;
			if ((state & DrawItemState.Selected) != 0)
				cmdState |= DrawItemCmdState.Selected;
			return cmdState;
		}
		
		internal MeasureItemCmdEventArgs CreateMeasureItemArgs(MeasureItemEventArgs e,Font font,int cmdIndex,int itemIndex) {
			return new MeasureItemCmdEventArgs(e.Graphics,font,cmdIndex,itemIndex);
		}
		
		internal Gallery GetSelectedGallery() {
			return (Gallery)((int)SelectedItem-GalleryBaseIndex+1);
		}
		
		internal static Gallery ToGallery(int id) {
			return (Gallery)(id-GalleryBaseIndex+1);
		}
		
		/// <summary>
		/// Only the listed galleries, plus bar when allowBar is true, map to a command index; any
		/// other gives -1, which makes SyncItems leave that command out.
		/// </summary>
		internal static int GetGalleryCommandIndex(Gallery gallery,bool allowBar) {
			switch(gallery) {
				case Gallery.Lines:
				case Gallery.Area:
				case Gallery.Scatter:
				case Gallery.Curve:
				case Gallery.Step:
				case Gallery.CurveArea:
					return (int)gallery+GalleryBaseIndex-1;
				case Gallery.Bar:
					if(allowBar)
						return (int)gallery+GalleryBaseIndex-1;
					break;
			}
			return -1;
		}
	}
}
