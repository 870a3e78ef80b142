using System.ComponentModel;
using DravoTec.WinForms.Internal;

namespace DravoTec.WinForms
{
	public sealed partial class PointLabelOrganizer
	{
		bool m_autoArrange;

		/// <summary>
		/// Whether the organizer moves colliding point labels out of each other's way (the
		/// wizard's point labels page sets it with Enabled).
		/// </summary>
		[DefaultValue(false), NotifyParentProperty(true)]
		public bool AutoArrange
		{
			get { return m_autoArrange; }
			set
			{
				m_autoArrange = value;
				if (m_ambient != null)
					m_ambient.Repaint(RepaintFlags.UpdateData);
			}
		}
	}
}
