namespace DravoTec.WinForms.Statistical
{
	using System.ComponentModel;
	using System.Drawing;
	using DravoTec.WinForms.Internal;

	/// <summary>
	/// A study drawn as lines over the plot area (after the series are painted).
	/// </summary>
	public class StudyLine : StudyInteractive, IStudy
	{
		Color color = Color.Empty;
		Axis axis;

		/// <summary>Internal use only.</summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public StudyLine()
		{
		}

		/// <summary>Internal use only.</summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public StudyLine(int id) : base(id)
		{
		}

		/// <summary>Creates a line study of the given type and member.</summary>
		public StudyLine(StudyType studyType, int id) : base(studyType, id)
		{
		}

		protected override void Serialize(bool bSaving, IPersistBase pers)
		{
			base.Serialize(bSaving, pers);
			pers.Serialize("Color", ref color);
		}

		/// <summary> Marks the study as changed. </summary>
		internal virtual void OnModified()
		{
			Repaint();
		}

		/// <summary>
		/// Draws the study; returns whether it drew graphical objects of its own.
		/// </summary>
		protected virtual bool Paint(IGraphicsEx gx, Rectangle r, bool printing, int logX, int logY)
		{
			return false;
		}

		/// <summary> A pen of the study's colour. </summary>
		protected Pen CreatePen()
		{
			return Utilities.CreatePen(Color, 1);
		}

		/// <summary>
		/// The vertical axis the study is drawn against: its own Axis, else the statistics'
		/// axis, else the chart's main Y axis.
		/// </summary>
		protected Axis GetAxis(int series)
		{
			if (axis != null)
				return axis;
			if (Statistics.Axis != null)
				return Statistics.Axis;
			return Statistics.Chart.AxisY;
		}

		/// <summary>Gets or sets the colour of the study's lines.</summary>
		[NotifyParentProperty(true)]
		public Color Color
		{
			get { return color.IsEmpty ? GetDefaultColor() : color; }
			set { color = value; Repaint(); }
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public bool ShouldSerializeColor()
		{
			return !color.IsEmpty;
		}

		/// <summary>Gets or sets the vertical axis this study is drawn against (null = the statistics' axis).</summary>
		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public Axis Axis
		{
			get { return axis; }
			set { axis = value; OnModified(); }
		}

		Color IStudy.Color
		{
			get { return Color; }
		}

		bool IStudy.PaintAfter(IGraphicsEx g, Rectangle rectangle, bool printing, int logX, int logY)
		{
			if (Statistics == null || Statistics.Chart == null || Calculators == null || Calculators.Count == 0)
				return false;
			return Paint(g, rectangle, printing, logX, logY);
		}
	}
}
