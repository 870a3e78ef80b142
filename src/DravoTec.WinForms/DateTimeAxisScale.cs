/*
 * Turns a numeric date axis into calendar-based ticks and labels. ComputeTickStep rounds a step to
 * whole multiples of 365 or to a row of the step table. GetFirstLabel sorts the resulting step
 * into year, quarter, month, half-month, week or plain spacing, picks a label pattern and moves
 * the first label to the end of its period. ConvertValue then uses calendar arithmetic to move
 * each following label on from the previous one. GetFirstLabel sets the step flags, labelFormat,
 * yearSuffix and lastYear that GetNextLabel, ConvertValue and FormatLabel read, so it has to run
 * first.
 */
using System;

namespace DravoTec.WinForms
{
	internal class DateTimeAxisScale : AxisDataCursor, ScaleModel
	{
		/// <summary>
		/// Rows are in falling order of their first column: a step is matched to the first row
		/// whose first column it exceeds. That row's second column becomes the new step and its
		/// third the minor step.
		/// </summary>
		private static double[,] stepTable = new double[,]
		{
			{
				180.0,
				365.0,
				30.0
			},
			{
				90.0,
				180.0,
				30.0
			},
			{
				60.0,
				90.0,
				30.0
			},
			{
				30.0,
				60.0,
				15.0
			},
			{
				14.0,
				30.0,
				7.0
			},
			{
				7.0,
				15.0,
				7.0
			},
			{
				1.0,
				7.0,
				1.0
			},
			{
				0.5,
				1.0,
				1.0
			},
			{
				0.25,
				0.5,
				0.041666666666666664
			},
			{
				0.125,
				0.25,
				0.041666666666666664
			},
			{
				0.08333333333333333,
				0.125,
				0.041666666666666664
			},
			{
				0.041666666666666664,
				0.08333333333333333,
				0.041666666666666664
			},
			{
				0.020833333333333332,
				0.041666666666666664,
				0.010416666666666666
			},
			{
				0.010416666666666666,
				0.020833333333333332,
				0.003472222222222222
			},
			{
				0.006944444444444444,
				0.010416666666666666,
				0.003472222222222222
			},
			{
				0.003472222222222222,
				0.006944444444444444,
				0.003472222222222222
			},
			{
				0.0006944444444444445,
				0.003472222222222222,
				0.0006944444444444445
			},
			{
				0.00034722222222222224,
				0.0006944444444444445,
				0.00017361111111111112
			},
			{
				0.00017361111111111112,
				0.00034722222222222224,
				5.787037037037037e-05
			},
			{
				0.00011574074074074075,
				0.00017361111111111112,
				5.787037037037037e-05
			},
			{
				5.787037037037037e-05,
				0.00011574074074074075,
				5.787037037037037e-05
			},
			{
				1.1574074074074073e-05,
				5.787037037037037e-05,
				1.1574074074074073e-05
			},
			{
				5.787037037037037e-06,
				1.1574074074074073e-05,
				1.1574074074074073e-05
			}
		};

		/// <summary>
		/// Set to true only once GetFirstLabel reaches its AutoFirstLabel path. ConvertValue then
		/// moves each month step on to the month's last day.
		/// </summary>
		private bool calendarAligned;

		private bool monthStep;

		private bool yearStep;

		private bool halfMonthStep;

		private bool weekStep;

		private bool quarterStep;

		/// <summary>
		/// Year of the last month-step label that was given the year suffix. GetFirstLabel resets
		/// it to -1, so the first label formatted gets the suffix.
		/// </summary>
		private int lastYear;

		/// <summary>
		/// Null means FormatLabel falls back to plain number formatting. This is the case unless
		/// GetFirstLabel ran with aligned set and a pattern was found.
		/// </summary>
		private string labelFormat;

		private string yearSuffix;

		public DateTimeAxisScale(Axis axis, IDataArray data, int index) : 
			base(axis, data, index)
		{
		}

		/// <summary>
		/// Date axes keep the range exactly as passed in.
		/// </summary>
		public void AdjustRange(ref double min, ref double max)
		{
		}

		public void ComputeTickStep(double range, ref double step, ref double minorStep)
		{
			// Steps above 365 become whole multiples of 365, for example 400 → 2 × 365 = 730, with
			// minor step ceil(2/10) × 365 = 365. This path does not check AutoMinorStep.
			if (step > 365.0)
			{
				double years = Math.Ceiling(step / 365.0);
				step = years * 365.0;
				minorStep = Math.Ceiling(years / 10.0) * 365.0;
				return;
			}
			double tableStep = 0.0;
			double tableMinorStep = 0.0;
			AxisFormat format = axis.LabelsFormat.Format;
			// Outside the Time and DateTime formats, sub-unit steps are raised to 1. The table is
			// skipped, so both step and minor step end up as 1.
			if (format != AxisFormat.Time && format != AxisFormat.DateTime && step < 1.0)
			{
				step = 1.0;
			}
			else
			{
				// Example: for step 100, rows 180 and then 90 are tested, and 100 > 90 gives step
				// 180 and minor step 30. A step of exactly 365 matches the first row and stays
				// 365.
				int count = stepTable.GetUpperBound(0) + 1;
				for (int row = 0; row < count; row++)
				{
					if (step > stepTable[row, 0])
					{
						tableStep = stepTable[row, 1];
						tableMinorStep = stepTable[row, 2];
						break;
					}
				}
			}
			// No row matched: either the step is below the smallest threshold or the table was
			// skipped. The step is kept and the minor step equals it.
			if (tableStep == 0.0)
			{
				minorStep = step;
				return;
			}
			step = tableStep;
			if ((axis.Style & AxisStyles.AutoMinorStep) == AxisStyles.AutoMinorStep)
			{
				minorStep = tableMinorStep;
			}
			else
			{
				minorStep = 0.0;
			}
		}

		public double GetFirstLabel(double start, double origin, double step, ref bool aligned)
		{
			bool alignFirst = false;
			this.Initialize();
			unitStep = Math.Abs(step);
			start = base.FindStartValue(start, origin);
			this.monthStep = (this.yearStep = (this.halfMonthStep = (this.weekStep = (calendarAligned = (this.quarterStep = false)))));
			this.lastYear = -1;
			if (unitStep >= 365.0)
			{
				this.yearStep = true;
				alignFirst = unitStep < 730.0;
			}
			else
			{
				// Truncated division: 90 gives months = 3, 90 == 90, so this is a quarter step. 45
				// gives 30 ≠ 45, so that step is neither a month step nor a half-month step.
				int months = (int)unitStep / 30;
				if (months * 30 == unitStep)
				{
					this.monthStep = true;
					if (months == 3)
					{
						this.quarterStep = true;
						alignFirst = true;
					}
					else
					{
						alignFirst = months == 1;
					}
				}
				else
				{
					if (unitStep == 15.0)
					{
						this.halfMonthStep = true;
					}
					else
					{
						if (unitStep == 7.0)
						{
							this.weekStep = true;
						}
					}
				}
			}
			this.labelFormat = null;
			this.yearSuffix = null;
			// Without AutoFirstLabel the step flags are still set, but labelFormat stays null and
			// the start is not snapped.
			if ((axis.Style & AxisStyles.AutoFirstLabel) == 0)
			{
				return 0.0;
			}
			if ((axis.Style & AxisStyles.AutoCenter) == AxisStyles.AutoCenter && alignFirst)
			{
				aligned = true;
			}
			calendarAligned = true;
			if (aligned)
			{
				this.labelFormat = axis.LabelsFormat.CustomFormat;
				this.yearSuffix = null;
				if (!string.IsNullOrEmpty(this.labelFormat))
				{
					// The custom format holds ';'-separated slots: 0 for other steps, 1 for
					// months, 2 for the year suffix, 3 for quarters and 4 for years. A missing
					// slot falls through to the defaults below.
					string[] formats = this.labelFormat.Split(new char[]
					{
						';'
					});
					if (this.monthStep)
					{
						if (this.quarterStep)
						{
							this.labelFormat = ((formats.Length < 4) ? null : formats[3]);
						}
						else
						{
							this.labelFormat = ((formats.Length < 2) ? null : formats[1]);
						}
						this.yearSuffix = ((formats.Length < 3) ? null : formats[2]);
					}
					else
					{
						if (this.yearStep)
						{
							this.labelFormat = ((formats.Length < 5) ? null : formats[4]);
						}
						else
						{
							this.labelFormat = formats[0];
						}
					}
				}
				if (this.yearSuffix == null)
				{
					this.yearSuffix = " `yy";
				}
				// With no usable pattern, week, half-month and other steps get null and are
				// formatted as plain numbers.
				if (this.labelFormat == null || this.labelFormat.Length == 0)
				{
					if (this.monthStep)
					{
						if (this.quarterStep)
						{
							this.labelFormat = "Q{q}";
						}
						else
						{
							this.labelFormat = ((axis.LabelsFormat.Format != AxisFormat.LongDate) ? "MMM" : "MMMM");
						}
					}
					else
					{
						if (this.yearStep)
						{
							this.labelFormat = "yyyy";
						}
						else
						{
							this.labelFormat = null;
						}
					}
				}
			}
			DateTime date = ChartUtils.ToDateTime(start);
			if (this.monthStep)
			{
				if (this.quarterStep)
				{
					// Last month of the current quarter: May gives (5 + 2) / 3 × 3 = 6, so the
					// first label is June 30.
					int quarterEnd = (date.Month + 2) / 3 * 3;
					date = new DateTime(date.Year, quarterEnd, DateTime.DaysInMonth(date.Year, quarterEnd));
				}
				else
				{
					int lastDay = DateTime.DaysInMonth(date.Year, date.Month);
					if (date.Day != lastDay)
					{
						date = new DateTime(date.Year, date.Month, lastDay);
					}
				}
			}
			else
			{
				if (this.halfMonthStep)
				{
					if (date.Day <= 15)
					{
						date = new DateTime(date.Year, date.Month, 15);
					}
					else
					{
						date = new DateTime(date.Year, date.Month, DateTime.DaysInMonth(date.Year, date.Month));
					}
				}
				else
				{
					if (this.weekStep)
					{
						// Sunday is DayOfWeek 0, so the date moves forward 1–7 days and always
						// lands on the next Sunday. A Sunday moves a full week ahead.
						date = date.AddDays(7 - (int)date.DayOfWeek);
					}
					else
					{
						if (this.yearStep)
						{
							date = new DateTime(date.Year, 12, DateTime.DaysInMonth(date.Year, 12));
						}
						else
						{
							date = ChartUtils.ToDateTime(Math.Ceiling(start / unitStep) * unitStep);
						}
					}
				}
			}
			double first = ChartUtils.FromDateTime(date);
			return this.AdvanceValue(true, first - start, ref first);
		}

		public double GetNextLabel(double value, double max, out bool enabled, out bool showLabel, ref double position)
		{
			showLabel = true;
			enabled = this.IsEnabled();
			// At or past max no step is taken. A fixed 1.0 is returned, and position is updated
			// only while enabled.
			if (value >= max)
			{
				if (this.IsEnabled())
				{
					position = this.ApplyCache(value);
				}
				return 1.0;
			}
			value = this.ApplyCache(value);
			double next = this.ConvertValue(value);
			return this.AdvanceValue(false, next - value, ref position);
		}

		protected override double ConvertValue(double value)
		{
			DateTime date = ChartUtils.ToDateTime(value);
			if (this.monthStep)
			{
				// DateTime.AddMonths clamps to the target month's length, so Jan 31 + 1 gives Feb
				// 28. The snap below then keeps later labels on month ends: Feb 28 + 1 gives Mar
				// 28, which becomes Mar 31.
				date = date.AddMonths((int)(unitStep / 30.0));
				if (calendarAligned)
				{
					int lastDay = DateTime.DaysInMonth(date.Year, date.Month);
					if (date.Day < lastDay)
					{
						date = date.AddDays(lastDay - date.Day);
					}
				}
			}
			else
			{
				if (this.yearStep)
				{
					date = date.AddYears((int)(unitStep / 365.0));
				}
				else
				{
					if (this.halfMonthStep)
					{
						// Labels alternate between the 15th and the last day. Jan 15 → Jan 31 →
						// Feb 15 → Feb 28, and a day before the 15th first moves to the 15th.
						int lastDay = DateTime.DaysInMonth(date.Year, date.Month);
						if (date.Day < 15)
						{
							date = new DateTime(date.Year, date.Month, 15);
						}
						else
						{
							if (date.Day != lastDay)
							{
								date = new DateTime(date.Year, date.Month, lastDay);
							}
							else
							{
								date = new DateTime(date.Year, date.Month, 15);
								date = date.AddMonths(1);
							}
						}
					}
					else
					{
						return value + unitStep;
					}
				}
			}
			return ChartUtils.FromDateTime(date);
		}

		public string FormatLabel(double value, ValueFormat format)
		{
			if (this.labelFormat == null)
			{
				return format.FormatNumber(value);
			}
			DateTime date = ChartUtils.ToDateTime(value);
			int year = date.Year;
			System.Globalization.CultureInfo culture = format.Culture;
			string pattern;
			if (this.quarterStep)
			{
				int quarter = (date.Month - 1) / 3 + 1;
				pattern = this.labelFormat.Replace("{q}", quarter.ToString(culture));
			}
			else
			{
				pattern = this.labelFormat;
			}
			// Month and quarter steps append the suffix when the year differs from the previous
			// call. With labels formatted in ascending order, only the first label of each year
			// gets it.
			if (this.monthStep && this.lastYear != year)
			{
				this.lastYear = year;
				return date.ToString(pattern + this.yearSuffix, culture);
			}
			return date.ToString(pattern, culture);
		}
	}
}
