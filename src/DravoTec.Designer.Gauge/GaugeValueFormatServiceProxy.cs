/*
 * Implements IGaugeValueFormatService with one method, IsCustomValueFormat, forwarded by
 * reflection to the wrapped object.
 */
#pragma warning disable 1591

using System;
using System.Drawing.Design;
using System.Windows.Forms.Design;
using System.Windows.Forms;
using System.Reflection;
using DravoTec.Designer.Gauge.Services;
using System.Drawing.Drawing2D;

[ServiceName("IGaugeValueFormatService")]
class GaugeValueFormatServiceProxy : ReflectiveServiceBase, IGaugeValueFormatService
{
	public GaugeValueFormatServiceProxy(object inner, Type baseInterfaceType)
		: base(inner, baseInterfaceType)
	{ }

	bool IGaugeValueFormatService.IsCustomValueFormat(object format)
	{
		var method = InnerType.GetMethod("IsCustomValueFormat");
		if (method == null) throw new Exception("Binding");
		// The format object is passed unchanged, and the result is unboxed to bool.
		object result = method.Invoke(InnerObject, new object[] { format });
		return (bool)result;
	}
}
