using System;
using System.ComponentModel;
using System.Drawing.Design;
using DravoTec.WinForms;
using DravoTec.WinForms.Internal;
using System.Drawing.Drawing2D;
using IDisposable = System.IDisposable;

namespace DravoTec.WinForms.Statistical
{
	/// <summary>
	/// A holder of all galleries attributes in Statistical add-in.
	/// </summary>
	[TypeConverter(typeof(ExpandableObjectConverter))]
	public class Galleries : IPersistable
	{
		private BoxPlot _boxplot;
		private Regression _regression;
		private Chart _chart
		;	
		private Gallery _gallery;
		private Histogram _histogram;
		private FrequencyPolygon _frequencyPolygon;
		private Ogive _ogive;
		private XChart _xchart;
		private RChart _rchart;
		private PChart _pchart;
		private NPChart _npchart;

		private int _initializing;

		/// <summary>
		/// Builds the object with default attribute values.
		/// </summary>
		public Galleries()
		{
			_boxplot = new BoxPlot();
			_regression = new Regression();
			_histogram = new Histogram();
			_frequencyPolygon = new FrequencyPolygon();
			_ogive = new Ogive();
			_xchart = new XChart();
			_rchart = new RChart();
			_pchart = new PChart();
			_npchart = new NPChart();
		}

		// <IPersistable>
		void IPersistable.Serialize(bool save, IPersistBase pers)
		{
			// Only the selected gallery is stored in this branch; the per-gallery attribute
			// objects are read or written in the other branch.
			if((pers.Flags & PersFlags.NotLoading)!=0)
			{
				// On save the current gallery is taken from the chart's live attributes, so a
				// gallery chosen directly on the chart is stored even if Current was never set.
				if(save && _chart!=null)
					this.UpdateCurrentGallery(_chart.GalleryAttributes.GetType());

				_gallery = (Gallery) pers.Serialize("Current", _gallery, Gallery.None);
				return;
			}

			// The attribute objects are always written, even at default values, so a load replaces
			// each of them with the stored one.
			_boxplot = (BoxPlot) pers.Serialize("BoxPlot",_boxplot,null,ObjFlags.AlwaysPersist);
			_histogram = (Histogram) pers.Serialize("IntervalCharts",_histogram,null,ObjFlags.AlwaysPersist);
			_frequencyPolygon = (FrequencyPolygon) pers.Serialize("FrequencyPolygon",_frequencyPolygon,null,ObjFlags.AlwaysPersist);
			_ogive = (Ogive) pers.Serialize("Ogive",_ogive,null,ObjFlags.AlwaysPersist);			
			_regression = (Regression) pers.Serialize("Regression",_regression,null,ObjFlags.AlwaysPersist);
			_xchart = (XChart) pers.Serialize("XChart",_xchart,null,ObjFlags.AlwaysPersist);
			_rchart = (RChart) pers.Serialize("RChart",_rchart,null,ObjFlags.AlwaysPersist);
			_pchart = (PChart) pers.Serialize("PChart",_pchart,null,ObjFlags.AlwaysPersist);
			_npchart = (NPChart) pers.Serialize("NPChart",_npchart,null,ObjFlags.AlwaysPersist);
		}
		// </IPersistable>

		internal Gallery CurrentGallery
		{
			get
			{
				return _gallery;
			}
			set
			{
				_gallery = value;
			}
		}

		/// <summary>
		/// While the extensions are being added, _initializing is non-zero and SetValue does nothing, so the
		/// chart's gallery is not switched halfway through registration.
		/// </summary>
		internal void InitExtensions(ExtensionCollection extensions)
		{
			_initializing++;

			extensions.Add(_boxplot);
			extensions.Add(_histogram);
			extensions.Add(_frequencyPolygon);
			extensions.Add(_ogive);

			extensions.Add(_regression);
			extensions.Add(_xchart);
			extensions.Add(_rchart);
			extensions.Add(_pchart);
			extensions.Add(_npchart);

			_initializing--;
		}

		/// <summary>
		/// Removal runs in the reverse order of InitExtensions.
		/// </summary>
		internal void ClearExtensions(ExtensionCollection extensions)
		{
			extensions.Remove(_npchart);
			extensions.Remove(_pchart);
			extensions.Remove(_rchart);
			extensions.Remove(_xchart);

			extensions.Remove(_regression);
			extensions.Remove(_ogive);
			extensions.Remove(_frequencyPolygon);
			extensions.Remove(_histogram);
			extensions.Remove(_boxplot);
		}

		/// <summary>
		/// The chart is taken from stat only after every attribute object is attached, so SetValue
		/// has no chart until this point and does nothing.
		/// </summary>
		internal void Attach(Statistics stat)
		{
			_regression.Attach(stat);
			_histogram.Attach(stat);
			_frequencyPolygon.Attach(stat);
			_ogive.Attach(stat);

			_boxplot.Attach(stat);
			_xchart.Attach(stat);
			_rchart.Attach(stat);
			_pchart.Attach(stat);
			_npchart.Attach(stat);

			_chart = stat.Chart;
		}

		/// <summary>
		/// This replaces the attribute objects with those already registered on the chart, so the
		/// chart and this holder share the same instances. Find may return null for a type that is
		/// not registered.
		/// </summary>
		internal void AttachExisting(ExtensionCollection extensions, Statistics stat)
		{
			_regression = (Regression)extensions.Find(typeof(Regression));
			_histogram = (Histogram)extensions.Find(typeof(Histogram));
			_frequencyPolygon = (FrequencyPolygon)extensions.Find(typeof(FrequencyPolygon));
			_ogive = (Ogive)extensions.Find(typeof(Ogive));

			_boxplot = (BoxPlot) extensions.Find(typeof(BoxPlot));
			_xchart = (XChart) extensions.Find(typeof(XChart));
			_rchart = (RChart) extensions.Find(typeof(RChart));
			_pchart = (PChart) extensions.Find(typeof(PChart));
			_npchart = (NPChart) extensions.Find(typeof(NPChart));
			this.Attach(stat); 
		}

		///
		/// <summary>
		/// Sets the Chart Type values
		/// 
		/// </summary>
		internal void SetValue()
		{
			// This returns when there is no chart yet or when InitExtensions is still running;
			// the stored _gallery is kept and is applied by a later call.
			if (_chart == null || _initializing != 0)
				return;

			switch (_gallery)
			{
				// An unknown enum value is treated like None and clears the chart's gallery
				// attributes.
				case Gallery.None:
				default:
					_chart.GalleryAttributes = null;
					break;
				case Gallery.BoxPlot:
					_chart.GalleryAttributes = _boxplot;
					break;
				case Gallery.Histogram:
					_chart.GalleryAttributes = _histogram;
					break;
				case Gallery.FrequencyPolygon:
					_chart.GalleryAttributes = _frequencyPolygon;
					break;
				case Gallery.Ogive:
					_chart.GalleryAttributes = _ogive;
					break;
				case Gallery.Regression:
					_chart.GalleryAttributes = _regression;
					break;
				case Gallery.XChart:
					_chart.GalleryAttributes = _xchart;
					break;
				case Gallery.RChart:
					_chart.GalleryAttributes = _rchart;
					break;
				case Gallery.PChart:
					_chart.GalleryAttributes = _pchart;
					break;
				case Gallery.NPChart:
					_chart.GalleryAttributes = _npchart;
					break;
			}
		}

		/// <summary>
		/// This maps a gallery attribute type back to its enum value. Any type not listed here,
		/// including a base or derived type, gives None.
		/// </summary>
		internal void UpdateCurrentGallery(Type typeSave)
		{
			if (typeSave==typeof(BoxPlot))
				_gallery = Gallery.BoxPlot;
			else if (typeSave==typeof(Histogram))
				_gallery = Gallery.Histogram;
			else if (typeSave==typeof(FrequencyPolygon))
				_gallery = Gallery.FrequencyPolygon;
			else if (typeSave==typeof(Ogive))
				_gallery = Gallery.Ogive;
			else if (typeSave==typeof(Regression))
				_gallery = Gallery.Regression;
			else if (typeSave==typeof(XChart))
				_gallery = Gallery.XChart;
			else if (typeSave==typeof(RChart))
				_gallery = Gallery.RChart;
			else if (typeSave==typeof(PChart))
				_gallery = Gallery.PChart;
			else if (typeSave==typeof(NPChart))
				_gallery = Gallery.NPChart;
			else 
				_gallery = Gallery.None;
		}

		/// <summary>
		/// Returns a string that represents the current object.
		/// </summary>
		public override string ToString()
		{
			return "Gallery Types";
		}

		/// <summary>
		/// Gets or sets the chart gallery types
		/// </summary>
		
		[NotifyParentProperty(true)]
		[DefaultValue(Gallery.None)]
		public Gallery Current
		{
			get
			{
				return _gallery;
			}
			set
			{
				// Setting the value applies it to the chart at once, unless SetValue returns
				// early.
				_gallery = value;
				SetValue();
			}
		}

		/// <summary>
		/// Gets the attributes that control the behavior and appearance of boxplot.
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[NotifyParentProperty(true)]
		public BoxPlot BoxPlot
		{
			get
			{
				return _boxplot;
			}
		}

		/// <summary>
		/// Gets the attributes that control the behavior and appearance of IntervalChart.
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[NotifyParentProperty(true)]
		public Histogram Histogram
		{
			get
			{
				return _histogram;
			}
		}

		/// <summary>
		/// Gets the attributes that control the behavior and appearance of frequency polygon.
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[NotifyParentProperty(true)]
		public FrequencyPolygon FrequencyPolygon
		{
			get
			{
				return _frequencyPolygon;
			}
		}

		/// <summary>
		/// Gets the attributes that control the behavior and appearance of ogive.
		/// </summary>
		[NotifyParentProperty(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public Ogive Ogive
		{
			get
			{
				return _ogive;
			}
		} 

		/// <summary>
		/// Gets the attributes that control the behavior and appearance of regression.
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[NotifyParentProperty(true)]
		public Regression Regression
		{
			get
			{
				return _regression;
			}
		}

		/// <summary>
		/// Gets the attributes that control the behavior and appearance of XChart.
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[NotifyParentProperty(true)]
		public XChart XChart
		{
			get
			{
				return _xchart;
			}
		}

		/// <summary>
		/// Gets the attributes that control the behavior and appearance of rChart.
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[NotifyParentProperty(true)]
		public RChart RChart
		{
			get
			{
				return _rchart;
			}
		}

		/// <summary>
		/// Gets the attributes that control the behavior and appearance of pChart.
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[NotifyParentProperty(true)]
		public PChart PChart
		{
			get
			{
				return _pchart;
			}
		}

		/// <summary>
		/// Gets the attributes that control the behavior and appearance of npChart.
		/// </summary>
		[NotifyParentProperty(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public NPChart NPChart
		{
			get
			{
				return _npchart;
			}
		}

		/// <summary>
		/// Represents a type of Gallery.
		/// </summary>
		public enum Gallery
		{
			None,
			BoxPlot,
			Histogram,
			FrequencyPolygon,
			Ogive,
			Regression,
			XChart,
			RChart,
			PChart,
			NPChart
		};
	}
}
