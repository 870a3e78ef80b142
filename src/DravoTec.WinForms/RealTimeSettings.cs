using System;
using DravoTec.WinForms.Internal;

namespace DravoTec.WinForms
{
	/// <summary>
	/// Specifies real-time mode settings.
	/// </summary>
	public class RealTimeSettings : DravoTec.WinForms.Internal.IPersistable
	{
		private DravoTec.WinForms.Internal.IDataEx _data;
		private DravoTec.WinForms.Internal.IDataAmbient _ambient;
		private Line _loopMarker;
		private int _bufferSize;
		private RealTimeMode _mode;
		private int _head;
		private int _addedPoints;
		private int _dataOffset;
		private int _labelOffset;
		private RealTimeFlags _flags;
		private int _visibleSeriesCount;

		public RealTimeSettings()
		{
		}

		internal RealTimeSettings(DataValues data)
		{
			this.Attach(data);
		}

		internal void Attach(DataValues data)
		{
			_data = data;
			_ambient = data.Ambient;
		}

		void DravoTec.WinForms.Internal.IPersistable.Serialize(bool reading, DravoTec.WinForms.Internal.IPersistBase ar)
		{
			ar.Serialize("BufferSize", ref _bufferSize, 0);
			ar.Serialize("BufferHead", ref _head, 0);
			ar.Serialize("AddedPoints", ref _addedPoints, 0);
			ar.Serialize("DataOffset", ref _dataOffset, 0);
			ar.Serialize("LabelOffset", ref _labelOffset, 0);
			_mode = (RealTimeMode)ar.Serialize("Mode", _mode, RealTimeMode.Scroll);
			_flags = (RealTimeFlags)ar.Serialize("Flags", _flags, RealTimeFlags.None);
            _loopMarker = (Line)ar.Serialize("LoopMarker", _loopMarker, "Line", 0);
		}

		internal void ResetBuffer()
		{
            // Offsets and head restart at zero before the flag is cleared, so the shift check
            // below still sees the old full state.
            _head = _dataOffset = _labelOffset = 0;

			// When points were being added at the start and the buffer had not wrapped, existing
			// values are shifted by the pending count.
			if ((_flags & RealTimeFlags.AddingAtStart)!=0 && (_flags & RealTimeFlags.IsBufferFull)==0)
				_data.ShiftData(_addedPoints);

			// Within an add session (a resize left pending by Series or Points, applied by its first
			// value) the full state stays: BeginAddData capped the points by it, and the session's
			// other values are placed by it.
			if (!AddingValues)
				_flags &= ~RealTimeFlags.IsBufferFull;
		}


		// Returns offset of newItem from the beginning of the internal buffer.
		internal int GetBufferIndex(int itemNumber, bool rawMode)
		{
			if (rawMode) return itemNumber;

			// Rotates by the head: buffer size 10, head 7, item 5 gives (5 + 7) % 10 = 2. Requires
			// a nonzero buffer size.
			return (itemNumber + _head) % _bufferSize;
		}
	
		// Changes a point number to its position in the internal buffer

		internal int ResolvePointIndex(int point)
		{
			// Without a rolling buffer there is no wrap, so the point is only offset by the point
			// count saved in BeginAddData.
			if (_bufferSize == 0)
				return point + _visibleSeriesCount;

			bool isFullBuffer = (_flags & RealTimeFlags.IsBufferFull)!=0;
			int index;

			// Point numbers beyond the buffer wrap around, so point 12 in a buffer of 10 resolves
			// as point 2.
			point %= _bufferSize;

			if ((_flags & RealTimeFlags.AddingAtEnd)!=0)
			{
				if (isFullBuffer)
					index = point;
				else
					index = _visibleSeriesCount + point;
			}
			else if ((_flags & RealTimeFlags.AddingAtStart)!=0 && isFullBuffer)
			{
				// Prepending into a full buffer reverses the order: size 10, point 3 gives 6.
				index = _bufferSize - point - 1;
				if (index < 0)
					index += _bufferSize;
			}
			else
				index = point;

			return GetBufferIndex(index, false);
		}

		internal bool AddingValues
		{
			get
			{
				return (_flags & (RealTimeFlags.AddingAtEnd | RealTimeFlags.AddingAtStart))!=0;
			}
		}
	
		internal int BufferHead
		{
			get
			{
				return _head;
			}
		}

		internal int DataOffset
		{
			get
			{
				return _dataOffset;
			}
		}

		internal int LabelOffset
		{
			get
			{
				return _labelOffset;
			}
		}

		private void Repaint(DravoTec.WinForms.Internal.RepaintFlags flags)
		{
            if (_ambient != null)
                _ambient.Repaint(flags);
        }

		/// <summary>
		/// Specifies the maximum number of points a series contains when in RealTime mode.
		/// </summary>
		public int BufferSize
		{
			set
			{
				// Changing the size clears all data; the series count is kept and the point count
				// is capped at a nonzero new size.
				_bufferSize = value;

				/* remember */
				int s = _data.Series;
				int p = _data.Points;

				/* reset */
				_data.SuspendUpdate();
				_data.Clear();

				/* restore */
				_data.Series = s;
				_data.Points = _bufferSize == 0 ? p : System.Math.Min(p, _bufferSize);
				_data.ResumeUpdate ();

				/* finish */
				this.Repaint((DravoTec.WinForms.Internal.RepaintFlags)1052704);
			}
			get
			{
				return _bufferSize;
			}
		}

		/// <summary>
		/// Specifies the behavior of real-time operations.
		/// </summary>
		public RealTimeMode Mode
		{
			set
			{
				_mode = value;
				this.Repaint((DravoTec.WinForms.Internal.RepaintFlags)32);
			}
			get
			{
				return _mode;
			}
		}

		/// <summary>
		/// Controls the vertical line visible on the plotting area when in loop mode. The X position
		/// is specified by <see cref="DataAttributes.Position">Position</see> property
		/// for DataAttributes and synchronizes with the new point that will be displayed.
		/// </summary>
		public Line LoopMarker
		{
			get
			{
				if (_loopMarker == null)
					_loopMarker = new Line(_ambient, (DravoTec.WinForms.Internal.ElementColor)6);
				return _loopMarker;
			}
		}

		public bool IsBufferFull
		{
			get
			{
				return (_flags & RealTimeFlags.IsBufferFull)!=0;
			}
		}

		public bool FastScroll
		{
			get
			{
				return (_flags & RealTimeFlags.FastScroll)!=0;
			}
			set
			{
				if (value) _flags |= RealTimeFlags.FastScroll;
				else _flags &= ~RealTimeFlags.FastScroll;
				Repaint((DravoTec.WinForms.Internal.RepaintFlags)48);
			}
		}

		// AddData

		public void BeginAddData(int points, RealTimeAction action)
		{
			// A second Begin without End throws, so the adding flags mark an open add session.
			if ((_flags & (RealTimeFlags.AddingAtEnd | RealTimeFlags.AddingAtStart))!=0)
				throw new System.InvalidOperationException("BeginAddData and EndAddData must be called in pairs");

			_flags |= action == RealTimeAction.Append ? RealTimeFlags.AddingAtEnd : RealTimeFlags.AddingAtStart;
			// Remembers the point count before the add, used to resolve indexes while adding.
			_visibleSeriesCount = _data.Points;
			_addedPoints = points;
			points += _visibleSeriesCount;

			if (_bufferSize != 0)
			{
				// Once the requested total exceeds the buffer, the buffer is marked full and the
				// point count stays at the buffer size.
				if (points > _bufferSize)
				{
					_flags |= RealTimeFlags.IsBufferFull;
					points = _bufferSize;
				}
			}
			_data.Points = points;
			// Updates stay suspended until EndAddData resumes them.
			_data.SuspendUpdate();
		}

		public void EndAddData(bool scrollLabels, bool scrollToEnd)
		{
			if ((_flags & (RealTimeFlags.AddingAtEnd | RealTimeFlags.AddingAtStart))==0)
				throw new System.InvalidOperationException("BeginAddData and EndAddData must be called in pairs");

			bool isFullBuffer = (_flags & RealTimeFlags.IsBufferFull)!=0;
			bool atEnd = (_flags & RealTimeFlags.AddingAtEnd)!=0;
			int i0 = _head;

			// move the buffer head pointer
			if (isFullBuffer)
			{
				// Appending moves the head forward by the added count; prepending moves it back,
				// adding the buffer size first to keep the result non-negative.
				if (atEnd)
					_head = (i0 + _addedPoints) % _bufferSize;
				else
					_head = (i0 + _bufferSize - _addedPoints) % _bufferSize;
			}

			bool scrolled = true;
			Axis axis = _ambient.GlobalAttributes.axisX;

			// Scrolling or a full buffer means only the changed area is repainted, unless the
			// branch below scrolls to the end.
			if (axis.ScrollSize != 0 || isFullBuffer)
			{
				scrolled = false;

				if (_mode == RealTimeMode.Loop)
				{
					int markerSize = 0;
					// The marker size widens the invalidated area by one extra pixel, or by the
					// loop marker width if a marker exists.
					if ((_ambient.GlobalAttributes.typeProp & GalleryProp.Marker)!=0)
					{
						markerSize = _ambient.GlobalAttributes.markerSize;
						if (_loopMarker == null)
							markerSize++;
						else
							markerSize += _loopMarker.Width;
					}

					// In loop mode the repainted points start at the old head when appending and
					// at the new head when prepending.
					int point = atEnd ? i0 : _head;
					for (int j = 0; j < _addedPoints; j++, point++)
						_ambient.InvalidatePoint(point, _ambient.GlobalAttributes.typeProp, true, scrollLabels, markerSize);
				}
				else if (isFullBuffer)
				{
					// Shift existing points
					_dataOffset += _addedPoints;
					if (atEnd)
						_ambient.ScrollPlotArea(_addedPoints, scrollLabels, false);
					else
						_ambient.ScrollPlotArea(-_addedPoints, scrollLabels, false);

					if (scrollLabels)
						_labelOffset = _dataOffset;

					if (scrollToEnd)
						axis.ScrollPosition = atEnd ? axis.ScrollSize : 0;
				}
				else if (scrollToEnd)
				{
					axis.ScrollPosition = atEnd ? axis.ScrollSize + _addedPoints : 0;
					scrolled = true;
				}
			}

			// Ends the add session so the next BeginAddData is accepted.
			_flags &= ~(RealTimeFlags.AddingAtStart | RealTimeFlags.AddingAtEnd);
			_addedPoints = 0;
			_data.ResumeUpdate();

			if (scrolled)
				Repaint((DravoTec.WinForms.Internal.RepaintFlags)288);
			else
				Repaint(0);
		}
	}
}
