/*
 * Defines a study that shows a caption and a color but computes nothing of its own.
 * StudiesCollection.AddTitle creates one with id 0 and the heading text. It serializes its color
 * after the base state.
 */
namespace DravoTec.WinForms.Statistical {
	using System.Drawing;
	using System.ComponentModel;

	#region StudyCustom
	/// <summary>
	/// Represents a custom study
	/// </summary>
	[TypeConverter(typeof(InstanceDescriptorConverter))]
	public sealed class StudyCustom : StudyInteractive, IStudy {
		Color color = Color.Empty;

		/// <summary>Internal use only. Use AddTitle method for series.</summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public StudyCustom() {
			this.Construct();
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		public StudyCustom(int id) : base(id) {}
		public StudyCustom(int id, string text) : base(StudyType.Custom, id) {
			this.Construct();
			this.Text = text;
		}
		/// <summary>
		/// Styles the study as a heading: bold, not indented and not interactive. The constructor
		/// that takes only an id skips this step.
		/// </summary>
		private void Construct() {
			this.Bold = true;
			this.Indented = false;
			this.Interactive = false;
		}

		protected override void Serialize(bool bSaving, DravoTec.WinForms.Internal.IPersistBase pers) {
			base.Serialize(bSaving, pers);
			pers.Serialize("Color", ref color);
		}

		#region IStudy members
		Color IStudy.Color { get { return Color; } }

		#region Interactive properties
		[EditorBrowsable(EditorBrowsableState.Never)]
		public bool ShouldSerializeColor() {
			return !color.IsEmpty;
		}

		[NotifyParentProperty(true)]
		public Color Color {
			// An empty color falls back to the default color, and in that case
			// ShouldSerializeColor reports that there is nothing to save.
			get { return (color.IsEmpty) ? GetDefaultColor() : color; }
			set { color = value; }
		}
		#endregion
		#endregion
	}
	#endregion
}
