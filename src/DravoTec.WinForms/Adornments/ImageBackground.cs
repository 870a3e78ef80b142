using System;
using System.ComponentModel;
using System.Drawing;
using DravoTec.WinForms.Internal;

namespace DravoTec.WinForms.Adornments
{
	/// <summary>
	/// The adornment class <see cref="ImageBackground"/> fills the chart's background with a picture
	/// (the wizard's backgrounds page and the designer's background editor offer it next to
	/// <see cref="SolidBackground"/> and <see cref="GradientBackground"/>).
	/// </summary>
	[TypeConverter(typeof(InstanceDescriptorConverter))]
	public class ImageBackground : MarshalByRefObject, IAdornment, IPersistable, IBackgroundAdornment
	{
		private IAdornmentHost m_host;
		private Image m_image;

		/// <summary>
		/// Constructs a new <see cref="ImageBackground"/> adornment without a picture.
		/// </summary>
		public ImageBackground()
			: this(null)
		{
		}

		/// <summary>
		/// Constructs a new <see cref="ImageBackground"/> adornment showing the specified picture.
		/// </summary>
		public ImageBackground(Image image)
		{
			m_image = image;
		}

		/// <summary>
		/// Returns the name of this adornment.
		/// </summary>
		public override string ToString()
		{
			return "Image";
		}

		void IPersistable.Serialize(bool reading, IPersistBase persist)
		{
			persist.Serialize("Image", ref m_image);
		}

		/// <summary>
		/// Draws the picture stretched over the rectangle; without a picture nothing is drawn.
		/// </summary>
		AdornmentFlags IAdornment.Draw(AdornmentItem item, IGraphicsEx graphics, ref Rectangle rect, ref AdornmentInfo adornmentInfo, ref PaintInfo paintInfo)
		{
			if (m_image == null || rect.Width <= 0 || rect.Height <= 0)
				return AdornmentFlags.Custom;
			graphics.DrawImage(m_image, rect);
			return AdornmentFlags.Custom;
		}

		public void Draw(Graphics g, Rectangle r, Color clrExternal)
		{
			if (m_image == null || r.Width <= 0 || r.Height <= 0)
				return;
			g.DrawImage(m_image, r);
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
			get { return AdornmentFlags.None; }
		}

		IAdornmentHost IAdornment.Host
		{
			get { return m_host; }
			set { m_host = value; }
		}

		Color IAdornment.Color
		{
			get { return Color.Empty; }
			set { }
		}

		void IDisposable.Dispose()
		{
		}

		/// <summary>
		/// Gets or sets the assembly containing the <see cref="ImageBackground"/> adornment.
		/// </summary>
		[Browsable(false)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		public string AssemblyName
		{
			get { return GetType().Assembly.GetName().Name; }
			set { }
		}

		/// <summary>
		/// Gets or sets the picture drawn as the background.
		/// </summary>
		[DefaultValue(null), NotifyParentProperty(true)]
		public Image Image
		{
			get { return m_image; }
			set
			{
				m_image = value;
				if (m_host != null)
				{
					m_host.FrameAmbient.Repaint();
					m_host.OnAdornmentDirty(false, false);
				}
			}
		}
	}
}
