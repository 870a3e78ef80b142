namespace DravoTec.WinForms
{
	/// <summary>
	/// The scale of an axis as the axis layout sees it: it rounds the range, picks tick steps,
	/// formats label values and walks from one label to the next. LogarithmicAxisScale serves
	/// numeric (linear or logarithmic) axes, DateTimeAxisScale date axes and CyclicAxisTransform
	/// axes with custom steps.
	/// </summary>
	internal interface ScaleModel
	{
		/// <summary>
		/// True when the scale walks the data values of the axis (labels fall on data points).
		/// </summary>
		bool IsEnabled();

		/// <summary>
		/// Widens min and max outward to round values.
		/// </summary>
		void AdjustRange(ref double min, ref double max);

		/// <summary>
		/// Rounds the raw step to a step the labels can show and picks the minor step.
		/// </summary>
		void ComputeTickStep(double range, ref double step, ref double minorStep);

		/// <summary>
		/// Starts a walk at start; returns the distance from start to the first label.
		/// </summary>
		double GetFirstLabel(double start, double origin, double step, ref bool aligned);

		/// <summary>
		/// Returns the distance from value to the next label.
		/// </summary>
		double GetNextLabel(double value, double max, out bool enabled, out bool showLabel, ref double position);

		string FormatLabel(double value, ValueFormat format);
	}
}
