//
//	This is a gallery you can use to represent a graphical version of your data which is
//	weighted or "treed". Each data element is displayed as a weighted rectangle which is 
//	placed either in a squarified or naive layout. 
//
using System;
using System.Drawing;
using DravoTec.WinForms;
using DravoTec.WinForms.Internal;

namespace DravoTec.WinForms.Galleries
{
	/// <summary>
	/// The TreeMap class is a Chart gallery type extension that allows the visualisation
	/// of data in a tree map format. Each data element is represented by a rectangle that
	/// takes up an area in the plotting area relative to its data value. The rectangles can
	/// either be rendered in a naive layout or a squarified layout.
	/// </summary>
	public class TreeMap : IExtensionX, IGalleryType, IPersistable
	{
		#region Fields 

		// renderer for the correct layout 
		private LayoutStrategy _renderer; 
		private double _randomSeed;
		private bool[] _randomHorizontal;

		// determines whether each rectangle is placed at the start or at the end of the
		// remaining area by a random choice
		private bool _randomLocations;
		private TreeMapLayout _layout;


		#endregion Fields 


		#region Constructors (1) 

		/// <summary>
		/// Initializes the gallery extension with default values.
		/// </summary>
		public TreeMap()
		{
			// This goes through the property so that a renderer exists before the first paint.
			Layout = TreeMapLayout.Squarified;
			_randomLocations = false;
		}

		#endregion Constructors 


		#region Properties (2) 

		/// <summary>
		/// Decides randomly for each rectangle whether it is placed at the start or at the
		/// end of the remaining area. The random choices are kept until the size of the
		/// plotting area or the number of points changes, so repainting does not make the
		/// chart jump around.
		/// </summary>
        public bool RandomLocations
		{
			get { return _randomLocations; }
			set { _randomLocations = value; }
		}


		/// <summary>
		/// Determines which layout to use when painting the gallery.
		/// </summary>
        public TreeMapLayout Layout
		{
			get { return _layout; }
			set { 
				_layout = value; 
	  			// Only the two defined layouts create a renderer; any other value keeps the
	  			// previous one.
	  			switch (_layout) {
     				case TreeMapLayout.Squarified:
						_renderer = new SquarifiedLayout();
						break; 
    				case TreeMapLayout.Naive:
						_renderer = new NaiveLayout();
						break; 
				}
			}
		}


		#endregion Properties 


		#region Methods 

		#region Public 

		bool IExtensionX.Attach(IContainerX owner)
		{
			return true;
		}

		ExtensionInfo IExtensionX.ExtensionInfo
		{
			get {
				ExtensionInfo i = new ExtensionInfo();
				i.Name = "Squarified Trees";
				return i;
			}
		}

		bool IExtensionX.InitializeCommands(CommandCollection commands)
		{
			return true;
		}

		/// <summary>
		/// Called by a snap-in that extends Chart to derive names of Chart UI objects for 
		/// the specific snap-in. This gallery provides none.
		/// </summary>
		/// <param name="args">An array of strings to pass to the extension.</param>
		IUIObject IExtensionX.GetUIObjectFromString(string[] args)
		{
			return null;
		}

		object IGalleryType.GetAttr(int series, GalleryAttribute attr, object param1,
			PaintMarkBase pmb)
		{
			switch(attr)
			{
				case GalleryAttribute.BarOuterGap:
					// One pixel of outer gap.
					return (int)1;
			}			
			return null;
		}

		int IGalleryType.GetNumSeries(int numSeries)
		{
			// The gallery always paints exactly one series.
			return 1;
		}


		GalleryProp IGalleryType.GetProperties(int series)
		{
			return (GalleryProp)
				(
					(1 << 0)	|
					(1 << 8)	|
					(1 << 13)	|
					(1 << 17)	|
					(1 << 23)	|
					(1 << 27));
		}

		#endregion Public 

		#region Private 

		void IGalleryType.Paint(int series, PaintMarkBase pm, 
			out int indexLowestYGroup, out int totalYGroups)
		{
			PercLabelInfo pi;
			int n;

			indexLowestYGroup = 1;
			totalYGroups = 0;

			pm.InitPercentageLabel(out pi);
			
			IData data = pm.m_scaleInfo.m_data;
			n = data.Points;

			bool hidePointLabels = false;

			// While hit-testing, the point range is set to cover the whole series from the first
			// point. A paint starts on the first point too: in a grid of several series, the
			// series painted before this one left the current point on its last point.
			if (pm.m_bDetecting)
			{
				pm.m_pointSign = +1;
				pm.m_currentPoint = 0;
				pm.m_firstPoint = 0;
				pm.m_lastPoint = n - 1;
			}
			else
				pm.m_currentPoint = pm.m_firstPoint;

			// The region starts as the whole plot rectangle, with the series total as the value
			// still to place.
			LayoutRegion treeMapParams = new LayoutRegion(pm, n);

			if (_randomLocations)
				InitNaiveRenderer(ref treeMapParams, pm);

			_renderer.Begin(ref treeMapParams, pm);

			for (int i = 0; i < n; i++)
			{
				pm.BeginLoop();

				// Negative values are sized by their magnitude.
				double dPoint = Math.Abs(pm.m_dMarkerValue);
				treeMapParams.Sum = dPoint;

				// empty and hidden points take no area; the cursor still moves on to the next point
				if (treeMapParams.Sum == 0 || pm.m_hidden)
				{
					pm.EndLoop(0, 1);
					continue;
				}

				treeMapParams.Ratio = treeMapParams.Sum / treeMapParams.Total;

				if (_randomLocations)
					treeMapParams.Ascending = _randomHorizontal[i];

				// The last point takes the whole free rectangle, so pixels lost to integer
				// truncation in earlier slices never leave a gap.
				if (pm.m_currentPoint != pm.m_lastPoint)
					_renderer.Arrange(ref treeMapParams);
				else
					treeMapParams.Slice = treeMapParams.Remaining;

				// Area and Total shrink together, so the next Ratio is the point's share of what
				// is still unplaced and of the free rectangle. With values 50, 30 and 20, the
				// ratios are 50/100, then 30/50, then 20/20.
				treeMapParams.Area = treeMapParams.Area 
					- treeMapParams.Area * treeMapParams.Ratio;
				treeMapParams.Total -= treeMapParams.Sum;


				// select point for colors
				pm.SelectPoint(pm.m_currentSeries, pm.m_currentPoint, false);
				pm.CreateGDIObjects(true);
				//refresh UI object 
				pm.SelectSeriesPointUIObject(pm.m_currentSeries, pm.m_currentPoint);

				// fill in the rectangle, since we already have our color information 
				pm.m_gx.FillRectangle(pm.m_brushFill, treeMapParams.Slice);
				pm.m_gx.DrawRectangle(pm.m_penBorder, treeMapParams.Slice);

				// Stops at the hit point; the remaining points are neither drawn nor tested.
				if (pm.m_bDetecting && pm.DetectCheck())
				{
					// the point was hit, stop here
					hidePointLabels = true;
					break;
				}

				pm.EndLoop(0, 1);
			}

			_renderer.End(ref treeMapParams, pm);

			// A hit returns before the point counters are adjusted and reports no Y groups.
			if (hidePointLabels)
			{
				totalYGroups = 0;
				indexLowestYGroup = 0;
				return;
			}

			// The paint loop is counted as a single value of the series, and the current point is
			// left at the end.
			pm.m_nValues -= n - 1;
			pm.m_currentPoint = pm.m_lastPoint;

		}
		
		void IGalleryType.Reset()
		{
		}


		#endregion Private 

		#region Persistable 

	    void IPersistable.Serialize(bool write, IPersistBase persistBase)
	    {
			persistBase.Serialize("RandomLocations", ref _randomLocations, false);
            // Squarified is the default, matching the constructor.
            TreeMapLayout layout = (TreeMapLayout)persistBase.Serialize("Layout", (Enum)_layout, (Enum)TreeMapLayout.Squarified);
			// Assigning the property on read rebuilds the renderer for the loaded layout.
			if (!write)
				Layout = layout;
	    }


		#endregion Persistable 


		#region Helper 

		private void InitNaiveRenderer(ref LayoutRegion treeMapParams, PaintMarkBase pm)
		{
			// set up the random stuff
			Random rnd;
			// While hit-testing, random choices are drawn only when there are none for these
			// points yet (the mouse came before the paint); otherwise detection walks the same
			// layout that was painted.
			if (!pm.m_bDetecting || _randomHorizontal == null
				|| _randomHorizontal.Length != treeMapParams.ItemCount)
			{
				if (_randomHorizontal == null || _randomHorizontal.Length != treeMapParams.ItemCount 
					|| _randomSeed != treeMapParams.Area)
				{
					rnd = new Random();
					_randomSeed = treeMapParams.Area;
					_randomHorizontal = new bool[treeMapParams.ItemCount];
					for (int i = 0; i < treeMapParams.ItemCount; ++i)
					{
						_randomHorizontal[i] = rnd.Next(2) == 0;
					}
				}
			}
		}

		#endregion 

		#endregion Methods 
	} // end of class TreeMap


	/// <summary>
	/// The placement state shared between the paint loop and the layout; it is passed by ref so
	/// changes persist across points.
	/// </summary>
	internal struct LayoutRegion
	{
		public Rectangle Remaining;							// area still free for the next points
		public Rectangle Slice;								// Rectangle to Paint on
		public double Area; 
		public double Total;	
		public double Ratio;								// Sum / Total
		public double Sum;
		public bool Ascending;								// place at the start or at the end of the remaining area
		public int ItemCount;

		public LayoutRegion(PaintMarkBase pm, int itemCount)
		{
			Remaining = pm.m_rcChart;
			ItemCount = itemCount;

			Slice = new Rectangle();
			Area = Remaining.Width * Remaining.Height;
			Total = pm.m_dTotalSeries;
			Ratio = 0;
			Sum = 0;
			Ascending = true;
		}
	}

	#region Renderers 

	/// <summary>
	/// Begin and End wrap one paint; Arrange is called once per drawn point, in order.
	/// </summary>
	abstract class LayoutStrategy
	{
		// Initializes the layout before the first point is placed
		public virtual void Begin(ref LayoutRegion p, PaintMarkBase pm)
		{
		}

		public virtual void End(ref LayoutRegion p, PaintMarkBase pm)
		{
		}

		// places the current point in p.Slice and shrinks p.Remaining
		public abstract void Arrange(ref LayoutRegion p);
	}

	class NaiveLayout : LayoutStrategy
	{
		// this renderer uses that normal naive tree map Paint
		
		public override void Arrange(ref LayoutRegion p)
		{
			p.Slice.Location = p.Remaining.Location;

            if (p.Remaining.Width > p.Remaining.Height)
			{
				// create vertical rectangle - full height, percentage of the width
				p.Slice.Height = p.Remaining.Height;
				// Truncated to whole pixels; the leftover stays in Remaining.
				p.Slice.Width = (int)(p.Remaining.Width * p.Ratio); 
				if (p.Ascending)
					p.Remaining.X += p.Slice.Width;
				else
					p.Slice.X = p.Remaining.Right - p.Slice.Width;
				p.Remaining.Width -= p.Slice.Width;
            }
            else
			{
         		// create horizontal rectangle - full width, percentage of the height
				p.Slice.Width = p.Remaining.Width;
				p.Slice.Height = (int)(p.Remaining.Height * p.Ratio); 
				if (p.Ascending)
					p.Remaining.Y += p.Slice.Height;
				else
					p.Slice.Y = p.Remaining.Bottom - p.Slice.Height;
				p.Remaining.Height -= p.Slice.Height;
			}
		}
	}

	/// <summary>
	/// Determines which layout the TreeMap uses while rendering.
	/// </summary>
	public enum TreeMapLayout
	{
		/// <summary>
		/// Every point takes a slice across the longer side of the remaining area.
		/// </summary>
		Naive,
		/// <summary>
		/// Points are grouped in rows whose rectangles are kept as near to a square as possible.
		/// </summary>
		Squarified,
	}

	/// <summary>
	/// Groups consecutive points into rows along the shorter side of the free area. A row grows
	/// while its worst aspect ratio keeps improving.
	/// </summary>
	class SquarifiedLayout : LayoutStrategy
	{
		#region Fields 

		private int elementCounter;				// index of the point to place next
		private int rowStart;					// index of the first point of the current row
		private int currentRectCount;			// number of points in the current row
		private int currentRectDrawingLength;	// thickness of the current row
		private double rowValue;				// sum of the values in the current row
		private int position;					// where the next rectangle of the row starts
        private int width;						// length of the side the row is laid along
		private int remainingLength;			// length of the row not yet used
		private bool ascending;
		private bool rowWide;					// the current row runs across a wide free area
		private int ser;						// Current series being painted 
		private double[] yArrayData;			// magnitudes of the drawn (non-empty, visible) points
		private double aspectRatio;				// area per value unit
		private int _elementNumber;				// number of all elements to paint

        #endregion Fields 


		#region Methods 

		#region Public 

		/// <summary>
		/// Initializes the internal variables.
		/// </summary>
		public override void Begin(ref LayoutRegion p, PaintMarkBase pm)
		{
			ser = pm.m_currentSeries;
			// Only the points the paint loop draws are laid out, by magnitude, so the element
			// counter stays in step with the calls to Arrange.
			IData data = pm.m_scaleInfo.m_data;
			System.Collections.Generic.List<double> values = new System.Collections.Generic.List<double>();
			for (int i = 0; i < p.ItemCount; i++)
			{
				double value = Math.Abs(data.Y[ser, i]);
				if (value != 0 && !data.IsHidden(ser, i))
					values.Add(value);
			}
			yArrayData = values.ToArray();
			// Area per unit of value. For example, a 400x300 plot with a total of 600 gives 200
			// px² per unit.
			aspectRatio = p.Area / p.Total;
			_elementNumber = yArrayData.Length;

			elementCounter = 0;
			currentRectCount = 0;
			rowStart = 0;
		}

		public override void End(ref LayoutRegion p, PaintMarkBase pm)
		{
			// Drops the data reference between paints.
			yArrayData = null;
		}

		/// <summary>
		/// Places the current point in its row, starting a new row when the last one is full.
		/// </summary>
		public override void Arrange(ref LayoutRegion p)
		{
			int length;

			// A new row begins once every point counted for the current row has been placed.
			if (elementCounter - rowStart >= currentRectCount)
			{
				// start a new row along the shorter side
				rowWide = p.Remaining.Width > p.Remaining.Height;
				rowStart = elementCounter;
				ascending = p.Ascending;
				currentRectCount = LayoutRow(elementCounter, p.Remaining);

				if (rowWide)
				{
					p.Slice.Width = currentRectDrawingLength;
					if (ascending)
					{
						position = p.Remaining.Top;
						p.Slice.X = p.Remaining.X;
					}
					else
					{
						position = p.Remaining.Bottom;
						p.Slice.X = p.Remaining.Right - currentRectDrawingLength;
					}
				}
				else
				{
					p.Slice.Height = currentRectDrawingLength;
					if (ascending)
					{
						position = p.Remaining.Left;
						p.Slice.Y = p.Remaining.Y;
					}
					else
					{
						position = p.Remaining.Right;
						p.Slice.Y = p.Remaining.Bottom - currentRectDrawingLength;
					}
				}
				// LayoutRow's trial runs changed remainingLength, so it is reset before the real
				// rectangles of the row are measured.
				remainingLength = width;
			}
			bool wide = rowWide;

			length = StripSize(elementCounter, elementCounter - rowStart, currentRectCount);

			if (wide)
			{
				p.Slice.Height = length;
				if (ascending)
				{
					p.Slice.Y = position;
					position += length;
				}
				else
				{
					position -= length;
					p.Slice.Y = position;
				}
			}
			else
			{
				p.Slice.Width = length;
				if (ascending)
				{
					p.Slice.X = position;
					position += length;
				}
				else
				{
					position -= length;
					p.Slice.X = position;
				}
			}

			elementCounter++;

			// The row is taken off the free area when all its points are placed. The next point
			// being the last one also ends the row here, because that point fills Remaining
			// directly: Remaining is then the rest of this row, or the area beyond it.
			if (elementCounter - rowStart < currentRectCount && elementCounter != _elementNumber - 1)
				return;

			// The last point belongs to this row: the free area becomes the rest of the row.
			if (elementCounter - rowStart < currentRectCount)
			{
				if (wide)
					p.Remaining = new Rectangle(p.Slice.X, ascending ? position : p.Remaining.Top, currentRectDrawingLength, remainingLength);
				else
					p.Remaining = new Rectangle(ascending ? position : p.Remaining.Left, p.Slice.Y, remainingLength, currentRectDrawingLength);
				return;
			}

			// the row is complete - take it off the remaining area
			if (wide)
			{
				// When the row was placed at the far end, only the size shrinks and the free area
				// keeps its origin.
				p.Remaining.Width -= currentRectDrawingLength;
				if (ascending)
					p.Remaining.X += currentRectDrawingLength;
			}
			else
			{
				p.Remaining.Height -= currentRectDrawingLength;
				if (ascending)
					p.Remaining.Y += currentRectDrawingLength;
			}
		}

		/// <summary>
		/// Length of a rectangle along its row; the last one of the row gets what is left.
		/// </summary>
		public int StripSize(int index, int indexInRow, int count)
		{
			int size;
			double itemValue = yArrayData[index];

			if (indexInRow != count - 1)
			{
				// The length is truncated. The row's last rectangle takes the leftover length, so
				// the row always spans the full width.
				size = (int)(width * (itemValue / rowValue));
				remainingLength -= size;
			}
			else
			{
				size = remainingLength;
			}
			return size;
		}

		/// <summary>
		/// Highest aspect ratio of the rectangles in a row of the given thickness.
		/// </summary>
		public double WorstRatio(int index, int count, double thickness)
		{
			double worst = 0;

			// StripSize consumes remainingLength, so every trial row must start from the full
			// length.
			remainingLength = width;
			for (int i = 0; i < count; i++, index++)
			{
				double size = StripSize(index, i, count);
				double ratio = Math.Max(size / thickness, thickness / size);
				worst = Math.Max(ratio, worst);
			}
			return worst;
		}

		/// <summary>
		/// Adds points to the row starting at <paramref name="start"/> as long as the
		/// worst aspect ratio of the row does not get worse, and returns the count.
		/// </summary>
		public int LayoutRow(int start, Rectangle area)
		{
			double best = double.MaxValue;
			int count = 1;

			// Rows are laid along the shorter side of the free area.
			width = area.Width > area.Height ? area.Height : area.Width;
			rowValue = 0;

			for (int index = start; index < _elementNumber; index++)
			{
				double itemValue = yArrayData[index];
				rowValue += itemValue;
				// The row's thickness is its area divided by the row length. With 200 px² per
				// unit, a row worth 150 and a length of 300, the thickness is 200 * 150 / 300 =
				// 100.
				double thickness = aspectRatio * rowValue / width;
				double ratio = WorstRatio(start, count, thickness);

				// Stops at the first point that makes the worst aspect ratio worse. That point is
				// removed again and starts the next row.
				if (ratio < 1 || ratio > best)
				{
					// the new point makes the row worse - leave it for the next row
					rowValue -= itemValue;
					count--;
					break;
				}

				currentRectDrawingLength = (int)thickness;
				best = ratio;
				count++;
			}
			// Every remaining point fits in this row: it is the last row and fills the free area.
			if (start + count > _elementNumber)
			{
				count = _elementNumber - start;
				currentRectDrawingLength = area.Width > area.Height ? area.Width : area.Height;
			}
			return count;
		}

		#endregion Public 

		#endregion Methods 
	}

	#endregion

 
}
