using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.ComponentModel;
using System.ComponentModel.Design;
using DravoTec.WinForms.Internal;
using System.ComponentModel.Design.Serialization;

namespace DravoTec.WinForms.Adornments
{
	/// <summary>
	/// The adornment class <see cref="SolidBackground"/> implements a solid background with the specified color.
	/// </summary>
	[TypeConverter(typeof(InstanceDescriptorConverter))]
	public class SolidBackground : MarshalByRefObject, IAdornment, IPersistable, IBackgroundAdornment
	{
		#region IPersistable Members

		/// <summary>
		/// Nothing is persisted through this path; the colour reaches the designer through
		/// ShouldSerializeColor and the InstanceDescriptorConverter instead.
		/// </summary>
		void IPersistable.Serialize(bool reading, IPersistBase persist)
		{
		}

		#endregion

		private IAdornmentHost m_host;

		private Color m_color;

		/// <summary>
		/// Constructs a new <see cref="SolidBackground"/> adornment.
		/// </summary>
		public SolidBackground()
			: this(Color.Empty)
		{
		}

		/// <summary>
		/// Constructs a new <see cref="SolidBackground"/> adornment using the specified color.
		/// </summary>
		/// <param name="color">The background color.</param>
		public SolidBackground(Color color)
		{
			m_color = color;
		}

		/// <summary>
		/// Returns a <see cref="String"/> that contains the name of this <see cref="SolidBackground"/> adornment.
		/// </summary>
		/// <returns>A <see cref="String"/> that contains the name of this <see cref="SolidBackground"/> adornment.</returns>
		public override string ToString()
		{
			return "Solid Color";
		}

		/// <summary>
		/// The background is never painted here and no flags are returned; the colour is handed to
		/// the host when Host is set.
		/// </summary>
		AdornmentFlags IAdornment.Draw(AdornmentItem item, IGraphicsEx graphics, ref Rectangle rect, ref AdornmentInfo adornmentInfo, ref PaintInfo paintInfo)
		{
			return 0;
		}

		public void Draw(Graphics g, Rectangle r, Color clrExternal)
		{
		}

		void IAdornment.RecalcLayout(AdornmentItem item, ref Rectangle outerRect, ref Rectangle innerRect, int flags)
		{
		}

		void IAdornment.GetInternalOffset(IAdornment adornment, DockArea dockArea, out int offsetX, out int offsetY)
		{
			offsetX = offsetY = 0;
		}

		AdornmentFlags IAdornment.Flags
		{
			get
			{
				return 0;
			}
		}

		IAdornmentHost IAdornment.Host
		{
			get
			{
				return m_host;
			}
			// Setting the host immediately pushes a non-empty colour into it, so a colour chosen
			// before attachment is not lost. An empty colour leaves the host's own setting
			// untouched.
			set
			{
				m_host = value;

				if (m_host != null && !m_color.IsEmpty)
				{
					m_host.SetElementInfo(AdornmentElement.Color, m_color);
				}
			}
		}

		Color IAdornment.Color
		{
			get
			{
				return Color.Empty;
			}
			set
			{
			}
		}

		void IDisposable.Dispose()
		{
		}

		#region SerializableObject Members

		/// <summary>
		/// Gets or sets the assembly containing the <see cref="SolidBackground"/> adornment.
		/// </summary>
		[Browsable(false)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		public string AssemblyName
		{
			get
			{
                return GetType().Assembly.GetName().Name;
			}
			set
			{
			}
		}

		#endregion

		#region Style Guide

		/// <summary>
		/// Gets or sets the background <see cref="Color"/>.
		/// </summary>
		public Color Color
		{
			// Once attached, the value reported comes from the host's ambient Background colour,
			// which the setter sets and which can differ from the stored m_color.
			get
			{
                if (m_host == null)
                    return m_color;
                return m_host.FrameAmbient.GetElementColor(ElementColor.Background);
            }
			set
			{
				// The stored colour is updated first so ShouldSerializeColor reflects the new
				// value even when no host is attached.
				m_color = value;

                if (m_host != null)
                {
                    m_host.SetElementInfo(AdornmentElement.Color, value);
                    m_host.FrameAmbient.Repaint();
                    m_host.OnAdornmentDirty(false, false);
                }
			}
		}

		/// <summary>
		/// Indicates whether the <see cref="Color"/> property should be persisted.
		/// </summary>
		/// <returns>True if the <see cref="Color"/> property should be persisted, false otherwise.</returns>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public bool ShouldSerializeColor()
		{
			// Color.Empty means "not set", so only an explicit colour is written out by the
			// designer.
			return !m_color.IsEmpty;
		}

		/// <summary>
		/// Resets the <see cref="Color"/> property to its default value.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void ResetColor()
		{
			// Goes through the property setter so an attached host is also updated and repainted.
			this.Color = Color.Empty;
		}

		#endregion
	}
}
