/*
 * Groups a chart's major and minor grid lines with the interlaced band settings and forwards
 * changes to the ambient object as repaint requests. The major line is built eagerly and marked
 * Major, which gives it visible, dotted defaults. The minor line is created only when Minor is
 * first read, and only after that does the designer serialize it. The ambient is stored here and
 * pushed down into the grid lines at construction and again through SetAmbient. Persistence writes
 * both lines, then the interlaced flag and color, according to the FileContents flags.
 */
using System.Drawing;
using System.Drawing.Drawing2D;
using System.ComponentModel;
using DravoTec.WinForms.Internal;

namespace DravoTec.WinForms
{
    /// <summary>
    /// Represents a grid
    /// </summary>
    [TypeConverter(typeof(ExpandableObjectConverter))]
    public sealed class Grids : IRequiresAmbient, IPersistable
    {
        #region Fields and Construction
        IAmbient m_ambient;
        /// <summary>
        /// m_minor stays null until Minor is read or a load assigns it.
        /// </summary>
        GridLine m_major,m_minor;
        AmbientColor m_interlacedColor;
        bool m_interlaced;        
        
        /// <include file='doc.xml' path='/docs/doc[@for="Grids.Grids.Grids"]/*' />
        public Grids()
        {
            m_major = new GridLine();
            // Major is set before Visible and Style so the line takes the defaults of a major
            // line.
            m_major.Major = true ;
            m_major.Visible = true;            
            m_major.Style = DashStyle.Dot;
            // The band color starts tied to the ambient, so ShouldSerializeInterlacedColor reports
            // false until it is changed.
            m_interlacedColor = new AmbientColor(ElementColor.Transparent);
        }

        /// <summary>
        /// The public constructor runs first and creates the major line without an ambient, then
        /// the ambient is attached here.
        /// </summary>
        internal Grids(IAmbient ambient) : this()
        {
            m_ambient = ambient;
            AmbientUtils.SetAmbient(m_major, ambient);
        }
        #endregion

        #region Serialization
        
        void IRequiresAmbient.SetAmbient(IAmbient ambient)
        {
            m_ambient = ambient;
            AmbientUtils.SetAmbient(m_major, ambient);
            // m_minor may still be null here if Minor has never been read.
            AmbientUtils.SetAmbient(m_minor, ambient);
        }
        
        void IPersistable.Serialize(bool loading, IPersistBase pb)
        {
            var cont = (FileContents)pb.FileContents;
            // The returned object is stored back, so after loading, the field may hold a different
            // instance.
            m_major = (GridLine)pb.Serialize("Major", m_major, "GridLine", ObjFlags.None);
            m_minor = (GridLine)pb.Serialize("Minor", m_minor, "GridLine", ObjFlags.None);            
            // Only the saving pass re-applies the Major flag to the line just returned.
            if (!loading)
            {
                m_major.Major = true;
            }
            if ((cont & FileContents.General) != 0)
            {
                pb.Serialize("Interlaced", ref m_interlaced, false);                        
            }
            if ((cont & FileContents.ColorsAndStyles) != 0)
            {
                m_interlacedColor.Serialize("InterlacedColor", pb);
            }
        }

        #endregion

        #region Private
        /// <summary>
        /// Without an ambient, as after the public constructor, values are still stored but no
        /// repaint is requested.
        /// </summary>
        void NotifyPropertyChanged(RepaintFlags repaint)
        {
            if (m_ambient != null)
            {
                m_ambient.Repaint(repaint);                
            }
        }

        #endregion

        #region Public
        /// <summary>
        /// Return a string describing the elements of the Grids
        /// </summary>
        public override string ToString()
        {
            return "Gridlines and Tickmarks"; 
        }

        /// <summary>
        /// Major grid line
        /// </summary>  
        [
        DesignerSerializationVisibility(DesignerSerializationVisibility.Content),
        EldevexDescription("Grids.Major")
        ]
        public GridLine Major
        {
            get
            {
                return m_major;
            }            
        }

        /// <summary>
        /// Minor grid line
        /// </summary>  
        [        
        DesignerSerializationVisibility(DesignerSerializationVisibility.Content),
        EldevexDescription("Grids.Minor")
        ]
        public GridLine Minor
        {
            get
            {
                // Lazily creates the minor line with the current ambient, which may be null; after
                // this ShouldSerializeMinor returns true.
                if(m_minor==null)
                {
                    m_minor = new GridLine(m_ambient);
                }
                return m_minor;        
            }            
        }

        /// <summary>
		/// Interlaced grid lines
		/// </summary>  
		[
		DefaultValue(false),
		EldevexDescription("Axis.Interlaced"),
		NotifyParentProperty(true),
		]
		public bool Interlaced
		{
			get
			{
				return m_interlaced;
			}
			set
			{
				m_interlaced = value;
				// Toggling the bands requests a repaint of the whole graph, together with
				// NoRepaintWhenSizing. A color change requests only InteriorPlateBitmap.
				NotifyPropertyChanged(RepaintFlags.AllGraph|RepaintFlags.NoRepaintWhenSizing);
			}
		}


		/// <summary>
		/// Color of odd bands
		/// </summary>  
		[		
		EldevexDescription("Axis.InterlacedColor"),
		NotifyParentProperty(true)
		]
		public Color InterlacedColor
		{
			get
			{
				// The color is resolved through the ambient on every read.
				return m_interlacedColor.Get(m_ambient);
			}
			set
			{
				m_interlacedColor.Set(value);
				NotifyPropertyChanged(RepaintFlags.InteriorPlateBitmap);
			}
		}
        #endregion

        #region ShouldSerializeXXX
        /// <include file='doc.xml' path='/docs/doc[@for="Grids.ShouldSerializeMinor"]/*' />
        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool ShouldSerializeMinor()
        {
            return m_minor!=null;
        }


        /// <include file='doc.xml' path='/docs/doc[@for="Grids.ShouldSerializeInterlacedColor"]/*' />
        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool ShouldSerializeInterlacedColor()
        {
            // Written only when the color does not come from the ambient.
            return !m_interlacedColor.IsFromAmbient;
        }
        #endregion
    }
}
