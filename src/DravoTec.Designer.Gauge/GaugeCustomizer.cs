/*
 * The handles that the point and angle drop-downs draw over a picture of the gauge. A customizer
 * keeps the edited value in the gauge's system coordinates; GaugeRenderer gives it the gauge's
 * services and the drawing helpers, and CustomizerDropDown hosts both in the property grid's
 * drop-down. Angle handles (SliderCustomizer) work on a unit circle round the centre, angles in
 * degrees clockwise from three o'clock; point handles (MarkerCustomizer) work in the coordinates
 * the gauge's rendering system maps onto its picture.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Globalization;
using DravoTec.Designer.Gauge;
using DravoTec.Designer.Gauge.Services;

internal abstract class GaugeCustomizer
{
	public abstract object GetValue(GaugeRenderer renderer);

	public abstract void SetValue(object value, GaugeRenderer renderer);

	public abstract void Paint(GaugeRenderer renderer, Graphics g);

	/// <summary>Moves the handle to a point (system coordinates) picked with the mouse.</summary>
	public abstract void MoveTo(GaugeRenderer renderer, PointF point);

	/// <summary>The transform from system coordinates to pixels of a picture of the given size.</summary>
	public abstract Matrix CreateTransform(GaugeRenderer renderer, Size pictureSize);
}

/// <summary>A polar coordinate on the customizers' unit circle.</summary>
internal struct PolarPoint
{
	private readonly float radius;
	private readonly float angle;

	public PolarPoint(float radius, float angle)
	{
		this.radius = radius;
		this.angle = angle;
	}

	public PointF ToPointF()
	{
		double a = angle * Math.PI / 180.0;
		return new PointF((float)(radius * Math.Cos(a)), (float)(radius * Math.Sin(a)));
	}
}

/// <summary>Rounds a float or double to the nearest int (halves away from zero).</summary>
internal struct NumericConverter
{
	private readonly double value;

	public NumericConverter(double value)
	{
		this.value = value;
	}

	public int ToInt()
	{
		return (int)Math.Round(value, MidpointRounding.AwayFromZero);
	}
}

internal abstract class SliderCustomizer : GaugeCustomizer
{
	/// <summary>Degrees a dragged angle snaps to a tick value from.</summary>
	private const float SnapDistance = 5f;

	protected float startAngle;
	protected float sweepAngle;
	protected float currentValue;
	protected float previousValue;
	protected float lastSweepAngle;
	protected int direction = 1;
	private bool initialized;

	public bool IsInitialized()
	{
		return initialized;
	}

	public virtual bool IsSnappingEnabled()
	{
		return false;
	}

	public static float RoundToTenth(float value)
	{
		return (float)Math.Round(value, 1, MidpointRounding.AwayFromZero);
	}

	public virtual float GetAngle()
	{
		return RoundToTenth(currentValue);
	}

	public virtual void SetAngle(float f)
	{
		currentValue = f;
	}

	/// <summary>Takes the edited value (an angle) as the handle's angle.</summary>
	public virtual void ApplyAngles(object value, GaugeRenderer renderer)
	{
		SetAngle(Convert.ToSingle(value, CultureInfo.InvariantCulture));
	}

	/// <summary>Brings the handle's state in line after currentValue was dragged.</summary>
	protected abstract void Refresh(GaugeRenderer renderer);

	/// <summary>The angles marked round the circle (and snapped to).</summary>
	protected virtual float[] GetTickValues(GaugeRenderer renderer)
	{
		return new float[] { 0f, 45f, 90f, 135f, 180f, 225f, 270f, 315f };
	}

	public override object GetValue(GaugeRenderer renderer)
	{
		return GetAngle();
	}

	public override void SetValue(object value, GaugeRenderer renderer)
	{
		ApplyAngles(value, renderer);
		previousValue = currentValue;
		lastSweepAngle = sweepAngle;
		initialized = true;
	}

	public override void MoveTo(GaugeRenderer renderer, PointF point)
	{
		float angle = GaugeDesignerHelpers.GetAngleOfPoint(point);
		if (IsSnappingEnabled())
		{
			foreach (float tick in GetTickValues(renderer))
			{
				float difference = Math.Abs(GaugeDesignerHelpers.NormalizeAngleSingle(angle - tick));
				if (Math.Min(difference, 360f - difference) <= SnapDistance)
				{
					angle = GaugeDesignerHelpers.NormalizeAngleSingle(tick);
					break;
				}
			}
		}
		previousValue = currentValue;
		currentValue = angle;
		Refresh(renderer);
		initialized = true;
	}

	public override Matrix CreateTransform(GaugeRenderer renderer, Size pictureSize)
	{
		float radius = Math.Min(pictureSize.Width, pictureSize.Height) / 2f * 0.8f;
		Matrix m = new Matrix();
		m.Translate(pictureSize.Width / 2f, pictureSize.Height / 2f);
		m.Scale(radius, radius);
		return m;
	}

	public override void Paint(GaugeRenderer renderer, Graphics g)
	{
		using (Pen pen = renderer.CreatePen(ThemeColors.GetDarkShadowColor(), 1))
			g.DrawEllipse(pen, -1f, -1f, 2f, 2f);
		foreach (float tick in GetTickValues(renderer))
			renderer.DrawTick(tick, ThemeColors.GetShadowColor(), string.Empty, g, false);
		DrawLabel(renderer, g);
	}

	/// <summary>Shows the angle as the drop-down's text.</summary>
	public virtual void DrawLabel(GaugeRenderer renderer, Graphics g)
	{
		renderer.SetText(string.Format(CultureInfo.CurrentCulture, "{0}\u00b0", GetAngle()));
	}
}

internal abstract class MarkerCustomizer : GaugeCustomizer
{
	/// <summary>System units a dragged point snaps to a handle point from.</summary>
	private const float SnapDistance = 0.03f;

	private PointF position;

	public PointF GetPosition()
	{
		return position;
	}

	public void SetPosition(PointF point)
	{
		position = point;
	}

	public static float RoundValue(float value)
	{
		return (float)Math.Round(value, 3, MidpointRounding.AwayFromZero);
	}

	public static string RoundForDisplay(float value)
	{
		return value.ToString("0.00", CultureInfo.CurrentCulture);
	}

	/// <summary>The points the handle snaps to.</summary>
	protected virtual PointF[] GetHandlePoints(GaugeRenderer renderer)
	{
		return new PointF[0];
	}

	public override void MoveTo(GaugeRenderer renderer, PointF point)
	{
		foreach (PointF handle in GetHandlePoints(renderer))
		{
			if (GeometryHelper.GetDistance(handle, point) <= SnapDistance)
			{
				point = handle;
				break;
			}
		}
		SetPosition(point);
	}

	/// <summary>The gauge's own transform, scaled from its size to the picture's.</summary>
	public override Matrix CreateTransform(GaugeRenderer renderer, Size pictureSize)
	{
		IRenderingSystemService rendering = renderer.GetRenderingService();
		Matrix m = new Matrix();
		Size context = rendering.ContextSize;
		if (context.Width > 0 && context.Height > 0)
			m.Scale((float)pictureSize.Width / context.Width, (float)pictureSize.Height / context.Height);
		using (Matrix initial = rendering.CreateInitialTransform())
			m.Multiply(initial);
		return m;
	}
}
