/*
 * Holds the data model of a gadget page: the page, its items with drill-down targets and
 * parameters, and image maps of hit-test shapes. Each class reads and writes itself through
 * IPersistableWrapper.Serialize, where the same code path saves or loads depending on the saving
 * flag and the persistence flags (Server, Xml). A page remembers, for each orientation and
 * rotation, when it was last rebuilt and under which coherence stamp. PageMap.Detect turns a tap
 * point into the item it hits, asking each shape how close the point is. GadgetEventState carries
 * a request's result back to the owning control's UI thread.
 */
using System;
using System.Drawing;
using System.Net;
using System.Windows.Forms;
using System.Collections.Generic;
using System.Xml;
using ValnoVo.Data;

namespace ValnoVo
{
	using ValnoVo.Data;

	/// <summary>
	/// Keeps four last-updated times and four coherence stamps, one for each combination of
	/// portrait or landscape with rotated or not. LastUpdated, CheckCoherence and ChangeUpdated all
	/// select the slot with the same pair of flags.
	/// </summary>
	public class GadgetPage : IPersistableWrapper 
	{
		//! page is refreshed 
		private bool m_refreshEnabled ;
		//! time to refresh page
		private int m_refreshMilliseconds ;
		private List<int> m_parameterIndices;
		private string m_type;
		private string m_title;
		//! Date when page was updated (used for all).
		private DateTime m_lastUpdatedPortrait;
		private DateTime m_lastUpdatedPortraitRotated;
		private DateTime m_lastUpdatedLandscape;
		private DateTime m_lastUpdatedLandscapeRotated;
		private string m_coherence;
		private string m_coherencePortrait;
		private string m_coherenceLandscape;
		private string m_coherencePortraitRotated;
		private string m_coherenceLandscapeRotated;

		private List<GadgetPageItem> m_items;
		/// <summary>
		/// A new page has every time at DateTime.MinValue and coherence "X", while the four
		/// per-layout stamps are still null. CheckCoherence is therefore false for every layout
		/// until ChangeUpdated runs for it.
		/// </summary>
		public GadgetPage()
		{
			ResetLastUpdated();
			ResetCoherence();
		}
		
		public void ResetLastUpdated()
		{
			m_lastUpdatedPortrait = DateTime.MinValue;
			m_lastUpdatedPortraitRotated = DateTime.MinValue;

			m_lastUpdatedLandscape = DateTime.MinValue;
			m_lastUpdatedLandscapeRotated = DateTime.MinValue;
		}

		public void ResetCoherence()
		{
			m_coherence = "X" ;
		}

		public string Type 
		{
			get { return m_type ; }
		}

		public bool RefreshEnabled
		{
			get { return m_refreshEnabled ; }
		}

		public int RefreshMilliseconds
		{
			get { return m_refreshMilliseconds ; }
		}

		public List<GadgetPageItem> Items
		{
			get { return m_items ; }
		}

		public string Title
		{
			get { return m_title ; }
		}
		
		public DateTime LastUpdated(bool isLandscape, bool rotate)
		{
			if(isLandscape)
			{
				if(!rotate)
					return m_lastUpdatedLandscape;
				else
					return m_lastUpdatedLandscapeRotated;
			}
			else
			{
				if(!rotate)
					return m_lastUpdatedPortrait;
				else
					return m_lastUpdatedPortraitRotated;
			}
		}
		
		/// <summary>
		/// True only when the stamp saved by ChangeUpdated for this layout equals the current
		/// Coherence. Assigning a new Coherence marks all four layouts stale at once.
		/// </summary>
		public bool CheckCoherence(bool isLandscape, bool rotate)
		{
			string s;
			if (isLandscape)
			{
				s = rotate ? m_coherenceLandscapeRotated : m_coherenceLandscape;
			}
			else // portrait
			{
				s = rotate ? m_coherencePortraitRotated : m_coherencePortrait;
			}

			return s == m_coherence;
		}

		/// <summary>
		/// Records that this one layout was just rebuilt: it stamps the current time and copies the
		/// current coherence, so CheckCoherence becomes true for this layout alone.
		/// </summary>
		public void ChangeUpdated(bool isLandscape, bool rotate)
		{
			if(isLandscape)
			{
				if(rotate)
				{
					m_lastUpdatedLandscapeRotated = DateTime.Now;
					m_coherenceLandscapeRotated = m_coherence;
				}
				else
				{
					m_lastUpdatedLandscape = DateTime.Now;
					m_coherenceLandscape = m_coherence;
				}
			}
			else
			{
				if(rotate)
				{
					m_lastUpdatedPortraitRotated = DateTime.Now;
					m_coherencePortraitRotated = m_coherence;
				}
				else
				{
					m_lastUpdatedPortrait = DateTime.Now;
					m_coherencePortrait = m_coherence;
				}
			}
		}

		public string Coherence
		{
			get{ return m_coherence ; }
			set{ m_coherence = value ; }
		}

		/// <summary>
		/// Returns null when no indices were loaded, which is not the same as an empty list.
		/// Indices outside owner.Parameters are dropped. For example, indices [0, 5] with 3
		/// parameters yield only parameter 0.
		/// </summary>
		public List<Parameter> UsedParameters(Gadget owner)
		{
			if (m_parameterIndices == null)
			{
				return null;
			}

			List<Parameter> rv = new List<Parameter>();
			List<Parameter> parameters = owner.Parameters;

			foreach (int index in m_parameterIndices)
			{
				if (index >= 0 && index < parameters.Count)
				{
					rv.Add(parameters[index]);
				}
			}
			return rv;
		}

		//
		//	Interface IPersistableWrapper
		//
		void IPersistableWrapper.Serialize(bool saving, IPersistWrapper pers)
		{
			pers.Serialize("RefreshEnabled", ref m_refreshEnabled, false);
			pers.Serialize("RefreshInterval", ref m_refreshMilliseconds, 0);

			pers.Serialize("Type", ref m_type);
			pers.Serialize("PageTitle", ref m_title);

			// The times are persisted only when the Server flag is absent. With the flag set, the
			// fields keep whatever they held. They travel as longs through Utils conversions.
			if ((pers.Flags & PersWrapperFlags.Server) == 0)
			{
				long timePortrait = Utils.DateToLong(m_lastUpdatedPortrait);
				long timeLandscape = Utils.DateToLong(m_lastUpdatedLandscape);
				long timePortraitRotated = Utils.DateToLong(m_lastUpdatedPortraitRotated);
				long timeLandscapeRotated = Utils.DateToLong(m_lastUpdatedLandscapeRotated);
				pers.Serialize("LastUpdatedPortrait", ref timePortrait, 0L);
				pers.Serialize("LastUpdatedLandscape", ref timeLandscape, 0L);
				pers.Serialize("LastUpdatedPortraitRotated", ref timePortraitRotated, 0L);
				pers.Serialize("LastUpdatedLandscapeRotated", ref timeLandscapeRotated, 0L);
				if (!saving)
				{
					m_lastUpdatedPortrait = Utils.LongToDate(timePortrait);
					m_lastUpdatedLandscape = Utils.LongToDate(timeLandscape);
					m_lastUpdatedPortraitRotated = Utils.LongToDate(timePortraitRotated);
					m_lastUpdatedLandscapeRotated = Utils.LongToDate(timeLandscapeRotated);
				}
			}
			// On save the count comes from the list, and a null list saves as 0. On load it starts
			// at 0 and the Serialize call fills it in.
			int parameterIndicesCount = saving ? (m_parameterIndices == null ? 0 : m_parameterIndices.Count) : 0;

			pers.Serialize("ParameterCount", ref parameterIndicesCount, 0);
			if (!saving)
			{
				// A count of zero loads as a null list, which UsedParameters then reports as null.
				if (parameterIndicesCount == 0)
				{
					m_parameterIndices = null;
				} else {
					m_parameterIndices = new List<int>();
				}
			}
			for (int n = 0 ; n < parameterIndicesCount ; ++n)
			{
				int parameterIndex = saving ? m_parameterIndices[n] : 0;
				// Each index is keyed by its position ("Parameter0", "Parameter1", …), so the
				// order of the list is preserved.
				pers.Serialize("Parameter"+n.ToString(), ref parameterIndex, 0);
				if (!saving)
				{
					m_parameterIndices.Add(parameterIndex);
				}
			}

			Utils.SerializeList<GadgetPageItem>("PageItems", "PageItem", saving, pers, ref m_items);
		}
	}

	public class GadgetPageItem : IPersistableWrapper
	{
		private string      m_id;
		private string      m_drillDownTarget;
		private DrillDownStyle m_drillDownStyle;
		private List<DrillDownParameter> m_parameters;
		
		private Gadget m_drillDownGadget;
		private int m_drillDownKey;
		public string ID
		{
			get{ return m_id ;}
		}

		public string DrillDownTarget
		{
			get{ return m_drillDownTarget ; }
		}

		public DrillDownStyle DrillDownStyle
		{
			get { return m_drillDownStyle ; }
		}

		public List<DrillDownParameter> DrillDownParameters
		{
			get{ return m_parameters ;}
		}

		public int DrillDownKey
		{
			get { return m_drillDownKey ; }
			set { m_drillDownKey = value ; }
		}

		public Gadget DrillDownGadget
		{
			get { return m_drillDownGadget ; }
			set { m_drillDownGadget = value ; }
		}

		//
		//IPersistableWrapper interface
		//
		void IPersistableWrapper.Serialize(bool saving, IPersistWrapper pers)
		{
			// DrillDownKey is stored only outside server persistence. DrillDownGadget is never
			// serialized and must be set again after loading.
			if ((pers.Flags & PersWrapperFlags.Server) == 0)
			{
				pers.Serialize("DrillDownKey", ref m_drillDownKey, 0);
			}
			pers.Serialize("id", ref m_id);
			pers.Serialize("DrillDownTarget", ref m_drillDownTarget);
			// The enum uses the value-returning overload with DrillDownStyle.None as the default,
			// so the result must be assigned back.
			m_drillDownStyle = (DrillDownStyle) pers.Serialize("DrillDownStyle", m_drillDownStyle, DrillDownStyle.None);

			Utils.SerializeList<DrillDownParameter>("DrillDownParameters", "DrillDownParameter", saving, pers, ref m_parameters);
		}

	}

	public class DrillDownParameter : IPersistableWrapper
	{
		private string m_name;
		private string m_value;
		
		public string Name
		{
			get { return m_name ; }
		}

		public string Value
		{
			get{ return m_value ; }
		}
		void IPersistableWrapper.Serialize(bool saving, IPersistWrapper pers)
		{
			pers.Serialize("Name", ref m_name);
			pers.Serialize("Value", ref m_value);
		}
	}

	class GadgetEventArgs: EventArgs
	{
		public Exception Exception;
		public Object    Result;
		public int  Position;
		public bool Landscape;
		public bool Rotate;
		public object Context;
	}

	/// <summary>
	/// Ties a handler and its arguments to the control whose UI thread must receive them, together
	/// with the pending web request.
	/// </summary>
	class GadgetEventState
	{
		private GadgetEventArgs m_args;
		private GadgetEventHandler m_handler;
		private Control m_owner;
		private HttpWebRequest m_request;

		public GadgetEventState(Control owner, GadgetEventHandler handler, HttpWebRequest request)
		{
			m_args = new GadgetEventArgs();
			m_handler = handler;
			m_owner = owner;
			m_owner.Disposed += OnOwnerDisposed;
			// On the device a control has its window from construction; on the desktop it is made
			// here, so a reply that comes before the form shows can be handed to it.
			GC.KeepAlive(owner.Handle);

			m_request = request;
		}

		public GadgetEventArgs Args
		{
		    get{ return m_args ; }
		}

		public HttpWebRequest Request
		{
			get { return m_request ; }
			set { m_request = value ; }
		}

		/// <summary>
		/// Runs the handler synchronously on the owner's UI thread. If the owner was closed or
		/// disposed, nothing is called.
		/// </summary>
		internal void Notify()
		{
			// a closed owner (its window gone, not yet disposed) is treated as disposed
			Control owner = m_owner;
			if (owner != null && owner.IsHandleCreated)
			{
				owner.Invoke(m_handler, new object[]{this, m_args});
			}
		}

		/// <summary>
		/// Clearing the owner makes every later Notify a no-op, so no call is made into a disposed
		/// control.
		/// </summary>
		void OnOwnerDisposed(object sender, EventArgs e)
		{
			m_owner = null;
		}

	}

	class ImageOutput
	{
		public Image           Image;
		public List<PageMap>   Maps;
	}

	class PGLicenseException : Exception
	{
		private int m_code;

		public PGLicenseException(int code):
		base("License Error: " + code)
		{
			m_code = code;
		}
	}

	class PageMap: IPersistableWrapper
	{
		private Rectangle m_rect;
		
		private string m_id;
		private List<PageMapItem> m_items;
		private string[] m_drillDown; // drill down data


		public PageMap()
		{
			m_items = new List<PageMapItem>();
		}

		public string ID
		{
			get{ return m_id ; }
		}

		public string[] DrillDown
		{
			get{ return m_drillDown ; }
		}

		/// <summary>
		/// Returns null when the point lies outside the map rectangle. Otherwise the point is
		/// shifted to map-relative coordinates, because item shapes are stored relative to the
		/// map's top-left corner. An exact hit (0) wins at once. Otherwise the item with the
		/// smallest positive near-miss distance is returned, or null if there is none.
		/// </summary>
		public PageMapItem Detect(Point point, int touchRange)
		{
			if (!m_rect.Contains(point))
			{
				return null;
			}
			point.X -= m_rect.X;
			point.Y -= m_rect.Y;

			int bestDistance = int.MaxValue;
			PageMapItem bestItem = null;

			foreach(PageMapItem item in m_items)
			{
				int d = item.Detect(point, touchRange);
				if (d == 0)
				{
					return item;
				}
				else if (d > 0 && d < bestDistance)
				{
					bestDistance = d;
					bestItem = item;
				}
			}
			return bestItem;
		}

		
		/// <summary>
		/// Walks the direct child elements and picks the shape type from each element name; unknown
		/// names are skipped. CurrentNode is pointed at each element before its Serialize call, so
		/// the item reads that element's attributes.
		/// </summary>
		void LoadFromXml(XmlLoadPersistCompact xmlLoadCompact)
		{
			if (xmlLoadCompact == null)
				return;

			foreach(XmlElement element in Compatibility.XmlChildren((XmlElement)xmlLoadCompact.CurrentNode))
			{
				PageMapItem item = null;
				if (element.Name == "rect")
				{
					item = new PageMapItemRect();
				}
				else if (element.Name == "circle")
				{
					item = new PageMapItemCircle();
				}
				else if (element.Name == "poly")
				{
					item = new PageMapItemPolygon();
				}
				else if (element.Name == "error")
				{
					item = new PageMapItemError();
				}
				else
				{
					item = null;
				}

				if (item != null)
				{
					xmlLoadCompact.CurrentNode = element;
					((IPersistableWrapper)item).Serialize(false, xmlLoadCompact);
					m_items.Add(item);
				}
			}
		}
		//
		//IPersistableWrapper implementation
		void IPersistableWrapper.Serialize(bool saving, IPersistWrapper pers)
		{
			// The rectangle travels through locals because Rectangle's properties cannot be passed
			// by ref.
			int L = 0, T = 0, W = 0, H = 0;
			if (saving)
			{
				L = m_rect.Left ;
				T = m_rect.Top ;
				W = m_rect.Width ;
				H = m_rect.Height ;
			}

			pers.StartSyncPackage();

			pers.Serialize("id", ref m_id);
			pers.Serialize("left", ref L, 0);
			pers.Serialize("top", ref T, 0);
			pers.Serialize("width", ref W, 0);
			pers.Serialize("height", ref H, 0);
			if (!saving)
			{
				m_rect = new Rectangle(L, T, W, H);
			}
							
			// In XML form only the attributes above and the child shapes are loaded. The
			// drill-down list and the typed item list exist only in the binary form.
			if ((pers.Flags & PersWrapperFlags.Xml) != 0)
			{
				if (!saving)
				{
					LoadFromXml(pers as XmlLoadPersistCompact);
				}
			} else {
				byte drillDownCount = 0;
				if (saving)
				{
					// The count is written as a byte, so a list longer than 255 strings would
					// wrap.
					drillDownCount = (byte)(m_drillDown == null ? 0 : m_drillDown.Length);
				}
				pers.Serialize(null, ref drillDownCount, 0);

				if (!saving)
				{
					m_drillDown = new string[drillDownCount];
				}
				for (int i = 0; i < drillDownCount; ++i)
				{
					string drillDown = saving ? m_drillDown[i] : null;
					pers.Serialize(null, ref drillDown);
					if (!saving)
					{
						m_drillDown[i] = drillDown;
					}
				}

				pers.EndSyncPackage();

				int pageItemCount = saving ? m_items.Count : 0;
				pers.Serialize(null, ref pageItemCount, 0);
				if (!saving)
				{
					m_items = new List<PageMapItem>();
				}
				PageMapItem savingItem = null;
				for (int i = 0 ; i < pageItemCount; ++i)
				{
					// Each item is preceded by its PersistenceID byte, and an ID of 0 carries no
					// payload. On load, 1 is rect, 2 polygon, 3 circle and 4 error. Any other ID
					// closes the package opened for it and adds nothing.
					byte pmiTypeID = 0 ;
					if (saving)
					{
						savingItem = m_items[i];
						pmiTypeID = m_items[i].PersistenceID;
					}
					pers.Serialize(null, ref pmiTypeID, 0);
					if(pmiTypeID != 0)
					{
						pers.StartSyncPackage();
						if (!saving)
						{
							switch(pmiTypeID)
							{
							case 1: savingItem = new PageMapItemRect(); break;
							case 2: savingItem = new PageMapItemPolygon(); break;
							case 3: savingItem = new PageMapItemCircle(); break;
							case 4: savingItem = new PageMapItemError(); break;
							default:
								pers.EndSyncPackage();
								continue;
							}
							m_items.Add(savingItem);
						}

						((IPersistableWrapper)savingItem).Serialize(saving, pers);
						pers.EndSyncPackage();
					}
				}
			}
		}
	}

	/// <summary>
	/// Base type for image-map shapes. m_rect is the shape's bounding box in map-relative
	/// coordinates, used by the base Detect.
	/// </summary>
	abstract class PageMapItem : IPersistableWrapper
	{
		protected Rectangle m_rect;
		private string m_title;
		private object m_drillDown;
		public abstract byte PersistenceID
		{ get; }

		public string Title
		{
			get { return m_title ; }
		}

		public object DrillDown
		{
			get { return m_drillDown ; }
		}

		/// <summary>
		/// The drill-down value is kept either as one string or as an array. Index 0 works for both
		/// forms; any other index needs the array form.
		/// </summary>
		public string DrillDownValue(int index)
		{
			if (index == 0)
			{
				string s = m_drillDown as string;
				if (s != null)
				{
					return s;
				}
				return ((string[])m_drillDown)[0];
			}
			else
			{
				return ((string[])m_drillDown)[index];
			}
		}

		/// <summary>
		/// Returns 0 for a point inside, a small positive distance for a near miss, and -1
		/// otherwise. On an axis where the shape is narrower than twice touchRange, distance is
		/// measured to its centre line; on a wider axis the point must fall within the edges.
		/// Example: touchRange 20, rect (10,10,6,100), point (20,50): cX=13 gives dX=7, dY=0, and 7
		/// &lt; 10 returns 7.
		/// </summary>
		public virtual int Detect(Point point, int touchRange)
		{
			if (m_rect.Contains(point))
			{
				return 0;
			}

			int dX = 0, dY = 0;
			int tMin = touchRange * 2;

			if (m_rect.Width < tMin)
			{
				int cX = (m_rect.Left+m_rect.Right)/2;
				dX = System.Math.Abs(cX - point.X);
			} else if (point.X < m_rect.Left || point.X > m_rect.Right)
			{
				return -1;
			}

	
			if (m_rect.Height < tMin)
			{
				int cY = (m_rect.Top+m_rect.Bottom)/2;
				dY = System.Math.Abs(cY - point.Y);
			} else if (point.Y < m_rect.Top || point.Y > m_rect.Bottom)
			{
				return -1;
			}

			int d = System.Math.Max(dX, dY);
			if(d < touchRange/2)
			{
				return d;
			} else {
				return -1;
			}
		}

		//
		//IPersistableWrapper implementation
		//
		public virtual void Serialize(bool saving, IPersistWrapper pers)
		{
			pers.Serialize("title", ref m_title);

			// The XML form carries only the title; drill-down values exist only in the binary
			// form.
			if ((pers.Flags & PersWrapperFlags.Xml) != 0)
				return;

			byte drillDownCount = 0;
			string [] drillDown = null;
			if (saving)
			{
				if(m_drillDown == null)
				{
					drillDownCount = 0;
				} else {
					string s = m_drillDown as string;
					if (s != null)
					{
						drillDownCount = 1;
					} else {
						drillDown = (string[])m_drillDown;
						drillDownCount = (byte)(drillDown.Length);
					}
				}
			}
			pers.Serialize(null, ref drillDownCount, 0);
			// On load a single value is stored directly as a string, not as a one-element array,
			// matching how saving counts it.
			if (!saving && drillDownCount > 1)
			{
				drillDown = new string[drillDownCount];
				m_drillDown = drillDown;
			}
			for (byte i = 0; i < drillDownCount ; ++i)
			{
				string value = null;
				if (saving)
				{
					if (drillDownCount == 1)
					{
						value = (string)m_drillDown;
					} else {
						value = drillDown[i];
					}
				}
				pers.Serialize(null, ref value);
				if(!saving)
				{
					if (drillDownCount == 1)
					{
						m_drillDown = value;
					} else {
						drillDown[i] = value;
					}
				}
			}
		}

		public virtual bool ShowMessage()
		{
			return false;
		}
	}

	class PageMapItemRect : PageMapItem
	{
		public override void Serialize(bool saving, IPersistWrapper pers)
		{
			base.Serialize (saving, pers);

			int L = 0, T = 0, W = 0, H = 0;
			if (saving)
			{
				L = m_rect.Left ;
				T = m_rect.Top ;
				W = m_rect.Width ;
				H = m_rect.Height ;
			}

			pers.Serialize("l", ref L, 0);
			pers.Serialize("t", ref T, 0);
			pers.Serialize("w", ref W, 0);
			pers.Serialize("h", ref H, 0);
			if (!saving)
			{
				m_rect = new Rectangle(L, T, W, H);
			}
		}

		public override byte PersistenceID { get { return 1; } }
	}

	class PageMapItemCircle: PageMapItem
	{
		private int m_x;
		private int m_y;
		private int m_r;

		public override int Detect(Point point, int touchRange)
		{
			// The bounding-box test comes first, then exact distance from the centre. Example:
			// centre (50,50), r 5, touchRange 20, point (58,50): the base returns 8. Since td=8 is
			// not below r, but r < 20 and 8 < 20, it returns 8.
			int d = base.Detect (point, touchRange);
			if (d < 0)
			{
				return d;
			}

			// The square root is truncated to an int before being compared with the radius.
			int td = (int)System.Math.Sqrt((point.X - m_x) * (point.X - m_x) + (point.Y - m_y) * (point.Y - m_y));
			if(td < m_r)
			{
				return 0;
			}
			else if (m_r < touchRange && td < touchRange)
			{
				return td;
			}
			else
			{
				return -1;
			}
		}

		public override void Serialize(bool saving, IPersistWrapper pers)
		{
			base.Serialize(saving, pers);

			pers.Serialize("x", ref m_x, 0);
			pers.Serialize("y", ref m_y, 0);
			pers.Serialize("r", ref m_r, 0);

			if (!saving)
			{
				m_rect = new Rectangle(m_x - m_r, m_y - m_r, 2 * m_r, 2 * m_r);
			}
		}

		public override byte PersistenceID { get { return 3; } }
	}

	class PageMapItemPolygon : PageMapItem
	{
		private Point[] m_points;

		/// <summary>
		/// Even-odd ray cast: count the edges crossed by a ray from the point toward increasing X.
		/// An odd count means the point is inside.
		/// </summary>
		public override int Detect(Point point, int touchRange)
		{
			if (!m_rect.Contains(point))
			{
				return -1;
			}
			//Invariant : point in rectangle

			int tally = 0;

			//Algorythme Odd-Even
			int num = m_points.Length;

			int i;
			double Hpx, Vpx;
			Point pi, pj;

			pi = m_points[0];

			Hpx = point.Y;
			Vpx = point.X;

			// i runs up to num inclusive, so i % num wraps to the first point and the edge from
			// the last point back to the first is tested.
			for (i = 1; i <= num; i++)
			{
				pj = m_points[i % num];

				// Horizontal edges are skipped. The strict lower bound and inclusive upper bound
				// make a vertex shared by two edges count once, while a peak counts twice.
				if (Hpx > (System.Math.Min(pi.Y, pj.Y))
					&& Hpx <= (System.Math.Max(pi.Y, pj.Y))
					&& Vpx <= (System.Math.Max(pi.X, pj.X))
					&& pi.Y != pj.Y)
				{
					double xint = (Hpx - pi.Y) * (pj.X - pi.X) / (pj.Y - pi.Y) + pi.X;
					if (pi.X == pj.X || Vpx <= xint)
					{	
						tally++;
					}
				}

				pi = pj;
			}
			// Only exact hits count: unlike the other shapes, a polygon returns no near-miss
			// distance.
			if( tally % 2 != 0)
			{
				return 0;
			}

			return -1;
		}

		public override void Serialize(bool saving, IPersistWrapper pers)
		{
			base.Serialize (saving, pers);

			int minX = int.MaxValue, minY = int.MaxValue, maxX = int.MinValue, maxY = int.MinValue;
			int x = 0, y = 0;

			// XML coords are comma-separated x,y pairs, and a trailing odd value is ignored.
			// Example: "0,0,10,0,10,10" gives 3 points and bounds (0,0,10,10).
			if (!saving && (pers.Flags & PersWrapperFlags.Xml) != 0)
			{
				string coords = null;
				pers.Serialize("coords", ref coords);
				if (coords != null)
				{
					string[] sXYs = coords.Split(',');

					m_points = new Point[sXYs.Length / 2];
					for(int i = 0, j = 0; j < m_points.Length; i += 2, j++)
					{
					    x = int.Parse(sXYs[i]);
						y = int.Parse(sXYs[i + 1]);

						minX = System.Math.Min(minX, x);
						minY = System.Math.Min(minY, y);

						maxX = System.Math.Max(maxX, x);
						maxY = System.Math.Max(maxY, y);

    					m_points[j] = new Point(x, y);
					}

    				m_rect = new Rectangle(minX, minY, maxX - minX, maxY - minY);
				}
				return;
			}

			// This byte is written as 0 on save, and on load it is read into a local and not used.
			byte drillDownSize = 0;
			pers.Serialize(null, ref drillDownSize, 0);

			int pointsCount = saving ? m_points.Length : 0;
			pers.Serialize(null, ref pointsCount, 0);
			List<Point> loadedPoints = saving ? null : new List<Point>();

			for(int i = 0; i < pointsCount; ++i)
			{
				if (saving)
				{
					x = m_points[i].X;
					y = m_points[i].Y;
				}

				pers.Serialize(null, ref x, 0);
				pers.Serialize(null, ref y, 0);

				if (!saving)
				{
					minX = System.Math.Min(minX, x);
					minY = System.Math.Min(minY, y);

					maxX = System.Math.Max(maxX, x);
					maxY = System.Math.Max(maxY, y);

					loadedPoints.Add(new Point(x, y));
				}
			}

			// The bounding box built from the loaded points feeds the Contains check in Detect.
			if (!saving)
			{
				m_points = loadedPoints.ToArray();
    			m_rect = new Rectangle(minX, minY, maxX - minX, maxY - minY);
			}
		}
		public override byte PersistenceID { get { return 2; } }
	}

	class PageMapItemError : PageMapItem
	{
		private string m_text;

		public override void Serialize(bool saving, IPersistWrapper pers)
		{
			base.Serialize(saving, pers);
			
			int L = 0, T = 0, W = 0, H = 0;
			if (saving)
			{
				L = m_rect.Left ;
				T = m_rect.Top ;
				W = m_rect.Width ;
				H = m_rect.Height ;
			}

			pers.Serialize("l", ref L, 0);
			pers.Serialize("t", ref T, 0);
			pers.Serialize("w", ref W, 0);
			pers.Serialize("h", ref H, 0);
			pers.Serialize("text", ref m_text);
			if (!saving)
			{
				m_rect = new Rectangle(L, T, W, H);
			}
		}

		public override byte PersistenceID { get { return 4;} }

		/// <summary>
		/// Shows the error text under the item's title and returns true, where the base returns
		/// false.
		/// </summary>
		public override bool ShowMessage()
		{
			Compatibility.ShowMessageBox(m_text, Title);
			return true;
		}
	}
}
