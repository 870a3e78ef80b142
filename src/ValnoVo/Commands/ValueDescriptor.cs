/*
 * Exposes the scalar base object as one double column named Value, returning 1E+108 when the row
 * is not a PSObject or cannot be converted.
 */
using DravoTec.WinForms.Internal;
using ValnoVo.Data;
using System;
using System.Management.Automation;

namespace ValnoVo.Commands
{
	internal class ValueDescriptor : TypedDescriptor
	{
		public ValueDescriptor()
			: base("Value", typeof(double))
		{
		}

		public override object GetValue(object component)
		{
			PSObject psObject = component as PSObject;
			if (psObject == null)
			{
				return 1E+108;
			}
			try
			{
				return Convert.ToDouble(psObject.BaseObject);
			}
			catch
			{
				return 1E+108;
			}
		}
	}
}
