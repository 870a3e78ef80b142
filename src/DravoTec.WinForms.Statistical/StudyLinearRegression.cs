namespace DravoTec.WinForms.Statistical
{
	using System.ComponentModel;
	using System.Drawing;
	using DravoTec.WinForms.Internal;

	/// <summary>
	/// The least-squares regression line of each analysed series (values over their X values),
	/// drawn across the visible X range.
	/// </summary>
	[TypeConverter(typeof(InstanceDescriptorConverter))]
	public sealed class StudyLinearRegression : StudyLine, IStudy
	{
		/// <summary>Internal use only. Use Studies.Add(Analysis.RegressionLine).</summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public StudyLinearRegression() : base(StudyType.Analysis, (int)Analysis.RegressionLine)
		{
		}

		/// <summary>Internal use only.</summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public StudyLinearRegression(int id) : base(id)
		{
		}

		protected override bool Paint(IGraphicsEx gx, Rectangle r, bool printing, int logX, int logY)
		{
			if (Statistics.Chart.View3D.Rotated)
				return false;

			Axis axisX = Statistics.Chart.AxisX;
			double min, max;
			axisX.GetScrollView(out min, out max);

			Region clip = new Region(Statistics.ContainerX.PlotArea);
			gx.Clip = clip;
			Pen pen = CreatePen();
			for (int s = 0; s < SeriesCount; s++)
			{
				Calculator calc = Calculators[s];
				if (calc.N < 2)
					continue;
				Axis axisY = GetAxis(calc.Series);
				gx.DrawLine(pen,
					axisX.ValueToPixel(min), axisY.ValueToPixel(calc.CalculateRegression(min)),
					axisX.ValueToPixel(max), axisY.ValueToPixel(calc.CalculateRegression(max)));
			}
			pen.Dispose();
			gx.Clip = null;
			clip.Dispose();
			return false;
		}
	}
}
