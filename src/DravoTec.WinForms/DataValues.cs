/*
 * Keeps a chart's Y, X and YFrom arrays sized together and tracks their state in one bit set,
 * which the setters, serialization and the IDataEx callbacks all read and write. Series and Points
 * changes, and writes into the arrays, only record flags. CommitChanges later applies them: it
 * resizes the arrays, trims spare allocation, notifies the ambient and rescales axes when asked.
 * Repaint requests pass through RequestRepaint, which drops them while SuspendUpdate calls
 * outnumber ResumeUpdate calls. Compact builds a second instance whose source points back here and
 * hands it to the ambient to display; UndoCompact hands this instance back.
 */
using DravoTec.WinForms.DataProviders;
using DravoTec.WinForms.Internal;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Security;
using System.Text;

namespace DravoTec.WinForms
{
	
	public sealed class DataValues : IPersistable, IDataEx
	{
		
		internal const int MinSeriesCount = 3;
		
		internal const int DefaultPointCount = 10;
		
		/// <summary>
		/// Sentinel tested with exact equality by IsHiddenValue. Hidden values count as zero in
		/// totals, leave empty cells in WriteValues and are skipped by RecalculateScale.
		/// </summary>
		public const double Hidden = 1E+108;
		
		private IDataAmbient ambient;
		
		/// <summary>
		/// Holds both option switches (InitializeHidden, InterpolateHidden, AggressiveAllocation)
		/// and pending-work markers, which CommitChanges and RandomIfNeeded consume.
		/// </summary>
		private ResourceMarker flags;
		
		private int pointCount;

		private int seriesCount;

		/// <summary>
		/// Can exceed pointCount, so points can grow without reallocating each time; EnsureCapacity
		/// grows it and TrimAllocation shrinks it.
		/// </summary>
		private int allocatedPoints;

		private int allocatedSeries;

		/// <summary>
		/// Rounding unit for point allocation, fixed at 128 by the constructor.
		/// </summary>
		private int allocationStep;

		/// <summary>
		/// Grows by OR in ResizeAndRandomize and is reset when RandomIfNeeded generates data.
		/// </summary>
		private RandomFlags pendingRandomFlags;

		private string randomDataFile;

		private IDataArrayEx yValues;

		private IDataArrayEx yFromValues;

		private IDataArrayEx xValues;

		private RealTimeSettings realTime;

		/// <summary>
		/// Zero means not compacted; any other value is the label step that Compact passes to the X
		/// scale.
		/// </summary>
		private double compactedBy;

		private bool compactPending;

		/// <summary>
		/// Set only on the compacted copy, where it names the instance whose values are grouped.
		/// </summary>
		private DataValues source;

		/// <summary>
		/// Set only on the original, once Compact has run there.
		/// </summary>
		private DataValues compacted;

		/// <summary>
		/// Nonzero while SuspendUpdate calls outnumber ResumeUpdate calls.
		/// </summary>
		private int suspendCount;
		
		/// <summary>
		/// All three arrays exist from construction, so no member checks them for null; HasData
		/// tells whether an array holds values.
		/// </summary>
		internal DataValues(IDataAmbient ambient)
		{
			this.ambient = ambient;
			this.allocationStep = 128;
			this.yValues = new DataArray(this, false);
			this.xValues = new DataArray(this, true);
			this.yFromValues = new DataArray(this, false);
			this.realTime = new RealTimeSettings(this);
			this.flags = ResourceMarker.o;
		}
		
		/// <summary>
		/// One call order serves both loading and saving. Arrays are persisted only when
		/// ResourceMarker.c marks real data. A load without them clears b, so unless f is set,
		/// RandomIfNeeded will generate sample data. After loading, the arrays and realTime are
		/// pointed back at this instance. A nonzero CompactedBy schedules a new compaction.
		/// </summary>
		void IPersistable.Serialize(bool saving, IPersistBase persist)
		{
			this.flags = (ResourceMarker) persist.Serialize("Flags", this.flags, ResourceMarker.o);
			persist.Serialize("Point", ref this.pointCount, 0);
			persist.Serialize("Series", ref this.seriesCount, 0);
			persist.Serialize("PointAllocated", ref this.allocatedPoints, this.pointCount);
			persist.Serialize("SeriesAllocated", ref this.allocatedSeries, this.seriesCount);
			if(this.HasRealData)
			{
				this.yValues = (IDataArrayEx) persist.Serialize("Y", this.yValues, null, ObjFlags.Unknown);
				this.xValues = (IDataArrayEx) persist.Serialize("X", this.xValues, null, ObjFlags.Unknown);
				this.yFromValues = (IDataArrayEx) persist.Serialize("YFrom", this.yFromValues, null, ObjFlags.Unknown);
			}
			else if(!saving)
			{
				this.flags &= ~ResourceMarker.b;
			}
			this.realTime = (RealTimeSettings) persist.Serialize("RealTime", this.realTime, "RealTimeSettings", ObjFlags.Unknown);
			persist.Serialize("CompactedBy", ref this.compactedBy, 0.0);
			if(!saving)
			{
				this.yValues.Data = this;
				this.xValues.Data = this;
				this.yFromValues.Data = this;
				if(this.realTime != null)
				{
					this.realTime.Attach(this);
				}
				if(this.compactedBy != 0.0)
				{
					this.compactPending = true;
				}
				this.flags &= ~ResourceMarker.g;
			}
		}
		
		/// <summary>
		/// Returns an empty instance on the same ambient. Setting b and c makes RandomIfNeeded
		/// leave it alone, and the n bit is copied from this instance; no values are copied.
		/// </summary>
		internal DataValues Duplicate()
		{
			DataValues bc = new DataValues(this.ambient);
			bc.flags = ResourceMarker.b | ResourceMarker.c | (this.flags & ResourceMarker.n);
			return bc;
		}
		
		internal void RequestRepaint(RepaintFlags repaintFlags)
		{
			if(this.suspendCount == 0)
			{
				this.ambient.Repaint(repaintFlags);
			}
		}
		
		internal IDataAmbient Ambient
		{
			
			get
			{
				return this.ambient;
			}
		}
		
		internal string RandomDataFile
		{
			
			get
			{
				return this.randomDataFile;
			}
			// In design mode, clearing b and c makes the next RandomIfNeeded regenerate, so the
			// new file is read.
			set
			{
				this.randomDataFile = value;
				if(this.Ambient.DesignMode)
				{
					this.flags &= ~(ResourceMarker.b | ResourceMarker.c);
					this.RequestRepaint((RepaintFlags)1052704);
				}
			}
		}
		
		internal bool HasRealData
		{
			
			get
			{
				return (this.flags & ResourceMarker.c) != 0;
			}
		}

		/// <summary>
		/// Zero sizes keep the current counts, so only the random flags accumulate.
		/// </summary>
		internal void ScheduleRandomization(RandomFlags randomFlags)
		{
			this.ResizeAndRandomize(0, 0, randomFlags);
		}

		/// <summary>
		/// Does nothing once c marks real data. The Series and Points setters set c, so it is
		/// cleared again afterwards. The g bit makes RandomIfNeeded regenerate even when b is set.
		/// Example: series 5 with points 0 changes only the series count.
		/// </summary>
		internal void ResizeAndRandomize(int series, int points, RandomFlags randomFlags)
		{
			if((this.flags & ResourceMarker.c) != 0)
			{
				return;
			}
			this.flags |= ResourceMarker.g;
			if(series > 0)
			{
				this.Series = series;
			}
			if(points > 0)
			{
				this.Points = points;
			}
			this.flags &= ~ResourceMarker.c;
			this.pendingRandomFlags |= randomFlags;
			this.RequestRepaint((RepaintFlags)1052704);
		}
		
		internal static bool IsHiddenValue(double value)
		{
			return value == Hidden;
		}
		
		internal static double ZeroIfHidden(double value)
		{
			if(!DataValues.IsHiddenValue(value))
			{
				return value;
			}
			return 0.0;
		}
		
		internal RealTimeSettings RealTime
		{

			get
			{
				return this.realTime;
			}
		}

		/// <summary>
		/// Writes an optional header of series labels, then one row per point: an optional point
		/// label, then an optional X and the Y for each series, all tab separated. Hidden values
		/// leave an empty cell so columns stay aligned. Example: two series A and B with X and
		/// point labels give the header "\t\tA\t\tB" and rows "p\tx\ty\tx\ty". The writer is
		/// flushed but not closed, so the caller's stream stays open.
		/// </summary>
		internal void WriteValues(Stream stream, Encoding encoding, bool writeX)
		{
			TextWriter bc = new StreamWriter(stream, encoding);
			ILabelCollection seriesLabels = this.ambient.GetSeriesAttributes(this);
			ILabelCollection pointLabels = this.ambient.GetValuesLegend(this, false);
			bool hasSeriesLabels = seriesLabels != null && seriesLabels.Count != 0;
			bool hasPointLabels = pointLabels != null && pointLabels.Count != 0;
			bool hasX = writeX && this.xValues.HasData;
			if(hasSeriesLabels)
			{
				if(hasPointLabels)
				{
					bc.Write('\t');
				}
				for(int i = 0; i < this.seriesCount; i++)
				{
					if(hasX)
					{
						bc.Write('\t');
					}
					bc.Write(seriesLabels[i]);
					if(i + 1 < this.seriesCount)
					{
						bc.Write('\t');
					}
				}
				bc.WriteLine();
			}
			for(int j = 0; j < this.pointCount; j++)
			{
				if(hasPointLabels)
				{
					bc.Write(pointLabels[j]);
					bc.Write('\t');
				}
				for(int k = 0; k < this.seriesCount; k++)
				{
					AxisX axisX;
					AxisY axisY;
					this.ambient.GetSeriesAxes(k, out axisX, out axisY);
					double bj;
					if(hasX)
					{
						bj = this.xValues[k, j];
						if(!DataValues.IsHiddenValue(bj))
						{
							bc.Write(axisX.GetValueFormat().FormatNumber(bj));
						}
						bc.Write('\t');
					}
					bj = this.yValues[k, j];
					if(!DataValues.IsHiddenValue(bj))
					{
						bc.Write(axisY.GetValueFormat().FormatNumber(bj));
					}
					if(k + 1 < this.seriesCount)
					{
						bc.Write('\t');
					}
				}
				bc.WriteLine();
			}
			bc.Flush();
		}

		/// <summary>
		/// Only grows; smaller requests change nothing. Series allocation always equals the new
		/// count. With AggressiveAllocation off, points round up to the next step multiple above
		/// the request: with step 128, both 130 and 128 allocate 256. With it on, the first
		/// allocation up to the step is the step, and later ones double the old size. The j bit
		/// tells CommitChanges the size changed.
		/// </summary>
		private void EnsureCapacity(int series, int points)
		{
			bool resize = false;
			if(series > this.seriesCount)
			{
				this.seriesCount = this.allocatedSeries = series;
				this.flags |= ResourceMarker.j;
				resize = true;
			}
			if(points > this.pointCount)
			{
				if(points > this.allocatedPoints)
				{
					if(!this.AggressiveAllocation)
					{
						this.allocatedPoints = (points / this.allocationStep + 1) * this.allocationStep;
					}
					else if(points <= this.allocationStep)
					{
						this.allocatedPoints = this.allocationStep;
					}
					else
					{
						this.allocatedPoints = Math.Max(this.allocatedPoints * 2, points);
					}
					resize = true;
				}
				this.pointCount = points;
				this.flags |= ResourceMarker.j;
			}
			if(resize)
			{
				this.ResizeArrays();
			}
		}

		/// <summary>
		/// Trims to exact counts only when at least one step of points is spare. Example: 300
		/// allocated, 100 used and step 128 leave 200 spare, so it trims to 100. Skipped in
		/// real-time buffer mode.
		/// </summary>
		private void TrimAllocation()
		{
			if(this.HasRealTimeBuffer)
			{
				return;
			}
			if(this.allocatedPoints - this.pointCount < this.allocationStep)
			{
				return;
			}
			this.allocatedPoints = this.pointCount;
			this.allocatedSeries = this.seriesCount;
			this.ResizeArrays();
		}

		/// <summary>
		/// Only arrays that already hold data are resized, and empty ones stay empty. The real-time
		/// buffer is reset after every resize.
		/// </summary>
		private void ResizeArrays()
		{
			bool flag = this.InitializeHidden;
			if(this.yValues.HasData)
			{
				this.yValues.SetSize(this.allocatedSeries, this.allocatedPoints, flag);
			}
			if(this.xValues.HasData)
			{
				this.xValues.SetSize(this.allocatedSeries, this.allocatedPoints, flag);
			}
			if(this.yFromValues.HasData)
			{
				this.yFromValues.SetSize(this.allocatedSeries, this.allocatedPoints, flag);
			}
			this.realTime.ResetBuffer();
		}

		private bool HasRealTimeBuffer
		{
			
			get
			{
				return this.realTime.BufferSize != 0;
			}
		}

		private bool HasRealTimeLoop
		{
			
			get
			{
				return this.realTime.Mode == RealTimeMode.Loop;
			}
		}

		private int ToBufferIndex(int point, bool loop)
		{
			if(this.HasRealTimeBuffer)
			{
				return this.realTime.GetBufferIndex(point, loop);
			}
			return point;
		}

		/// <summary>
		/// Sizes of zero or less fall back to the current counts, then to the constants. A missing
		/// or inaccessible file is ignored and the data stays as it was. Clearing c afterwards
		/// keeps the loaded values counted as sample data, so they can be regenerated.
		/// </summary>
		private void GenerateData(int series, int points)
		{
			if(series <= 0)
			{
				series = this.seriesCount > 0 ? this.seriesCount : MinSeriesCount;
			}
			if(points <= 0)
			{
				points = this.pointCount > 0 ? this.pointCount : DefaultPointCount;
			}
			IDataProvider bc;
			if(string.IsNullOrEmpty(this.randomDataFile))
			{
				bc = new RandomDataProvider(this.ambient, series, points, this.ambient.CurrentDataSourceColumns);
			}
			else
			{
				bc = new TextProvider(this.randomDataFile);
			}
			try
			{
				this.ambient.ReadFromDataProvider(bc);
			}
			catch(DirectoryNotFoundException)
			{
			}
			catch(FileNotFoundException)
			{
			}
			catch(UnauthorizedAccessException)
			{
			}
			catch(SecurityException)
			{
			}
			this.flags &= ~ResourceMarker.c;
		}

		SeriesAttributesCollection IData.GetSeriesAttributes()
		{
			return this.ambient.GetSeriesAttributes(this);
		}
		
		ILabelCollection IData.GetValuesLegend(bool create)
		{
			return this.ambient.GetValuesLegend(this, create);
		}
		
		int IData.GetPointIndex(int point)
		{
			return this.ToBufferIndex(point, this.HasRealTimeLoop);
		}
		
		/// <summary>
		/// Offsets map through realTime while values are being added or a buffer exists; otherwise
		/// an offset is the point index.
		/// </summary>
		int IData.GetPointIndexFromOffset(int offset)
		{
			if(this.realTime.AddingValues || this.HasRealTimeBuffer)
			{
				return this.realTime.ResolvePointIndex(offset);
			}
			return offset;
		}
		
		/// <summary>
		/// Returns the sum of absolute values across series. Example: 3, -2 and a hidden value give
		/// positive 3, negative -2 and a result of 5.
		/// </summary>
		double IData.GetPointTotal(int point, out double positive, out double negative)
		{
			positive = (negative = 0.0);
			for (int i = 0; i < this.seriesCount; i++)
			{
				double a = DataValues.ZeroIfHidden(this.yValues[i, point]);
				if (a > 0.0)
				{
					positive += a;
				}
				else
				{
					negative += a;
				}
			}
			return positive - negative;
		}
		
		/// <summary>
		/// Series -1 means all series. Each series is summed on its own. max is the largest
		/// positive sum, min the most negative sum, and the result the largest absolute sum. All
		/// three start at zero, so max is never below zero and min never above it.
		/// </summary>
		double IData.GetSeriesTotal(int series, out double max, out double min)
		{
			int first;
			int last;
			if (series == -1)
			{
				first = 0;
				last = this.seriesCount - 1;
			}
			else
			{
				first = (last = series);
			}
			double total = 0.0;
			max = 0.0;
			min = 0.0;
			for (int i = first; i <= last; i++)
			{
				double positive = 0.0;
				double negative = 0.0;
				for (int j = 0; j < this.pointCount; j++)
				{
					double value = DataValues.ZeroIfHidden(this.yValues[i, j]);
					if (value > 0.0)
					{
						positive += value;
					}
					else
					{
						negative += value;
					}
				}
				max = Math.Max(max, positive);
				min = Math.Min(min, negative);
				total = Math.Max(total, positive - negative);
			}
			return total;
		}
		
		/// <summary>
		/// With X data, a point also counts as hidden when only its X value is the sentinel.
		/// </summary>
		bool IData.IsHidden(int series, int point)
		{
			if (DataValues.IsHiddenValue(this.yValues[series, point]))
			{
				return true;
			}
			if (this.xValues.HasData)
			{
				return DataValues.IsHiddenValue(this.xValues[series, point]);
			}
			return false;
		}
		
		/// <summary>
		/// Calls must pair with ResumeUpdate. Until they do, RequestRepaint and FitNewValue do
		/// nothing.
		/// </summary>
		void IData.SuspendUpdate()
		{
			this.suspendCount++;
		}
		
		void IData.ResumeUpdate()
		{
			this.suspendCount--;
		}
		
		/// <summary>
		/// Called for the array being written. It marks the data real (b, c) and pending (i), and
		/// clears f and g so RandomIfNeeded will not replace the data.
		/// </summary>
		void IDataEx.AdjustSize(IDataArrayEx array, int series, int point)
		{
			this.flags |= (ResourceMarker.b | ResourceMarker.c | ResourceMarker.i);
			this.flags &= ~(ResourceMarker.f | ResourceMarker.g);
			this.FitArraySize(array, series, point);
		}
		
		/// <summary>
		/// First applies a pending Series or Points change (d or e): allocation becomes exactly the
		/// counts, or the buffer size in real-time mode, and all arrays are resized. Then, unless
		/// buffered, an index past the counts grows them to index+1. The given array is always
		/// sized, because ResizeArrays skips arrays without data.
		/// </summary>
		private void FitArraySize(IDataArrayEx array, int series, int point)
		{
			bool resizeAll = false;
			bool sizeChanged = false;
			if ((this.flags & (ResourceMarker.d | ResourceMarker.e)) != 0)
			{
				if (this.HasRealTimeBuffer)
				{
					this.allocatedPoints = this.realTime.BufferSize;
				}
				else
				{
					this.allocatedPoints = this.pointCount;
				}
				this.allocatedSeries = this.seriesCount;
				this.flags |= ResourceMarker.j;
				this.flags &= ~(ResourceMarker.d | ResourceMarker.e);
				resizeAll = true;
				sizeChanged = true;
			}
			if (!this.HasRealTimeBuffer && (series >= this.seriesCount || point >= this.pointCount))
			{
				this.EnsureCapacity(series + 1, point + 1);
				resizeAll = false;
				sizeChanged = true;
			}
			array.SetSize(this.allocatedSeries, this.allocatedPoints, this.InitializeHidden);
			if (resizeAll)
			{
				this.ResizeArrays();
			}
			if (sizeChanged)
			{
				this.RequestRepaint((RepaintFlags)304);
			}
			if (this.compactedBy != 0.0)
			{
				this.compactPending = true;
			}
		}
		
		/// <summary>
		/// A true answer from the ambient means the axis scale must change; h makes CommitChanges
		/// call AdjustAxesScale. A changed value leaves a change to commit (i), so the next commit
		/// tells the ambient that the data changed.
		/// </summary>
		void IDataEx.FitNewValue(int series, int point, bool isX, double value)
		{
			this.flags |= ResourceMarker.i;
			if (this.suspendCount != 0)
			{
				return;
			}
			AxisX axisX;
			AxisY axisY;
			this.ambient.GetSeriesAxes(series, out axisX, out axisY);
			Axis axis;
			if (isX)
			{
				axis = axisX;
			}
			else
			{
				axis = axisY;
			}
			bool flag = this.ambient.FitNewValue(axis, series, point, value);
			if (flag)
			{
				this.flags |= ResourceMarker.h;
				this.RequestRepaint((RepaintFlags)304);
				return;
			}
			this.RequestRepaint((RepaintFlags)288);
		}
		
		int IData.RealTimeDataOffset
		{
			
			get
			{
				return this.realTime.DataOffset;
			}
		}
		
		int IData.RealTimeLabelOffset
		{
			
			get
			{
				return this.realTime.LabelOffset;
			}
		}
		
		int IData.RealTimeHeadPosition
		{
			
			get
			{
				return this.realTime.BufferHead;
			}
		}
		
		/// <summary>
		/// If neither b nor f is set, it always generates. Otherwise it returns when c marks real
		/// data or when g is not set. So after Clear the chart stays empty until ResizeAndRandomize
		/// sets g.
		/// </summary>
		void IDataEx.RandomIfNeeded(RandomFlags randomFlags)
		{
			if ((this.flags & (ResourceMarker.b | ResourceMarker.f)) != 0)
			{
				if ((this.flags & ResourceMarker.c) != 0)
				{
					return;
				}
				if ((this.flags & ResourceMarker.g) == 0)
				{
					return;
				}
			}
			this.flags &= ~ResourceMarker.g;
			this.flags |= ResourceMarker.b;
			this.pendingRandomFlags = RandomFlags.None;
			this.GenerateData(this.seriesCount, this.pointCount);
		}
		
		/// <summary>
		/// Applied to all three arrays so their series stay aligned.
		/// </summary>
		void IDataEx.ReorderSeries(int[] order)
		{
			this.yValues.ReorderSeries(order);
			this.xValues.ReorderSeries(order);
			this.yFromValues.ReorderSeries(order);
		}
		
		void IDataEx.ShiftData(int count)
		{
			this.yValues.ShiftData(count);
			this.xValues.ShiftData(count);
			this.yFromValues.ShiftData(count);
		}
		
		/// <summary>
		/// Null until Compact has run on this instance.
		/// </summary>
		IDataEx IDataEx.CompactedData
		{
			
			get
			{
				return this.compacted;
			}
		}
		
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public int Series
		{
			
			get
			{
				return this.seriesCount;
			}
			// Does not resize. d and i defer the change to CommitChanges or the next array write.
			// c is set even when the value is unchanged.
			set
			{
				if (this.seriesCount != value)
				{
					this.seriesCount = value;
					this.flags |= (ResourceMarker.d | ResourceMarker.i);
					this.RequestRepaint((RepaintFlags)48);
				}
				this.flags |= ResourceMarker.c;
			}
		}
		
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		public int Points
		{
			
			get
			{
				return this.pointCount;
			}
			set
			{
				if (this.pointCount != value)
				{
					this.pointCount = value;
					this.flags |= (ResourceMarker.e | ResourceMarker.i);
					this.RequestRepaint((RepaintFlags)48);
				}
				this.flags |= ResourceMarker.c;
			}
		}
		
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		public IDataArray Y
		{
			
			get
			{
				return this.yValues;
			}
		}
		
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public IDataArray X
		{
			
			get
			{
				return this.xValues;
			}
		}
		
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		public IDataArray YFrom
		{
			
			get
			{
				return this.yFromValues;
			}
		}
		
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		public double this[int series, int point]
		{
			
			get
			{
				return this.yValues[series, point];
			}
			set
			{
				this.yValues[series, point] = value;
			}
		}
		
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public LabelCollection Labels
		{
			
			get
			{
				return (LabelCollection) this.ambient.GetValuesLegend(this, false);
			}
		}
		
		/// <summary>
		/// Passed to SetSize whenever the arrays are resized.
		/// </summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public bool InitializeHidden
		{
			
			get
			{
				return (this.flags & ResourceMarker.k) != 0;
			}
			set
			{
				if (value)
				{
					this.flags |= ResourceMarker.k;
					return;
				}
				this.flags &= ~ResourceMarker.k;
			}
		}
		
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public bool InterpolateHidden
		{
			
			get
			{
				return (this.flags & ResourceMarker.m) != 0;
			}
			set
			{
				if (value)
				{
					this.flags |= ResourceMarker.m;
				}
				else
				{
					this.flags &= ~ResourceMarker.m;
				}
				this.RequestRepaint((RepaintFlags)32);
			}
		}
		
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		public bool AggressiveAllocation
		{
			
			get
			{
				return (this.flags & ResourceMarker.l) != 0;
			}
			set
			{
				if (value)
				{
					this.flags |= ResourceMarker.l;
				}
				else
				{
					this.flags &= ~ResourceMarker.l;
				}
			}
		}
		
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		public bool Compacted
		{
			
			get
			{
				return this.compactedBy != 0.0;
			}
		}
		
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		public double CompactedBy
		{
			
			get
			{
				return this.compactedBy;
			}
			// Only schedules the work; CommitChanges runs Compact.
			set
			{
				this.compactedBy = value;
				this.compactPending = true;
				this.flags |= ResourceMarker.i;
				this.RequestRepaint((RepaintFlags)48);
			}
		}
		
		/// <summary>
		/// Returns false when i shows nothing is pending. A pending compaction runs alone and
		/// returns right after. The flag tests are read before the bits are cleared, and
		/// DataChanged is always sent at the end.
		/// </summary>
		public bool CommitChanges()
		{
			if ((this.flags & ResourceMarker.i) == 0)
			{
				return false;
			}
			if (this.compactPending)
			{
				this.Compact(this.compactedBy);
				return true;
			}
			if ((this.flags & (ResourceMarker.d | ResourceMarker.e)) != 0)
			{
				this.FitArraySize(this.yValues, this.seriesCount - 1, this.pointCount - 1);
			}
			bool bc = (this.flags & (ResourceMarker.d | ResourceMarker.e | ResourceMarker.j)) != 0;
			bool flag = (this.flags & ResourceMarker.h) != 0;
			this.flags &= ~(ResourceMarker.i | ResourceMarker.h | ResourceMarker.j);
			if (bc)
			{
				this.ambient.DataSizeChanged(this);
				this.TrimAllocation();
			}
			if (flag)
			{
				this.ambient.AdjustAxesScale();
			}
			this.ambient.DataChanged(this);
			return true;
		}
		
		/// <summary>
		/// A step of zero undoes compaction. On the original, an empty duplicate is compacted and
		/// given to the ambient, and this instance keeps its values. On the duplicate, the first
		/// loop walks the scale labels to count the groups; each label distance, truncated to int,
		/// is the width of a group of source points. The second loop repeats the walk and fills
		/// each group from the source arrays' CompactFormula.
		/// </summary>
		public void Compact(double step)
		{
			if (step == 0.0)
			{
				this.UndoCompact();
				return;
			}
			((IDataEx) this).RandomIfNeeded(RandomFlags.None);
			this.compactedBy = step;
			this.compactPending = false;
			if (this.source == null)
			{
				this.ambient.UpdateScaleInfo(null, false, Rectangle.Empty);
				this.compacted = this.Duplicate();
				this.compacted.source = this;
				this.compacted.Compact(step);
				this.ambient.SetData(this.compacted);
				this.ambient.DataChanged(this);
				return;
			}
			int sourcePoints = this.source.Points;
			Axis axisX = this.ambient.GlobalAttributes.axisX;
			double start;
			if (this.source.xValues.HasData)
			{
				start = this.source.xValues[0, 0];
			}
			else
			{
				start = axisX.Min;
			}
			// Falls back to zero so that end is finite.
			if (start == double.MaxValue)
			{
				start = 0.0;
			}
			double end = start + sourcePoints;
			bool label = false;
			double state = 0.0;
			ScaleModel scale = axisX.CreateValueSource(this.Ambient.ScaleInfo, this.source);
			double current = scale.GetFirstLabel(start, start, step, ref label);
			int count = 0;
			double position = start;
			int consumed = 0;
			while (consumed < sourcePoints - 1)
			{
				if (current > 0.0)
				{
					consumed += (int) current;
					position += current;
					count++;
				}
				current = scale.GetNextLabel(position, end, out label, out label, ref state);
			}
			position = start;
			int offset = 0;
			current = scale.GetFirstLabel(start, start, step, ref label);
			this.Series = this.source.Series;
			this.Points = count;
			bool hasX = this.source.xValues.HasData;
			if (hasX)
			{
				// Reset to zero by UndoCompact.
				axisX.SetExtraOffset(step);
			}
			CompactFormulaHandler xFormula = this.source.xValues.CompactFormula;
			CompactFormulaHandler yFormula = this.source.yValues.CompactFormula;
			int point = 0;
			while (point < count)
			{
				if (current > 0.0)
				{
					int width = (int) current;
					position += current;
					for (int series = 0; series < this.seriesCount; series++)
					{
						// Without X, a group of width 3 at offset 0 covers source points 0 to 2.
						// With X it covers 0 to 3, and later groups skip their first point: offset
						// 3 gives 4 to 6. last is clamped to the final source point.
						int first = offset;
						if (hasX && first > 0)
						{
							first++;
						}
						int last = offset + width;
						if (!hasX)
						{
							last--;
						}
						last = Math.Min(last, sourcePoints - 1);
						this.yValues[series, point] = yFormula(this.source.Y, series, first, last);
						// Shared X storage is written only once, for series 0.
						if (hasX && (series == 0 || !this.xValues.Shared))
						{
							this.xValues[series, point] = xFormula(this.source.X, series, first, last);
						}
					}
					offset += width;
					point++;
				}
				current = scale.GetNextLabel(position, end, out label, out label, ref state);
			}
			this.RequestRepaint((RepaintFlags)1576992);
		}
		
		/// <summary>
		/// Makes this instance the displayed data again; the compacted copy stays referenced.
		/// </summary>
		public void UndoCompact()
		{
			this.ambient.SetData(this);
			this.compactPending = false;
			this.compactedBy = 0.0;
			this.ambient.GlobalAttributes.axisX.SetExtraOffset(0.0);
			this.ambient.DataChanged(this);
			this.RequestRepaint((RepaintFlags)1576992);
		}
		
		/// <summary>
		/// With AcumScale, the Y axis spans the series totals. With Stacked100, it spans 0 to 100,
		/// or 0 to 1 with percentage labels, and is mirrored below zero if Min was already
		/// negative. In every other case the axes are reset and then expanded value by value.
		/// </summary>
		public void RecalculateScale()
		{
			if (!this.yValues.HasData)
			{
				return;
			}
			if ((this.ambient.ScaleInfo.m_dwTypeProp & GalleryProp.AcumScale) != 0)
			{
				Axis totalAxis = this.ambient.GlobalAttributes.axisY;
				if (totalAxis.AutoScale)
				{
					double max;
					double min;
					((IData) this).GetSeriesTotal(-1, out max, out min);
					totalAxis.Min = min;
					totalAxis.Max = max;
					totalAxis.AutoScale = true;
				}
				return;
			}
			Stacked stacked;
			if ((this.ambient.GlobalAttributes.typeProp & GalleryProp.Stacked) != 0)
			{
				stacked = this.ambient.GlobalAttributes.stacked;
			}
			else
			{
				stacked = Stacked.No;
			}
			if (stacked == Stacked.Stacked100)
			{
				Axis percentAxis = this.ambient.GlobalAttributes.axisY;
				if (percentAxis.AutoScale)
				{
					double max;
					if (percentAxis.LabelsFormat.Format == AxisFormat.Percentage)
					{
						max = 1;
					}
					else
					{
						max = 100;
					}
					if (percentAxis.Min < 0.0)
					{
						percentAxis.Min = -max;
					}
					else
					{
						percentAxis.Min = 0.0;
					}
					percentAxis.Max = max;
					percentAxis.AutoScale = true;
				}
				return;
			}
			this.ambient.ResetAxesScale();
			Dictionary<AxisY, StackSums> dictionary = new Dictionary<AxisY, StackSums>();
			// Stacked series keep running positive and negative sums per Y axis for each point, so
			// the axis reaches the top of the stack. Example: stacked 5, 3 and -2 expand to 5, 8
			// and -2. A non-stacked series replaces that axis's sums with fresh ones.
			for (int j = 0; j < this.pointCount; j++)
			{
				dictionary.Clear();
				for (int k = 0; k < this.seriesCount; k++)
				{
					if (!this.ambient.IsSeriesVisible(k))
					{
						continue;
					}
					AxisX axisX;
					AxisY axisY;
					this.ambient.GetSeriesAxes(k, out axisX, out axisY);
					double value = this.yValues[k, j];
					if (axisY.AutoScale && !DataValues.IsHiddenValue(value))
					{
						StackSums sums;
						if (this.ambient.IsSeriesStacked(k))
						{
							dictionary.TryGetValue(axisY, out sums);
							if (sums == null)
							{
								sums = new StackSums();
								dictionary[axisY] = sums;
							}
							if (value >= 0.0)
							{
								sums.PositiveSum += value;
								axisY.ExpandRange(sums.PositiveSum);
							}
							else
							{
								sums.NegativeSum += value;
								axisY.ExpandRange(sums.NegativeSum);
							}
						}
						else
						{
							dictionary[axisY] = sums = new StackSums();
							if (value >= 0.0)
							{
								sums.PositiveSum = value;
							}
							else
							{
								sums.NegativeSum = value;
							}
							axisY.ExpandRange(value);
							if (this.yFromValues.HasData)
							{
								axisY.ExpandRange(this.yFromValues[k, j]);
							}
						}
					}
					// X expands for every visible series, even when its Y value is hidden or its Y
					// axis is not auto-scaled.
					if (this.xValues.HasData && !DataValues.IsHiddenValue(this.xValues[k, j]))
					{
						axisX.ExpandRange(this.xValues[k, j]);
					}
				}
			}
			this.ambient.AdjustAxesScale();
		}
		
		/// <summary>
		/// Sets f and clears b and c. With g clear, RandomIfNeeded leaves the chart empty. The
		/// repaint bypasses RequestRepaint and the suspend count.
		/// </summary>
		public void Clear()
		{
			this.flags |= ResourceMarker.f;
			this.yValues.Clear();
			this.xValues.Clear();
			this.yFromValues.Clear();
			this.realTime.ResetBuffer();
			this.seriesCount = (this.pointCount = 0);
			this.flags &= ~(ResourceMarker.b | ResourceMarker.c);
			this.ambient.ResetAxesScale();
			this.ambient.Repaint((RepaintFlags)4096);
		}
		
		/// <summary>
		/// The count drops first, then the arrays and the ambient's series attributes lose the same
		/// index. The repaint bypasses the suspend count.
		/// </summary>
		public void RemoveSeries(int seriesIndex)
		{
			if (seriesIndex >= this.seriesCount)
			{
				throw new ArgumentOutOfRangeException("seriesIndex");
			}
			this.seriesCount--;
			this.yValues.RemoveSeries(seriesIndex);
			this.xValues.RemoveSeries(seriesIndex);
			this.yFromValues.RemoveSeries(seriesIndex);
			this.ambient.RemoveSeriesAttributes(seriesIndex);
			this.ambient.Repaint((RepaintFlags)1052704);
		}
		
		/// <summary>
		/// A class, so the instance fetched by TryGetValue is updated in place inside the
		/// dictionary.
		/// </summary>
		private class StackSums
		{
			public double NegativeSum;

			public double PositiveSum;
		}
	}
}
