using System.Collections.ObjectModel;
using System.Drawing;
using System.IO;
using System.Management.Automation;
using System.Management.Automation.Host;
using System.Text;
using System.Xml;
using DravoTec.WinForms.Maps;

namespace ValnoVo.Commands
{
	/// <summary>
	/// This class implements the Out-Map Cmdlet.
	/// </summary>
	[Cmdlet(VerbsData.Out, "Map")]
	public class OutMapCommand : OutChartCommand
	{
		// Private fields.
		private static bool s_basePathInitialized;
		private bool m_listObjects;
		private string m_labelLinkFile = null;
		private AmbientBinding m_binding;
		private object m_mapSourceAmbientData;
		private object m_labelLinkFileAmbientData;

		/// <summary>
		/// Constructor.
		/// </summary>
		public OutMapCommand () : base()
		{
			m_chartInfo.SetMapEnabled(true);
		}

		/// <summary>
		/// Gets/sets the switch that indicates if output is list of map regions' texts.
		/// </summary>
		[Parameter]
		public SwitchParameter ListObjects
		{
			get { return m_listObjects; }
			// Assigning in the condition stores the switch either way, but only sets OutputPipe
			// when it is on; turning it off later never clears OutputPipe.
			set {	if (m_listObjects = value) OutputPipe = true; }
		}

		/// <summary>
		/// Gets/sets the label link file.
		/// </summary>
		[Parameter]
		public string CreateLabelLinkFile
		{
			get { return m_labelLinkFile; }
			// Assignment happens first, so a null or empty name is still stored and makes
			// GenerateOutput skip the label link branch.
			set {	if (!string.IsNullOrEmpty(m_labelLinkFile = value)) OutputPipe = true; }
		}

		/// <summary>
		/// Gets/sets the steps in legend colors interpolation (run-time).
		/// </summary>
		[Parameter]
		public int Steps
		{
			get { return m_chartInfo.MapStateInstance.MapSteps; }
			set {	m_chartInfo.MapStateInstance.MapSteps = value; }
		}

		/// <summary>
		/// Gets/sets the start-color in legend colors interpolation (run-time).
		/// </summary>
		[Parameter]
		public Color ColorFrom
		{
			get { return m_chartInfo.MapStateInstance.ColorFrom; }
			set { m_chartInfo.MapStateInstance.ColorFrom = value; }
		}

		/// <summary>
		/// Gets/sets the end-color in legend colors interpolation (run-time).
		/// </summary>
		[Parameter]
		public Color ColorTo
		{
			get	{ return m_chartInfo.MapStateInstance.ColorTo; }
			set { m_chartInfo.MapStateInstance.ColorTo = value; }
		}

		/// <summary>
		/// Outputs the objects.
		/// </summary>
		override protected void GenerateOutput()
		{
			// Generate label link file?
			if (!string.IsNullOrEmpty(m_labelLinkFile))
			{
				XmlTextWriter writer = null;

				// Full path?
				string path;
				// A rooted path is used as given; a relative one lands under the data directory,
				// not the current location.
				if (!Path.IsPathRooted(path = m_labelLinkFile))
					// No, path is relative to the data directory...
					path = Path.Combine(bi.m_dataInfo.Label, path);

				// Without -Force an existing file triggers a prompt whose default choice 0 is
				// "No", so the file is kept unless the user picks "Yes".
				if (File.Exists(path) && !(bool) Force)
				{
					// Output file already exist, overwrite it?
					var choices = new Collection<ChoiceDescription>();
					// Add options...
					choices.Add(new ChoiceDescription(Resources.NoPrompt));
					choices.Add(new ChoiceDescription(Resources.YesPrompt));
					// Prompt the user to confirm overwriting...
					if (CommandRuntime.Host.UI.PromptForChoice("CreateLabelLinkFile",
						string.Format(Resources.OverwriteFile,
							m_labelLinkFile), choices, 0) == 0)
						// No, exit.
						return;
				}

				// Create XML writer...
				try
				{
					// The writer is created before the map is searched, so the output file is
					// created or truncated even if the map lookup throws.
					writer = new XmlTextWriter(path, Encoding.UTF8);
					writer.Formatting = Formatting.Indented;

					// Create label link XML...
					// Find Map component.
					Map map = FindMap();
					// Set no need for any more zooming in map regions.
					map.DetailLevel = map.MaxDetailLevel;

					writer.WriteStartElement("LabelLinks");
					foreach (MapRegion region in map.VisibleMapRegions)
					{
						writer.WriteStartElement("LabelLink");
						writer.WriteElementString("DataText", region.DataText);
						// All three elements get DataText, giving an identity mapping the user can
						// then edit by hand.
						writer.WriteElementString("SvgText", region.DataText);
						writer.WriteElementString("DisplayText", region.DataText);
						writer.WriteEndElement();
					}
					writer.WriteEndElement();

					// Signal user...
					WriteObject(string.Format(
						Resources.LabelLinkGenerated,
						m_labelLinkFile));
				}
				finally
				{
					// The writer is null only when its constructor threw, so the close runs only
					// for a file that was opened.
					if (writer != null)
						writer.Close();
				}
			}
			// List map regions?
			else if (m_listObjects)
			{
				// Yes, list map region texts (DataText).
				Map map = FindMap();
				// Maximum detail is needed so VisibleMapRegions yields every region, not only
				// those shown at the current zoom.
				map.DetailLevel = map.MaxDetailLevel;
				foreach (MapRegion region in map.VisibleMapRegions)
					WriteObject(region.DataText);
			}
			else
				base.GenerateOutput();
		}

		/// <summary>
		/// Performs initialization before the first input is processed.
		/// </summary>
		override protected void PreProcess()
		{
			m_binding = null;
			m_mapSourceAmbientData = null;
			m_labelLinkFileAmbientData = null;

			// Any ambient settings?
			if (inputs != null)
			{
				// Create map that will be used as data container...
				Map map = new Map();
				// This throwaway map exists only to parse the ambient settings; MapSource and
				// LabelLinkFile are read here and applied to the real map in PostProcess.
				m_binding = ChartBinder.Bind(map, inputs);
				m_mapSourceAmbientData = m_binding.GetValue("MapSource");
				m_labelLinkFileAmbientData = m_binding.GetValue("LabelLinkFile");
			}

			// If first input...
			if (!s_basePathInitialized)
			{
				// The static flag sets the gallery base path once per process, not once per
				// invocation.
				s_basePathInitialized = true;
				// Preset map controls base path...
				MapGallery.DefaultBasePath =
					Settings.MapsPath;
			}
		}

		/// <summary>
		/// Performs post-processing after the last input is processed.
		/// </summary>
		/// <returns></returns>
		override protected bool PostProcess()
		{
			ColorMapSettings mapSettings = m_chartInfo.MapStateInstance;
			if (mapSettings.IsDataInsufficient)
				m_chart.LegendBox.ItemAttributes[m_chart.Series] = new DravoTec.WinForms.LegendItemAttributes { Visible = false };

			// Find Map component or create one.
			Map map = FindMap();
			if (map == null)
			{
				map = new Map();
				AttachExtension(map);
			}

			// Use user's definition from command, else the template's, else the default map...
			string mapSource = (m_mapSourceAmbientData != null) ? m_mapSourceAmbientData.ToString() : null;
			// Precedence: ambient MapSource, then the map's own MapSource, then the built-in US
			// states map.
			if (mapSource == null)
				mapSource = map.MapSource;
			if (mapSource == null)
				mapSource = "US\\Continental-USA-StatesAbrev.svg";

			// Check map path...
			string basePath;
			string svgFile = BaseInfo.FixPath(mapSource, ".svg", Settings.MapsPath,
				bi.m_dataInfo, false, out basePath);
			if (!File.Exists(svgFile))
			{
				// The map file doesn't exist...
				m_chartInfo.m_dataInfo.SetLabel(false,
					string.Format(Resources.MapNotFound, mapSource));
				// Returning false stops post-processing once the error has been signalled; no map
				// is shown.
				return false;
			}

			if (!Path.IsPathRooted(mapSource))
			{
				map.MapSourceBasePath = basePath;
				// A relative source becomes relative to basePath; the extra 1 skips the separator,
				// e.g. base "C:\Maps" and "C:\Maps\US\a.svg" give "US\a.svg".
				mapSource = svgFile.Substring(basePath.Length + 1);
			}
			map.MapSource = mapSource;

			// Label link file from command...
			string labelLinkFile = (m_labelLinkFileAmbientData != null) ? m_labelLinkFileAmbientData.ToString() : null;
			if (!string.IsNullOrEmpty(labelLinkFile))
			{
				// Check label link path...
				string xmlFn = BaseInfo.FixPath(labelLinkFile, ".xml", null,
					bi.m_dataInfo, false, out basePath);
				if (File.Exists(xmlFn))
					map.LabelLinkFile = xmlFn;
				else
					AddMessage(true,
						string.Format(Resources.FileNotFound, labelLinkFile));
			}

			ApplyOption(map, null, false, m_binding);

			// Calc color interpolation range...
			Color colorFrom = m_chartInfo.MapStateInstance.ColorFrom;
			Color colorTo =	m_chartInfo.MapStateInstance.ColorTo;

			// With conditional attributes present, custom from/to colours are only layered onto
			// them; with none, generated colours are applied.
			if (m_chart.ConditionalAttributes.Count != 0)
			{
				if (!colorFrom.IsEmpty || !colorTo.IsEmpty)
					mapSettings.ApplyConditionalColors(m_chart, false, true);
			}
			else
				mapSettings.ApplyConditionalColors(m_chart, true, false);

			// Either colour being set turns off the default palette, even if the other is left
			// empty.
			if (!colorFrom.IsEmpty || !colorTo.IsEmpty)
				mapSettings.MapAttributes = true;
			return true;
		}
	}
}
