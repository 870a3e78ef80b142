/*
 * Turns the rows of a bound data source into a chart's data arrays, labels and legends. Assigning
 * DataSource wraps the object in a data provider chosen by DetectDataProvider and subscribes to
 * its change event. It then usually calls RefreshData, which runs Reload inside the owner's
 * BeginUpdate/EndUpdate. Reload reads the first row to get property descriptors and field maps,
 * and counts the columns of each usage in SeriesLayout. It then sizes the arrays, walks every row
 * copying values and joined labels, and writes the legends. With no rows, data is cleared and
 * RandomData may be updated instead.
 */
namespace DravoTec.WinForms {

	using System;
	using System.Data;
	using System.Text;
	using System.Windows.Forms;
	using System.ComponentModel;
	using Internal;
	using DataProviders;

	/// <summary>
	/// Specifies how to convert data from the data source into series values.
	/// </summary>
	[TypeConverter(typeof(ExpandableObjectConverter))]
	public sealed class DataSourceSettings : IPersistable, IAssignDataProvider {
		/// <summary>
		/// Returned by LabelSeparator whenever labelSeparator is null, so setting the property to
		/// null restores this default.
		/// </summary>
		private const string LabelStringSeparator = " - ";
		/// <summary>
		/// The object exactly as the user assigned it; dataProvider is the wrapper derived from it,
		/// or one set directly through IAssignDataProvider.
		/// </summary>
		object dataSource;
		IDataProvider dataProvider;
		Chart owner;
		/// <summary>
		/// Created once in the constructor so that Unsubscribe removes the same delegate instance
		/// that Subscribe added.
		/// </summary>
		DataChangedEventHandler dataChangedHandler;
		UpdateState privateFlags;
		FieldMapCollection fields;
		DataSourceStyles style;
		string labelSeparator;

		/// <summary>
		/// Creates a DataSourceSettings
		/// </summary>
		public DataSourceSettings() {
			this.dataChangedHandler = new DataChangedEventHandler(this.OnDataChanged);
			// By default every reload starts again from the first row.
			this.style = DataSourceStyles.RewindBeforeReading;
		}

		internal DataSourceSettings(Chart owner): this() {
			this.owner = owner;
		}

		void IPersistable.Serialize(bool writing, IPersistBase ar) {
			ar.Serialize("LabelSeparator", ref this.labelSeparator);
			// RewindBeforeReading is passed as the default value for this entry.
			this.style = (DataSourceStyles) ar.Serialize("Flags", this.style, DataSourceStyles.RewindBeforeReading);
			// fields may stay null after reading; the Fields getter creates the collection on
			// demand.
			this.fields = (FieldMapCollection) ar.Serialize("Fields", this.fields, "FieldMapCollection", ObjFlags.CreateSerialized);
		}

		internal void AttachChart(Chart owner) {
			this.owner = owner;
		}

		IDataProvider IAssignDataProvider.DataProvider {
			set {
				// Only replaces the provider: it neither touches dataSource nor moves the
				// DataChanged subscription.
				this.dataProvider = value;
			}
		}

		internal IDataProvider DataProvider {
			get {
				return this.dataProvider;
			}
		}

		/// <summary>
		/// Uses the assigned provider, or detects one without storing it, then unwraps an
		/// IDataProviderEx whose DataProvider is non-null and returns that inner provider.
		/// </summary>
		internal IDataProvider ResolveDataProvider() {
			IDataProvider dp = this.dataProvider;
			if (dp == null) {
				dp = DetectDataProvider(this.dataSource, this.owner);
			}
			IDataProviderEx dpEx = dp as IDataProviderEx;
			return (dpEx != null && dpEx.DataProvider != null)? dpEx.DataProvider: dp;
		}

		internal void RebindDataProvider() {
			// Must run before the field is replaced, or the handler would stay attached to the old
			// provider and keep reloading for a source no longer bound.
			this.Unsubscribe();
			this.dataProvider = DetectDataProvider(this.dataSource, this.owner);
			this.Subscribe();
		}

		/// <summary>
		/// Detects a <see cref="IDataProvider"/> object using a regular data source and a <see cref="Chart"/> that's available for binding.  
		/// </summary>
		/// <param name="dataSource">that could be a <see cref="IDataProvider"/>, or directly a <see cref="DataTable"/>, <see cref="DataView"/>, <see cref="DataSet"/>, <see cref="IDataReader"/> or even a <see cref="BindingSource"/>.</param>
		/// <param name="chart">The <see cref="Chart"/> destination, or null if the provided data source object belongs to a <see cref="IDataProvider"/> and the Chart is unknown or should not be used.</param>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public static IDataProvider DetectDataProvider(object dataSource, Chart chart) {
			// Checks run in a fixed order: provider, data reader, the chart's binding manager,
			// then plain ADO.NET types, which are reached only when there is no chart or binding
			// context.
			if (dataSource == null) {
				return null;
			}
			IDataProvider dataProvider = dataSource as IDataProvider;
			if (dataProvider != null) {
				IDataProviderEx dataProviderEx = dataProvider as IDataProviderEx;
				if (dataProviderEx != null && chart != null) {
					// The manager returned is discarded; the BindingContext indexer creates a
					// manager for this source in the chart's context if none exists yet.
					object providerDataSource = dataProviderEx.GetDataSource(chart);
					GetBindingManagerBase(providerDataSource, chart);
				}
				return dataProvider;
			}
			IDataReader dataReader = dataSource as IDataReader;
			if (dataReader != null) {
				return new DataReaderProvider(dataReader);
			}
			if (chart != null) {
				BindingManagerBase bm = GetBindingManagerBase(dataSource, chart);
				if (bm != null) {
					return new BindingManagerProvider(bm, dataSource);
				}
			}
			DataTable dataTable = dataSource as DataTable;
			if (dataTable != null) {
				return new DataTableProvider(dataTable);
			}
			DataView dataView = dataSource as DataView;
			if (dataView != null) {
				return new DataViewProvider(dataView);
			}
			DataSet dataSet = dataSource as DataSet;
			if (dataSet != null) {
				// Only the first table of a DataSet is read.
				return new DataTableProvider(dataSet.Tables[0]);
			}
			return null;
		}

		static BindingManagerBase GetBindingManagerBase(object dataSource, Control control) {
			BindingManagerBase bm = null;
			BindingContext bindingContext = control.BindingContext;
			if (bindingContext != null && dataSource != null) {
				bm = bindingContext[dataSource];
			}
			return bm;
		}

		/// <summary>
		/// Unboxes by the property's declared type code, so value must be boxed as exactly that
		/// type. Booleans become 1 or 0; DateTime goes through ChartUtils.DateTimeToDouble; other
		/// codes, such as Object, give 0.
		/// </summary>
		double DoubleFromTypeCode(TypeCode tc, object value) {
			switch (tc) {
				case TypeCode.Boolean:
					return (bool) value? 1.0d: 0.0d;
				case TypeCode.Char:
					return (char) value;
				case TypeCode.SByte:
					return unchecked((sbyte) value);
				case TypeCode.Byte:
					return (byte) value;
				case TypeCode.Int16:
					return (short) value;
				case TypeCode.UInt16:
					return (ushort) value;
				case TypeCode.Int32:
					return (int) value;
				case TypeCode.UInt32:
					return unchecked((uint) value);
				case TypeCode.Int64:
					return (long) value;
				case TypeCode.UInt64:
					return unchecked((ulong) value);
				case TypeCode.Single:
					return (float) value;
				case TypeCode.Double:
					return (double) value;
				case TypeCode.Decimal:
					return Decimal.ToDouble((decimal) value);
				case TypeCode.DateTime:
					return ChartUtils.DateTimeToDouble((DateTime) value);
				case TypeCode.String:
					// Parsed with the owner's culture, so "1,5" gives 1.5 under a culture whose
					// decimal separator is a comma; non-numeric text throws FormatException.
					return Double.Parse((string) value, this.owner.Culture);
			}
			return 0.0d;
		}

		/// <summary>
		/// Numeric, char and boolean values fall through to ToString. Dates use the X axis label
		/// format, and strings are returned unchanged.
		/// </summary>
		static string StringFromTypeCode(TypeCode tc, object value, Axis axis) {
			switch (tc) {
				case TypeCode.Byte:
				case TypeCode.SByte:
				case TypeCode.Int16:
				case TypeCode.Int32:
				case TypeCode.Int64:
				case TypeCode.UInt16:
				case TypeCode.UInt32:
				case TypeCode.UInt64:
				case TypeCode.Char:
				case TypeCode.Boolean:
				case TypeCode.Single:
				case TypeCode.Double:
				case TypeCode.Decimal:
					break;
				case TypeCode.DateTime:
					DateTime dt = (DateTime) value;
					ValueFormat vf = axis.LabelsFormat;
					// Formats ordered below AxisFormat.Date are treated as non-date formats, so a
					// plain short date string is used.
					if (vf.Format < AxisFormat.Date) {
						return dt.ToShortDateString();
					}
					return vf.FormatDateTime(dt, vf.Culture);
				case TypeCode.String:
					return (string) value;
				default:
					break;
			}
			return value.ToString();
		}

		void OnDataChanged(object sender, DataChangedEventArgs args) {
			// Updating is set only inside RefreshData, so change events raised while the rows are
			// being read are ignored instead of starting a nested reload.
			if ((this.privateFlags & UpdateState.Updating) == 0) {
				this.owner.ApplyRepaintFlags(RepaintFlags.Data | RepaintFlags.UpdatePersist);
			}
		}

		internal void Unsubscribe() {
			// Only providers flagged ChangedEvent raise DataChanged, and Subscribe uses the same
			// test, keeping the two calls balanced.
			if (this.dataProvider != null && (this.dataProvider.Flags & DataProviderFlags.ChangedEvent) != 0) {
				this.dataProvider.DataChanged -= this.dataChangedHandler;
			}
		}

		internal void Subscribe() {
			if (this.dataProvider != null && (this.dataProvider.Flags & DataProviderFlags.ChangedEvent) != 0) {
				this.dataProvider.DataChanged += this.dataChangedHandler;
			}
		}

		/// <summary>
		/// Internal state flags.
		/// </summary>
		[Flags]
		enum UpdateState {
			Updating = 0x00000001,
			/// <summary>
			/// Cleared by the DataSource setter.
			/// </summary>
			Rebinding = 0x00000002,
		}

		internal void RefreshData() {
			this.owner.BeginUpdate();
			// Set between BeginUpdate and EndUpdate so that OnDataChanged ignores notifications
			// caused by the reload itself.
			this.privateFlags |= UpdateState.Updating;
			try {
				this.ReadData();
			}
			finally {
				this.privateFlags &= ~UpdateState.Updating;
				this.owner.EndUpdate();
			}
		}

		/// <summary>
		/// Reads the chart data from the given provider (e.g. random or text data) instead of the
		/// bound one, which stays assigned.
		/// </summary>
		internal void ReadFrom(IDataProvider provider) {
			IDataProvider bound = this.dataProvider;
			this.dataProvider = provider;
			try {
				this.ReadData();
			}
			finally {
				this.dataProvider = bound;
			}
		}

		internal void ReadData() {
			// Without a provider the chart's current data is left untouched.
			if (this.dataProvider == null) {
				return;
			}
			FieldMapCollection fm;
			PropertyDescriptorCollection pd;
			int position;
			bool data;
			IDataEx rawData = ((IDualData) this.owner).RawData;
			data = this.ApplyFieldMapCollection(out fm, out pd, out position);
			if (data) {
				SeriesLayout size = new SeriesLayout(fm, pd);
				// Unless KeepScale is set, the axes scale is reset so the new values decide it.
				if ((this.style & DataSourceStyles.KeepScale) == 0) {
					((IDataAmbient) this.owner).ResetAxesScale();
				}
				this.ApplyAxisSettings(size);
				// Conditional attributes are suspended while the arrays are rewritten, then
				// resumed and recalculated once afterwards.
				if (this.owner.ShouldSerializeConditionalAttributes()) {
					this.owner.ConditionalAttributes.SuspendUpdate();
				}
				bool forceTransposed;
				this.ComputeDataSize(rawData, size, out forceTransposed);
				this.ApplyDataArrays(rawData, size, fm, pd, forceTransposed);
				this.ApplyLabels(rawData, fm, pd, forceTransposed);
				rawData.CommitChanges();
				if (this.owner.ShouldSerializeConditionalAttributes()) {
					this.owner.ConditionalAttributes.ResumeUpdate();
					this.owner.ConditionalAttributes.Recalculate();
				}
				// Restores the provider's position: -1 when rewinding, otherwise the position it
				// had before reading began.
				this.dataProvider.Position = position;
			}
			else {
				// No rows: both raw data and Data are cleared, and Data is cleared only when it is
				// a different object.
				rawData.Clear();
				IDataEx dataSeries = ((IDualData) this.owner).Data;
				if (dataSeries != rawData) {
					dataSeries.Clear();
				}
				IDataProviderEx provider = this.dataProvider as IDataProviderEx;
				if (this.owner.IsDesignMode || (provider != null && provider.ForceRandomData)) {
					this.owner.RandomData.Update();
				}
			}
		}

		/// <summary>
		/// Returns false when the provider has no row to read; otherwise the provider is left on
		/// the first row to be read. Field maps come from the provider's transform if it has one,
		/// and are otherwise built from that row's properties when none are configured.
		/// </summary>
		bool ApplyFieldMapCollection(out FieldMapCollection fields, out PropertyDescriptorCollection pd, out int position) {
			fields = this.fields;
			pd = null;
			IDataProviderEx provider = this.dataProvider as IDataProviderEx;
			if (provider != null) {
				fields = provider.TransformFieldMap(this.fields);
			}
			position = -1;
			// Rewinding sets the position to -1 so MoveNext lands on the first row. Otherwise
			// reading starts after the current position, which is remembered for Reload to
			// restore.
			if ((this.style & DataSourceStyles.RewindBeforeReading) != 0) {
				this.dataProvider.Position = -1;
			}
			else {
				position = this.dataProvider.Position;
			}
			if (!this.dataProvider.MoveNext()) {
				return false;
			}
			pd = this.dataProvider.GetItemProperties();
			if (fields == null || fields.Count == 0) {
				fields = new FieldMapCollection(this);
				fields.BuildFieldMaps(pd);
			}
			return true;
		}

		void ComputeDataSize(IDataEx data, SeriesLayout size, out bool forceTransposed) {
			// One X column together with several value columns cancels Transpose.
			forceTransposed = (this.style & DataSourceStyles.Transpose) != 0;
			if (size.XValueColumns == 1 && size.ValueColumns > 1) {
				forceTransposed = false;
			}
			// With 10 rows and 3 value columns, the normal layout gives 3 series of 10 points and
			// the transposed one 10 series of 3 points. An unknown count (-1) gives 1 series when
			// transposed, or 0 points otherwise.
			int count = this.dataProvider.Count;
			int series;
			int points;
			if (forceTransposed) {
				series = (count == -1)? 1: count;
				points = size.ValueColumns;
			}
			else {
				series = size.ValueColumns;
				points = (count != -1)? count: 0;
			}
			IDataProviderEx provider = this.dataProvider as IDataProviderEx;
			// The provider is told the size only when it sets RequiredDataSize.
			if (provider != null && (this.dataProvider.Flags & DataProviderFlags.RequiredDataSize) != 0) {
				provider.Series = series;
				provider.Points = points;
			}
			data.Clear();
			data.Series = series;
			data.Points = points;
		}

		/// <summary>
		/// Switches the X axis to Date when an X value or label column is DateTime and the format
		/// isn't a date-time one, and back to None when there is no such column. A date-time format
		/// the user already chose is kept.
		/// </summary>
		void ApplyAxisSettings(SeriesLayout size) {
			Axis axisX = this.owner.AllSeries.AxisX;
			if (size.HasDateColumn) {
				if (!axisX.LabelsFormat.IsDateTime) {
					axisX.LabelsFormat.Format = AxisFormat.Date;
				}
			}
			else {
				if (axisX.LabelsFormat.IsDateTime) {
					axisX.LabelsFormat.Format = AxisFormat.None;
				}
			}
		}

		void SizeDataArrays(IDataEx data, SeriesLayout size, bool forceTransposed, out IDataArray rawDataY, out IDataArray rawDataX, out IDataArray rawDataYFrom, out ILabelCollection labels, out ILabelCollection keyLabels) {
			rawDataY = data.Y;
			if (size.XValueColumns > 0) {
				rawDataX = data.X;
				// A single X column is marked Shared, so one X array serves every series.
				rawDataX.Shared = size.XValueColumns == 1;
			}
			else {
				rawDataX = null;
			}
			if (size.FromValueColumns > 0) {
				rawDataYFrom = data.YFrom;
			}
			else {
				rawDataYFrom = null;
			}
			labels = null;
			keyLabels = null;
			// Under KeepLabels both collections stay null, and ApplyDataArrays writes no point
			// labels.
			if ((this.style & DataSourceStyles.KeepLabels) == 0) {
				// Transposed rows become series, so their labels go to the series attributes;
				// otherwise they go to the value legends, with false selecting labels and true
				// selecting key labels.
				labels = forceTransposed? data.GetSeriesAttributes(): data.GetValuesLegend(false);
				labels.Clear();
				keyLabels = forceTransposed? data.GetSeriesAttributes(): data.GetValuesLegend(true);
				keyLabels.Clear();
			}
		}

		void ApplyLabels(IDataEx data, FieldMapCollection fields, PropertyDescriptorCollection pd, bool forceTransposed) {
			DataProviderFlags flags = this.dataProvider.Flags;
			// Skipped under KeepSeriesLegend, or when the provider does not supply column names.
			if ((this.style & DataSourceStyles.KeepSeriesLegend) != 0 || (flags & DataProviderFlags.ColumnNames) == 0) {
				return;
			}
			IDataProviderEx provider = this.dataProvider as IDataProviderEx;
			InitSeriesLegend(data);
			// The target is the reverse of SizeDataArrays: column names name the series normally
			// and the points when transposed.
			ILabelCollection rawDataLegend = forceTransposed? data.GetValuesLegend(false): data.GetSeriesAttributes();
			rawDataLegend.Clear();
			// The descriptors passed in are not used. Columns posted by the provider take
			// priority, and the field maps are then ignored.
			pd = (provider != null)? provider.PostColumnItems(): null;
			if (pd != null) {
				int column = 0;
				foreach (PropertyDescriptor p in pd) {
					rawDataLegend[column++] = p.DisplayName;
				}
				fields = null;
			}
			if (fields != null) {
				int column = 0;
				// Only Value fields are counted, so legend entry k names the k-th value column.
				foreach (FieldMap field in fields) {
					if (field.Usage == FieldUsage.Value) {
						rawDataLegend[column++] = field.DisplayName;
					}
				}
			}
		}

		static void InitSeriesLegend(IData data) {
			data.GetSeriesAttributes().SyncWithData(data);
		}

		/// <summary>
		/// Finds a table directly, or through a BindingSource's DataView or its DataSet, taking the
		/// table named by DataMember or else the first one. Returns null for anything else.
		/// </summary>
		static DataTable DataTableFromDataSource(object dataSource) {
			DataTable table = dataSource as DataTable;
			if (table != null) {
				return table;
			}
			BindingSource b = dataSource as BindingSource;
			if (b == null) {
				return null;
			}
			DataView view = b.List as DataView;
			if (view != null) {
				return view.Table;
			}
			DataSet dataSet = b.DataSource as DataSet;
			if (dataSet == null) {
				return null;
			}
			if (!string.IsNullOrEmpty(b.DataMember)) {
				return dataSet.Tables[b.DataMember];
			}
			return dataSet.Tables[0];
		}

		/// <summary>
		/// The do-while reads the row left current by ApplyFieldMapCollection before calling
		/// MoveNext. In the normal layout, the k-th value column of row r lands in Y[k, r], and
		/// transposed in Y[r, k]. For example, rows (5,7) and (6,8) give Y[0,0]=5, Y[1,0]=7,
		/// Y[0,1]=6, Y[1,1]=8.
		/// </summary>
		private void ApplyDataArrays(IDataEx data, SeriesLayout size, FieldMapCollection fields, PropertyDescriptorCollection pd, bool forceTransposed) {
			Axis axisX = this.owner.AllSeries.AxisX;
			IDataProviderEx provider = this.dataProvider as IDataProviderEx;
			// When a provider reports DynamicSeriesIndex false, value fields don't advance the
			// indices; heading fields set them instead.
			bool doData = (provider != null)? provider.DynamicSeriesIndex: true;
			// DBNull's type code; values with this code, or null, are treated as null.
			TypeCode tc = Type.GetTypeCode(DBNull.Value.GetType());
			IDataArray arrY;
			IDataArray arrX;
			IDataArray arrYFrom;
			ILabelCollection labels;
			ILabelCollection keyLabels;
			this.SizeDataArrays(data, size, forceTransposed, out arrY, out arrX, out arrYFrom, out labels, out keyLabels);
			StringBuilder sbLabels = new StringBuilder(512);
			StringBuilder sbKeyLabels = new StringBuilder(512);
			int seriesIndex = 0, seriesIndexX = 0, column = 0, columnX = 0, row = 0;
			do {
				object item = this.dataProvider.Current;
				foreach (FieldMap fieldMap in fields) {
					PropertyDescriptor property = pd.Find(fieldMap.Name, true);
					// Fields missing from the row's properties are skipped and advance no index.
					if (property == null) {
						continue;
					}
					TypeCode typeCode = Type.GetTypeCode(property.PropertyType);
					if (provider != null) {
						// The provider learns the usage of each field before its value is read.
						provider.CurrentFieldUsage = fieldMap.Usage;
					}
					object value = property.GetValue(item);
					bool isNull = (value == null) || (Type.GetTypeCode(value.GetType()) == tc);
					switch (fieldMap.Usage) {
						case FieldUsage.Value:
							// A null Y value is stored as the constant 1.0e108.
							arrY[seriesIndex, column] = isNull? 1.0e108: this.DoubleFromTypeCode(typeCode, value);
							if (doData) {
								if (forceTransposed) {
									column++;
								}
								else {
									seriesIndex++;
								}
							}
							break;
						case FieldUsage.FromValue:
							// The indices are not advanced here, so a FromValue is stored at the
							// slot the next Value field will use, and a null one becomes 0.
							arrYFrom[seriesIndex, column] = isNull? 0.0d: this.DoubleFromTypeCode(typeCode, value);
							break;
						case FieldUsage.XValue:
							arrX[seriesIndexX, columnX] = isNull? 1.0e108: this.DoubleFromTypeCode(typeCode, value);
							if (doData) {
								if (forceTransposed) {
									columnX++;
								}
								else {
									seriesIndexX++;
								}
							}
							break;
						case FieldUsage.KeyLabel:
							if (!isNull && keyLabels != null) {
								string text = StringFromTypeCode(typeCode, value, axisX);
								// A single key label column in the normal layout is written per
								// row. Otherwise the values are joined with LabelSeparator, so
								// "East" and "Q1" give "East - Q1", and the result is stored after
								// the row.
								if (size.KeyLabelColumns == 1 && !forceTransposed) {
									keyLabels[row] = text;
								}
								else {
									if (sbKeyLabels.Length != 0) {
										sbKeyLabels.Append(this.LabelSeparator);
									}
									sbKeyLabels.Append(text);
								}
							}
							break;
						case FieldUsage.Label:
							if (!isNull && labels != null) {
								string text = StringFromTypeCode(typeCode, value, axisX);
								if (size.LabelColumns == 1 && !forceTransposed) {
									labels[row] = text;
								}
								else {
									if (sbLabels.Length != 0) {
										sbLabels.Append(this.LabelSeparator);
									}
									sbLabels.Append(text);
								}
							}
							break;
						case FieldUsage.ColumnHeading:
							// The heading value, truncated to an integer, selects the series for
							// both the Y and the X arrays.
							seriesIndex = seriesIndexX = (int) this.DoubleFromTypeCode(typeCode, value);
							break;
						case FieldUsage.RowHeading:
							// Selects the point, X column and label row for the rest of this row.
							int index = (int) this.DoubleFromTypeCode(typeCode, value);
							columnX = index;
							column = index;
							row = index;
							break;
					}
				}
				if (forceTransposed) {
					// Transposed, every row is a new series, so the series attributes are
					// initialized again for each one.
					InitSeriesLegend(data);
				}
				// Stores the joined labels for this row and empties the builder for the next one.
				if (labels != null && (size.LabelColumns > 1 || (size.LabelColumns == 1 && forceTransposed))) {
					labels[row] = sbLabels.ToString();
					sbLabels.Length = 0;
				}
				if (keyLabels != null && (size.KeyLabelColumns > 1 || (size.KeyLabelColumns == 1 && forceTransposed))) {
					keyLabels[row] = sbKeyLabels.ToString();
					sbKeyLabels.Length = 0;
				}
				// Transposed, moves to the next series and restarts the columns; normally it moves
				// to the next point and restarts the series.
				if (forceTransposed) {
					seriesIndex++;
					seriesIndexX++;
					column = columnX = 0;
				}
				else {
					column++;
					columnX++;
					seriesIndexX = seriesIndex = 0;
				}
				// Counts rows for the label index, unless a RowHeading field set it during the
				// row.
				row++;
			} while (this.dataProvider.MoveNext());
		}

		/// <summary>
		/// Reloads the chart data from the data source.
		/// </summary>
		public void ReloadData() {
			this.RefreshData();
		}

		/// <summary>
		/// Gets the collection of field mappings used to read the data source.
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Browsable(false)]
		public FieldMapCollection Fields {
			get {
				// Created lazily, with this object as owner.
				if (this.fields == null) {
					this.fields = new FieldMapCollection(this);
				}
				return this.fields;
			}
		}

		/// <summary>
		/// Gets or sets the options that control how the data source is read.
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		public DataSourceStyles Style {
			get {
				return this.style;
			}
			set {
				// Takes effect on the next reload; setting it does not reload.
				this.style = value;
			}
		}

		/// <summary>
		/// Stores the source and its detected provider without subscribing to events or reloading.
		/// </summary>
		internal void AssignDataSource(object dataSource) {
			this.dataSource = dataSource;
			this.dataProvider = DetectDataProvider(this.dataSource, this.owner);
		}

		/// <summary>
		/// Gets or sets the object the chart reads its data from.
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		public object DataSource {
			get {
				return this.dataSource;
			}
			set {
				// A reload is planned when the bound table already has rows, or when a provider
				// exists that is not a delayed-read binding manager provider.
				object oldDataSource = this.dataSource;
				this.privateFlags &= ~UpdateState.Rebinding;
				bool reload = false;
				DataTable table = DataTableFromDataSource(value);
				if (table == null) {
					DataView view = value as DataView;
					if (view != null) {
						table = view.Table;
					}
					else {
						table = value as DataTable;
					}
				}
				if (table != null && table.Rows.Count != 0) {
					reload = true;
				}
				this.dataSource = value;
				this.RebindDataProvider();
				if (this.dataProvider != null) {
					// A BindingManagerProvider flagged DelayReadToBind does not by itself cause a
					// reload here.
					if (!(this.dataProvider is BindingManagerProvider) || (this.dataProvider.Flags & DataProviderFlags.DelayReadToBind) == 0) {
						reload = true;
					}
				}
				string tableName = (table == null)? "": table.TableName;
				bool wizardTable = tableName == "DravoTec.Wizard.DataTable";
				// A table named DravoTec.Wizard.DataTable only updates RandomData. One named
				// DravoTec.Wizard.DesignData is replaced by the object in its "Data" extended
				// property, which is then bound and read.
				if (wizardTable || tableName == "DravoTec.Wizard.DesignData") {
					if (wizardTable) {
						this.owner.RandomData.Update();
						return;
					}
					this.dataSource = table.ExtendedProperties["Data"];
					this.RebindDataProvider();
					this.RefreshData();
					return;
				}
				if (reload) {
					this.RefreshData();
					return;
				}
				// With nothing read at design time, the owner is told when an earlier source is
				// replaced, and RandomData is updated.
				if (this.owner.IsDesignMode) {
					if (oldDataSource != null) {
						((IDataAmbient) this.owner).ChangeDataSourceAtDesignTime();
					}
					this.owner.RandomData.Update();
				}
			}
		}

		/// <summary>
		/// Gets or sets the text placed between values joined into a single label.
		/// </summary>
		[DefaultValue(LabelStringSeparator)]
		public string LabelSeparator {
			get {
				// Null means "use the default", so an empty string is a valid separator.
				if (this.labelSeparator != null) {
					return this.labelSeparator;
				}
				return LabelStringSeparator;
			}
			set {
				this.labelSeparator = value;
			}
		}

		/// <summary>
		/// Counts the fields of each usage; fields of any other usage are not counted.
		/// HasDateColumn is set when any X value or label field has a DateTime property among the
		/// row's descriptors.
		/// </summary>
		class SeriesLayout {
			public readonly int ValueColumns;
			public readonly int XValueColumns;
			public readonly bool HasDateColumn;
			public readonly int FromValueColumns;
			public readonly int LabelColumns;
			public readonly int KeyLabelColumns;

			public SeriesLayout(FieldMapCollection fields, PropertyDescriptorCollection pd) {
				foreach (FieldMap field in fields) {
					bool checkDate = false;
					switch (field.Usage) {
						case FieldUsage.Value:
							this.ValueColumns++;
							break;
						case FieldUsage.KeyLabel:
							this.KeyLabelColumns++;
							break;
						case FieldUsage.XValue:
							this.XValueColumns++;
							checkDate = true;
							break;
						case FieldUsage.FromValue:
							this.FromValueColumns++;
							break;
						case FieldUsage.Label:
							this.LabelColumns++;
							checkDate = true;
							break;
					}
					if (checkDate && !this.HasDateColumn) {
						PropertyDescriptor property = pd.Find(field.Name, true);
						if (property != null && Type.GetTypeCode(property.PropertyType) == TypeCode.DateTime) {
							this.HasDateColumn = true;
						}
					}
				}
			}
		}
	}
}
