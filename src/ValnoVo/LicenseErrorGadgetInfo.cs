/*
 * Paints the SidebarPresenter.LicenseError text in white, centred both ways within whatever bounds
 * PaintToGraphics receives, and does nothing else visible. Every data, serialization, template,
 * event and command hook is an empty override. Queries answer with null, false, Size.Empty,
 * Point.Empty or an empty title, so callers must cope with those values. Only Clone,
 * BuildSidebarItem and PrepareForPaintMask create objects.
 */
using System;
using System.Drawing.Imaging;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

namespace ValnoVo
{
	internal partial class LicenseErrorGadgetInfo : BaseInfo
	{
		/// <summary>
		/// Passes null as the second base argument; the GlobalInfo is kept by the base as
		/// m_globalInfo, which Clone reuses.
		/// </summary>
		internal LicenseErrorGadgetInfo(GlobalInfo globalInfo) : base(globalInfo, null)
		{
		}

		public override void ReadData(object source, NamedValueList reader, ChartParts context)
		{
		}

		public override void AddData(object data)
		{
		}

		public override void Serialize(bool saving, Stream stream, DataItem info, LoadFlags context)
		{
		}

		public override void PaintToGraphics(Graphics graphics, Rectangle bounds, bool forPrint, bool transparent)
		{
			Font font = new Font("Segoe UI", 8);
			StringFormat stringFormat = new StringFormat();
			// Centring on both axes, with the whole bounds as the layout rectangle, keeps the
			// message in the middle at any gadget size, and text wider than the bounds wraps
			// inside it.
			stringFormat.LineAlignment = StringAlignment.Center;
			stringFormat.Alignment = StringAlignment.Center;
			graphics.DrawString(SidebarPresenter.LicenseError, font, Brushes.White, bounds, stringFormat);
			font.Dispose();
		}

		public override bool SupportsTransparency(Color color)
		{
			// Returning false for every colour means transparency is never offered, so
			// ResetTransparency has nothing to undo.
			return false;
		}

		public override void ResetTransparency()
		{
		}

		protected override void ExportTemplateCore(Stream stream, SerializeFlags template)
		{
		}

		protected override void ImportTemplateCore(Stream stream, SerializeFlags template)
		{
		}

		public override void AttachEvents(bool attach, bool recursive)
		{
		}

		public override void AddCommands(bool add)
		{
		}

		public override void Init(bool isNew, string path)
		{
		}

		public override void CreateControl()
		{
		}

		public override IToolbarState CreateCustomizer(bool readOnly)
		{
			return null;
		}

		public bool IsLocked()
		{
			return false;
		}

		public override Cookie PrepareForPaintMask(Rectangle bounds, out Control control)
		{
			// No control exists, because CreateControl builds none; only the Value of the mask cookie is
			// set.
			control = null;
			return new Cookie
			{
				Value = 30
			};
		}

		public override void PaintForMask(Graphics graphics, Rectangle bounds, Control control, System.Drawing.Color backColor, bool transparent)
		{
		}

		public override Point ErrorLocation(bool flag, int index)
		{
			return Point.Empty;
		}

		public override void ExportImage(bool flag, string fileName, Size size)
		{
		}

		public bool IsSelected()
		{
			return false;
		}

		public bool HasCustomizer()
		{
			return false;
		}

		public void SetActive(bool active)
		{
		}

		public string GetTitle()
		{
			return string.Empty;
		}

		public override BaseInfo Clone()
		{
			// Builds a fresh instance on the same GlobalInfo, since there is no other state to
			// copy.
			return new LicenseErrorGadgetInfo(m_globalInfo);
		}

		public override DataItem BuildMulti(string name)
		{
			return null;
		}

		public override IDataBinder BuildUI(IMenuBuilder context)
		{
			return null;
		}

		public override object GetService(Type serviceType)
		{
			return null;
		}

		public override SidebarCurrentItem BuildSidebarItem(SidebarPresenter presenter)
		{
			// Unlike BuildUI, BuildMulti and Detect, which return null, this gives the gadget a
			// real sidebar item bound to the presenter.
			return new SidebarCurrentItem(this, presenter);
		}
		public override ItemSettings Detect(Point point, bool flag)
		{
			return null;
		}

		public override Size ApplyPredefined(PredefinedSize oldSize, PredefinedSize newSize, ViewFlags defaults)
		{
			// No preferred dimensions exist, so every predefined size maps to Size.Empty.
			return Size.Empty;
		}

		public override Size GetPredefinedSize(PredefinedSize size)
		{
			return Size.Empty;
		}

		public override void ShowErrorChanged()
		{
		}

	}
}
