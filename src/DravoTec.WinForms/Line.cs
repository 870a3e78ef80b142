/*
 * Holds pen settings (width, color, dash style, caps) for a chart element and builds a GDI+ Pen
 * from them. Color is stored as an AmbientColor, so unless it is set explicitly it comes from the
 * ambient, which also receives Repaint calls when a setter changes a value. DefaultStyle is
 * virtual and is used both as the persisted default and in ShouldSerializeStyle.
 */
namespace DravoTec.WinForms
{
	using DravoTec.WinForms.Internal;
    using System;
	using System.Drawing;
	using System.Drawing.Drawing2D;
	using System.ComponentModel;
	using System.Security.Permissions;

	[TypeConverter(typeof(ExpandableObjectConverter))]
	public class Line : MarshalByRefObject, DravoTec.WinForms.Internal.IPersistable, DravoTec.WinForms.Internal.IRequiresAmbient
	{
		/// <summary>
		/// May be null; Repaint then does nothing and Color is resolved without an ambient.
		/// </summary>
		private IAmbient m_ambient;
		private int m_width;
		private AmbientColor m_color;
		private DashStyle m_style;
		private LineCap m_startCap;
		private LineCap m_endCap;

		public Line()
		{

		}

		public Line(ElementColor elementColor) : this(null, elementColor)
		{
		}

		internal Line(IAmbient ambient, ElementColor elementColor)
		{
			this.m_ambient = (ambient);
			// A width of 1 matches the default used in Serialize and the DefaultValue on Width.
			this.m_width = (1);
			this.m_color = (new AmbientColor(elementColor));
		}

		void IPersistable.Serialize(bool loading, IPersistBase pers)
		{
			Serialize(pers);
		}

		protected void Serialize(IPersistBase pers)
		{
			pers.Serialize("Width", ref this.m_width, 1);
			this.m_color.Serialize("Color", pers);
			// Style is persisted against DefaultStyle, so a subclass that overrides DefaultStyle
			// also changes what is left out.
			this.m_style = ((DashStyle)(pers.Serialize("Style", this.m_style, DefaultStyle)));
			this.m_startCap = ((LineCap)(pers.Serialize("StartCap", this.m_startCap, LineCap.Flat)));
			this.m_endCap = ((LineCap)(pers.Serialize("EndCap", this.m_endCap, LineCap.Flat)));
		}

		void IRequiresAmbient.SetAmbient(IAmbient ambient)
		{
			SetAmbient(ambient);
		}

		protected void SetAmbient(IAmbient ambient)
		{
			this.m_ambient = ambient;
		}

		protected IAmbient Ambient
		{
			get
			{
				return (this.m_ambient);
			}
		}

		protected void Repaint()
		{
			if(this.m_ambient != null)
				this.m_ambient.Repaint();
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public Pen CreatePen(Color color)
		{
			if(color.IsEmpty)
				color = this.m_color.Get(this.m_ambient);

			Pen pen = new Pen(color, this.m_width);
			// DashStyle.Custom is not assigned, so the pen keeps the dash style it was created
			// with.
			if(this.m_style != DashStyle.Custom)
				pen.DashStyle = this.m_style;
			pen.StartCap = this.m_startCap;
			pen.EndCap = this.m_endCap;
			return (pen);
		}

		protected virtual DashStyle DefaultStyle
		{
			get
			{
				return (DashStyle.Solid);
			}
		}

		public override string ToString()
		{
			return ("Line attributes");
		}

		[EldevexDescription("Line.Color"), NotifyParentProperty(true)]
		public Color Color
		{
			get
			{
				return (this.m_color.Get(this.m_ambient));
			}
			set
			{
				this.m_color.Set(value);
				Repaint();
			}
		}

		[EldevexDescription("Line.Width"), NotifyParentProperty(true), DefaultValue(1)]
		public int Width
		{
			get
			{
				return (this.m_width);
			}
			set
			{
				this.m_width = value;
				Repaint();
			}
		}

		[NotifyParentProperty(true), EldevexDescription("Line.Style")]
		public DashStyle Style
		{
			get
			{
				return (this.m_style);
			}
			set
			{
				this.m_style = value;
				Repaint();
			}
		}

		[NotifyParentProperty(true), DefaultValue(LineCap.Flat), EldevexDescription("Line.StartCap")]
		public LineCap StartCap
		{
			get
			{
				return (this.m_startCap);
			}
			set
			{
				this.m_startCap = value;
				Repaint();
			}
		}

		[NotifyParentProperty(true), DefaultValue(LineCap.Flat), EldevexDescription("Line.EndCap")]
		public LineCap EndCap
		{
			get
			{
				return (this.m_endCap);
			}
			set
			{
				this.m_endCap = value;
				Repaint();
			}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public bool ShouldSerializeColor()
		{
			// The color is written only when it was set explicitly and not taken from the ambient.
			return (!(this.m_color.IsFromAmbient));
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public bool ShouldSerializeStyle()
		{
			// Compares against the virtual DefaultStyle, not against a fixed Solid.
			return (!(this.Style == this.DefaultStyle));
		}
	}
}
