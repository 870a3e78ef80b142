/*
 * Turns a data source's item properties into an ordered list of field maps, each tagging one
 * property with the role the chart gives it. FillFromSchema takes the properties from the
 * settings' data provider and passes them to BuildFieldMaps. BuildFieldMaps asks Map for a role by
 * type code, keeps at most one label and one X field, and pairs value fields when the style asks
 * for X or From values. After that the collection is a plain editable list, and each FieldMap
 * saves and loads its name, display name and usage through IPersistable. Both BuildFieldMaps and
 * Map read the settings given to the constructor.
 */
using System;
using System.Drawing.Design;
using System.Collections;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Windows.Forms;
using System.Security.Permissions;

namespace DravoTec.WinForms
{
    public sealed class FieldMapCollection : ICollection
    {    
        /// <summary>
        /// Backing store; the typed members put FieldMap entries in it, and the indexer casts them
        /// back out.
        /// </summary>
        ArrayList list;
        /// <summary>
        /// Its Style decides the roles; it stays null when the parameterless constructor is used.
        /// </summary>
        DataSourceSettings _dataSourceSettings;

        public FieldMapCollection()
        {
            list = new ArrayList ();
        }

        public FieldMapCollection (DataSourceSettings dataSourceSettings) : this ()
        {
            _dataSourceSettings = dataSourceSettings;
        }

        internal DataSourceSettings DataSourceSettings 
        {
            get 
            {
                return _dataSourceSettings;
            }
        }

        /// <summary>
        /// Clears the old entries first, then adds one FieldMap per property in property order, so
        /// list index m matches coll index m.
        /// </summary>
        internal void BuildFieldMaps (PropertyDescriptorCollection coll)
        {
            int pdcount = coll.Count;
            list.Clear ();
            list.Capacity = pdcount;

            DataSourceStyles dss = _dataSourceSettings.Style;
            // Count how many fields have claimed each role so far, including fields later demoted;
            // the caps and the final pass read them.
            int usedIndicesForValue = 0;
            int usedIndicesForX = 0;
            int usedIndicesForLabel = 0;
            int m;
            for (m=0; m<pdcount; m++)
            {
                PropertyDescriptor pdItem = coll[m];
                TypeCode pdItemType = Type.GetTypeCode(pdItem.PropertyType);
                FieldUsage usage = Map(pdItemType);
                switch (usage)
                {
                    case FieldUsage.XValue:
                        {
                            // Only the first X field keeps its role: with two DateTime columns the
                            // first stays XValue and the second becomes NotUsed.
                            if (++usedIndicesForX > 1)
                                usage = FieldUsage.NotUsed;
                            break;
                        }
                    case FieldUsage.Label:
                        {
                            if (++usedIndicesForLabel > 1)
                                usage = FieldUsage.NotUsed;
                            break;
                        }
                    case FieldUsage.Value:
                        {
                            // ReadXValues is tested first, so X/Y pairing wins when both flags are
                            // set. With three numeric fields the roles are XValue, Value, XValue.
                            // These converted X fields don't raise usedIndicesForX, so the one-X
                            // cap doesn't limit them.
                            if ((dss & DataSourceStyles.ReadXValues) != 0)
                            {
                                // values alternate as X/Y pairs
                                if ((usedIndicesForValue & 1) == 0)
                                    usage = FieldUsage.XValue;
                            }
                            else if ((dss & DataSourceStyles.ReadYFromValues) != 0)
                            {
                                // values alternate as From/To pairs
                                if ((usedIndicesForValue & 1) == 0)
                                    usage = FieldUsage.FromValue;
                            }
                            // Counted whether or not the role was changed, so the even/odd pairing
                            // goes by position among value fields.
                            usedIndicesForValue++;
                            break;
                        }
                }
                FieldMap fieldMap = new FieldMap();
                fieldMap.Usage = usage;
                fieldMap.Name = pdItem.Name;
                fieldMap.DisplayName = pdItem.DisplayName;
                list.Add (fieldMap);
            }
            
            // With no value fields nothing can be plotted, so label and X roles are dropped as
            // well and every entry ends as NotUsed.
            if (usedIndicesForValue == 0)
            {
                if (usedIndicesForLabel > 0 || usedIndicesForX > 0)
                {
                    foreach (FieldMap fieldMap in list)
                        fieldMap.Usage = FieldUsage.NotUsed;
                }
            }
            else if (usedIndicesForLabel > 0 && usedIndicesForX > 0)
            {
                // When both a label and an X field exist, the X field is kept: String, DateTime,
                // Int32 ends as NotUsed, XValue, Value.
                foreach (FieldMap fieldMap in list)
                {
                    if (fieldMap.Usage == FieldUsage.Label)
                        fieldMap.Usage = FieldUsage.NotUsed;
                }
            }
        }

        /// <summary>
        /// Numeric types and Boolean become plotted values, Char and String labels, and DateTime an
        /// X value unless DatesAsLabels is set; any other type code, such as Object or DBNull, is
        /// NotUsed.
        /// </summary>
        FieldUsage Map(TypeCode typecode)
        {
            switch(typecode)
            {
                case TypeCode.Boolean:
                    return FieldUsage.Value;

                case TypeCode.Char:
                    return FieldUsage.Label ;

                case TypeCode.Byte:
                    return FieldUsage.Value ;

                case TypeCode.Int16:
                    return FieldUsage.Value ;

                case TypeCode.Int32:
                    return FieldUsage.Value ;

                case TypeCode.Int64:
                    return FieldUsage.Value ;

                case TypeCode.Single:
                    return FieldUsage.Value ;

                case TypeCode.Double:
                    return FieldUsage.Value ;

                case TypeCode.Decimal:
                    return FieldUsage.Value ;

                case TypeCode.DateTime:
                        // Reads the settings directly, so this case needs a collection built with
                        // settings.
                        if ((_dataSourceSettings.Style & DataSourceStyles.DatesAsLabels) != 0)
                            return FieldUsage.Label;

                    return FieldUsage.XValue ;

                case TypeCode.SByte:
                    return FieldUsage.Value ;

                case TypeCode.UInt16:
                    return FieldUsage.Value ;

                case TypeCode.UInt32:
                    return FieldUsage.Value ;

                case TypeCode.UInt64:
                    return FieldUsage.Value ;

                case TypeCode.String:
                    return FieldUsage.Label;

                default:
                    return FieldUsage.NotUsed;
            }
        }

        /// <summary>
        /// An index out of range throws from ArrayList; the setter replaces the entry in place
        /// without rebuilding.
        /// </summary>
        public FieldMap this[int n]  
        {
            get 
            {
                return (FieldMap)list[n];
            }
            set 
            {
                list[n] = value;
            }
        }

        /// <summary>
        /// Throws InvalidOperationException with a resource message when the settings or their
        /// provider is missing. Otherwise it replaces all entries with maps built from the
        /// provider's item properties.
        /// </summary>
        public void FillFromSchema ()
        {
            if (_dataSourceSettings != null && _dataSourceSettings.DataProvider != null)
                BuildFieldMaps (_dataSourceSettings.DataProvider.GetItemProperties ());
            else
                throw new InvalidOperationException(Chart.GetResourceString("ErrNoDataSource"));
        }

        public int Count // ICollection 
        {
            get 
            {
                return list.Count;
            }
        }

        public void Clear ()
        {
            list.Clear ();
        }

        /// <summary>
        /// Treats a null collection and an empty one alike.
        /// </summary>
        public static bool IsNullOrEmpty (FieldMapCollection fields)
        {
            return fields == null || fields.Count == 0;
        }

        #region ICollection
        /// <summary>
        /// Untyped copy; ArrayList throws if the target array's element type can't hold FieldMap.
        /// </summary>
        void ICollection.CopyTo(Array array, int index) 
        {
            list.CopyTo (array, index);
        }

        object ICollection.SyncRoot 
        {
            get 
            {
                return list.SyncRoot;
            }
        }

        bool ICollection.IsSynchronized 
        {
            get 
            {
                return list.IsSynchronized;
            }
        }

        IEnumerator IEnumerable.GetEnumerator() 
        {
            return list.GetEnumerator();
        }
        #endregion
        #region CollBase
        public void RemoveAt(int index) 
        {
            list.RemoveAt (index); 
        }

        public int IndexOf (FieldMap obj) 
        {
            return list.IndexOf (obj); 
        }

        public bool Contains (FieldMap item) 
        {
            return list.Contains (item);
        }

        public void Remove (FieldMap item) 
        {
            list.Remove (item);
        }

        /// <summary>
        /// Appends in array order after the existing entries; no roles are recomputed.
        /// </summary>
        public void AddRange (FieldMap[] items) 
        {
            list.AddRange (items);
        }

        public void Add (FieldMap item) 
        {
            list.Add (item);
        }

        public void Insert (int index, FieldMap item) 
        {
            list.Insert (index, item);
        }

        public void CopyTo (FieldMap[] items, int index) 
        {
            list.CopyTo (items, index);
        }
        #endregion
    }

    /// <summary>
    /// One data field: the property name it reads, an optional display name, and the role the chart
    /// gives it.
    /// </summary>
    [TypeConverter(typeof (DravoTec.WinForms.Internal.InstanceDescriptorConverter))]
    public class FieldMap : DravoTec.WinForms.Internal.IPersistable
    {
        string _name;
        /// <summary>
        /// Null means DisplayName falls back to Name.
        /// </summary>
        string _displayName = null;
        FieldUsage _usage;

        public FieldMap()
        {
        }

        /// <summary>
        /// Leaves the display name unset, so it follows the field name.
        /// </summary>
        public FieldMap (string fieldName, FieldUsage usage) : this ()
        {
            _name = fieldName;
            _usage = usage;
        }

        /// <summary>
        /// Name and DisplayName go by ref so the store can read or write them. Usage goes by value
        /// and is reassigned from the result, with FieldUsage.Default passed as its default.
        /// </summary>
        void Internal.IPersistable.Serialize (bool Load, Internal.IPersistBase pb)
        {
            pb.Serialize ("Name", ref _name);
            pb.Serialize ("DisplayName", ref _displayName);
            _usage = (FieldUsage)pb.Serialize ("Usage", _usage, FieldUsage.Default);
        }

        public string Name 
        {
            get 
            {
                return _name;
            }
            set 
            {
                _name = value;
            }
        }
        public string DisplayName 
        {
            get 
            {
                // Setting null again restores the fallback to Name.
                if (_displayName == null)
                    return _name;

                return _displayName;
            }
            set 
            {
                _displayName = value;   
            }
        }
        public FieldUsage Usage 
        {
            get 
            {
                return _usage;
            }
            set 
            {
                _usage = value;  
            }
        }
    }
}
