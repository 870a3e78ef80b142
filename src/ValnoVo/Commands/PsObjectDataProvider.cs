/*
 * Presents a collection of PowerShell objects as an indexed data source read through one forward
 * enumerator. Columns come from the first object: a scalar base object yields a single Value
 * column, while other objects are passed through a PropertyFilter that calls AddColumn once per
 * selected column. Reading that first object early sets a peek flag, so the caller's first
 * MoveNext reuses it instead of skipping it. ResetSource and setting Position to -1 both restart
 * enumeration.
 */
using DravoTec.WinForms;
using DravoTec.WinForms.Internal;
using ValnoVo.Data;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Management.Automation;
using System.ComponentModel;
using System.Collections;

namespace ValnoVo.Commands
{
	internal class PsObjectDataProvider : IDataProvider, IChartPointFormatter
	{
		ICollection<PSObject> items;
		int position;
		PropertyDescriptor[] properties;
		StringCollection usedFields;
		StringCollection valueFields;
		IEnumerator<PSObject> enumerator;
		bool peeked;
		List<PropertyDescriptor> descriptors;
		PowershellSource source;

		public PsObjectDataProvider(PowershellSource dataSource, ICollection<PSObject> objects)
		{
			source = dataSource;
			// ResetSource sets up the enumerator and clears cached columns, so the constructor
			// needs no separate initialisation.
			ResetSource(objects);
		}

		/// <summary>
		/// Null names are dropped, and a list with no non-null names becomes null. Value field
		/// names are lower-cased so that AddColumn can match them regardless of case. If an
		/// argument is null or empty, the matching field keeps its earlier value.
		/// </summary>
		private void SetFields(string[] usedFieldNames, string[] valueFieldNames)
		{
			if (usedFieldNames != null && usedFieldNames.Length > 0)
			{
				usedFields = new StringCollection();
				foreach (string item in usedFieldNames)
				{
					if (item != null)
					{
						usedFields.Add(item);
					}
				}
				if (usedFields.Count == 0)
				{
					usedFields = null;
				}
			}

			if (valueFieldNames != null && valueFieldNames.Length > 0)
			{
				valueFields = new StringCollection();
				foreach (string item in valueFieldNames)
				{
					if (item != null)
					{
						valueFields.Add(item.ToLowerInvariant());
					}
				}
				if (valueFields.Count == 0)
				{
					valueFields = null;
				}
			}
		}

		/// <summary>
		/// Disposes any running enumerator and clears the cached columns and field lists, so the
		/// next column request rebuilds them. If objects is null, no enumerator is created.
		/// </summary>
		public void ResetSource(ICollection<PSObject> objects)
		{
			items = objects;
			position = -1;

			if (enumerator != null)
			{
				enumerator.Dispose();
				enumerator = null;
			}

			if (objects != null)
			{
				enumerator = objects.GetEnumerator();
			}

			properties = null;
			peeked = false;
			usedFields = null;
			valueFields = null;
		}

		int IDataProvider.Count
		{
			get
			{
				return items.Count;
			}
		}

		object IDataProvider.Current
		{
			get
			{
				return enumerator.Current;
			}
		}

		event DataChangedEventHandler IDataProvider.DataChanged
		{
			// Handlers are accepted and discarded, so no change event is ever raised.
			add { }
			remove { }
		}

		DataProviderFlags IDataProvider.Flags
		{
			get
			{
				return DataProviderFlags.IsIndexed; ;
			}
		}

		/// <summary>
		/// Columns are built once and cached until ResetSource. At position -1 this moves to the
		/// first item and sets peeked. An empty collection yields zero columns.
		/// </summary>
		private void EnsureProperties()
		{
			if (properties != null)
			{
				return;
			}

			if (position == -1)
			{
				if (!enumerator.MoveNext())
				{
					properties = new PropertyDescriptor[0];
					return;
				}
				position++;
				peeked = true;
			}

			descriptors = new List<PropertyDescriptor>();
			PSObject current = enumerator.Current;

			// An int base object (TypeCode.Int32) or a string gives one numeric Value column.
			// DateTime and other object types go through the property filter.
			TypeCode typeCode = Type.GetTypeCode((current.BaseObject).GetType());
			if (typeCode != TypeCode.Object && typeCode != TypeCode.DateTime)
			{
				descriptors.Add(new ValueDescriptor());
				properties = descriptors.ToArray();
				return;
			}

			IDataSourceHost host = ((IDataSource)source).Host;
			if (host != null)
			{
				SetFields(host.UsedFields, host.ValueFields);
			}
			else
			{
				usedFields = null;
			}

			NamedValueList expressions = source.Expressions;
			PropertyFilter filter = new PropertyFilter(expressions, usedFields, valueFields, new CommandFilter(AddColumn));
			// The filter inspects the current object, and then ProcessProperties calls AddColumn
			// for each column. Because of this, descriptors must be created beforehand.
			filter.IsPropertySelected(current);
			filter.ProcessProperties();
			properties = descriptors.ToArray();
		}

		/// <summary>
		/// A definition without a PSPropertyInfo becomes a script-expression column. A listed value
		/// field whose type is neither integral nor DateTime is read as double. For example, a
		/// decimal "Size" converts to double, while an int does not.
		/// </summary>
		private bool AddColumn(object sender, ColumnDefinition definition)
		{
			PSPropertyInfo property = definition.Property;
			if (property == null)
			{
				PsPropertyDescriptor expressionColumn = new PsPropertyDescriptor(definition.Name, definition.Expression, definition.ValueType);
				descriptors.Add(expressionColumn);
				return true;
			}

			PsPropertyDescriptor column = new PsPropertyDescriptor(this, property, definition.ValueType);
			if (valueFields != null && valueFields.Contains(property.Name.ToLowerInvariant()))
			{
				Type valueType = definition.ValueType;
				if (!AppHelpers.IsIntegralType(valueType) && valueType != typeof(DateTime))
				{
					column.SetConvertToDouble(true);
				}
			}
			descriptors.Add(column);
			return true;
		}

		public PropertyDescriptorCollection GetItemProperties()
		{
			EnsureProperties();
			return new PropertyDescriptorCollection(properties);
		}

		bool IDataProvider.MoveNext()
		{
			// Consumes the item already read by EnsureProperties without advancing, because
			// position was already moved to 0 there.
			if (peeked)
			{
				peeked = false;
				return true;
			}
			position++;
			return enumerator.MoveNext();
		}

		int IDataProvider.Position
		{
			get
			{
				return position;
			}
			set
			{
				// Rewinding from the peeked first item is ignored, so position stays 0. Any other
				// rewind replaces the enumerator. Values other than -1 only store the number.
				if (value == -1 && position != -1)
				{
					if (position == 0 && peeked)
					{
						return;
					}
					if (enumerator != null)
					{
						enumerator.Dispose();
						enumerator = null;
					}
					enumerator = items.GetEnumerator();
				}
				position = value;
			}
		}

		/// <summary>
		/// Names are compared case-insensitively, and the first match wins.
		/// </summary>
		internal PropertyDescriptor FindProperty(string name)
		{
			EnsureProperties();
			PropertyDescriptor[] r = properties;
			for (int i = 0; i < r.Length; i++)
			{
				PropertyDescriptor p = r[i];
				if (String.Compare(p.Name, name, true) == 0)
				{
					return p;
				}
			}
			return null;
		}

		void IChartPointFormatter.Format(PointAttributes attributes, List<ItemChangedHandler> handlers)
		{
			source.AddPointCalculators(attributes, handlers);
		}
	}
}
