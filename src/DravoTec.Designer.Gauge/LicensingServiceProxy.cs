/*
 * Implements ILicensingService as read-only properties over the wrapped object, each fetched by
 * name through GetProperty and read by reflection on every access.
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

[ServiceName("ILicensingService")]
class LicensingServiceProxy : ReflectiveServiceBase, ILicensingService
{
	public LicensingServiceProxy(object inner, Type baseInterfaceType)
		: base(inner, baseInterfaceType)
	{ }

	/// <summary>
	/// Nothing is cached, so each read of Trial, Expired or DaysRemaining queries the inner object
	/// again and reflects its current state.
	/// </summary>
	bool ILicensingService.Trial
	{
		get { return (bool)GetProperty("Trial").GetValue(InnerObject, new object[] { }); }
	}

	string ILicensingService.Message
	{
		get { return (string)GetProperty("Message").GetValue(InnerObject, new object[] { }); }
	}

	bool ILicensingService.Expired
	{
		get { return (bool)GetProperty("Expired").GetValue(InnerObject, new object[] { }); }
	}

	/// <summary>
	/// The int unboxing requires the inner property to return exactly int; a long or short value
	/// throws InvalidCastException.
	/// </summary>
	int ILicensingService.DaysRemaining
	{
		get { return (int)GetProperty("DaysRemaining").GetValue(InnerObject, new object[] { }); }
	}

	string ILicensingService.Serial
	{
		get { return (string)GetProperty("Serial").GetValue(InnerObject, new object[] { }); }
	}

	bool ILicensingService.CanRetrieveLicense
	{
		get { return (bool)GetProperty("CanRetrieveLicense").GetValue(InnerObject, new object[] { }); }
	}
}
