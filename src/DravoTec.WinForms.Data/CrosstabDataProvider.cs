/*
 * Pivots a row-by-row source into chart series and points: each distinct column-heading value
 * becomes a series, the row heading picks the point, and the value field gives the point's number.
 * TransformFieldMap must run first, because it validates the caller's field map, records the
 * source field types and returns the field map of this provider's own Series, Point, Value, XValue
 * or Label and FromValue fields. Setting Position to -1 then rewinds, MoveNext and Current read
 * each row, and PostColumnItems afterwards names one series per column heading. Current returns
 * the provider itself after storing the row's indices and numbers in internal fields, and the
 * heading-to-index maps persist across all rows of a pass. The source provider is detected lazily
 * from the data source, and its DataChanged event is re-raised to this provider's subscribers.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design.Serialization;
using System.Collections;
using System.Globalization;
using DravoTec.WinForms;
using System.Text;
using DravoTec.WinForms.Internal;

namespace DravoTec.WinForms.DataProviders 
{
	#region class CrosstabDataProvider
    /// <summary>
    /// Current returns this instance with the row's results in its fields, so two enumerations
    /// running at once on one instance would overwrite each other's state.
    /// </summary>
    [TypeConverter(typeof(InstanceDescriptorConverter))]
	public class CrosstabDataProvider : IDataProviderEx
	{
        #region private data
        /// <summary>
        /// Used to parse string values and to format joined row headings; the constructor fixes it
        /// to en-US, so parsing does not follow the machine's culture unless Culture is set.
        /// </summary>
        private CultureInfo culture;
        /// <summary>
        /// Format for DateTime parts of joined row headings; null gives the culture's general date
        /// and time format.
        /// </summary>
        private string dateFormat;
        private object dataSource;
        /// <summary>
        /// Detected from dataSource; null until detection succeeds, and dropped whenever DataSource
        /// is assigned so that the new source gets its own.
        /// </summary>
        private IDataProvider sourceDataProvider;
        /// <summary>
        /// Placed between joined row-heading parts; null or empty joins them directly, so "North"
        /// and "Q1" give "North / Q1" with " / " and "NorthQ1" without.
        /// </summary>
        private string separator;
        /// <summary>
        /// Value of the current row as a double; Current leaves it unchanged when the row's value
        /// is null.
        /// </summary>
        internal double numericValue;
        internal double fromNumber;
        /// <summary>
        /// Row heading of the current row, as passed to the point-index helpers; xValueMapKey holds
        /// its ToString form.
        /// </summary>
        internal object lastKey;
        private string xValueMapKey;
        /// <summary>
        /// Point and series index of the current row; -1 means no row has been read since
        /// construction or the last rewind.
        /// </summary>
        internal int pointIndex;
        internal int seriesIndex;
        /// <summary>
        /// Column heading to series index, in order of first appearance, with DBNull standing for a
        /// null heading; emptied by PostColumnItems, not by rewinding.
        /// </summary>
        private Hashtable columnMap;
        /// <summary>
        /// Row heading to point index, shared by all series, so equal headings land on the same
        /// point.
        /// </summary>
        private Hashtable xValueMap;
        /// <summary>
        /// Column heading to the last point index handed out in that column; used only in
        /// CompressedXValues mode.
        /// </summary>
        private Hashtable pointMap;
        /// <summary>
        /// Type codes of the source Value and FromValue fields, set by classificationHack and used
        /// to convert each row; fromTypeCode is TypeCode.Empty until a FromValue field is
        /// classified.
        /// </summary>
        private TypeCode valueTypeCode;
        private TypeCode fromTypeCode;

        // More than one row heading is combined into a single text label.
        private bool parsedDateFormat;

        /// <summary>
        /// Type of the first row-heading field, reported as the XValue or Label type when headings
        /// are not joined.
        /// </summary>
        private Type xValueType;
        private FieldMapCollection sourceFieldMapping;
        private string nullColumnHeading;
        /// <summary>
        /// Set by Current when the row's value is null or DBNull.
        /// </summary>
        internal bool hasNullSeries;
        /// <summary>
        /// Set by Current when a from-value field is mapped and the row's from-value is null or
        /// DBNull.
        /// </summary>
        internal bool hasNullValue;
        /// <summary>
        /// True when the field map holds a FromValue field; decides whether a fifth FromValue field
        /// is published.
        /// </summary>
        private bool useFrom;
        /// <summary>
        /// One delegate instance for the object's lifetime, so -= on the source removes exactly the
        /// handler that += added.
        /// </summary>
        private DataChangedEventHandler sourceDataChanged;
        private RowHeadingSettings rowHeadings;
        private bool forceRandomData;
        #endregion

		#region CrosstabDataProvider(): constructor
		public CrosstabDataProvider()
		{
            this.culture = new CultureInfo("en-US");
			this.dateFormat = null;
			this.rowHeadings = RowHeadingSettings.Auto;
            this.sourceDataProvider = null;
            this.sourceFieldMapping = null;

            this.separator = null;
            this.numericValue = 0;
            this.fromNumber = 0;
            this.lastKey = null;

            this.xValueMapKey = null;
            this.pointIndex = -1;
            this.seriesIndex = -1;
            this.columnMap = new Hashtable();
            this.xValueMap = new Hashtable();
            this.pointMap = new Hashtable();

            this.parsedDateFormat = false;
            this.nullColumnHeading = ResourceStrings.GetString("Other");

            this.hasNullSeries = false;
            this.hasNullValue = false;
            this.useFrom = false;

            // Bound to OnDataChanged so source changes are re-raised with this provider as sender.
            this.sourceDataChanged = new DataChangedEventHandler(OnDataChanged);
        }
		#endregion
		

		#region CrosstabDataProvider(object): constructor
		public CrosstabDataProvider(object dataSource)
			:this()
		{
			// The DataSource setter runs provider detection at once.
			this.DataSource = dataSource;
		}
		#endregion

        #region DateFormat
        [DefaultValue(null)]
		public string DateFormat
		{
			get
			{
				return this.dateFormat;
			}
			set
			{
				this.dateFormat = value;
            }
		}
		#endregion DateFormat

        #region Culture
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public CultureInfo Culture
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
		#endregion

        #region RowHeadingSettings
        [DefaultValue(RowHeadingSettings.Auto)]
		public RowHeadingSettings RowHeadingSettings
		{
			get
			{
				return this.rowHeadings;
			}
			set
			{
				this.rowHeadings = value;
            }
		}
		#endregion RowHeadingSettings

        #region NullColumnHeading
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public string NullColumnHeading
        {
            get
            {
                return this.nullColumnHeading;
            }
            set
            {
                this.nullColumnHeading = value;
            }
		}
		#endregion NullColumnHeading

        #region DataSource
        public object DataSource 
        {
            get 
		    { 
				// The getter also detects the source provider, so a data source assigned before a
				// chart existed gets its provider on first read. Once a provider exists,
				// SetDataSource returns early and keeps it until another data source is assigned.
				this.SetDataSource(this.dataSource);
                return this.dataSource;
            }
            set 
            {
                // Unhook from the old provider before clearing it: once sourceDataProvider is
                // null, detachDataSource can no longer reach it, and the old source would keep
                // raising events into this provider.
                this.detachDataSource();
                this.sourceDataProvider = null;
                this.dataSource = value;
                this.SetDataSource(this.dataSource);
            }
        }
        #endregion DataSource

        #region detachDataSource
        internal void detachDataSource()
		{
            // Hooks and unhooks only when the source's flags include DataChanged.
            if ((this.sourceDataProvider != null) && ((this.sourceDataProvider.Flags & DataProviderFlags.DataChanged) != DataProviderFlags.None))
                this.sourceDataProvider.DataChanged -= this.sourceDataChanged;
		}
		#endregion

        #region attachDataSource
        internal void attachDataSource()
		{
            if ((this.sourceDataProvider != null) && ((this.sourceDataProvider.Flags & DataProviderFlags.DataChanged) != DataProviderFlags.None))
                this.sourceDataProvider.DataChanged += this.sourceDataChanged;
		}
		#endregion

        #region Separator
        [DefaultValue(null)]
		public string Separator
		{
			get
			{
				return this.separator;
			}
			set
			{
				this.separator = value;
            }
		}
		#endregion Separator

        #region SetDataSource
        private void SetDataSource(object dataSource) 
        {
            this.SetDataSource(dataSource, null);
        }
        /// <summary>
        /// chart is null from the one-argument overload and is passed on to DetectDataProvider.
        /// </summary>
        private void SetDataSource(object dataSource, Chart chart) 
        {
            if (dataSource == null)
                return;

            // The provider is detected only once for a data source; the DataSource setter drops
            // it so that a newly assigned source gets its own.
            if (this.sourceDataProvider != null)
                return;

            this.detachDataSource();

            this.sourceDataProvider = DataSourceSettings.DetectDataProvider(dataSource, chart);

            this.attachDataSource();
        }
		#endregion SetDataSource

        #region IDataProvider Members
        /// <summary>
        /// Reads the source's current row through its property descriptors, converts it into series
        /// index, point index, value and from-value, and returns the provider itself carrying those
        /// results.
        /// </summary>
        object IDataProvider.Current 
        {
            get
            {
                StringBuilder stringBuilder;

                object current;
                object label;
                object fromValue;
                object value;
                object column;
                object fieldValue;

                PropertyDescriptorCollection properties;
                PropertyDescriptor property;
                TypeCode propertyTypeCode;

                if (this.sourceDataProvider == null)
                {
                    return null;
                }

                stringBuilder=new StringBuilder(256);

                stringBuilder.Length=0;

                label=null;
                fromValue=null;
                value=null;
                column=null;

                // The null flags describe this row only, so they are cleared before each read.
                this.hasNullSeries=false;
                this.hasNullValue=false;

                current = this.sourceDataProvider.Current;

                properties=this.sourceDataProvider.GetItemProperties();

                // Fields the source does not expose are skipped, so a missing row-heading field
                // ends in the RowHeadingRequired exception below.
                foreach (FieldMap field in this.sourceFieldMapping)
                {
                    property=properties.Find(field.Name,true);
                    if (property == null)
                        continue;
                    propertyTypeCode=Type.GetTypeCode(property.PropertyType);
                    fieldValue=property.GetValue(current);

                    switch (field.Usage)
                    {
	                    case FieldUsage.Value:
		                    value=fieldValue;
		                    break;

	                    case FieldUsage.FromValue:
		                    fromValue=fieldValue;
		                    break;

	                    case FieldUsage.ColumnHeading:
		                    // A null column heading becomes DBNull so it can serve as a Hashtable
		                    // key and is later named with NullColumnHeading.
		                    column=(fieldValue != null) ? fieldValue : System.DBNull.Value;
		                    break;

	                    case FieldUsage.RowHeading:
		                    // With a single row heading the raw value is kept, so its type can
		                    // reach the XValue field unchanged.
		                    if (!this.parsedDateFormat)
		                    {
			                    label=fieldValue;
			                    break;
		                    }
		                    // Null parts are skipped, and the separator goes in only once text
		                    // exists, so parts "North", null and "Q1" with " / " give "North /
		                    // Q1".
		                    if (fieldValue == null)
			                    break;
		                    if ((stringBuilder.Length != 0) && (this.separator != null) && (this.separator != ""))
			                    stringBuilder.Append(this.separator);
                            stringBuilder.Append(this.getValueAsString(fieldValue,propertyTypeCode));
		                    break;
                    }
                }

                // With no joined text, the row must still have a non-null single heading;
                // otherwise the row is rejected with an exception.
                if (stringBuilder.Length == 0)
                {
                    if (label == null)
                        throw new Exception(ResourceStrings.GetString("RowHeadingRequired"));
                    if (label == System.DBNull.Value)
                        throw new Exception(ResourceStrings.GetString("NoNullValues"));
                }

                // Joined headings and default modes map equal headings to one point index;
                // CompressedXValues numbers rows in each column 0, 1, 2 regardless of their
                // heading.
                if (this.parsedDateFormat)
                    this.storeXValueCompress(stringBuilder.ToString());
                else if (this.rowHeadings == RowHeadingSettings.CompressedXValues)
                    this.storeValue(label, column);
                else
                    this.storeXValueCompress(label);

                this.storeLabel(column);

                if ((value == null) || (value == System.DBNull.Value))
                    this.hasNullSeries = true;
                else
                    this.numericValue = this.getValueAsDouble(this.valueTypeCode, value);

                // A mapped from-value that is null ends the row here, leaving fromNumber at its
                // previous value.
                if (this.useFrom && ((fromValue == null) || (fromValue == System.DBNull.Value)))
                {
                    this.hasNullValue = true;
                    return this;
                }

                // Without a FromValue field, fromValue is null and fromTypeCode stays
                // TypeCode.Empty until one is classified, which getValueAsDouble turns into 0.
                this.fromNumber = this.getValueAsDouble(this.fromTypeCode, fromValue);
                return this;
            }
        }

        FieldUsage IDataProviderEx.CurrentFieldUsage 
        {
            get 
            { 
                // Always reports NotUsed, and the setter ignores its value.
                return FieldUsage.NotUsed; 
            }
            set 
            {
            }
        }

        IDataProvider IDataProviderEx.DataProvider 
        {
            get 
            { 
                return this.sourceDataProvider; 
            }
        }

        bool IDataProviderEx.ForceRandomData 
        {
            get 
            { 
                return this.forceRandomData; 
            }
            set 
            {
                this.forceRandomData = value;
            }
        }

        /// <summary>
        /// Runs detection with the chart's context, but only when no provider was found earlier for
        /// the current source.
        /// </summary>
        object IDataProviderEx.GetDataSource(Chart chart) 
        {
            this.SetDataSource(this.dataSource, chart);
            return this.dataSource;
        }
 
        void IDataProviderEx.SetDataSource(object dataSource) 
        {
            this.DataSource = dataSource;
        }

        PropertyDescriptorCollection IDataProvider.GetItemProperties()
        {
            // The order and names match the map returned by TransformFieldMap; the fourth field is
            // string when headings are joined, otherwise the first row heading's type.
            PropertyDescriptor[] properties=new PropertyDescriptor[this.useFrom ? 5 : 4];
            properties[0]=new CrosstabFieldDescriptor("Series", typeof(System.Int32));
            properties[1]=new CrosstabFieldDescriptor("Point", typeof(System.Int32));
            properties[2]=new CrosstabFieldDescriptor("Value", typeof(System.Double));
            properties[3]=new CrosstabFieldDescriptor(this.UseXValues ? "XValue" : "Label",this.parsedDateFormat ? typeof(string) : this.xValueType);
            if (this.useFrom)
                properties[4]=new CrosstabFieldDescriptor("FromValue", typeof(System.Double));
            return new PropertyDescriptorCollection(properties);
        }

        int IDataProvider.Position 
        {
            get
            {
                // -1 for both Position and Count: the row count is not known ahead and reading is
                // forward-only.
                return -1;
            }
            set
            {
                // Setting -1 rewinds the source and clears the state of the last pass. columnMap
                // is cleared by PostColumnItems instead. The chart rewinds after TransformFieldMap,
                // so the field classification (useFrom) is kept.
                if ((value==-1) && (this.sourceDataProvider != null))
                {
                    // Only -1 is acted on; other values are ignored. The source is rewound
                    // together with the per-pass maps and indices.
                    this.sourceDataProvider.Position=-1;
						
                    this.numericValue=0;
                    this.fromNumber=0;
                    this.lastKey=null;
                    this.xValueMapKey=null;
                    this.pointIndex=-1;
                    this.seriesIndex=-1;
                    this.xValueMap=new Hashtable();
                    this.pointMap=new Hashtable();

                    this.hasNullSeries=false;
                    this.hasNullValue=false;
                }
            }
        }

        int IDataProvider.Count 
        {
            get 
            { 
                return -1;
            }
        }

        bool IDataProvider.MoveNext()
        {
            if (this.sourceDataProvider == null)
                return false;
            try 
            {
                // Any exception from the source ends the enumeration as if no rows remained.
                return this.sourceDataProvider.MoveNext();
            }
            catch
            {
                return false;
            }
        }

        DataProviderFlags IDataProvider.Flags 
        {
            get 
            { 
                // DataChanged is always claimed, even when the source lacks it; subscribers then
                // simply receive no events.
                return DataProviderFlags.ForEach | DataProviderFlags.PropertyDescriptors | DataProviderFlags.PostColumnItems | DataProviderFlags.DataChanged; 
            }
        }
        
        event DataChangedEventHandler dataChanged;
        event DataChangedEventHandler IDataProvider.DataChanged
        {
            add 
            {
                this.dataChanged+=value;
            }
            remove 
            {
                this.dataChanged-=value;
            }
        }

        /// <summary>
        /// Raises the DataChanged event.
        /// </summary>
        /// <param name="e">DataChangedEventArgs with information on the event.</param>
        protected void OnDataChanged(object sender, DataChangedEventArgs e)
        {
            // Re-raises the source's event with this provider as sender and the original
            // arguments.
            if (this.dataChanged!=null)
                this.dataChanged(this, e);
        }

        /// <summary>
        /// Joined headings always become text labels. XValues and CompressedXValues force X values,
        /// and otherwise only a DateTime first heading does, unless DatesAsLabels is set: Auto with
        /// DateTime gives true, Auto with string gives false.
        /// </summary>
        bool UseXValues
        {
            get
            {
                if (this.parsedDateFormat)
                    return false;

                if (this.rowHeadings == RowHeadingSettings.XValues)
                    return true;

                if (this.rowHeadings == RowHeadingSettings.CompressedXValues)
                    return true;

                if (this.xValueType != typeof(DateTime))
                    return false;

                if (this.rowHeadings == RowHeadingSettings.DatesAsLabels)
                    return false;

                return true;
            }
        }
        #endregion

        #region IDataProviderEx Members
        /// <summary>
        /// Replaces the caller's field map with the crosstab fields; returns null when the map is
        /// empty or no source or provider is present, after storing the map anyway.
        /// </summary>
        FieldMapCollection IDataProviderEx.TransformFieldMap(FieldMapCollection sourceMap) 
        {
            FieldMapCollection allocatedMap;

            this.sourceFieldMapping = sourceMap;
            if (FieldMapCollection.IsNullOrEmpty(this.sourceFieldMapping))
                return null;
            if (this.sourceDataProvider == null)
                return null;
            if (this.dataSource == null)
                return null;

            // Throws if the map lacks a row heading, column heading or value field, and sets
            // useFrom, the type codes and parsedDateFormat that the rest of this method reads.
            this.classificationHack();

            allocatedMap=new FieldMapCollection();
            allocatedMap.Add(new FieldMap("Series", FieldUsage.ColumnHeading));
            allocatedMap.Add(new FieldMap("Point", FieldUsage.RowHeading));
            allocatedMap.Add(new FieldMap("Value", FieldUsage.Value));

            if (this.UseXValues)
                allocatedMap.Add(new FieldMap("XValue", FieldUsage.XValue));
            else
                allocatedMap.Add(new FieldMap("Label", FieldUsage.Label));
            if (this.useFrom)
                allocatedMap.Add(new FieldMap("FromValue", FieldUsage.FromValue));

            return allocatedMap;
        }

        PropertyDescriptorCollection IDataProviderEx.PostColumnItems()
        {
            object key;
            int value;
		
		    // Series indices are 0 to Count-1 with no gaps, because storeLabel hands out Count as
		    // each new index, so every array slot is filled and slot n names series n.
		    PropertyDescriptor [] postColumns=new PropertyDescriptor[this.columnMap.Count];
            IEnumerator postIterator=this.columnMap.Keys.GetEnumerator();
            while (postIterator.MoveNext())
		    {
			    key=postIterator.Current;
			    value=(int)this.columnMap[key];
			    postColumns[value]=new CrosstabFieldDescriptor((key != System.DBNull.Value) ? key.ToString() : this.nullColumnHeading, typeof(string));
            }
            // Clears the series numbering for the next pass, so a second call without new rows
            // returns an empty collection.
            this.columnMap=new Hashtable();
		    return new PropertyDescriptorCollection(postColumns);
		}

        bool IDataProviderEx.DynamicSeriesIndex 
        {
            get 
            { 
                // Series indices come from column headings within a pass, so they are never
                // reported as dynamic.
                return false; 
            }
        }

        int IDataProviderEx.Series 
        {
            get 
            {
                return this.seriesIndex;
            }
            set 
            {
                // Sizes are not declared up front because Flags omits RequiredDataSize, so both
                // setters reject assignment.
                throw new NotSupportedException("Needs DataProviderFlags.RequiredDataSize in IDataProvider.Flags"); 
            }
        }

        int IDataProviderEx.Points 
        {
            get 
            {
                return this.pointIndex;
            }
            set 
            {
                throw new NotSupportedException("Needs DataProviderFlags.RequiredDataSize in IDataProvider.Flags"); 
            }
        }
        #endregion

        #region storeXValueCompress
        /// <summary>
        /// Assigns one point index to each distinct row heading.
        /// </summary>
        private void storeXValueCompress(object newHeading) 
        {
            // Headings "Jan", "Feb", "Jan" get point indices 0, 1 and 0; a null heading would fail
            // as a Hashtable key, but Current rejects those earlier.
            if (this.xValueMap.ContainsKey(newHeading))
            {
                this.pointIndex=(int)this.xValueMap[newHeading];
            }
            else
            {
                this.pointIndex=this.xValueMap.Count;
                this.xValueMap.Add(newHeading,this.pointIndex);
            }
            this.xValueMapKey=newHeading.ToString();
            this.lastKey=newHeading;
        }
        #endregion

        #region storeValue
        /// <summary>
        /// Assigns the next point index within the given column.
        /// </summary>
        private void storeValue(object newHeading, object newValue) 
        {
            int count;

            // Counts rows per column heading: rows in columns s1, s1, s2, s1 get point indices 0,
            // 1, 0 and 2; the heading is only recorded, not used for the index.
            if (this.pointMap.ContainsKey(newValue))
            {
                count=(int)this.pointMap[newValue];
                this.pointIndex=++count;
                this.pointMap[newValue]=count;
            }
            else
            {
                this.pointMap.Add(newValue,0);
                this.pointIndex=0;
            }
            this.xValueMapKey=newHeading.ToString();
            this.lastKey=newHeading;
        }
        #endregion

        #region storeLabel
        /// <summary>
        /// Assigns one series index to each distinct column heading.
        /// </summary>
		private void storeLabel(object label) 
		{
			// Columns "A", "B", "A" get series indices 0, 1 and 0.
			if (this.columnMap.ContainsKey(label))
			{
				this.seriesIndex=(int)this.columnMap[label];
			}
			else
			{
				this.seriesIndex=this.columnMap.Count;
                this.columnMap.Add(label,this.seriesIndex);
			}
		}
		#endregion

        #region classifyFields
        /// <summary>
        /// Checks that the field map holds row headings, column headings and values.
        /// </summary>
		private void classifyFields()
		{
            bool columnHeadingFound;
            bool valueHeadingFound;
            bool rowHeadingFound;

            columnHeadingFound = false;
            valueHeadingFound = false;
            rowHeadingFound = false;

            // Only this pass sets useFrom, from the map just given. A missing row heading, column
            // heading or value field throws, and a from-value field is optional.
            this.useFrom=false;
            foreach (FieldMap field in this.sourceFieldMapping)
            {
                switch (field.Usage) 
                {
                    case FieldUsage.RowHeading:
                        rowHeadingFound = true;
                        break;
                    case FieldUsage.ColumnHeading:
                        columnHeadingFound = true;
                        break;
                    case FieldUsage.Value:
                        valueHeadingFound = true;
                        break;
                    case FieldUsage.FromValue: 
						this.useFrom=true;
                        break;
                }
            }

            // Checked after the whole map is scanned, so the first missing kind is reported in the
            // order row heading, column heading, value.
            if (rowHeadingFound == false)
                throw new Exception(ResourceStrings.GetString("RowHeadingNotFound"));
            if (columnHeadingFound == false)
                throw new Exception(ResourceStrings.GetString("ColumnHeadingNotFound"));
            if (valueHeadingFound == false)
                throw new Exception(ResourceStrings.GetString("ValueHeadingNotFound"));
		}
		#endregion

        #region classificationHack
        /// <summary>
        /// Identifies the value, from-value and row heading types of the source fields.
        /// </summary>
		private void classificationHack() 
		{
            bool rowHeadingFound;
            PropertyDescriptorCollection properties;

            // Validation comes first so the loop below only runs on a complete map.
            this.classifyFields();

            rowHeadingFound=false;
            this.parsedDateFormat=false;
            // parsedDateFormat is reset and then set again from this map, so a map with one row
            // heading after one with two switches back to raw headings.
            properties=this.sourceDataProvider.GetItemProperties();

            foreach (FieldMap valueField in this.sourceFieldMapping)
            {
                PropertyDescriptor labelType=properties.Find(valueField.Name,true);
                if (labelType == null)
                    continue;

                TypeCode labelTypeCode=Type.GetTypeCode(labelType.PropertyType);

                switch (valueField.Usage)
                {
                    case FieldUsage.Value:
                        this.valueTypeCode=labelTypeCode;
                        break;
                    case FieldUsage.FromValue:
                        this.fromTypeCode=labelTypeCode;
                        break;
                    case FieldUsage.RowHeading:
                        // A second row-heading field switches the provider to joining all row
                        // headings as text; xValueType keeps the first field's type.
                        if (rowHeadingFound)
                        {
                            this.parsedDateFormat=true;
                        }
                        else
                        {
                            this.xValueType=labelType.PropertyType;
                            rowHeadingFound=true;
                        }
                        break;
                }
            }
        }
        #endregion

        #region getValueAsDouble
        /// <summary>
        /// returns a double representation of a data item
        /// </summary>
        private double getValueAsDouble(TypeCode typeCode, object ov)
        {
            // Unboxes by the source field's declared type code, so the boxed value must be exactly
            // that type; Object, DBNull and unlisted codes give 0.
            switch (typeCode)
            {
                case System.TypeCode.Boolean:
                    return ((bool)ov ? 1.0 : 0.0);
                case System.TypeCode.Char:
                    return ((char)ov);
                case System.TypeCode.SByte:
                    return ((sbyte)ov);
                case System.TypeCode.Byte:
                    return ((byte)ov);
                case System.TypeCode.Int16:
                    return ((short)ov);
                case System.TypeCode.UInt16:
                    return ((ushort)ov);
                case System.TypeCode.Int32:
                    return ((int)ov);
                case System.TypeCode.UInt32:
                    return ((uint)ov);
                case System.TypeCode.Int64:
                    return ((long)ov);
                case System.TypeCode.UInt64:
                    return ((ulong)ov);
                case System.TypeCode.Single:
                    return ((float)ov);
                case System.TypeCode.Double:
                    return ((double)ov);
                case System.TypeCode.Decimal:
                    return Decimal.ToDouble((decimal)ov);
                case System.TypeCode.DateTime:
                    // OLE Automation date: whole days plus the fraction of a day, so noon adds
                    // 0.5.
                    return (((System.DateTime)ov).ToOADate());
                case System.TypeCode.String:
                    // Parsed with Culture, so under en-US "1,234.5" gives 1234.5 and text that
                    // does not parse throws FormatException.
                    return double.Parse((string)ov, this.culture);
                case System.TypeCode.DBNull:
                case System.TypeCode.Object:
                default:
                    return (0);
            }
        }
		#endregion

		#region getValueAsString
		/// <summary>
		/// returns a string representation of a data item
		/// </summary>
		private string getValueAsString( object ov, TypeCode typeCode ) 
		{
            // Listed types are formatted with Culture, so under en-US 1234.5 becomes "1234.5";
            // unlisted types use their own ToString.
            switch (typeCode)
            {
                case System.TypeCode.Boolean:
                    return ((bool)ov).ToString(this.culture);
                case System.TypeCode.Byte:
                    return ((byte)ov).ToString(this.culture);
                case System.TypeCode.Int16:
                    return ((short)ov).ToString(this.culture);
                case System.TypeCode.Int32:
                    return ((int)ov).ToString(this.culture);
                case System.TypeCode.Single:
                    return ((float)ov).ToString(this.culture);
                case System.TypeCode.Double:
                    return ((double)ov).ToString(this.culture);
                case System.TypeCode.DateTime:
                    // A null DateFormat falls back to the culture's general date and time pattern.
                    return ((DateTime)ov).ToString(this.dateFormat, this.culture);
                default:
                    return ov.ToString();
            }
        }
		#endregion

        #region CrossTabConverter
        /// <summary>
        /// Lets the designer describe the provider as a call to its parameterless constructor and
        /// lets property grids expand its properties.
        /// </summary>
        public class CrossTabConverter : TypeConverter 
        {
			public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType) 
            {
				if (destinationType == typeof(InstanceDescriptor)) 
                {
					return true;
				}
				
                return base.CanConvertTo(context, destinationType);
            }
            
            public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
            {
                if (destinationType == typeof(InstanceDescriptor))
                {
                    System.Reflection.ConstructorInfo ci = typeof(CrosstabDataProvider).GetConstructor(new Type[0]);
                    // isComplete is false, so a designer serializer also writes the settable
                    // properties after the constructor call.
                    return new InstanceDescriptor(ci, new object[0], false);
                }

                return base.ConvertTo(context, culture, value, destinationType);
            }

            public override PropertyDescriptorCollection GetProperties(ITypeDescriptorContext context, object value, Attribute[] attributes)
            {
                // Exposes the instance's own properties, and GetPropertiesSupported returning true
                // makes the object expandable in a property grid.
                return TypeDescriptor.GetProperties(value,attributes);
            }

            public override bool GetPropertiesSupported(ITypeDescriptorContext context)
            {
                return true;
            }
        }
		#endregion
    }
    #endregion
}
