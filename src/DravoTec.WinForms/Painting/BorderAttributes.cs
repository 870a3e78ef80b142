using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using DravoTec.WinForms.Internal;

namespace DravoTec.WinForms
{
	/// <summary>
	/// The border of a series, a point or a legend item (PointAttributes.Border). The values live
	/// in the attribute table of the owning PointAttributes, so a border that is not set falls back
	/// to the series or chart border.
	/// </summary>
	[TypeConverter(typeof(ExpandableObjectConverter))]
	public sealed class BorderAttributes
	{
		private readonly PointAttributes owner;

		internal BorderAttributes(PointAttributes owner)
		{
			this.owner = owner;
		}

		private void Set(AttributeCode code, object value)
		{
			owner.SetAttribute(code, value);
			owner.Repaint(RepaintFlags.SwitchMode | RepaintFlags.UpdateData);
		}

		public override string ToString()
		{
			return "Border";
		}

		[NotifyParentProperty(true)]
		public Color Color
		{
			get { return (Color)owner.GetAttribute(AttributeCode.Border_Color, true); }
			// Color.Empty removes a series or point override; on AllSeries it is stored, and the
			// border takes the ambient colour again.
			set { Set(AttributeCode.Border_Color, value.IsEmpty && !(owner is GlobalAttributes) ? null : value); }
		}

		[NotifyParentProperty(true)]
		public BorderEffect Effect
		{
			get { return (BorderEffect)owner.GetAttribute(AttributeCode.Border_Effect, true); }
			set { Set(AttributeCode.Border_Effect, value); }
		}

		[NotifyParentProperty(true)]
		public DashStyle Style
		{
			get { return (DashStyle)owner.GetAttribute(AttributeCode.Border_Style, true); }
			set { Set(AttributeCode.Border_Style, value); }
		}

		[NotifyParentProperty(true)]
		public short Width
		{
			get { return (short)owner.GetAttribute(AttributeCode.Border_Width, true); }
			set { Set(AttributeCode.Border_Width, value); }
		}

		[NotifyParentProperty(true)]
		public bool Visible
		{
			get { return (bool)owner.GetAttribute(AttributeCode.Border_Visible, true); }
			set { Set(AttributeCode.Border_Visible, value); }
		}

		/// <summary>
		/// Whether borders are drawn between the segments of stacked and area series.
		/// </summary>
		[NotifyParentProperty(true)]
		public bool BetweenSegments
		{
			get { return (bool)owner.GetAttribute(AttributeCode.Border_BetweenSegments, true); }
			set { Set(AttributeCode.Border_BetweenSegments, value); }
		}

		/// <summary>
		/// Whether line galleries draw their lines with the border settings.
		/// </summary>
		[NotifyParentProperty(true)]
		public bool UseForLines
		{
			get { return (bool)owner.GetAttribute(AttributeCode.Border_UseForLines, true); }
			set { Set(AttributeCode.Border_UseForLines, value); }
		}
	}
}
