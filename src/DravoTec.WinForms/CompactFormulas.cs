namespace DravoTec.WinForms
{
	/// <summary>
	/// Provides pre-constructed instances of the CompactFormulaHandler delegate
	/// type. You may use these when compacting data with.
	/// </summary>
	public sealed class CompactFormulas
	{
		/// <summary>
		/// Only static members; instances are not meant to be created.
		/// </summary>
		private CompactFormulas()
		{
		}

		/// <summary>
		/// Produces data series compacting for the Min parameter.
		/// </summary>
		public static CompactFormulaHandler Min
		{
            // A new delegate is returned on each read.
            get
			{
                return new CompactFormulaHandler(MinOperation);
            }
        }

		static private double MinOperation(IDataArray data, int serie, int start, int finish)
		{
			double result = double.PositiveInfinity;
			// The range is inclusive of finish; an empty range (finish < start) returns positive
			// infinity.
			for (int i = start; i <= finish; i++)
			{
				double value = data[serie, i];
				if (value < result)
					result = value;
			}
			return result;
		}

		/// <summary>
		/// Produces data series compacting for the Max parameter.
		/// </summary>
		public static CompactFormulaHandler Max
		{
			get
			{
                return new CompactFormulaHandler(MaxOperation);
            }
        }

		static private double MaxOperation(IDataArray data, int serie, int start, int finish)
		{
			double result = double.NegativeInfinity;
			// An empty range returns negative infinity, so callers must pass finish >= start.
			for (int i = start; i <= finish; i++)
			{
				double value = data[serie, i];
				if (value > result)
					result = value;
			}
			return result;
		}

		/// <summary>
		/// Produces data series compacting for the Average parameter.
		/// </summary>
		public static CompactFormulaHandler Average
		{
			get
			{
                return new CompactFormulaHandler(AverageOperation);
            }
        }

		static private double AverageOperation(IDataArray data, int serie, int start, int finish)
		{
			double sum = 0;
			for (int i = start; i <= finish; i++)
				sum += data[serie, i];
			// Count is inclusive: start 4, finish 7 gives 4 points. An empty range divides by zero
			// and yields NaN.
			return sum / (finish - start + 1);
		}

		/// <summary>
		/// Produces data series compacting for the First parameter.
		/// </summary>
		public static CompactFormulaHandler First
		{
			get
			{
                return new CompactFormulaHandler(FirstOperation);
            }
        }

		static private double FirstOperation(IDataArray data, int serie, int start, int finish)
		{
			// Does not inspect finish; the caller must pass a valid start index.
			return data[serie, start];
		}

		/// <summary>
		/// Produces data series compacting for the Last parameter.
		/// </summary>
		public static CompactFormulaHandler Last
		{
			get
			{
                return new CompactFormulaHandler(LastOperation);
            }
        }

		static private double LastOperation(IDataArray data, int serie, int start, int finish)
		{
			return data[serie, finish];
		}

		/// <summary>
		/// Produces HiLowClose compacting. The high value from the maximum series value
		/// over the points range, low value from the minimum series value over the points
		/// range and Close value from the last series value over the points range.
		/// Series needed for HiLowClose charts.
		/// </summary>
		public static CompactFormulaHandler HiLowClose
		{
			get
			{
                return new CompactFormulaHandler(HighLowCloseOperation);
            }
        }

		static private double HighLowCloseOperation(IDataArray data, int serie, int start, int finish)
		{
			// Series 0 takes the minimum and series 2 the maximum; every other series, including
			// 1, takes the last value.
			if (serie == 0)
				return MinOperation(data, serie, start, finish);
			if (serie == 2)
				return MaxOperation(data, serie, start, finish);
			return LastOperation(data, serie, start, finish);
		}

		/// <summary>
		/// Produces OpenHiLowClose compacting. The open - from the first series value over
		/// the points range, high - from the maximum series value over the points range,
		/// low - from the minimum series value over the points range, close - from
		/// the last series value over the points range.
		/// Series needed for OpenHiLowClose charts.
		/// </summary>
		public static CompactFormulaHandler OpenHiLowClose
		{
			get
			{
                return new CompactFormulaHandler(OpenHighLowCloseOperation);
            }
        }

		static private double OpenHighLowCloseOperation(IDataArray data, int serie, int start, int finish)
		{
			// Series 0 is the minimum, 1 the first, 3 the maximum, and any other series the last
			// value.
			if (serie == 0)
				return MinOperation(data, serie, start, finish);
			if (serie == 3)
				return MaxOperation(data, serie, start, finish);
			if (serie == 1)
				return FirstOperation(data, serie, start, finish);
			return LastOperation(data, serie, start, finish);
		}
	}
}
