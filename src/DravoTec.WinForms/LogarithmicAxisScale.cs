/*
 * Works out axis ranges, tick steps and labels in two modes chosen by axis.LogBase. At zero,
 * AdjustRange and ComputeTickStep round the range and steps to round decimal values. Otherwise the
 * range is widened to whole powers of the base, and GetNextLabel multiplies the step by the base
 * each time the values pass the next power. GetFirstLabel sets unitStep in the base class, and
 * GetNextLabel and ConvertValue read it afterwards.
 */
using System;

namespace DravoTec.WinForms
{
	internal class LogarithmicAxisScale : AxisDataCursor, ScaleModel
	{
		public LogarithmicAxisScale(Axis axis, IDataArray data, int index) : 
			base(axis, data, index)
		{
		}

		public virtual void AdjustRange(ref double min, ref double max)
		{
			bool forceZero = (axis.Style & AxisStyles.ForceZero) == AxisStyles.ForceZero;
			double logBase = axis.LogBase;
			if (logBase == 0.0)
			{
				if (forceZero)
				{
					if (min > 0.0)
					{
						min = 0.0;
					}
					if (max < 0.0)
					{
						max = 0.0;
					}
				}
				// Example: min 3 and max 87 give range 84 and exponent 1. Rounding to 10 gives
				// 0..90, a span of 90 ≤ 92.4, so the loop stops. A zero range leaves both ends
				// unchanged.
				double range = Math.Abs(max - min);
				if (range != 0.0)
				{
					int exponent = (int)GeometryMath.FloorWithTolerance(Math.Log10(range));
					double newMin = min;
					double newMax = max;
					while (true)
					{
						double power = Math.Pow(10.0, exponent);
						newMax = GeometryMath.CeilingWithTolerance(max / power) * power;
						// ForceZero keeps a zero minimum; a negative one is rounded like any other.
						if (!forceZero || min < 0.0)
						{
							newMin = GeometryMath.FloorWithTolerance(min / power) * power;
						}
						exponent--;
						if (Math.Abs(newMax - newMin) <= 1.1 * range)
						{
							break;
						}
					}
					min = newMin;
					max = newMax;
				}
			}
			else
			{
				// A log axis has no zero: ForceZero does not apply and min is rounded down to a
				// power of the base.
				{
					min = Math.Pow(logBase, GeometryMath.FloorWithTolerance(axis.ToScale(min)));
				}
				// max takes the ceiling, so the range widens outward at both ends.
				max = Math.Pow(logBase, GeometryMath.CeilingWithTolerance(axis.ToScale(max)));
			}
		}

		public virtual void ComputeTickStep(double range, ref double step, ref double minorStep)
		{
			AxisFormat format = axis.LabelsFormat.Format;
			int decimals = this.AdjustDecimals(format, axis.LabelsFormat.Decimals);
			// Example: range 100 and step 13 give exponent floor(1.5) = 1 and power 10, so rounded
			// = 20. An overshoot of 7 ≤ 10 needs no finer power.
			int exponent = (int)GeometryMath.FloorWithTolerance(Math.Log10(range) - 0.5);
			double power = Math.Pow(10.0, exponent);
			double precision = Math.Pow(10.0, decimals);
			double rounded = GeometryMath.CeilingWithTolerance(step / power) * power;
			if (rounded - step > 0.1 * range)
			{
				power /= 10.0;
				if (power > Math.Pow(10.0, -decimals))
				{
					rounded = GeometryMath.CeilingWithTolerance(step / power) * power;
				}
			}
			// The step is a round 1, 2 or 5 times a power of ten: the digit found above is raised
			// to the next of 1, 2, 5 and 10.
			if (step > 0.0)
			{
				power = Math.Pow(10.0, GeometryMath.FloorWithTolerance(Math.Log10(rounded)));
				double mantissa = rounded / power;
				if (mantissa > 5.0 + 1e-9)
				{
					mantissa = 1.0;
					power *= 10.0;
				}
				else if (mantissa > 2.0 + 1e-9)
					mantissa = 5.0;
				else if (mantissa > 1.0 + 1e-9)
					mantissa = 2.0;
				else
					mantissa = 1.0;
				rounded = mantissa * power;
			}
			if ((axis.Style & AxisStyles.AutoMinorStep) != AxisStyles.AutoMinorStep)
			{
				minorStep = 0.0;
			}
			else
			{
				// For the example, 20 < 26, so the digit path is used. A round step at least twice
				// the request gets tenths instead.
				if (rounded >= 2.0 * step)
				{
					minorStep = rounded / 10.0;
				}
				else
				{
					// The digit uses the power from the 1-2-5 snap: 20/10 gives 2 and a minor step
					// of 10. A 1 is treated as ten of the next lower power, so rounded 10 gives a
					// minor step of 2.
					int digit = (int)GeometryMath.FloorWithTolerance(rounded / power);
					if (digit == 1)
					{
						digit = 10;
						power /= 10.0;
					}
					if (digit <= 5)
					{
						minorStep = 1.0;
					}
					else
					{
						if (digit == 6 || digit == 8 || digit == 10)
						{
							minorStep = 2.0;
						}
						else
						{
							if (digit == 7)
							{
								minorStep = 7.0;
							}
							else
							{
								if (digit == 9)
								{
									minorStep = 3.0;
								}
							}
						}
					}
					minorStep *= power;
				}
			}
			// Halving only happens when the step is at least twice the request and above
			// 2/precision, so the result never drops below the request.
			if ((axis.Style & AxisStyles.AllowHalf) == AxisStyles.AllowHalf && rounded >= step * 2.0 && rounded > 2.0 / precision)
			{
				rounded /= 2.0;
			}
			// Both values are rounded up to the allowed decimals. Negative decimals force
			// multiples of ten or more.
			step = GeometryMath.CeilingWithTolerance(rounded * precision) / precision;
			minorStep = GeometryMath.CeilingWithTolerance(minorStep * precision) / precision;
		}

		public virtual double GetFirstLabel(double start, double origin, double step, ref bool aligned)
		{
			this.Initialize();
			unitStep = Math.Abs(step);
			start = base.FindStartValue(start, origin);
			if ((axis.Style & AxisStyles.AutoFirstLabel) == 0)
			{
				return 0.0;
			}
			// For log axes unitStep is scaled by the base raised to start − origin, and 0 is
			// returned without calling AdvanceValue.
			if (axis.LogBase != 0.0)
			{
				unitStep *= Math.Pow(axis.LogBase, start - origin);
				return 0.0;
			}
			double first = Math.Ceiling(start / unitStep) * unitStep;
			return this.AdvanceValue(true, first - start, ref first);
		}

		public virtual double GetNextLabel(double value, double max, out bool enabled, out bool showLabel, ref double position)
		{
			showLabel = true;
			enabled = this.IsEnabled();
			value = this.ApplyCache(value);
			double logBase = axis.LogBase;
			if (logBase == 0.0)
			{
				showLabel = true;
			}
			else
			{
				// Base 10 with unitStep 1: values 1..9 keep the step, because value + 1 ≤ 10.1. At
				// 10 the step becomes 10, then 100 at 100. Values equal to unitStep, and the
				// points where it grows, are always labelled. Values in between are labelled only
				// with ShowIntermediateLogLabels.
				if (value + unitStep > unitStep * logBase + unitStep / logBase)
				{
					unitStep *= logBase;
					showLabel = true;
				}
				else
				{
					if (value != unitStep)
					{
						showLabel = ((axis.Style & AxisStyles.ShowIntermediateLogLabels) == AxisStyles.ShowIntermediateLogLabels);
					}
					else
					{
						showLabel = true;
					}
				}
			}
			return this.AdvanceValue(false, unitStep, ref position);
		}

		protected override double ConvertValue(double value)
		{
			return value + unitStep;
		}

		public virtual string FormatLabel(double value, ValueFormat format)
		{
			return format.FormatNumber(value);
		}

		/// <summary>
		/// Percentage adds two decimals. Scientific subtracts ceil(log10(largest |Min|, |Max|)) −
		/// 1: a largest of 5000 gives 3, so 2 decimals become −1 and steps round to multiples of
		/// 10.
		/// </summary>
		private int AdjustDecimals(AxisFormat format, int decimals)
		{
			if (format != AxisFormat.Scientific)
			{
				if (format == AxisFormat.Percentage)
				{
					decimals += 2;
				}
			}
			else
			{
				double largest = Math.Max(Math.Abs(axis.Min), Math.Abs(axis.Max));
				int magnitude = (int)(Math.Ceiling(Math.Log10(largest)) - 1.0);
				decimals -= magnitude;
			}
			return decimals;
		}
	}
}
