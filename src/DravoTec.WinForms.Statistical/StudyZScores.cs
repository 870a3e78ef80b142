namespace DravoTec.WinForms.Statistical {
	using System;
	using System.Drawing;
	using System.ComponentModel;

	#region StudyZScores
	/// <summary>
	/// Represents a zscores for data point
	/// </summary>
	[TypeConverter(typeof(InstanceDescriptorConverter))]
	public sealed class StudyZScores : StudyInteractive, IStudy {
		AxisY axis;
		Color color = Color.Empty;
		int iSeries;

		/// <summary>Internal use only. Use PlotZscores method for series.</summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public StudyZScores() : base(StudyType.Analysis, (int) Analysis.ZScores) {}
		[EditorBrowsable(EditorBrowsableState.Never)]
		public StudyZScores(int id) : base(id) {}

		protected override void Serialize(bool bSaving, DravoTec.WinForms.Internal.IPersistBase pers) {
			base.Serialize (bSaving, pers);
		}

		/// <summary>
		/// Creates the extra Y axis only once and then refreshes its range on every call, so
		/// repeated updates never add a second axis.
		/// </summary>
		protected override void AttachToChart() {
			if (Statistics != null && Calculators.Count > 0) {
				if (axis == null)
					Statistics.Chart.AxesY.Add(axis = new AxisY ());

				// The axis range follows the study's own axis when one is set, otherwise the
				// chart's main Y axis.
				Axis a = (this.Statistics.Axis == null) ? this.Statistics.Chart.AxisY : this.Statistics.Axis;
				// The reference maximum is read from the chart's current scale, which new data
				// have not reached before the chart recalculates it.
				if (a.AutoScale)
					this.Statistics.Chart.RecalculateScale();

				axis.Grids.Major.Visible = true;
				axis.Grids.Major.Color = Color;

				Calculator calc = (Calculator) Calculators[iSeries];
				double stdDev = calc.Get(Analysis.StandardDeviation);
				axis.LabelsFormat.Decimals = 0;
				// The minimum is the z-score of the reference axis minimum and the maximum the
				// z-score of the reference axis maximum; with a mean of 50, a deviation of 10 and
				// a reference range of 0 to 100 the range runs from -5 to 5.
				axis.Min = (a.Min - calc.Get(Analysis.Mean)) / stdDev;
				axis.Max = (a.Max - calc.Get(Analysis.Mean)) / stdDev;
				axis.Step = 1d;
				axis.Visible = true;
				axis.Title.Text = this.Text;
			}
		}

		/// <summary>
		/// Removing the axis and clearing the field lets the next attach build a fresh one.
		/// </summary>
		protected override void DetachFromChart() {
			if (Statistics != null && axis != null) {
				Statistics.Chart.AxesY.Remove(axis);
				axis = null;
			}
		}
		internal override void UpdateChart() {
			base.UpdateChart();
			if (Visible) this.AttachToChart();
		}

		#region IStudy members
		Color IStudy.Color { get { return Color; } }
		/// <summary>
		/// Returns null so this study shows no value text in the list.
		/// </summary>
		String IStudy.GetValue(int series) { return null; }

		#region Interactive properties
		[EditorBrowsable(EditorBrowsableState.Never)]
		public bool ShouldSerializeColor() {
			return !color.IsEmpty;
		}

		[NotifyParentProperty(true)]
		public Color Color {
			get { return (color.IsEmpty) ? GetDefaultColor() : color; }
			set { color = value; }
		}
		#endregion

		[DefaultValue(0), NotifyParentProperty(true)]
		public int Series {
			get { return iSeries; }
			set {
				iSeries = value;
				UpdateChart();
			}
		}
		#endregion
	}
	#endregion
}
