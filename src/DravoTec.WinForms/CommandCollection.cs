/*
 * Keeps the toolbar command table for a chart. Commands are described by a binary stream read from
 * a resource set and are built on first access, so the array holds nulls until GetCommandAt fills
 * a slot. ICommandCollection.Init must run first: it sets the visible id range (first to last),
 * the reserved id counter and the image strip, which Merge and AppendImage later widen by
 * appending images and commands after the resource ones. A push runs ProcessPushCommand, which
 * updates check, group and selector states, then raises command and change events to subscribed
 * handlers. Serialization writes only commands marked Dirty, steered by the HasSelection and
 * OutOfRange flags that UpdateDirtyFlags sets.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Resources;
using System.Runtime.CompilerServices;
using System.Security.Permissions;
using System.Windows.Forms.Design;
using DravoTec.WinForms.Internal;
using System.Runtime.InteropServices;
using System.Windows.Forms;
namespace DravoTec.WinForms
{	
	/// <summary>
	/// Provides a collection of <see cref="Command"/> objects.
	/// </summary>
	/// <remarks>
	/// <para>In previous versions the CommandCollection class was used as a stand alone control in a DravoTec ToolBarCommand control.</para>
	/// <para>Since verison 6.0, the CommandCollection class holds an internal collection of Command objects that are used in a <see cref="DravoTec.WinForms.Adornments.CommandBar"/> adornment.</para>
	///</remarks>
	[Serializable]
	public sealed class CommandCollection : MarshalByRefObject, ICollection, IDisposable, IPersistable, ICommandCollection
	{
		/// <summary>
		/// resState.resources holds the current resource set, and resState.stream and resState.reader hold the memory
		/// stream and binary reader over its command bytes; Init and Merge replace them, and
		/// Dispose closes the stream and reader.
		/// </summary>
		private ResourceState resState;
		/// <summary>
		/// Number of used slots in commands; slots below it may still be null until GetCommandAt
		/// builds them or after Remove clears them.
		/// </summary>
		private int count;
		/// <summary>
		/// Number of commands described by the resource stream; indices below it map directly to
		/// ids first + index, while indices from it up to count hold merged or added commands that
		/// are found by scanning.
		/// </summary>
		private int resourceCount;
		private Command[] commands;
		/// <summary>
		/// first and last bound the range tested by IsInRange; first is also the id offset of the
		/// resource commands.
		/// </summary>
		private int first;
		private int last;
		/// <summary>
		/// reserved is the first reservable id and next the next free one; ReserveCommands advances
		/// next and ResetReserved moves it back to reserved.
		/// </summary>
		private int reserved;
		private int next;
		/// <summary>
		/// imageStrip is the shared image strip; imageWidth is the width of one image slot, as used in imageWidth * index
		/// and origWidth / imageWidth, and imageHeight is the strip height, both passed with it to the painter.
		/// </summary>
		private Image imageStrip;
		private int imageWidth;
		private int imageHeight;
		/// <summary>
		/// The painter receives the strip through SetImage, supplies Font, and is disposed with the
		/// collection.
		/// </summary>
		private ICommandPaint painter;
		private CommandFlags flags;
		/// <summary>
		/// Static, so shared by every collection: cmdUI shows command menus, and client caches its
		/// IsClient flag, which gates lazy image loading and change events.
		/// </summary>
		private static ICommandUI cmdUI;
		private static bool client;
		private CultureInfo culture;
		private ILinkHost command_host;
		private CommandEventHandler m_eventCommandHandler;
		private CommandEventHandler m_eventCommandChangeHandler;
		private DrawItemCmdEventHandler m_eventDrawItem;
		private MeasureItemCmdEventHandler m_eventMeasureItem;
		private RenderItemCmdEventHandler m_eventRenderItem;

		[EditorBrowsable( EditorBrowsableState.Never )]
		static public ICommandUI CmdUI
		{
			get
			{
				return cmdUI;
			}
			set
			{
				cmdUI = value;
				// value must not be null, since IsClient is read from it; the same UI is also
				// handed to PaintXP.
				client = value.IsClient;
				PaintXP.CommandUi = value;
			}
		}

		/// Constructor
		public CommandCollection()
		{
			// Starts with a PaintXP painter, invariant culture for resource keys and only the
			// Interactive flag; the command array stays null until Init, Add or deserialization
			// sizes it.
			painter = new PaintXP();
			culture = CultureInfo.InvariantCulture;
			flags = CommandFlags.Interactive;
		}
		/// <summary>
		/// Releases the resources associated with this object
		/// </summary>
		/// <remarks>Due to deserialize failure. The command collection may not exists in a project file and might not be created. However, the Dispose can be called multiple time.</remarks>
		public void Dispose()
		{
			// The reader and stream are closed when a reader exists; the painter and image are set
			// to null after disposal, so a second call skips them.
			if (resState.reader != null)
			{
				resState.reader.Close();
				resState.stream.Close();
			}
			if( painter != null )
			{
				painter.Dispose();
				painter = null;
			}
			if( imageStrip != null )
			{
				imageStrip.Dispose();
				imageStrip = null;
			}
		}


		void IPersistable.Serialize( bool save, IPersistBase sb )
		{
			// Nothing is persisted for UI object serialization. Flags are always round-tripped
			// first, and command data follows only if some command was recorded as modified.
			if ((sb.Flags & PersFlags.UIObject) != 0)
			{
				return;
			}
			flags = (CommandFlags) sb.Serialize("Flags", flags, CommandFlags.Interactive);
			if ((flags & (CommandFlags.HasSelection | CommandFlags.OutOfRange)) != 0)
			{
				if (save)
				{
					int max = count;
					int i;
					// With only OutOfRange set, resource commands are skipped: with resourceCount
					// 40 and count 45, only slots 40 to 44 are checked.
					if ((flags & CommandFlags.HasSelection) == 0)
						i = resourceCount;
					else
						i = 0;

					sb.Serialize("CommandCount", ref count, 0);
					for (; i < max; i++)
					{
						Command cmd = commands[i];
						if (cmd == null)
						{
							// Null slots are skipped, since unbuilt or removed commands carry
							// nothing to save.
							continue;
						}
						// Only modified commands are persisted
						if ((((ICommand)cmd).State & CommandStates.Dirty) != 0)
							sb.Serialize("Command", cmd, null, ObjFlags.None);
					}
					// Marks the end of the list
					Command terminator = new Command(this, -1, 0);
					sb.Serialize("Command", terminator, null, ObjFlags.None);
				}
				else
				{
					// The array grows only when the saved count exceeds the current one, but count
					// then takes the saved value even when it is smaller.
					int commandCount = 0;
					sb.Serialize("CommandCount", ref commandCount, 0);
					if (commandCount > count)
						Resize(commandCount);
					count = commandCount;
					while (true)
					{
						// Each command is read into a fresh object and stored at its own saved
						// Position, so slots that were not saved keep what they held, or stay
						// null.
						Command cmd = new Command(this);
						sb.Serialize("Command", cmd, "Command", ObjFlags.None);
						// The terminator written on save has position -1, which is what ends this
						// loop.
						int cmdPosition = ((ICommand)cmd).Position;
						if (cmdPosition == -1)
							break;
						commands[cmdPosition] = cmd;
					}
				}
			}
			// The strip is saved only after ReplaceImage or AppendImage changed it; on load, imageStrip
			// receives the stored picture, so Init later keeps it instead of loading the default.
			if ((flags & CommandFlags.ImageChanged) != 0)
			{
				sb.Serialize("Picture", ref imageStrip);
			}
		}


		/// <summary>
		/// Reads from the current resource set: during Merge that is the temporary set, otherwise
		/// the one given to Init.
		/// </summary>
		private Image Load(string resourceName)
		{
			return ((Image) resState.resources.GetObject(resourceName));
		}


		private void Init()
		{
			// The default strip named Image is loaded only when none exists, so a deserialized or
			// appended strip is kept; imageWidth must already be set by ICommandCollection.Init, since it
			// goes to the painter.
			if (imageStrip == null)
			{
				imageStrip = Load("Image");
			}
			Size imgSize = imageStrip.Size;
			imageHeight = imgSize.Height;
			painter.SetImage(imageStrip, imageWidth, imageHeight);
		}


		private void Resize(int size)
		{
			// Copies the first count slots into a new array; size must be at least count, or
			// Array.Copy throws.
			Command[] newCommands = new Command[size];
			if (commands != null)
			{
				Array.Copy(commands, 0, newCommands, 0, count);
			}
			commands = newCommands;
		}


		/// <summary>
		/// Returns true if the supplied command is in the visible range. 
		/// This is important because some commands (such as external commands) may not be part of visible range but still useable.
		/// </summary>
		/// <param name="index">Adjusted index</param>
		internal bool IsInRange(int index)
		{
			// Both bounds are inclusive: with first 100 and last 140, values 100 and 140 are in
			// range and 99 is not.
			if (index < first)
			{
				return false;
			}
			return (index <= last);
		}

		/// <summary>
		/// Records that a command inside or outside the visible range was modified.
		/// </summary>
		/// <returns>False when tracking of modified commands is suppressed.</returns>
		internal bool UpdateDirtyFlags(int item)
		{
			// While SuppressDirty is set nothing is recorded, so the flags that let Serialize
			// write commands are not raised.
			if ((flags & CommandFlags.SuppressDirty) != 0)
			{
				return false;
			}

			// The flag chosen here decides where Serialize starts scanning: HasSelection scans
			// from 0, OutOfRange alone from resourceCount.
			if (this.IsInRange(item))
				flags |= CommandFlags.HasSelection;
			else
				flags |= CommandFlags.OutOfRange;

			return true;
		}




		internal CultureInfo Culture
		{
			get
			{
				return culture;
			}
		}

		#region ICommandCollection interface
		ICommandPaint ICommandCollection.Painter
		{
			get
			{
				return painter;
			}
			set
			{
				painter = value;
			}
		}

		bool ICommandCollection.DelayedInit(bool duringPainting)
		{
			// Loads the strip lazily, only when none exists and this is a client or the caller is
			// painting; it returns true only when it loaded. Merge, ReplaceImage and AppendImage
			// pass true to force the load before they touch imageStrip.
			if (imageStrip == null)
			{
				if (client || duringPainting)
				{
					Init();
					return true;
				}
			}
			return false;
		}
		/// <summary>
		/// See <see cref="ICommandCollection.Init"/>
		/// </summary>
		void ICommandCollection.Init( ResourceSet res, int iw, int rangeFirst, int rangeLast, int reservedFirst, ILinkHost host )
		{
			// tmp tells a reload from a first load, since it is null only when no resource set was
			// given before.
			ResourceSet tmp = resState.resources;
			resState.resources = res;
			object obj = resState.resources.GetObject( "Commands" );
			byte[] cmdSet;
			// Support for ICommands coded in Base64
			string text = obj as string;
			if (text != null)
			{
				cmdSet = Convert.FromBase64String(text);
			}
			else
			{
				cmdSet = (byte[]) obj;
			}
			// The stream and reader stay open, because GetCommandAt passes resState to each
			// Command it builds later.
			resState.stream = new MemoryStream( cmdSet, false );
			resState.reader = new BinaryReader( resState.stream );
			// With an earlier set and rangeFirst -1, only the texts of already built resource
			// commands change, each keyed by its index as an invariant string, so command 3 reads
			// key "3"; range, count and image stay as they were.
			if( ( tmp != null ) && ( rangeFirst == -1 ) )
			{
				// Reloading with another resource set only updates the texts
				for( int i = 0; i < resourceCount; i++ )
				{
					Command command = this.commands[i];
					if( command != null )
					{
						command.Text = res.GetString( i.ToString( culture ) );
					}
				}
				return;
			}
			// The stream begins with the number of resource commands as an Int32.
			resourceCount = resState.reader.ReadInt32();
			// count is taken from the stream only when nothing was loaded or added before; a count
			// restored by deserialization is kept.
			if( count == 0 )
			{
				count = resourceCount;
			}
			first = rangeFirst;
			// rangeLast -1 makes the range end at resourceCount.
			if( rangeLast != -1 )
			{
				last = rangeLast;
			}
			else
			{
				last = resourceCount;
			}
			// Both counters start at reservedFirst, so reservations begin there.
			next = ( reserved = reservedFirst );
			if( this.commands == null )
			{
				this.commands = new Command[count];
			}
			this.imageWidth = iw;
			Init();
			command_host = host;
		}
        /// <summary>
        /// See <see cref="ICommandCollection.Merge"/>
        /// </summary>
        int ICommandCollection.Merge( ResourceSet tempCommandRes, int Count)
		{
			((ICommandCollection) this).DelayedInit(true);

			// The current resource set, stream and reader are saved, so the merge set can be read
			// through the same Command constructor and the originals restored afterwards.
			ResourceSet tmpRes = resState.resources;
			MemoryStream tmpMem = resState.stream;
			BinaryReader tmpReader = resState.reader;

			resState.resources = tempCommandRes;
			object obj = resState.resources.GetObject("Commands");

			byte[] cmdSet;
			// support microsoft's CompactResourceBuilder's base64 method
			if (obj is string)
			{
				cmdSet = Convert.FromBase64String((string) obj);
			}
			else
			{
				cmdSet = (byte[]) obj;
			}
			resState.stream = new MemoryStream( cmdSet, false );
			resState.reader = new BinaryReader( resState.stream );

			// The merge set's image is appended to the strip; imageStart is the slot where its
			// images begin, and each new command is built with it.
			Image image = Load("Image");
			int imageStart = AppendImage(image);
			image.Dispose();
			
			// We've the reserved ids
			int start = ((ICommandCollection)this).ReserveCommands( Count );
			// New commands take slots from count onward: with count 45 and Count 5, the array
			// grows to 50 and slots 45 to 49 are filled from stream entries 0 to 4, each given the
			// reserved start id.
			int position = count;
			this.Resize(count + Count);

			for (int i = 0; i < Count; i++)
			{
				Command cmd = new Command(this, ref resState, count, i, start, imageStart);
				this.commands[count++] = cmd;
			}

			// Resume the tempCommandRes
			resState.stream.Close();
			resState.reader.Close();
			resState.resources = tmpRes;
			resState.stream = tmpMem;
			resState.reader = tmpReader;

			// The selector pass runs only after every merged command exists and resState is
			// restored; c is called with each selector's own position.
			for (int i = 0; i < Count; i++)
			{
				Command cmd = this.commands[position + i];
				if ((cmd.Style & CommandStyles.Selector) != 0)
				{
					cmd.SubCommands.SetParentIndexes(position + i);
				}
			}

			// The first reserved id of the merged block is returned.
			return start;
		}
		/// <summary>
		/// See <see cref="ICommandCollection.Remove"/>
		/// </summary>
		void ICommandCollection.Remove( int id )
		{
			// The slot is cleared but the array is not compacted; count drops only when the last
			// slot is removed, so holes remain elsewhere and are skipped by lookups.
			int index = findIndex(id);
			if( index != -1 )
			{
				commands[index] = null;
				if( index == count - 1 )
				{
					count--;
				}
			}
		}
		/// <summary>
		/// See <see cref="ICommandCollection.LinkHost"/>
		/// </summary>
		ILinkHost ICommandCollection.LinkHost
		{ 
			get
			{
				return command_host;
			}
		}

		/// <summary>
		/// See <see cref="ICommandCollection.GetCommandIndexFromID"/>
		/// </summary>
		int ICommandCollection.GetCommandIndexFromID(int id)
		{
			return findIndex(id);
		}

		private int findIndex( int id )
		{
			// Resource ids are found by arithmetic: with first 100 and resourceCount 40, id 105
			// maps to index 5. Ids below first, or at or above first + resourceCount, fall through
			// to a linear scan of the merged and added slots, which skips nulls; -1 means not
			// found.
			if( id >= first )
			{
				int index = id - first;
				if ( index < resourceCount )
					return index;
			}

			for (int i = resourceCount; i < count; ++i )
			{
				Command cmd = commands[i];
				if ( cmd != null && cmd.ID == id )
				{
					return i;
				}
			}
			return -1;
		}
		/// <summary>
		/// See <see cref="ICommandCollection.GetCommandFromIndex"/>
		/// </summary>
		Command ICommandCollection.GetCommandFromIndex( int i )
		{	
			return GetCommandAt(i);
		}

		internal Command GetCommandAt( int i )
		{
			// Builds a resource command on first access, with both its position and stream index
			// set to i and first as the id base; i must be below the array length.
			Command command = commands[i];
			if ( command == null ) 
				commands[i] = command = new Command(this, ref resState, i, i, first, 0);
			return (command);
		}
		//----------------------------------------------------------------------
		/// <summary>
		/// See <see cref="ICommandCollection.ProcessPush"/>
		/// </summary>
		int ICommandCollection.ProcessPush( object sender, int index, ICommand cmd, out int cumulativeIndex )
		{
			return ProcessPushCommand( sender, index, cmd, out cumulativeIndex );
		}

		internal int ProcessPushCommand( object sender, int index, ICommand cmd, out int cumulativeIndex )
		{
			// Applies a press and returns the id to report: for a virtual list the negated index,
			// for an exclusive child its selector's id, for a group item the id of its group head,
			// otherwise the command's own id. cumulativeIndex returns the offset inside the group,
			// or the pressed id for exclusive children.
			int id = cmd.ID;
			bool changed = false;
			int old_sel = -1;
			int old_sel_id = -1;
			int result;
			cumulativeIndex = 0;

			// A virtual list stores the negated index as its selection: index 3 gives
			// SelectedIndex -3 and result -3.
			if ((cmd.Style & CommandStyles.VirtualList) != 0)
			{
				cmd.SubCommands.SelectedIndex = -index;
				changed = true;
				result = -index;
			}
			else
			{
				result = id;
				// Only TwoState and Group commands change state; any other command returns its own
				// id and raises no change event.
				if ( (cmd.Style & (CommandStyles.TwoState | CommandStyles.Group)) != 0)
				{
					bool group = (cmd.Style & CommandStyles.Group) != 0;
					ICommand selector;

					// A ParentIndex of 0 is taken as having no parent, which leaves selector null.
					if ( cmd.ParentIndex != 0 )
					{
						selector = GetCommandAt(cmd.ParentIndex);
					}
					else
					{
						selector = null;
					}

					if ((cmd.State & CommandStates.Exclusive) != 0)
					{
						// Only one of the selector's sub commands stays checked
						foreach(int childID in selector.SubCommands)
						{
							// Child ids are mapped back to indices; the first checked child found
							// is unchecked and recorded as the previous selection.
							int childIndex = findIndex(childID);
							ICommand child = GetCommandAt(childIndex);
							if ((child.State & CommandStates.Checked) != 0)
							{
								old_sel = childIndex;
								old_sel_id = childID;
								child.State &= ~CommandStates.Checked;
								break;
							}
						}
						cmd.State |= CommandStates.Checked;
						cumulativeIndex = id;
						result = selector.ID;
					}
					else if (((cmd.State & CommandStates.Checked) != 0) && !group)
					{
						// A checked two state command gets unchecked
						cmd.State &= ~CommandStates.Checked;
					}
					else
					{
						// Example: pressing index 7 in a group whose head is at 4 while item 5 is
						// checked, the backward loop unchecks 5, stops at 4 with cumulativeIndex
						// 3, and the result is the id at 7 - 3 = 4, the head. Without a head
						// before it, cumulativeIndex stays 0.
						if (group)
						{
							// Look backwards up to the group head for the checked item
							for (int i = index; i >= 0; i--)
							{
								ICommand item = GetCommandAt(i);
								if ((item.State & CommandStates.Checked) != 0)
								{
									item.State &= ~CommandStates.Checked;
									old_sel = i;
									old_sel_id = item.ID;
								}
								if ((item.Style & CommandStyles.GroupHead) == CommandStyles.GroupHead)
								{
									cumulativeIndex = index - i;
									break;
								}
							}

							// Then forwards up to the end of the group
							if (old_sel == -1)
							{
								for (int i = index + 1; i < count; i++)
								{
									ICommand item = GetCommandAt(i);
									if ((item.Style & CommandStyles.GroupHead) == CommandStyles.GroupHead)
										break;
									if ((item.Style & CommandStyles.Group) == 0)
										break;
									if ((item.State & CommandStates.Checked) != 0)
									{
										item.State &= ~CommandStates.Checked;
										old_sel = i;
										old_sel_id = item.ID;
										break;
									}
								}
							}
						}

						// The pressed command is checked last, so if the backward loop unchecked
						// it, it ends up checked again.
						cmd.State |= CommandStates.Checked;
						result = commands[cmd.Position - cumulativeIndex].ID;
					}

					changed = true;
					// A parent selector follows the pressed child: its selection becomes the
					// child's position in its sub command list, and with ChildImage it also shows
					// the child's image.
					if ((selector != null) && ((selector.Style & CommandStyles.Selector) != 0))
					{
						selector.SubCommands.SelectedIndex = selector.SubCommands.IndexOf(id);
						if ((selector.Style & CommandStyles.ChildImage) != 0)
						{
							selector.ImageIndex = cmd.ImageIndex;
						}
					}
				}
			}

			// Change events are raised only on a client that has a handler; they carry the pressed
			// position and id, then the previous index and id, or -1 for both when nothing was
			// checked.
			if (changed && client && ((object)m_eventCommandChangeHandler != null))
			{
				pushChangeEvent(sender, cmd.Position, id, old_sel, old_sel_id);
			}

			return result;

		}

		/// <summary>
		/// See <see cref="ICommandCollection.PushCommand"/>
		/// </summary>
		bool ICommandCollection.PushCommand( object sender, int index, ICommand cmd, bool checkSubCommand, IUIObject element )
		{
			int id;
			int shift;
			// Returns true only when the command has sub commands and checkSubCommand is false,
			// telling the caller to show a menu. Otherwise it raises the command event: with the
			// command's own id and the processed result when it has sub commands, or with the
			// result and shift when it has none.
			if (cmd == null)
			{
				return false;
			}

			id = ProcessPushCommand( sender, index, cmd, out shift );
			ISubCommandList subCommands = cmd.SubCommands;
			if ((subCommands != null) && (subCommands.Count != 0))
			{
				// If so, show menu
				if (!checkSubCommand)
				{
					return true;
				}
				RaiseCommandEvent( cmd.ID, id, element );
				return false;
			}
			RaiseCommandEvent( id, shift, element );
			return false;
		}

		/// <summary>
		/// See <see cref="ICommandCollection.PushCommand"/>
		/// </summary>
		void ICommandCollection.PushCommand( object sender, int index, ICommand cmd, Point p, CommandEventHandler handlers, CommandMenuFlags flags )
		{
			// The menu is shown only when the push asked for one.
			if (! ((ICommandCollection)this).PushCommand(sender, index, cmd, false, null))
				return;
			((ICommandCollection) this).ShowCommandMenu(cmd, index, sender, p, handlers, flags, null);
		}
		/// <summary>
		/// See <see cref="ICommandCollection.ShowCommandMenu"/>
		/// </summary>
		void ICommandCollection.ShowCommandMenu( ICommand cmd, int index, object sender, Point p, CommandEventHandler handlers, CommandMenuFlags flags, IUIObject element )
		{
			if ( cmd == null )
			{
				// With no command given, the one at index is fetched or built.
				cmd = GetCommandAt(index);
			}
			// The static cmdUI must have been set through CmdUI before a menu can be shown.
			cmdUI.ShowMenu( sender, p, this, cmd, handlers, flags, m_eventCommandHandler, element );
		}
		/// <summary>
		/// See <see cref="ICommandCollection.ReserveCommands"/>
		/// </summary>
		int ICommandCollection.ReserveCommands(int count)
		{
			// Hands out a block of consecutive ids: with next 500, reserving 5 returns 500 and
			// moves next to 505. No upper bound is checked.
			int result = next;
			next += count;
			return (result);
		}
		/// <summary>
		/// See <see cref="ICommandCollection.ResetReserved"/>
		/// </summary>
		void ICommandCollection.ResetReserved()
		{
			// Later reservations reuse ids from reserved onward.
			next = reserved;
		}
		/// <summary>
		/// See <see cref="ICommandCollection.IgnoreDirty"/>
		/// </summary>
		bool ICommandCollection.IgnoreDirty
		{
			get
			{
				return ((flags & CommandFlags.SuppressDirty) != 0); 
			}
			set
			{
				// Setting this also stops ReplaceImage and AppendImage from marking the image for
				// saving.
				if( value == true )
				{
					flags |= CommandFlags.SuppressDirty;
				}
				else
				{
					flags &= ~CommandFlags.SuppressDirty;
				}
			}
		}

		/// <summary>
		/// See <see cref="ICommandCollection.OnCommandEvent"/>
		/// </summary>
		void ICommandCollection.OnCommandEvent( CommandsEventArgs cea )
		{
			RaiseCommandEvent(cea);
		}

		internal void RaiseCommandEvent( CommandsEventArgs cea )
		{
			if( (object)m_eventCommandHandler != null )
			{
				this.m_eventCommandHandler(this, cea);
			}
		}

		private void RaiseCommandEvent(int id, int param, IUIObject uiObject)
		{
			if ((object)m_eventCommandHandler != null)
			{
				CommandsEventArgs cea = new CommandsEventArgs(id, param);
				cea.uiObject = uiObject;
				m_eventCommandHandler(this, cea);
			}
		}

		/// <summary>
		/// See <see cref="ICommandCollection.OnCommandChange"/>
		/// </summary>
		void ICommandCollection.OnCommandChange( object sender, int index, int newSel, int oldSel, int code )
		{
			pushChangeEvent(sender, index, newSel, oldSel, code);
		}

		private void pushChangeEvent( object sender, int index, int oldSel, int oldSelId, int code )
		{
			if( (object)m_eventCommandChangeHandler != null )
			{
				m_eventCommandChangeHandler( this, new CommandsEventArgs(sender, index, oldSel, oldSelId, code));
			}
		}

		/// <summary>
		/// See <see cref="ICommandCollection.OnDrawItem"/>
		/// </summary>
		void ICommandCollection.OnDrawItem( Graphics g, Font font, int id, int index, int ix, int iy, int width, int height, DrawItemCmdState state, int subId )
		{
			if( (object)m_eventDrawItem != null )
			{
				m_eventDrawItem( this, new DrawItemCmdEventArgs( g, font, new Rectangle( ix, iy, width, height ), id, state, index, subId ) );
			}
		}
		/// <summary>
		/// See <see cref="ICommandCollection.OnMeasureItem"/>
		/// </summary>
		void ICommandCollection.OnMeasureItem(MeasureItemCmdEventArgs e)
		{
			// Both sizes default to 18 logical units scaled to the screen, before handlers get the
			// chance to change them.
			e.ItemWidth = e.ItemHeight = ScaleInfoBase.LogicalToScreen(18);
			if ((object)m_eventMeasureItem != null)
			{
				m_eventMeasureItem(this, e);
			}
		}

		/// <summary>
		/// See <see cref="ICommandCollection.OnRederItem"/>
		/// </summary>
		void ICommandCollection.OnRederItem( RenderItemCmdEventArgs e )
		{
			if( (object)m_eventRenderItem != null )
			{
				m_eventRenderItem( this, e );
			}
		}
		/// <summary>
		/// See <see cref="ICommandCollection.LoadImage"/>
		/// </summary>
		Image ICommandCollection.LoadImage( string imageName )
		{
			return Load( imageName );
		}
		/// <summary>
		/// See <see cref="ICommandCollection.IsReserved"/>
		/// </summary>
		bool ICommandCollection.IsReserved(int id)
		{
			// From reserved inclusive up to next exclusive.
			if ((id >= reserved) && (id < next))
				return true;
			return false;
		}

		/// <summary>
		/// See <see cref="ICommandCollection.Interactive"/>
		/// </summary>
		bool ICommandCollection.Interactive
		{
			get
			{
				return ((flags & CommandFlags.Interactive) != 0);
			}
			set
			{
				if( value == true )
				{
					flags |= CommandFlags.Interactive;
				}
				else
				{
					flags &= ~CommandFlags.Interactive;
				}
			}
		}

		/// <summary>
		/// See <see cref="ICommandCollection.GetGroupHead"/>
		/// </summary>
		int ICommandCollection.GetGroupHead(ICommand cmd, out int groupID)
		{		
			// Walks back from the command's index to the nearest GroupHead and returns its id,
			// with groupID set to the distance, so a command at 7 with its head at 4 gives 3. It
			// returns -1 with groupID 0 when no head precedes it or the id is unknown.
			groupID = 0;
			int position = findIndex(cmd.ID);
			int i = position;
			while( i >= 0 )
			{
				Command command = GetCommandAt(i);
				if( ( command.Style & CommandStyles.GroupHead ) == CommandStyles.GroupHead )
				{
					groupID = position - i;
					return command.ID;
				}
				i--;
			}
			return -1;
		}
		#endregion

		#region Event handling for ToolBarCommand

		/// <summary>
		/// The private events share the delegate fields of the explicit ICommandCollection events,
		/// so a handler added through either is raised by the same calls; only the private
		/// accessors are synchronized on the instance.
		/// </summary>
		private event CommandEventHandler CommandEvent
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add
			{
				this.m_eventCommandHandler += value;
			}

			[MethodImpl(MethodImplOptions.Synchronized)]
			remove
			{
				this.m_eventCommandHandler -= value;
			}
		}

		/// <summary>
		/// Event: CommandChange
		/// </summary>
		/// <remarks>
		/// occurs:	
		///		When user choose one button of the style TwoState in a group.
		///		State change occurs.
		///		When user choose one item of the style Group
		///</remarks>
		private event CommandEventHandler CommandChange
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add
			{
				this.m_eventCommandChangeHandler += value;
			}

			[MethodImpl(MethodImplOptions.Synchronized)]
			remove
			{
				this.m_eventCommandChangeHandler -= value;
			}
		}

		private event DrawItemCmdEventHandler DrawItem
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add
			{
				this.m_eventDrawItem += value;
			}

			[MethodImpl(MethodImplOptions.Synchronized)]
			remove
			{
				this.m_eventDrawItem -= value;
			}
		}

		private event MeasureItemCmdEventHandler MeasureItem
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add
			{
				this.m_eventMeasureItem += value;
			}

			[MethodImpl(MethodImplOptions.Synchronized)]
			remove
			{
				this.m_eventMeasureItem -= value;
			}
		}

		private event RenderItemCmdEventHandler RenderItem
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add
			{
				this.m_eventRenderItem += value;
			}

			[MethodImpl(MethodImplOptions.Synchronized)]
			remove
			{
				this.m_eventRenderItem -= value;
			}
		}

		event CommandEventHandler ICommandCollection.CommandEvent
		{
			add
			{
				this.m_eventCommandHandler += value;
			}

			remove
			{
				this.m_eventCommandHandler -= value;
			}
		}

		event CommandEventHandler ICommandCollection.CommandChange
		{
			add
			{
				this.m_eventCommandChangeHandler += value;
			}

			remove
			{
				this.m_eventCommandChangeHandler -= value;
			}
		}

		event DrawItemCmdEventHandler ICommandCollection.DrawItem
		{
			add
			{
				this.m_eventDrawItem += value;
			}

			remove
			{
				this.m_eventDrawItem -= value;
			}
		}

		event MeasureItemCmdEventHandler ICommandCollection.MeasureItem
		{
			add
			{
				this.m_eventMeasureItem += value;
			}

			remove
			{
				this.m_eventMeasureItem -= value;
			}
		}

		event RenderItemCmdEventHandler ICommandCollection.RenderItem
		{
			add
			{
				this.m_eventRenderItem += value;
			}

			remove
			{
				this.m_eventRenderItem -= value;
			}
		}

		#endregion

		#region Properties

		/// <summary>
		/// The caption font.
		/// </summary>
		public Font Font
		{
			get
			{
				return painter.Font;
			}
			set
			{
				painter.Font = value;
			}
		}


		/// <summary>
		/// Gets the Command object identified by specified commandId.
		/// </summary>
		public Command this[CommandId commandId]
		{
			get
			{
				return (this[(int)commandId]);
			}
		}

		/// <summary>
		/// Gets the Command object identified by specified commandId.
		/// </summary>
		public Command this[int commandId]
		{
			get
			{
				// Resource ids are looked up by offset and built when needed; any other id is
				// found through findIndex and gives null when no command has it.
				if (commandId >= first)
				{
					int i = commandId - first;
					if (i < resourceCount)
						return GetCommandAt(i);
				}
				int j = findIndex(commandId);
				if (j == -1)
					return null;

				return commands[j];
			}
		}

		/// <summary>
		/// Replaces a single image theme.	After updating images's themes. It's needed to update images in
		/// command bar.
		/// </summary>
		/// <remarks>Before using this method, please make sure the Image are the same color depth and also be the same size.</remarks>
		public void ReplaceImage(int index, Image image)
		{
			((ICommandCollection) this).DelayedInit(true);
			// The change is recorded for saving unless dirty tracking is suppressed.
			if ((flags & CommandFlags.SuppressDirty) == 0)
			{
				flags |= CommandFlags.ImageChanged;
			}
			Graphics graphics = Graphics.FromImage(imageStrip);
			// An image index maps to x = imageWidth * index, so with imageWidth 16, index 3 is drawn at x 48 over
			// the strip's full height.
			graphics.DrawImageUnscaled(image, imageWidth * index, 0, image.Width, imageStrip.Height);
			graphics.Dispose();
		}

		/// <summary>
		/// Add a image's theme at the end of this collection
		/// </summary>
		/// <remarks>
		/// By default, we try to fit the same screen dpi in DravoTec, so the rate of updateImage width
		/// and height should be the same
		/// </remarks>
		/// <param name="image">Image that you want to add in this collection</param>
		public int AppendImage(Image image)
		{
			((ICommandCollection) this).DelayedInit(true);
			if ((flags & CommandFlags.SuppressDirty) == 0)
			{
				flags |= CommandFlags.ImageChanged;
			}
			// Builds a wider strip with the old images on the left and the new one after them,
			// both at the old height, then hands it to the painter. The result is the slot where
			// the new images begin: a 640 pixel strip with imageWidth 16 returns 40.
			int origWidth = imageStrip.Width;
			int origHeight = imageStrip.Height;
			int appendWidth = image.Width;
			Bitmap newBitmap = new Bitmap(origWidth + appendWidth, origHeight);
			Graphics newGraphics = Graphics.FromImage(newBitmap);
			newGraphics.DrawImageUnscaled(imageStrip, 0, 0, origWidth, origHeight);
			newGraphics.DrawImageUnscaled(image, origWidth, 0, appendWidth, origHeight);
			newGraphics.Dispose();
			// The old strip is disposed here, so an Image obtained earlier must not be used
			// afterwards.
			imageStrip.Dispose();
			imageStrip = newBitmap;
			painter.SetImage(imageStrip, imageWidth, imageHeight);
			return origWidth/imageWidth;
		}

		/// <summary>
		/// Gets a reference to the image.
		/// </summary>
		/// <remarks>Before call this method. See the remark's note in ReplaceImage. Image must be initialized.</remarks>
		public Image Image
		{
			get
			{
				// Null until the strip has been loaded by Init or DelayedInit, or restored by
				// deserialization.
				return (imageStrip);
			}
		}

		#endregion

		#region methods

		/// <summary>
		/// Adds the array items in the this collection.		  
		/// </summary>
		/// <param name="items">An array that contains the elements to add to the end of the this collection.</param>
		public void AddRange(Command[] items)
		{
			// The array is sized once up front, so Add does not have to grow it for each item.
			Resize(count + items.Length);
			Command[] cmds = items;
			int cString = 0;
			while (cString < cmds.Length)
			{
				this.Add(cmds[cString]);
				cString++;
			}
		}

		/// <summary>
		/// Adds a Command object to the this collection.					  
		/// </summary>
		/// <param name="command">The Command object to add to this collection.</param>
		public void Add(Command command)
		{
			// The array grows by 10 slots when full; each command is attached with its slot index
			// as its position.
			if ((commands == null) || (count == commands.Length))
			{
				Resize(count + 10);
			}
			commands[count] = command;
			command.Attach(this, count);
			count++;
		}

		/// <summary>
		/// Copies the items of this collection to a specified array.
		/// </summary>
		/// <param name="items"></param>
		/// <param name="index"></param>
		public void CopyTo(Command[] items, int index)
		{
			// Copies the whole backing array, including null slots and unused slots beyond count,
			// so the target needs room for its full length.
			commands.CopyTo(items, index);
		}

		/// <summary>
		/// Gets the number of elements contained in this collection object.
		/// </summary>
		public int Count
		{
			get
			{
				// Null slots of unbuilt or removed commands are included.
				return count;
			}
		}

		#endregion Methods

		#region ICollection Members

		IEnumerator IEnumerable.GetEnumerator()
		{
			return new CommandEnumerator(this);
		}

		void ICollection.CopyTo(Array array, int index)
		{
			commands.CopyTo(array, index);
		}

		bool ICollection.IsSynchronized
		{
			get
			{
				// Both values come from the current backing array, which Resize replaces, so
				// SyncRoot changes whenever the array grows.
				return commands.IsSynchronized;
			}
		}

		object ICollection.SyncRoot
		{
			get
			{
				return commands.SyncRoot;
			}
		}

		#endregion
		/// <summary>
		/// Field initialization control flags
		/// </summary>
		[Flags]
		internal enum CommandFlags
		{
			/// <summary>
			/// Default flags value.
			/// </summary>
			None = 0x00,
			/// <summary>
			/// A command in the visible command range was modified
			/// </summary>
			HasSelection = 0x01,
			/// <summary>
			/// The image was replaced or extended and is persisted. Set by Replace or Append Image methods.
			/// </summary>
			ImageChanged = 0x02,
			/// <summary>
			/// A command outside the visible command range was modified
			/// </summary>
			OutOfRange = 0x04,
			/// <summary>
			/// Prevents the tracking of modified commands and images.
			/// </summary>
			SuppressDirty = 0x10,
			/// <summary>
			/// When set, the client manipulates the command bar's commands directly.
			/// </summary>
			Interactive = 0x20,
			/// <summary>
			/// Same value as Interactive.
			/// </summary>
			InteractiveMode = 0x20,
		}
	}
}
