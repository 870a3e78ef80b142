/*
 * Describes the data a chart wizard works with and keeps the classes that carry it between pages.
 * WizardState is a bag of shared values, PageInfo describes one page, PageHistoryEntry pairs a
 * page with its state object, and PageListCursor pairs a list with a position in it.
 * WizardColumnData describes one data column and sorts its type into whole-number (including
 * decimal), floating point, string or DateTime. Its nested Collection keeps running counts of each
 * kind as columns are added, so callers can ask how many numeric, text or date columns exist
 * without scanning the list again.
 */
using System;
using System.Data.Common;
using System.Data;
using System.Drawing.Design;
using System.Collections;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Windows.Forms;
using System.Xml;
using DravoTec.WinForms;

namespace DravoTec.Wizard
{
    #region [Class: WizardState]
    ///<summary>
    ///Helper class that holds the state shared by the wizard pages
    /// </summary>
    internal sealed class WizardState
    {
        /// <summary>
        /// Each field backs one property below, and the pairing follows the code, not the field
        /// names: tableName backs SourceName, connection backs Connection, connectionString backs
        /// Caption, dataSource backs Tag, schema backs Data and promptForNewConnection backs
        /// Modified.
        /// </summary>
        string tableName;

        DbConnection connection;

        string connectionString;

        object dataSource;

        DataTable schema;

        bool promptForNewConnection;

        #region Properties
        /// <summary>
        /// Gets or sets the name of the data source
        /// </summary>
        internal string SourceName { get { return tableName; } set { tableName = value; } }

        /// <summary>
        /// Gets or sets the DbConnection object that is used to retrieve the data
        /// </summary>
        internal DbConnection Connection { get { return connection; } set { connection = value; } }

        /// <summary>
        /// Gets or sets an object attached to the state
        /// </summary>
        internal object Tag { get { return dataSource; } set { dataSource = value; } }

        /// <summary>
        /// Gets or sets the data table
        /// </summary>
        internal DataTable Data { get { return schema; } set { schema = value; } }

        /// <summary>
        /// Gets or sets the caption
        /// </summary>
        internal string Caption { get { return connectionString; } set { connectionString = value; } }

        /// <summary>
        /// Gets or sets whether the state was modified
        /// </summary>
        public bool Modified { get { return promptForNewConnection; } set { promptForNewConnection = value; } }
        #endregion
    }
    #endregion

    #region [Class: PageHistoryEntry]
    ///<summary>
    ///Helper class that holds a page together with the state object for that page
    /// </summary>
    internal sealed class PageHistoryEntry
    {
        /// <summary>
        /// Both fields are set only by the constructor and exposed read-only, so an entry keeps the
        /// page and state references it was built with; the objects they point to can still change.
        /// </summary>
        PageInfo pageInfo;
        object instance;
        ///<summary>
        ///Constructor
        ///<param name="pageInfo">The page</param>
        ///<param name="instance">The state object</param>
        /// </summary>
        public PageHistoryEntry(PageInfo pageInfo, object instance)
        {
            this.pageInfo = pageInfo;
            this.instance = instance;
        }

        ///<summary>
        ///Gets the page
        /// </summary>
        public PageInfo Page { get { return pageInfo; } }

        ///<summary>
        ///Gets the state object
        /// </summary>
        public object State { get { return instance; } }
    }
    #endregion

    #region [Class: PageListCursor]
    ///<summary>
    ///Helper class that holds a list together with a position in it
    /// </summary>
    internal sealed class PageListCursor
    {
        /// <summary>
        /// The cursor stores the caller's ArrayList reference rather than a copy, so later changes
        /// to that list show through Items and Current.
        /// </summary>
        ArrayList items;
        int index;

        public PageListCursor(ArrayList items, int index)
        {
            this.items = items;
            // The index is stored without a range check; a negative value or one past the end only
            // fails later, when Current reads the list.
            this.index = index;
        }

        public ArrayList Items { get { return items; } }

        public int Index { get { return index; } }

        /// <summary>
        /// Throws ArgumentOutOfRangeException if the stored index is outside 0..Count-1, for
        /// example index 3 on a three-item list, and returns the item itself when the index is
        /// valid.
        /// </summary>
        public object Current { get { return items[index]; } }
    }
    #endregion

    #region [Class: PageInfo]
    /// <summary>
    /// Helper class that holds all data that is needed to drive a Wizard page
    /// </summary>
    public sealed class PageInfo
    {
        #region Fields
        /// <summary>
        /// These initial values apply to every new page: NextEnabled Auto, Accept enabled, added to
        /// the stack and navigation buttons shown. The constructor always overwrites path with its
        /// argument, which may be null.
        /// </summary>
        private string path = String.Empty;
        private string nextPath;
        private Type type;
        private Control control;
        private Next nextEnabled = Next.Auto;
        private bool acceptEnabled = true;
        private bool addToStack = true;
        private bool navigationButtonsVisible = true;
        private XmlElement xmlElement;
        #endregion

        #region PageInfoCollection
        /// <summary>
        /// Strongly typed collection of PageInfo objects.
        /// </summary>
        internal sealed class PageInfoCollection : ICollection
        {
            /// <summary>
            /// Every operation forwards to this list, so page order is insertion order and the same
            /// PageInfo may appear more than once.
            /// </summary>
            private ArrayList arrayList;

            #region Constructor
            public PageInfoCollection()
            {
                arrayList = new ArrayList();
            }
            #endregion

            /// <summary>
            /// Gets the PageInfo object found in the collection at the specified index.
            /// </summary>
            /// 
            /// <value>The PageInfo object found in the collection at the specified index.</value>
            public PageInfo this[int index]
            {
                get
                {
                    return (PageInfo)arrayList[index];
                }
            }

            /// <summary>
            /// Inserts a PageInfo object into the collection at the specified index.
            /// </summary>
            /// 
            /// <param name="index">The location to insert the value into.</param> 
            /// <param name="value">The PageInfo to insert into the collection.</param>
            public void InsertPage(int index, PageInfo value)
            {
                // Index may equal the current count, which appends; a larger value throws
                // ArgumentOutOfRangeException.
                this.arrayList.Insert(index, value);
            }

            /// <summary>
            /// Appends a PageInfo object to the collection.
            /// </summary>
            /// 
            /// <param name="value">The PageInfo to insert into the collection.</param>
            public void AddPage(PageInfo value)
            {
                this.arrayList.Add(value);
            }

            public void RemoveRange(int index, int count)
            {
                this.arrayList.RemoveRange(index, count);
            }

            /// <summary>
            /// Removing and then inserting at the same index keeps the count and the positions of
            /// all other pages unchanged. The index must refer to an existing page, because
            /// RemoveAt throws otherwise.
            /// </summary>
            public void ReplaceAt(int index, PageInfo info)
            {
                this.arrayList.RemoveAt(index);
                this.InsertPage(index, info);
            }

            /// <summary>
            /// Scans in order and returns the zero-based index of the first page whose Type equals
            /// the given type and whose path matches. Otherwise it returns -1.
            /// </summary>
            public int FindPageIndex(Type type, string path)
            {
                int index = 0;
                foreach (PageInfo info in this.arrayList)
                {
                    // Null and empty paths count as equal, so a page built with path "" is found
                    // by a null query. Non-empty paths must match exactly and case-sensitively:
                    // "Data" does not match "data".
                    if (info.Type.Equals(type) 
                        && ((String.IsNullOrEmpty(path) && (String.IsNullOrEmpty(info.Path))) 
                            || (String.Equals(info.Path, path))))
                    {
                        return index;
                    }
                    index++;
                }
                return -1; // not found
            }

            #region ICollection Members

            bool ICollection.IsSynchronized
            {
                get { return this.arrayList.IsSynchronized; }
            }

            /// <summary>
            /// Count and IsSynchronized are implemented explicitly, so callers must cast to
            /// ICollection to read them; CopyTo and GetEnumerator are public.
            /// </summary>
            int ICollection.Count
            {
                get { return this.arrayList.Count; }
            }

            /// <summary>The number of pages, for callers that hold the collection itself.</summary>
            public int GetCount()
            {
                return this.arrayList.Count;
            }

            public void CopyTo(Array array, int index)
            {
                this.arrayList.CopyTo(array, index);
            }

            object ICollection.SyncRoot
            {
                get { return this.arrayList.SyncRoot; }
            }

            #endregion

            #region IEnumerable Members

            /// <summary>
            /// Empties the list without touching the PageInfo objects, so any Control they
            /// reference stays alive elsewhere.
            /// </summary>
            public void ClearPages()
            {
                this.arrayList.Clear();
            }

            public System.Collections.IEnumerator GetEnumerator()
            {
                return this.arrayList.GetEnumerator();
            }

            #endregion
        }
        #endregion

        #region Constructors
        /// <summary>
        /// Only type, XML element and path are taken here; navigation settings keep their field
        /// defaults until set through the properties.
        /// </summary>
        public PageInfo(Type type, XmlElement xmlElement, string path)
        {
            this.type = type;
            this.xmlElement = xmlElement;
            this.path = path;
        }
        #endregion

        #region Properties
        /// <summary>
        /// Gets or sets if the Next button is enabled(auto mode for Auto)
        /// </summary>
        public Next NextEnabled { get { return nextEnabled; } set { nextEnabled = value; } }

        /// <summary>
        /// Gets or sets if the Accept button is enabled
        /// </summary>
        public bool AcceptEnabled { get { return acceptEnabled; } set { acceptEnabled = value; } }

        /// <summary>
        /// Gets or sets if the NavigationButtons (Back, Next, Accept, Cancel and Help buttons) group is visible
        /// If it is not visible, then the containing control must provide any required navigational facilities
        /// </summary>
        public bool NavigationButtonsVisible { get { return navigationButtonsVisible; } set { navigationButtonsVisible = value; } }

        /// <summary>
        /// Gets or sets the control that is used to create this wizard page
        /// </summary>
        internal Control Control { get { return control; } set { control = value; } }

        /// <summary>
        /// Gets or sets the type that is used to create the userControl
        /// </summary>
        internal Type Type { get { return type; } set { type = value; } }

        /// <summary>
        /// Xml element of the XmlNode
        /// </summary>
        public XmlElement XmlElement { get { return xmlElement; } set { xmlElement = value; } }

        /// <summary>
        /// Gets the path for this page
        /// </summary>
        internal string Path { get { return path; } }

        /// <summary>
        /// Gets or sets an explicit path to bypass the standard WizardLogic
        /// </summary>
        public string NextPath { get { return nextPath; } set { nextPath = value; } }

        /// <summary>
        /// Defaults to true; nothing in this class reads it, so its effect depends on the code that
        /// drives the pages.
        /// </summary>
        public bool AddToStack { get { return this.addToStack; } set { this.addToStack = value; } }

        #endregion

        /// <summary>
        /// Auto is the default for NextEnabled; Yes and No give a fixed enabled or disabled state.
        /// </summary>
        public enum Next
        {
            Yes, No, Auto,
            // Names the maps extension's pages use: always on, or on when a later page follows.
            Enabled = Yes, Forward = Auto
        }
    }
    #endregion

    #region [Class: DataSettings]
    /// <summary>
    /// Describes one column offered by the wizard: its name, an optional display name, its CLR type
    /// and whether it is chosen for the X axis. The type tests below call Equals on the stored
    /// type, so a column built with the parameterless constructor needs ColumnType set before they
    /// or Collection.Add are used.
    /// </summary>
    public sealed class WizardColumnData
    {
        #region Fields
        private string name;
        private string displayName;
        private Type type;
        private bool onXAxis;

        #endregion
        #region Constructors
        public WizardColumnData() { }
        /// <summary>
        /// Copies only ColumnName and DataType from the DataColumn; displayName stays null and
        /// onXAxis false, so DisplayName returns the column name at first.
        /// </summary>
        public WizardColumnData(DataColumn column) 
        { 
            this.name = column.ColumnName;
            this.type = column.DataType; 
        }
        #endregion

        #region Properties

        public bool ColumnOnXAxis { get { return onXAxis; } set { onXAxis = value; } }
        public string ColumnName { get { return name; } set { name = value; } }
        /// <summary>
        /// Falls back to ColumnName whenever no display name is set, so assigning null or ""
        /// restores the plain column name rather than showing a blank.
        /// </summary>
        public string DisplayName 
        { 
            get 
            { 
                return String.IsNullOrEmpty(this.displayName) 
                    ? this.name 
                    : this.displayName;
            } 
            set { this.displayName = value; } 
        }
        public Type ColumnType { get { return type; } set { type = value; } }

        public bool IsNumeric
        {
            get
            {
                return this.IsIntegral || this.IsNumericNonIntegral;
            }
        }

        ///<summary>
        ///Indicates that the current column is of an integral numeric type
        /// </summary>
        public bool IsIntegral
        {
            get
            {
                return IsIntegralType(this.type);
            }
        }

        /// <summary>
        /// Decimal is counted here together with the eight built-in integer types. As a result,
        /// IsIntegral is true for a decimal column, and Collection.Add counts it under Integrals
        /// rather than NumericNonIntegrals.
        /// </summary>
        private static bool IsIntegralType(Type type)
        {
            return type.Equals(typeof(byte))
                || type.Equals(typeof(sbyte))
                || type.Equals(typeof(short))
                || type.Equals(typeof(ushort))
                || type.Equals(typeof(int))
                || type.Equals(typeof(uint))
                || type.Equals(typeof(long))
                || type.Equals(typeof(ulong))
                || type.Equals(typeof(decimal));
        }

        ///<summary>
        ///Indicates that the current column is of a floating point type
        /// </summary>
        public bool IsNumericNonIntegral
        {
            get
            {
                return IsNumericNonIntegralType(type);
            }
        }

        /// <summary>
        /// Only float and double count as non-integral, so a decimal column is never reported here.
        /// </summary>
        private static bool IsNumericNonIntegralType(Type type)
        {
            return type.Equals(typeof(float))
                || type.Equals(typeof(double));
        }

        /// <summary>
        /// Static form of IsNumeric for a bare Type, when no WizardColumnData exists. Nullable
        /// types such as int? do not match, because each test compares the type exactly.
        /// </summary>
        public static bool IsNumericType(Type type)
        {
            return IsIntegralType(type) || IsNumericNonIntegralType(type);
        }

        ///<summary>
        ///Indicates that the current column is of type dataTime
        /// </summary>
        public bool IsDateTime
        {
            get
            {
                // Exact comparison: only System.DateTime matches, not DateTimeOffset or a nullable
                // DateTime.
                return type.Equals(typeof(DateTime));
            }
        }

        ///<summary>
        ///Indicates that the current column is of type string
        /// </summary>
        public bool IsString
        {
            get
            {
                // Both operands name System.String, so this is true only for string columns.
                return type.Equals(typeof(String))
                    || type.Equals(typeof(string));
            }
        }
	#endregion
        #region DataColumnCollection
        ///<summary>
        ///Strongly typed collection of DataColumn objects.
        /// </summary>
        public sealed class Collection : ICollection
        {
            #region Fields
            /// <summary>
            /// Running tallies updated only by Add; nothing here ever decreases them.
            /// </summary>
            ArrayList arrayList;
            int numbers;
            int numbersNonIntegrals;
            int strings;
            int dates;
            #endregion

            public Collection()
            {
                this.arrayList = new ArrayList();
            }

            #region Properties
            ///<summary>
            ///Gets the DataColumn object found in the collection at the specified index.
            /// </summary>
            /// 
            /// <value>The DataColumn object found in the collection at the specified index.</value>
            public WizardColumnData this[int n]
            {
                get
                {
                    return (WizardColumnData)this.arrayList[n];
                }
            }

            public WizardColumnData this[string columnName]
            {
                get
                {
                    int index = FindColumn(columnName);
                    // Returns null instead of throwing when no column has that name, so callers
                    // must check the result.
                    return index == -1 ? null : this[index];
                }
            }

            #endregion

            ///<summary>
            ///Inserts a DataColumn object into the collection at the specified index.
            /// </summary>
            /// 
            /// <param name="index">The location to insert the value into.</param> 
            /// <param name="columnData">The DataColumn to insert into the collection.</param>
            public void Insert(int index, WizardColumnData columnData)
            {
                // Places the column without updating the type tallies. Columns added this way
                // appear in Count and in enumeration but not in Integrals, Strings or the other
                // counts.
                this.arrayList.Insert(index, columnData);
            }

            ///<summary>
            ///Appends a DataColumn object to the collection.
            /// </summary>
            /// 
            /// <param name="columnData">The DataColumn to insert into the collection.</param>
            public void Add(WizardColumnData columnData)
            {
                // The tests run in this order and at most one counter goes up per column. Columns
                // of any other type, such as bool or Guid, are stored but counted nowhere.
                // Example: adding int, double, string, DateTime and bool columns gives Integrals
                // 1, NumericNonIntegrals 1, Strings 1, Dates 1, Numerics 2 and Count 5.
                if (columnData.IsIntegral)
                {
                    this.numbers++;
                }
                else
                {
                    if (columnData.IsNumericNonIntegral)
                    {
                        this.numbersNonIntegrals++;
                    }
                    else
                    {
                        if (columnData.IsString)
                        {
                            this.strings++;
                        }
                        else
                        {
                            if (columnData.IsDateTime)
                            {
                                this.dates++;
                            }
                        }
                    }
                }
                
                this.arrayList.Add(columnData);
            }

            /// <summary>
            /// Returns the index of the first column whose type equals the given type exactly, or
            /// -1 if none does. If a column's ColumnType is null, Equals throws on that column.
            /// </summary>
            public int FindType(Type type)
            {
                int index = 0;
                foreach (WizardColumnData data in arrayList)
                {
                    if (data.ColumnType.Equals(type))
                    {
                        return index;
                    }
                    index++;
                }
                return -1; // not found
            }

            public int FindColumn(WizardColumnData column)
            {
                int index = 0;
                foreach (WizardColumnData data in arrayList)
                {
                    // WizardColumnData does not override Equals, so this matches only the same
                    // instance. A separate object with identical name and type is not found.
                    if (data.Equals(column))
                    {
                        return index;
                    }
                    index++;
                }
                return -1; // not found
            }

            public int FindColumn(string name)
            {
                int index = 0;
                foreach (WizardColumnData data in arrayList)
                {
                    // String == compares ordinally and case-sensitively; with duplicate names the
                    // first one wins, and a null name matches a column whose name is null.
                    if (data.ColumnName == name)
                    {
                        return index;
                    }
                    index++;
                }
                return -1; // not found
            }

            /// <summary>
            /// Clears the X-axis flag on every column, leaving none marked; setting a new one
            /// afterwards is up to the caller.
            /// </summary>
            public void ClearXLabels()
            {
                foreach (WizardColumnData data in arrayList)
                {
                    data.ColumnOnXAxis = false;
                }
            }

            #region ICollection Members

            public bool IsSynchronized
            {
                get { return this.arrayList.IsSynchronized; }
            }

            /// <summary>
            /// Counts every stored column, including those whose type none of the tallies covers,
            /// so Count can exceed the sum of the category counts.
            /// </summary>
            public int Count
            {
                get { return this.arrayList.Count; }
            }

            public void CopyTo(Array array, int index)
            {
                this.arrayList.CopyTo(array, index);
            }

            public object SyncRoot
            {
                get { return this.arrayList.SyncRoot; }
            }

            #endregion

            #region IEnumerable Members

            public System.Collections.IEnumerator GetEnumerator()
            {
                return this.arrayList.GetEnumerator();
            }

            #endregion

            public int Integrals { get { return this.numbers; } }
            public int NumericNonIntegrals { get { return this.numbersNonIntegrals; } }
            /// <summary>
            /// Derived rather than stored, so it always equals Integrals plus NumericNonIntegrals,
            /// and decimal columns are included through Integrals.
            /// </summary>
            public int Numerics { get { return this.numbers + this.numbersNonIntegrals; } }
            public int Strings { get { return this.strings; } }
            public int Dates { get { return this.dates; } }
            /// <summary>
            /// Exposes the backing list itself, so adding or removing through it changes the
            /// collection but bypasses the type tallies.
            /// </summary>
            public ArrayList List { get { return this.arrayList; } }
        #endregion
        }
    #endregion
    }
}
