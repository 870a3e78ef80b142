using DravoTec.WinForms.Internal;
using System;
using System.Globalization;
using System.ComponentModel;

namespace DravoTec.WinForms
{
	/// <summary>
	/// Describes internal offsets of the rectangle.
	/// </summary>
	[TypeConverter(typeof(ExpandableObjectConverter))] public class Margins : IPersistable
	{
		/// <summary>
		/// Every setter and Reset call Repaint on this parent, so it must not be null.
		/// </summary>
		private IAmbient ambient;
		private int left, top, right, bottom;

        /// <summary>
        /// Creates a new instance of type Margins.
        /// </summary>
        /// <param name="ambient">Parent type.</param>
        public Margins(IAmbient ambient)
		{
			this.ambient = ambient;
		}
		/// <summary>
		/// The names "Left", "Top", "Right" and "Bottom" are the persisted keys. A default of 0
		/// matches the DefaultValue attributes, so zero edges are treated as defaults when saved or
		/// restored.
		/// </summary>
		void IPersistable.Serialize(bool saving, IPersistBase pers)
		{
			pers.Serialize("Left", ref left, 0);
			pers.Serialize("Top", ref top, 0);
			pers.Serialize("Right", ref right, 0);
			pers.Serialize("Bottom", ref bottom, 0);
		}
		/// <summary>
		/// The margins read as "Auto" only when all four offsets are zero. A single non-zero edge,
		/// such as Left=5, makes ToString list every value.
		/// </summary>
		internal bool Auto { get { return (left == 0 && right == 0 && top == 0 && bottom == 0); } }
		public override string ToString()
		{
			if (!Auto)
				return String.Format(CultureInfo.InvariantCulture, "Left={0},Top={1},Right={2},Bottom={3}", left, top, right, bottom);
			return "Auto";
		}
		/// <summary>
		/// Gets or sets the offset applied on the left edge of the rectangle.
		/// </summary>
		[NotifyParentProperty(true)]
		[DefaultValue(0)]
		[EldevexDescription("Margins.Left")]
		public int Left { get { return left; } set { left = value; ambient.Repaint(RepaintFlags.PlotArea); } }
		/// <summary>
		/// Gets or sets the offset applied on the right edge of the rectangle.
		/// </summary>
		[NotifyParentProperty(true)]
		[DefaultValue(0)]
		[EldevexDescription("Margins.Right")]
		public int Right { get { return right; } set { right = value; ambient.Repaint(RepaintFlags.Scale); } }
		/// <summary>
		/// Gets or sets the offset applied on the top edge of the rectangle.
		/// </summary>
		[NotifyParentProperty(true)]
		[DefaultValue(0)]
		[EldevexDescription("Margins.Top")]
		public int Top { get { return top; } set { top = value; ambient.Repaint(RepaintFlags.Axis); } }
		/// <summary>
		/// Gets or sets the offset applied on the bottom edge of the rectangle.
		/// </summary>
		[NotifyParentProperty(true)]
		[DefaultValue(0)]
		[EldevexDescription("Margins.Bottom")]
		public int Bottom { get { return bottom; } set { bottom = value; ambient.Repaint(RepaintFlags.Annotation); } }
        /// <summary>
        /// Reset the values to 0.
        /// </summary>
        public void Reset()
		{
			// Clearing the fields directly skips the per-edge repaints of the setters, so one
			// InnerPlotArea repaint covers the reset of all four edges.
			left = right = top = bottom = 0;
			ambient.Repaint(RepaintFlags.InnerPlotArea);
		}

	}
}
