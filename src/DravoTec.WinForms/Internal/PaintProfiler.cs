/*
 * Keeps static counts of the brushes, pens, rectangle and polygon fills and draws made during a
 * paint, plus the paint's start time. Every method carries Conditional("DEBUGPAINT"), so calls to
 * them compile away unless the calling code defines that symbol.
 */
using System;
using System.Diagnostics;

namespace DravoTec.WinForms.Internal
{
	public sealed class PaintProfiler
	{
		static int _totalRectangleFill = 0;
		static int _totalRectangleDraw = 0;
		static int _totalPolygonFill = 0;
		static int _totalPolygonDraw = 0;
		static int _totalBrush = 0;
		static int _totalPen = 0;
		static DateTime _time;

		/// <summary>
		/// Resets all six counters and records the start time; call it before a paint so the totals
		/// cover only that paint.
		/// </summary>
		[Conditional("DEBUGPAINT")]
		static public void Start()
		{
			_totalRectangleFill = 0;
			_totalRectangleDraw = 0;
			_totalPolygonFill = 0;
			_totalPolygonDraw = 0;
			_totalPen = 0;
			_totalBrush = 0;
			_time = DateTime.Now;
		}

		[Conditional("DEBUGPAINT")]
		static public void End()
		{
			TimeSpan ts = DateTime.Now.Subtract(_time);
		}

		[Conditional("DEBUGPAINT")]
		static public void NewBrush()
		{
			_totalBrush++;
		}

		[Conditional("DEBUGPAINT")]
		static public void NewPen()
		{
			_totalPen++;
		}

		[Conditional("DEBUGPAINT")]
		static public void NewRectangleFill()
		{
			_totalRectangleFill++;
		}

		[Conditional("DEBUGPAINT")]
		static public void NewRectangleDraw()
		{
			_totalRectangleDraw++;
		}

		[Conditional("DEBUGPAINT")]
		static public void NewPolygonFill()
		{
			_totalPolygonFill++;
		}

		[Conditional("DEBUGPAINT")]
		static public void NewPolygonDraw()
		{
			_totalPolygonDraw++;
		}
	}
}
