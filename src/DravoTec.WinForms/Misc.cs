/*
 * Command holds one entry's text, image index, id, state flags, style flags and an optional list
 * of child ids, and reports changes to the CommandCollection that owns it. Text, image and style
 * setters go through AddState, which marks the command Changed only when the owner's
 * UpdateDirtyFlags accepts its id. Enabled changes call OnCommandChange, and Checked changes go
 * through ProcessPushCommand. A command can be read from a resource stream of four-integer
 * records, with its text taken from a resource string. SubCommandCollection keeps child ids in a
 * list, or in virtual mode asks the owner for a count through a FillSubCommands event. Adding ids
 * under a Selector command flags the children as grouped under it.
 */
using System;
using System.Collections;
using DravoTec.WinForms.Internal;
namespace DravoTec.WinForms
{
	/// <include file='Doc/Misc.xml' path='//class[@name="Command"]/item[1]' />
	public sealed class Command : ICommand, IPersistable
	{
		string			text;
		int				imageIndex;
		int				id;
		/// <summary>
		/// Bit flags: Disabled and Checked back the public properties, while Changed and Modified
		/// are added through AddState.
		/// </summary>
		CommandStates	nState  = 0;
		CommandStyles	nStyle  = CommandStyles.None;
		SubCommandCollection	objSubCommands;
		int				position;
		/// <summary>
		/// Owning collection; while it is null, AddState and the change notifications do nothing.
		/// </summary>
		CommandCollection obj;
		/// <summary>
		/// For SelectorChild entries this is the parent's index, set from the resource count field
		/// or by SetParentIndexes.
		/// </summary>
		int				parentIndex;
		string			bszScript;
		bool			generatePostBack;

		/// <include file='Doc/Misc.xml' path='//class[@name="Command"]/constructor[@name="Command" and count(param)=1]/doc' />
		public Command( int id)
		{
			// Only the id is set, so until Attach the command has no owner and Predefined returns
			// true.
			this.id   = id;
		}

		internal Command( CommandCollection obj, int pos, int id): this(id)
		{this.obj = obj;position = pos;}

		/// <summary>
		/// Leaves id at 0 until Serialize reads it.
		/// </summary>
		internal Command( CommandCollection obj)
		{
			this.obj = obj;
		}

		/// <summary>
		/// The stored id is _id + offset. The stream starts with a 4-byte header followed by
		/// 16-byte records, one per offset; for example, offset 3 seeks to 4 + 3*16 = 52.
		/// </summary>
		internal Command( CommandCollection _obj, ref ResourceState _locator, int currentLocation, int offset, int _id, int imageOffset):this(_id + offset)
		{
			obj      = _obj;
			position = currentLocation;

			// The four reads below depend on this seek and must stay in order: image, style, table
			// position, count.
			_locator.stream.Position = 4 + (offset * 4 * 4);

			imageIndex = _locator.reader.ReadInt32();
			// -1 means no image and is kept; any other value is shifted, e.g. stored 2 with
			// imageOffset 10 gives 12.
			if (imageIndex != -1)
				imageIndex += imageOffset;

			nStyle	   = (CommandStyles) _locator.reader.ReadInt32();

			// Position of this entry's child id table, used only for a positive count on a
			// non-SelectorChild entry.
			int pos = _locator.reader.ReadInt32();
				
			int subCommandCount = _locator.reader.ReadInt32();

			if (subCommandCount != 0)
			{
				// For a SelectorChild the count field holds the parent index instead of a count.
				if ((nStyle & CommandStyles.SelectorChild) != 0)
				{
					parentIndex = subCommandCount;
				}
				else if (subCommandCount >= 0)
				{
					// obj is assigned above, so the lazily created collection gets the right
					// owner.
					SubCommandCollection subcoll = SubCommands;

					// This seek leaves the reader outside the record table.
					_locator.stream.Position = pos;

					for (int i=0; i<subCommandCount; i++)
					{
						// Stored child ids are relative to _id, not _id + offset; e.g. stored 5
						// with _id 100 gives 105, and -1 is kept unchanged.
						int subId = _locator.reader.ReadInt32();
						if (subId != -1)
							subId += _id;
						subcoll.SetItem( i, subId);
					}
				}
				else
				{
					// A negative count selects virtual mode; for example, -4 gives a virtual count
					// of 4 and an empty list.
					SubCommands.ResetVirtual( -subCommandCount);
				}
			}
			// The resource key is the offset formatted with obj.Culture, so obj must not be null
			// here.
			text = _locator.resources.GetString(offset.ToString(obj.Culture));
		}

		void IPersistable.Serialize( bool writing, IPersistBase stream)
		{
			// Only Pos is written for a command whose position is 0 or less, so its other fields
			// do not round-trip.
			stream.Serialize( "Pos", ref position, 0);

			if (position>0)
			{
				stream.Serialize( "ID", ref id, 0);
				stream.Serialize( "Text", ref text);
				stream.Serialize( "Picture", ref imageIndex, 0);
				stream.Serialize( "Script", ref(bszScript));
				nState	  = (CommandStates) stream.Serialize( "State", nState, CommandStates.None);
				nStyle	  = (CommandStyles) stream.Serialize( "Style", nStyle, CommandStyles.None);
				objSubCommands = (SubCommandCollection) stream.Serialize( "SubCommands", objSubCommands, "SubCommandCollection", ObjFlags.None);
				// Older files lack this value, and it keeps its default false.
				if (stream.FileVersion >= 2)
					stream.Serialize( "GeneratePostBack", ref generatePostBack, false);
				if (writing == false)
				{
					// Owner and id are not persisted with the child list, so they are linked again
					// after reading.
					if (objSubCommands != null)
					{
						objSubCommands.Commands = obj;
						objSubCommands.CommandId= id;
					}
				}
			}
		}

		/// <summary>
		/// Owner and position are set first because AddState and ProcessPushCommand use them.
		/// </summary>
		internal void Attach( CommandCollection _obj, int pos)
		{
			obj	 = _obj;
			position = pos;
			AddState( CommandStates.None);

			// A command that is already checked is passed to the collection so it handles that
			// state.
			if (Checked)
			{
				int result;
				obj.ProcessPushCommand(null, position, this, out result);
			}
		}

		/// <summary>
		/// With CommandStates.None only Changed is added, and nothing is added without an owner or
		/// when UpdateDirtyFlags rejects the id.
		/// </summary>
		internal void AddState( CommandStates state)
		{
			if (obj == null)
				return;

			if (!obj.UpdateDirtyFlags( id))
				return;

			nState |= state | CommandStates.Changed;
		}

		/// <summary>
		/// These interface members write fields directly, without AddState or notifications, unlike
		/// the public setters.
		/// </summary>
		CommandStates ICommand.State
		{
			get{return nState;}
			set{nState = value;}
		}
		ISubCommandList ICommand.SubCommands
		{
			get{return objSubCommands;}
		}
		ICommandCollection ICommand.Commands
		{
			get{return obj;}
		}
		int ICommand.ParentIndex
		{
			get{return parentIndex;}
			set{parentIndex = value;}
		}
		int ICommand.Position
		{
			get{return position;}
		}
		int ICommand.ImageIndex
		{
			get{return imageIndex;}
			set{imageIndex = value;}
		}
		string ICommand.Text
		{
			get{return text;}
			set{text = value;}
		}

		/// <include file='Doc/Misc.xml' path='//class[@name="Command"]/method[@name="ToString" and count(param)=0]/doc' />
		override public string ToString()
		{
			return text;
		}

		/// <include file='Doc/Misc.xml' path='//class[@name="Command"]/property[@name="Enabled" ]/item[1]' />
		public bool Enabled
		{
			get
			{
				return (nState & CommandStates.Disabled) == 0;
			}
			set
			{
				// OnCommandChange runs only when the Disabled bit actually flips, so setting the
				// current value sends nothing.
				if (value == true)
				{
					if ((nState & CommandStates.Disabled) !=0)
					{
						nState &= (~CommandStates.Disabled);
						if (obj != null)
							((ICommandCollection)obj).OnCommandChange( this, position, id, -1, -1);
					}
				}
				else
				{
					if ((nState & CommandStates.Disabled) == 0)
					{
						nState |= CommandStates.Disabled;
						if (obj != null)
							((ICommandCollection)obj).OnCommandChange( this, position, id, -1, -1);
					}
				}
			}
		}
		/// <include file='Doc/Misc.xml' path='//class[@name="Command"]/property[@name="Checked" ]/item[1]' />
		public bool Checked
		{
			get	
			{
				if ((nState & CommandStates.Checked) == 0)
					return false;
				return true;
			}
			set
			{
				// This setter never changes nState itself; it calls ProcessPushCommand only when
				// the requested value differs from the current one.
				if ((nState & CommandStates.Checked) == 0)
				{
					if (value==true)
					{
						if (obj!=null)
						{
							int result;
							obj.ProcessPushCommand(null, position, this, out result);
						}
					}
				}
				else
				if ((nState & CommandStates.Checked) !=0)
				{
					if (value==false)
					{
						if (obj!=null)
						{
							int result;
							obj.ProcessPushCommand(null, position, this, out result);
						}
					}
				}
			}
		}

		/// <include file='Doc/Misc.xml' path='//class[@name="Command"]/property[@name="ID" ]/item[1]' />
		/// <include file='Doc/Examples.xml' path='//class[@name="Command"]/property[@name="ID" ]/example[1]' />
		public int ID
		{
			get
			{
				return id;
			}
		}

		/// <include file='Doc/Misc.xml' path='//class[@name="Command"]/property[@name="ImageIndex" ]/item[1]' />
		public int ImageIndex
		{
			get
			{
				return imageIndex;
			}
			set
			{
				// Marks the command Changed through AddState.
				imageIndex = value;
				AddState( CommandStates.None);
			}
		}
		/// <include file='Doc/Misc.xml' path='//class[@name="Command"]/property[@name="Text" ]/item[1]' />
		public string Text
		{
			get
			{
				return text;
			}
			set
			{
				text = value;
				AddState( CommandStates.None);
			}
		}

		/// <include file='Doc/Misc.xml' path='//class[@name="Command"]/property[@name="Style" ]/item[1]' />
		public CommandStyles Style
		{
			get
			{
				return nStyle;
			}
			set
			{
				nStyle = value;
				AddState( CommandStates.None);
			}
		}
		/// <include file='Doc/Misc.xml' path='//class[@name="Command"]/property[@name="SubCommands" ]/item[1]' />
		/// <include file='Doc/Examples.xml' path='//class[@name="Command"]/property[@name="SubCommands" ]/example[1]' />
		public SubCommandCollection SubCommands
		{
			get
			{
				// Created with the current id and owner; if obj is null here, Add and Insert throw
				// until the collection's owner is set.
				if (objSubCommands==null)
					objSubCommands = new SubCommandCollection( id, obj);
				return objSubCommands;
			}
		}

		/// <include file='Doc/Misc.xml' path='//class[@name="Command"]/property[@name="Predefined" ]/item[1]' />
		public bool Predefined
		{
			get
			{
				// An unattached command counts as predefined; otherwise the owner decides from the
				// id.
				return obj==null || obj.IsInRange( id);
			}
		}
	}

	/// <include file='Doc/Misc.xml' path='//class[@name="SubCommandCollection"]/item[1]' />
	public sealed class SubCommandCollection : ISubCommandList, IPersistable , ICollection
	{
		/// <summary>
		/// Boxed int command ids; -1 entries are allowed and are skipped by the grouping code.
		/// </summary>
		ArrayList classList;
		int iSelected;
		/// <summary>
		/// -1 means list mode; any other value is the cached virtual count.
		/// </summary>
		int nVirtual;

		int id;
		CommandCollection	objParent;

		/// <include file='Doc/Misc.xml' path='//class[@name="SubCommandCollection"]/constructor[1]' />
		public SubCommandCollection()
		{
			classList = new ArrayList();
			iSelected = -1;
			nVirtual  = -1;
		}

		internal SubCommandCollection( int id, CommandCollection obj): this()
		{
			this.objParent	= obj;
			this.id			= id;
		}

		void IPersistable.Serialize( bool writing, IPersistBase stream)
		{
			// Items is persisted as an int array, and reading appends it to the current list.
			stream.Serialize( "VirtualCount", ref nVirtual, -1);
			if (writing)
			{
				int []ids = (int[])classList.ToArray(typeof(int));
				stream.Serialize( "Items", ids, null, ObjFlags.Array);
			}
			else
			{
				int []ids = (int[])stream.Serialize( "Items", null, null, ObjFlags.Array);
				classList.AddRange(ids);
			}
		}

		/// <summary>
		/// Each read raises FillSubCommands and caches the handler's answer; e.g. with a cached 4
		/// and nID2 set to 6, it returns 6 and nVirtual becomes 6. It needs objParent.
		/// </summary>
		private int VirtualCount
		{
			get
			{
				CommandsEventArgs p = new CommandsEventArgs( id, nVirtual);
				p.nNotify = CommandEventNotify.FillSubCommands;
				objParent.RaiseCommandEvent( p);
				return nVirtual = p.nID2;
			}
		}

		/// <summary>
		/// Overwrites an existing slot, otherwise inserts; with two items, position 2 appends,
		/// while position 5 makes ArrayList.Insert throw.
		/// </summary>
		internal void SetItem( int position, int item)
		{
			if (position < classList.Count)
				classList[position] = item;
			else
				classList.Insert(position, item);
		}

		/// <summary>
		/// Switches to virtual mode, drops any listed ids and selects index 0.
		/// </summary>
		internal void ResetVirtual( int count)
		{
			nVirtual = count;
			classList.Clear();
			iSelected = 0;
		}

		internal int CommandId
		{
			get
			{
				return id;
			}
			set
			{
				id = value;
			}
		}
		internal CommandCollection Commands
		{
			get
			{
				return objParent;
			}
			set
			{
				objParent = value;
			}
		}
		/// <summary>
		/// Returns the cached count without raising the event.
		/// </summary>
		int ISubCommandList.VirtualCount
		{
			get
			{
				return nVirtual;
			}
		}

		private void invalidate()
		{
			// With an owner, the owning command is looked up by id and marked Modified.
			if (objParent == null)
				return;
			objParent[id].AddState( CommandStates.Modified);
		}

		/// <summary>
		/// Only under a Selector owner, every listed id gets the owner's index as ParentIndex and
		/// the new item gets Group and SelectorChild.
		/// </summary>
		private void checkGroups( int item)
		{
			if (item == -1)
				return;

			Command c = objParent[id];
			if ((c.Style & CommandStyles.Selector) != 0) //is popup
			{
				int parent = ((ICommandCollection)objParent).GetCommandIndexFromID( id);
				SetParentIndexes( parent);
				objParent[item].Style |= CommandStyles.Group | CommandStyles.SelectorChild;
			}
		}

		internal void SetParentIndexes( int parent)
		{
			foreach (int subitem in classList)
			{
				if (subitem == -1)
					continue;
				ICommand menu = objParent[subitem];
				// Set through ICommand, so this does not mark the child dirty.
				menu.ParentIndex = parent;
				menu.State |= CommandStates.GroupItem;
			}
		}

		private void checkCommand( int item)
		{
			// Add and Insert require an owner even when the id is -1.
			if (objParent == null)
				throw new InvalidOperationException( "The command must be added to the Commands collection");

			if (item == -1)
				return;

			if (objParent[item] == null)
				throw new ArgumentOutOfRangeException( "commandId");
		}

		public int this[int n]
		{
			get 
			{
				// In virtual mode an index maps to itself, using the cached count; e.g. with count
				// 3, this[1] is 1 and this[3] is -1. Out-of-range reads return -1 instead of
				// throwing.
				if (nVirtual != -1)
					return (n < nVirtual) ? n : -1;
				if (n >= classList.Count)
					return -1;
				return (int) classList[n];
			}
			set
			{
				// Unlike Add, the setter does not run checkCommand.
				invalidate();
				SetItem( n, value);
				checkGroups( value);
			}
		}

		/// <include file='Doc/Misc.xml' path='//class[@name="SubCommandCollection"]/property[@name="SelectedIndex" and count(param)=0]/item[1]' />
		public int SelectedIndex
		{
			get
			{
				return iSelected;
			}
			set
			{
				// Clamped into [0, Count-1]; with Count 5, 9 gives 4 and -2 gives 0, and an empty
				// list gives 0.
				iSelected = Math.Max( Math.Min( value, this.Count-1), 0);
			}
		}

		void ICollection.CopyTo( Array array, int index)
		{
			// Copies only the stored list, even in virtual mode.
			classList.CopyTo( array, index);
		}
		bool ICollection.IsSynchronized
		{
			get
			{
				return classList.IsSynchronized;
			}
		}
		object ICollection.SyncRoot
		{
			get
			{
				return classList.SyncRoot;
			}
		}

		IEnumerator System.Collections.IEnumerable.GetEnumerator()
		{
			// In virtual mode the enumerator is sized from a fresh FillSubCommands query.
			if (nVirtual == -1)
				return classList.GetEnumerator();
			else
				return new CommandVirtualList( VirtualCount);
		}

		/// <include file='Doc/Misc.xml' path='//class[@name="SubCommandCollection"]/property[@name="Count" ]/item[1]' />
		public int Count
		{
			get
			{
				// In virtual mode each call raises the event.
				if (nVirtual == -1)
					return classList.Count;
				else
					return VirtualCount;
			}
		}

		/// <include file='Doc/Misc.xml' path='//class[@name="SubCommandCollection"]/method[@name="AddRange" and count(param)=1]/item[1]' />
		public void AddRange( int[] commands)
		{
			// Ids are not checked here; grouping runs per id, and the owner is marked once at the
			// end.
			classList.AddRange( commands);
			foreach (int item in commands)
				checkGroups( item);
			invalidate();
		}
		/// <include file='Doc/Misc.xml' path='//class[@name="SubCommandCollection"]/method[@name="Add" and count(param)=1 and param[1][@type="int"]]/item[1]' />
		/// <include file='Doc/Misc.xml' path='//class[@name="SubCommandCollection"]/method[@name="Add" and count(param)=1 and param[1][@type="int"]]/item[2]' />
		/// <include file='Doc/Examples.xml' path='//class[@name="SubCommandCollection"]/method[@name="Add" and count(param)=1 and param[1][@type="int"]]/example[1]' />
		public void Add( int commandId)
		{
			// Order: validate, store, apply grouping, then mark the owner Modified.
			checkCommand(commandId);
			classList.Add( commandId);
			checkGroups( commandId);
			invalidate();
		}
		/// <include file='Doc/Misc.xml' path='//class[@name="SubCommandCollection"]/method[@name="Add" and count(param)=1 and param[1][@type="CommandId"]]/item[1]' />
		/// <include file='Doc/Misc.xml' path='//class[@name="SubCommandCollection"]/method[@name="Add" and count(param)=1 and param[1][@type="CommandId"]]/item[2]' />
		/// <include file='Doc/Examples.xml' path='//class[@name="SubCommandCollection"]/method[@name="Add" and count(param)=1 and param[1][@type="CommandId"]]/example[1]' />
		public void Add( CommandId commandId)
		{Add( (int)commandId);}

		/// <include file='Doc/Misc.xml' path='//class[@name="SubCommandCollection"]/method[@name="Insert" and count(param)=2 and param[2][@type="int"]]/item[1]' />
		/// <include file='Doc/Misc.xml' path='//class[@name="SubCommandCollection"]/method[@name="Insert" and count(param)=2 and param[2][@type="int"]]/item[2]' />
		/// <include file='Doc/Examples.xml' path='//class[@name="SubCommandCollection"]/method[@name="Insert" and count(param)=2 and param[2][@type="int"]]/example[1]' />
		public void Insert( int index, int commandId)
		{
			checkCommand(commandId);
			classList.Insert( index, commandId);
			checkGroups( commandId);
			invalidate();
		}
		/// <include file='Doc/Misc.xml' path='//class[@name="SubCommandCollection"]/method[@name="Insert" and count(param)=2 and param[2][@type="CommandId"]]/item[1]' />
		/// <include file='Doc/Misc.xml' path='//class[@name="SubCommandCollection"]/method[@name="Insert" and count(param)=2 and param[2][@type="CommandId"]]/item[2]' />
		/// <include file='Doc/Examples.xml' path='//class[@name="SubCommandCollection"]/method[@name="Insert" and count(param)=2 and param[2][@type="CommandId"]]/example[1]' />
		public void Insert( int index, CommandId commandId)
		{Insert( index, (int)commandId);}
		/// <include file='Doc/Misc.xml' path='//class[@name="SubCommandCollection"]/method[@name="CopyTo" and count(param)=2 ]/item[1]' />
		/// <include file='Doc/Examples.xml' path='//class[@name="SubCommandCollection"]/method[@name="CopyTo" and count(param)=2 ]/example[1]' />
		public void CopyTo( int [] items, int index)
		{
			classList.CopyTo( items, index);
		}

		/// <include file='Doc/Misc.xml' path='//class[@name="SubCommandCollection"]/method[@name="Clear" and count(param)=0]/item[1]' />
		/// <include file='Doc/Examples.xml' path='//class[@name="SubCommandCollection"]/method[@name="Clear" and count(param)=0]/example[1]' />
		public void Clear()
		{
			// Styles and ParentIndex of removed children stay as they were.
			invalidate();
			classList.Clear();
		}

		/// <include file='Doc/Misc.xml' path='//class[@name="SubCommandCollection"]/method[@name="RemoveAt" and count(param)=1 ]/item[1]' />
		/// <include file='Doc/Examples.xml' path='//class[@name="SubCommandCollection"]/method[@name="RemoveAt" and count(param)=1 ]/example[1]' />
		public void RemoveAt( int index)
		{
			invalidate();
			classList.RemoveAt( index);
		}
	
		/// <include file='Doc/Misc.xml' path='//class[@name="SubCommandCollection"]/method[@name="IndexOf" and count(param)=1 ]/item[1]' />
		/// <include file='Doc/Examples.xml' path='//class[@name="SubCommandCollection"]/method[@name="IndexOf" and count(param)=1 ]/example[1]' />
		public int  IndexOf( int commandId)
		{
			// Linear scan of the stored list for the first match, e.g. [7,9] gives 1 for 9 and -1
			// for 8; virtual mode is ignored.
			int len = classList.Count;
			int found;

			for (found=0; found < len; found++)
				if (commandId == (int)classList[found])
					break;

			if (found >= len)
				return -1;
			return found;
		}
	
		/// <include file='Doc/Misc.xml' path='//class[@name="SubCommandCollection"]/method[@name="Contains" and count(param)=1 ]/item[1]' />
		public bool Contains( int commandId)
		{
			return IndexOf( commandId) >= 0;
		}
	}
}
