namespace DravoTec.WinForms.Statistical
{
	using System.ComponentModel;

	/// <summary>
	/// A test study: its value is the probability the test gives (Calculator.PerformTest for the
	/// univariate tests, per series; CalculatorMulti.PerformTest for the tests across series); the
	/// test is significant when that reaches Statistics.Confidence.
	/// </summary>
	[TypeConverter(typeof(InstanceDescriptorConverter))]
	public class StudyTest : Study
	{
		/// <summary>Internal use only.</summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public StudyTest()
		{
		}

		/// <summary>Internal use only.</summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public StudyTest(int id) : base(id)
		{
		}

		/// <summary>Creates a test study (StudyType.Test or StudyType.TestMulti).</summary>
		public StudyTest(StudyType studyType, int id) : base(studyType, id)
		{
		}

		protected override double GetValue(int series)
		{
			if (!double.IsNaN(Value))
				return Value;
			if (Statistics == null || Calculators == null || Calculators.Count == 0)
				return double.NaN;

			switch ((StudyType)(ID / IdOffset))
			{
				case StudyType.Test:
					if (series == -1)
					{
						if (Calculators.Count > 1)
							return double.NaN;
						series = 0;
					}
					return Calculators[series].PerformTest((Test)(ID % IdOffset));
				case StudyType.TestMulti:
					return Calculators.PerformTest((TestMulti)(ID % IdOffset));
			}
			return double.NaN;
		}
	}
}
