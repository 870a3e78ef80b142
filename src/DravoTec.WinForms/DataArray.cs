/*
 * Stores chart values in a jagged array indexed by series and then point. The array is sized
 * through SetSize and read or written through indexers that map point positions via the owning
 * IDataEx. A write first asks the owner to adjust the size, then stores the value and reports it
 * to the owner. A shared array holds one series that every series index reads from; writing to any
 * series above 0 ends sharing.
 */
namespace DravoTec.WinForms
{
	using System;
	using DravoTec.WinForms.Internal;

	public class DataArray : IDataArrayEx, IPersistable
	{   // fields
		/// <summary>
		/// Marker for a missing value: reads past the stored size return it, and SetSize writes it
		/// into new slots when allocHidden is set.
		/// </summary>
		private const double NullValue = 1e108;
		private IDataEx m_data;
		private double[][] m_adData;
		private bool m_isXValue;
		private CompactFormulaHandler m_compactFormula;
		private Int32 m_nSeries;
		private Int32 m_nPoints;
		private bool m_shared;

		// construction
		public DataArray()
		{
			m_compactFormula = CompactFormulas.Last;
		}

		protected internal DataArray(IDataEx data, bool isXValue) : this()
		{
			this.m_data = data;
			// Arrays of X values start out shared.
			this.m_isXValue = isXValue; this.m_shared = m_isXValue;
		}

		// IPersistable
		void IPersistable.Serialize(bool bSave, IPersistBase p)
		{
			m_adData = (double[][])p.Serialize("Data", m_adData, null, ObjFlags.Array);
			p.Serialize("IsXValue", ref this.m_isXValue, false);
			p.Serialize("Shared", ref this.m_shared, false);
			if (!bSave)
			{
				// After loading, the series count is the outer length and the point count is taken
				// from the first row.
				if (m_adData != null && m_adData.Length > 0)
				{
					m_nSeries = m_adData.Length; m_nPoints = m_adData[0].Length;
				}
				else
					m_nPoints = m_nSeries = 0;
			}
		}

		// IDataArrayEx
		public void SetSize(int seriesCount, int pointCount, bool allocHidden)
		{
			if (this.m_shared)
				seriesCount = 1;	// shared arrays hold a single series
			// Unchanged sizes keep the current storage. Otherwise the first min(old, new) rows are
			// kept: as they are if the point count is the same, or else copied into rows of the
			// new length, with added points set to the marker when allocHidden is set. For
			// example, going from 2x3 to 3x5 copies 3 points per row, fills points 3 and 4, then
			// adds row 2.
			if (seriesCount == m_nSeries && pointCount == m_nPoints)
				return;
			double[][] tmp = m_adData;
			m_adData = new double[seriesCount][];
			Int32 nMin = 0;
			Int32 nMinPoints = 0;
			if (tmp != null)
			{   //  keep the existing series
				nMin = Math.Min(seriesCount, m_nSeries);
				nMinPoints = Math.Min(pointCount, m_nPoints);
				if (pointCount == m_nPoints)
				{
					for (Int32 i = 0; i < nMin; i++)
						m_adData[i] = tmp[i];
				}
				else
				{   //  adjust # points
					for (Int32 i = 0; i < nMin; i++)
					{
						m_adData[i] = new double[pointCount];
						for (Int32 j = 0; j < nMinPoints; j++)
							m_adData[i][j] = tmp[i][j];
						if (allocHidden)
							for (Int32 j = nMinPoints; j < pointCount; j++)
								m_adData[i][j] = NullValue;
					}
				}
			}
			//  add the new series
			for (Int32 j = nMin; j < seriesCount; j++)
			{
				m_adData[j] = new double[pointCount];
				if (allocHidden)
					for (Int32 i = 0; i < pointCount; i++)
						m_adData[j][i] = NullValue;
			}
			m_nSeries = seriesCount; m_nPoints = pointCount;
		}

		void IDataArrayEx.ReorderSeries(Int32[] order)
		{
			if (this.m_adData == null || this.m_shared)
				return;
			double[][] tmp = m_adData;
			// order[i] names the old row that moves to position i, so order needs m_nSeries valid
			// entries; the series count stays the same.
			m_adData = new double[m_nSeries][];
			for (int i = 0; i < this.m_nSeries; i++)
				this.m_adData[i] = tmp[order[i]];
		}

		void IDataArrayEx.RemoveSeries(Int32 nSeries)
		{
			// An index at or past the count is ignored; later rows move down by one, so removing
			// series 1 of 3 leaves old rows 0 and 2.
			if (nSeries >= this.m_nSeries)
				return;
			double[][] tmp = this.m_adData;
			this.m_adData = new double[this.m_nSeries - 1][];
			for (int i = 0; i < nSeries; i++)
				this.m_adData[i] = tmp[i];
			for (int i = nSeries + 1; i < this.m_nSeries; i++)
				this.m_adData[i - 1] = tmp[i];
			this.m_nSeries--;
		}

		IDataEx IDataArrayEx.Data 
		{
			get { return this.m_data; }
			set { this.m_data = value; }
		}

		void IDataArrayEx.ShiftData(Int32 nShift)
		{   // shift points to the right by nShift points
			int pointCount = this.m_data.Points;
			if (this.m_adData == null)
				return;
			// Copies from the end backwards so no value is overwritten before it moves; slots
			// below nShift keep their old values, and the owner's point count sets the range.
			for (int s = 0; s < this.m_nSeries; s++)
				for (int p = pointCount - 1; p >= nShift; p--)
					this.m_adData[s][p] = this.m_adData[s][p - nShift];
		}

		// public properties
		public Double this[Int32 series, Int32 point]
		{
			get
			{
				// A read with no storage throws, while an index past the stored size returns the
				// marker; the point is mapped through GetPointIndex before lookup.
				if (m_adData == null)
					throw new ArgumentOutOfRangeException("series");
				if (this.m_shared)
					series = 0;
				if (series >= m_nSeries || point >= m_nPoints)
					return NullValue;
				return m_adData[series][m_data.GetPointIndex(point)];
			}
			set
			{
				// The point offset is converted by the owner, and AdjustSize may resize this array
				// before storing. FitNewValue is called even when there is no storage.
				if (series > 0)
					this.m_shared = false;
				point = this.m_data.GetPointIndexFromOffset(point); 
				this.m_data.AdjustSize(this, series, point);
				if (m_adData != null)
					m_adData[series][point] = value;
				m_data.FitNewValue(series, point, m_isXValue, value);
			}
		}
		
		public Double this[Int32 point]
		{
			// The single-index form reads and writes series 0.
			get { return this[0, point]; }
			set { this[0, point] = value; }
		}
		
		public void Clear()
		{
			m_adData = null; m_nSeries = m_nPoints = 0;
		}
		
		public Boolean HasData
		{
			get { return m_adData != null; }
		}

		public CompactFormulaHandler CompactFormula
		{
			get { return this.m_compactFormula; }
			set { this.m_compactFormula = value; }
		}

		public Boolean Shared
		{
			get { return this.m_shared; }
			set
			{
				this.m_shared = value;
				// Setting the flag either way with data present resizes to one series, keeping
				// only series 0.
				if (m_adData != null)
					SetSize(1, m_nPoints, true);
			}
		}
	}
}
