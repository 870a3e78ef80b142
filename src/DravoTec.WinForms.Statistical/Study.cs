using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Design;
using System.Drawing.Drawing2D;
using System.Globalization;
using System.Resources;

using DravoTec.WinForms;

using DravoTec.WinForms.Internal;


namespace DravoTec.WinForms.Statistical
{
	/// <summary>
	/// Represents a generic study.
	/// </summary>
	[TypeConverter(typeof(InstanceDescriptorConverter))]  
	public partial class Study : IStudy, IPersistable
	{
		/// <summary>
		/// An ID stores the study type and its member as type * 100 + member. For example, type 1
		/// with member 7 gives 107, so members must stay below 100.
		/// </summary>
		internal const int IdOffset = 100;
		private Statistics	_stat;
		private	int			_type;
		private	string		_text;
		private	bool		_indent;
		private bool		_bold;
		private int			_digits;
		private CalculatorMulti _calculators;
		private int			_series;
		private double		_value;

		/// <summary>
		/// <see cref="Study"/> class constructor; used by XML serialization.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public Study() 
		{
			_indent = true;
			_digits = 4;
			_series = 0;
			_value = Double.NaN;
			// An ID of 500 decodes to study type 5 with member 0.
			_type = 500;
		}

		/// <summary>
		/// <see cref="Study"/> class constructor.
		/// </summary>
		/// <param name="id">ID of the study.</param>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public Study(int id) : this()
		{
			_type = id;
		}

		/// <summary>
		/// <see cref="Study"/> class constructor.
		/// </summary>
		/// <param name="studyType">Study type.</param>
		/// <param name="id">ID of the study.</param>
		public Study(StudyType studyType, int id) :
			this()
		{
			_type = (int)studyType * IdOffset + id;
		}

		internal bool IsUnivariate
		{
			get
			{
				// Univariate types are the enum values up to and including Test, so this depends
				// on the order of StudyType.
				StudyType t = (StudyType)(_type / IdOffset);
				return t <= StudyType.Test;
			}
		}

		#region IPersist Members
		void IPersistable.Serialize(bool bSaving, IPersistBase pers)
		{
			this.Serialize(bSaving, pers);
		}
		#endregion

		/// <summary>
		/// Persistence code
		/// </summary>
		/// <param name="bSaving"></param>
		/// <param name="pers"></param>
		protected virtual void Serialize(bool bSaving, IPersistBase pers)
		{
			// v5
			pers.Serialize("Text", ref _text);
			// The default here is -1, while the constructor uses 500, so a study whose ID is -1 is
			// not written and is loaded as 500.
			pers.Serialize("Id", ref _type, -1);
			pers.Serialize("Indented", ref _indent, true);
			pers.Serialize("Bold", ref _bold, false);
			pers.Serialize("Decimals", ref _digits, 4);

			// v6 beta
			if (pers.FileVersion >= 2)
				pers.Serialize("Value", ref _value, Double.NaN);
		}

		/// <summary>
		/// Create a univariate Study.
		/// </summary>
		public static Study CreateStudy(Analysis analysis)
		{
			switch (analysis)
			{
				case Analysis.Median:
				case Analysis.Mean:
				case Analysis.Mode:
				case Analysis.Usl:
				case Analysis.Lsl:
					// The location figures and the specification limits become constant studies;
					// the spread and capability figures stay plain legend entries.
					return new StudyConstant(StudyType.Analysis, (int)analysis);

				case Analysis.Variance:
				case Analysis.StandardDeviation:
				case Analysis.CoefficientOfVariation:
				case Analysis.StandardError:
				case Analysis.Ppk:
				case Analysis.Pp:
				case Analysis.Cpk:
				case Analysis.Cp:
				case Analysis.Weco:
					return new Study(StudyType.Analysis, (int)analysis);

				case Analysis.RegressionLine:
					return new StudyLinearRegression();
				case Analysis.ZScores:
					return new StudyZScores();
				case Analysis.ErrorBars:
					return new StudyErrorBars();
				case Analysis.Lowess:
					return new StudyLowess();
				case Analysis.Sigma3:
				case Analysis.Sigma2:
				case Analysis.Sigma1:
					return new StudyStripe(StudyType.Analysis, (int)analysis, StripeType.Middle);
				case Analysis.LowerQuartile:
					return new StudyStripe(StudyType.Analysis, (int)analysis, StripeType.Under);
				case Analysis.UpperQuartile:
					return new StudyStripe(StudyType.Analysis, (int)analysis, StripeType.Over);
				case Analysis.PolynomialRegression:
					return new StudyPolynomialRegression();

				// Any other analysis falls back to a plain study.
				default:
					return new Study(StudyType.Analysis, (int)analysis);
			}
		}

		/// <summary>
		/// Create a multivariate Study.
		/// </summary>
		public static Study CreateStudy(AnalysisMulti analysis)
		{
			switch (analysis)
			{
				case AnalysisMulti.OverallMean:
					return new StudyConstant(StudyType.AnalysisMulti, (int)analysis);

				default:
					return new Study(StudyType.AnalysisMulti, (int)analysis);
			}
		}
		
		/// <summary>
		/// Create a univariate Test Study.
		/// </summary>
		public static StudyTest CreateStudy(Test test)
		{
			return new StudyTest(StudyType.Test, (int)test);
		}

		/// <summary>
		/// Create a multivariate Test Study.
		/// </summary>
		public static StudyTest CreateStudy(TestMulti test)
		{
			return new StudyTest(StudyType.TestMulti, (int)test);
		}

		/// <summary>
		/// Create a theoretical distribution Study.
		/// </summary>
		public static StudyFormula CreateStudy(DistributionFormula distribution)
		{
			return new StudyDistribution(distribution);
		}

		/// <summary>
		/// Repaints the display.
		/// </summary>
		protected void Repaint()
		{
			if (_stat == null)
				return;

			if (_stat.ShouldSerializLegendBox())
				_stat.LegendBox.FullRepaint();

			if (_stat.Ambient != null)
				_stat.Ambient.Repaint();
		}

		/// <summary>
		/// computes value for this study
		/// </summary>
		/// <param name="series"></param>
		/// <returns></returns>
		/// <remarks>Override this in inherited classes to compute</remarks>
		protected virtual double GetValue(int series)
		{
			// A value that is not NaN overrides the calculation.
			if (!double.IsNaN(_value))
				return _value;

			if (_stat == null)
				return double.NaN;

			if (Calculators == null || Calculators.Count == 0)
				return double.NaN;

			switch (_type / IdOffset)
			{
				case (int) StudyType.Analysis:
					// Series -1 means there is no specific series; this is only valid when there
					// is a single calculator, otherwise the value is NaN.
					if (series == -1)
					{
						if (Calculators.Count > 1)
							return double.NaN;
						series = 0;
					}

					// The remainder of the ID is the member of the Analysis enum.
					return Calculators[series].Get((Analysis) (_type%IdOffset));

				case (int) StudyType.AnalysisMulti:
					return Calculators.Get((AnalysisMulti) (_type%IdOffset));

				default:
					return double.NaN;
			}
		}

		/// <summary>
		/// Invoked when the study is assigned to a statistics object
		/// </summary>
		/// <param name="stat"></param>
		internal virtual void Attach(Statistics stat)
		{
			// The statistics object is stored even when it is null or has no chart, so Repaint and
			// Text still work after a detach.
			_stat = stat;
			if (stat == null || stat.Chart == null)
				return;

			stat.AttachDataSource();
			UpdateChart();
		}

		internal virtual void UpdateDisplay()
		{
			Repaint();
		}

		/// <summary>
		/// Invoked when one of the Calculator Series changes
		/// </summary>
		internal virtual void UpdateChart()
		{
			if (_stat == null)
				return;

			// Univariate and test studies get one entry per calculator series; all other types
			// report a single series.
			switch (_type / IdOffset)
			{
				case (int) StudyType.Analysis:
				case (int) StudyType.Test:
					_calculators = _stat.Calculators;
					_series = _calculators.Count;
					break;

				default:
					_calculators = _stat.Calculators;
					_series = 1;
					break;
			}

			UpdateValue();
		}

		/// <summary>
		/// Invoked when the value of the study changes.
		/// </summary>
		protected virtual void UpdateValue()
		{
			Repaint();
		}

		/// <summary>
		/// Formats the number passed
		/// </summary>
		/// <param name="d">Number to format</param>
		/// <returns>Formatted number</returns>
		protected string FormatNumber(double d)
		{
			StudyType t;

			if (Double.IsNaN(d))
			{
				t = (StudyType) (_type / IdOffset);
				// Multivariate studies give no text for NaN; univariate studies give blanks as
				// wide as the decimal count to keep the column aligned.
				if (t >= StudyType.AnalysisMulti) // Univariate only
					return null;

				return new string(' ', _digits);
			}
			else
				return d.ToString("N" + _digits, _stat == null ? CultureInfo.CurrentCulture : _stat.Culture);
		}

		/// <summary>
		/// Gets the stat of this instance.
		/// </summary>
		protected Statistics Statistics
		{
			get { return _stat; }
		}

		/// <summary>
		/// Gets the calculator of this instance.
		/// </summary>
		protected CalculatorMulti Calculators
		{
			get { return _calculators; }
		}

		/// <summary>
		/// Gets the number of series.
		/// </summary>
		protected int SeriesCount
		{
			get { return _series; }
		}

		/// <summary>
		/// Gets a value that determines whether this instance appears in the legend.
		/// </summary>
		bool IStudy.Interactive
		{
			get
			{
				return false;
			}
		}

		bool IStudy.Visible
		{
			get
			{
				return false;
			}
			set
			{
				// No code
			}
		}

		Color IStudy.Color
		{
			get
			{
				return Color.Empty;
			}
		}

		string IStudy.GetValue(int series)
		{
			return FormatNumber(GetValue(series));
		}

		bool IStudy.PaintBefore(
			IGraphicsEx g, Rectangle rectangle, bool controlSeries, int seriesFrom, int seriesTo)
		{
			return false;
		}

		bool IStudy.PaintAfter(
			IGraphicsEx g, Rectangle rectangle, bool controlSeries, int seriesFrom, int seriesTo)
		{
			return false;
		}
		/// <summary>
		/// Gets or sets the label of the current entry.
		/// </summary>
		[NotifyParentProperty(true)]
		public virtual string Text
		{
			get
			{
				if (_text == null)
				{
					if (_stat != null)
						_text = _stat.ResourceString(_type.ToString());
				}

				return _text;
			}
			set
			{
				_text = value;
				Repaint();
			}
		}

		/// <summary>
		/// Gets or sets a value indicating the label of the current entry must be indented.
		/// </summary>
		[NotifyParentProperty(true)]
		[DefaultValue(true)]
		public bool Indented
		{
			get
			{
				return _indent;
			}
			set
			{
				_indent = value;
				Repaint();
			}
		}

		/// <summary>
		/// Gets or sets a value indicating the label of the current entry must be bolded.
		/// </summary>
		[NotifyParentProperty(true)]
		[DefaultValue(false)]
		public bool Bold
		{
			get
			{
				return _bold;
			}
			set
			{
				_bold = value;
				Repaint();
			}
		}

		/// <summary>
		/// Gets or sets the number of decimal digit the value of the current entry has.
		/// </summary>
		[NotifyParentProperty(true)]
		[DefaultValue(4)]
		public int Decimals
		{
			get
			{
				return _digits;
			}
			set
			{
				_digits = value;
				Repaint();
			}
		}

		/// <summary>
		/// Gets the value of the current entry.
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		public double Value
		{
			get
			{
				return _value;
			}
			set
			{
				// Setting NaN returns the study to computed values.
				_value = value;
				UpdateValue();
			}
		}

		/// <summary>
		/// Gets the ID of the current entry.
		/// </summary>
		public int ID
		{
			get { return _type; }
		}

		/// <summary>
		/// Returns a string that represents the current object.
		/// </summary>
		public override string ToString()
		{
			return Text;
		}

		/// <summary>
		/// Determines whether the label property should be serialized.
		/// </summary>
		/// <include file='../../Include/ChartDocs.xml' path='MyDocs/MyMembers[@name="ShouldSerializeText"]/*'/>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public bool ShouldSerializeText()
		{
			// Only an explicitly set label is serialized; a label looked up in the getter is
			// cached in _text as well, so it is also written once Text has been read.
			return _text != null;
		}
	}
}
