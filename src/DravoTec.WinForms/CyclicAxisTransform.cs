/*
 * Places axis labels at gaps taken in turn from a repeating array of steps, falling back to the
 * base logarithmic scale when no array is given; GetFirstLabel resets the shared step index that
 * later GetNextLabel calls advance.
 */
namespace DravoTec.WinForms
{
	internal class CyclicAxisTransform : LogarithmicAxisScale
	{
		private double[] steps;
		private int stepIndex;
		public CyclicAxisTransform(Axis axis, double[] steps) : base(axis, null, 0)
		{
			this.steps = steps;
		}
		public override double GetFirstLabel(double min, double origin, double step, ref bool flag)
		{
			if (this.steps == null)
			{
				return base.GetFirstLabel(min, origin, step, ref flag);
			}
			double num = origin;
			// Example: origin 0, steps {1, 2}, min 2.5 gives 0, 1, 3, returns 0.5, and the index
			// wraps back to 0.
			this.stepIndex = 0;
			while (num < min)
			{
				num += this.steps[this.stepIndex];
				this.stepIndex = (this.stepIndex + 1) % this.steps.Length;
			}
			return num - min;
		}
		public override double GetNextLabel(double value, double limit, out bool major, out bool labeled, ref double step)
		{
			labeled = true;
			major = true;
			if (this.steps != null)
			{
				// The difference is the next cyclic step.
				return this.ConvertValue(value) - value;
			}
			return base.GetNextLabel(value, limit, out major, out labeled, ref step);
		}
		protected override double ConvertValue(double value)
		{
			if (this.steps != null)
			{
				// Keeps the sign of the current unit step, so a descending axis steps backward.
				double num = (this.unitStep < 0.0) ? (-this.steps[this.stepIndex]) : this.steps[this.stepIndex];
				this.unitStep = num;
				this.stepIndex = (this.stepIndex + 1) % this.steps.Length;
			}
			return value + this.unitStep;
		}
	}
}
