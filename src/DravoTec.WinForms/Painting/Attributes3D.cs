using System.ComponentModel;
using DravoTec.WinForms.Internal;

namespace DravoTec.WinForms
{
	/// <summary>
	/// 3D view settings of the chart (Chart.View3D): whether the chart is drawn in 3D, whether the
	/// view is rotated and by which angles, clustering of series in depth, the depth of the 3D
	/// box, the wall thickness, the perspective and the shadow. The chart's 3D engine is built
	/// from these settings (new Engine3D(chart.View3D)).
	/// </summary>
	[TypeConverter(typeof(ExpandableObjectConverter))]
	public sealed class Attributes3D : IRequiresAmbient, IPersistable
	{
		#region Fields and Construction

		private const int DefaultAngleX = 30;
		private const int DefaultAngleY = 45;
		private const int DefaultDepth = 100;
		private const int DefaultBoxThickness = 8;

		IAmbient m_ambient;
		bool m_enabled;
		bool m_rotated;
		bool m_cluster;
		int m_angleX = DefaultAngleX;
		int m_angleY = DefaultAngleY;
		int m_depth = DefaultDepth;
		int m_boxThickness = DefaultBoxThickness;
		int m_perspective;
		Shadow m_shadow = Shadow.None;

		internal Attributes3D(IAmbient ambient)
		{
			m_ambient = ambient;
		}

		/// <summary>
		/// A copy of the settings with no ambient, so changing it does not repaint the chart.
		/// </summary>
		internal Attributes3D Copy()
		{
			Attributes3D copy = (Attributes3D)MemberwiseClone();
			copy.m_ambient = null;
			return copy;
		}

		#endregion

		#region Serialization

		void IRequiresAmbient.SetAmbient(IAmbient ambient)
		{
			m_ambient = ambient;
		}

		void IPersistable.Serialize(bool loading, IPersistBase pb)
		{
			var cont = (FileContents)pb.FileContents;
			if ((cont & FileContents.General) != 0)
			{
				pb.Serialize("Enabled", ref m_enabled, false);
				pb.Serialize("Rotated", ref m_rotated, false);
				pb.Serialize("Cluster", ref m_cluster, false);
				pb.Serialize("AngleX", ref m_angleX, DefaultAngleX);
				pb.Serialize("AngleY", ref m_angleY, DefaultAngleY);
				pb.Serialize("Depth", ref m_depth, DefaultDepth);
				pb.Serialize("BoxThickness", ref m_boxThickness, DefaultBoxThickness);
				pb.Serialize("Perspective", ref m_perspective, 0);
				m_shadow = (Shadow)pb.Serialize("Shadow", m_shadow, Shadow.None);
			}
		}

		#endregion

		#region Private

		void NotifyPropertyChanged()
		{
			// Without an ambient (copies, defaults built by the painter) nothing is repainted.
			if (m_ambient != null)
				m_ambient.Repaint(RepaintFlags.View3DAttrib);
		}

		#endregion

		#region Public

		public override string ToString()
		{
			return "3D View";
		}

		/// <summary>
		/// Whether the chart is drawn in 3D.
		/// </summary>
		[DefaultValue(false), NotifyParentProperty(true)]
		public bool Enabled
		{
			get { return m_enabled; }
			set
			{
				m_enabled = value;
				NotifyPropertyChanged();
			}
		}

		/// <summary>
		/// Whether the 3D box is turned by AngleX and AngleY instead of the fixed oblique view.
		/// </summary>
		[DefaultValue(false), NotifyParentProperty(true)]
		public bool Rotated
		{
			get { return m_rotated; }
			set
			{
				m_rotated = value;
				NotifyPropertyChanged();
			}
		}

		/// <summary>
		/// Whether each series gets its own row in depth.
		/// </summary>
		[DefaultValue(false), NotifyParentProperty(true)]
		public bool Cluster
		{
			get { return m_cluster; }
			set
			{
				m_cluster = value;
				NotifyPropertyChanged();
			}
		}

		/// <summary>
		/// Rotation around the horizontal axis, in degrees (0 to 359).
		/// </summary>
		[DefaultValue(DefaultAngleX), NotifyParentProperty(true)]
		public int AngleX
		{
			get { return m_angleX; }
			set
			{
				m_angleX = NormalizeAngle(value);
				NotifyPropertyChanged();
			}
		}

		/// <summary>
		/// Rotation around the vertical axis, in degrees (0 to 359).
		/// </summary>
		[DefaultValue(DefaultAngleY), NotifyParentProperty(true)]
		public int AngleY
		{
			get { return m_angleY; }
			set
			{
				m_angleY = NormalizeAngle(value);
				NotifyPropertyChanged();
			}
		}

		/// <summary>
		/// Depth of the 3D box as a percentage (100 gives every row the width of a marker slot).
		/// </summary>
		[DefaultValue(DefaultDepth), NotifyParentProperty(true)]
		public int Depth
		{
			get { return m_depth; }
			set
			{
				m_depth = System.Math.Max(0, value);
				NotifyPropertyChanged();
			}
		}

		/// <summary>
		/// Thickness of the walls and floor of the 3D box, in pixels.
		/// </summary>
		[DefaultValue(DefaultBoxThickness), NotifyParentProperty(true)]
		public int BoxThickness
		{
			get { return m_boxThickness; }
			set
			{
				m_boxThickness = System.Math.Max(0, value);
				NotifyPropertyChanged();
			}
		}

		/// <summary>
		/// Perspective of rotated views, 0 (parallel projection) to 100.
		/// </summary>
		[DefaultValue(0), NotifyParentProperty(true)]
		public int Perspective
		{
			get { return m_perspective; }
			set
			{
				m_perspective = System.Math.Max(0, System.Math.Min(100, value));
				NotifyPropertyChanged();
			}
		}

		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		internal Shadow Shadow
		{
			get { return m_shadow; }
			set
			{
				m_shadow = value;
				NotifyPropertyChanged();
			}
		}

		static int NormalizeAngle(int angle)
		{
			angle %= 360;
			return angle < 0 ? angle + 360 : angle;
		}

		#endregion
	}
}
