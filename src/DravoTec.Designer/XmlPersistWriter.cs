/*
 * Writes persisted settings as indented XML under a root element that Start opens and Dispose
 * closes. Opening tags are not written at once: OpenElement appends them to _buffer and pushes
 * them on _elements, and Common flushes the buffer only when a value differs from its default.
 * CloseElement then writes a closing tag, drops an element that stayed empty, or turns it into a
 * self-closing tag. Serialize lets IPersistable objects write their own fields through this writer
 * and writes collections and arrays as ITEM elements.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Security;
using System.Text;

using DravoTec.WinForms.Internal;

namespace DravoTec.Designer
{
	sealed class XmlPersistWriter
		: IPersistBase
	{
		#region ElementStack

		sealed class ElementStack
		{
			public ElementStack()
			{
				_stack = new Stack();
			}

			public void Push(ElementEntry element)
			{
				_stack.Push(element);
			}

			public ElementEntry Pop()
			{
				return (ElementEntry)_stack.Pop();
			}

			public void Clear()
			{
				_stack.Clear();
			}

			Stack _stack;
		}

		#endregion

		#region ElementEntry

		/// <summary>
		/// Markup is the exact opening-tag text appended to _buffer, so CloseElement can cut it
		/// back out by length.
		/// </summary>
		sealed class ElementEntry
		{
			public ElementEntry(string name, string markup)
			{
				Name = name;
				Markup = markup;
			}

			public string Name;
			public string Markup;
		}
		
		#endregion

		#region local variables
		
		TextWriter _file;

		PersFlags	_flags;
		int			_fileType;
		/// <summary>
		/// Prefix prepended to every element name that Common writes while a PrefixName object is
		/// being serialized.
		/// </summary>
		string		_tags;
				
		/// <summary>
		/// Holds indentation and opening tags that reach _file only once content follows them.
		/// </summary>
		StringBuilder _buffer;
		int			_indent;
		int			_fileVer;
		CultureInfo	_culture;
		string _root;
		
		ElementStack _elements;
		#endregion
		
		
		// creation
		public XmlPersistWriter(Stream stream, CultureInfo culture, PersFlags flags)
		{
			_file		= new StreamWriter(stream, Encoding.UTF8);
			// PersFlags.User is always added to the caller's flags, and a null culture falls back
			// to the current culture.
			_flags		= PersFlags.User | flags;
			_buffer		= new StringBuilder(256);
			_culture	= culture == null ? CultureInfo.CurrentCulture : culture;
			
			_elements = new ElementStack();
			
		}

		// IPersistBase

		public bool Start(object source, string root, PersFlags flags)
		{
			_root = root;

			// Start immediate
			_file.WriteLine("<?xml version=\"1.0\" encoding=\"UTF-8\"?>");
			_file.WriteLine("<{0}>", _root);
			
			_indent ++;

			_elements.Clear();
			
			return true;
		}
	
		// Text out
		private void TextOut(string format, params object[] pars)
		{
			for (int i=0; i<_indent; i++)
				_file.Write('\t');
			_file.WriteLine(format, pars);
		}
	
		/// <summary>
		/// Writes value as a one-line element only when it is not null and differs from def; with a
		/// null def, any non-null value is written. Pending opening tags are flushed first so the
		/// element lands inside them. A null name writes only the escaped text. Example: name
		/// "Color" with _tags "BORDER" gives &lt;BORDERCOLOR&gt;red&lt;/BORDERCOLOR&gt;.
		/// </summary>
		private bool Common(string name, object value, object def)
		{
			if (value != null)
			{
				if (def == null || !value.Equals(def))
				{
					FlushBuffer();

					if (name == null)
						TextOut("{0}", SecurityElement.Escape(Convert.ToString(value, _culture)));
					else
						TextOut("<{2}{0}>{1}</{2}{0}>", name.ToUpper(_culture), SecurityElement.Escape(Convert.ToString(value, _culture)), _tags);

					return true;
				}
			}

			return false;
		}

		private void FlushBuffer()
		{
			while (_buffer.Length != 0)
			{
				_file.Write(_buffer);
				_buffer.Length = 0;
			}
		}

		#region IPers

		/// <summary>
		/// Save value if it differs from its default
		/// </summary>
		public bool Serialize(string name, ref bool value, bool def)
		{
			return Common(name, value, def);
		}
		
		bool IPersistBase.Serialize(string name, ref int value, int def)
		{
			return Common(name, value, def);
		}

		bool IPersistBase.Serialize(string name, ref short value, short def)
		{
			return Common(name, value, def);
		}

		bool IPersistBase.Serialize(string name, ref double value, double def)
		{
			return Common(name, value, def);
		}

		bool IPersistBase.Serialize(string name, ref float value, float def)
		{
			return Common(name, value, def);
		}

		public bool Serialize(string name, ref string value)
		{
			return Common(name, value, null);
		}

		/// <summary>
		/// Empty colors are skipped. A color without a known name is written as # plus its ARGB hex
		/// name, such as #ff336699.
		/// </summary>
		bool IPersistBase.Serialize(string name, ref Color value)
		{
			if (!value.IsEmpty)
			{
				if (value.IsNamedColor)
					return Common(name, value.Name, null);

				return Common(name, "#" + value.Name, null);
			}

			return false;
		}

		bool IPersistBase.Serialize(string name, ref Point value)
		{
			// The empty point (0,0) is not written; other points use Point.ToString, for example
			// {X=3,Y=4}.
			return !value.IsEmpty && Common(name, value.ToString(), null);
		}

		bool IPersistBase.Serialize(string name, ref Image image)
		{
			return false;
		}

		/// <summary>
		/// Queues the font's opening tag and writes only the properties that differ from their
		/// defaults, so the first such property flushes the tag. If none differs, the buffer is cut
		/// back to len, which drops the tag, and true is still returned.
		/// </summary>
		bool IPersistBase.Serialize(string name, ref Font value)
		{
			if (value == null)
				return false;

			int len = _buffer.Length;

			_buffer.Append('\t', _indent ++);
			_buffer.Append(string.Format(_culture, "<{0}>\r\n", name = name.ToUpper(_culture)));

			string _name		= value.Name;
			float _size		= value.Size;
			bool _bold		= value.Bold;
			bool _italic	= value.Italic;
			bool _underline	= value.Underline;
			bool _strikeout	= value.Strikeout;

			Common("Name", _name, "Arial");
			Common("Size", (double)_size, 8.0);
			Common("Bold", _bold, false);
			Common("Italic", _italic, false);
			Common("Underline", _underline, false);
			Common("Strikeout", _strikeout, false);
	
			_indent --;

			if (_buffer.Length != 0)
			{
				_buffer.Length = len;
				return true;
			}

			// Write out
			TextOut("</{0}>", name);

			return true;
		}

		/// <summary>
		/// The value is returned unchanged whether or not it was written.
		/// </summary>
		public Enum WriteEnum(string name, Enum value, Enum def)
		{
			Common(name, value, def);
			return value;
		}

		Enum IPersistBase.Serialize(string name, Enum value, Enum def)
		{
			return WriteEnum(name, value, def);
		}

		public object Serialize(string name, object value, string type, ObjFlags flags)
		{
			return this.Serialize(name, value, type, null, flags);
		}

		#endregion

		// Members
		PersFlags IPersistBase.Flags
		{
			get
			{
				return _flags;
			}
			set
			{
				_flags = value;
			}
		}

		int IPersistBase.FileContents
		{
			get
			{
				return _fileType;
			}
			set
			{
				_fileType = value;
			}
		}

		int IPersistBase.FileVersion
		{
			get
			{
				return _fileVer;
			}
			set
			{
				_fileVer = value;
			}
		}

		CultureInfo IPersistBase.Culture
		{
			get
			{
				return _culture;
			}
			set
			{
				_culture = value;
			}
		}

		// Termination
		public void Dispose()
		{
			_indent--;
			_file.WriteLine("</{0}>", _root);
			_file.Flush();
		}
		
		public bool CanSerialize(string name)
		{
			return true;
		}

		EventHandler IPersistBase.CreateObjectDelegate
		{
			get
			{
				return null;
			}
			set
			{
			}
		}

		/// <summary>
		/// Open a sub element
		/// </summary>
		public bool OpenElement(string name)
		{
			return OpenElement(name, string.Empty);
		}

		/// <summary>
		/// Appends _indent tabs and then raises _indent, so the matching CloseElement must lower it
		/// again. Example: at _indent 2 the buffer gets two tabs plus the markup, and _indent
		/// becomes 3.
		/// </summary>
		bool OpenElement(string name, string tags)
		{
			if (tags == null)
				tags = string.Empty;

			name = name.ToUpper();
			
			string x;
			_buffer.Append('\t', _indent++);
			x = string.Format(_culture, "<{0}{1}>\r\n", name, tags);
			_buffer.Append(x);

			_elements.Push(new ElementEntry(name, x));

			return true;
		}

		/// <summary>
		/// Close a sub element
		/// </summary>
		public void CloseElement()
		{
			CloseElement(true);
		}

		/// <summary>
		/// A non-empty buffer means nothing was written since this element opened. With close true,
		/// the markup and its tabs are removed and false is returned. Otherwise a slash is inserted
		/// before the final &gt; and line break, and the self-closing tag is flushed. Lowering
		/// _indent first makes it equal the tab count appended at open.
		/// </summary>
		bool CloseElement(bool close)
		{
			ElementEntry element = _elements.Pop();

			_indent--;

			if (_buffer.Length != 0)
			{
				if (close)
					_buffer.Length -= element.Markup.Length + _indent;
				else
				{
					_buffer.Insert(_buffer.Length-3, '/');
					FlushBuffer();
					return true;
				}

				return false;
			}

			TextOut("</{0}>", element.Name);

			return true;
		}

		/// <summary>
		/// Write an object as a named element with its type
		/// </summary>
		object Serialize(string name, object value, string type, 
			string deftype, ObjFlags flags)
		{
			// Null validity check
			if (value == null)
				return null;

			// An element opens only when a name is given and neither NoName nor PrefixName is set.
			// Its attributes are deftype plus a type attribute, unless type is given or NoType is
			// set. External types from another assembly also get an assembly attribute.
			bool opened = false;

			if (name != null)
				name = name.ToUpper(_culture);

			// Every named element may be extended by a type tag and an eventual assembly
			if (name != null && (flags & (ObjFlags.NoName | ObjFlags.PrefixName)) == 0)
			{
				string tag = deftype == null ? string.Empty : deftype;

				if (type == null && (flags & ObjFlags.NoType) == 0)
				{
					// Extract the type
					Type t = value.GetType();
					type = t.ToString();
					Assembly a = t.Assembly;

					if ((flags & ObjFlags.External) != 0 && a != GetType().Assembly)
						tag += string.Format(_culture, " type=\"{0}\" assembly=\"{1}\"", type, ShortAssemblyName(a));
					else
						tag += string.Format(_culture, " type=\"{0}\"", type);
				}

				OpenElement(name, tag);
				opened = true;
			}

			IPersistable p = value as IPersistable;

			// pass on
			if (p != null)
			{
				string saved = null;

				// With PrefixName the object's fields carry its uppercase name as a prefix. _tags
				// is restored afterwards so the prefix does not reach sibling values.
				if ((flags & ObjFlags.PrefixName) != 0)
				{
					saved = _tags;
					_tags += name;
				}

				p.Serialize(true, this);

				if ((flags & ObjFlags.PrefixName) != 0)
					_tags = saved;
			}

			if ((flags & (ObjFlags.Collection | ObjFlags.Array)) != 0)
				SerializeItems(value, flags);

			// An empty element stays as a self-closing tag when it is External or has deftype
			// attributes, so those attributes survive; any other empty element is dropped.
			if (opened)
				CloseElement((flags & ObjFlags.External) != 0 ? false : string.IsNullOrEmpty(deftype));

			return value;
		}

		/// <summary>
		/// Items carry no type attribute unless ItemType is set. Null items write nothing but still
		/// advance index. For IListPersist, each item gets one attribute per name from GetIndexes,
		/// using indexes[i] or the running index when indexes is null; e.g. names {row, col} and
		/// indexes {1, 2} give row="1" col="2".
		/// </summary>
		void SerializeItems(object value, ObjFlags flags)
		{
			IEnumerable items = value as IEnumerable;
			IListPersist list = value as IListPersist;

			ObjFlags itemFlags = 0;
			if ((flags & ObjFlags.ItemType) == 0)
				itemFlags = ObjFlags.NoType;

			if (items == null)
				return;

			string[] names = null;
			int count = 0;

			if (list != null)
				count = list.GetIndexes(out names);

			int index = 0;
			foreach (object item in items)
			{
				if (item == null)
				{
					index++;
					continue;
				}

				object current = item;
				Type type = item.GetType();
				StringBuilder attributes = new StringBuilder();

				if (list != null)
				{
					int[] indexes;
					list.EnumeratedItemToIndex(item, out indexes, out current);

					for (int i = 0; i < count; i++)
						attributes.Append(string.Format(_culture, " {0}=\"{1}\"", names[i], indexes != null ? indexes[i] : index));

					Serialize("ITEM", current, null, attributes.ToString(), itemFlags);
				}
				else
				{
					if ((flags & ObjFlags.Array) != 0)
						attributes.Append(string.Format(_culture, " index=\"{0}\"", index));

					// Simple types become body text through their TypeConverter in _culture; if
					// the conversion yields null, the ITEM element becomes self-closing.
					if (TypeHelpers.IsSimpleType(type))
					{
						TypeConverter converter = TypeDescriptor.GetConverter(type);
						OpenElement("ITEM", attributes.ToString());
						Common(null, converter.ConvertTo(null, _culture, current, typeof(string)), null);
						CloseElement(false);
					}
					else
						Serialize("ITEM", current, null, attributes.ToString(), itemFlags);
				}

				index++;
			}
		}

		string ShortAssemblyName(Assembly a)
		{
			// Passes along whether PersFlags.FullName is set in _flags.
			return TypeHelpers.GetAssemblyFullName(a, (_flags & PersFlags.FullName) != 0);
		}
	}
}
