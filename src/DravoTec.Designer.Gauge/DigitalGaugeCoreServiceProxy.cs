/*
 * Implements IDigitalGaugeCoreService by reading the Value and FormattedValue properties of the
 * wrapped object through reflection.
 */
#pragma warning disable 1591

using System;
using DravoTec.Designer.Gauge.Services;
using System.Drawing.Design;
using System.Windows.Forms.Design;
using System.Windows.Forms;
using System.Drawing.Drawing2D;
using System.Security.Permissions;
using System.Windows.Forms.Design.Behavior;

[ServiceName("IDigitalGaugeCoreService")]
class DigitalGaugeCoreServiceProxy : ReflectiveServiceBase, IDigitalGaugeCoreService
{
	public DigitalGaugeCoreServiceProxy(object inner, Type baseInterfaceType)
		: base(inner, baseInterfaceType)
	{ }

	/// <summary>
	/// Value is returned as the boxed object the inner property yields, with no conversion, so its
	/// runtime type is whatever the inner object holds.
	/// </summary>
	object IDigitalGaugeCoreService.Value
	{
		get { return GetProperty("Value").GetValue(InnerObject, new object[] { }); }
	}

	string IDigitalGaugeCoreService.FormattedValue
	{
		get { return (string)GetProperty("FormattedValue").GetValue(InnerObject, new object[] { }); }
	}
}
