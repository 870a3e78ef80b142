/*
 * Lets the designer emit construction code for values by converting them to an InstanceDescriptor
 * that names the constructor to call; every other conversion goes to ExpandableObjectConverter.
 */
#pragma warning disable 1591
using System;
using System.ComponentModel;
using System.ComponentModel.Design.Serialization;
using System.Globalization;
using System.Reflection;

namespace DravoTec.WinForms.Statistical
{
	public class InstanceDescriptorConverter : ExpandableObjectConverter
	{
		public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
		{
			if (destinationType == typeof(System.ComponentModel.Design.Serialization.InstanceDescriptor))
				return true;
			return base.CanConvertTo(context, destinationType);
		}

		public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value,
			Type destinationType)
		{
			if (destinationType == typeof(System.ComponentModel.Design.Serialization.InstanceDescriptor))
			{
				if (value is Study)
				{
					Study st = (Study)value;
					ConstructorInfo ci = value.GetType().GetConstructor(new Type[] { typeof(int) });
					// A Study is rebuilt through its int constructor, passing its ID when it holds
					// data and -1 otherwise.
					if (st.HasData())
						return new System.ComponentModel.Design.Serialization.InstanceDescriptor(ci, new object[] { st.ID }, false);
					else
						return new System.ComponentModel.Design.Serialization.InstanceDescriptor(ci, new object[] { -1 }, false);
				}      
				// Other types are rebuilt with their parameterless constructor; the false flag
				// marks the descriptor incomplete so the serializer also writes the remaining
				// properties.
				ConstructorInfo c = value.GetType().GetConstructor(new Type[0]);
				return new System.ComponentModel.Design.Serialization.InstanceDescriptor(c, new object[0], false);
			}
			return base.ConvertTo (context, culture, value, destinationType);
		}
	}
}
