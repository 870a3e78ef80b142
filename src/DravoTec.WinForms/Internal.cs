/*
 * Reads and writes a tree of persisted objects as XML through the IPersistBase interface.
 * XmlReadPersist loads the whole stream into an XmlDocument and keeps one current node;
 * GetChildObject moves into a child and FinishObject moves back. XmlWritePersist writes XML text
 * straight to a UTF-8 writer. It holds each opening tag in a buffer until something is written
 * inside it, so an element with no content can be dropped or closed as self-closing. A write
 * session needs Start first, then the Serialize and OpenElement/CloseElement calls, then Dispose,
 * which closes the root and flushes. Element names are upper-cased on writing and matched
 * case-insensitively on reading.
 */
using System;
using System.Drawing;
using System.Xml;
using System.Text;
using System.Collections;
using System.IO;
using System.ComponentModel;
using System.Reflection;
using System.Security;
using System.Globalization;
using DravoTec.WinForms.Internal;

namespace DravoTec.WinForms
{
	/// <summary>
	/// Enumerates the child nodes of one XmlNode, acting as both the enumerable and its own
	/// enumerator.
	/// </summary>
	sealed class NodeEnumerator : IEnumerator, IEnumerable
	{
		XmlNodeList nodes;
		/// <summary>
		/// Starts at -1, so the first MoveNext lands on child 0.
		/// </summary>
		int index;

		public NodeEnumerator(XmlNode node)
		{
			index = -1;
			nodes = node.ChildNodes;
		}

		object IEnumerator.Current
		{
			get
			{
				return nodes[index];
			}
		}

		/// <summary>
		/// Returns false once the index passes the last child, so a node with no children ends at
		/// once.
		/// </summary>
		bool IEnumerator.MoveNext()
		{
			index++;
			return index < nodes.Count;
		}

		void IEnumerator.Reset()
		{
			index = -1;
		}

		/// <summary>
		/// Returns this same object, so the position lives in the instance and is not restarted by
		/// a new foreach unless Reset is called.
		/// </summary>
		IEnumerator IEnumerable.GetEnumerator()
		{
			return this;
		}
	}

	/// <summary>
	/// Reading side of the format, moving a current node through the loaded document as the base
	/// class asks for values and child objects.
	/// </summary>
	sealed class XmlReadPersist : SerializerBase, IPersistBase
	{
		XmlDocument document;
		/// <summary>
		/// The node that lookups, attribute reads and child enumeration all work against; it starts
		/// at the document's root element.
		/// </summary>
		XmlNode currentNode;
		/// <summary>
		/// Nodes already entered through GetChildObject, used by LookupObject to move on to the
		/// next element of the same name.
		/// </summary>
		Hashtable opened = new Hashtable();

	#region Methods
		/// <summary>
		/// If the stream is not well-formed XML, the document stays null, and LookupObject then returns
		/// null for every name.
		/// </summary>
		public XmlReadPersist(Stream stream, object owner, CultureInfo culture) : base(owner, culture)
		{
			XmlDocument doc = new XmlDocument();

			try
			{
				doc.Load(stream);
				// Only a successful load sets the current node, so after a parse failure
				// currentNode stays null along with the document.
				currentNode = doc.DocumentElement;
			}
			catch(XmlException)
			{
				doc = null;
			}
			this.document = doc;
		}

		protected override object LookupObject(string name)
		{
			string element;

			if (document == null)
				return null;				// Don't want to bomb when no form has been loaded

			// The name found is joined onto the current name prefix, matching the prefix the writer
			// adds for flattened objects.
			element = GetCurrentName();
			// With no prefix the bare name is used.
			if(element == null)
				element = name;
			else
				element += name;

			// Elements of one name are read in turn (the command list's Command elements): one
			// already opened gives way to the next of its name, and is found again when it is the last.
			XmlNode found = null;
			// Names are compared case-insensitively with the persist culture, so upper-cased names
			// from the writer still match mixed-case requests.
			foreach(XmlNode node in currentNode.ChildNodes)
				if(String.Compare(element, node.Name, true, ((IPersistBase)this).Culture) == 0)
				{
					// Example: with two Command children, the first lookup returns the first one;
					// once it has been entered, the next returns the second; once both have been
					// entered, the first is returned again.
					if(!opened.Contains(node))
						return node;
					// Only the first opened match is kept as the fallback.
					if(found == null)
						found = node;
				}

			return found;
		}

		/// <summary>
		/// A null name reads the current node's own text, as written for simple collection items;
		/// otherwise the named child's text is read, trimmed of the indentation the writer adds.
		/// </summary>
		protected override string ReadValue(string name)
		{
			if (name == null)
				return currentNode.InnerText.Trim();

			// LookupObject does not mark the node as opened, so reading the same value twice
			// returns the same node.
			XmlNode tmp = (XmlNode)LookupObject(name);
			return tmp == null ? null : tmp.InnerText.Trim();
		}

		/// <summary>
		/// Enters a child node and returns the previous current node, so passing that result to
		/// FinishObject restores the earlier position.
		/// </summary>
		protected override object GetChildObject(object element)
		{
			object old = currentNode;
			// Marking the node here is what makes later lookups of the same name move past it.
			opened[element] = true;

			currentNode = (XmlNode)element;
			return old;
		}

		protected override void FinishObject(object element)
		{
			currentNode = (XmlNode)element;
		}

		protected override string GetObjectName(object element)
		{
			XmlNode node = (XmlNode)element;

			return node.Name;
		}

		/// <summary>
		/// Reads an attribute such as type, assembly or index from the current node by exact name,
		/// giving null when it is absent.
		/// </summary>
		protected override string ReadAttribute(string name)
		{
			XmlAttribute attrib = currentNode.Attributes[name];
			return attrib == null? null : attrib.Value;
		}

		/// <summary>
		/// Yields the children of whichever node is current at the time of the call.
		/// </summary>
		protected override IEnumerable GetChildren()
		{
			return new NodeEnumerator(currentNode);
		}

		protected override void ReleaseItem(object element)
		{
		}
	#endregion 
	}

    /// <summary>
    /// Writing side of the format, producing indented XML by hand and leaving out every value that
    /// equals its default.
    /// </summary>
    sealed class XmlWritePersist : IPersistBase
    {
        #region Fields
        TextWriter writer;
        PersFlags persistFlags;
        /// <summary>
        /// Stored only for the interface property.
        /// </summary>
        int fileContents;
        /// <summary>
        /// Name prefix set while a flattened object is written, so its values go into the parent as
        /// prefix plus key elements.
        /// </summary>
        string prefix;
        /// <summary>
        /// Opening tags written but not yet flushed; they reach the writer only when content
        /// appears inside them.
        /// </summary>
        StringBuilder buffer;
        /// <summary>
        /// Number of tabs placed before each line.
        /// </summary>
        int indent;
        int fileVersion;
        CultureInfo culture;
        string rootName;
        /// <summary>
        /// Tracks open elements so CloseElement knows the name to close and the exact tag text to
        /// remove from the buffer.
        /// </summary>
        ElementStack elements;
        #endregion Fields

        #region Constructors
        public XmlWritePersist(Stream stream, CultureInfo culture, PersFlags flags)
            : base()
        {
            writer = new StreamWriter(stream, Encoding.UTF8);
            // The Xml flag is always added to whatever flags the caller passes.
            persistFlags = PersFlags.Xml | flags;
            buffer = new StringBuilder(256);
            this.culture = (culture == null) ? CultureInfo.CurrentCulture : culture;
            elements = new ElementStack();
        }
        #endregion Constructors

        #region Methods
        /// <summary>
        /// Writes the XML declaration and the root element under the given name unchanged, not
        /// upper-cased; obj and flags are not used.
        /// </summary>
        public bool Start(object obj, string name, PersFlags flags)
        {
            rootName = name;

            writer.WriteLine("<?xml version=\"1.0\" encoding=\"UTF-8\"?>");

            writer.WriteLine("<{0}>", rootName);

            indent++;
            elements.Clear();
            return true;
        }

        /// <summary>
        /// Writes the current indentation and then the line.
        /// </summary>
        void LineAppend(string str, params object[] args)
        {
            StringBuilder sb = new StringBuilder();
            sb.Append('\t', indent);

            writer.Write(sb);

            // With no args the text is written as is, so braces in already formatted values are
            // not read as format items.
            if (args.Length == 0)
                writer.WriteLine(str);
            else
                writer.WriteLine(str, args);
        }

        /// <summary>
        /// Writes one element holding the value, or bare text when key is null, and returns whether
        /// anything was written.
        /// </summary>
        bool SerializeElement(string key, object val, object def)
        {
            // A value equal to its default is skipped, so the reader has to supply defaults; with
            // a null default any non-null value is written.
            if (val == null || val.Equals(def))
                return false;

            // Pending opening tags go out first so the value lands inside them.
            FlushPending();

            // Example: with prefix FONT, key Size and value 10, the line is
            // <FONTSIZE>10</FONTSIZE>; the value is converted with the culture and XML-escaped.
            if (key == null)
                LineAppend(string.Format(culture, "{0}", SecurityElement.Escape(Convert.ToString(val, culture))));
            else
                LineAppend(string.Format(culture, "<{2}{0}>{1}</{2}{0}>", key.ToUpper(culture), SecurityElement.Escape(Convert.ToString(val, culture)), prefix));

            return true;
        }

        void FlushPending()
        {
            while (buffer.Length != 0)
            {
                writer.Write(buffer);
                buffer.Length = 0;
            }
        }


        public bool Serialize(string key, ref bool val, bool def)
        {
            return SerializeElement(key, val, def);
        }

        bool IPersistBase.Serialize(string key, ref int val, int def)
        {
            return SerializeElement(key, val, def);
        }

        bool IPersistBase.Serialize(string key, ref short val, short def)
        {
            return SerializeElement(key, val, def);
        }

        bool IPersistBase.Serialize(string key, ref double val, double def)
        {
            return SerializeElement(key, val, def);
        }

        bool IPersistBase.Serialize(string key, ref float val, float def)
        {
            return SerializeElement(key, val, def);
        }

        public bool Serialize(string key, ref string val)
        {
            return SerializeElement(key, val, null);
        }

        /// <summary>
        /// An empty color writes nothing; a named color is written by name and any other by # plus
        /// Color.Name, its hexadecimal ARGB form.
        /// </summary>
        bool IPersistBase.Serialize(string key, ref Color val)
        {
            if (val.IsEmpty)
                return false;

            if (!val.IsNamedColor)
                return SerializeElement(key, "#" + val.Name, null);

            return SerializeElement(key, val.Name, null);
        }

        /// <summary>
        /// Point.Empty, the origin, is treated as the default and not written.
        /// </summary>
        bool IPersistBase.Serialize(string key, ref Point val)
        {
            if (val.IsEmpty)
                return false;

            return SerializeElement(key, val.ToString(), null);
        }

        /// <summary>
        /// Images are never written, and the call reports false.
        /// </summary>
        bool IPersistBase.Serialize(string key, ref Image val)
        {
            return false;
        }

        /// <summary>
        /// Writes a font as an element holding only the properties that differ from Arial, 8
        /// points, regular style.
        /// </summary>
        bool IPersistBase.Serialize(string key, ref Font font)
        {
            int start;
            string element;

            if (font == null)
                return false;

            // Remembers where this font's tag begins so it can be cut out again if nothing is
            // written inside it.
            start = buffer.Length;

            element = key.ToUpper(culture);

            // The opening tag goes into the buffer, not the writer, and the indent is raised for
            // the child values.
            buffer.Append('\t', indent++);
            buffer.AppendFormat(culture, "<{0}>\r\n", element);

            {
                string name = font.Name;
                float size = font.Size;
                bool bold = font.Bold;
                bool italic = font.Italic;
                bool underline = font.Underline;
                bool strikeout = font.Strikeout;

                SerializeElement("Name", name, "Arial");
                // Size is compared as a double against 8.
                SerializeElement("Size", (double)size, 8d);
                SerializeElement("Bold", bold, false);
                SerializeElement("Italic", italic, false);
                SerializeElement("Underline", underline, false);
                SerializeElement("Strikeout", strikeout, false);
            }

            indent--;
            // A buffer that is still not empty means every property matched its default, so only
            // this font's tag is removed and any outer pending tags stay; in both cases the result
            // is true.
            if (buffer.Length != 0)
                buffer.Length = start;
            else
                LineAppend("</{0}>", element);
            return true;
        }

        /// <summary>
        /// Writes the enum only when it differs from the default and returns the value unchanged.
        /// </summary>
        public Enum SerializeEnum(string name, Enum val, Enum def)
        {
            SerializeElement(name, val, def);
            return val;
        }

        Enum IPersistBase.Serialize(string key, Enum element, Enum defval)
        {
            return SerializeEnum(key, element, defval);
        }

        public object Serialize(string key, object element, string typeName, ObjFlags flags)
        {
            return Serialize(key, element, typeName, null, flags);
        }
        #endregion Methods

        #region Properties

        PersFlags IPersistBase.Flags
        {
            get
            {
                return persistFlags;
            }
            set
            {
                persistFlags = value;
            }
        }

        int IPersistBase.FileContents
        {
            get
            {
                return fileContents;
            }
            set
            {
                fileContents = value;
            }
        }

        int IPersistBase.FileVersion
        {
            get
            {
                return fileVersion;
            }
            set
            {
                fileVersion = value;
            }
        }

        CultureInfo IPersistBase.Culture
        {
            get
            {
                return culture;
            }
            set
            {
                culture = value;
            }
        }

        /// <summary>
        /// Closes the root element from Start and flushes the writer.
        /// </summary>
        public void Dispose()
        {
            indent--;

            // end of file
            writer.WriteLine("</{0}>", rootName);
            writer.Flush();
        }

        public bool CanSerialize(string key)
        {
            return true;
        }

        /// <summary>
        /// No delegate is used for writing, so the getter gives null and the setter ignores its
        /// value.
        /// </summary>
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
        #endregion Properties
        public bool OpenElement(string name)
        {
            return OpenElement(name, string.Empty);
        }

        /// <summary>
        /// Buffers an opening tag with its attribute text and raises the indent; nothing reaches
        /// the writer yet.
        /// </summary>
        bool OpenElement(string name, string attrib)
        {
            string el;

            if (attrib == null)
                attrib = string.Empty;

            // Upper-cases with the current culture, not the persist culture.
            name = name.ToUpper();

            buffer.Append('\t', indent++);
            el = string.Format(culture, "<{0}{1}>\r\n", name, attrib);

            buffer.Append(el);
            elements.Push(new OpenElementInfo(name, el));
            return true;
        }

        public void CloseElement()
        {
            CloseElement(true);
        }

        /// <summary>
        /// Pops the innermost open element and closes it in one of three ways, returning false only
        /// when it is dropped.
        /// </summary>
        bool CloseElement(bool dropEmpty)
        {
            OpenElementInfo el = elements.Pop();

            indent--;

            // A non-empty buffer means nothing was written since this element opened. Example: at
            // indent 1, OpenElement("Item") adds one tab plus the 8 characters <ITEM>, CR and LF;
            // dropping it cuts 8 + 1 characters.
            if (buffer.Length != 0)
            {
                if (dropEmpty)
                {
                    // nothing was written inside the element, remove its opening tag
                    buffer.Length -= el.Text.Length + indent;
                    return false;
                }

                // close the element using /
                buffer.Insert(buffer.Length - 3, '/');

                // The '/' goes before the closing > and line break, giving <NAME attr/>, and the
                // element stays in the output.
                FlushPending();
                return true;
            }

            // Close it
            LineAppend("</{0}>", el.Name);

            return true;
        }

        /// <summary>
        /// Writes an object as an element named by key, with its own values and any collection
        /// items inside it.
        /// </summary>
        object Serialize(string key, object element, string typeName, string attributes, ObjFlags flags)
        {
            bool opened;
            string attrib;
            Assembly assy = null;
            IPersistable obj;
            string oldPrefix = null;

            // A null object writes nothing and returns null.
            if (element == null)
                return null;

            opened = false;

            if (key != null)
                key = key.ToUpper(culture);

            // Flatten and NoElement both write no wrapping element, so the object's values go
            // straight into the current element.
            if (key != null && (flags & (ObjFlags.Flatten | ObjFlags.NoElement)) == 0)
            {
                attrib = attributes != null ? attributes : string.Empty;

                // A type attribute is added only when no typeName is passed and NoType is not set;
                // the assembly is added only with ShowAssembly and a type from another assembly.
                if (typeName == null && (flags & ObjFlags.NoType) == 0)
                {
                    Type element_type = element.GetType();

                    typeName = element_type.ToString();
                    assy = element_type.Assembly;

                    if ((flags & ObjFlags.ShowAssembly) == 0 || assy == GetType().Assembly)
                        attrib += string.Format(culture, " type=\"{0}\"", typeName);
                    else
                        attrib += string.Format(culture, " type=\"{0}\" assembly=\"{1}\"", typeName, AssyAndAttr(assy));
                }

                OpenElement(key, attrib);
                opened = true;
            }

            if ((obj = element as IPersistable) != null)
            {
                if ((flags & ObjFlags.Flatten) != 0)
                {
                    oldPrefix = prefix;
                    // Prefixes join, so nested flattened keys A and B give element names starting
                    // with AB.
                    prefix = prefix == null ? key : prefix + key;
                }

                obj.Serialize(true, this);

                if ((flags & ObjFlags.Flatten) != 0)
                    prefix = oldPrefix;
            }

            // Collection or Indexed adds the enumerated items after the object's own values.
            if ((flags & (ObjFlags.Collection | ObjFlags.Indexed)) != 0)
                SerializeProperties(element, flags);

            // An empty element is dropped unless ShowAssembly is set or extra attributes were
            // passed, in which case it is kept as self-closing so those attributes remain.
            if (opened)
                CloseElement((flags & ObjFlags.ShowAssembly) == 0 && string.IsNullOrEmpty(attributes));

            return element;
        }

        /// <summary>
        /// Writes each item of an enumerable object as an ITEM element; objects that are not
        /// enumerable write nothing here.
        /// </summary>
        void SerializeProperties(object element, ObjFlags flags)
        {
            // See if we're an object that can publish enumerations too...like collections do
            IEnumerable en = element as IEnumerable;
            IListPersist pl = element as IListPersist;       // potentialy accessing through an interface
            // Item elements get no type attribute unless ItemTypes is set.
            ObjFlags itemFlags = (flags & ObjFlags.ItemTypes) == 0 ? ObjFlags.NoType : ObjFlags.None;
            string[] s;
            int n;

            if (en == null)
                return;

            s = null;
            n = 0;
            // An IListPersist names its own index attributes; n is how many it returns.
            if (pl != null)
                n = pl.GetIndexes(out s);

            int item = 0;

            // Itemize each in the enumerator...
            foreach (object oo in en)
            {
                // Null items write nothing but still advance the counter. Example: for a, null, b
                // the written indexes are 0 and 2.
                if (oo == null)
                {
                    item++;
                    continue;
                }

                object xs = oo;
                Type type = oo.GetType();
                StringBuilder sb = new StringBuilder();

                // Just store each one...
                if (pl != null)
                {
                    int[] ia;
                    pl.EnumeratedItemToIndex(oo, out ia, out xs);
                    for (int k = 0; k < n; k++)
                    {
                        // Without an index array the running position fills every index attribute.
                        // Example: names row and col with ia of 3 and 4 give row="3" col="4".
                        int v = ia != null ? ia[k] : item;
                        sb.AppendFormat(culture, " {0}=\"{1}\"", s[k], v);
                    }

                    Serialize("ITEM", xs, null, sb.ToString(), itemFlags);
                }
                else
                {
                    if ((flags & ObjFlags.Indexed) != 0)
                        sb.AppendFormat(culture, " index=\"{0}\"", item);

                    // Simple types become text through their TypeConverter inside an ITEM element;
                    // other items are written as nested objects.
                    if (NameEscaper.IsSimpleType(type))
                    {
                        TypeConverter typeConverter = TypeDescriptor.GetConverter(type);

                        OpenElement("ITEM", sb.ToString());
                        SerializeElement(null, typeConverter.ConvertTo(null, culture, xs, typeof(string)), null);
                        // Closing with dropEmpty false keeps the item even when its text is empty,
                        // as a self-closing element, so its index still appears.
                        CloseElement(false);
                    }
                    else
                    {
                        // use normal index
                        Serialize("ITEM", xs, null, sb.ToString(), itemFlags);
                    }
                }

                item++;
            }
        }

        /// <summary>
        /// Asks NameEscaper for the assembly name, passing whether ShowAssyVer is set.
        /// </summary>
        string AssyAndAttr(Assembly asmb)
        {
            return NameEscaper.GetAssemblyName(asmb, (persistFlags & PersFlags.ShowAssyVer) != 0);
        }

        /// <summary>
        /// Typed wrapper over Stack for OpenElementInfo; Pop on an empty stack throws
        /// InvalidOperationException.
        /// </summary>
        class ElementStack
        {
            #region Fields
            Stack stack;
            #endregion 

            #region Methods
            public ElementStack()
            {
                stack = new Stack();
            }

            public void Push(OpenElementInfo v)
            {
                stack.Push(v);
            }

            public OpenElementInfo Pop()
            {
                return (OpenElementInfo)stack.Pop();
            }

            public void Clear()
            {
                stack.Clear();
            }
            #endregion 
        }

        class OpenElementInfo
        {
            #region Fields
            public string Name;
            /// <summary>
            /// The exact opening tag text, whose length CloseElement uses to cut the tag out of the
            /// buffer.
            /// </summary>
            public string Text;
            #endregion 
            public OpenElementInfo(string name, string text)
            {
                Name = name;
                Text = text;
            }
        }
	}
}
