using System;
using System.Globalization;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing;
using System.Drawing.Design;
using System.Windows.Forms;
using System.Reflection;
using System.Resources;
using DravoTec.WinForms.Internal;
using DravoTec.WinForms.Internal.Highlight;

namespace DravoTec.WinForms.Statistical
{
	/// <summary>
	/// Chart extension that adds statistical studies to a chart.
	/// </summary>
	[ToolboxItem(typeof(StatisticalToolBoxItem))]
	[Designer(typeof(LinkedExtensionDesigner))]
	[DefaultProperty("Chart")]
	public partial class Statistics :
		Component,
		IExtensionX, //extension support
		IDataX, //data change support
		IMouseX, //mouse support
		IPaintX, //paint/layout support
		IPersistable, //persistence support
		IRequiresAmbient, //ambient support
		IDisposable,
		ILinkedExtension
	{
		#region [....]

		private const int BuildVersion = 2;
		private const int ViewCommandId = 29474;

		// Field Definitions
		private IContainerX m_container;
		private Chart m_chart;
		IAmbient m_ambient; //compatibility
		StudiesCollection m_studies;
		LegendBox m_legendbox;
		int m_confidence = 95;
		IMouseX m_mousehandler = null;
		CultureInfo m_cultureresource;
		ResourceSet m_set;
		Axis m_axis;
		int m_selectedseries = -1;
		int m_commandbase;
		CommandCollection m_commandroot;
		bool m_sampledata = true;
		Galleries m_gallery = new Galleries(); //Available galleries

		/// <summary>
		/// Both fields start as the same instance. UpdateCalculators replaces only the actual set
		/// with a fresh one built from the displayed data. Every other update path points actual
		/// back at raw.
		/// </summary>
		CalculatorMulti m_actualcalculators;
		CalculatorMulti m_rawcalculators;

		/// <summary>
		/// Event is raised when data inside of this extension has been changed.
		/// </summary>
		public event EventHandler DataChanged;
		/// <summary>
		/// Delegate event is raised after a study has been changed.
		/// </summary>
		public event StudyChangedEventHandler StudyChanged;

		private bool my_Freeze;
		private bool my_Initialized;
		private bool my_AutoSelectSeries;

		private CommandUIEventHandler my_commandsink;
		private HighlightEventHandler my_highlightsink;

		/// <summary>
		/// Constructor
		/// </summary>
		public Statistics()
		{
			//internals
			m_actualcalculators = m_rawcalculators = new CalculatorMulti();
			//sinks
			my_highlightsink = new HighlightEventHandler(my_OnHighlightSink);
			my_commandsink = new CommandUIEventHandler(my_OnCommandSink);
			//flags
			my_Initialized = false;
			my_AutoSelectSeries = true;
		}

		void IDisposable.Dispose()
		{
			if (m_legendbox != null)
			{
				m_legendbox.Dispose();
				m_legendbox = null;
			}
			if (m_chart != null)
			{
				m_chart.InternalCommand -= my_commandsink;
				((IHighlightManager)m_chart.Highlight).Highlighted -= my_highlightsink;
			}
			m_chart = null;
			m_container = null;
		}

		void IRequiresAmbient.SetAmbient(IAmbient ambient)
		{
			m_ambient = ambient;
			// The chart gives the ambient after Attach: a legend box made before (or during the
			// first Attach) takes it here.
			if (m_legendbox != null)
				m_legendbox.Initialize(this);
		}

		#endregion

		#region Extension Management

		ExtensionInfo IExtensionX.ExtensionInfo
		{
			get
			{
				ExtensionInfo info = new ExtensionInfo();
				info.Name = "Statistical";
				info.ActionText = "Configure Statistics";
				info.Version = 7;
				info.WizardPages = "DravoTec.Statistical";
				return info;
			}
		}

		/// <summary>
		/// A null container means detach. Otherwise the license check runs first and throws before
		/// any state is stored.
		/// </summary>
		bool IExtensionX.Attach(IContainerX container)
		{
			if (container == null)
			{
				//we're detaching
				detach_extension();
				return false;
			}

			//we're attaching
			attach_container(container);

			m_container = container;
			m_chart = container as Chart;

			if (m_chart != null)
			{
				AddTools();

				// A legend box created before attach, for example by deserialization, has to be
				// added to the container's bars and linked back to this extension.
				if (m_legendbox != null)
					container.AddBar(m_legendbox, false);

				if (m_legendbox != null)
					m_legendbox.Initialize(this);

				UpdateActualCalculators();

				// Studies (also those read from a file) take this extension again.
				if (m_studies != null)
					m_studies.SetStatistics(this);

				if (my_Initialized)
				{
					m_gallery.AttachExisting(m_chart.Extensions, this);

					InitCommands(m_chart.Commands);
					my_Initialized = false;
				}
				else
					m_gallery.Attach(this);

				// Attached again after a detach (the chart detaches its extensions while it saves
				// or loads itself): the command and toolbar button the detach removed come back.
				if (m_chart.ShouldSerializeCommands())
					InitCommands(m_chart.Commands);

				// These handlers are removed again in detach_extension. Both must stay paired to
				// avoid duplicate event delivery.
				m_chart.InternalCommand += my_commandsink;
				((IHighlightManager)m_chart.Highlight).Highlighted += my_highlightsink;
			}

			if (m_ambient != null)
				m_ambient.Repaint(RepaintFlags.Recalc);

			return true;
		}

		private void detach_extension()
		{
			if (m_chart != null)
			{
				RemoveTools();

				// Studies are disposed on detach, but the field is not cleared.
				if (m_studies != null)
					m_studies.DetachFromChart();

				if (m_legendbox != null)
				{
					m_container.RemoveBar(m_legendbox);
					ValuesRecalculated();
				}

				m_chart.InternalCommand -= my_commandsink;
				((IHighlightManager)m_chart.Highlight).Highlighted -= my_highlightsink;
			}

			m_container = null;
			m_commandbase = 0;
			m_commandroot = null;
			m_chart = null;
		}

		private void attach_container(IContainerX container)
		{
			//check for a valid license
			string message;
			LicenseTypes license = container.CheckExtension("Statistical", out message);
			if ((license & LicenseTypes.Invalid) != 0)
			{
				this.m_container = null;
				this.m_chart = null;

				throw new LicenseException(GetType(), this, message);
			}
		}

		bool IExtensionX.InitializeCommands(CommandCollection collection)
		{
			InitCommands(collection);
			return false;
		}

		IUIObject IExtensionX.GetUIObjectFromString(string[] ids)
		{
			// Ids are addressed by their first character: 'L' for the legend box, and 'S' followed
			// by a study index in ids[1].
			switch (ids[0][0])
			{
				case 'L':
					return this.LegendBox;
				case 'S':
					// get studies
					int index = int.Parse(ids[1]);
					return m_studies[index] as IUIObject;
			}
			return null;
		}

		bool InitCommands(CommandCollection collection)
		{
			// Skips collections that are already initialized, so the command is not reserved and
			// added twice.
			if (m_commandroot == collection || m_chart == null)
				return false;

			ICommandCollection icollection = collection;

			m_commandroot = collection;
			// Reserves one ID for the legend toggle. It is added as a subcommand of the View
			// command and as a toolbar item.
			m_commandbase = icollection.ReserveCommands(1);

			Command cmd;

			cmd = new Command(m_commandbase);
			collection.Add(cmd);
			cmd.Text = ResourceString("legendbox");
			cmd.Style |= CommandStyles.ToggleButton;
			using (Bitmap b = new Bitmap(typeof(Statistics), "res.Commands.png")) cmd.ImageIndex = collection.AppendImage(b);

			cmd = collection[ViewCommandId];

			cmd.SubCommands.Add(m_commandbase);

			AddTools();
			UpdateTools();

			m_gallery.Attach(this);

			return false; //just update
		}

		#region Tools

		void AddTools()
		{
			if (m_commandroot == null)
				return;

			// Saves and restores the toolbar's Dirty flag so that adding this item is not treated
			// as a user change.
			bool dirty = ((IToolBar)m_chart.ToolBar).Dirty;

			int index = m_chart.ToolBar.Length;

			m_chart.ToolBar.Insert(index, new ToolBarItem(m_commandbase));

			((IToolBar)m_chart.ToolBar).Dirty = dirty;
		}

		void RemoveTools()
		{
			if (m_commandroot == null)
				return;

			ICommandCollection collection = m_commandroot;

			// IgnoreDirty prevents removing the command from marking the chart as modified. It is
			// switched back on at the end.
			collection.IgnoreDirty = true;

			Command view = m_commandroot[ViewCommandId];

			int view_index = view.SubCommands.IndexOf(m_commandbase);

			if (view_index >= 0)
				view.SubCommands.RemoveAt(view_index);

			bool dirty = ((IToolBar)m_chart.ToolBar).Dirty;

			int tool_index = -1;
			int length = m_chart.ToolBar.Length;

			for (int i = 0; i < length; i++)
				if (m_chart.ToolBar[i].CommandId == m_commandbase)
				{
					tool_index = i;
					break;
				}

			// A negative index means the item was not found on the toolbar.
			if (tool_index >= 0)
				m_chart.ToolBar.RemoveAt(tool_index);

			((IToolBar)m_chart.ToolBar).Dirty = dirty;

			collection.Remove(m_commandbase);

			collection.IgnoreDirty = false;

			m_commandbase = 0;
		}

		internal void UpdateTools()
		{
			if (m_commandroot == null)
				return;

			Command cmd = m_commandroot[m_commandbase];

			bool enabled = m_studies != null && m_studies.Count > 0;
			cmd.Enabled = enabled;

			if (this.LegendBox != null)
				cmd.Checked = this.LegendBox.Visible;
		}

		#endregion

		#region Command Dispatch

		internal void my_OnCommandSink(object sender, CommandUIEventArgs e)
		{
			CommandId id = (CommandId)e.CommandId;
			// Command IDs are relative to the block reserved in InitCommands. GetCommandID
			// performs the reverse mapping.
			StatisticsCommandId command = (StatisticsCommandId)((int)id - m_commandbase);

			switch (command)
			{
				case StatisticsCommandId.LegendBox:
				{
					LegendBox.Visible = !LegendBox.Visible;
					// The extension's own command: the chart does not go on with it.
					e.Handled = true;
					break;
				}
			}
		}

		#endregion

		#endregion

		#region IMouseX

		bool IMouseX.MouseDown(MouseEventArgs e)
		{
			return m_mousehandler != null && m_mousehandler.MouseDown(e);
		}

		bool IMouseX.MouseUp(MouseEventArgs e)
		{
			return m_mousehandler != null && m_mousehandler.MouseUp(e);
		}

		bool IMouseX.MouseMove(MouseEventArgs e)
		{
			return m_mousehandler != null && m_mousehandler.MouseMove(e);
		}

		#endregion

		#region IPaintX

		bool IPaintX.PaintBackground(IGraphicsEx g, Rectangle rect, bool is3d, int index, int total)
		{
			return false;
		}

		bool IPaintX.PaintBefore(IGraphicsEx g, Rectangle rect, bool is3d, int index, int total)
		{
			bool bGraphicalObjects = false;
			if (m_studies != null)
				foreach (IStudy study in m_studies)
					if (study.Visible)
						bGraphicalObjects |= study.PaintBefore(g, rect, is3d, index, total);
			return bGraphicalObjects;
		}

		bool IPaintX.PaintAfter(IGraphicsEx g, Rectangle rect, bool is3d, int index, int total)
		{
			bool bGraphicalObjects = false;
			if (m_studies != null)
				foreach (IStudy study in m_studies)
					if (study.Visible)
						bGraphicalObjects |= study.PaintAfter(g, rect, is3d, index, total);
			return bGraphicalObjects;
		}

		bool IPaintX.PaintRecalc(IGraphicsEx g, Rectangle rect, bool is3d)
		{
			return false;
		}

		#endregion

		#region IDataX

		// from IDataX interface 
		bool IDataX.DataChanged()
		{
			UpdateActualCalculators();
			return false;
		}

		#endregion

		#region IPersistable

		/// <summary>
		/// Implements the Serialize function of the IPersistable interface.  This object uses
		/// the IPersistBase to provide support for custom serialization.  See the documentation
		/// for IPersistable and IPersistBase for more information.
		/// </summary>
		/// <param name="bSave">True if this object instance should be serialized, false if it should be deserialized.</param>
		/// <param name="pBinder">A reference to an IPersistBase</param>
		void IPersistable.Serialize(bool bSave, IPersistBase pBinder)
		{
			//declare and save off existing version
			int iCurrentVersion = BuildVersion, iFileVersion = pBinder.FileVersion;

			//serialize the version
			pBinder.Serialize("_Build", ref iCurrentVersion, BuildVersion);

			//serialize the fileversion
			pBinder.FileVersion = iCurrentVersion;

			FileContents contents = (FileContents)pBinder.FileContents;

			m_gallery = (Galleries)pBinder.Serialize("Galleries",
				m_gallery,
				null,
				ObjFlags.Object_Nullable
				);

			m_studies = (StudiesCollection)pBinder.Serialize("Studies",
				m_studies,
				null,
				ObjFlags.Object_Nullable | ObjFlags.Serializable | ObjFlags.Serialize_InvariantContents
				);

			m_legendbox = (LegendBox)pBinder.Serialize("LegendBoxObj",
				m_legendbox,
				null,
				ObjFlags.Object_Nullable
				);

			pBinder.Serialize("SampleData", ref m_sampledata, true);
			pBinder.Serialize("Confidence", ref m_confidence, 95);
			pBinder.Serialize("SelectedSeries", ref m_selectedseries, -1);
			pBinder.Serialize("AutoSelectSeries", ref my_AutoSelectSeries, true);

			// Freeze state and the calculators are only persisted when the container itself is in
			// the file contents. When unfrozen, only the ignored-series list is kept and values
			// are recomputed on load. When frozen, the full calculator state is stored because it
			// may not match the live data.
			if ((contents & FileContents.Container) != 0)
			{
				pBinder.Serialize("Freezed", ref my_Freeze, false);

				if (!my_Freeze)
				{
					int[] ignored_series = m_rawcalculators.IgnoredSeries;
					ignored_series = (int[])pBinder.Serialize("IgnoredSeries",
						ignored_series,
						null,
						ObjFlags.Dynamic_Array
						);
					m_rawcalculators.IgnoredSeries = ignored_series;
				}
				else
				{
					m_rawcalculators = (CalculatorMulti)pBinder.Serialize("Calculators",
						m_rawcalculators,
						null,
						ObjFlags.Object_Nullable | ObjFlags.Serializable
						);
				}
			}

			// After loading, the actual set must point at the newly loaded raw set. m_commandbase
			// is reset because command IDs are reserved again on attach.
			if (!bSave)
			{
				// A cloned instance merges galleries and initializes commands on its next Attach,
				// instead of using a plain gallery attach.
				if ((pBinder.Flags & PersFlags.Clone) != 0)
					my_Initialized = true;

				m_actualcalculators = m_rawcalculators;
				m_commandbase = 0;
			}

			//reset version number
			pBinder.FileVersion = iFileVersion;
		}

		#endregion

		#region Calculations

		#region Update

		/// <summary>
		/// Order matters here. The calculator data is prepared first, then studies recalculate
		/// against it. The legend then refreshes, a repaint is requested, and DataChanged is raised
		/// last so listeners see final values.
		/// </summary>
		private void prepareCalculator(CalculatorMulti calculator, IData data)
		{
			if (!my_Freeze) calculator.Calculate(data, m_sampledata, true);

			if (m_studies != null) m_studies.Recalculate();

			if (m_legendbox != null)
				m_legendbox.Repaint(true); //series selection change

			ValuesRecalculated();
			this.OnDataChanged(EventArgs.Empty); //notify back
		}

		/// <summary>
		/// Recalculates the raw set from the container's RawData, or from null when detached, and
		/// makes it the actual set again. Any separate set built by UpdateCalculators is dropped.
		/// </summary>
		internal void UpdateActualCalculators()
		{
			CalculatorMulti calculator = m_rawcalculators;
			IDataEx dataex;

			if (m_container != null)
				dataex = ((IDualData)m_container).RawData;
			else
				dataex = null;

			prepareCalculator(calculator, dataex);
			m_actualcalculators = m_rawcalculators;
		}

		/// <summary>
		/// Builds a separate calculator set from the container's Data, not RawData. The Usl and Lsl
		/// limits are then copied from the raw set by index, but only for the first min(count)
		/// series. Example: 5 actual and 3 raw calculators means only series 0..2 receive limits.
		/// </summary>
		internal void UpdateCalculators()
		{
			m_actualcalculators = new CalculatorMulti();
			
			// This has to run before the limits are copied, because PrepareData may rebuild the
			// per-series calculators.
			prepareCalculator(m_actualcalculators, m_container == null ? null : ((IDualData)m_container).Data);

			int n = Math.Min(m_actualcalculators.Count, m_rawcalculators.Count);

			for (int i = 0; i < n; i++)
			{
				m_actualcalculators[i].Usl = m_rawcalculators[i].Usl;
				m_actualcalculators[i].Lsl = m_rawcalculators[i].Lsl;
			}
		}

		internal void ForceRecalcStudies()
		{
			m_actualcalculators = m_rawcalculators;
			if (m_studies != null)
				m_studies.Recalculate();
		}

		#endregion

		internal Axis Axis
		{
			get
			{
				return m_axis;
			}
			set
			{
				m_axis = value;
				if (m_studies != null) m_studies.Recalculate();
			}
		}

		internal IAmbient Ambient
		{
			get
			{
				return m_ambient;
			}
		}

		internal IContainerX ContainerX
		{
			get
			{
				return m_container;
			}
		}

		internal IMouseX MouseHandler
		{
			get
			{
				return m_mousehandler;
			}
			set
			{
				m_mousehandler = value;
			}
		}

		private CultureInfo CultureResource
		{
			get
			{
				if (m_cultureresource == null)
					return CultureInfo.CurrentUICulture;
				return m_cultureresource;
			}
		}

		internal static string prefix(string name)
		{
			return typeof(Statistics).Namespace + "." + name;
		}

		private static ResourceManager manager(string resource, Type type)
		{
			return new ResourceManager(prefix(resource), typeof(Statistics).Assembly, type);
		}

		private ResourceSet resources(string resource, Type type)
		{
			ResourceManager man = manager(resource, type);
			return man.GetResourceSet(CultureResource, true, true);
		}

		private void assert_resource_set()
		{
			if (m_set == null)
				m_set = resources("StringTable", null);
		}

		/// <summary>
		/// Strings are loaded lazily from the StringTable resources under this namespace. Lookup
		/// falls back through parent cultures.
		/// </summary>
		internal string ResourceString(string name)
		{
			if (m_set == null)
				assert_resource_set();

			return m_set.GetString(name);
		}

		#region Events

		internal void ValuesRecalculated()
		{
			if (m_ambient != null)
				m_ambient.Repaint(RepaintFlags.Recalc);
		}

		/// <summary>
		/// Delegate/Sender Helper for DataChanged
		/// </summary>
		/// <param name="e">Standard Argument for Delegates</param>
		protected internal virtual void OnDataChanged(EventArgs e)
		{
			if (this.DataChanged != null)
				this.DataChanged(this, e);
		}

		/// <summary>
		/// Delegate/Sender Helper for StudyChanged
		/// </summary>
		/// <param name="e">Standard Argument for Delegates</param>
		protected internal virtual void OnStudyChanged(StudyChangedEventArgs e)
		{
			if (StudyChanged != null) this.StudyChanged(this, e);
			if (m_container != null) m_container.SetDirty();
		}

		#endregion

		#region Series Ignore Function

		/// <summary>
		/// Maps a raw series index to its position among non-ignored series, or -1 if it is
		/// ignored. The loop assumes IgnoredSeries is sorted ascending: it stops at the first entry
		/// above series_raw. Example: ignored {1,3}, raw 4 gives 2, because two ignored series
		/// precede it; raw 3 gives -1; raw 0 gives 0.
		/// </summary>
		internal int IgnoredSeries2ActualSeries(int series_raw)
		{
			//converts the Raw series number into the
			// * not - ignored - series number

			int[] ignored_series = this.IgnoredSeries;

			int series_actual = series_raw;

			if (ignored_series != null)
				for (int i = 0; i < ignored_series.Length; i++)
				{
					if (ignored_series[i] == series_raw)
					{
						//x is an ignored series, ignore it
						return -1;
					}
					else if (ignored_series[i] > series_raw)
					{
						break;
					}
					else
					{
						//only count n' - n[i], since n[i] < n'
						series_actual--;
					}
				}

			return series_actual;
		}

		#endregion

		#endregion

		/// <summary>
		/// True only when the chart's current gallery attributes come from this extension's
		/// assembly, meaning one of its galleries is active.
		/// </summary>
		bool PassesMimimumProperties()
		{
			return
				(m_chart != null) &&
				(m_chart.GalleryAttributes.GetType().Assembly == this.GetType().Assembly);
		}

		#region Public Properties and Methods

		/// <summary>
		/// Reference to the Chart this extension is attached to.
		/// </summary>
		/// <remarks>
		/// <para>
		/// IMPORTANT: This Property is required.
		/// </para>
		/// </remarks>
		[Browsable(false)]
		public Chart Chart
		{
			set
			{
				if (m_chart == value)
					return;

				if (m_chart != null)
				{
					// Switches the chart back to Bar before removing this extension's galleries,
					// so the chart is not left on a gallery that no longer exists.
					if (PassesMimimumProperties())
						m_chart.Gallery = DravoTec.WinForms.Gallery.Bar;

					m_gallery.ClearExtensions(m_chart.Extensions);
					m_chart.Extensions.Remove(this);
				}
				if (value != null)
				{
					value.Extensions.Add(this);
					m_gallery.InitExtensions(value.Extensions);
					m_gallery.Attach(this);
				}
			}
			get
			{
				return m_chart;
			}
		}

		/// <summary>
		/// Galleries provided by this extension.
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public Galleries Gallery
		{
			get
			{
				return m_gallery;
			}
		}

		/// <summary>
		/// Options of the Legend Box that is displayed in relation to this extension.
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public LegendBox LegendBox
		{
			get
			{
				// Created on first access and added to the container if one is attached. This is
				// why ShouldSerializLegendBox checks the field instead of the property.
				if (m_legendbox == null)
				{
					m_legendbox = new LegendBox(this);
					// Made after studies were added (the chart's commands came later): shown, as
					// adding them shows an existing legend box.
					m_legendbox.Visible = m_studies != null && m_studies.Count > 0;
					if (m_container != null)
						m_container.AddBar(m_legendbox, false);
				}

				return m_legendbox;
			}
		}

		/// <summary>
		/// Imports faked data generated randomly, in case no data is available.
		/// </summary>
		[DefaultValue(true)]
		public bool SampleData
		{
			get
			{
				return m_sampledata;
			}
			set
			{
				m_sampledata = value;
				if (m_rawcalculators != null) m_rawcalculators.SampleData = m_sampledata;
			}
		}

		/// <summary>
		/// Collection of Fit Studies in-use for analyzing the current series.
		/// </summary>
		[Editor(typeof(StudiesCollectionEditor), typeof(UITypeEditor))]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public StudiesCollection Studies
		{
			get
			{
				if (m_studies == null) m_studies = new StudiesCollection(this);
				return m_studies;
			}
		}

		/// <summary>
		/// Confidence used in calculations
		/// </summary>
		[DefaultValue(95)]
		public int Confidence
		{
			get
			{
				return m_confidence;
			}
			set
			{
				m_confidence = value;
				// Studies recalculate without rebuilding the calculators. Confidence only affects
				// the study results.
				if (m_studies != null) m_studies.Recalculate();
			}
		}

		/// <summary>
		/// Hidden - do not use - set by user interface or manually the Chart.SelectedSeries property
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Browsable(false)]
		public int SelectedSeries
		{
			set
			{
				m_selectedseries = value;
				if (m_legendbox != null)
					m_legendbox.Repaint(true); //series selection change
			}
			get
			{
				return m_selectedseries;
			}
		}

		/// <summary>
		/// Gets or sets the culture used when writing string resources
		/// </summary>
		[Browsable(false),
		DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public CultureInfo Culture
		{
			get
			{
				if (m_cultureresource != null)
					return m_cultureresource;
				if (m_chart != null)
					return m_chart.Culture;
				return CultureInfo.CurrentCulture;
			}
			set
			{
				m_cultureresource = value;
				// Clearing the cached resource set makes the next ResourceString call load strings
				// for the new culture.
				m_set = null;
				if (m_commandroot == null)
					return;
				Command cmd;
				cmd = m_commandroot[m_commandbase];
				cmd.Text = ResourceString("legendbox");
				// The extension's galleries are rebuilt with the new culture's strings. If one of
				// them is active, the chart falls back to Bar during the rebuild and then gets its
				// attributes back.
				object attributes = m_chart.GalleryAttributes;
				if (attributes.GetType().Assembly != this.GetType().Assembly)
					attributes = null;
				else
					m_chart.Gallery = DravoTec.WinForms.Gallery.Bar;
				m_gallery.ClearExtensions(m_chart.Extensions);
				m_gallery.InitExtensions(m_chart.Extensions);
				if (attributes != null)
					m_chart.GalleryAttributes = attributes;
			}
		}

		/// <summary>
		/// Simple, single-valued Array of all Series Calculators.
		/// </summary>
		[Browsable(false),
		DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public CalculatorMulti Calculators
		{
			get
			{
				return m_actualcalculators;
			}
		}

		/// <summary>
		/// Calculators array
		/// </summary>
		[Browsable(false),
		DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public CalculatorMulti CalculatorsRaw
		{
			get
			{
				return m_rawcalculators;
			}
		}

		/// <summary>
		/// Flag whether the calculations should be updated
		/// </summary>
		[Browsable(false),
		DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public bool Freeze
		{
			get
			{
				return my_Freeze;
			}
			set
			{
				my_Freeze = value;
				// Changing Freeze takes effect at once, because PrepareData receives the flag.
				UpdateActualCalculators();
			}
		}

		/// <summary>
		/// Series that should be ignored by the calculations
		/// </summary>
		[Browsable(false),
		DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public int[] IgnoredSeries
		{
			get
			{
				return m_rawcalculators.IgnoredSeries;
			}
			set
			{
				// The ignored list is stored on the raw calculators, and all values are recomputed
				// right away.
				m_rawcalculators.IgnoredSeries = value;
                UpdateActualCalculators();
			}
		}

		/// <summary>
		/// Autoselect (useful for custom user interfaces)
		/// </summary>
		[Browsable(false),
		DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public bool AutoSelectSeries
		{
			get
			{
				return my_AutoSelectSeries;
			}
			set
			{
				my_AutoSelectSeries = value;
			}
		}

		/// <summary>
		/// Saves user state to stream.
		/// </summary>
		/// <param name="stream">An opened stream</param>
		/// <remarks>
		/// <para>
		/// This method allows to internal state to be saved onto a stream.
		/// </para>
		/// <para>
		/// The stream is passed by the user, and is not closed by the user (and in fact should not be closed by the user),
		/// but can be closed by the library.
		/// </para>
		/// <para>
		/// The internal serialization format is not an XML format, but is designed to be backwards compatible in a way 
		/// that resembles how XML formats are backwards compatible and provides interfaces to visual development environments
		/// in order to allow saving documents in a similar fashion such as XML.
		/// </para>
		/// </remarks>
		public void SaveState(System.IO.Stream stream)
		{
			// Only the raw calculators are saved. The container must be attached, since it creates
			// the writer.
			IPersistBase writer = m_container.CreateBinaryWriter(stream);
			//serialize
			((IPersistable)m_rawcalculators).Serialize(true, writer);
		}
		/// <summary>
		/// Loads user state from stream.
		/// </summary>
		/// <param name="stream">An opened stream</param>
		/// <remarks>
		/// <para>
		/// This method allows to internal state to be loaded from a stream.
		/// </para>
		/// <para>
		/// The stream is passed by the user, and is not closed by the user (and in fact should not be closed by the user),
		/// but can be closed by the library.
		/// </para>
		/// <para>
		/// The internal serialization format is not an XML format, but is designed to be backwards compatible in a way 
		/// that resembles how XML formats are backwards compatible and provides interfaces to visual development environments
		/// in order to allow saving documents in a similar fashion such as XML.
		/// </para>
		/// </remarks>
		public void LoadState(System.IO.Stream stream)
		{
			// Loading replaces the calculator state with stored values, so Freeze is forced on.
			// Without it, the recalculation below would overwrite the loaded values with ones
			// computed from live data.
			IPersistBase reader = m_container.CreateBinaryReader(stream);
			//serialize
			((IPersistable)m_rawcalculators).Serialize(false, reader);

			//final step -- series might've been modified
			my_Freeze = true;
			UpdateActualCalculators();
		}

		/// <summary>
		/// Hidden - do not use - get command ID used in this extension. IDs reference real Command IDs of the Chart.
		/// </summary>
		/// <remarks>
		/// This is a helper method to retreive command IDs in use by this extension relative to this extension.
		/// </remarks>
		/// <param name="id">Extension Command ID</param>
		/// <returns>Returns the Command ID used in the Chart.Command collection.</returns>
		public int GetCommandID(StatisticsCommandId id)
		{
			return (int)id + m_commandbase;
		}

		/// <summary>
		/// Hidden -- do not use.
		/// </summary>
		/// <returns>True if this object can be serialized, False otherwise.</returns>
		/// <remarks>
		/// This is a core method for the Visual Studio Designer and is undocumented.
		/// </remarks>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public bool ShouldSerializLegendBox()
		{
			return m_legendbox != null;
		}

		#endregion

		#region ILinkedExtension Members

		/// <summary>
		/// Clicking on a series point selects that series, translated past ignored series. Any
		/// other highlight clears the selection to -1. Nothing happens while AutoSelectSeries is
		/// off.
		/// </summary>
		private void my_OnHighlightSink(object sender, HighlightEventArgs e)
		{
			if (!my_AutoSelectSeries)
                return;

			if ((e.Mode & DravoTec.WinForms.Internal.Highlight.HighlightModes.AutoMode) != 0)
			{
				SeriesPointInfo info = new SeriesPointInfo();

				if (e.Resolver.CanHighlight(HighlightType.SeriesPoints, info) == Highlightable.Yes)
				{
					this.SelectedSeries = this.IgnoredSeries2ActualSeries(info.Series);
					return;
				}
			}

			SelectedSeries = -1;
		}

		#endregion
	}
}
