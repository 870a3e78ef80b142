using System.ComponentModel;
using System.Drawing.Drawing2D;
using DravoTec.WinForms.Internal;

namespace DravoTec.WinForms
{
	/// <summary>
	/// The line of a series or point in line galleries (PointAttributes.Line). The values live in
	/// the attribute table of the owning PointAttributes and fall back to the series or chart line.
	/// </summary>
	[TypeConverter(typeof(ExpandableObjectConverter))]
	public sealed class LineAttributes
	{
		private readonly PointAttributes owner;

		internal LineAttributes(PointAttributes owner)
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
			return "Line";
		}

		[NotifyParentProperty(true)]
		public short Width
		{
			get { return (short)owner.GetAttribute(AttributeCode.Line_Width, true); }
			set { Set(AttributeCode.Line_Width, value); }
		}

		[NotifyParentProperty(true)]
		public DashStyle Style
		{
			get { return (DashStyle)owner.GetAttribute(AttributeCode.Line_Style, true); }
			set { Set(AttributeCode.Line_Style, value); }
		}

		[NotifyParentProperty(true)]
		public LineCap StartCap
		{
			get { return (LineCap)owner.GetAttribute(AttributeCode.Line_StartCap, true); }
			set { Set(AttributeCode.Line_StartCap, value); }
		}

		[NotifyParentProperty(true)]
		public LineCap EndCap
		{
			get { return (LineCap)owner.GetAttribute(AttributeCode.Line_EndCap, true); }
			set { Set(AttributeCode.Line_EndCap, value); }
		}
	}
}
