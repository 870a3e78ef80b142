/*
 * Implements IProductInfoService with three string properties read from the wrapped object through
 * reflection on each access.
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

[ServiceName("IProductInfoService")]
class ProductInfoServiceProxy : ReflectiveServiceBase, IProductInfoService
{
	public ProductInfoServiceProxy(object inner, Type baseInterfaceType)
		: base(inner, baseInterfaceType)
	{ }

	/// <summary>
	/// The string casts pass null through, so a null inner value reaches the caller as null rather
	/// than raising an exception.
	/// </summary>
	string IProductInfoService.InstallPath
	{
		get { return (string)GetProperty("InstallPath").GetValue(InnerObject, new object[] { }); }
	}

	string IProductInfoService.UserName
	{
		get { return (string)GetProperty("UserName").GetValue(InnerObject, new object[] { }); }
	}

	string IProductInfoService.Company
	{
		get { return (string)GetProperty("Company").GetValue(InnerObject, new object[] { }); }
	}
}
