using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.ComponentModel.Design.Serialization;
using System.Data;
using System.Windows.Forms;
using System.Collections.Generic;
using System.Management.Automation;

using ValnoVo.Data;

namespace ValnoVo
{
	/// <summary>
	/// Helper class for associating properties with DataSeries or Points.
	/// </summary>
	class DataFieldBinder
	{
		public DataFieldBinder(ChartPointArgs pointArgs, ChartInfo chartInfo)
		{
			info = chartInfo;
			string[] valueFields = chartInfo.m_valueFields;
			string labelField = chartInfo.m_labelField;

			// Explicit value fields take precedence; the field map is consulted only when none
			// were given, and a label is taken from it only when none was given either.
			if (valueFields == null || valueFields.Length == 0)
			{
				// auto-discover fields
				DravoTec.WinForms.FieldMapCollection fields = chartInfo.m_chart.DataSourceSettings.Fields;
				// An empty map is filled from the schema first, so the discovery below sees the
				// schema's fields.
				if (fields.Count == 0)
				{
					// load from schema
					fields.FillFromSchema();
				}
				if (fields.Count > 0)
				{
					int cnt = 0;
					foreach (DravoTec.WinForms.FieldMap fmap in fields)
					{
						if (fmap.Usage == DravoTec.WinForms.FieldUsage.Value)
						{
							cnt++;
						}
						else if (labelField == null)
						{
							// The first Label field wins, since labelField is no longer null after it
							// is set.
							if (fmap.Usage == DravoTec.WinForms.FieldUsage.Label)
							{
								labelField = fmap.Name;
							}
						}
					}
					// Counted in a first pass so the array holds exactly the Value fields, in
					// field-map order, which also fixes their series order.
					valueFields = new string[cnt];
					int j=0;
					foreach (DravoTec.WinForms.FieldMap fmap in fields)
					{
						// make sure it's value
						if (fmap.Usage == DravoTec.WinForms.FieldUsage.Value)
						{
							valueFields[j++] = fmap.Name;
						}
					}
				}
			}

			// initialize value and label properties
			valueProps = pointArgs.ResolveDescriptors(valueFields ?? new string[0]);
			labelProp = pointArgs.FindDescriptor(labelField);
		}

		public void FillDataValues(object data, ChartPointArgs gHelper)
		{
			object oCurr = gHelper.Value;
			DravoTec.WinForms.DataValues points = gHelper.Chart.Data;
			bool found = false;
			double dVal;
			int vfi = 0;
			// The series index equals the field's position in valueProps, so a field that did not
			// resolve leaves its series untouched for this point.
			while (vfi < valueProps.Length)
			{
				// process all user-specified values
				if (valueProps[vfi] != null)
				{
					dVal = Convert.ToDouble(valueProps[vfi].GetValue(oCurr));
					points[vfi, gHelper.Index] = dVal;
					found = true;
				}
				vfi++;
			}
			// Only when no value property resolved is the whole record treated as a single number
			// for series 0, after passing it through the data source binding when one exists.
			if (!found)
			{
				try
				{
					object oVal = oCurr;
					ValnoVo.Data.IDataSourceBinding binding = info.DataSource as ValnoVo.Data.IDataSourceBinding;
					if (binding != null) oVal = binding.GetValue(oVal);
					dVal = Convert.ToDouble(oVal);
					points[0, gHelper.Index] = dVal;
				}
				catch {}
			}
			string sLabel;
			if (labelProp != null)
			{
				// labelProp comes from FindDescriptor and may be null; a null property value on
				// this record gives an empty label.
				sLabel = Convert.ToString(labelProp.GetValue(oCurr));
			}
			else
			{
				// With no label field, each point is labelled with the time its data arrived.
				sLabel = this.info.FormatTimeUsingRefresh(gHelper.Timestamp);
			}
			points.Labels[gHelper.Index] = sLabel;
		}
		private System.ComponentModel.PropertyDescriptor[] valueProps = null;
		private System.ComponentModel.PropertyDescriptor labelProp = null;
		private ChartInfo info;
	}
	
	/// <summary>
	/// Event arguments used to process data items in our control.
	/// </summary>
	class ChartPointArgs : System.EventArgs
	{
		public ChartPointArgs(DravoTec.WinForms.Chart chart, DravoTec.WinForms.Internal.IDataProvider dataProv)
		{
			this.chart = chart;
			if (chart != null)
			{
				points = chart.Points;
			}
			index = 0;
			dataProvider = dataProv;
		} // ctor

		/// <summary>
		/// The chart currently bound.
		/// </summary>
		public DravoTec.WinForms.Chart Chart 
		{ 
			get { return chart; } 
		} 

		/// <summary>
		/// The DravoTec collection of points.
		/// </summary>
		public DravoTec.WinForms.PointAttributesCollection Points 
		{ 
			get { return points; } 
		}

		/// <summary>
		/// The current data object being bound.
		/// </summary>
		public object Value 
		{ 
			get { return value; } 
			set { this.value = value; } 
		}

		/// <summary>
		/// Index relative to the DravoTec points collection.
		/// </summary>
		public int Index 
		{ 
			get { return index; } 
			set { index = value; } 
		}

		/// <summary>
		/// The time that applies to the data.
		/// </summary>
		public DateTime Timestamp 
		{ 
			get { return timestamp; } 
			set { timestamp = value; } 
		}

		public int Level 
		{ 
			get { return level; } 
			set { level = value; } 
		}

		/// <summary>
		/// Zero-based indices of data to be included.
		/// </summary>
		public System.Collections.Generic.List<int> SelectedIndices 
		{ 
			get { return this.selectedIndices; } 
			set { this.selectedIndices = value; } 
		}

		/// <summary>
		/// Retrieves the value fields properties based on names supplied.
		/// </summary>
		public System.ComponentModel.PropertyDescriptor[] ResolveDescriptors(string[] fields)
		{
			// The result is parallel to fields: a name with no matching property leaves a null
			// slot rather than shrinking the array.
			System.ComponentModel.PropertyDescriptor[] pd = new System.ComponentModel.PropertyDescriptor[fields.Length];
			System.ComponentModel.PropertyDescriptorCollection props = dataProvider.GetItemProperties();
			for (int i=0; i<fields.Length; i++)
			{
				string field = fields[i];
				foreach (System.ComponentModel.PropertyDescriptor prop in props)
				{
					// Names match case-insensitively, and the first matching property is used.
					if (string.Compare(prop.Name, field, true) == 0)
					{
						pd[i] = prop;
						break;
					}
				}
			}
			return pd;
		}

		/// <summary>
		/// Retrieves a specific property based on name supplied.
		/// </summary>
		public System.ComponentModel.PropertyDescriptor FindDescriptor(string name)
		{
			// A null name means no label field, and returns null without consulting the data
			// provider.
			if (name == null) return null;
			System.ComponentModel.PropertyDescriptor pd = null, ret = null;
			foreach (System.ComponentModel.PropertyDescriptor d in dataProvider.GetItemProperties())
			{
				if (string.Compare(d.Name, name, true) == 0)
				{
					pd = d;
					ret = pd;
					break;
				}
			}
			return ret;
		}
		private DravoTec.WinForms.Chart chart = null;
		private DravoTec.WinForms.PointAttributesCollection points = null;
		private object value = null;
		private int index = 0;
		private DravoTec.WinForms.Internal.IDataProvider dataProvider = null;
		private System.DateTime timestamp;
		private int level;
		private System.Collections.Generic.List<int> selectedIndices = null;
	}

	/// <summary>
	/// Implements a wrapper around DravoTec IPersistBase.
	/// </summary>
	class PersistBaseWrapper : ValnoVo.Data.IPersistWrapper
	{
		public PersistBaseWrapper(DravoTec.WinForms.Internal.IPersistBase obj, bool bSave)
		{
			persist = obj;
			this.saving = bSave;
			// Wrappers start in SaveOnEvent mode; callers may change it through Flags.
			this.flags = PersWrapperFlags.SaveOnEvent;
		}

		#region IPersistWrapper Members

		void IPersistWrapper.Serialize(string param, ref int val, int def)
		{
			persist.Serialize(param, ref val, def);
		}

		void IPersistWrapper.Serialize(string param, ref bool val, bool def)
		{
			persist.Serialize(param, ref val, def);
		}

		object IPersistWrapper.Serialize(string param, Enum val, Enum def)
		{
			return persist.Serialize(param, val, def);
		}

		public void Serialize(string param, ref string val)
		{
			persist.Serialize(param, ref val);
		}

		PersWrapperFlags IPersistWrapper.Flags
		{
			get { return this.flags; }
			set { this.flags = value; }
		}

		ISecureText IPersistWrapper.SecureText
		{
			get { return secureText; }
			set { secureText = value; }
		}

		void IPersistWrapper.SerializeSecure(string param, ref string val)
		{
			// The saving flag from construction picks the direction, so one wrapper can only save
			// or only load secrets. SecureText must be set before this call.
			if (this.saving) // save
			{
				// Only the encrypted form is written; val itself is left as plain text for the
				// caller.
				string pwStore = secureText.Encrypt(val);
				this.Serialize(param, ref pwStore);
			}
			else // load
			{
				// On load, the stored encrypted string is read into val and then replaced by its
				// decrypted form.
				this.Serialize(param, ref val);
				val = secureText.Decrypt(val);
			}
		}

		#endregion
		private DravoTec.WinForms.Internal.IPersistBase persist = null;
		private ValnoVo.Data.ISecureText secureText = null;
		private bool saving;
		private ValnoVo.Data.PersWrapperFlags flags;
	}
}
