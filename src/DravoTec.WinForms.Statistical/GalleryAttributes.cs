/*
 * Defines four statistical process control chart galleries. XChart and RChart derive from SpcChart
 * and supply per-subgroup means and ranges, while PChart and NPChart derive from ProportionChart
 * and supply per-point ratios and scaled counts. Each class sets its gallery in the constructor
 * and answers attribute queries through an explicit IGalleryType.GetAttr, which returns a resource
 * string, a directive count of 1, a tag array, a design object or null. The GetDataValue, GetMean
 * and GetSigma overrides read the Statistics calculators: CalculatorsRaw for subgroup and overall
 * measures, and Calculators[0] for the proportion mean. XChart and RChart also set BaseGallery to
 * the container's Lines gallery during Attach.
 */
using System;
using System.Windows.Forms;
using System.Drawing.Design;

using DravoTec.WinForms;
using DravoTec.WinForms.Internal;
using DravoTec.WinForms.Statistical;

namespace DravoTec.WinForms.Statistical
{
	public sealed class XChart : SpcChart, IGalleryType
	{
		/// <summary>
		/// Marker returned for a point that cannot be plotted; here it stands in for a NaN subgroup
		/// mean.
		/// </summary>
		private const double Hidden = 1e108;

		public XChart()
		{
			CurrentGallery = Galleries.Gallery.XChart;
		}

		internal override  void Attach(Statistics statistics)
		{
			// The base attach runs first, then BaseGallery is taken from the attached statistics'
			// container.
			base.Attach (statistics);

			BaseGallery = statistics.ContainerX.GetGalleryObj(Gallery.Lines);
		}

		object IGalleryType.GetAttr(int idLegacy, GalleryAttribute idAttribute, object param, PaintMarkBase mark)
		{
			switch(idAttribute)
			{
				// Axis and sorting attributes fall through to the shared null return, as does any
				// attribute not listed.
				case GalleryAttribute.DefaultSeriesPointFiller:
				case GalleryAttribute.DefaultAxisX:
				case GalleryAttribute.DefaultAxisY:
				case GalleryAttribute.DefaultAxisZ:
				case GalleryAttribute.AllowSorting:
					break;

                case GalleryAttribute.DefaultAxisXDualScaling:
                    return StatisticalResources.Get("xChart");

                case GalleryAttribute.Directives:
                    return 1;

                case GalleryAttribute.DirectiveHelp:
                    return null;

                case GalleryAttribute.Tags:
                    return new string[]{Statistics.GetUrlPath("xchart")};
			}

			return null;
		}

		protected override double GetDataValue(IData dataRaw, int i)
		{
			// Raw calculator i covers subgroup i; a NaN mean becomes Hidden instead of passing NaN
			// on.
			double v = Statistics.CalculatorsRaw[i].Get(Analysis.Mean);
			if(double.IsNaN(v)) return Hidden;
			return v;
		}

		protected override double GetMean()
		{
			return Statistics.CalculatorsRaw.Get(AnalysisMulti.OverallMean);
		}

		protected override double GetSigma()
		{
			int n = (int)Statistics.CalculatorsRaw.Get(AnalysisMulti.SampleSize);
			// Fewer than two samples gives zero sigma before any table lookup, which also keeps
			// the index from going negative.
			if(n < 2) return 0;
			// The sample size is clamped to 25, so the index runs from 0 to 23; n = 5 gives index
			// 3 and n = 40 gives index 23.
			int id = Math.Min(n, 25) - 2;

			double R = Statistics.CalculatorsRaw.Get(AnalysisMulti.AverageRange);
			double d2 = CalculatorMulti.ConstantsA [id];
			// The average range is divided by the ConstantsA entry and again by sqrt(n); with n =
			// 4 that last divisor is 2.
			return R / d2 / Math.Sqrt(n);
		}

		protected override string GetMeanLabel()
		{
			return "x";
		}

		public override string ToString()
		{
			return "X-bar (SPC)";
		}
	}

   	public sealed class RChart : SpcChart, IGalleryType
   	{
		public RChart()
		{
			CurrentGallery = Galleries.Gallery.RChart;
		}

		internal override void Attach(Statistics statistics)
		{
			base.Attach (statistics);

			BaseGallery = statistics.ContainerX.GetGalleryObj(Gallery.Lines);
		}

		object IGalleryType.GetAttr(int idLegacy, GalleryAttribute idAttribute, object param, PaintMarkBase mark)
		{
			switch (idAttribute)
			{
				case GalleryAttribute.DefaultSeriesPointFiller:
				case GalleryAttribute.AllowSorting:
				case GalleryAttribute.DefaultAxisZ:
				case GalleryAttribute.DefaultAxisX:
				case GalleryAttribute.DefaultAxisY:
					break;

				case GalleryAttribute.DefaultAxisXDualScaling:
					return StatisticalResources.Get("RChart");

				case GalleryAttribute.Directives:
                    return 1;

                case GalleryAttribute.DirectiveHelp:
                    return null;

                case GalleryAttribute.Tags:
                    return new string[]{Statistics.GetUrlPath("rchart")};
			}

			return null;
		}

		protected override double GetDataValue(IData dataRaw, int i)
		{
			return Statistics.CalculatorsRaw[i].Get(Analysis.Range);
		}

		protected override double GetMean()
		{
			// The centre line is the average range across all subgroups.
			return Statistics.CalculatorsRaw.Get(AnalysisMulti.AverageRange);
		}

		protected override double GetSigma()
		{
			int n = (int)Statistics.CalculatorsRaw.Get(AnalysisMulti.SampleSize);
			if(n < 2) return 0;
			int id = Math.Min(n, 25) - 2;

			double R = Statistics.CalculatorsRaw.Get(AnalysisMulti.AverageRange);
			double d3 = CalculatorMulti.ConstantsB[id];
			double d2 = CalculatorMulti.ConstantsA [id];
			// Uses the same n clamp and index as XChart, but scales the average range by
			// ConstantsB[id] over ConstantsA[id] with no sqrt(n) factor.
			return d3 * R / d2;
		}

		protected override string GetMeanLabel()
		{
			return "R";
		}

		public override string ToString()
		{
			return "R-bar (SPC)";
		}
   	}

	public sealed class PChart : ProportionChart, IGalleryType
	{
		private const double Hidden = 1e108;

		public PChart()
		{
			CurrentGallery = Galleries.Gallery.PChart;
		}

		object IGalleryType.GetAttr(int idLegacy, GalleryAttribute idAttribute, object param, PaintMarkBase mark)
		{
			switch(idAttribute)
			{
				// Only the proportion charts return a design object here, and each query creates a
				// new instance.
				case GalleryAttribute.DefaultSeriesPointFiller:
					return new SpcChartDesign();

				case GalleryAttribute.DefaultAxisX:
				case GalleryAttribute.AllowSorting:
					break;

                case GalleryAttribute.DefaultAxisXDualScaling:
                    return StatisticalResources.Get("pChart");

                case GalleryAttribute.Directives:
                    return 1;

                case GalleryAttribute.DirectiveHelp:
                    return null;

				case GalleryAttribute.Tags:
					return new string[]{Statistics.GetUrlPath("pchart")};
			}

			return null;
		}

		protected override void InitializeDualData(IDualData dualData, Chart chart)
		{
			((Axis) AxisY).LabelsFormat.Format = AxisFormat.Percentage;

			base.InitializeDualData (dualData, chart);
		}

		protected override double GetDataValue(IData dataRaw, int i)
		{
			// Row 0 is read as the numerator and row 1 as the denominator for point i; Hidden in
			// either row hides the point.
			double v1 = dataRaw.Y[0, i];
			double v2 = dataRaw.Y[1, i];

			if(v1 == Hidden || v2 == Hidden)
				return Hidden;

			return v1 / v2;
		}

		protected override double GetMean()
		{
			return Statistics.Calculators[0].Get(Analysis.Mean);
		}

		protected override double GetSigma()
		{
			// n is the mean of raw series 1, so one average size serves every point; an average
			// below 1 gives zero sigma.
			double n = Statistics.CalculatorsRaw[1].Get(Analysis.Mean);
			if(n < 1) return 0;

			double p = Statistics.Calculators[0].Get(Analysis.Mean);

			// For example, p = 0.1 and n = 100 give sqrt(0.09 / 100) = 0.03.
			return Math.Sqrt(p * (1.0 - p) / n);
		}

		protected override string GetMeanLabel()
		{
			return "p";
		}

		public override string ToString()
		{
			return "p-Chart (SPC)";
		}
	}

   	public sealed class NPChart : ProportionChart, IGalleryType
   	{
		private const double Hidden = 1e108;

		public NPChart()
		{
			CurrentGallery = Galleries.Gallery.NPChart;
		}

		object IGalleryType.GetAttr(int idLegacy, GalleryAttribute idAttribute, object param, PaintMarkBase mark)
		{
			switch(idAttribute)
			{
				case GalleryAttribute.DefaultSeriesPointFiller:
					return new SpcChartDesign();

				case GalleryAttribute.AllowSorting:
				case GalleryAttribute.DefaultAxisX:
				case GalleryAttribute.DefaultAxisY:
					break;

                case GalleryAttribute.DefaultAxisXDualScaling:
                    return StatisticalResources.Get("npChart");

                case GalleryAttribute.Directives:
                    return 1;

                case GalleryAttribute.DirectiveHelp:
                    return null;

                case GalleryAttribute.Tags:
                    return new string[]{Statistics.GetUrlPath("npchart")};
			}

			return null;
		}

		protected override double GetDataValue(IData dataRaw, int i)
		{
			double v1 = dataRaw.Y[0, i];
			double v2 = dataRaw.Y[1, i];

			if(v1 == Hidden || v2 == Hidden)
				return Hidden;

			// The ratio is rescaled to the average of raw series 1; values 3 and 50 with an
			// average of 100 give 6.
			double n = Statistics.CalculatorsRaw[1].Get(Analysis.Mean);
				
			return v1 / v2 * n;
		}

		protected override double GetMean()
		{
			return Statistics.Calculators[0].Get(Analysis.Mean);
		}

		protected override double GetSigma()
		{
			double n = Statistics.CalculatorsRaw[1].Get(Analysis.Mean);
			if(n < 1) return 0;
			
			// The same mean used as the centre line is divided by n to recover p; for np = 5 and n
			// = 100, p is 0.05 and sigma is sqrt(4.75), about 2.18.
			double np = Statistics.Calculators[0].Get(Analysis.Mean);
			double p = np / n;

			return Math.Sqrt(np * (1.0 - p));
		}

		protected override string GetMeanLabel()
		{
			return "np";
		}

		public override string ToString()
		{
			return "np-Chart (SPC)";
		}
   	}
}
