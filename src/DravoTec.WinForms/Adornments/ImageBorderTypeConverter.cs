/*
 * Lets designer code serialization write an ImageBorder as a constructor call that takes only its
 * ImageBorderType. It also lets a property grid expand the value to show its own properties.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design.Serialization;
using System.Data;
using System.Drawing.Design;
using System.Globalization;
using System.Reflection;


namespace DravoTec.WinForms.Adornments
{
  class ImageBorderTypeConverter : TypeConverter
  {
    public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
    {
      if (destinationType == typeof(InstanceDescriptor))
      {
        return true;
      }
      return base.CanConvertTo(context, destinationType);
    }

    public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
    {
      if (destinationType == typeof(InstanceDescriptor))
      {
        // Reads the value's public property named "Type" through reflection, and that value
        // becomes the single constructor argument.
        object valueType = value.GetType().GetProperty("Type").GetValue(value, null);
        var ctor = typeof(ImageBorder).GetConstructor(new[] { typeof(ImageBorderType) });
        return new InstanceDescriptor(ctor, new object[] { valueType });
      }

      return base.ConvertTo(context, culture, value, destinationType);
    }

    public override PropertyDescriptorCollection GetProperties(ITypeDescriptorContext context, object value, Attribute[] attributes)
    {
      // Returns the value's own properties, filtered by the attributes, and together with
      // GetPropertiesSupported returning true this makes the value expandable in a property grid.
      return TypeDescriptor.GetProperties(value, attributes);
    }

    public override bool GetPropertiesSupported(ITypeDescriptorContext context)
    {
      return true;
    }
  }
}
