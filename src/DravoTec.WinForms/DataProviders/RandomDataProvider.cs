/*
 * Produces made-up rows for a chart that has no real data, so a designer can preview it. The
 * constructor reads the random-data style and both axes, and lets the gallery's design object
 * change the series and point counts. TransformFieldMap then decides which columns are labels, X
 * values, from-values and values, and GetItemProperties turns them into ColumnDescriptor objects.
 * The chart moves through rows with MoveNext and reads each column through
 * ColumnDescriptor.GetValue. That call passes the provider back as the item and reaches the
 * provider's shared state: the row number `row`, the current field usage and the per-row buffer
 * `ptr`/`values`.
 */
using System;
using System.ComponentModel;
using System.Globalization;

namespace DravoTec.WinForms.DataProviders
{
	/// <summary>
	/// Works as both the field-map transformer and the row cursor; there is exactly one "item", the
	/// provider itself.
	/// </summary>
	class RandomDataProvider : Internal.IDataProviderEx
	{
		const string CrossTabFieldName = "CrossTabField";

		int series;
		int points;
		/// <summary>
		/// Current row, starting at -1 so the first MoveNext lands on row 0.
		/// </summary>
		int row;
		AxisRange xIterator;
		AxisRange yIterator;
		Internal.IGalleryDesign design;
		FieldMapCollection fields;
		PropertyDescriptorCollection itemProperties;
		FieldUsage currentFieldUsage;
		/// <summary>
		/// Per-row buffer of design-generated values, handed out to Value columns one at a time
		/// through `ptr`.
		/// </summary>
		double [] values;
		int ptr;
		string crossTabField = String.Empty;
		RandomDataStyles style;
		bool hasFromValues;
		bool getXValues;

		/// <summary>
		/// The series count taken in here may be replaced by the design object's wish or rounded up
		/// to a whole number of the gallery's series groups.
		/// </summary>
		public RandomDataProvider (Internal.IAmbient ambient, int series, int points, PropertyDescriptorCollection itemProperties)
		{
            this.series = series;
			this.points = points;
			this.itemProperties = itemProperties;
			this.style = ((Chart)ambient).RandomData.Style;
			this.hasFromValues = (this.style & RandomDataStyles.FromValues) != 0;
			DravoTec.WinForms.Internal.AttributesBase basicAttrs = ambient.GlobalAttributes;
			// Both iterators are struct fields, so Configure and the later GenerateValue calls
			// change them in place; copying one to a local would lose its cached X values.
			this.yIterator.Configure (basicAttrs.axisY, points, false, (this.style & RandomDataStyles.NegativeValues) != 0);
			this.xIterator.Configure (basicAttrs.axisX, points, true, (this.style & RandomDataStyles.NegativeValues) != 0);
			this.design = (Internal.IGalleryDesign) basicAttrs.galleryType.GetAttr (basicAttrs.galleryIndex, DravoTec.WinForms.Internal.GalleryAttribute.DesignObject, 0, null);
			if (this.design != null)
			{
				int seriesFromDesign = this.design.DesiredSeries;
				if (seriesFromDesign != -1)
					this.series = seriesFromDesign;
				else
				{
					int numSeries = basicAttrs.galleryType.GetNumSeries (basicAttrs.galleryIndex);
					// Rounds up to a multiple of the gallery's series per group, e.g. series 5
					// with numSeries 3 gives (5+2)/3*3 = 6.
					this.series = (this.series + numSeries - 1) / numSeries * numSeries;
				}

				// Gives the design the Y range before any values are drawn, so its own values stay
				// inside the same bounds.
				this.design.SetRange (this.yIterator.MinimumValue, this.yIterator.MaximumValue);

				int pointsFromDesign = this.design.DesiredPoints;
				if (pointsFromDesign != -1)
				{
					this.points = pointsFromDesign;
					this.xIterator.SetCount (this.points);
				}
			}
			this.row = -1;
		}

		bool IsFromCrossTabQuery
		{
			// Depends only on crossTabField, which TransformFieldMap fills from a ColumnHeading
			// field.
			get { return !ChartUtils.c (this.crossTabField); }
		}

		/// <summary>
		/// With a user map, row and column headings are rewritten into plain usages. Without one, a
		/// map is built from the item properties or, failing those, from the style flags. A style
		/// of zero with no map returns null.
		/// </summary>
		FieldMapCollection Internal.IDataProviderEx.TransformFieldMap (FieldMapCollection newFields)
		{
			this.fields = newFields;

			if (!FieldMapCollection.IsNullOrEmpty (this.fields))
			{
				FieldMapCollection map = new FieldMapCollection ();
				foreach (FieldMap field in this.fields)
				{
					FieldMap m = field;

					if (field.Usage == FieldUsage.ColumnHeading || field.Usage == FieldUsage.RowHeading)
					{
						m = new FieldMap ();
						if (field.Usage == FieldUsage.ColumnHeading)
						{
							// The column heading becomes the cross-tab marker, and its column is
							// treated as a value column.
							this.crossTabField = field.DisplayName;
							m.Usage = FieldUsage.Value;
						}
						else if (itemProperties == null)
							m.Usage = FieldUsage.Label;
						else
						{
							foreach (PropertyDescriptor prop in itemProperties)
							{
								if (prop.Name == field.Name)
								{
									// A DateTime row heading becomes X values, and getXValues
									// later makes GetItemProperties type that column as DateTime.
									if (prop.PropertyType == typeof (DateTime))
									{
										m.Usage = FieldUsage.XValue;
										this.getXValues = true;
									}
									else
										m.Usage = FieldUsage.Label;
									break;
								}
							}
						}
						m.DisplayName = field.DisplayName;
						m.Name = field.Name;
					}
					else if (field.Usage == FieldUsage.FromValue)
						this.hasFromValues = true;

					map.Add (m);
				}

				if (IsFromCrossTabQuery)
				{
					this.itemProperties = null;
					// Pads the map to series+1 columns, one heading plus one value per series,
					// each named CrossTabField plus its index.
					while (map.Count < this.series + 1)
						map.Add (new FieldMap (String.Format (CultureInfo.CurrentCulture, "{0}{1}", CrossTabFieldName, map.Count), FieldUsage.Value));
				}

				return map;
			}

			if (this.style == 0)
				return null;

			newFields = new FieldMapCollection ();
			int on = 0;

			if (itemProperties != null)
			{
				foreach (PropertyDescriptor prop in itemProperties)
				{
					Type descType = prop.PropertyType;

					if (IsPlottableType (descType))
					{
						// `on` counts only plottable columns, so with FromValues they alternate:
						// three numeric properties map to FromValue, Value, FromValue.
						if ((this.style & RandomDataStyles.FromValues) != 0 && (on % 2) == 0)
							newFields.Add (new FieldMap (prop.Name, FieldUsage.FromValue));
						else
							newFields.Add (new FieldMap (prop.Name, FieldUsage.Value));

						on++;
						continue;
					}

					// With XValues set, every non-plottable property is dropped, including strings
					// and dates.
					if ((this.style & RandomDataStyles.XValues) != 0)
						continue;

					if (descType == typeof (string))
						newFields.Add (new FieldMap (prop.Name, FieldUsage.Label));
					else if (descType == typeof (DateTime))
						newFields.Add (new FieldMap (prop.Name, FieldUsage.XValue));
				}
				return newFields;
			}

			// Example with series 2 and XValues, Labels and FromValues set: Field 1 (X), Label,
			// Field 3 (from), Field 4 (value), Field 5 (from), Field 6 (value).
			if ((this.style & RandomDataStyles.XValues) != 0)
				newFields.Add (new FieldMap (FieldName (on++), FieldUsage.XValue));

			if ((this.style & RandomDataStyles.Labels) != 0)
			{
				newFields.Add (new FieldMap ("Label", FieldUsage.Label));
				on++;
			}

			for (int i = 0; i < this.series; i++)
			{
				if ((this.style & RandomDataStyles.FromValues) != 0)
					newFields.Add (new FieldMap (FieldName (on++), FieldUsage.FromValue));
				newFields.Add (new FieldMap (FieldName (on++), FieldUsage.Value));
			}

			return newFields;
		}

		/// <summary>
		/// For a cross-tab map, returns one double column per series named after the heading, e.g.
		/// "Region 0", "Region 1".
		/// </summary>
		PropertyDescriptorCollection Internal.IDataProviderEx.PostColumnItems ()
		{
			if (IsFromCrossTabQuery)
			{
				PropertyDescriptor [] items = new PropertyDescriptor [this.series];
				
				for (int i = 0; i < this.series; i++)
					items [i] = new ColumnDescriptor (crossTabField + " " + i, null, i);

				return new PropertyDescriptorCollection (items);
			}
            return null;
		}

		bool Internal.IDataProviderEx.DynamicSeriesIndex
		{
			get { return true; }
		}

		Internal.IDataProvider Internal.IDataProviderEx.DataProvider
		{
			get { return null; }
		}

		FieldUsage Internal.IDataProviderEx.CurrentFieldUsage
		{
			get { return this.currentFieldUsage; }
			set { this.currentFieldUsage = value; }
		}

		bool Internal.IDataProviderEx.ForceRandomData
		{
			get { return false; }
			set { }
		}

		object Internal.IDataProviderEx.GetDataSource (Chart ownerChart)
		{
			return null;
		}

		void Internal.IDataProviderEx.SetDataSource (object value)
		{
			// nop
		}

		int Internal.IDataProviderEx.Series
		{
			get { return this.series; }
			set
			{
				this.series = value;
				// Drops the buffer when it is too short for the new count, so GetRandomValue
				// allocates a fresh one.
				if (this.values == null || this.values.Length < this.series)
					this.values = null;
			}
		}

		int Internal.IDataProviderEx.Points
		{
			get { return this.points; }
			set
			{
				this.points = value;
				this.xIterator.SetCount (value);
			}
		}

		/// <summary>
		/// Column count comes from the item properties, then the field map, then the style flags.
		/// For example, series 3 with FromValues and Labels gives 3*2+1 = 7.
		/// </summary>
		PropertyDescriptorCollection Internal.IDataProvider.GetItemProperties ()
		{
			int	size;
			Type	type;
			int	i;

			if (itemProperties != null)
				size = itemProperties.Count;
			else if (!FieldMapCollection.IsNullOrEmpty (fields))
				size = IsFromCrossTabQuery ? this.series + 1 : this.fields.Count;
			else
			{
				size = this.series;
				if ((this.style & RandomDataStyles.FromValues) != 0)
					size *= 2;
				if ((this.style & RandomDataStyles.XValues) != 0)
					size++;
				if ((this.style & RandomDataStyles.Labels) != 0)
					size++;
			}

			PropertyDescriptor [] props = new PropertyDescriptor [size];

			for (i = 0; i < size; i++)
			{
				if (itemProperties != null)
				{
					PropertyDescriptor descriptor = itemProperties[i];
					props [i] = new ColumnDescriptor (descriptor.Name, descriptor.PropertyType, i);
				}
				else if (!FieldMapCollection.IsNullOrEmpty (fields) && i < this.fields.Count)
				{
					FieldMap m = fields[i];

                    if (m.Usage == FieldUsage.Label || m.Usage == FieldUsage.KeyLabel)
                        type = typeof(string);
					else if (m.Usage == FieldUsage.RowHeading)
						type = this.getXValues ? typeof (DateTime) : typeof (string);
					else
						type = typeof(double);

					props [i] = new ColumnDescriptor (m.Name, type, i);
				}
				else if (!FieldMapCollection.IsNullOrEmpty (fields) && IsFromCrossTabQuery)
					props [i] = new ColumnDescriptor (String.Format (CultureInfo.CurrentCulture, "{0}{1}", CrossTabFieldName, i), typeof (double), i);
				else if (i == ((this.style & RandomDataStyles.XValues) != 0 ? 1 : 0) && (this.style & RandomDataStyles.Labels) != 0)
					props [i] = new ColumnDescriptor ("Label", typeof (string), i);
				else
					props [i] = new ColumnDescriptor (FieldName (i), typeof (double), i);
			}

			return new PropertyDescriptorCollection (props);
		}

		/// <summary>
		/// Reading the row resets the buffer index, so each row's Value columns use the design
		/// buffer from its first slot.
		/// </summary>
		object Internal.IDataProvider.Current
		{
			get
			{
				ptr = 0;
				return this;
			}
		}

		int Internal.IDataProvider.Position
		{
			get { return this.row; }
			set { this.row = value; }
		}

		int Internal.IDataProvider.Count
		{
			get { return this.points; }
		}

		bool Internal.IDataProvider.MoveNext ()
		{
			// Clears the usage, so a stale usage from the previous row's last column does not
			// carry over.
			this.row++;
			this.currentFieldUsage = FieldUsage.Default;

			if (this.row >= this.points)
				return false;

			return true;
		}

		Internal.DataProviderFlags Internal.IDataProvider.Flags
		{
			get { return Internal.DataProviderFlags.HasRandomData|(IsColumnItems ?Internal.DataProviderFlags.IsColumnItems:Internal.DataProviderFlags.None); }
		}

		event Internal.DataChangedEventHandler Internal.IDataProvider.DataChanged
		{
			add { /* nop */ } remove { /* nop */ }
		}

		static string FieldName (int i)
		{
			return "Field " + (i + 1).ToString (CultureInfo.InvariantCulture);
		}

		public static bool IsPlottableType (Type type)
		{
			return IsNumericType (type) || type.Equals (typeof (double)) || type.Equals (typeof (float));
		}

		public static bool IsNumericType (Type type)
		{
			return type.Equals (typeof (short)) || type.Equals (typeof (int))
				|| type.Equals (typeof (long)) || type.Equals (typeof (ushort))
				|| type.Equals (typeof (uint)) || type.Equals (typeof (ulong))
				|| type.Equals (typeof (byte)) || type.Equals (typeof (sbyte))
				|| type.Equals (typeof (float)) || type.Equals (typeof (decimal));
		}

		bool IsColumnItems
		{
			get { return itemProperties != null || !FieldMapCollection.IsNullOrEmpty (fields); }
		}

		/// <summary>
		/// Draws from the X iterator for XValue columns and from the Y iterator otherwise. With a
		/// design object, Value columns are instead served from a buffer the design fills once per
		/// batch. The fresh draw seeds values[0] before the design fills the rest.
		/// </summary>
		internal double GetRandomValue (int series, double prev, Random random)
		{
			double gen;

			if (this.currentFieldUsage == FieldUsage.XValue)
				gen = this.xIterator.GenerateValue (random, prev, this.row, false, false);
			else
				gen = this.yIterator.GenerateValue (random, prev, this.row, this.hasFromValues,
					this.currentFieldUsage == FieldUsage.FromValue);

			if (design == null || this.currentFieldUsage != FieldUsage.Value)
				return gen;

			if (this.values == null)
				this.values = new double [this.series];

			// Refills at the start of a row, or when every buffered value has been used.
			if (this.ptr == 0 || this.ptr == this.values.Length)
			{
				this.values [0] = gen; 
				design.GetRandomData (this.values, random, series, this.series,
					this.row, this.points);
				this.ptr = 0;
			}
			return this.values [this.ptr++];
		}

		internal string GetSeriesLabel (string label)
		{
			string body;
			if (design != null)
				body = design.GetLabel (this.row);
			else
				body = string.Empty;

            // Falls back to the column name plus a 1-based row number, e.g. "Label 3" on row 2.
            if (String.IsNullOrEmpty(body))
                return label + " " + (this.row + 1).ToString(CultureInfo.CurrentCulture);
			return body;
		}

		/// <summary>
		/// Moves the date back `points` days on the first row and then forward one day per row.
		/// With 10 points and a start of today, row 0 is today minus 9 days and row 9 is today.
		/// </summary>
		internal DateTime ShiftDate (DateTime start)
		{
			if (row == 0)
				start = start.AddDays (-this.points);
			return start.AddDays (1);
		}

		/// <summary>
		/// Holds one axis's range and produces random values within it, either as a random walk or,
		/// for X, as a cached increasing sequence.
		/// </summary>
		struct AxisRange
		{
			double min;
			double max;
			double region;
			bool isXAxis;
			int count;
			double [] values;

			public void Configure (Axis axis, int n, bool x, bool negative)
			{
				double min = axis.Min;
				double max = axis.Max;

				// An auto-scaled axis or an unset extreme falls back to 0..100, or -100..100 when
				// negative values are allowed.
				if (axis.AutoScale || min == double.MaxValue || min == -double.MaxValue
					|| max == double.MaxValue || max == -double.MaxValue)
				{
					max = 100;
					min = (negative) ? -100 : 0;
				}

				double swap;
				if (max < min)
					{ swap = min; min = max; max = swap; }

				this.region = max - min;
				this.max = max;
				this.min = min;
				this.count = n;
				this.isXAxis = x;
			}

			public double GenerateRandomValue (Random random, double prev, bool hasFromValues, bool useForImportOnly)
			{
				double gen = this.region;
				double start = this.min;

				// Splits the range into thirds: from-values start in the bottom third and values
				// in the top third. With 0..100 that gives 0–33.3 and 66.7–100. This split applies
				// only to the first draw, where prev is NaN.
				if (hasFromValues)
				{
					gen /= 3;
					if (!useForImportOnly)
						start = this.min + gen * 2;
				}

				if (double.IsNaN (prev))
					return random.NextDouble () * gen + start;

				// A random walk: c and delta each lie in [0, region/5), so with region 100 a step
				// moves by less than 20. A step that falls below the range has its delta undone,
				// and one that rises above it has its rise c undone, instead of being clamped.
				double c = this.region / 5 * random.NextDouble ();
				double delta = this.region / 5 * random.NextDouble ();
				double next = prev + c - delta;

				if (next < this.min)
					next += delta;
				else if (next > this.max)
					next -= c;

				return next;
			}

			public double GenerateValue (Random random, double prev, int i, bool hasFromValues, bool useForImportOnly)
			{
				if (!isXAxis)
					return GenerateRandomValue (random, prev, hasFromValues, useForImportOnly);

				// Builds all `count` X values once, pins the ends near the axis edges (1 and 99 for
				// 0..100) and sorts them. Row i then always reads the same increasing value.
				if (values == null)
				{
					values = new double [count];
					for (int j = 0; j < count; j++)
					{
						prev = GenerateRandomValue (random, prev, hasFromValues, useForImportOnly);
						values [j] = prev;
					}
					values [0] = min + region / 100;
					if (!useForImportOnly)
						values [count - 1] = max - region / 100;
					Array.Sort<double> (values);
				}
				return values [i];
			}

			public double MinimumValue { get { return this.min; } }
			public double MaximumValue { get { return this.max; } }

			public void SetCount (int n)
			{
				if (n != this.count)
				{
					this.count = n;
					this.values = null;
				}
			}
		}

		class ColumnDescriptor : DravoTec.WinForms.Internal.TypedDescriptor
		{
			/// <summary>
			/// Column index; it also seeds this column's Random, so every preview repeats the same
			/// values for that column.
			/// </summary>
			int number;
            /// <summary>
            /// Last value drawn, fed back as prev so successive rows of this column form a walk;
            /// NaN makes the first row draw fresh.
            /// </summary>
            double val;
			DateTime date = DateTime.Today;
			Random rnd;
			TypeCode tCode;

			public ColumnDescriptor (string name, Type type, int n)
				: base (name, type)
			{
				this.number = n;
				this.val = Double.NaN;
				this.rnd = new Random (n);
				this.tCode = Type.GetTypeCode (ValueType);
			}

			public override object GetValue (object item)
			{
				RandomDataProvider self = (RandomDataProvider) item;
				TypeCode typeCode = this.tCode;

				// While the chart is reading a label, a non-date column answers with a label
				// string instead of a number.
				if (self.currentFieldUsage == FieldUsage.Label && typeCode != TypeCode.DateTime)
					typeCode = TypeCode.String;

				if (typeCode != TypeCode.String && typeCode != TypeCode.DateTime)
					this.val = self.GetRandomValue (this.number, this.val, this.rnd);

				switch (typeCode)
				{
					// Integer types truncate toward zero, e.g. 42.9 becomes 42.
					case TypeCode.Int16: return (short) this.val;
					case TypeCode.Int32: return (int) this.val;
					case TypeCode.Int64: return (long) this.val;
					case TypeCode.UInt16: return (ushort) this.val;
					case TypeCode.UInt32: return (uint) this.val;
					case TypeCode.UInt64: return (ulong) this.val;
					case TypeCode.Single: return (float) this.val;
					case TypeCode.Double: return this.val;
					case TypeCode.Decimal: return (decimal) this.val;
					case TypeCode.Byte: return (byte) this.val;
					case TypeCode.DateTime:
						this.date = self.ShiftDate (date);
						return this.date;
					case TypeCode.String: return self.GetSeriesLabel (this.Name);
					case TypeCode.SByte: return (sbyte) this.val;
					default:
						return null;
				}
			}
		}
	}
}
