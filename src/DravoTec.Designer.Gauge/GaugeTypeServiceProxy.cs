/*
 * Implements IGaugeTypeService by forwarding three classification checks to same-named methods on
 * the wrapped object through reflection.
 */
#pragma warning disable 1591

using System;
using System.Drawing.Design;
using System.Windows.Forms.Design;
using System.Windows.Forms;
using System.Reflection;
using DravoTec.Designer.Gauge.Services;
using System.Drawing.Drawing2D;

[ServiceName("IGaugeTypeService")]
class GaugeTypeServiceProxy : ReflectiveServiceBase, IGaugeTypeService
{
	public GaugeTypeServiceProxy(object inner, Type baseInterfaceType)
		: base(inner, baseInterfaceType)
	{ }

	/// <summary>
	/// Each check passes the service object as the single argument and unboxes a bool, so a null or
	/// non-bool result from the inner method throws. IsTitle and IsRelatedToDigitalPanel follow the
	/// same pattern.
	/// </summary>
	bool IGaugeTypeService.IsIndicator(object service)
	{
		var method = InnerType.GetMethod("IsIndicator");
		if (method == null) throw new Exception("Binding");
		object result = method.Invoke(InnerObject, new object[] { service });
		return (bool)result;
	}

	bool IGaugeTypeService.IsTitle(object service)
	{
		var method = InnerType.GetMethod("IsTitle");
		if (method == null) throw new Exception("Binding");
		object result = method.Invoke(InnerObject, new object[] { service });
		return (bool)result;
	}

	bool IGaugeTypeService.IsRelatedToDigitalPanel(object service)
	{
		var method = InnerType.GetMethod("IsRelatedToDigitalPanel");
		if (method == null) throw new Exception("Binding");
		object result = method.Invoke(InnerObject, new object[] { service });
		return (bool)result;
	}
}
