using System;
using System.Management.Automation;
using DravoTec.WinForms.Gauge;

namespace ValnoVo.Commands
{
	/// <summary>
	/// Implements the Out-Gauge Cmdlet.
	/// </summary>
	[Cmdlet(VerbsData.Out, "Gauge")]
	public class OutGaugeCommand : BaseCommand
	{
		// Private fields.
		private GaugeInfo m_cht;
		private bool m_typeNonDefault;
		private object m_presentationValue;
		private string m_value;
		private ScriptBlock m_scriptBlock;
		private GaugeType m_type;

		/// <summary>
		/// Overloaded constructor.
		/// </summary>
		public OutGaugeCommand() : base(false)
		{
			// The gauge info is made the current base info so the shared data code binds to the
			// gauge.
			m_cht = new GaugeInfo(gi, ps);
			m_cht.AmbientHost = this;
			gi.m_currBaseInfo = m_cht;

			SetInfo(m_cht);

			// Allow ScriptBlocks for Value field.
			SupportsScriptBlocks = true;
		}

		/// <summary>
		/// Gets/sets the gauge value
		/// </summary>
		[Parameter]
		public object Value
		{
			get
			{
				// A script block takes precedence over the field name when both were assigned.
				return ((m_scriptBlock != null) ? m_scriptBlock : m_value);
			}
			set
			{
				// A null value is ignored and leaves any earlier script block or field name in
				// place.
				if (value != null)
				{
					// We may have a ScriptBlock in value...
					m_scriptBlock = (value as ScriptBlock);
					if (m_scriptBlock != null)
						return;

					// Any non-script-block value is treated as a field name through its string
					// form.
					m_value = value.ToString();
				}
			}
		}

		/// <summary>
		/// Gets/sets the type for the gauge
		/// </summary>
		[Parameter]
		public GaugeType Type
		{
			get	{ return m_type; }
			set
			{
				m_type = value;
				// Explicitly setting the type, even to the default, stops the template or value
				// type from replacing it.
				m_typeNonDefault = true;
			}
		}

		/// <summary>
		/// Gets/sets the Style for the gauge
		/// </summary>
		[Parameter]
		public int Style
		{
			get	{ return m_cht.Style; }
			set { m_cht.chartIndex = value; }
		}

		/// <summary>
		/// Performs execution of the command. Check if gauge support is available.
		/// </summary>
		override protected void BeginProcessing()
		{
			// Check gauge license.
			ChartLicense.EnsureLicensed(true);

			// Call default logic...
			base.BeginProcessing();
		}

		/// <summary>
		/// Processes the end of data.
		/// </summary>
		override protected void EndProcessing()
		{
			// Value field supplied?
			if (m_value != null)
				bi.m_valueFields = new string[] { m_value };

			// Data binding must start after the value field is set, so the provider aggregates
			// that field.
			StartDataBinding();

			// Get Gauge data...
			object aggregate = ((global::ValnoVo.Data.IDataSource)m_dataSource).GetData(inputObjects);

			if (m_scriptBlock != null)
			{
				// Create invoker for the scriptblock.
				CommandHelpers.ScriptBlockInvoker invoker = new CommandHelpers.ScriptBlockInvoker(m_scriptBlock);
				// Invoke scriptblock.
				PSObject output = (PSObject) invoker.Invoke(inputObjects[0]);
				// Get base object.
				m_presentationValue = output.BaseObject;
			}
			else
				// Use what we get as an aggregate...
				m_presentationValue = m_cht.GetValueObject(aggregate);

			ps.AttachCmdlet(this);
			m_cht.NotifyDataChanged(aggregate);

			if (!m_typeNonDefault)
			{
				if (bi.m_template != null)
					try
					{
						// We have a template, try to get gauge type from it...
						m_typeNonDefault = m_cht.TryGetGaugeType(bi.m_template, ref m_type);
					}
					catch
					{
						// A template that cannot be read is reported as non-fatal and dropped, so
						// later steps do not use it.
						AddMessage(true, Resources.GaugeInvalidTemplate);
						// Clearing the template also skips the later template import and template
						// data steps.
						bi.m_template = null;
					}

				// Values of other types are shown in a digital panel.
				if (!m_typeNonDefault && m_presentationValue != null &&
					!AppHelpers.IsNumericType(m_presentationValue.GetType()))
					m_type = GaugeType.Digital;
			}

			base.EndProcessing();
		}

		private void SetPaletteForObj(object name)
		{
			int index;
			
			// Names not found among the standard palettes are ignored.
			if ((index = PaletteStandarizedIndex(name.ToString())) != -1)
				// We have a standard palette name, set it.
				m_cht.Gauge.Palette = (Palette)
					GaugeInfo.paletteNames[index];
		}

		/// <summary>
		/// Creates the gauge and generates the output.
		/// </summary>
		override protected void EndProcessingWork()
		{
			m_cht.gaugeType = m_type;
			m_cht.CreateControl();
			BaseGauge gauge = m_cht.Gauge;

			switch(m_type)
			{
				case GaugeType.Radial:
					// The aspect ratio depends on the gauge type: 1.0 for radial, 0.4 for vertical
					// (taller than wide), 2.5 for horizontal and digital.
					m_cht.m_aspectRatio = 1.0;
					break;

				case GaugeType.Vertical:
					m_cht.m_aspectRatio = 0.4;
					break;

				case GaugeType.Horizontal:
					m_cht.m_aspectRatio = 2.5;
					break;

				case GaugeType.Digital:
					m_cht.m_aspectRatio = 2.5;
					break;
			}

			if (bi.m_template != null)
				m_cht.ImportTemplate(bi.m_template,
					SerializeFlags.Appearance | SerializeFlags.Colors | SerializeFlags.Scales | SerializeFlags.Indicators);

			// The value is set after the template import so the template cannot overwrite it.
			m_cht.UpdateValue(m_presentationValue, true);
			bi.LoadPersonalized(true);

			if (bi.m_template != null)
				ApplyTemplateData();

			if (inputs != null)
			{
				// taken out of the inputs (as Out-Chart does), so the binder does not set the
				// display name on the gauge a second time
				object paletteObj = inputs.TakeValue("Palette");
				if (paletteObj != null)
					SetPaletteForObj(paletteObj);

				SettingList settings = ChartBinder.Bind(m_cht, gauge, inputs);
				if (settings != null)
					AddErrors(settings);

				// An explicit palette without an explicit BackColor re-applies default palette
				// colours after binding.
				if (paletteObj != null && !inputs.ContainsKey("BackColor"))
					GaugeInfo.ApplyDefaultPalette(m_cht.Gauge);
			}

			if (m_scriptBlock != null)
				ps.AddProperty(m_type == GaugeType.Digital ? "Value" : "MainValue", m_scriptBlock);

			ProcessAfterTemplate();
			GenerateOutput();
		}

		static internal Configuration.ObjectType ResolveObjectType(ref Type controlType, ref Type outputType,
			ref Type dataType, string buffer)
		{
			// Extract gauge type from the command line.
			string type = "radial";
			string act = buffer.ToLowerInvariant();
			int i;
			int ei;
			if ((i = act.IndexOf("-type ")) != -1)
			{
				// Skips the six characters of "-type ".
				i += 6;
				// The match is found in the lowercased copy but cut from the original buffer; both
				// have the same length, so the indexes line up.
				if ((ei = act.IndexOf(' ', i)) != -1)
					// Get type...
					type = buffer.Substring(i, ei - i);
				else
					// Use to the end of path...
					type = buffer.Substring(i, act.Length - i);
			}
			if ((type = type.ToLowerInvariant()) == "radial")
				// Get control type...
				controlType = typeof(RadialGauge);
			else if (type == "horizontal")
				controlType = typeof(HorizontalGauge);
			else if (type == "vertical")
				controlType = typeof(VerticalGauge);
			else if (type == "digital")
				controlType = typeof(DigitalPanel);
			else
				controlType = typeof(RadialGauge);

			outputType = typeof(OutGaugeCommand);
			dataType = typeof(BaseGauge);

			// Return object type...
			return Configuration.ObjectType.Gauge;
		}
	}
}
