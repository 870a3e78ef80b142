namespace DravoTec.WinForms.Statistical
{
	using System.ComponentModel;
	using System.Drawing;
	using DravoTec.WinForms.Internal;

	/// <summary>
	/// A study the user can show or hide from the statistics legend box (a click on its entry
	/// toggles Visible); while visible it may add its own elements to the chart.
	/// </summary>
	public class StudyInteractive : Study, IStudy
	{
		static readonly Color[] defaultColors = new Color[] {
			Color.Red, Color.Blue, Color.Green, Color.DarkOrange, Color.Purple, Color.Teal, Color.Brown, Color.Magenta };

		bool visible = true;
		bool interactive = true;

		/// <summary>Internal use only.</summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public StudyInteractive()
		{
		}

		/// <summary>Internal use only.</summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public StudyInteractive(int id) : base(id)
		{
		}

		/// <summary>Creates an interactive study of the given type and member.</summary>
		public StudyInteractive(StudyType studyType, int id) : base(studyType, id)
		{
		}

		protected override void Serialize(bool bSaving, IPersistBase pers)
		{
			base.Serialize(bSaving, pers);
			pers.Serialize("Visible", ref visible, true);
			pers.Serialize("Interactive", ref interactive, true);
		}

		/// <summary> Adds the study's own elements to the chart (while visible). </summary>
		protected virtual void AttachToChart()
		{
		}

		/// <summary> Takes the study's own elements off the chart. </summary>
		protected virtual void DetachFromChart()
		{
		}

		internal override void UpdateChart()
		{
			base.UpdateChart();
		}

		internal override void Detach()
		{
			DetachFromChart();
			base.Detach();
		}

		/// <summary>
		/// Colour of the study when none is set: one of a fixed set, chosen by the study's
		/// position in the statistics' studies.
		/// </summary>
		protected Color GetDefaultColor()
		{
			int index = 0;
			if (Statistics != null)
				index = Statistics.Studies.IndexOf(this);
			if (index < 0)
				index = 0;
			return defaultColors[index % defaultColors.Length];
		}

		/// <summary>
		/// Gets or sets whether the study is drawn; hiding it takes its elements off the chart.
		/// </summary>
		[NotifyParentProperty(true), DefaultValue(true)]
		public bool Visible
		{
			get { return visible; }
			set
			{
				if (visible == value)
					return;
				visible = value;
				if (Statistics != null && Statistics.Chart != null)
				{
					if (visible)
						UpdateChart();
					else
						DetachFromChart();
				}
				Repaint();
			}
		}

		/// <summary>
		/// Gets or sets whether the legend box entry toggles the study (titles are not interactive).
		/// </summary>
		[NotifyParentProperty(true), DefaultValue(true)]
		public bool Interactive
		{
			get { return interactive; }
			set { interactive = value; }
		}

		bool IStudy.Interactive
		{
			get { return interactive; }
		}

		bool IStudy.Visible
		{
			get { return Visible; }
			set { Visible = value; }
		}
	}
}
