namespace ValnoVo.Commands
{
    using System;
    using System.ComponentModel;
    using System.Globalization;
    using System.Management.Automation;

    /// <summary>
    /// Puts the values computed for a data source's -Property arguments on the chart or gauge
    /// object: each name is a property path (e.g. "AxisY.Title.Text" or "MainValue", case does not
    /// matter) and each value is converted to the property's type.
    /// </summary>
    internal static class DataStorage
    {
        internal static void Apply(IFileDialog target, object chart, NamedValueList values)
        {
            if (chart == null || values == null)
                return;
            foreach (NamedValue entry in values)
            {
                SetPropertyPath(chart, entry.Key, entry.Value);
            }
        }

        private static void SetPropertyPath(object component, string path, object value)
        {
            string[] parts = path.Split('.');
            for (int i = 0; i < parts.Length - 1 && component != null; i++)
            {
                PropertyDescriptor step = TypeDescriptor.GetProperties(component).Find(parts[i], true);
                if (step == null)
                    throw new PropertyNotFoundException(path);
                component = step.GetValue(component);
            }
            if (component == null)
                return;
            PropertyDescriptor property = TypeDescriptor.GetProperties(component).Find(parts[parts.Length - 1], true);
            if (property == null)
                throw new PropertyNotFoundException(path);
            property.SetValue(component, ConvertValue(value, property));
        }

        private static object ConvertValue(object value, PropertyDescriptor property)
        {
            PSObject psObject = value as PSObject;
            if (psObject != null)
                value = psObject.BaseObject;
            if (value == null || property.PropertyType.IsInstanceOfType(value))
                return value;
            TypeConverter converter = property.Converter;
            if (value is string && converter != null && converter.CanConvertFrom(typeof(string)))
                return converter.ConvertFromString(null, CultureInfo.InvariantCulture, (string)value);
            if (converter != null && converter.CanConvertFrom(value.GetType()))
                return converter.ConvertFrom(null, CultureInfo.InvariantCulture, value);
            return Convert.ChangeType(value, property.PropertyType, CultureInfo.InvariantCulture);
        }
    }
}
