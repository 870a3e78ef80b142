using System;

namespace DravoTec.WinForms
{
	/// <summary>
	/// Base of the axis scales. It keeps the axis and the current label step (unitStep), and can
	/// walk the data values of the axis: when it is given the X values of the chart, positions
	/// are point indexes and a step in value space (say one month) becomes the number of points
	/// it covers. Without data, positions and steps stay in value space.
	/// </summary>
	internal abstract class AxisDataCursor
	{
		protected Axis axis;
		protected double unitStep;
		private readonly IDataArray data;
		private readonly int count;
		private int index;
		private double current;

		protected AxisDataCursor(Axis axis, IDataArray data, int count)
		{
			this.axis = axis;
			this.data = data;
			this.count = count;
		}

		/// <summary>
		/// The value one step after value (steps that are not fixed, such as months, are computed
		/// from the calendar).
		/// </summary>
		protected abstract double ConvertValue(double value);

		/// <summary>
		/// True when the cursor walks data values.
		/// </summary>
		public bool IsEnabled()
		{
			return data != null && count > 0 && data.HasData;
		}

		/// <summary>
		/// Rewinds the cursor to the first point.
		/// </summary>
		protected void Initialize()
		{
			index = 0;
			current = 0.0;
		}

		private double ValueAt(int point)
		{
			return data[0, Math.Max(0, Math.Min(count - 1, point))];
		}

		/// <summary>
		/// The value the walk starts from: with data, the value of the point at position start
		/// (counted from origin); otherwise start itself.
		/// </summary>
		protected double FindStartValue(double start, double origin)
		{
			if (!IsEnabled())
				return start;
			index = Math.Max(0, Math.Min(count - 1, (int)Math.Round(start - origin)));
			current = ValueAt(index);
			return current;
		}

		/// <summary>
		/// The value the next step starts from: the current label value when walking data,
		/// otherwise value.
		/// </summary>
		protected double ApplyCache(double value)
		{
			return IsEnabled() ? current : value;
		}

		/// <summary>
		/// Moves delta forward. Without data the distance is delta itself. With data it is the
		/// number of points whose value lies before the new label value; position receives that
		/// value.
		/// </summary>
		protected double AdvanceValue(bool first, double delta, ref double position)
		{
			if (!IsEnabled())
				return delta;
			double target = current + delta;
			int points = 0;
			// Hidden (NaN) values do not stop the walk.
			while (index < count && !(ValueAt(index) >= target))
			{
				index++;
				points++;
			}
			current = target;
			position = target;
			return points;
		}
	}
}
