using System;
using System.Drawing;
using System.Reflection;
using DravoTec.WinForms;
using Xunit;

namespace DravoTec.WinForms.Tests.Core
{
	public class ScratchTests
	{
		static object F(object o, string name) { var t = o.GetType(); while (t != null) { var f = t.GetField(name, BindingFlags.Instance|BindingFlags.NonPublic|BindingFlags.Public); if (f != null) return f.GetValue(o); t = t.BaseType; } return "?"; }
		static object P(object o, string name) { return o.GetType().GetProperty(name, BindingFlags.Instance|BindingFlags.NonPublic|BindingFlags.Public).GetValue(o, null); }
		static string R(object r) { foreach (var n in new[]{"left","top","right","bottom"}) {} var t=r.GetType(); return t.Name=="RECT" ? string.Format("{0},{1},{2},{3}", F(r,"left"),F(r,"top"),F(r,"right"),F(r,"bottom")) : r.ToString(); }
		[Fact]
		public void Debug()
		{
			foreach (bool legend in new[]{false,true})
			using (CoreChartHost host = new CoreChartHost())
			{
				host.SetData(new double[] { 10, 20, 40 });
				host.Chart.Gallery = Gallery.Bar;
				host.Chart.LegendBox.Visible = legend;
				object frame = F(host.Chart, "frame");
				object si = F(host.Chart, "scaleInfo");
				Console.WriteLine("legend=" + legend + " screen inside=" + P(frame, "InsideRectangle") + " rcControl=" + R(F(si,"m_rcControl")) + " rcChart=" + R(F(si,"m_rcChart")));
				var amb = typeof(Chart).Assembly.GetType("DravoTec.WinForms.Internal.IAmbient");
				var m = amb.GetMethod("UpdateScaleInfo");
				foreach (bool pr in new[]{false,true}) {
				var fi = si.GetType().GetField("m_pendingUpdates", BindingFlags.Instance|BindingFlags.NonPublic|BindingFlags.Public) ?? si.GetType().BaseType.GetField("m_pendingUpdates", BindingFlags.Instance|BindingFlags.NonPublic|BindingFlags.Public);
				if (pr) fi.SetValue(si, Enum.ToObject(fi.FieldType, Convert.ToInt64(fi.GetValue(si)) | 0x8000));
				m.Invoke(host.Chart, new object[]{null, pr, Rectangle.Empty});
				Console.WriteLine(" UpdateScaleInfo(" + pr + ") rcControl=" + R(F(si,"m_rcControl")) + " rcChart=" + R(F(si,"m_rcChart")) + " pending=" + F(si, "m_pendingUpdates") + " margins=" + R(F(si,"m_margins")));
				}
				using (Bitmap b = host.Render()) {}
				Console.WriteLine("after export inside=" + P(frame, "InsideRectangle") + " rcControl=" + R(F(si,"m_rcControl")) + " rcChart=" + R(F(si,"m_rcChart")) + " chartsize=" + host.Chart.Size);
			}
		}
	}
}
