namespace ValnoVo.Commands
{
    using System;
    using System.Management.Automation;
    using DravoTec.WinForms.Internal;

    /// <summary>
    /// The only column used for primitive items: each item's base object is read as a double.
    /// </summary>
    internal class DoubleDescriptor : TypedDescriptor
    {
        public DoubleDescriptor()
            : base("Value", typeof(double))
        {
        }

        public override object a(object component)
        {
            PSObject obj1 = component as PSObject;
            if (obj1 == null)
            {
                // A missing object or one that cannot be converted yields this fixed large value
                // in place of an error, so one bad row does not stop the read.
                return 1e108;
            }
            try
            {
                return Convert.ToDouble(obj1.BaseObject);
            }
            catch
            {
                return 1e108;
            }
        }
    }
}
