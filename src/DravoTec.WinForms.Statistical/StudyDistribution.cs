using System.Drawing.Drawing2D;
using System.ComponentModel;
using DravoTec.WinForms.Internal;

namespace DravoTec.WinForms.Statistical
{
	/// <summary>
	/// Represents the features of the chart distribution study.
	/// </summary>
	[TypeConverter(typeof(InstanceDescriptorConverter))]
	public sealed class StudyDistribution : StudyFormula, IStudy
	{
		double				xFrom;
		double				xTo;
		double[]			customParams;
		DistributionFormula	distribution;

		/// <summary>
		/// Constructs a StudyDistribution class instance. This constructor is available for designer use only.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public StudyDistribution()
		{
			Init();
		}

		/// <summary>
		/// Constructs a StudyDistribution class instance. This constructor is available for designer use only.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public StudyDistribution(int id) : base( id )
		{
			Init();
		}

		/// <summary>
		/// Constructs a StudyDistribution class instance. 
		/// </summary>
		public StudyDistribution(DistributionFormula distribution) : base( StudyType.Distribution, (int)distribution )
		{
			Init();
		}

		private void Init()
		{
			// The distribution kind comes from the last two decimal digits of ID.
			distribution = (DistributionFormula)(ID % IdOffset);
			// The range is set after the distribution is known, because the default range depends
			// on the kind.
			GetRange(
				out xFrom,
				out xTo
			);
			// Setting the formula through its property marks the curve for recalculation.
			Formula = new FormulaDelegate(EvaluateDistribution);
			Rescale = true;
			FillArea = true;
		}

		/// <summary>
		/// Called on loading or saving of the study instance, you can override this method to serialize extra disk data.
		/// You supply an instance of the PersistBase class to this method, using its Serialize method.
		/// </summary>
		protected override void Serialize(bool bSaving, IPersistBase pers)
		{
			base.Serialize( bSaving, pers );

			// NaN is the fallback used when From or To is absent from the stored data.
			pers.Serialize( "From", ref xFrom, double.NaN );
			pers.Serialize( "To", ref xTo, double.NaN );
			customParams = (double[])pers.Serialize( "CustomParams", customParams, null, ObjFlags.Default );
		}

		/// <summary>
		/// This method is called to evaluate each function for each point.
		/// </summary>
		public double EvaluateDistribution(double x)
		{
			// Maps the visible horizontal range linearly onto From..To, so the distribution always
			// spans the whole view. For example, with a view of 0..100 and a range of -4..4, the
			// value 25 maps to -2.
			x = (x - XMin) / (XMax - XMin) * (xTo - xFrom) + xFrom;
			int len = (customParams != null)? customParams.Length : 0;
			// The first parameter is the degrees of freedom, the second one the second degrees of freedom used by the F distribution.
			int doF = (len >= 1)? (int)customParams[0] : 10,	doF2 = (len >= 2)? (int)customParams[1] : 10;
			switch( distribution )
			{
				case DistributionFormula.Normal: return Distributions.Normal(x);
				case DistributionFormula.T: return Distributions.T(x, doF);
				case DistributionFormula.F: return Distributions.F(x, doF, doF2);
				case DistributionFormula.ChiSquare: return Distributions.ChiSquare(x, doF);
				case DistributionFormula.CumulativeNormal: return Distributions.CumulativeNormal(x);
				case DistributionFormula.CumulativeT: return Distributions.CumulativeT(x, doF);
				case DistributionFormula.CumulativeF: return Distributions.CumulativeF(x, doF, doF2);
				case DistributionFormula.CumulativeChiSquare: return Distributions.CumulativeChiSquare(x, doF);
				case DistributionFormula.InverseCumulativeNormal: return Distributions.InverseCumulativeNormal(x);
				case DistributionFormula.InverseCumulativeT: return Distributions.InverseCumulativeT(x, doF);
				case DistributionFormula.InverseCumulativeF: return Distributions.InverseCumulativeF(x, doF, doF2);
				case DistributionFormula.InverseCumulativeChiSquare: return Distributions.InverseCumulativeChiSquare(x, doF);
			}
			// An unknown distribution kind plots the mapped x itself as a straight line.
			return x;
		}

		/// <summary>
		/// This method returns values of the recommended distribution study instance.
		/// </summary>
		public void GetRange(out double from, out double to)
		{
			switch( distribution )
			{
				case DistributionFormula.Normal:
				case DistributionFormula.CumulativeNormal: from = -4.0; to = 4.0; break;
				case DistributionFormula.T:
				case DistributionFormula.CumulativeT: from = -6.0; to = 6.0; break;
				case DistributionFormula.F:
				case DistributionFormula.CumulativeF: from = 0; to = 5.0; break;
				case DistributionFormula.ChiSquare:
				case DistributionFormula.CumulativeChiSquare: from = 0; to = 10.0; break;
				// Inverse cumulative forms take probabilities, so their range stays inside (0, 1),
				// clear of the extremes.
				case DistributionFormula.InverseCumulativeNormal:
				case DistributionFormula.InverseCumulativeT:
				case DistributionFormula.InverseCumulativeF:
				case DistributionFormula.InverseCumulativeChiSquare: from = 0.025; to = 0.975; break;
				default: from = 0; to = 1.0; break;
			}
		}

		/// <summary>
		/// Specifies the start of the value range used to calculate the curve.
		/// </summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public double From
		{
			get { return xFrom; }
			// Changing the range changes every sample, so the curve is recalculated.
			set { xFrom = value; SetDirty(); }
		}

		/// <summary>
		/// Specifies the end of the value range used to calculate the curve.
		/// </summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public double To
		{
			get { return xTo; }
			set { xTo = value; SetDirty(); }
		}

		/// <summary>
		/// Specifies custom user parameters for any custom formula.
		/// </summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public double[] CustomParams
		{
			get
			{
				return customParams;
			}
			set
			{
				customParams = value;
				// The parameters feed the degrees of freedom, so the curve is recalculated.
				SetDirty();
			}
		}
	}
}
