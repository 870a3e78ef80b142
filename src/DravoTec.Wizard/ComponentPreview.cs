/*
 * Hosts the wizard's preview chart on a form and moves its settings in and out as a binary stream.
 * InitializeComponent must be called first: it picks the given form or a borderless host form and
 * creates a disabled chart docked to fill it, the chart that Chart, Load, UnLoad and DataSource
 * all use. Load imports a stream into that chart, and UnLoad exports it back unless the dialog was
 * cancelled.
 */
using System;
using System.IO;
using System.Drawing;
using System.Windows.Forms;
using DravoTec.WinForms;
using DravoTec.WinForms.Internal;

namespace DravoTec.Wizard
{
	#region ComponentPreview

	public class ComponentPreview : IWizardComponentPreview
	{
		private const int XValueFlag = (int)RandomDataStyles.XValues;
		private const FileContents LayoutContents = FileContents.DockableBars;
		private const FileFormat BinaryFormat = FileFormat.Binary;

		static ComponentPreview()
		{
			DravoTec.WinForms.Chart.SetLicenseString("CHART_LICENSE_KEY_PLACEHOLDER");
		}

		/// <summary>
		/// True when the XValueFlag bit is set in the chart's random-data style.
		/// </summary>
		public static bool ForceXValues(Chart chart)
		{
			return (((int)chart.RandomData.Style & XValueFlag) != 0);
		}

		private Chart m_chart = null;
		private Image m_modpackGalleryIcon = null;
		private Form m_componentPreviewForm = null;
		private Wizard m_wizard;

		public ComponentPreview(Wizard wizard)
		{
			m_wizard = wizard;
		}

		/// <summary>
		/// Clears the page color, then ORs the layout bit into FileContents while keeping its other
		/// bits, and exports in binary format; the caller owns the returned stream.
		/// </summary>
		private MemoryStream CreateStream()
		{
			m_chart.PageColor = Color.Empty;

			MemoryStream ms = new MemoryStream();
			m_chart.FileContents |= LayoutContents;
			m_chart.Export(BinaryFormat, ms);
			return ms;
		}

		#region IWizardComponentPreview Members

		Chart IWizardComponentPreview.Chart
		{
			get { return m_chart; }
		}

		Image IWizardComponentPreview.CurrentGalleryIcon
		{
			set { m_modpackGalleryIcon = value; }
			get { return m_modpackGalleryIcon; }
		}

		/// <summary>
		/// Needs m_componentPreviewForm to be set already, since the new chart is added to its
		/// controls.
		/// </summary>
		void IWizardComponentPreview.CreateNewComponent()
		{
			m_chart = new Chart();
			m_chart.Enabled = false;
			m_chart.Dock = DockStyle.Fill;
			m_componentPreviewForm.Controls.Add(m_chart);
		}

		bool IWizardComponentPreview.MakeVisible
		{
			get
			{
				return true;
			}
		}

		/// <summary>
		/// Disposes only the gallery icon, and only if one was set.
		/// </summary>
		void IWizardComponentPreview.Dispose()
		{
			if (m_modpackGalleryIcon != null)
				m_modpackGalleryIcon.Dispose();
		}

		void IWizardComponentPreview.HookDesignTimeComponent()
		{
		}

		bool IWizardComponentPreview.RaiseComponentChanged(DialogResult dialogResult)
		{
			return dialogResult == DialogResult.OK;
		}

		#endregion

		#region IWizardComponentPreview Members

		string IWizardComponentPreview.InitDataString
		{
			get { return m_chart.RandomData.File; }
		}

		/// <summary>
		/// Cancel yields null; every other result, None included, exports the chart.
		/// </summary>
		MemoryStream IWizardComponentPreview.UnLoad(DialogResult dialogResult)
		{
			if (dialogResult == DialogResult.Cancel)
				return null;

			return this.CreateStream();
		}

		/// <summary>
		/// A null stream is ignored. The size is set before importing, and when a callback is given
		/// the import goes through a binary reader from the chart's IContainerX, though the
		/// callback itself is not invoked here.
		/// </summary>
		void IWizardComponentPreview.Load(MemoryStream stm, EventHandler onImportFinish)
		{
			if (stm == null)
				return;

			m_chart.Size = new Size(400, 300);
			if (onImportFinish == null)
				m_chart.Import(BinaryFormat, stm);
			else
			{
				IPersistBase reader = ((IContainerX)m_chart).CreateBinaryReader(stm);
				m_chart.Import(reader);
			}
		}

		string IWizardComponentPreview.CoreName
		{
			get
			{
				return typeof(Chart).Assembly.GetName().Name;
			}
		}

		object IWizardComponentPreview.DataSource
		{
			set
			{
				m_chart.DataSource = value;
			}
			get
			{
				return m_chart.DataSource;
			}
		}

		#endregion

		Form IWizardComponentPreview.PreviewForm
		{
			get { return m_componentPreviewForm; }
		}

		void IWizardComponentPreview.InitializeComponent(Form form)
		{
			if (form != null)
				m_componentPreviewForm = form;
			else
				m_componentPreviewForm = new PreviewHostForm();

			((IWizardComponentPreview) this).CreateNewComponent();
		}

		#region PreviewHostForm

		/// <summary>
		/// Borderless, kept off the taskbar and positioned manually; its empty OnPaint together
		/// with user painting means the form draws no background of its own behind the docked
		/// chart.
		/// </summary>
		private class PreviewHostForm : Form
		{
			public PreviewHostForm()
			{
				SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.UserPaint, true);
				InitializeComponent();
			}

			protected override void OnPaint(System.Windows.Forms.PaintEventArgs e)
			{
			}

			private void InitializeComponent()
			{
				this.ClientSize = new System.Drawing.Size(292, 266);
				FormBorderStyle = FormBorderStyle.None;
				this.Name = "ComponentPreview";
				ShowInTaskbar = false;
				StartPosition = System.Windows.Forms.FormStartPosition.Manual;
				this.Text = "ComponentPreview";
			}
		}

		#endregion
	}

	#endregion
}
