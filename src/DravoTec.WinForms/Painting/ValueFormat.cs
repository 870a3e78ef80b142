using System;
using System.ComponentModel;
using System.Globalization;
using DravoTec.WinForms.Internal;

namespace DravoTec.WinForms
{
	/// <summary>
	/// How the values of an axis (its labels, data tips and the data grid) are turned into text and
	/// read back: a predefined format, the number of decimals and an optional custom .NET format
	/// string. Date formats read the value as an OLE automation date. The culture is the chart's.
	/// </summary>
	[TypeConverter(typeof(ExpandableObjectConverter))]
	public sealed class ValueFormat : IRequiresAmbient, IPersistable
	{
		#region Fields and Construction

		IAmbient m_ambient;
		AxisFormat m_format;
		int m_decimals;
		string m_customFormat;
		RepaintFlags m_affectedMargins;

		internal ValueFormat(IAmbient ambient)
		{
			m_ambient = ambient;
			m_format = AxisFormat.None;
		}

		/// <summary>
		/// A detached copy (no ambient), edited by the property pages before it is applied.
		/// </summary>
		internal ValueFormat Clone()
		{
			ValueFormat copy = (ValueFormat)MemberwiseClone();
			copy.m_ambient = null;
			return copy;
		}

		#endregion

		#region Serialization

		void IRequiresAmbient.SetAmbient(IAmbient ambient)
		{
			m_ambient = ambient;
		}

		void IPersistable.Serialize(bool loading, IPersistBase pb)
		{
			var cont = (FileContents)pb.FileContents;
			if ((cont & FileContents.General) != 0)
			{
				m_format = (AxisFormat)pb.Serialize("Format", m_format, AxisFormat.None);
				pb.Serialize("Decimals", ref m_decimals, 0);
				pb.Serialize("CustomFormat", ref m_customFormat);
			}
		}

		#endregion

		#region Private

		void Repaint()
		{
			// A format change can change the size of the labels, so the margins of the axis that
			// owns the format are laid out again.
			if (m_ambient != null)
				m_ambient.Repaint(RepaintFlags.AxisLabelStrings | m_affectedMargins);
		}

		string NumberPattern
		{
			get
			{
				int decimals = Math.Max(0, m_decimals);
				switch (m_format)
				{
					case AxisFormat.Number:
						return "N" + decimals.ToString(CultureInfo.InvariantCulture);
					case AxisFormat.Currency:
						return "C" + decimals.ToString(CultureInfo.InvariantCulture);
					case AxisFormat.Scientific:
						return "E" + decimals.ToString(CultureInfo.InvariantCulture);
					case AxisFormat.Percentage:
						return "P" + decimals.ToString(CultureInfo.InvariantCulture);
					default:
						return decimals > 0 ? "F" + decimals.ToString(CultureInfo.InvariantCulture) : "G";
				}
			}
		}

		string DatePattern
		{
			get
			{
				switch (m_format)
				{
					case AxisFormat.LongDate:
						return "D";
					case AxisFormat.Time:
						return "T";
					case AxisFormat.DateTime:
						return "g";
					default:
						return "d";
				}
			}
		}

		#endregion

		#region Public

		public override string ToString()
		{
			return m_format.ToString();
		}

		/// <summary>
		/// The predefined format.
		/// </summary>
		[DefaultValue(AxisFormat.None), NotifyParentProperty(true), RefreshProperties(RefreshProperties.All)]
		public AxisFormat Format
		{
			get { return m_format; }
			set
			{
				m_format = value;
				Repaint();
			}
		}

		/// <summary>
		/// Number of decimals shown by the numeric formats.
		/// </summary>
		[DefaultValue(0), NotifyParentProperty(true)]
		public int Decimals
		{
			get { return m_decimals; }
			set
			{
				m_decimals = value;
				Repaint();
			}
		}

		/// <summary>
		/// A .NET format string used instead of the predefined format. Date axes also read it as
		/// semicolon-separated label patterns.
		/// </summary>
		[DefaultValue(null), NotifyParentProperty(true)]
		public string CustomFormat
		{
			get { return m_customFormat; }
			set
			{
				m_customFormat = value;
				Repaint();
			}
		}

		/// <summary>
		/// The culture the values are formatted and parsed with: the chart's.
		/// </summary>
		[Browsable(false)]
		public CultureInfo Culture
		{
			get
			{
				CultureInfo culture = m_ambient != null ? m_ambient.Culture : null;
				return culture ?? CultureInfo.CurrentCulture;
			}
		}

		/// <summary>
		/// Margins laid out again when the format changes (set by the owning axis).
		/// </summary>
		internal RepaintFlags AffectedMargins
		{
			get { return m_affectedMargins; }
			set { m_affectedMargins = value; }
		}

		[Browsable(false)]
		public bool IsDateTime
		{
			get { return m_format >= AxisFormat.Date; }
		}

		[Browsable(false)]
		public bool IsDate
		{
			get { return m_format == AxisFormat.Date || m_format == AxisFormat.LongDate || m_format == AxisFormat.DateTime; }
		}

		[Browsable(false)]
		public bool IsTime
		{
			get { return m_format == AxisFormat.Time || m_format == AxisFormat.DateTime; }
		}

		[Browsable(false)]
		public bool IsPercentage
		{
			get { return m_format == AxisFormat.Percentage; }
		}

		/// <summary>
		/// The text of a value.
		/// </summary>
		public string FormatNumber(double value)
		{
			CultureInfo culture = Culture;
			if (IsDateTime)
			{
				if (double.IsNaN(value) || double.IsInfinity(value) || value < -657434.0 || value > 2958465.0)
					return string.Empty;
				return FormatDateTime(ChartUtils.ToDateTime(value), culture);
			}
			if (!string.IsNullOrEmpty(m_customFormat))
				return value.ToString(m_customFormat, culture);
			return value.ToString(NumberPattern, culture);
		}

		/// <summary>
		/// The text of a date with the date/time format (or the custom format).
		/// </summary>
		public string FormatDateTime(DateTime value, CultureInfo culture)
		{
			string pattern = !string.IsNullOrEmpty(m_customFormat) && m_customFormat.IndexOf(';') < 0 ? m_customFormat : DatePattern;
			return value.ToString(pattern, culture ?? Culture);
		}

		/// <summary>
		/// The text of a value for editing: dates as dates, numbers at full precision without
		/// grouping, so that Parse reads back the same value.
		/// </summary>
		public string FormatForEdit(double value)
		{
			CultureInfo culture = Culture;
			if (IsDateTime)
				return FormatDateTime(ChartUtils.ToDateTime(value), culture);
			if (m_format == AxisFormat.Percentage)
				return (value * 100.0).ToString("R", culture) + culture.NumberFormat.PercentSymbol;
			return value.ToString("R", culture);
		}

		/// <summary>
		/// Reads a value typed in this format; throws FormatException when the text is not one.
		/// </summary>
		public double Parse(string text)
		{
			CultureInfo culture = Culture;
			if (text == null)
				throw new FormatException();
			text = text.Trim();
			if (IsDateTime)
				return ChartUtils.FromDateTime(DateTime.Parse(text, culture));
			bool percent = false;
			string percentSymbol = culture.NumberFormat.PercentSymbol;
			if (text.EndsWith(percentSymbol, StringComparison.Ordinal))
			{
				percent = true;
				text = text.Substring(0, text.Length - percentSymbol.Length).Trim();
			}
			double value = double.Parse(text, NumberStyles.Any, culture);
			return percent ? value / 100.0 : value;
		}

		#endregion
	}
}
