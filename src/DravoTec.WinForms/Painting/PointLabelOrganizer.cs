using System.ComponentModel;
using DravoTec.WinForms.Internal;

namespace DravoTec.WinForms
{
	/// <summary>
	/// Advanced point label organisation (AllSeries.PointLabelOrganizer). When enabled, the
	/// painter resets it at the start of every pass and clears it at the end; while a point is
	/// being dragged with the mouse the organisation is suspended, and the chart is repainted
	/// when the drag ends.
	/// </summary>
	[TypeConverter(typeof(ExpandableObjectConverter))]
	public sealed partial class PointLabelOrganizer : IRequiresAmbient, IPersistable
	{
		IAmbient m_ambient;
		bool m_enabled;
		int m_suspended;
		int m_passes;

		public PointLabelOrganizer()
		{
		}

		void IRequiresAmbient.SetAmbient(IAmbient ambient)
		{
			m_ambient = ambient;
		}

		void IPersistable.Serialize(bool loading, IPersistBase pb)
		{
			if (((FileContents)pb.FileContents & FileContents.General) != 0)
				pb.Serialize("Enabled", ref m_enabled, false);
		}

		public override string ToString()
		{
			return "Point Label Organizer";
		}

		/// <summary>
		/// Whether point labels are organised. Organisation is off while a point is dragged.
		/// </summary>
		[DefaultValue(false), NotifyParentProperty(true)]
		public bool Enabled
		{
			get { return m_enabled && m_suspended == 0; }
			set
			{
				m_enabled = value;
				if (m_ambient != null)
					m_ambient.Repaint(RepaintFlags.UpdateData);
			}
		}

		/// <summary>
		/// Starts a paint pass.
		/// </summary>
		internal void Reset()
		{
			m_passes++;
		}

		/// <summary>
		/// Ends a paint pass.
		/// </summary>
		internal void Clear()
		{
			if (m_passes > 0)
				m_passes--;
		}

		/// <summary>
		/// Suspends the organisation (a point drag begins).
		/// </summary>
		internal void Suspend()
		{
			m_suspended++;
		}

		/// <summary>
		/// Resumes the organisation after a point drag and repaints the labels.
		/// </summary>
		internal void Resume()
		{
			if (m_suspended > 0)
				m_suspended--;
			if (m_suspended == 0 && m_enabled && m_ambient != null)
				m_ambient.Repaint(RepaintFlags.UpdateData);
		}
	}
}
