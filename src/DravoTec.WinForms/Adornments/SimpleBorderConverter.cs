/*
 * Lets the Windows Forms designer persist a SimpleBorder as a constructor call in generated code.
 * CanConvertTo announces InstanceDescriptor support. ConvertTo reads the value's Type and Color
 * properties by reflection and chooses between the one- and two-argument SimpleBorder
 * constructors. GetProperties and GetPropertiesSupported let the property grid expand the border
 * into its own properties.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.ComponentModel;
using System.Reflection;
using System.ComponentModel.Design.Serialization;

namespace DravoTec.WinForms.Adornments
{
	class SimpleBorderConverter : System.ComponentModel.TypeConverter
	{
		public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
		{
            if (destinationType == typeof(InstanceDescriptor))
                return true;
            return base.CanConvertTo(context, destinationType);
        }
		public override object ConvertTo(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value, Type destinationType)
		{
            object objTypeValue = null;
            Color objColorValue = Color.Empty;

            if (destinationType == typeof(InstanceDescriptor))
            {
                // Both properties are looked up on the runtime type, so a value lacking either
                // makes GetProperty return null and the call throw.
                objTypeValue = value.GetType().GetProperty("Type").GetValue(value, null);
                objColorValue = (Color)value.GetType().GetProperty("Color").GetValue(value, null);

                // An empty colour, or the host's ambient one reported for a colour never set,
                // picks the one-argument constructor, so generated code only passes a colour that
                // was actually set.
                if (objColorValue.IsEmpty || !TypeDescriptor.GetProperties(value)["Color"].ShouldSerializeValue(value))
                {
                    ConstructorInfo ci = typeof(SimpleBorder).GetConstructor(new Type[] { typeof(SimpleBorderType) });
                    return new InstanceDescriptor(ci, new object[] { objTypeValue });
                }
                else
                {
                    // For example, type Dark with Red set produces new
                    // SimpleBorder(SimpleBorderType.Dark, Color.Red).
                    ConstructorInfo ci = typeof(SimpleBorder).GetConstructor(new Type[] { typeof(SimpleBorderType), typeof(Color) });
                    return new InstanceDescriptor(ci, new object[] { objTypeValue, objColorValue });
                }
            }
            // Any other destination, such as string, falls back to the base TypeConverter.
            return base.ConvertTo(context, culture, value, destinationType);
		}
        public override PropertyDescriptorCollection GetProperties(ITypeDescriptorContext context, object value, Attribute[] attributes)
        {
            // The attribute filter is passed through, so the grid shows only matching properties.
            return TypeDescriptor.GetProperties(value, attributes);
        }
		public override bool GetPropertiesSupported(ITypeDescriptorContext context)
		{
			return true;
		}
	}
}
