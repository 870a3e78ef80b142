/*
 * Holds the settings of one chart grid line: visibility and tick-mark placement, on top of what
 * the Line base class keeps. Each change triggers a repaint. The Major flag, set by the owning
 * Grids, drives the defaults, so a major line defaults to visible and dotted and a minor one to
 * hidden and solid. Persistence splits the fields by FileContents flags, so colors and styles can
 * be saved or loaded apart from the general settings.
 */
using System.ComponentModel;
using System.Drawing.Drawing2D;
using DravoTec.WinForms.Internal;

namespace DravoTec.WinForms
{
    /// <summary>
    /// Represents a grid line
    /// </summary>
    [TypeConverter(typeof(ExpandableObjectConverter))]
    public sealed class GridLine : Line, IPersistable
    {
        #region Fields and Construction
        bool m_major, m_visible;
        TickMark m_tickMark;
        
		/// <summary>
		/// Default Constructor. 
		/// </summary>
        public GridLine()
        : this(null)
		{			
		}
		internal GridLine(IAmbient ambient) : base(ambient, ElementColor.Grid )
		{
			// Starts at Outside, matching both the serialization default and the DefaultValue
			// attribute.
			m_tickMark = TickMark.Outside;
		}
        #endregion

        #region Serialization
        void IPersistable.Serialize(bool loading, IPersistBase pb)
        {
			var cont = (FileContents)pb.FileContents;
            // Color and style settings are delegated to the Line base serializer.
            if ((cont & FileContents.ColorsAndStyles) != 0)
            {
                Serialize(pb);
            }
            if ((cont & FileContents.General) != 0)
            {
                // The default passed is DefaultVisible, which follows m_major, so Major has to be
                // set before this call for major and minor lines to get their own defaults.
                pb.Serialize("Visible", ref m_visible, DefaultVisible);
                // The value-returning overload is used, and its result is cast through object back
                // to TickMark.
                m_tickMark = (TickMark)(object)pb.Serialize("TickMark", m_tickMark, TickMark.Outside);                
            }
        }
        #endregion

		#region Misc

		/// <summary>
		/// Major lines default to visible, minor lines to hidden.
		/// </summary>
		private bool DefaultVisible
		{
			get
			{
				return m_major;
			}
		}

		internal bool Major
		{
			get
			{
				return m_major;
			}
			set
			{
				m_major = value;
			}
		}

		/// <summary>
		/// For example, a major line with no explicit style draws dotted, and a minor one draws
		/// solid.
		/// </summary>
		protected override DashStyle DefaultStyle
		{						
			get { return m_major ? DashStyle.Dot : DashStyle.Solid; }			
		}

		#endregion

        #region Public
        /// <summary>
        /// Return a string describing the elements of the GridLine
        /// </summary>
        public override string ToString()
        {
            return "Gridlines and Tickmarks attributes"; 
        }
		/// <summary>
		/// Specifies whether the grid line is visible or not.
		/// </summary>		
		[
		EldevexDescription("GridLine.Visible"),
		NotifyParentProperty(true)
		]
		public bool Visible
		{
			get
			{
				return m_visible;
			}
			set
			{						
				m_visible = value;                
                Repaint();
			}
		}

        /// <summary>
		/// Tick mark style of the grid line
		/// </summary>  
		[
		NotifyParentProperty(true),
		EldevexDescription("GridLine.TickMark"),
		DefaultValue(TickMark.Outside)
		]
		public TickMark TickMark
		{
			get
			{
				return m_tickMark;
			}
			set
			{
				m_tickMark = value;							
                Repaint();
			}
		}
        #endregion

        #region ShouldSerializeXXX
        /// <include file='doc.xml' path='/docs/doc[@for="GridLine.ShouldSerializeVisible"]/*' />
        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool ShouldSerializeVisible()
        {
            // For example, a major line with Visible set to false differs from its default of
            // true, so it is serialized.
            return m_visible!=DefaultVisible;
        }
        #endregion
    }
}
