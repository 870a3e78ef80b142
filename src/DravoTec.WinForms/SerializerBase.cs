/*
 * Reads a tree of named values back into objects. Every Serialize overload only reads: it pulls
 * text through the abstract ReadValue and parses it with the configured culture. Subclasses supply
 * access to the tree, while OpenElement and CloseElement keep a stack of entered elements that
 * must be popped in the order they were pushed. SerializeObject drives nested reads: it resolves
 * types from caller names or type and assembly attributes, dispatches to SerializeList or
 * SerializeArray, then lets IPersistable objects read their members back through this instance.
 * The PersFlags.Default bit decides whether a missing value leaves the caller's variable alone or
 * resets it to a default.
 */
namespace DravoTec.WinForms
{
	using System;

	internal abstract class SerializerBase : DravoTec.WinForms.Internal.IPersistBase
	{
		/// <summary>
		/// Assembly in which type names are resolved. It is swapped while reading an element that
		/// names its own assembly, and restored from assemblyStack afterwards.
		/// </summary>
		private System.Reflection.Assembly currentAssembly;
		/// <summary>
		/// Assembly of the constructor's target. It is passed to every object creation, whichever
		/// assembly the type came from.
		/// </summary>
		private System.Reflection.Assembly rootAssembly;
		/// <summary>
		/// Namespace of the target plus a dot, prefixed to type names given by callers. It is null
		/// without a target, and concatenating null leaves the type name unchanged.
		/// </summary>
		private string namespacePrefix;
		protected abstract string ReadValue(string name);
		private System.Collections.Stack assemblyStack;
		protected abstract object GetChildObject(object node);
		protected abstract void FinishObject(object node);
		protected abstract string GetObjectName(object node);
		protected abstract object LookupObject(string name);
		protected abstract void ReleaseItem(object item);
		protected abstract string ReadAttribute(string name);
		[System.Runtime.CompilerServices.SpecialName]
		protected abstract System.Collections.IEnumerable GetChildren();
		/// <summary>
		/// With Default set, missing values leave the caller's variable untouched and existing
		/// objects are read into. With it clear, missing values are reset and objects are replaced
		/// by new instances.
		/// </summary>
		private DravoTec.WinForms.Internal.PersFlags flags;
		private int fileContents;
		private int fileVersion;
		private System.EventHandler createObjectDelegate;
		/// <summary>
		/// Created on first need in SerializeObject and disposed with this instance.
		/// </summary>
		private DefaultPersister defaultPersister;
		protected SerializerBase() : this(null, null) { }
		private System.Globalization.CultureInfo culture;
		/// <summary>
		/// A null culture falls back to the current culture. A null target leaves the namespace
		/// prefix and both assemblies null.
		/// </summary>
		protected SerializerBase(object target, System.Globalization.CultureInfo cultureInfo)
		{
			if (cultureInfo == null)
			{
				this.culture = System.Globalization.CultureInfo.CurrentCulture;
			}
			else
			{
				this.culture = cultureInfo;
			}
			if (target != null)
			{
				System.Type targetType = target.GetType();
				this.namespacePrefix = targetType.Namespace;
				this.namespacePrefix += ".";
				this.currentAssembly = targetType.Assembly;
				this.rootAssembly = this.currentAssembly;
			}
			this.assemblyStack = new System.Collections.Stack();
			this.flags = DravoTec.WinForms.Internal.PersFlags.Default | DravoTec.WinForms.Internal.PersFlags.SettingsFile;
			this.elementStack = new System.Collections.Stack();
			this.objects = new System.Collections.ArrayList();
		}
		/// <summary>
		/// Accumulated name of the enclosing Named objects, exposed to subclasses through
		/// GetCurrentName.
		/// </summary>
		private string currentName;
		private System.Collections.Stack elementStack;
		/// <summary>
		/// Objects in the order SerializeObject finished them. A Reference entry stores a position
		/// in this list.
		/// </summary>
		private System.Collections.ArrayList objects;
		public virtual bool Start(object target, string name, DravoTec.WinForms.Internal.PersFlags persFlags)
		{
			// Emptied so that reference positions count from zero again for each run. The
			// arguments are not used here.
			this.objects.Clear();
			return true;
		}
		public virtual void ReleaseAll()
		{
			// Hands every non-null node still on the stack to the subclass. The stack itself is
			// left as it is.
			foreach (object item in this.elementStack)
			{
				if (item != null)
				{
					this.ReleaseItem(item);
				}
			}
		}
		public void Dispose()
		{
			this.ReleaseAll();
			if (this.defaultPersister != null)
			{
				this.defaultPersister.Dispose();
			}
		}
		[System.Runtime.CompilerServices.SpecialName]
		protected string GetCurrentName()
		{
			return this.currentName;
		}
		public bool Serialize(string name, ref bool value, bool defaultValue)
		{
			// Pattern shared by the scalar overloads: found text is parsed and true is returned.
			// Missing text returns false, and only a clear Default flag overwrites the variable
			// with defaultValue.
			string text = this.ReadValue(name);
			if (text != null)
			{
				ChartUtils.ParseBool(text, out value);
				return true;
			}
			else if ((this.flags & DravoTec.WinForms.Internal.PersFlags.Default) != 0)
			{
				return false;
			}
			else
			{
				value = defaultValue;
				return false;
			}
		}
		bool DravoTec.WinForms.Internal.IPersistBase.Serialize(string name, ref int value, int defaultValue)
		{
			string text = this.ReadValue(name);
			if (text != null)
			{
				// Parses with the configured culture. Malformed or out-of-range text throws
				// instead of using the default.
				value = int.Parse(text, this.culture);
				return true;
			}
			else if ((this.flags & DravoTec.WinForms.Internal.PersFlags.Default) != 0)
			{
				return false;
			}
			else
			{
				value = defaultValue;
				return false;
			}
		}
		bool DravoTec.WinForms.Internal.IPersistBase.Serialize(string name, ref short value, short defaultValue)
		{
			string text = this.ReadValue(name);
			if (text != null)
			{
				value = short.Parse(text, this.culture);
				return true;
			}
			else if ((this.flags & DravoTec.WinForms.Internal.PersFlags.Default) != 0)
			{
				return false;
			}
			else
			{
				value = defaultValue;
				return false;
			}
		}
		bool DravoTec.WinForms.Internal.IPersistBase.Serialize(string name, ref double value, double defaultValue)
		{
			string text = this.ReadValue(name);
			if (text != null)
			{
				// Under a culture whose decimal separator is a comma, "1,5" reads as 1.5.
				value = double.Parse(text, this.culture);
				return true;
			}
			else if ((this.flags & DravoTec.WinForms.Internal.PersFlags.Default) != 0)
			{
				return false;
			}
			else
			{
				value = defaultValue;
				return false;
			}
		}
		bool DravoTec.WinForms.Internal.IPersistBase.Serialize(string name, ref float value, float defaultValue)
		{
			string text = this.ReadValue(name);
			if (text != null)
			{
				value = float.Parse(text, this.culture);
				return true;
			}
			else if ((this.flags & DravoTec.WinForms.Internal.PersFlags.Default) != 0)
			{
				return false;
			}
			else
			{
				value = defaultValue;
				return false;
			}
		}
		public bool Serialize(string name, ref string value)
		{
			string text = this.ReadValue(name);
			if (text != null)
			{
				value = text;
				return true;
			}
			else if ((this.flags & DravoTec.WinForms.Internal.PersFlags.Default) != 0)
			{
				return false;
			}
			else
			{
				value = null;
				return false;
			}
		}
		bool DravoTec.WinForms.Internal.IPersistBase.Serialize(string name, ref System.Drawing.Color value)
		{
			string text = this.ReadValue(name);
			if (text != null)
			{
				value = ChartUtils.ParseColor(text);
				return true;
			}
			else if ((this.flags & DravoTec.WinForms.Internal.PersFlags.Default) != 0)
			{
				return false;
			}
			else
			{
				value = System.Drawing.Color.Empty;
				return false;
			}
		}
		bool DravoTec.WinForms.Internal.IPersistBase.Serialize(string name, ref System.Drawing.Point value)
		{
			string text = this.ReadValue(name);
			if (text != null)
			{
				value = ChartUtils.ParsePoint(text);
				return true;
			}
			else if ((this.flags & DravoTec.WinForms.Internal.PersFlags.Default) != 0)
			{
				return false;
			}
			else
			{
				value = System.Drawing.Point.Empty;
				return false;
			}
		}
		bool DravoTec.WinForms.Internal.IPersistBase.Serialize(string name, ref System.Drawing.Image value)
		{
			string fileName = null;
			// Reads the value as a file name. An absent entry leaves the image as it was.
			if (this.Serialize(name, ref fileName))
			{
				if (value != null)
				{
					// The old image is disposed before it is replaced, so the caller must not keep
					// using it.
					value.Dispose();
				}
				value = System.Drawing.Image.FromFile(fileName);
				return true;
			}
			return false;
		}
		bool DravoTec.WinForms.Internal.IPersistBase.Serialize(string name, ref System.Drawing.Font value)
		{
			// Font fields live in a child element. Without one, the font is left unchanged and
			// false is returned.
			if (this.OpenElement(name))
			{
				bool bold = false;
				bool italic = false;
				bool underline = false;
				bool strikeout = false;
				float size = 8f;
				System.Drawing.FontStyle style;
				// Fields start from the current font, or from Arial at 8 points when there is
				// none. A missing field keeps that starting value while Default is set.
				if (value != null)
				{
					name = value.Name;
					bold = value.Bold;
					italic = value.Italic;
					underline = value.Underline;
					strikeout = value.Strikeout;
					size = value.Size;
				}
				else
				{
					name = "Arial";
				}
				this.Serialize("Name", ref name);
				// With the Default flag clear, a missing Name comes back null, so Arial is used.
				if (name == null)
				{
					name = "Arial";
				}
				((DravoTec.WinForms.Internal.IPersistBase)this).Serialize("Size", ref size, 8f);
				this.Serialize("Bold", ref bold, false);
				this.Serialize("Italic", ref italic, false);
				this.Serialize("Underline", ref underline, false);
				this.Serialize("Strikeout", ref strikeout, false);
				// Example: Bold and Underline read as true give Bold | Underline.
				style = System.Drawing.FontStyle.Regular;
				if (bold)
				{
					style |= System.Drawing.FontStyle.Bold;
				}
				if (italic)
				{
					style |= System.Drawing.FontStyle.Italic;
				}
				if (underline)
				{
					style |= System.Drawing.FontStyle.Underline;
				}
				if (strikeout)
				{
					style |= System.Drawing.FontStyle.Strikeout;
				}
				// A new font is always built in this branch, sized in points.
				value = new System.Drawing.Font(name, size, style, System.Drawing.GraphicsUnit.Point);
				this.CloseElement();
				return true;
			}
			return false;
		}
		public System.Enum SerializeEnum(string name, System.Enum value, System.Enum defaultValue)
		{
			string text = this.ReadValue(name);
			if (text != null)
			{
				// The enum type comes from value, so value must not be null. Names match ignoring
				// case.
				return (System.Enum)System.Enum.Parse(value.GetType(), text, true);
			}
			else if ((this.flags & DravoTec.WinForms.Internal.PersFlags.Default) != 0)
			{
				return value;
			}
			else
			{
				return defaultValue;
			}
		}
		System.Enum DravoTec.WinForms.Internal.IPersistBase.Serialize(string name, System.Enum value, System.Enum defaultValue)
		{
			return this.SerializeEnum(name, value, defaultValue);
		}
		public object Serialize(string name, object value, string typeName, DravoTec.WinForms.Internal.ObjFlags objFlags)
		{
			return this.SerializeObject(name, value, typeName, objFlags);
		}
		DravoTec.WinForms.Internal.PersFlags DravoTec.WinForms.Internal.IPersistBase.Flags
		{
			get
			{
				return this.flags;
			}
			set
			{
				this.flags = value;
			}
		}
		int DravoTec.WinForms.Internal.IPersistBase.FileContents
		{
			get
			{
				return this.fileContents;
			}
			set
			{
				this.fileContents = value;
			}
		}
		int DravoTec.WinForms.Internal.IPersistBase.FileVersion
		{
			get
			{
				return this.fileVersion;
			}
			set
			{
				this.fileVersion = value;
			}
		}
		System.Globalization.CultureInfo DravoTec.WinForms.Internal.IPersistBase.Culture
		{
			get
			{
				return this.culture;
			}
			set
			{
				this.culture = value;
			}
		}
		public bool CanSerialize(string name)
		{
			return this.ReadValue(name) != null;
		}
		System.EventHandler DravoTec.WinForms.Internal.IPersistBase.CreateObjectDelegate
		{
			get
			{
				return this.createObjectDelegate;
			}
			set
			{
				this.createObjectDelegate = value;
			}
		}
		/// <summary>
		/// Enters the element only if both the lookup and the child step succeed. A true result
		/// must be matched by one CloseElement.
		/// </summary>
		public bool OpenElement(string name)
		{
			object node = this.LookupObject(name);
			if (node != null)
			{
				object child = this.GetChildObject(node);
				if (child != null)
				{
					this.elementStack.Push(child);
					return true;
				}
			}
			return false;
		}
		public void CloseElement()
		{
			// Pops the innermost element and lets the subclass finish it. Without a matching
			// OpenElement, the empty stack throws.
			this.FinishObject(this.elementStack.Pop());
		}
		private object SerializeList(object target, System.Type type, DravoTec.WinForms.Internal.ObjFlags objFlags)
		{
			DravoTec.WinForms.Internal.ObjFlags itemFlags;
			// Only the Children flag is passed on to items.
			if ((objFlags & DravoTec.WinForms.Internal.ObjFlags.Children) != 0)
			{
				itemFlags = DravoTec.WinForms.Internal.ObjFlags.Children;
			}
			else
			{
				itemFlags = DravoTec.WinForms.Internal.ObjFlags.None;
			}
			// For index-addressed lists, items already exist and are located by index attributes
			// rather than created.
			DravoTec.WinForms.Internal.IListPersist list = target as DravoTec.WinForms.Internal.IListPersist;
			if (list != null)
			{
				string[] indexNames;
				int indexCount = list.GetIndexes(out indexNames);
				int[] indexes = new int[indexCount];
				foreach (object child in this.GetChildren())
				{
					string childName = this.GetObjectName(child);
					// Only children named ITEM, in any letter case, are read.
					if (string.Compare(childName, "ITEM", true, this.culture) != 0)
					{
						continue;
					}
					object childObject = this.GetChildObject(child);
					int count = 0;
					// Stops at the first missing index attribute, and reads the item only when all
					// indexCount values were found. Example: with two index names and only the
					// first present, count stays 1 and the entry is skipped.
					for (int i = 0; i < indexNames.Length; i++)
					{
						string indexValue = this.ReadAttribute(indexNames[i]);
						if (indexValue == null)
						{
							break;
						}
						indexes[count++] = int.Parse(indexValue, this.culture);
					}
					if (count == indexCount)
					{
						object item = list.ItemFromIndex(indexes);
						this.SerializeObject(null, item, null, itemFlags);
					}
					// Every entered child is finished, whether or not an item was read.
					this.FinishObject(childObject);
				}
				return target;
			}

			// Type is null when SerializeObject read into an existing value, so the runtime type
			// is used.
			if (type == null)
			{
				type = target.GetType();
			}
			System.Type itemType;
			if ((objFlags & DravoTec.WinForms.Internal.ObjFlags.Untyped) != 0)
			{
				itemType = null;
			}
			else
			{
				// Without an Item property, the list is returned untouched, before any clearing.
				System.Reflection.PropertyInfo itemProperty = type.GetProperty("Item");
				if (itemProperty == null)
				{
					return target;
				}
				itemType = itemProperty.PropertyType;
			}
			// Other lists are rebuilt: cleared first, then refilled from the ITEM children in
			// document order.
			NameEscaper.TryClear(target);
			foreach (object child in this.GetChildren())
			{
				string childName = this.GetObjectName(child);
				if (string.Compare(childName, "ITEM", true, this.culture) != 0)
				{
					continue;
				}
				object childObject = this.GetChildObject(child);
				object item = null;
				// Simple item types are converted from text through their TypeConverter, using the
				// configured culture.
				if ((itemType != null) && NameEscaper.IsSimpleType(itemType))
				{
					System.ComponentModel.TypeConverter converter = System.ComponentModel.TypeDescriptor.GetConverter(itemType);
					string text = this.ReadValue(null);
					item = converter.ConvertFrom(null, this.culture, text);
				}
				else
				{
					// Untyped lists pass a null item, so SerializeObject must take the type from
					// the element's type attribute.
					if (itemType != null)
					{
						item = NameEscaper.CreateSerializedObject(itemType, this.createObjectDelegate, this.rootAssembly);
					}
					item = this.SerializeObject(null, item, null, itemFlags);
				}
				// Items that could not be created are dropped rather than added as null.
				if (item != null)
				{
					NameEscaper.TryAdd(target, item);
				}
				this.FinishObject(childObject);
			}
			return target;
		}
		private object SerializeArray(object target)
		{
			int maxIndex = -1;
			System.Array array = target as System.Array;
			if (array == null)
			{
				return target;
			}

			System.Type elementType = array.GetType().GetElementType();
			System.Collections.ArrayList values = new System.Collections.ArrayList();
			System.Collections.ArrayList indexes = new System.Collections.ArrayList();
			foreach (object child in this.GetChildren())
			{
				object childObject = this.GetChildObject(child);
				int index;
				try
				{
					// A missing or non-numeric index attribute counts as index 0.
					index = int.Parse(this.ReadAttribute("index"), this.culture);
				}
				catch (System.FormatException)
				{
					index = 0;
				}
				catch (System.ArgumentNullException)
				{
					index = 0;
				}

				if (index > maxIndex)
				{
					maxIndex = index;
				}
				indexes.Add(index);
				object item = null;
				if (NameEscaper.IsSimpleType(elementType))
				{
					System.ComponentModel.TypeConverter converter = System.ComponentModel.TypeDescriptor.GetConverter(elementType);
					string text = this.ReadValue(null);
					item = converter.ConvertFrom(null, this.culture, text);
				}
				else
				{
					// Complex elements are read into the existing entry at that index if there is
					// one, otherwise into a new instance.
					if (index < array.Length)
					{
						item = array.GetValue(index);
					}
					if (item == null)
					{
						item = NameEscaper.CreateSerializedObject(elementType, this.createObjectDelegate, this.rootAssembly);
					}
					item = this.SerializeObject(null, item, null, DravoTec.WinForms.Internal.ObjFlags.Property);
				}
				values.Add(item);
				this.FinishObject(childObject);
			}
			// Example: an array of length 2 with entries at indexes 0 and 4 is replaced by a
			// length-5 copy holding the old elements. Slots 0 and 4 are then set, and the caller
			// gets the new array from the return value.
			if (maxIndex >= array.Length)
			{
				System.Array resized = System.Array.CreateInstance(elementType, maxIndex + 1);
				array.CopyTo(resized, 0);
				array = resized;
				target = array;
			}
			// Values are written in document order, so a repeated index keeps the last value read
			// for it.
			int position = 0;
			foreach (object value in values)
			{
				array.SetValue(value, (int)indexes[position]);
				position += 1;
			}
			return target;
		}
		private object SerializeObject(string name, object value, string typeName, DravoTec.WinForms.Internal.ObjFlags objFlags)
		{
			bool elementOpened = false;
			bool assemblyPushed = false;
			// Non-numeric text, or a position not yet reached, returns value unchanged. Reference
			// reads add nothing to objects.
			if ((objFlags & DravoTec.WinForms.Internal.ObjFlags.Reference) != 0)
			{
				string text = this.ReadValue(name);
				int index = 0;
				if (int.TryParse(text, out index))
				{
					if (index >= this.objects.Count)
					{
						return value;
					}
					return this.objects[index];
				}
				return value;
			}

			// Objects that are neither Named nor Property need their own element. A null name
			// reads in the current context without opening one.
			if ((objFlags & (DravoTec.WinForms.Internal.ObjFlags.Named | DravoTec.WinForms.Internal.ObjFlags.Property)) == 0)
			{
				if ((name == null) || this.OpenElement(name))
				{
					elementOpened = (name != null);
				}
				else
				{
					// No element was found. With Default clear, an IPersistable is passed through
					// a DefaultPersister built with no flags.
					if ((value != null) && ((this.flags & DravoTec.WinForms.Internal.PersFlags.Default) == 0))
					{
						DravoTec.WinForms.Internal.IPersistable defaultTarget = value as DravoTec.WinForms.Internal.IPersistable;
						if (defaultTarget != null)
						{
							if (this.defaultPersister == null)
							{
								this.defaultPersister = new DefaultPersister(DravoTec.WinForms.Internal.PersFlags.None);
							}
							defaultTarget.Serialize(false, this.defaultPersister);
						}
					}
					// Even a missing object takes a slot, so later reference positions stay in
					// step.
					this.objects.Add(value);
					return value;
				}
			}

			if (typeName != null)
			{
				// Example: "Axis" becomes "DravoTec.WinForms.Axis" for a target in
				// DravoTec.WinForms.
				typeName = this.namespacePrefix + typeName;
			}
			else
			{
				// The type comes from the element instead. An assembly attribute switches
				// resolution only when a type is also present, and lasts until this object is
				// done.
				typeName = this.ReadAttribute("type");
				string assemblyName = this.ReadAttribute("assembly");
				if ((typeName != null) && (assemblyName != null))
				{
					this.assemblyStack.Push(this.currentAssembly);
					this.currentAssembly = NameEscaper.LoadAssemblyByName(assemblyName, ((this.flags & DravoTec.WinForms.Internal.PersFlags.PreInstalled) != 0));
					assemblyPushed = true;
				}
				// An object of another type than the one written is replaced, not read into
				// (a SimpleBorder written over the chart's ImageBorder).
				if ((value != null) && (typeName != null) && (value.GetType().FullName != typeName))
				{
					value = null;
				}
			}

			System.Type type = null;
			bool resolved = true;
			// A new instance is created when there is no value or Default is clear. Otherwise the
			// existing value is read into and type stays null.
			if ((value == null) || ((this.flags & DravoTec.WinForms.Internal.PersFlags.Default) == 0))
			{
				if ((value == null) && (typeName == null))
				{
					// With nothing to read into and no type to create, the element is skipped.
					resolved = false;
				}
				else
				{
					type = NameEscaper.ResolveType(this.currentAssembly, typeName);
					if (type == null)
					{
						resolved = false;
					}
					else
					{
						value = NameEscaper.CreateSerializedObject(type, this.createObjectDelegate, this.rootAssembly);
						if (value == null)
						{
							resolved = false;
						}
					}
				}
			}

			if (resolved)
			{
				if ((objFlags & DravoTec.WinForms.Internal.ObjFlags.List) != 0)
				{
					value = this.SerializeList(value, type, objFlags);
				}
				else if ((objFlags & DravoTec.WinForms.Internal.ObjFlags.Array) != 0)
				{
					value = this.SerializeArray(value);
				}

				DravoTec.WinForms.Internal.IPersistable persistable = value as DravoTec.WinForms.Internal.IPersistable;
				if (persistable != null)
				{
					string previousName;
					// Named objects extend currentName only during their own read. Example:
					// "Chart" plus "Title" gives "ChartTitle", and "Chart" is restored afterwards.
					if ((objFlags & DravoTec.WinForms.Internal.ObjFlags.Named) == 0)
					{
						previousName = null;
					}
					else
					{
						previousName = this.currentName;
						if (previousName == null)
						{
							this.currentName = name;
						}
						else
						{
							this.currentName += name;
						}
					}
					persistable.Serialize(false, this);
					if ((objFlags & DravoTec.WinForms.Internal.ObjFlags.Named) != 0)
					{
						this.currentName = previousName;
					}
				}
			}

			// Cleanup runs whether or not the object resolved, keeping the element and assembly
			// stacks balanced.
			if (elementOpened)
			{
				this.CloseElement();
			}
			if (assemblyPushed)
			{
				this.currentAssembly = (System.Reflection.Assembly)this.assemblyStack.Pop();
			}
			// Recorded even when null, so that positions stay aligned for later Reference entries.
			this.objects.Add(value);
			return value;
		}
	}
}
