namespace DravoTec.WinForms.Statistical
{
	using System.ComponentModel;
	using System.Drawing;
	using DravoTec.WinForms.Internal;

	/// <summary>
	/// A study shown as a constant horizontal line at its value (mean, median, mode, limits):
	/// one custom grid line per analysed series on the statistics' vertical axis, labelled with
	/// the study's text when ShowLabel is set.
	/// </summary>
	[TypeConverter(typeof(InstanceDescriptorConverter))]
	public class StudyConstant : StudyInteractive, IStudy
	{
		Color color = Color.Empty;
		bool showLabel;
		CustomGridLine[] lines = new CustomGridLine[0];
		Axis lineAxis;

		/// <summary>Internal use only.</summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public StudyConstant()
		{
		}

		/// <summary>Internal use only.</summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public StudyConstant(int id) : base(id)
		{
		}

		/// <summary>Creates a constant-line study of the given type and member.</summary>
		public StudyConstant(StudyType studyType, int id) : base(studyType, id)
		{
		}

		protected override void Serialize(bool bSaving, IPersistBase pers)
		{
			base.Serialize(bSaving, pers);
			pers.Serialize("Color", ref color);
			pers.Serialize("ShowLabel", ref showLabel, false);
		}

		protected override void AttachToChart()
		{
			if (Statistics == null || Statistics.Chart == null || !Visible)
				return;

			Axis axis = Statistics.Axis != null ? Statistics.Axis : Statistics.Chart.AxisY;
			int count = SeriesCount;
			if (axis != lineAxis || count != lines.Length)
			{
				DetachFromChart();
				lineAxis = axis;
				lines = new CustomGridLine[count];
				for (int i = 0; i < count; i++)
				{
					lines[i] = new CustomGridLine();
					axis.CustomGridLines.Add(lines[i]);
				}
			}

			for (int i = 0; i < lines.Length; i++)
			{
				CustomGridLine line = lines[i];
				double value = GetValue(SeriesCount > 1 ? i : -1);
				if (double.IsNaN(value) && SeriesCount == 1)
					value = GetValue(0);
				line.Value = value;
				line.Color = Color;
				line.ShowLine = !double.IsNaN(value);
				line.ShowText = showLabel && !double.IsNaN(value);
				line.Text = Text;
			}
		}

		protected override void DetachFromChart()
		{
			if (lineAxis != null)
				foreach (CustomGridLine line in lines)
					lineAxis.CustomGridLines.Remove(line);
			lines = new CustomGridLine[0];
			lineAxis = null;
		}

		internal override void UpdateChart()
		{
			base.UpdateChart();
			AttachToChart();
		}

		protected override void UpdateValue()
		{
			AttachToChart();
			base.UpdateValue();
		}

		/// <summary>The grid lines that show the study (one per analysed series).</summary>
		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public CustomGridLine[] CustomGridLines
		{
			get { return lines; }
		}

		/// <summary>Gets or sets whether the line carries the study's text.</summary>
		[NotifyParentProperty(true), DefaultValue(false)]
		public bool ShowLabel
		{
			get { return showLabel; }
			set { showLabel = value; UpdateValue(); }
		}

		/// <summary>Gets or sets the label of the entry and of its lines.</summary>
		public override string Text
		{
			get { return base.Text; }
			set
			{
				base.Text = value;
				foreach (CustomGridLine line in lines)
					line.Text = value;
			}
		}

		/// <summary>Gets or sets the colour of the lines.</summary>
		[NotifyParentProperty(true)]
		public Color Color
		{
			get { return color.IsEmpty ? GetDefaultColor() : color; }
			set { color = value; UpdateValue(); }
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public bool ShouldSerializeColor()
		{
			return !color.IsEmpty;
		}

		Color IStudy.Color
		{
			get { return Color; }
		}
	}
}
