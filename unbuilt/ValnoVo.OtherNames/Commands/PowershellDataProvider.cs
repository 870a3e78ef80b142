/*
 * Adapts a collection of PowerShell objects to the DravoTec data-provider interface and walks it
 * with a single enumerator whose position starts at -1. Column descriptors are built lazily from
 * the first object only. EnsureProperties peeks that object with MoveNext and sets firstFetched,
 * so the next MoveNext hands the same item back instead of skipping it. Plain values get one
 * DoubleDescriptor, while objects and dates go through a PropertyWalker that reports each column
 * to AddColumn. Load resets the enumerator, descriptors and field lists, and setting Position back
 * to -1 restarts enumeration.
 */
namespace ValnoVo.Commands
{
    using System;
    using System.Collections.Generic;
    using System.Collections.Specialized;
    using System.ComponentModel;
    using System.Management.Automation;
    using DravoTec.WinForms;
    using DravoTec.WinForms.Internal;
    using ValnoVo.Data;

    internal class PowershellDataProvider : DravoTec.WinForms.Internal.IDataProvider, IConditionalSource
    {
        /// <summary>
        /// The objects being served; Count reads this directly, and a reset of Position to -1 takes
        /// a fresh enumerator from it.
        /// </summary>
        private ICollection<PSObject> items;
        /// <summary>
        /// Stays at -1 until the first item is read and becomes 0 once it is; each real advance of
        /// the enumerator raises it by one.
        /// </summary>
        private int position;
        private PropertyDescriptor[] properties;
        private StringCollection usedFields;
        private StringCollection valueFields;
        private IEnumerator<PSObject> enumerator;
        /// <summary>
        /// True while EnsureProperties has fetched the first item but MoveNext has not yet handed
        /// it out.
        /// </summary>
        private bool firstFetched;
        /// <summary>
        /// AddColumn fills this while the walker runs, and it is then copied into properties.
        /// </summary>
        private List<PropertyDescriptor> descriptors;
        private PowershellSource source;

        public PowershellDataProvider(PowershellSource powershellSource, ICollection<PSObject> objects)
        {
            source = powershellSource;
            Load(objects);
        }

        /// <summary>
        /// Null entries are dropped, and a list that ends up empty is stored as null. Null or empty
        /// input leaves the existing field unchanged. Value fields are lowercased so AddColumn can
        /// match them against a lowercased property name.
        /// </summary>
        private void SetFields(string[] used, string[] values)
        {
            if (used != null && used.Length > 0)
            {
                this.usedFields = new StringCollection();
                foreach (string fieldName in used)
                {
                    if (fieldName != null)
                    {
                        usedFields.Add(fieldName);
                    }
                }
                if (this.usedFields.Count == 0)
                {
                    this.usedFields = null;
                }
            }
            if ((values != null) && (values.Length > 0))
            {
                this.valueFields = new StringCollection();
                foreach (string text1 in values)
                {
                    if (text1 != null)
                    {
                        this.valueFields.Add(text1.ToLowerInvariant());
                    }
                }
                if (this.valueFields.Count == 0)
                {
                    this.valueFields = null;
                }
            }
        }

        public void Load(ICollection<PSObject> objects)
        {
            this.items = objects;
            this.position = -1;
            // The old enumerator is disposed before it is replaced. Descriptors and field lists
            // are cleared so the next EnsureProperties rebuilds them from the new first object.
            if (this.enumerator != null)
            {
                this.enumerator.Dispose();
                this.enumerator = null;
            }
            if (objects != null)
            {
                this.enumerator = objects.GetEnumerator();
            }
            this.properties = null;
            this.firstFetched = false;
            this.usedFields = null;
            this.valueFields = null;
        }

        int IDataProvider.Count
        {
            get
            {
                return this.items.Count;
            }
        }

        object IDataProvider.Current
        {
            get
            {
                return this.enumerator.Current;
            }
        }

        event DataChangedEventHandler IDataProvider.DataChanged
        {
            add { }
            remove { }
        }

        DataProviderFlags IDataProvider.Flags
        {
            get
            {
                return (DataProviderFlags)1;
            }
        }

        private void EnsureProperties()
        {
            if (this.properties == null)
            {
                // Peeks only when nothing has been read yet; otherwise it uses the item the
                // enumerator already sits on.
                if (this.position == -1)
                {
                    if (!this.enumerator.MoveNext())
                    {
                        // An empty collection yields no columns, and position stays -1.
                        this.properties = new PropertyDescriptor[0];
                        return;
                    }
                    // Example: with three items, this moves to item 0 and sets position 0.
                    // MoveNext then returns true once without advancing, and the call after that
                    // moves to item 1.
                    this.position++;
                    this.firstFetched = true;
                }
                this.descriptors = new List<PropertyDescriptor>();
                PSObject psObject1 = this.enumerator.Current;
                // Only the first object's base type decides the column layout; later objects do
                // not change it.
                TypeCode typeCode1 = Type.GetTypeCode(psObject1.BaseObject.GetType());
                // Object and DateTime go through the walker. Every other type code, including
                // String and the numeric types, falls through to a single DoubleDescriptor.
                switch (typeCode1)
                {
                    case TypeCode.Object:
                    case TypeCode.DateTime:
                        IDataSourceHost dataSourceHost1 = ((IDataSource)this.source).Host;
                        // Without a host, usedFields is reset to null while valueFields keeps
                        // whatever it held.
                        if (dataSourceHost1 == null)
                        {
                            this.usedFields = null;
                        }
                        else
                        {
                            this.SetFields(dataSourceHost1.UsedFields, dataSourceHost1.ValueFields);
                        }
                        CredentialCache c1 = source.Expressions;
                        // AddColumn is passed as the callback, and ProcessObject runs before
                        // ProcessDeferredColumns. descriptors must already be a fresh list at this
                        // point.
                        PropertyWalker f1 = new PropertyWalker(c1, this.usedFields, this.valueFields, new ColumnVisitor(this.AddColumn));
                        f1.ProcessObject(psObject1);
                        f1.ProcessDeferredColumns();
                        this.properties = this.descriptors.ToArray();
                        return;
                }
                this.descriptors.Add(new DoubleDescriptor());
                this.properties = this.descriptors.ToArray();
            }
        }

        /// <summary>
        /// A column with a PSPropertyInfo becomes a property-backed descriptor, and one without
        /// becomes a script-backed descriptor built from its name and script. Both cases return
        /// true.
        /// </summary>
        private bool AddColumn(object sender, ColumnDefinition column)
        {
            PSPropertyInfo psPropertyInfo1 = column.Property;
            if (psPropertyInfo1 != null)
            {
                PowershellPropertyDescriptor c1 = new PowershellPropertyDescriptor(this, psPropertyInfo1, column.ValueType);
                if (this.valueFields != null)
                {
                    String s1 = psPropertyInfo1.Name.ToLowerInvariant();
                    // Example: if valueFields holds "size" and the property Size is typed string,
                    // the column is marked to convert to double. A numeric or DateTime Size would
                    // keep its type.
                    if (this.valueFields.Contains(s1) && !Helpers.IsAnyNumericType(column.ValueType) && (column.ValueType != typeof(DateTime)))
                    {
                        c1.SetConvertsToDouble(true);
                    }
                }
                this.descriptors.Add(c1);
                return true;
            }
            PowershellPropertyDescriptor c2 = new PowershellPropertyDescriptor(column.Name, column.Script, column.ValueType);
            this.descriptors.Add(c2);
            return true;
        }

        public PropertyDescriptorCollection GetItemProperties()
        {
            this.EnsureProperties();
            return new PropertyDescriptorCollection(this.properties);
        }

        bool IDataProvider.MoveNext()
        {
            // The first call after the peek in EnsureProperties reports the already-fetched item
            // without touching position or the enumerator.
            if (this.firstFetched)
            {
                this.firstFetched = false;
                return true;
            }
            this.position++;
            return this.enumerator.MoveNext();
        }

        int IDataProvider.Position
        {
            get
            {
                return this.position;
            }
            set
            {
                // Only a reset from a started state does work here; setting -1 while already at -1
                // just stores it.
                if ((value == -1) && (this.position != -1))
                {
                    // If only the peeked first item has been read, the enumerator still sits on
                    // it. position therefore stays 0, and firstFetched lets MoveNext return that
                    // item.
                    if ((this.position == 0) && this.firstFetched)
                    {
                        return;
                    }
                    if (this.enumerator != null)
                    {
                        this.enumerator.Dispose();
                        this.enumerator = null;
                    }
                    // The new enumerator starts before the first item, which matches position -1.
                    this.enumerator = this.items.GetEnumerator();
                }
                this.position = value;
            }
        }

        /// <summary>
        /// Matches descriptor names case-insensitively and returns the first match. It returns null
        /// when no column matches, including when the collection is empty.
        /// </summary>
        internal PropertyDescriptor FindProperty(string name)
        {
            PropertyDescriptor descriptor = null;
            this.EnsureProperties();
            foreach (PropertyDescriptor descriptor3 in this.properties)
            {
                if (string.Compare(descriptor3.Name, name, true) == 0)
                {
                    descriptor = descriptor3;
                    break;
                }
            }
            return descriptor;
        }

        /// <summary>
        /// Forwards the point attributes and callback list to the PowershellSource given at
        /// construction.
        /// </summary>
        void IConditionalSource.a(PointAttributes attributes, List<ConditionalCallback> callbacks)
        {
            source.AppendPointEvaluators(attributes, callbacks);
        }
    }
}
