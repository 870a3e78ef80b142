namespace DravoTec.WinForms.Statistical
{
	using System.ComponentModel;
	using System.Drawing;
	using DravoTec.WinForms.Internal;

	/// <summary>
	/// A study shown as a band (axis section) on the statistics' vertical axis, one per analysed
	/// series: Middle = mean ± the study's value (the 1, 2 or 3 sigma stripes); Under = from the
	/// minimum up to the value (lower quartile); Over = from the value up to the maximum (upper
	/// quartile).
	/// </summary>
	[TypeConverter(typeof(InstanceDescriptorConverter))]
	public class StudyStripe : StudyInteractive, IStudy
	{
		Color color = Color.Empty;
		StripeType stripeType;
		AxisSection[] sections = new AxisSection[0];
		Axis sectionAxis;

		/// <summary>Internal use only.</summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public StudyStripe()
		{
		}

		/// <summary>Internal use only.</summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public StudyStripe(int id) : base(id)
		{
			stripeType = DefaultStripe((Analysis)(id % IdOffset));
		}

		/// <summary>Creates a stripe study.</summary>
		public StudyStripe(StudyType studyType, int id, StripeType stripeType) : base(studyType, id)
		{
			this.stripeType = stripeType;
		}

		static StripeType DefaultStripe(Analysis analysis)
		{
			if (analysis == Analysis.LowerQuartile) return StripeType.Under;
			if (analysis == Analysis.UpperQuartile) return StripeType.Over;
			return StripeType.Middle;
		}

		protected override void Serialize(bool bSaving, IPersistBase pers)
		{
			base.Serialize(bSaving, pers);
			pers.Serialize("Color", ref color);
			stripeType = (StripeType)pers.Serialize("StripeType", stripeType, DefaultStripe((Analysis)(ID % IdOffset)));
		}

		/// <summary> Lower and upper value of the band of one series. </summary>
		internal void GetRange(int series, out double from, out double to)
		{
			Calculator calc = Calculators[series];
			double value = GetValue(series);
			switch (stripeType)
			{
				case StripeType.Under:
					from = calc.Get(Analysis.Min);
					to = value;
					break;
				case StripeType.Over:
					from = value;
					to = calc.Get(Analysis.Max);
					break;
				default:
					double mean = calc.Get(Analysis.Mean);
					from = mean - value;
					to = mean + value;
					break;
			}
		}

		protected override void AttachToChart()
		{
			if (Statistics == null || Statistics.Chart == null || !Visible || Calculators == null || Calculators.Count == 0)
				return;

			Axis axis = Statistics.Axis != null ? Statistics.Axis : Statistics.Chart.AxisY;
			int count = SeriesCount;
			if (axis != sectionAxis || count != sections.Length)
			{
				DetachFromChart();
				sectionAxis = axis;
				sections = new AxisSection[count];
				for (int i = 0; i < count; i++)
				{
					sections[i] = new AxisSection();
					axis.Sections.Add(sections[i]);
				}
			}

			Color back = Color.FromArgb(64, Color);
			for (int i = 0; i < sections.Length; i++)
			{
				double from, to;
				GetRange(i, out from, out to);
				sections[i].From = from;
				sections[i].To = to;
				sections[i].BackColor = back;
				sections[i].Visible = !double.IsNaN(from) && !double.IsNaN(to);
			}
		}

		protected override void DetachFromChart()
		{
			if (sectionAxis != null)
				foreach (AxisSection section in sections)
					sectionAxis.Sections.Remove(section);
			sections = new AxisSection[0];
			sectionAxis = null;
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

		/// <summary>Gets which side of the value the band lies on.</summary>
		[NotifyParentProperty(true)]
		public StripeType StripeType
		{
			get { return stripeType; }
		}

		/// <summary>Gets or sets the colour of the band (drawn translucent).</summary>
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
