/*
 * Supplies property-grid support for list-like data, in three separate types.
 * ValueChangeDescriptor presents one list element as a property named by its index. It listens for
 * value changes on every property of that element and reports them as its own change. Its SetValue
 * writes the new element back into an IList component and moves the listeners to the new element.
 * CommandVirtualList enumerates the integers 0 to count-1 without storing them.
 * EldevexDescriptionAttribute looks up descriptions in a static dictionary shared by all
 * instances, which is filled once from an XML file on first use, and falls back to the key itself.
 */
using System;
using System.Collections;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Globalization;
using System.Resources;
using System.Runtime.InteropServices;
using System.Xml;
using System.Reflection;
using System.IO;

namespace DravoTec.WinForms.Internal
{
    class ValueChangeDescriptor : PropertyDescriptor
    {
        /// <summary>
        /// Set by the first reported change and never cleared, not even by SetValue, so
        /// ShouldSerializeValue stays true from then on.
        /// </summary>
        bool changed;
        object item;
        int index;

        /// <summary>
        /// The base name comes from value.ToString(), so value must not be null; position serves
        /// both DisplayName and the write-back in SetValue.
        /// </summary>
        public ValueChangeDescriptor(object value, int position)
            : base(value.ToString(), null)
        {
            this.index = position;
            this.item = value;
            PropertyDescriptorCollection properties = TypeDescriptor.GetProperties(this.item);
            foreach (PropertyDescriptor property in properties)
                property.AddValueChanged(this.item, new EventHandler(this.OnItemValueChanged));
        }

        public override object GetValue(object component)
        {
            return this.item;
        }

        /// <summary>
        /// Re-raises a change inside the element as a change of this descriptor, passing the
        /// element as the component.
        /// </summary>
        void OnItemValueChanged(object sender, EventArgs e)
        {
            this.OnValueChanged(this.item, EventArgs.Empty);
            this.changed = true;
        }

        public override bool ShouldSerializeValue(object component)
        {
            return this.changed;
        }

        public override string DisplayName
        {
            get
            {
                CultureInfo culture = CultureInfo.CurrentCulture;
                string format = "[{0}]";
                object[] args = new object[1];
                args[0] = this.index;
                // For example, index 3 gives "[3]".
                return String.Format(culture, format, args);
            }
        }

        public override Type PropertyType
        {
            get
            {
                return this.item.GetType();
            }
        }
		/// <summary>
		/// The handlers must come off the old element before item is replaced; reversing the two
		/// loops would leave the old element still raising changes here. A new delegate with the
		/// same target and method removes the old one. If component is not an IList, only the held
		/// element changes.
		/// </summary>
		public override void SetValue(object component, object value)
        {
            IList list = component as IList;
            if (list != null)
                list[this.index] = value;
            foreach (PropertyDescriptor property in TypeDescriptor.GetProperties(this.item))
                property.RemoveValueChanged(this.item, new EventHandler(this.OnItemValueChanged));
            this.item = value;
            foreach (PropertyDescriptor property in TypeDescriptor.GetProperties(this.item))
                property.AddValueChanged(this.item, new EventHandler(this.OnItemValueChanged));
        }

        public override bool CanResetValue(object component)
        {
            return false;
        }

        public override Type ComponentType
        {
            get
            {
                return this.item.GetType();
            }
        }

        public override bool IsReadOnly
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// The converter follows the runtime type of the current element, so it can change after
        /// SetValue.
        /// </summary>
        public override TypeConverter Converter
        {
            get
            {
                return TypeDescriptor.GetConverter(this.PropertyType);
            }
        }

        public override void ResetValue(object component)
        {
        }

        /// <summary>
        /// NotifyParentProperty(true) marks this entry so a change to it is reported to the owning
        /// parent property.
        /// </summary>
        protected override void FillAttributes(IList attributeList)
        {
            base.FillAttributes(attributeList);
            attributeList.Add(new NotifyParentPropertyAttribute(true));
        }
    }

    /// <summary>
    /// Current is -1 before the first MoveNext; with count 3 it yields 0, 1, 2, and with count 0 or
    /// less MoveNext is false at once.
    /// </summary>
    public sealed class CommandVirtualList : IEnumerator
    {
        int count;
        int position;

        internal CommandVirtualList(int count)
        {
            this.count = count;
            this.position = -1;
        }

        object IEnumerator.Current
        {
            get
            {
                return this.position;
            }
        }

        int Current
        {
            get
            {
                return this.position;
            }
        }

        bool IEnumerator.MoveNext()
        {
            if (this.position < this.count - 1)
            {
                this.position++;
                return true;
            }
            return false;
        }

        void IEnumerator.Reset()
        {
            this.position = -1;
        }
    }

    [AttributeUsage(AttributeTargets.Property), ComVisible(false)]
    public sealed class EldevexDescriptionAttribute : DescriptionAttribute
    {
        /// <summary>
        /// Null means not loaded yet; GetDescription sets it before loading, so a missing or broken
        /// file leaves it empty and is not retried.
        /// </summary>
        static StringDictionary dictionary;

        public EldevexDescriptionAttribute()
        {
        }

        public EldevexDescriptionAttribute(string descriptionKey)
        {
            base.DescriptionValue = this.GetDescription(descriptionKey);
        }

        void LoadDescriptions()
        {
            StringDictionary descriptions;
            string path;
            

            path = ProductInfo.ResolveUrl(Assembly.GetAssembly(this.GetType()).GetName().Name + ".xml",false);
            if (File.Exists(path) == false)
                return;

            descriptions = EldevexDescriptionAttribute.Dictionary;
            XmlDocument document = new XmlDocument();
            // With no resolver, external DTDs and entities in the file are not fetched.
            document.XmlResolver = null;
            document.Load(path);
            foreach (XmlNode node in document.DocumentElement.ChildNodes)
            {
                if (node.Name != "members")
                    continue;

                foreach (XmlNode member in node.ChildNodes)
                {
                    XmlAttribute nameAttribute = member.Attributes["name"];
                    if (nameAttribute == null)
                        continue;

                    string key = nameAttribute.Value;
                    if (key == null)
                        continue;

                    if (key.StartsWith("P:"))
                    {
                        #region create env and property keys
                        // Keeps the last two dotted segments: "P:A.B.Chart.Title" first finds the
                        // dot before "Title", then the one before "Chart", giving "Chart.Title".
                        int dot = key.LastIndexOf('.');// catch property name
                        dot = key.LastIndexOf('.', dot - 1);// env/property name
                        key = key.Substring(dot + 1);// key

                        // Replace changes every occurrence, so "ChartCore.Title" becomes
                        // "Chart.Title".
                        if (key.StartsWith("ChartCore."))
                            // port ChartCore namespace
                            key = key.Replace("ChartCore.", "Chart.");

                        // Env
                        try
                        {
                            // The description is the inner text of the member's first child.
                            // StringDictionary keys ignore case, and Add throws on a duplicate, so
                            // the first entry loaded wins.
                            descriptions.Add(key, member.ChildNodes[0].InnerText);
                        }
                        catch (ArgumentException) 
                        {
                            // avoid exception escape if the key already exists
                        }
                        #endregion
                    }
                }
            }
        }

        string GetDescription(string descriptionKey)
        {
            string description;
			// Loads once on first lookup. An XmlException is swallowed, and any entries added
			// before the failure are kept.
			if (EldevexDescriptionAttribute.Dictionary == null)
            {
			    EldevexDescriptionAttribute.Dictionary = new StringDictionary();
                try
                {
                    this.LoadDescriptions();
                }
                catch (XmlException) 
                {
                }
            }
			// The indexer gives null for an unknown key, so an unmatched "Chart.Title" is shown as
			// "Chart.Title" itself.
			description = EldevexDescriptionAttribute.Dictionary[descriptionKey];
			if (description != null)
			    return description;
			return descriptionKey;
        }
		
		public static StringDictionary Dictionary
		{
		    get { return dictionary; }
			set { dictionary = value; }
		}
    }
}
