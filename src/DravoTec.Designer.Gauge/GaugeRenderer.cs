/*
 * GaugeRenderer gives a customizer the services of the edited gauge and draws its marks in the
 * customizer's coordinates (pens and text keep their pixel size whatever the scale).
 * CustomizerDropDown shows a picture of the gauge with the customizer's handle over it: dragging
 * with the mouse moves the handle, releasing the button or Enter takes the value, Escape cancels.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.IO;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using DravoTec.Designer.Gauge.Services;

internal class GaugeRenderer
{
	private readonly DesignSite site;
	private readonly Control host;
	private string text = string.Empty;
	/// <summary>Pixels per customizer unit while painting, so pens can keep their pixel width.</summary>
	private float unit = 1f;

	public GaugeRenderer(DesignSite site, Control host)
	{
		this.site = site;
		this.host = host;
	}

	public IRenderingSystemService GetRenderingService()
	{
		return (IRenderingSystemService)site.GetService(typeof(IRenderingSystemService));
	}

	public DesignSite GetServices()
	{
		return site;
	}

	/// <summary>The index of the scale the edited object belongs to.</summary>
	public int GetScaleIndex()
	{
		IGaugeCoreService core = (IGaugeCoreService)site.GetService(typeof(IGaugeCoreService));
		if (core == null)
			return 0;
		return Math.Max(0, core.GetScaleIndex(site.ContextObject));
	}

	internal void SetUnit(Matrix transform)
	{
		float[] e = transform.Elements;
		unit = (float)Math.Sqrt(Math.Abs(e[0] * e[3] - e[1] * e[2]));
		if (unit <= 0f)
			unit = 1f;
	}

	public Pen CreatePen()
	{
		return CreatePen(Color.Red, 1);
	}

	public Pen CreatePen(Color color, int width)
	{
		return new Pen(color, width / unit);
	}

	public string GetText()
	{
		return text;
	}

	public void SetText(string value)
	{
		text = value ?? string.Empty;
		if (host != null)
			host.Invalidate();
	}

	/// <summary>A radial line at an angle from 0.75 to 1.05 of the unit circle, with optional text beyond it.</summary>
	public void DrawTick(float angle, Color color, string label, Graphics g, bool thick)
	{
		PointF inner = new PolarPoint(0.75f, angle).ToPointF();
		PointF outer = new PolarPoint(1.05f, angle).ToPointF();
		using (Pen pen = CreatePen(color, thick ? 3 : 1))
			g.DrawLine(pen, inner, outer);
		if (!string.IsNullOrEmpty(label))
			DrawText(g, label, color, new PolarPoint(1.2f, angle).ToPointF());
	}

	/// <summary>A small cross (8 pixels) at a point.</summary>
	public void DrawCrosshair(PointF point, Graphics g)
	{
		float half = 4f / unit;
		using (Pen pen = CreatePen(Color.Red, 1))
		{
			g.DrawLine(pen, point.X - half, point.Y, point.X + half, point.Y);
			g.DrawLine(pen, point.X, point.Y - half, point.X, point.Y + half);
		}
	}

	private static void DrawText(Graphics g, string label, Color color, PointF at)
	{
		PointF[] points = new PointF[] { at };
		g.Transform.TransformPoints(points);
		GraphicsState state = g.Save();
		g.ResetTransform();
		using (Font font = CreateDefaultFont())
		using (Brush brush = new SolidBrush(color))
		using (StringFormat format = new StringFormat())
		{
			format.Alignment = StringAlignment.Center;
			format.LineAlignment = StringAlignment.Center;
			g.DrawString(label, font, brush, points[0], format);
		}
		g.Restore(state);
	}

	private static Font CreateDefaultFont()
	{
		return DravoTec.Designer.Gauge.GaugeDesignerHelpers.CreateDefaultFont();
	}
}

internal class CustomizerDropDown : UserControl
{
	private const int MaxPictureSide = 240;

	private readonly IWindowsFormsEditorService editorService;
	private readonly GaugeCustomizer customizer;
	private readonly GaugeRenderer renderer;
	private readonly Bitmap picture;
	private readonly Label labelValue;
	private DialogResultCode dialogResult = DialogResultCode.None;
	private bool closed;

	public event EventHandler CloseDropDown;

	public CustomizerDropDown(DesignSite site, IWindowsFormsEditorService editorService, GaugeCustomizer customizer)
	{
		this.editorService = editorService;
		this.customizer = customizer;
		this.renderer = new GaugeRenderer(site, this);
		SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer | ControlStyles.UserPaint, true);

		Size pictureSize = new Size(200, 200);
		IBaseGaugeCoreService core = (IBaseGaugeCoreService)site.GetService(typeof(IBaseGaugeCoreService));
		if (core != null)
		{
			Size gaugeSize = core.Size;
			if (gaugeSize.Width > 0 && gaugeSize.Height > 0)
			{
				float scale = Math.Min(1f, (float)MaxPictureSide / Math.Max(gaugeSize.Width, gaugeSize.Height));
				pictureSize = new Size(Math.Max(40, (int)(gaugeSize.Width * scale)), Math.Max(40, (int)(gaugeSize.Height * scale)));
			}
			using (MemoryStream stream = new MemoryStream())
			{
				core.ExportToPng(stream, pictureSize);
				stream.Position = 0;
				using (Bitmap png = new Bitmap(stream))
					picture = new Bitmap(png);
			}
		}

		labelValue = new Label();
		labelValue.Dock = DockStyle.Bottom;
		labelValue.TextAlign = ContentAlignment.MiddleCenter;
		labelValue.Height = 18;
		Controls.Add(labelValue);
		BackColor = ThemeColors.GetControlColor();
		ClientSize = new Size(pictureSize.Width, pictureSize.Height + labelValue.Height);
	}

	/// <summary>How the drop-down was closed: OK when a value was taken, Cancel on Escape.</summary>
	public DialogResultCode DialogResult
	{
		get { return dialogResult; }
	}

	private Size PictureSize
	{
		get { return new Size(ClientSize.Width, ClientSize.Height - labelValue.Height); }
	}

	public void SetValue(object value)
	{
		customizer.SetValue(value, renderer);
		Invalidate();
	}

	public object GetValue()
	{
		return customizer.GetValue(renderer);
	}

	protected override void OnPaint(PaintEventArgs e)
	{
		base.OnPaint(e);
		if (picture != null)
			e.Graphics.DrawImage(picture, new Rectangle(Point.Empty, PictureSize));
		e.Graphics.SmoothingMode = SmoothingMode.AntiAlias;
		GraphicsState state = e.Graphics.Save();
		using (Matrix transform = customizer.CreateTransform(renderer, PictureSize))
		{
			renderer.SetUnit(transform);
			e.Graphics.Transform = transform;
			customizer.Paint(renderer, e.Graphics);
		}
		e.Graphics.Restore(state);
		labelValue.Text = renderer.GetText();
	}

	private PointF ToSystem(Point location)
	{
		using (Matrix transform = customizer.CreateTransform(renderer, PictureSize))
		{
			transform.Invert();
			PointF[] points = new PointF[] { location };
			transform.TransformPoints(points);
			return points[0];
		}
	}

	protected override void OnMouseDown(MouseEventArgs e)
	{
		base.OnMouseDown(e);
		if (e.Button == MouseButtons.Left)
		{
			customizer.MoveTo(renderer, ToSystem(e.Location));
			Invalidate();
		}
	}

	protected override void OnMouseMove(MouseEventArgs e)
	{
		base.OnMouseMove(e);
		if (e.Button == MouseButtons.Left)
		{
			customizer.MoveTo(renderer, ToSystem(e.Location));
			Invalidate();
		}
	}

	protected override void OnMouseUp(MouseEventArgs e)
	{
		base.OnMouseUp(e);
		if (e.Button == MouseButtons.Left)
			Close(DialogResultCode.OK);
	}

	protected override bool ProcessDialogKey(Keys keyData)
	{
		if (keyData == Keys.Escape)
		{
			Close(DialogResultCode.Cancel);
			return true;
		}
		if (keyData == Keys.Enter)
		{
			Close(DialogResultCode.OK);
			return true;
		}
		return base.ProcessDialogKey(keyData);
	}

	private void Close(DialogResultCode result)
	{
		if (closed)
			return;
		closed = true;
		dialogResult = result;
		if (CloseDropDown != null)
			CloseDropDown(this, EventArgs.Empty);
		if (editorService != null)
			editorService.CloseDropDown();
	}

	protected override void Dispose(bool disposing)
	{
		if (disposing && picture != null)
			picture.Dispose();
		base.Dispose(disposing);
	}
}
